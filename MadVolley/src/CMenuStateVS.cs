using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoulEngine.Core;
using SoulEngine.Game;
using SoulEngine.Graphic;

namespace MadVolley
{
    /// <summary>
    /// Pre-match screen. With no game mode yet it makes the normal match (CNormalMode) as soon as
    /// the content thread is done, then shows the heroes of both sides and goes to the match
    /// after DURATION seconds or on ACCEPT. A mode made earlier, a mini-game from its loading
    /// screen, is kept and played at once. Online, a client makes its match only once the host
    /// has sent the field and follows the host into the match; the host goes on only when every
    /// machine has made its match.
    /// </summary>
    public class CMenuStateVS : CMenuState
    {
        protected const float DURATION = 3.0f;

        protected CUIPanel m_PanelVS;
        protected CUILabel m_LabelVS;
        protected CUILabel m_LabelLoading;
        protected List<CRenderable2DQuad> m_lQuadHero = new List<CRenderable2DQuad>();

        /// <summary>
        /// Counts the loading time, then from zero again the time the heroes are on screen.
        /// </summary>
        protected float m_fTimer;
        protected bool m_bGameReady;

        public override void Enter()
        {
            base.Enter();

            CGame.m_GraphicManager.SetColorClear(Color.Black);

            m_PanelVS = new CUIPanel(CGame.m_ContentManager.GetMenuTexture(EMenuTexture.Background));
            m_PanelVS.SetPosition(Vector2.Zero);
            m_PanelVS.SetSize(new Vector2(2.0f, 2.0f));
            m_PanelVS.SetVisible(true);

            m_LabelVS = new CUILabel();
            m_LabelVS.SetColor(Color.White);
            m_LabelVS.SetPosition(new Vector2(0.0f, 0.1f));
            m_LabelVS.SetSize(new Vector2(0.3f, 0.3f));
            m_LabelVS.SetFontIndex((int)Font.Title);
            m_LabelVS.SetText("VS");
            m_LabelVS.SetVisible(false);
            m_PanelVS.AddObject(m_LabelVS);

            m_LabelLoading = new CUILabel();
            m_LabelLoading.SetColor(Color.White);
            m_LabelLoading.SetPosition(new Vector2(0.0f, -0.8f));
            m_LabelLoading.SetSize(new Vector2(2.0f, 0.2f));
            m_LabelLoading.SetText(CLocalization.GetLocText(ELocText.Loading));
            m_LabelLoading.SetVisible(true);
            m_PanelVS.AddObject(m_LabelLoading);

            m_fTimer = 0.0f;
            m_bGameReady = false;
        }

        public override CState Update(CTimeManager a_Time)
        {
            m_fTimer += a_Time.m_fRealDeltaTime;

            if (!m_bGameReady)
            {
                m_bGameReady = PrepareGame();

                if (m_bGameReady)
                {
                    m_fTimer = 0.0f;
                    m_LabelLoading.SetVisible(false);
                    SetLocalLoadingComplete(true);

                    if (!(CGame.m_CurrentGameMode is CMiniGame))
                    {
                        ShowHeroes();

                        if (!CGame.IsClient())
                        {
                            CMenuStateMachine.DisplayAccept();
                        }
                    }
                }
                else
                {
                    // Same pulse as the mini-game loading screen: alpha 254 down to 0 and back
                    // every 2/3 s.
                    float fAlpha = 127.0f * (1.0f + (float)Math.Cos(m_fTimer * Math.PI * 3.0f));
                    Color color = Color.White;
                    color.A = (byte)fAlpha;
                    m_LabelLoading.SetColor(color);
                }
            }

            m_PanelVS.Update(a_Time.m_fRealDeltaTime);

            if (m_bGameReady && !CGame.IsClient())
            {
                // A mini-game already had its own loading screen, so it starts at once.
                bool bLeave = (CGame.m_CurrentGameMode is CMiniGame)
                    || (m_fTimer >= DURATION)
                    || CGame.m_InputManager.GetInput(EInputVolley.ACCEPT, CProfileManager.GetPlayerIndex(0)).IsPressed();

                if (bLeave && (!CGame.IsServer() || CGame.AllClientOk()))
                {
                    return CMenuStateMachine.m_aStates[(int)EMenuIndex.MENU_GAME];
                }
            }

            return base.Update(a_Time);
        }

        public override void Exit()
        {
            base.Exit();

            m_PanelVS.Unload();

            foreach (CRenderable2DQuad QuadHero in m_lQuadHero)
            {
                QuadHero.Unload();
            }
            m_lQuadHero.Clear();

            CMenuStateMachine.HideAccept();

            // The next match waits again for its own field and ready flags.
            SetLocalLoadingComplete(false);
            CNetworkManager.GetInstance().SetFieldChosen(false);
        }

        /// <summary>
        /// Makes the normal match when no game mode exists yet, and returns false while it has to
        /// wait. The hero types are chosen here: CGame.InitializeHeroIndexes draws the AI
        /// opponents, the story one included, so it runs once per match. The mode is built on
        /// this thread, which owns the graphics device, once the content thread has loaded every
        /// hero animation and game sound the heroes and the ball take.
        /// </summary>
        protected bool PrepareGame()
        {
            if (CGame.m_CurrentGameMode != null)
            {
                return true;
            }

            if (!CGame.m_ContentManager.GetLoadingDone())
            {
                return false;
            }

            // A client plays on the field the host resolved, sent in the VERSUS packet.
            if (CGame.IsClient() && !CNetworkManager.GetInstance().IsFieldChosen())
            {
                return false;
            }

            CGame.InitializeHeroIndexes();

            CNormalMode NormalMode = new CNormalMode();
            CGame.SetCurrentGameMode(NormalMode);
            NormalMode.CreateGameMode();
            NormalMode.Start();

            return true;
        }

        /// <summary>
        /// One portrait per hero of the match, with its name below: the left team on the left,
        /// the right team on the right and mirrored, and a second hero of a side set back behind
        /// the first, as on the hero selection screen.
        /// </summary>
        protected void ShowHeroes()
        {
            int[] aiTeamNbHero = new int[2] { 0, 0 };
            Vector2 v2Size = new Vector2(0.4f, 0.4f * CGame.GetScreenRatio());

            foreach (CHero Hero in CGame.m_lHero)
            {
                EHero eHero = CGame.GetHeroType(Hero.GetHeroIndex());
                bool bLeft = (Hero.GetRealTeam() == Team.Team_Left);
                int iSide = bLeft ? 0 : 1;
                int iTeamNbHero = aiTeamNbHero[iSide];
                ++aiTeamNbHero[iSide];

                float fX = 0.5f + 0.3f * iTeamNbHero;
                if (bLeft)
                {
                    fX = -fX;
                }
                Vector2 v2Position = new Vector2(fX, 0.1f + 0.25f * iTeamNbHero);

                Texture2D tHeroTexture;
                string strName;

                if (eHero == EHero.HERO_CLASSIC)
                {
                    tHeroTexture = CGame.m_ContentManager.GetHeroClassicTexture();
                    strName = "Classic";
                }
                else
                {
                    tHeroTexture = CGame.m_ContentManager.GetHeroTexture(eHero);
                    strName = CHero.g_aszHeroNames[(int)eHero];
                }

                CRenderable2DQuad QuadHero = CGame.m_GraphicManager.Create2DQuad(v2Position, v2Size, tHeroTexture);
                QuadHero.SetVisibility(true);
                QuadHero.SetLayerDepth(0.5f + 0.1f * iTeamNbHero);
                if (!bLeft)
                {
                    QuadHero.SetTextureRightToLeft();
                }
                m_lQuadHero.Add(QuadHero);

                CUILabel LabelName = new CUILabel();
                LabelName.SetColor(Color.White);
                LabelName.SetPosition(new Vector2(fX, -0.45f - 0.15f * iTeamNbHero));
                LabelName.SetSize(new Vector2(0.3f, 0.15f));
                LabelName.SetText(strName);
                LabelName.SetVisible(true);
                m_PanelVS.AddObject(LabelName);
            }

            m_LabelVS.SetVisible(true);
        }

        /// <summary>
        /// Online, the ready flags of this machine's gamers, which the host reads through
        /// CGame.AllClientOk.
        /// </summary>
        protected void SetLocalLoadingComplete(bool a_bComplete)
        {
            if (!CNetworkManager.GetInstance().IsWorking())
            {
                return;
            }

            for (int i = 0; i < CGame.m_aClientState.Length; ++i)
            {
                if (CGame.IsLocalGamer(i))
                {
                    CGame.m_aClientState[i].m_bLoadingComplete = a_bComplete;
                }
            }
        }
    }
}
