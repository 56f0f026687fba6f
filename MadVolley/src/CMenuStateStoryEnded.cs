/*
 * Shows the closing screen for the first player's hero: a background panel, that hero's victory
 * animation, a star sprite, the hero's name and a localized line. Enter also raises that hero's
 * story count in the save manager. Update advances the animation and the panel on game delta time.
 * Exit plays the accept sound, unloads the visuals, hides the accept prompt and calls PlayMusic.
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
    public class CMenuStateStoryEnded : CMenuState
    {
        protected CUIPanel m_PanelStory;

        protected CRenderable2DQuad m_QuadPlayer;
        protected CRenderable2DQuad m_QuadStar;
        /// <summary>
        /// Started on m_QuadPlayer in Enter and advanced in Update.
        /// </summary>
        protected CTextureAnimation m_Animation;

        protected CUILabel m_LabelBravo;
        protected CUILabel m_LabelName;

        public override void Enter()
        {
            base.Enter();

            Vector2 Position = new Vector2(0.0f, 0.0f);
            Vector2 Size = new Vector2(2.0f, 2.0f);

            m_PanelStory = new CUIPanel(CGame.m_ContentManager.GetMenuTexture(EMenuTexture.Background));
            m_PanelStory.SetPosition(Position);
            m_PanelStory.SetSize(Size);
            m_PanelStory.SetVisible(true);

            //PLAYER
            Size = new Vector2(0.4f, 0.4f * CGame.GetScreenRatio());
            Position.Y = -0.3f;
            // Created without a texture; the victory animation started below is given this quad.
            m_QuadPlayer = CGraphicManager.GetInstance().Create2DQuad(Position, Size, (Texture2D)null);
            m_QuadPlayer.SetVisibility(true);

            //STAR
            Position.X = 0.2f;
            // Position is reused from the player quad at (0, -0.3), so the star ends at (0.2,
            // -0.1).
            Position.Y = -0.1f;
            Size = new Vector2(0.2f, 0.2f * CGame.GetScreenRatio());
            m_QuadStar = CGraphicManager.GetInstance().Create2DQuad(Position, Size, "Sprites/Menu/story/star");
            m_QuadStar.SetVisibility(true);
            m_QuadStar.SetLayerDepth(0.4f);
            
            m_Animation = new CTextureAnimation();

            CMenuStateMachine.CreateVictoryTextureAnimation(CGame.GetHeroType(0), m_Animation);
            m_Animation.StartAnimation(m_QuadPlayer);

            // Size keeps the star's X of 0.2, so both labels are 0.2 wide; only the height
            // changes, 0.6 for the name and 0.2 for the line above it.
            Size.Y = 0.6f;
            m_LabelName = new CUILabel();
            m_LabelName.SetColor(Color.White);
            m_LabelName.SetPosition(new Vector2(0.0f, 0.4f));
            m_LabelName.SetSize(Size);
            {
                string lineString = "";
                lineString += CHero.g_aszHeroNames[(int)CGame.GetHeroType(0)];
                m_LabelName.SetText(lineString);
            }
            m_LabelName.SetVisible(true);
            m_PanelStory.AddObject(m_LabelName);

            Size.Y = 0.2f;

            m_LabelBravo = new CUILabel();
            m_LabelBravo.SetColor(Color.White);
            m_LabelBravo.SetPosition(new Vector2(0.0f, 0.7f));
            m_LabelBravo.SetSize(Size);
            {
                string lineString = "";
                lineString += CLocalization.GetLocText(ELocText.StoryEnded);
                m_LabelBravo.SetText(lineString);
            }
            m_LabelBravo.SetVisible(true);
            m_PanelStory.AddObject(m_LabelBravo);

            CSaveManager lSaveManager = CSaveManager.GetInstance();
            // Runs on each Enter, so every entry into this state adds one to the count.
            lSaveManager.IncrementStory(CGame.GetHeroType(0));

            CGame.m_GraphicManager.SetColorClear(Color.Black);

            CMenuStateMachine.DisplayAccept();
        }

        public override CState Update(CTimeManager Time)
        {
            m_Animation.UpdateAnimation(Time.m_fDeltaTime);
            m_PanelStory.Update(Time.m_fDeltaTime);
            return base.Update(Time);
        }

        public override void Exit()
        {
            base.Exit();
            CMenuSoundManager.GetInstance().Play(EMenuSound.MENU_SOUND_ACCEPT);
            // The player and star quads are not attached to the panel, so each one is unloaded
            // separately.
            m_PanelStory.Unload();
            m_QuadPlayer.Unload();
            m_QuadStar.Unload();

            CMenuStateMachine.HideAccept();
            CMenuSoundManager.GetInstance().PlayMusic();
        }
    }
}
