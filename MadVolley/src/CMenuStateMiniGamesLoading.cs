/*
 * Shows a loading screen for the selected mini-game while a worker thread waits for content
 * loading, then builds and starts the game mode, and finally hands over to the versus menu. Enter
 * starts that thread first, then builds a panel with a background image for the mode, tutorial
 * text and a pulsing loading label. The worker and Update share m_bLoadingOver. Update leaves only
 * once it is set and either the minimum duration has passed or accept is pressed. Exit unloads
 * what Enter created.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using SoulEngine;
using SoulEngine.Core;
using SoulEngine.Game;
using SoulEngine.Graphic;
using System.Threading;


namespace MadVolley
{
	public class CMenuStateMiniGamesLoading : CMenuState
	{
        /// <summary>
        /// Seconds the screen stays up unless player 0 presses accept after loading ends; it is
        /// also the zero point of the pulse phase in Update.
        /// </summary>
        protected const float       MIN_DURATION = 5.0f;

        /// <summary>
        /// Parent panel for both labels, which are added to it and updated through its Update call.
        /// </summary>
        protected CUIPanel          m_PanelVS;
        protected CUILabel          m_LabelLoading;

        /// <summary>
        /// Counts down from MIN_DURATION and keeps going below zero; Update reads it both for the
        /// exit test and for the pulse phase.
        /// </summary>
        protected float             m_fTimer;
        protected Thread            m_LoadingThread;
        /// <summary>
        /// Written by the worker thread from InitGame and read by Update on the game loop; the
        /// worker sets it only after the game mode has been created and started.
        /// </summary>
        protected bool              m_bLoadingOver;


        //Backgrounds 2D
        protected CUILabel              m_Labels;
        /// <summary>
        /// Background image chosen by game mode, created in Enter and unloaded separately in Exit.
        /// </summary>
        protected CRenderable2DQuad     m_QuadBackground;

	    public override void Enter()
	    {
		    base.Enter();

            // The worker is started before any UI is built, so loading runs while the screen is
            // being set up.
            InitGame();

            CGame.m_GraphicManager.SetColorClear(Color.Black);

            IGameMode gameMode = CGame.m_CurrentGameMode;

            string texturePath      = null;
            string gameStringPath    = null;

            // Chooses the background texture and tutorial text by the concrete game-mode type; a
            // mode matching none of these leaves both null.
            if(gameMode is CMiniGameAim)
            {
                texturePath = "Sprites/Menu/MiniGames/menu_mg_target_bg";
                gameStringPath = CLocalization.GetLocText(ELocText.MiniGameBonusTuto);
            }
            else if(gameMode is CMiniGameArkanoid)
            {
                texturePath = "Sprites/Menu/MiniGames/menu_mg_breaker_bg";
                gameStringPath = CLocalization.GetLocText(ELocText.MiniGameArkanoidTuto);
            }
            else if(gameMode is CMiniGameBasket)
            {
                texturePath = "Sprites/Menu/MiniGames/menu_mg_basket_bg";
                gameStringPath = CLocalization.GetLocText(ELocText.MiniGameBasketTuto);
            }
            else if(gameMode is CMiniGameJuggle)
            {
                texturePath = "Sprites/Menu/MiniGames/menu_mg_juggle_bg";
                gameStringPath = CLocalization.GetLocText(ELocText.MiniGameMissilesTuto);
            }
            else if(gameMode is CMiniGameStamina)
            {
                texturePath = "Sprites/Menu/MiniGames/menu_mg_stamina_bg";
                gameStringPath = CLocalization.GetLocText(ELocText.MiniGameStaminaTuto);
            }
            
            #region Init

            Vector2 v2Pos = new Vector2(0.0f, 0.0f);
            Vector2 v2Size = new Vector2(2.0f, 2.0f);

            m_PanelVS = new CUIPanel(CGame.m_ContentManager.GetMenuTexture(EMenuTexture.Background));
            m_PanelVS.SetPosition(v2Pos);
            m_PanelVS.SetSize(v2Size);
            m_PanelVS.SetVisible(true);

            // The background quad reuses the origin position with a slightly smaller 1.99 size
            // than the panel.
            v2Size.X = 1.99f;
            v2Size.Y = 1.99f;

            //Background
            m_QuadBackground = CGame.m_GraphicManager.Create2DQuad(v2Pos, v2Size, texturePath);
            m_QuadBackground.SetVisibility(true);
            m_QuadBackground.SetLayerDepth(0.9f);
            

            m_Labels = new CUILabel();
            m_Labels.SetColor(Color.Black);
            m_Labels.SetVisible(true);
            m_PanelVS.AddObject(m_Labels);
            m_Labels.SetSize(new Vector2(1.0f, 0.3f));
            m_Labels.SetPosition(new Vector2(0.4f, 0.72f));
            m_Labels.SetText(gameStringPath);
            m_Labels.SetAlign(SoulEngine.Game.CText2D.ETextAlign.Center);

            m_LabelLoading = new CUILabel();
            v2Pos.X = 0.0f;
            v2Pos.Y = -0.8f;
            v2Size.X = 2.0f;
            v2Size.Y = 0.2f;
            m_LabelLoading.SetColor(Color.White);
            m_LabelLoading.SetPosition(v2Pos);
            m_LabelLoading.SetSize(v2Size);
            m_LabelLoading.SetAlign(CText2D.ETextAlign.Center);
            m_LabelLoading.SetText(CLocalization.GetLocText(ELocText.Loading));
            m_LabelLoading.SetVisible(true);
            m_PanelVS.AddObject(m_LabelLoading);

            // Starts the countdown; Update treats MIN_DURATION minus this value as elapsed time.
            m_fTimer = MIN_DURATION;
            #endregion
	    }

        public override CState Update(CTimeManager a_Time)
        {
            m_fTimer -= CGame.m_TimeManager.m_fDeltaTime;
            // Pulse: (1 + cos(elapsed * 3π)) * 127 swings between 0 and 254 with a period of 2/3
            // s, so it is 254 at 0 s, 0 at 1/3 s and 254 again at 2/3 s.
            float fAlpha = 1.0f + (float)Math.Cos(((MIN_DURATION - m_fTimer) * Math.PI) * 3.0f);
            fAlpha *= 127.0f;

            Color color = Color.White;
            color.A = (byte)fAlpha;

            m_LabelLoading.SetColor(color);

            m_PanelVS.Update(a_Time.m_fDeltaTime);

            CInputManager input = CGame.m_InputManager;
            // Leaving requires loading to be finished, and then either the timer has run out or
            // accept is pressed. Accept can cut the minimum wait short but cannot skip loading.
            if( m_bLoadingOver && ((m_fTimer <= 0.0f) || input.GetInput(EInputVolley.ACCEPT, CProfileManager.GetPlayerIndex(0)).IsPressed()) )
            {
                return CMenuStateMachine.m_aStates[(int)EMenuIndex.MENU_VERSUS];
            }

            // Reached only after loading is over but before the exit condition holds: it hides the
            // loading label and shows the accept prompt every frame.
            if (m_bLoadingOver)
            {
                m_LabelLoading.SetVisible(false);
                CMenuStateMachine.DisplayAccept();
            }

            return base.Update(a_Time);
        }

        public override void Exit()
        {
            base.Exit();
            m_PanelVS.Unload();
            CMenuStateMachine.HideAccept();

            // The quad comes from the graphic manager, not the panel, so it needs its own unload.
            m_QuadBackground.Unload();
        }

        /// <summary>
        /// Resets the flag, then starts a thread that polls the content manager every 250 ms until
        /// loading is done. It then creates and starts the current game mode and sets
        /// m_bLoadingOver last, so Update never sees the flag before the mode is started.
        /// </summary>
        private void InitGame()
        {
            m_bLoadingOver = false;

            // Start the worker thread.
            ThreadStart ts = delegate()
            {
                while(!CGame.m_ContentManager.GetLoadingDone())
                {
                    Thread.Sleep(250);
                }

                CGame.m_CurrentGameMode.CreateGameMode();
                CGame.m_CurrentGameMode.Start();
                m_bLoadingOver = true;
            };

            m_LoadingThread = new Thread(ts);
            m_LoadingThread.Start();
        }
	}
}
