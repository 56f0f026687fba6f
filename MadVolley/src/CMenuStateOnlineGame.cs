/*
 * Runs the "Online Game" menu, where the first signed-in player chooses the Quick or Classic match
 * mode before the session moves on to the parameters menu. Enter builds the panel, the title, the
 * buttons and, on the server only, the invitation hint; Update then runs once per frame until it
 * returns another state, and Exit unloads what LoadMenu created. The highlighted entry lives in
 * m_eOnlineGameIndex, which the D-pad handler (UpdateSelection) and the externally called
 * SetButtonCurrentIndex both change. Each frame the current button is reset to normal and then
 * highlighted again, so the highlight follows whatever index is current after input.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using SoulEngine.Core;
using SoulEngine.Game;
using SoulEngine.Graphic;
using SoulEngine.Services;


namespace MadVolley
{
    // Classe du menu "Online Game"
    public class CMenuStateOnlineGame : CMenuState
    {
        /// <summary>
        /// Each value doubles as an index into m_aButtons; ONLINE_GAME_NUMBER is the entry count
        /// (2) and sizes that array.
        /// </summary>
        protected enum EOnlineGameIndex
        {
            ONLINE_GAME_QUICK,
            ONLINE_GAME_CLASSIC,

            ONLINE_GAME_NUMBER
        };

        protected CUIButton[] m_aButtons = new CUIButton[(int)EOnlineGameIndex.ONLINE_GAME_NUMBER];
        protected CUIPanel m_Panel;
        /// <summary>
        /// Index of the highlighted entry, kept between 0 and ONLINE_GAME_NUMBER - 1 by the wrap
        /// logic in UpdateSelection.
        /// </summary>
        protected EOnlineGameIndex m_eOnlineGameIndex;
        protected CUILabel m_LabelTitle;

        /// <summary>
        /// Created only when CGame.IsServer() is true in LoadMenu, otherwise null together with
        /// m_TextInvitation, which is why Exit tests it before unloading both.
        /// </summary>
        protected CRenderable2DQuad m_QuadInvitation;
        protected CText2D m_TextInvitation;


        /// <summary>
        /// Appele des l'entree en state
        /// </summary>
        public override void Enter()
        {
            base.Enter();

            // LoadMenu must run before the button state is set below, because it is what fills
            // m_aButtons.
            LoadMenu();
            m_eOnlineGameIndex = EOnlineGameIndex.ONLINE_GAME_QUICK;
            m_aButtons[(int)m_eOnlineGameIndex].SetState(EButtonState.BUTTON_STATE_OVER);

            CMenuStateMachine.DisplayAcceptAndBack();

            // Clears the loading flag for each of the four client slots that exist, so a later
            // loading step starts from "not loaded"; empty slots are skipped.
            for (int i = 0; i < 4; ++i)
            {
                if (CGame.m_aClientState[i] != null)
                {
                    CGame.m_aClientState[i].m_bLoadingComplete = false;
                }
            }

            CMenuStateMachine.DisplayPlayerNumber();
        }

        // Fonction principale du state, a appeler chaque frame
        public override CState Update(CTimeManager a_Time)
        {
            CNetworkManager networkManager = CNetworkManager.GetInstance();
            bool is_working = networkManager.IsWorking();

            // We return back to menu if we are not signed in
            if ((CProfileManager.GetSignedInPlayer(0) == null)
                || (CProfileManager.GetSignedInPlayer(0).Privileges.AllowOnlineSessions == false))
            {
                return CMenuStateMachine.m_aStates[(int)EMenuIndex.MENU_START];
            }

            // Runs every frame so that a change in trial status is reflected on the buttons while
            // the menu is open.
            UpdateTrialMode();

            // Deselect, optionally move, then reselect: the button that was highlighted goes back
            // to normal and only the button at the new index ends up highlighted.
            ManageDeselection();
            // Input is read when no network session is active or when this machine hosts it, so a
            // client in a host's session cannot move the cursor or leave the menu here.
            if (!(is_working) || networkManager.IsHost())
            {
                UpdateSelection();
            }
            ManageSelection();


            if (!(is_working) || networkManager.IsHost())
            {
                CInputManager inputMgr = CGame.m_InputManager;

                // Back
                if (inputMgr.GetInput(EInputVolley.BACK, CProfileManager.GetPlayerIndex(0)).IsPressed())
                {
                    CMenuSoundManager.GetInstance().Play(EMenuSound.MENU_SOUND_BACK);

                    // Backing out ends any network session before returning to the start menu.
                    CNetworkManager.GetInstance().KillSession();

                    return CMenuStateMachine.m_aStates[(int)EMenuIndex.MENU_START];
                }

                // Play
                if (inputMgr.GetInput(EInputVolley.ACCEPT, CProfileManager.GetPlayerIndex(0)).IsPressed() && !Guide.IsVisible)
                {
                    // Teams need an even number of players; for example 3 players gives 3 % 2 ==
                    // 1, which shows the "not enough players" box instead of starting.
                    if (CNetworkManager.GetInstance().GetPlayerNumber() % 2 == 1)
                    {
                        Guide.BeginShowMessageBox(CLocalization.GetLocText(ELocText.MessageNotEnoughPlayersTitle),
                                                  CLocalization.GetLocText(ELocText.MessageNotEnoughPlayersMsg),
                                                  new string[] { "OK" }, 0, MessageBoxIcon.Alert, null, null);

                    }
                    else
                    {
                        // A disabled entry plays the "wrong" sound and leaves the menu in place.
                        if (m_aButtons[(int)m_eOnlineGameIndex].GetDisabled() == false)
                        {
                            CMenuSoundManager.GetInstance().Play(EMenuSound.MENU_SOUND_ACCEPT);

                            // Both entries set arcade presence and store the chosen game mode in
                            // the shared game config before moving to the parameters menu, which
                            // reads that config.
                            switch (m_eOnlineGameIndex)
                            {
                                case EOnlineGameIndex.ONLINE_GAME_QUICK:
                                    CProfileManager.UpdatePresenceMode(PresenceMode.ArcadeMode);
                                    CGame.m_GameMgr.GetGameConfig().SetGameModeIndex(EGameModeIndex.GAME_MODE_QUICK);
                                    return CMenuStateMachine.m_aStates[(int)EMenuIndex.MENU_PARAMS];
                                case EOnlineGameIndex.ONLINE_GAME_CLASSIC:
                                    CProfileManager.UpdatePresenceMode(PresenceMode.ArcadeMode);
                                    CGame.m_GameMgr.GetGameConfig().SetGameModeIndex(EGameModeIndex.GAME_MODE_CLASSIC);
                                    return CMenuStateMachine.m_aStates[(int)EMenuIndex.MENU_PARAMS];
                            }

                        }
                        else
                        {
                            CMenuSoundManager.GetInstance().Play(EMenuSound.MENU_SOUND_WRONG);
                        }
                    }
                }

                // Invitation
                if (inputMgr.GetInput(EInputVolley.INVITATION, CProfileManager.GetPlayerIndex(0)).IsPressed() && !Guide.IsVisible)
                {
                    Guide.ShowGameInvite(CProfileManager.GetPlayerIndex(0), null);
                }

            }


            // The panel is updated last, after the button states for this frame are final.
            m_Panel.Update(a_Time.m_fDeltaTime);

            return base.Update(a_Time);
        }

        // Appele de la sortie d'etat 
        public override void Exit()
        {
            // Releases what LoadMenu created; the text object is registered with the text manager,
            // so it must be unloaded along with the quad.
            base.Exit();
            m_Panel.Unload();
            if (m_QuadInvitation != null)
            {
                m_QuadInvitation.Unload();
                m_TextInvitation.Unload();
            }

            CMenuStateMachine.HideAcceptAndBack();
        }

        // Mange the bouton deselection
        public void ManageDeselection()
        {
            // Uses the current index, so it has to run before the index changes to clear the old
            // highlight.
            m_aButtons[(int)m_eOnlineGameIndex].SetState(EButtonState.BUTTON_STATE_NORMAL);
        }

        // Mange the bouton selection
        public void ManageSelection()
        {
            // Picking hilighted
            m_aButtons[(int)m_eOnlineGameIndex].SetState(EButtonState.BUTTON_STATE_OVER);
        }

        // Update the bouton selection
        public bool UpdateSelection()
        {
            CInputManager inputMgr = CGame.m_InputManager;

            if (inputMgr.GetCommand(ECommandVolley.DOWN, CProfileManager.GetPlayerIndex(0)).IsActivated())
            {
                // Move down
                m_eOnlineGameIndex = (EOnlineGameIndex)((((int)m_eOnlineGameIndex) + 1) % (int)EOnlineGameIndex.ONLINE_GAME_NUMBER);
                CMenuSoundManager.GetInstance().Play(EMenuSound.MENU_SOUND_CHANGE);
            }
            else if (inputMgr.GetCommand(ECommandVolley.UP, CProfileManager.GetPlayerIndex(0)).IsActivated())
            {

                // Move up
                if (m_eOnlineGameIndex == EOnlineGameIndex.ONLINE_GAME_QUICK)
                {
                    m_eOnlineGameIndex = EOnlineGameIndex.ONLINE_GAME_CLASSIC;
                }
                else
                {
                    m_eOnlineGameIndex = (EOnlineGameIndex)(((int)m_eOnlineGameIndex) - 1);
                }
                CMenuSoundManager.GetInstance().Play(EMenuSound.MENU_SOUND_CHANGE);
            }

            // Always returns false; callers get no signal that the selection moved.
            return (false);
        }

        // charge le menu 
        public void LoadMenu()
        {
            CGame.m_GraphicManager.SetColorClear(Color.Black);
            //Panel      
            m_Panel = new CUIPanel(CGame.m_ContentManager.GetMenuTexture(EMenuTexture.Background));
            m_Panel.SetPosition(new Vector2(0.0f, 0.0f));
            // With a size of 2 and a position of 0, the panel covers the whole -1..1 screen space
            // that the other element positions use.
            m_Panel.SetSize(new Vector2(2.0f, 2.0f));
            m_Panel.SetVisible(true);

            //Label title 
            m_LabelTitle = new CUILabel();
            m_LabelTitle.SetColor(Color.White);
            m_LabelTitle.SetPosition(new Vector2(0.0f, 0.8f));
            m_LabelTitle.SetSize(new Vector2(0.2f, 0.2f));
            m_LabelTitle.SetText(CLocalization.GetLocText(ELocText.TitleOnlineGame));
            m_LabelTitle.SetFontIndex(3);
            m_LabelTitle.SetVisible(true);
            m_Panel.AddObject(m_LabelTitle);

            // Buttons
            int i;
            for (i = 0; i < m_aButtons.Length; ++i)
            {
                m_aButtons[i] = new CUIButtonDynamic(CGame.m_ContentManager.GetMenuTexture(EMenuTexture.ButtonNormal),
                                                     CGame.m_ContentManager.GetMenuTexture(EMenuTexture.ButtonOver),
                                                     CGame.m_ContentManager.GetMenuTexture(EMenuTexture.ButtonOver));
                // Stacks the buttons downward 0.3 apart: y = 0.4 for QUICK and y = 0.1 for
                // CLASSIC.
                m_aButtons[i].SetPosition(new Vector2(0.0f, 0.4f - 0.3f * i));
                m_aButtons[i].SetSize(new Vector2(0.8f, 0.15f));
                m_aButtons[i].SetColor(Color.Black);
                m_aButtons[i].SetVisible(true);

                m_aButtons[i].SetState(EButtonState.BUTTON_STATE_NORMAL);

                // disable the buttons after classic when in trial mode
                m_aButtons[i].SetDisabled(i > (int)EOnlineGameIndex.ONLINE_GAME_CLASSIC && CGame.GetIsTrialMode());

                // The label is chosen from the loop index, whose case numbers match the enum
                // values.
                string a = "";
                switch (i)
                {
                    case 0: // QUICK
                        {
                            a += CLocalization.GetLocText(ELocText.LocalGameQuick);
                        } break;
                    case 1: // CLASSIC
                        {
                            a += CLocalization.GetLocText(ELocText.LocalGameClassic);
                        } break;
                    case 2: // TOURNAMENT
                        {
                            a += CLocalization.GetLocText(ELocText.LocalGameTournament);
                        } break;
                }
                m_aButtons[i].SetText(a);
                m_Panel.AddObject(m_aButtons[i]);
            }

            if (CGame.IsServer())
            {
                // The height is multiplied by the screen ratio so the invitation icon keeps a
                // square shape on screen.
                Vector2 invitation_size = new Vector2(0.1f, 0.1f * CGame.GetScreenRatio());
                m_QuadInvitation = CGame.m_GraphicManager.Create2DQuad(new Vector2(-0.075f, -0.9f), invitation_size, "Sprites/Menu/menu_invitation");
                m_QuadInvitation.SetVisibility(true);
                m_QuadInvitation.SetPriority(EGraphicPriority.Front);

                invitation_size = new Vector2(0.3f, 0.16f);
                m_TextInvitation = new CText2D();
                m_TextInvitation.SetPosition(new Vector2(0.075f, -0.9f));
                m_TextInvitation.SetSize(invitation_size);
                m_TextInvitation.SetColor(Color.White);
                m_TextInvitation.SetText(CLocalization.GetLocText(ELocText.Invitation));
                m_TextInvitation.SetVisible(true);
                CGame.m_Text2DManager.RegisterText2D(m_TextInvitation);
            }
            else
            {
                m_QuadInvitation = null;
                m_TextInvitation = null;
            }
        }

        protected void UpdateTrialMode()
        {
            bool trial = CGame.GetIsTrialMode();

            for (int i = 0; i < m_aButtons.Length; ++i)
            {
                // Indices up to CLASSIC are always enabled; higher ones follow the trial flag.
                m_aButtons[i].SetDisabled(i > (int)EOnlineGameIndex.ONLINE_GAME_CLASSIC ? trial : false);
            }
        }


        public override int GetButtonCurrentIndex()
        {
            // Exposes the highlighted index to the menu machinery as a plain int.
            return ((int)m_eOnlineGameIndex);
        }

        /// <summary>
        /// Callers pass an index of m_aButtons (0 or 1), since the value is cast straight to the
        /// enum and then used by later deselection.
        /// </summary>
        public override void SetButtonCurrentIndex(int a_iIndex)
        {
            if (a_iIndex != (int)m_eOnlineGameIndex)
            {
                // The change sound plays only when the index actually changes, so setting the same
                // entry again stays silent.
                CMenuSoundManager.GetInstance().Play(EMenuSound.MENU_SOUND_CHANGE);
            }

            // The old button is cleared here; the new one is not highlighted here but by
            // ManageSelection in the next Update.
            ManageDeselection();

            m_eOnlineGameIndex = (EOnlineGameIndex)a_iIndex;

            // Unlike Update, this applies the mode to the game config as soon as the entry is
            // chosen, without waiting for ACCEPT or changing the menu state.
            switch (m_eOnlineGameIndex)
            {
                case EOnlineGameIndex.ONLINE_GAME_QUICK:
                    CProfileManager.UpdatePresenceMode(PresenceMode.ArcadeMode);
                    CGame.m_GameMgr.GetGameConfig().SetGameModeIndex(EGameModeIndex.GAME_MODE_QUICK);
                    break;
                case EOnlineGameIndex.ONLINE_GAME_CLASSIC:
                    CProfileManager.UpdatePresenceMode(PresenceMode.ArcadeMode);
                    CGame.m_GameMgr.GetGameConfig().SetGameModeIndex(EGameModeIndex.GAME_MODE_CLASSIC);
                    break;
                default:
                    break;
            }
        }

    }
}
