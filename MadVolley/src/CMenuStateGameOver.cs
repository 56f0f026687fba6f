/*
 * Runs the end-of-match menu. Enter builds a panel with one column of statistics labels per
 * player. In modes where the player may go on, it also adds a Restart and a Quit button. Update
 * reads the first player's ACCEPT or BACK input and returns the next menu state, chosen from the
 * game mode, the selected button and, in story and tournament games, the set counts. Enter,
 * Update, the selection helpers and Exit share the panel, the label arrays and the selected button
 * index. In a network session only the host moves the selection or confirms a choice.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using SoulEngine.Core;
using SoulEngine.Graphic;
using SoulEngine.Game;

namespace MadVolley
{
    /// <summary>
    /// Enter must run before Update, because Update uses the panel and, when m_bUseButton is true,
    /// the buttons that Enter creates.
    /// </summary>
    public class CMenuStateGameOver : CMenuState
    {
        /// <summary>
        /// Button slots. NUMBER is the count that sizes m_aButton and that UpdateSelection wraps
        /// around.
        /// </summary>
        protected enum EGameOverButtonIndex
        {
            RESTART,
            QUIT,

            NUMBER
        }

        /// <summary>
        /// Rows of one player's statistics column. Each value indexes a CUILabel[] stored in
        /// m_laLabel, and STATS_NUMBER sizes those arrays.
        /// </summary>
        protected enum EStatsIndex
        {
            STATS_PLAYER,
            STATS_SCORE,
            STATS_POINTS,
            STATS_FAULTS,
            STATS_POWERS,
            STATS_ACES,

            STATS_NUMBER
        }

        /// <summary>
        /// Root panel for the whole menu. Every button and label is added to it, so Update and
        /// Unload on this panel reach all of them.
        /// </summary>
        protected CUIPanel          m_PanelGameOver;
        /// <summary>
        /// One label array per player column, added in the order CreateLabels is called (player
        /// index 0 upward). UpdateStats walks the list by the same position, and Exit clears it.
        /// </summary>
        protected List<CUILabel[]>  m_laLabel = new List<CUILabel[]>();

        /// <summary>
        /// Index of the highlighted button. It is only read for a choice when m_bUseButton is true.
        /// </summary>
        protected EGameOverButtonIndex  m_eButton;
        /// <summary>
        /// Slots stay null when Enter takes the no-button path, for example after a story win or in
        /// a tournament.
        /// </summary>
        protected CUIButton[]           m_aButton = new CUIButton[(int)EGameOverButtonIndex.NUMBER];
        /// <summary>
        /// True only when Enter created the buttons. Update skips all highlight handling when it is
        /// false.
        /// </summary>
        protected bool                  m_bUseButton;

        /// <summary>
        /// Number of statistics columns. CreateLabels also uses it to bound its hero search and to
        /// split teams at half its value.
        /// </summary>
        protected uint                  m_ui32NbPlayers;

        public override void Enter()
        {
            base.Enter();
            CMenuSoundManager.GetInstance().PlayMusic();
            CGame.m_GraphicManager.SetColorClear(Color.Black);

            Vector2 v2Pos = new Vector2(0f, 0f);
            Vector2 v2Size = new Vector2(2f, 2f);
            m_PanelGameOver = new CUIPanel(CGame.m_ContentManager.GetMenuTexture(EMenuTexture.Background));
            m_PanelGameOver.SetPosition(v2Pos);
            m_PanelGameOver.SetSize(v2Size);
            m_PanelGameOver.SetVisible(true);

            // Player count: 2 by default, the network's player count when a session is running,
            // and 4 for a local game whose mode index is above 0. The network check wins when both
            // apply.
            m_ui32NbPlayers = 2;

            if (CNetworkManager.GetInstance().IsWorking())
            {
                m_ui32NbPlayers = (uint)CNetworkManager.GetInstance().GetPlayerNumber();
            }
            else if (CGame.m_GameMgr.GetGameConfig().GetModeIndex() > 0)
            {
                m_ui32NbPlayers = 4;
            }

            // The count must be set before this loop, because CreateLabels reads m_ui32NbPlayers
            // to decide each column's team.
            for (uint i = 0; i < m_ui32NbPlayers; i++)
            {
                CreateLabels(i);
            }

            // Quick and classic games always offer Restart and Quit. A story game offers them only
            // after a loss. Every other mode, tournament included, gets no buttons and only the
            // accept prompt.
            bool bContinue = false;

            if (CGame.m_GameMgr.GetGameConfig().GetGameModeIndex() == EGameModeIndex.GAME_MODE_QUICK ||
                CGame.m_GameMgr.GetGameConfig().GetGameModeIndex() == EGameModeIndex.GAME_MODE_CLASSIC)
            {
                bContinue = true;
            }
            else if (CGame.m_GameMgr.GetGameConfig().GetGameModeIndex() == EGameModeIndex.GAME_MODE_STORY)
            {
                // Only the left team's set count is tested. For example, 2 sets against a
                // GetSetNb() of 2 makes bWinner true, so no buttons are made.
                bool bWinner = ((CNormalMode)CGame.m_CurrentGameMode).GetNbSets(Team.Team_Left) >= CGame.m_GameMgr.GetGameConfig().GetSetNb();
                bContinue = !bWinner;
            }

            if (bContinue)
            {
                m_bUseButton = true;
                for (int i = 0; i < (int)EGameOverButtonIndex.NUMBER; i++)
                {
                    // The over texture is passed for both of the last two parameters.
                    m_aButton[i] = new CUIButtonDynamic(CGame.m_ContentManager.GetMenuTexture(EMenuTexture.ButtonNormal),
                                                        CGame.m_ContentManager.GetMenuTexture(EMenuTexture.ButtonOver),
                                                        CGame.m_ContentManager.GetMenuTexture(EMenuTexture.ButtonOver));
                    m_aButton[i].SetSize(new Vector2(.8f, .15f));

                    m_aButton[i].SetColor(Color.Black);
                    m_aButton[i].SetVisible(true);

                    // Every button starts in the normal state; RESTART is highlighted once the
                    // loop has built both.
                    m_aButton[i].SetState(EButtonState.BUTTON_STATE_NORMAL);

                    string szText = "";

                    switch (i)
                    {
                        case (int)EGameOverButtonIndex.RESTART:
                            {
                                // RESTART sits at x 0.5 and QUIT at x -0.5, both at y -0.9.
                                m_aButton[i].SetPosition(new Vector2(0.5f, -.9f));

                                szText += CLocalization.GetLocText(ELocText.PauseRestart);
                                break;
                            }
                        case (int)EGameOverButtonIndex.QUIT:
                            {
                                m_aButton[i].SetPosition(new Vector2(-0.5f, -.9f));

                                szText += CLocalization.GetLocText(ELocText.PauseQuit);
                                break;
                            }
                    }

                    m_aButton[i].SetText(szText);
                    m_PanelGameOver.AddObject(m_aButton[i]);
                }
                m_eButton = EGameOverButtonIndex.RESTART;
                m_aButton[(int)m_eButton].SetState(EButtonState.BUTTON_STATE_OVER);
            }
            else
            {
                m_bUseButton = false;
                // With no buttons, the state machine's accept prompt is shown instead; Exit hides
                // it again in every mode other than quick.
                CMenuStateMachine.DisplayAccept();
            }

            // Stops every hero in CGame.m_lHero once the menu is built.
            foreach (CHero hero in CGame.m_lHero)
            {
                hero.Stop();
            }
        }

        /// <summary>
        /// Returns the next menu state when player 0 presses ACCEPT (or BACK in quick mode);
        /// otherwise returns whatever base.Update returns.
        /// </summary>
        public override CState Update(CTimeManager a_Time)
        {
            CNetworkManager net = CNetworkManager.GetInstance();
            bool bOnline = net.IsWorking();
            // The order is deselect, move, reselect: the old button goes back to normal before the
            // index can change, and then the current one is highlighted. Network clients skip the
            // move, so within this class their index changes only through SetButtonCurrentIndex.
            if (m_bUseButton)
            {
                ManageDeselection();
                if (!bOnline || net.IsHost())
                {
                    UpdateSelection();
                }
                ManageSelection();
            }

            m_PanelGameOver.Update(a_Time.m_fDeltaTime);

            // Only player 0's profile is read, and in a network session only on the host; clients'
            // input is ignored here.
            if (!bOnline || net.IsHost())
            {
                CInputManager  inputMgr = CGame.m_InputManager;
                if (inputMgr.GetInput(EInputVolley.ACCEPT, CProfileManager.GetPlayerIndex(0)).IsPressed())
                {
                    // Every listed mode returns from its case. Only an unlisted mode breaks out
                    // and goes on to the BACK check.
                    switch (CGame.m_GameMgr.GetGameConfig().GetGameModeIndex())
                    {
                        case EGameModeIndex.GAME_MODE_QUICK:
                            {
                                if (m_eButton == EGameOverButtonIndex.RESTART)
                                {
                                    CMenuSoundManager.GetInstance().PlayMusic();
                                    // Restarting a quick match goes through the VS screen, which
                                    // makes the new match, rather than straight back to a match.
                                    return CMenuStateMachine.m_aStates[(int)EMenuIndex.MENU_VERSUS];
                                }
                                else
                                {
                                    CMenuSoundManager.GetInstance().PlayMusic();
                                    return CMenuStateMachine.m_aStates[(int)EMenuIndex.MENU_START];
                                }
                            }
                        // Unlike quick mode, a classic restart does not restart the menu music
                        // before going to the VS screen.
                        case EGameModeIndex.GAME_MODE_CLASSIC:
                            {
                                if (m_eButton == EGameOverButtonIndex.RESTART)
                                {
                                    return CMenuStateMachine.m_aStates[(int)EMenuIndex.MENU_VERSUS];
                                }
                                else
                                {
                                    CMenuSoundManager.GetInstance().PlayMusic();
                                    return CMenuStateMachine.m_aStates[(int)EMenuIndex.MENU_START];
                                }
                            }
                        case EGameModeIndex.GAME_MODE_STORY:
                            {
                                // Same winner test as in Enter, recomputed from the current set
                                // counts.
                                bool bWinner = ((CNormalMode)CGame.m_CurrentGameMode).GetNbSets(Team.Team_Left) >= CGame.m_GameMgr.GetGameConfig().GetSetNb();

                                // Only a win after the last story match leads to the win screen; a
                                // win before that goes on to the next match through the VS
                                // screen.
                                if (CGame.m_GameMgr.GetStoryManager().IsStoryEnded())
                                {
                                    if (bWinner)
                                    {
                                        return CMenuStateMachine.m_aStates[(int)EMenuIndex.MENU_STORY_ENDED];
                                    }
                                }

                                // A win that is not the story's last one moves on without reading
                                // m_eButton, since no buttons were made for a win.
                                if (bWinner)
                                {
                                    return CMenuStateMachine.m_aStates[(int)EMenuIndex.MENU_VERSUS];
                                }
                                else if (m_eButton == EGameOverButtonIndex.RESTART)
                                {
                                    // The story manager is prepared for a retry before the VS
                                    // screen is returned.
                                    CGame.m_GameMgr.GetStoryManager().InitializeRetry();
                                    return CMenuStateMachine.m_aStates[(int)EMenuIndex.MENU_VERSUS];
                                }
                                else
                                {
                                    CMenuSoundManager.GetInstance().PlayMusic();
                                    return CMenuStateMachine.m_aStates[(int)EMenuIndex.MENU_START];
                                }
                            }
                        case (EGameModeIndex.GAME_MODE_TOURNAMENT):
                            {
                                // The side with fewer sets loses. Because the test is a strict >,
                                // equal counts are treated as a left loss. For example, left 2 and
                                // right 1 makes the right side lose: simple mode reports the next
                                // right hero index, other modes the first right hero index.
                                CTournamentManager tournamentMgr = CGame.m_GameMgr.GetTournamentManager();

                                uint ui32PlayerIndex;

                                if (((CNormalMode)CGame.m_CurrentGameMode).GetNbSets(Team.Team_Left) >
                                    ((CNormalMode)CGame.m_CurrentGameMode).GetNbSets(Team.Team_Right))
                                {
                                    if (tournamentMgr.IsModeSimple())
                                    {
                                        ui32PlayerIndex = tournamentMgr.GetNextHeroRightIndex();
                                    }
                                    else
                                    {
                                        ui32PlayerIndex = tournamentMgr.GetFirstHeroRightIndex();
                                    }
                                }
                                else
                                {
                                    if (tournamentMgr.IsModeSimple())
                                    {
                                        ui32PlayerIndex = tournamentMgr.GetNextHeroLeftIndex();
                                    }
                                    else
                                    {
                                        ui32PlayerIndex = tournamentMgr.GetFirstHeroLeftIndex();
                                    }
                                }

                                // The loss is reported before IsTournamentEnded is checked, so
                                // that check runs after this result has been recorded.
                                tournamentMgr.NotifyHeroLost(ui32PlayerIndex);

                                if (CGame.m_GameMgr.GetTournamentManager().IsTournamentEnded())
                                {
                                    return CMenuStateMachine.m_aStates[(int)EMenuIndex.MENU_TOURNAMENT_ENDED];
                                }
                                else
                                {
                                    return CMenuStateMachine.m_aStates[(int)EMenuIndex.MENU_TOURNAMENT_TREE];
                                }
                            }
                        default:
                            break;
                    }
                }
                // BACK only acts in quick mode; in any other mode it falls through to base.Update.
                if (inputMgr.GetInput(EInputVolley.BACK, CProfileManager.GetPlayerIndex(0)).IsPressed())
                {
                    if (CGame.m_GameMgr.GetGameConfig().GetGameModeIndex() == EGameModeIndex.GAME_MODE_QUICK)
                    {
                        CMenuSoundManager.GetInstance().Play(EMenuSound.MENU_SOUND_BACK);
                        CMenuSoundManager.GetInstance().PlayMusic();
                        return CMenuStateMachine.m_aStates[(int)EMenuIndex.MENU_START];
                    }
                }
            }

            return base.Update(a_Time);
        }

        #region selection

        /// <summary>
        /// Puts the current button back to the normal state. Expects the buttons from Enter to
        /// exist.
        /// </summary>
        public void ManageDeselection()
        {
            m_aButton[(int)m_eButton].SetState(EButtonState.BUTTON_STATE_NORMAL);
        }

        /// <summary>
        /// Highlights the button at m_eButton.
        /// </summary>
        public void ManageSelection()
        {
            m_aButton[(int)m_eButton].SetState(EButtonState.BUTTON_STATE_OVER);
        }

        /// <summary>
        /// RIGHT steps forward with wrap: (0+1)%2 = 1 and (1+1)%2 = 0. LEFT steps back and turns
        /// RESTART into QUIT. With two buttons, both directions just toggle. RIGHT is checked
        /// first, so it wins when both are active, and the method returns false in every case.
        /// </summary>
        public bool UpdateSelection()
        {
            CInputManager inputMgr = CGame.m_InputManager;

            if (inputMgr.GetCommand(ECommandVolley.RIGHT, CProfileManager.GetPlayerIndex(0)).IsActivated())
            {
                m_eButton = (EGameOverButtonIndex)(((int)m_eButton + 1) % (int)EGameOverButtonIndex.NUMBER);
                CMenuSoundManager.GetInstance().Play(EMenuSound.MENU_SOUND_CHANGE);
            }
            else if (inputMgr.GetCommand(ECommandVolley.LEFT, CProfileManager.GetPlayerIndex(0)).IsActivated())
            {
                if (m_eButton == EGameOverButtonIndex.RESTART)
                {
                    m_eButton = EGameOverButtonIndex.QUIT;
                }
                else
                {
                    m_eButton = (EGameOverButtonIndex)((int)m_eButton - 1);
                }
                CMenuSoundManager.GetInstance().Play(EMenuSound.MENU_SOUND_CHANGE);
            }

            return false;
        }

        #endregion

        /// <summary>
        /// Resets the game, unloads the panel together with its buttons and labels, and drops the
        /// label arrays. It then hides the prompt that matches the mode: Restart/Quit for quick,
        /// accept otherwise.
        /// </summary>
        public override void Exit()
        {
            base.Exit();

            CGame.ResetGame();
            m_PanelGameOver.Unload();
            m_laLabel.Clear();

            if (CGame.m_GameMgr.GetGameConfig().GetGameModeIndex() == EGameModeIndex.GAME_MODE_QUICK)
            {
                CMenuStateMachine.HideRestartAndQuit();
            }
            else
            {
                CMenuStateMachine.HideAccept();
            }
        }

        #region labels UI

        /// <summary>
        /// Builds one column of six labels for the given column index. It maps the column to a
        /// hero, fills the name, score and statistics rows from that hero, adds each label to the
        /// panel, and appends the array to m_laLabel.
        /// </summary>
        private void CreateLabels(uint a_ui32PlayerIndex)
        {
            CGameStats stats = CGame.m_GameMgr.GetGameStats();

            Vector2 v2Size = new Vector2(.6f, .12f);
            // Column x = index * fXOffset - fX. With the defaults, two columns sit at -0.3 and
            // 0.3. With mode index 1, four columns sit at -0.75, -0.25, 0.25 and 0.75.
            float fX = 0.3f;
            float fXOffset = 0.6f;

            if (CGame.m_GameMgr.GetGameConfig().GetModeIndex() == 1)
            {
                fX = 0.75f;
                fXOffset = 0.5f;
            }

            CUILabel[] aLabel = new CUILabel[(int)EStatsIndex.STATS_NUMBER];

            //NAME
            CUILabel labelName = new CUILabel();
            // Rows run from y 0.6 (name, at 1.5 times the row size) down by 0.2 per row to -0.4
            // (aces).
            labelName.SetPosition(new Vector2(a_ui32PlayerIndex * fXOffset - fX, 0.6f));
            labelName.SetSize(v2Size * 1.5f);
            labelName.SetVisible(true);
            labelName.SetColor(Color.White);

            string s = "";

            Team pTeam;
            int iIndexHero = 0;

            // Columns below half the player count are left-team slots. With 4 players: 0 is left
            // hero 0, 1 is left hero 1, 2 is right hero 0, and 3 is right hero 1. With 2 players:
            // 0 is left hero 0, and 1 is right hero 0.
            if (a_ui32PlayerIndex < m_ui32NbPlayers / 2)
            {
                pTeam = Team.Team_Left;
                iIndexHero = (int)a_ui32PlayerIndex;
            }
            else
            {
                pTeam = Team.Team_Right;
                if (a_ui32PlayerIndex == 3)
                {
                    iIndexHero = 1;
                }
                else
                {
                    iIndexHero = 0;
                }
            }

            uint ui32IdHero = 0;

            // Finds the iIndexHero-th hero of pTeam among the first m_ui32NbPlayers heroes.
            // Setting i to the count ends the loop early. If no hero matches, ui32IdHero stays 0.
            for (int i = 0; i < m_ui32NbPlayers; i++)
            {
                if (CGame.m_lHero[i].GetRealTeam() == pTeam)
                {
                    if (iIndexHero == 0)
                    {
                        ui32IdHero = (uint)i;
                        i = (int)m_ui32NbPlayers;
                    }
                    else
                    {
                        iIndexHero--;
                    }
                }
            }
            // Humans get a gamer or profile name; AI heroes get a hero-type name.
            if (!CGame.m_lHero[(int)ui32IdHero].GetIsAI())
            {
                if (CGame.m_GameMgr.GetGameConfig().GetGameModeIndex() == EGameModeIndex.GAME_MODE_TOURNAMENT)
                {
                    CTournamentManager tournamentMgr = CGame.m_GameMgr.GetTournamentManager();

                    int iGamerIndex;

                    // Simple mode takes the next hero of the hero's side. Otherwise, hero 0 is the
                    // first left hero, hero 2 the first right hero, and any other hero the second
                    // of its side.
                    if (tournamentMgr.IsModeSimple())
                    {
                        if (CGame.m_lHero[(int)ui32IdHero].GetRealTeam() == Team.Team_Left)
                        {
                            iGamerIndex = tournamentMgr.GetNextHeroLeft().m_iGamerIndex;
                        }
                        else
                        {
                            iGamerIndex = tournamentMgr.GetNextHeroRight().m_iGamerIndex;
                        }
                    }
                    else
                    {
                        if (CGame.m_lHero[(int)ui32IdHero].GetRealTeam() == Team.Team_Left)
                        {
                            if (ui32IdHero == 0)
                            {
                                iGamerIndex = tournamentMgr.GetFirstHeroLeft().m_iGamerIndex;
                            }
                            else
                            {
                                iGamerIndex = tournamentMgr.GetSecondHeroLeft().m_iGamerIndex;
                            }
                        }
                        else
                        {
                            if (ui32IdHero == 2)
                            {
                                iGamerIndex = tournamentMgr.GetFirstHeroRight().m_iGamerIndex;
                            }
                            else
                            {
                                iGamerIndex = tournamentMgr.GetSecondHeroRight().m_iGamerIndex;
                            }
                        }
                    }

                    s += string.Format("{0}", CGame.m_lPlayerName[iGamerIndex]);
                }
                else
                {
                    // Outside tournaments, the profile name is looked up by hero index, not by
                    // column index.
                    s += string.Format("{0}", CProfileManager.GetPlayerName((int)ui32IdHero));
                }
            }
            else
            {
                // The classic hero type shows the fixed text "Classic"; any other type is looked
                // up in CHero.g_aszHeroNames.
                if (CGame.GetHeroType(ui32IdHero) == EHero.HERO_CLASSIC)
                {
                    s += "Classic";
                }
                else
                {
                    s += string.Format("{0}", CHero.g_aszHeroNames[(int)CGame.GetHeroType(ui32IdHero)]);
                }
            }

            labelName.SetText(s);

            aLabel[(int)EStatsIndex.STATS_PLAYER] = labelName;
            m_PanelGameOver.AddObject(labelName);
            //NAME END

            //SCORE
            CUILabel labelScore = new CUILabel();
            labelScore.SetPosition(new Vector2((float)a_ui32PlayerIndex * fXOffset - fX, 0.4f));
            labelScore.SetSize(v2Size);
            labelScore.SetVisible(true);
            labelScore.SetColor(Color.White);

            // A one-set game shows the points the team scored in the last set. Longer games show
            // sets won; with GetSetNb() of 3, for example, the score reads sets won.
            if (CGame.m_GameMgr.GetGameConfig().GetSetNb() == 1)
            {
                s = string.Format("{0} : {1} {2}",
                    CLocalization.GetLocText(ELocText.Score).ToString(),
                    ((CNormalMode)CGame.GetCurrentGameMode()).GetScoreManager().GetNbPointsInLastSet(CGame.m_lHero[(int)ui32IdHero].GetRealTeam()).ToString(),
                    CLocalization.GetLocText(ELocText.Points));
            }
            else
            {
                s = string.Format("{0} : {1} {2}",
                    CLocalization.GetLocText(ELocText.Score).ToString(),
                    ((CNormalMode)CGame.GetCurrentGameMode()).GetNbSets(CGame.m_lHero[(int)ui32IdHero].GetRealTeam()).ToString(),
                    CLocalization.GetLocText(ELocText.Set));
            }
            labelScore.SetText(s);

            aLabel[(int)EStatsIndex.STATS_SCORE] = labelScore;
            m_PanelGameOver.AddObject(labelScore);
            //SCORE END

            //POINT WON
            CUILabel labelWin = new CUILabel();
            labelWin.SetPosition(new Vector2((float)a_ui32PlayerIndex * fXOffset - fX, 0.2f));
            labelWin.SetSize(v2Size);
            labelWin.SetVisible(true);
            labelWin.SetColor(Color.White);
            // Statistics arrays are indexed by the mapped hero index, not by the column index.
            s = string.Format("{0} : {1}", CLocalization.GetLocText(ELocText.WinPoint), stats.m_ui32WinPointNb[ui32IdHero].ToString());
            labelWin.SetText(s);

            aLabel[(int)EStatsIndex.STATS_POINTS] = labelWin;
            m_PanelGameOver.AddObject(labelWin);
            //POINT WON END

            //FAULT
            CUILabel labelFault = new CUILabel();
            labelFault.SetPosition(new Vector2((float)a_ui32PlayerIndex * fXOffset - fX, 0.0f));
            labelFault.SetSize(v2Size);
            labelFault.SetVisible(true);
            labelFault.SetColor(Color.White);
            s = string.Format("{0} : {1}", CLocalization.GetLocText(ELocText.Fault), stats.m_ui32FaultNb[ui32IdHero].ToString());
            labelFault.SetText(s);

            aLabel[(int)EStatsIndex.STATS_FAULTS] = labelFault;
            m_PanelGameOver.AddObject(labelFault);
            //FAULT

            //POWER
            CUILabel labelPower = new CUILabel();
            labelPower.SetPosition(new Vector2((float)a_ui32PlayerIndex * fXOffset - fX, -0.2f));
            labelPower.SetSize(v2Size);
            labelPower.SetVisible(true);
            labelPower.SetColor(Color.White);
            s = string.Format("{0} : {1}", CLocalization.GetLocText(ELocText.Power), stats.m_ui32PowerUseNb[ui32IdHero].ToString());
            labelPower.SetText(s);

            aLabel[(int)EStatsIndex.STATS_POWERS] = labelPower;
            m_PanelGameOver.AddObject(labelPower);
            //POWER

            //ACE
            CUILabel labelAce = new CUILabel();
            labelAce.SetPosition(new Vector2((float)a_ui32PlayerIndex * fXOffset - fX, -0.4f));
            labelAce.SetSize(v2Size);
            labelAce.SetVisible(true);
            labelAce.SetColor(Color.White);
            s = string.Format("{0} : {1}", CLocalization.GetLocText(ELocText.Ace), stats.m_ui32AceNb[ui32IdHero].ToString());
            labelAce.SetText(s);

            aLabel[(int)EStatsIndex.STATS_ACES] = labelAce;
            m_PanelGameOver.AddObject(labelAce);
            //ACE

            m_laLabel.Add(aLabel);
        }

        #endregion

        /// <summary>
        /// Exposes the highlighted button index to the state machine.
        /// </summary>
        public override int GetButtonCurrentIndex()
        {
            return (int)m_eButton;
        }

        /// <summary>
        /// Plays the change sound only when the index differs. It un-highlights the old button and
        /// stores the new index; the new button is highlighted on the next Update through
        /// ManageSelection.
        /// </summary>
        public override void SetButtonCurrentIndex(int a_iIndex)
        {
            if (a_iIndex != (int)m_eButton)
            {
                CMenuSoundManager.GetInstance().Play(EMenuSound.MENU_SOUND_CHANGE);
            }
            ManageDeselection();
            m_eButton = (EGameOverButtonIndex)a_iIndex;
        }

        /// <summary>
        /// Rewrites the text of every stored column. Unlike CreateLabels, it uses the list position
        /// i directly for the network player name, the hero in CGame.m_lHero and the statistics
        /// arrays, with no team mapping.
        /// </summary>
        public void UpdateStats()
        {
            CGameStats stats = CGame.m_GameMgr.GetGameStats();

            for (int i = 0; i < m_laLabel.Count; i++)
            {
                string s = "";

                CUILabel[] aLabel = m_laLabel[i];

                aLabel[(int)EStatsIndex.STATS_PLAYER].SetText(CNetworkManager.GetInstance().GetPlayerName(i));
               
                // Same score rule as in CreateLabels: last-set points for a one-set game, sets won
                // otherwise.
                if (CGame.m_GameMgr.GetGameConfig().GetSetNb() == 1)
                {
                    s = string.Format("{0} : {1} {2}",
                        CLocalization.GetLocText(ELocText.Score).ToString(),
                        ((CNormalMode)CGame.GetCurrentGameMode()).GetScoreManager().GetNbPointsInLastSet(CGame.m_lHero[i].GetRealTeam()).ToString(),
                        CLocalization.GetLocText(ELocText.Points));
                }
                else
                {
                    s = string.Format("{0} : {1} {2}",
                        CLocalization.GetLocText(ELocText.Score).ToString(),
                        ((CNormalMode)CGame.GetCurrentGameMode()).GetNbSets(CGame.m_lHero[i].GetRealTeam()).ToString(),
                        CLocalization.GetLocText(ELocText.Set));
                }

                aLabel[(int)EStatsIndex.STATS_SCORE].SetText(s);

                s = string.Format("{0} : {1}", CLocalization.GetLocText(ELocText.WinPoint), stats.m_ui32WinPointNb[i].ToString());
                aLabel[(int)EStatsIndex.STATS_POINTS].SetText(s);

                s = string.Format("{0} : {1}", CLocalization.GetLocText(ELocText.Fault), stats.m_ui32FaultNb[i].ToString());
                aLabel[(int)EStatsIndex.STATS_FAULTS].SetText(s);

                s = string.Format("{0} : {1}", CLocalization.GetLocText(ELocText.Power), stats.m_ui32PowerUseNb[i].ToString());
                aLabel[(int)EStatsIndex.STATS_POWERS].SetText(s);

                s = string.Format("{0} : {1}", CLocalization.GetLocText(ELocText.Ace), stats.m_ui32AceNb[i].ToString());
                aLabel[(int)EStatsIndex.STATS_ACES].SetText(s);
            }
        }
    }
}
