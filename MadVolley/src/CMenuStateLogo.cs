/*
 * Runs a timed intro sequence: a logo for two seconds, then a localized line that fades in and out
 * until four seconds, then the game-name image, which fades in and fades out again after six
 * seconds. Enter creates all three elements with only the logo shown. Update advances a timer on
 * real delta time and sets visibility and alpha for each phase. It moves to state 1 of the menu
 * state machine only when menu loading is done and 6.5 s have passed.
 */
using SoulEngine.Graphic;
using SoulEngine.Game;
using SoulEngine.Core;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using SoulEngine.Services;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;


namespace MadVolley
{
    public class CMenuStateLogo : CMenuState
    {
        protected CRenderable2DQuad m_QuadLogo;
        protected CRenderable2DQuad m_QuadLogoGame;

        protected CText2D m_TextPresent;

        /// <summary>
        /// Seconds since Enter, measured on real delta time.
        /// </summary>
        protected float m_fTimer;

        public override void Enter()
        {
            base.Enter();

            m_fTimer = 0.0f;
            //LOGO
            Vector2 Position = new Vector2(0.0f, 0.0f);
            Vector2 Size = new Vector2(0.8f, 0.57f * CGame.GetScreenRatio());
            m_QuadLogo = CGame.m_GraphicManager.Create2DQuad(Position, Size, "Sprites/Menu/Logo/menu_logo");

            //LOGO GAME
            Position = new Vector2(0.0f, 0.0f);
            Size = new Vector2(1.7578125f, 0.90833336f);
            m_QuadLogoGame = CGame.m_GraphicManager.Create2DQuad(Position, Size, "Sprites/Menu/Start/GameName");
            m_QuadLogoGame.SetVisibility(false); 

            m_TextPresent = new CText2D();
            m_TextPresent.SetPosition(new Vector2(0.0f, 0.0f));
            m_TextPresent.SetSize(new Vector2(1.0f, 0.5f));
            m_TextPresent.SetColor(Color.White);
            m_TextPresent.SetText(CLocalization.GetLocText(ELocText.Presents));
            m_TextPresent.SetVisible(false);
            m_TextPresent.SetFontIndex(0);
            m_TextPresent.SetAlign(CText2D.ETextAlign.Center);
            CGame.m_Text2DManager.RegisterText2D(m_TextPresent);

            CGame.m_GraphicManager.SetColorClear(Color.Black);
        }

        public override CState Update(CTimeManager Time)
        {
            m_fTimer += Time.m_fRealDeltaTime;

            if (m_fTimer < 2.0f)
            {
                m_QuadLogo.SetVisibility(true);
                m_QuadLogoGame.SetVisibility(false);
                m_TextPresent.SetVisible(false);
            }
            else if (m_fTimer >= 2.0f && m_fTimer < 4.0f)
            {
                m_QuadLogo.SetVisibility(false);
                m_QuadLogoGame.SetVisibility(false);
                // Alpha ramps from 0 to 255 over 2.0–2.5 s, holds, then ramps back over 3.5–4.0 s;
                // at 3.75 s it is 512 × 0.25 = 128.
                float v = 255;
                if (m_fTimer < 2.5f)
                {
                    v = 512 * (m_fTimer - 2.0f);
                }
                else if (m_fTimer > 3.5f)
                {
                    v = 512 * (4.0f - m_fTimer);
                }
                Color vColor = Color.White;
                vColor.A = (byte)v;

                m_TextPresent.SetColor(vColor);
                m_TextPresent.SetVisible(true);
            }
            else if (m_fTimer >= 4.0f)
            {
                m_QuadLogo.SetVisibility(false);
                m_QuadLogoGame.SetVisibility(true);
                m_TextPresent.SetVisible(false);
                // Fade-in over 4.0–4.5 s, capped at 255; between 4.5 and 6 s the colour is left
                // alone and keeps the last value set here.
                if(m_fTimer < 4.5f)
                {
                    float v = 512*(m_fTimer-4.0f);
                    if (v > 255.0f)
                    {
                        v = 255.0f;
                    }
                    Color aColor = Color.White;
                    aColor.A = (byte)v;
                    m_QuadLogoGame.SetColor(aColor);
                }
                // Fade-out over 6.0–6.5 s, clamped at 0, so if loading is still running the image
                // stays visible but fully transparent.
                if(m_fTimer > 6.0f)
                {
                    float v = 512*(6.5f-m_fTimer);
                    if (v < 0.0f)
                    {
                        v = 0.0f;
                    }
                    Color aColor = Color.White;
                    aColor.A = (byte)v;
                    m_QuadLogoGame.SetColor(aColor);
                }
            }
            // A slow load only lengthens the wait after 6.5 s; it never shortens the sequence.
            if (CGame.m_ContentManager.GetLoadingForMenuDone())
            {
                if (m_fTimer >= 6.5f)
                {
                    return CMenuStateMachine.m_aStates[1];
                }
            }

            return base.Update(Time);
        }

        public override void Exit()
        {
            base.Exit();
            CSaveManager SaveManager = CSaveManager.GetInstance();
            // Only the logo's texture is disposed; the game-name quad and the text are just
            // unloaded.
            m_QuadLogo.GetTexture().Dispose();
            m_QuadLogo.Unload();
            m_QuadLogoGame.Unload();
            m_TextPresent.Unload();
        }
    }
}
