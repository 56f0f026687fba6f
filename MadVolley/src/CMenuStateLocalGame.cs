/*
 * Runs the local-game menu, where player one picks one of four modes with up and down and then
 * confirms or backs out. Enter builds the panel through LoadMenu and highlights the first entry.
 * Each Update refreshes the trial locks and moves the highlight. On accept it writes the chosen
 * mode into the shared game config and returns the next menu state. The selected index
 * m_eLocalGameIndex is also the index into the button array, so the enum and the array must stay
 * in the same order. Exit unloads the panel that Enter built.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using SoulEngine.Core;
using SoulEngine.Game;
using SoulEngine.Graphic;
using SoulEngine.Tools;


namespace MadVolley
{
    public class CMenuStateLocalGame : CMenuState 
    {

        /// <summary>
        /// One button per entry of ELocalGameIndex, indexed by its integer value; the length 4 must
        /// match LOCAL_GAME_NUMBER, the count UpdateSelection wraps on.
        /// </summary>
        protected CUIButton[] m_aButtonLocalGames = new CUIButton[4];
        protected CUIPanel m_PanelLocalGame;
        protected ELocalGameIndex m_eLocalGameIndex;
        protected CUILabel m_LabelTitle;

        protected enum ELocalGameIndex
        {
            LOCAL_GAME_QUICK = 0,
            LOCAL_GAME_CLASSIC,
            LOCAL_GAME_STORY,
	        LOCAL_GAME_TOURNAMENT,


            /// <summary>
            /// Not a mode: this is the count of the entries above, used as the modulus when the
            /// selection wraps.
            /// </summary>
            LOCAL_GAME_NUMBER
        };

        public override void Enter()
        {
            base.Enter();

            LoadMenu();
            // LoadMenu leaves every button in the NORMAL state, so the first entry is highlighted
            // here explicitly.
            m_eLocalGameIndex = ELocalGameIndex.LOCAL_GAME_QUICK;
            m_aButtonLocalGames[(int)m_eLocalGameIndex].SetState(EButtonState.BUTTON_STATE_OVER);
            CMenuStateMachine.DisplayAcceptAndBack();
        }

        public override CState Update(CTimeManager a_Time)
        {

            // Trial locks are re-read every frame, so a change in trial status applies while this
            // menu is open. The old button is reset to NORMAL before the index moves, and the new
            // one is set to OVER after, so only the selected button stays highlighted.
            UpdateTrialMode();
            ManageDeselection();
            UpdateSelection();
            ManageSelection();

            CInputManager inputMgr = CGame.m_InputManager;

            // Back is checked before accept, so if both are pressed in the same frame the menu
            // returns to the start menu.
            if (inputMgr.GetInput(EInputVolley.BACK, CProfileManager.GetPlayerIndex(0)).IsPressed())
            {
                CMenuSoundManager.GetInstance().Play(EMenuSound.MENU_SOUND_BACK);
                return CMenuStateMachine.m_aStates[(int)EMenuIndex.MENU_START];
            }

            if (inputMgr.GetInput(EInputVolley.ACCEPT, CProfileManager.GetPlayerIndex(0)).IsPressed())
            {
                // A disabled entry (story or tournament in trial mode) only plays the error sound,
                // and the frame carries on to the panel update.
                if (!m_aButtonLocalGames[(int)m_eLocalGameIndex].GetDisabled())
                {
                    CMenuSoundManager.GetInstance().Play(EMenuSound.MENU_SOUND_ACCEPT);
                    switch (m_eLocalGameIndex)
                    {
                        case ELocalGameIndex.LOCAL_GAME_QUICK:
                            CProfileManager.UpdatePresenceMode(PresenceMode.ArcadeMode);
                            CGame.m_GameMgr.GetGameConfig().SetGameModeIndex(EGameModeIndex.GAME_MODE_QUICK);
                            return CMenuStateMachine.m_aStates[(int)EMenuIndex.MENU_PARAMS];
                        case ELocalGameIndex.LOCAL_GAME_CLASSIC:
                            CProfileManager.UpdatePresenceMode(PresenceMode.ArcadeMode);
                            CGame.m_GameMgr.GetGameConfig().SetGameModeIndex(EGameModeIndex.GAME_MODE_CLASSIC);
                            return CMenuStateMachine.m_aStates[(int)EMenuIndex.MENU_PARAMS];
                        case ELocalGameIndex.LOCAL_GAME_STORY:
                            CProfileManager.UpdatePresenceMode(PresenceMode.StoryMode);
                            CGame.m_GameMgr.GetGameConfig().SetGameModeIndex(EGameModeIndex.GAME_MODE_STORY);
                            CGame.m_GameMgr.GetGameConfig().SetModeIndex(0);

                            CGame.m_ui32NbPlayers = 1; // This is the only mode with 1 player in local
                            return CMenuStateMachine.m_aStates[(int)EMenuIndex.MENU_HERO_SELECTION];
                        case ELocalGameIndex.LOCAL_GAME_TOURNAMENT:
                            CProfileManager.UpdatePresenceMode(PresenceMode.SurvivalMode);
                            CGame.m_GameMgr.GetGameConfig().SetGameModeIndex(EGameModeIndex.GAME_MODE_TOURNAMENT);
                            CGame.m_GameMgr.GetGameConfig().SetModeIndex(0);

                            CGame.m_ui32NbPlayers = 0; // Reset the list of players
                            CGame.m_lPlayerName.Clear();

                            // Reset the tournament bracket
                            for (int i = 0; i < 16; ++i)
                            {
                                // Sets all 16 bracket slots to -1, so no team from an earlier
                                // tournament remains when the tournament setup menu opens.
                                CGame.m_ai32TournamentTeam[i] = -1;
                            }

                            return CMenuStateMachine.m_aStates[(int)EMenuIndex.MENU_TOURNAMENT_PARAMS];
                    }
                }
                else
                {
                    CMenuSoundManager.GetInstance().Play(EMenuSound.MENU_SOUND_WRONG);
                }
            }

            // Reached only when no transition happened, including an accept on a disabled entry.
            m_PanelLocalGame.Update(a_Time.m_fDeltaTime);

            return base.Update(a_Time);
        }
        public override void Exit()
        {
            base.Exit();
            // Releases the panel LoadMenu created; the next Enter builds a fresh one.
            m_PanelLocalGame.Unload();
            CMenuStateMachine.HideAcceptAndBack();
        }
        public void ManageDeselection()
        {
            // Must run before UpdateSelection changes the index, otherwise the previously selected
            // button would keep its OVER state.
            m_aButtonLocalGames[(int)m_eLocalGameIndex].SetState(EButtonState.BUTTON_STATE_NORMAL);
        }
        public void ManageSelection()
        {
            m_aButtonLocalGames[(int)m_eLocalGameIndex].SetState(EButtonState.BUTTON_STATE_OVER);
        }
        public bool UpdateSelection()
        {

            CInputManager inputMgr = CGame.m_InputManager;
            if (inputMgr.GetCommand(ECommandVolley.DOWN, CProfileManager.GetPlayerIndex(0)).IsActivated())
            {
                // Down wraps forward: from LOCAL_GAME_TOURNAMENT (3), 3 + 1 = 4 and 4 % 4 = 0,
                // which returns to quick play.
                m_eLocalGameIndex = (ELocalGameIndex)(((int)m_eLocalGameIndex + 1) % (int)ELocalGameIndex.LOCAL_GAME_NUMBER);
                CMenuSoundManager.GetInstance().Play(EMenuSound.MENU_SOUND_CHANGE);
            }
            else if (inputMgr.GetCommand(ECommandVolley.UP, CProfileManager.GetPlayerIndex(0)).IsActivated())
            {
                // Up wraps backward by hand rather than with modulo, since 0 - 1 would give -1;
                // from quick play it jumps to the last entry. Down is tested first, so it wins if
                // both are active.
                if (m_eLocalGameIndex == 0)
                { m_eLocalGameIndex = ELocalGameIndex.LOCAL_GAME_TOURNAMENT; }
                else
                { m_eLocalGameIndex = ((ELocalGameIndex)((int)m_eLocalGameIndex - 1)); }

                CMenuSoundManager.GetInstance().Play(EMenuSound.MENU_SOUND_CHANGE);
            }

            // Always false; the caller in this class ignores the result.
            return false;
        }

        public void LoadMenu()
        {
            CGame.m_GraphicManager.SetColorClear(Color.Black);

            // 9. initialize panel
            m_PanelLocalGame = new CUIPanel(CGame.m_ContentManager.GetMenuTexture(EMenuTexture.Background));

            m_PanelLocalGame.SetPosition(Vector2.Zero);
            // The panel is centred at the origin with a size of 2 on each axis; the child
            // positions below all lie between -1 and 1.
            m_PanelLocalGame.SetSize(new Vector2(2, 2));
            m_PanelLocalGame.SetVisible(true);

            // 12. initialize label
            m_LabelTitle = new CUILabel();
            m_LabelTitle.SetColor(Color.White);
            m_LabelTitle.SetPosition(new Vector2(0.0f, 0.8f));
            m_LabelTitle.SetSize(new Vector2(0.2f, 0.2f));
            m_LabelTitle.SetText(CLocalization.GetLocText(ELocText.TitleLocalGame));
            m_LabelTitle.SetFontIndex((int)Font.Title);
            m_LabelTitle.SetVisible(true);
            m_PanelLocalGame.AddObject(m_LabelTitle);

            // 13. initialize buttons
            uint nbButtons = (uint)m_aButtonLocalGames.Length;
            for (uint i = 0; i < nbButtons; ++i)
            {
                m_aButtonLocalGames[i] = new CUIButtonDynamic(CGame.m_ContentManager.GetMenuTexture(EMenuTexture.ButtonNormal),
                                                        CGame.m_ContentManager.GetMenuTexture(EMenuTexture.ButtonOver),
                                                        CGame.m_ContentManager.GetMenuTexture(EMenuTexture.ButtonOver));
                // Stacks the buttons downward 0.3 apart: y = 0.4, 0.1, -0.2 and -0.5 for i = 0 to
                // 3.
                m_aButtonLocalGames[i].SetPosition(new Vector2(0.0f, 0.4f - 0.3f * i));
                m_aButtonLocalGames[i].SetSize(new Vector2(0.8f, 0.15f));
                m_aButtonLocalGames[i].SetColor(Color.Black);
                m_aButtonLocalGames[i].SetVisible(true);
                m_aButtonLocalGames[i].SetState(EButtonState.BUTTON_STATE_NORMAL);
                // Entries after LOCAL_GAME_CLASSIC, that is story and tournament, are locked in
                // trial mode; UpdateTrialMode repeats this rule every frame.
                m_aButtonLocalGames[i].SetDisabled(i > (int)ELocalGameIndex.LOCAL_GAME_CLASSIC && CGame.GetIsTrialMode());

                string buttonText = "";
                // Labels follow the enum order, so button i matches ELocalGameIndex value i.
                switch (i)
                {
                    case 0:
                        buttonText += CLocalization.GetLocText(ELocText.LocalGameQuick);
                        break;
                    case 1:
                        buttonText += CLocalization.GetLocText(ELocText.LocalGameClassic);
                        break;
                    case 2:
                        buttonText += CLocalization.GetLocText(ELocText.LocalGameStory);
                        break;
                    case 3:
                        buttonText += CLocalization.GetLocText(ELocText.LocalGameTournament);
                        break;
                }

                m_aButtonLocalGames[i].SetText(buttonText);
                m_PanelLocalGame.AddObject(m_aButtonLocalGames[i]);
            }
        }

        protected void UpdateTrialMode()
        {
            bool bIsTrialMode = CGame.GetIsTrialMode();

            uint nbButtons = (uint)m_aButtonLocalGames.Length;
            for (uint i = 0; i < nbButtons; ++i)
            {
                // Same rule as in LoadMenu: quick and classic stay enabled, while story and
                // tournament follow the current trial flag.
                m_aButtonLocalGames[i].SetDisabled(i > (int)ELocalGameIndex.LOCAL_GAME_CLASSIC ? bIsTrialMode : false);
            }
        }
    }
}
