/*
 * Shows a tutorial screen. When there is no current game mode, or it is a CNormalMode, Enter loads
 * the court tutorial (four text labels on a picture). Otherwise it loads a mini-game tutorial,
 * with one background quad and one centered text picked by the mode's type. Update waits for BACK
 * and returns the state stored with SetStatePrecedent, so that state must be set before entering.
 * Exit unloads whatever either loader created.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using SoulEngine.Core;
using SoulEngine.Graphic;
using SoulEngine.Game;

namespace MadVolley
{
    public class CMenuStateTuto : CMenuState
    {
        /// <summary>
        /// Label slots of the court tutorial. TUTO_NUMBER sizes m_aLabels.
        /// </summary>
        protected enum ETutoIndex
        {
            TUTO_GAUGE,
            TUTO_SCORE,
            TUTO_CONTROL,
            TUTO_POWER,

            TUTO_NUMBER
        }


        protected CUIPanel m_PanelTuto;
        protected CUIPanel m_PanelTutoNormal;
        /// <summary>
        /// Single text label used only by the mini-game tutorial; the court tutorial uses
        /// m_aLabels.
        /// </summary>
        protected CUILabel m_Labels;

        /// <summary>
        /// Only the mini-game loader creates this quad. Exit unloads it and sets it to null, so a
        /// later court-tutorial visit does not unload it again.
        /// </summary>
        protected CRenderable2DQuad m_QuadBackground;

        protected CUILabel[] m_aLabels = new CUILabel[(int)ETutoIndex.TUTO_NUMBER];

        /// <summary>
        /// State returned on BACK; null until SetStatePrecedent is called.
        /// </summary>
        protected CState m_StatePrecedent = null;
        public CState GetStatePrecedent()
        {
            return m_StatePrecedent;
        }
        public void SetStatePrecedent(CState a_StatePrecedent)
        {
            m_StatePrecedent = a_StatePrecedent;
        }

        public override void Enter()
        {
            base.Enter();

            CGame.m_GraphicManager.SetColorClear(Color.Black);

            IGameMode mode = CGame.m_CurrentGameMode;
            // A null mode is tested first, so having no mode selects the court tutorial.
            if (mode == null || mode is CNormalMode)
            {
                LoadTutoNormal();
            }
            else
            {
                LoadTutoMiniGame();
            }

            CMenuStateMachine.DisplayBack();
        }

        public override CState Update(CTimeManager a_Time)
        {
            m_PanelTuto.Update(a_Time.m_fDeltaTime);

            CNetworkManager net = CNetworkManager.GetInstance();
            // BACK is read in an offline game, or online only when the gamer returned by
            // GetPauseGamer is local.
            if (!net.IsWorking() || CGame.IsLocalGamer(net.GetPauseGamer()))
            {
                CInputManager inputMgr = CGame.m_InputManager;
                if (inputMgr.GetInput(EInputVolley.BACK, CProfileManager.GetPlayerIndex(0)).IsPressed())
                {
                    return m_StatePrecedent;
                }
            }

            return base.Update(a_Time);
        }

        public override void Exit()
        {
            base.Exit();

            CMenuSoundManager.GetInstance().Play(EMenuSound.MENU_SOUND_BACK);

            m_PanelTuto.Unload();
            CMenuStateMachine.HideBack();

            // The court-tutorial path never creates the quad, so it may be null here.
            if (m_QuadBackground != null)
            {
                m_QuadBackground.Unload();
                m_QuadBackground = null;
            }
        }

        protected void LoadTutoNormal()
        {
            Vector2 v2Pos = new Vector2(0f, 0f);
            Vector2 v2Size = new Vector2(2f, 2f);
            m_PanelTuto = new CUIPanel(CGame.m_ContentManager.GetMenuTexture(EMenuTexture.Background));
            m_PanelTuto.SetPosition(v2Pos);
            m_PanelTuto.SetSize(v2Size);
            m_PanelTuto.SetVisible(true);

            // Inner picture at 95% of the outer size, drawn at layer depth 0.9. The four labels
            // are added to it rather than to the outer panel.
            m_PanelTutoNormal = new CUIPanel("Sprites/Menu/Tuto/menu_tuto_background");
            m_PanelTutoNormal.SetPosition(v2Pos);
            m_PanelTutoNormal.SetSize(v2Size * 0.95f);
            m_PanelTutoNormal.SetVisible(true);
            m_PanelTutoNormal.Get2DObject().GetRenderable().SetLayerDepth(0.9f);
            m_PanelTuto.AddObject(m_PanelTutoNormal);

            // Each label gets its own size, position and localized text from the switch below.
            for (uint i = 0; i < (uint)ETutoIndex.TUTO_NUMBER; i++)
            {
                m_aLabels[i] = new CUILabel();
                m_aLabels[i].SetColor(Color.Black);
                m_aLabels[i].SetVisible(true);

                m_PanelTutoNormal.AddObject(m_aLabels[i]);

                switch (i)
                {
                    case (int)ETutoIndex.TUTO_GAUGE:
                        {
                            m_aLabels[i].SetSize(new Vector2(.074f, .18f));
                            m_aLabels[i].SetPosition(new Vector2(-.5f, .72f));
                            m_aLabels[i].SetText(CLocalization.GetLocText(ELocText.TutoGauge));
                            break;
                        }
                    case (int)ETutoIndex.TUTO_SCORE:
                        {
                            m_aLabels[i].SetSize(new Vector2(.1f, .1f));
                            m_aLabels[i].SetPosition(new Vector2(.47f, .72f));
                            m_aLabels[i].SetText(CLocalization.GetLocText(ELocText.TutoScore));
                            break;
                        }
                    case (int)ETutoIndex.TUTO_CONTROL:
                        {
                            m_aLabels[i].SetSize(new Vector2(.6f, .64f));
                            m_aLabels[i].SetPosition(new Vector2(-.8f, -.45f));
                            m_aLabels[i].SetText(CLocalization.GetLocText(ELocText.TutoControls));
                            break;
                        }
                    case (int)ETutoIndex.TUTO_POWER:
                        {
                            m_aLabels[i].SetSize(new Vector2(.9f, .94f));
                            m_aLabels[i].SetPosition(new Vector2(-.2f, -.18f));
                            m_aLabels[i].SetText(CLocalization.GetLocText(ELocText.TutoRules));
                            break;
                        }
                }
            }
        }

        protected void LoadTutoMiniGame()
        {
            IGameMode mode = CGame.m_CurrentGameMode;

            string szBackground = null;
            string szText = null;

            // Type tests pick the background path and the text. A mode matching none of them
            // leaves both null.
            if (mode is CMiniGameAim)
            {
                szBackground = "Sprites/Menu/MiniGames/menu_mg_target_bg";
                szText = CLocalization.GetLocText(ELocText.MiniGameBonusTuto);
            }
            else if (mode is CMiniGameArkanoid)
            {
                szBackground = "Sprites/Menu/MiniGames/menu_mg_breaker_bg";
                szText = CLocalization.GetLocText(ELocText.MiniGameArkanoidTuto);
            }
            else if (mode is CMiniGameBasket)
            {
                szBackground = "Sprites/Menu/MiniGames/menu_mg_basket_bg";
                szText = CLocalization.GetLocText(ELocText.MiniGameBasketTuto);
            }
            else if (mode is CMiniGameJuggle)
            {
                szBackground = "Sprites/Menu/MiniGames/menu_mg_juggle_bg";
                szText = CLocalization.GetLocText(ELocText.MiniGameMissilesTuto);
            }
            else if (mode is CMiniGameStamina)
            {
                szBackground = "Sprites/Menu/MiniGames/menu_mg_stamina_bg";
                szText = CLocalization.GetLocText(ELocText.MiniGameStaminaTuto);
            }

            Vector2 v2Zero = new Vector2(0f, 0f);
            Vector2 v2Size = new Vector2(2f, 2f);
            m_PanelTuto = new CUIPanel(CGame.m_ContentManager.GetMenuTexture(EMenuTexture.Background));
            m_PanelTuto.SetPosition(v2Zero);
            m_PanelTuto.SetSize(v2Size);
            m_PanelTuto.SetVisible(true);

            v2Size.X = 1.99f;
            v2Size.Y = 1.99f;
            // The quad is not added to m_PanelTuto, so Exit unloads it separately.
            m_QuadBackground = CGame.m_GraphicManager.Create2DQuad(v2Zero, v2Size, szBackground);
            m_QuadBackground.SetVisibility(true);
            m_QuadBackground.SetLayerDepth(0.9f);

            m_Labels = new CUILabel();
            m_Labels.SetColor(Color.Black);
            m_Labels.SetVisible(true);
            m_PanelTuto.AddObject(m_Labels);

            m_Labels.SetSize(new Vector2(1.0f, 0.3f));
            m_Labels.SetPosition(new Vector2(.4f, .72f));
            m_Labels.SetText(szText);
            // The text is centered within its 1.0 by 0.3 box.
            m_Labels.SetAlign(CText2D.ETextAlign.Center);
        }
    }
}
