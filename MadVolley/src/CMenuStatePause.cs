/*
 * Runs the in-game pause menu as a menu state. Enter builds a panel with a title and a vertical
 * column of buttons. Update moves one highlighted selection with the up and down commands, and
 * acts on accept or back by returning the next state. Exit unloads the panel. The Restart button
 * exists only while the current game mode is a mini-game, and navigation steps over its slot
 * otherwise. In a network session only the gamer who paused can drive the menu. Restart rebuilds
 * the same mini-game through InitGame, and Quit resets the game and returns to the start menu.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoulEngine.Game;
using SoulEngine.Core;

namespace MadVolley
{
    public class CMenuStatePause : CMenuState
    {
        /// <summary>
        /// Slots in top-to-bottom menu order. The order matters because Update wraps the selection
        /// by arithmetic on the underlying integers. SELECTION_NUMBER is the count (5) used as the
        /// modulus, not a selectable entry.
        /// </summary>
        protected enum ESelectionIndex
        {
            SELECTION_BACK,
            SELECTION_OPTIONS,
            SELECTION_TUTO,
            SELECTION_RESTART,
            SELECTION_QUIT,
            SELECTION_NUMBER
        };

        protected CUIButton m_ButtonBack;
        protected CUIButton m_ButtonOptions;
        protected CUIButton m_ButtonTuto;
        protected CUIButton m_ButtonRestart;
        protected CUIButton m_ButtonQuit;
        /// <summary>
        /// Index of the highlighted button. Update returns the button it names to normal, moves the
        /// selection, then sets the new one to over, so after each Update only this button is
        /// highlighted.
        /// </summary>
        protected ESelectionIndex m_eCurrentSelection;
        protected CUILabel m_LabelTitle;
        protected CUIPanel m_Panel;

        public override void Enter()
        {
            base.Enter();
            // Every entry into the pause menu starts on Back, and all controls below are built
            // afresh, replacing whatever an earlier Enter created.
            m_eCurrentSelection = ESelectionIndex.SELECTION_BACK;

            // The panel is the root that every label and button is added to, so Update and Exit
            // only need to touch the panel.
            m_Panel = new CUIPanel(CGame.m_ContentManager.GetMenuTexture(EMenuTexture.Background));
            m_Panel.SetPosition(Vector2.Zero);
            m_Panel.SetSize(new Vector2(2, 2));
            m_Panel.SetVisible(true);

            m_LabelTitle = new CUILabel();
            m_LabelTitle.SetColor(Color.White);
            m_LabelTitle.SetPosition(new Vector2(0, 0.8f));
            m_LabelTitle.SetSize(new Vector2(0.2f, 0.2f));
            m_LabelTitle.SetText(CLocalization.GetLocText(ELocText.TitlePause));
            m_LabelTitle.SetFontIndex(3);
            m_LabelTitle.SetVisible(true);
            m_Panel.AddObject(m_LabelTitle);

            // Buttons stack downward from y 0.5 in steps of 0.3. In a mini-game the positions are
            // Back 0.5, Options 0.2, Tuto -0.1, Restart -0.4 and Quit -0.7. Without Restart, Quit
            // sits at -0.4, so no gap appears.
            Vector2 v2Pos = new Vector2(0.0f, 0.5f);
            Vector2 v2Size = new Vector2(0.8f, 0.15f);

            // The same over texture is passed as both the second and the third texture.
            m_ButtonBack = new CUIButton(CGame.m_ContentManager.GetMenuTexture(EMenuTexture.ButtonNormal), CGame.m_ContentManager.GetMenuTexture(EMenuTexture.ButtonOver), CGame.m_ContentManager.GetMenuTexture(EMenuTexture.ButtonOver));
            m_ButtonBack.SetPosition(v2Pos);
            m_ButtonBack.SetSize(v2Size);
            m_ButtonBack.SetColor(Color.Black);
            m_ButtonBack.SetVisible(true);
            m_ButtonBack.SetText(CLocalization.GetLocText(ELocText.PauseBack));
            m_ButtonBack.SetState(EButtonState.BUTTON_STATE_NORMAL);
            m_Panel.AddObject(m_ButtonBack);

            v2Pos -= new Vector2(0, 0.3f);

            m_ButtonOptions = new CUIButton(CGame.m_ContentManager.GetMenuTexture(EMenuTexture.ButtonNormal), CGame.m_ContentManager.GetMenuTexture(EMenuTexture.ButtonOver), CGame.m_ContentManager.GetMenuTexture(EMenuTexture.ButtonOver));
            m_ButtonOptions.SetPosition(v2Pos);
            m_ButtonOptions.SetSize(v2Size);
            m_ButtonOptions.SetColor(Color.Black);
            m_ButtonOptions.SetVisible(true);
            m_ButtonOptions.SetText(CLocalization.GetLocText(ELocText.PauseOptions));
            m_ButtonOptions.SetState(EButtonState.BUTTON_STATE_NORMAL);
            m_Panel.AddObject(m_ButtonOptions);

            v2Pos -= new Vector2(0, 0.3f);

            m_ButtonTuto = new CUIButton(CGame.m_ContentManager.GetMenuTexture(EMenuTexture.ButtonNormal), CGame.m_ContentManager.GetMenuTexture(EMenuTexture.ButtonOver), CGame.m_ContentManager.GetMenuTexture(EMenuTexture.ButtonOver));
            m_ButtonTuto.SetPosition(v2Pos);
            m_ButtonTuto.SetSize(v2Size);
            m_ButtonTuto.SetColor(Color.Black);
            m_ButtonTuto.SetVisible(true);
            m_ButtonTuto.SetText(CLocalization.GetLocText(ELocText.PauseTuto));
            m_ButtonTuto.SetState(EButtonState.BUTTON_STATE_NORMAL);
            m_Panel.AddObject(m_ButtonTuto);

            // Restart is created only when the current mode is a mini-game. Otherwise Update's up
            // and down handling steps over SELECTION_RESTART.
            if (CGame.GetCurrentGameMode() is CMiniGame)
            {
                v2Pos -= new Vector2(0, 0.3f);

                m_ButtonRestart = new CUIButton(CGame.m_ContentManager.GetMenuTexture(EMenuTexture.ButtonNormal), CGame.m_ContentManager.GetMenuTexture(EMenuTexture.ButtonOver), CGame.m_ContentManager.GetMenuTexture(EMenuTexture.ButtonOver));
                m_ButtonRestart.SetPosition(v2Pos);
                m_ButtonRestart.SetSize(v2Size);
                m_ButtonRestart.SetColor(Color.Black);
                m_ButtonRestart.SetVisible(true);
                m_ButtonRestart.SetText(CLocalization.GetLocText(ELocText.PauseRestart));
                m_ButtonRestart.SetState(EButtonState.BUTTON_STATE_NORMAL);
                m_Panel.AddObject(m_ButtonRestart);
            }

            v2Pos -= new Vector2(0, 0.3f);

            m_ButtonQuit = new CUIButton(CGame.m_ContentManager.GetMenuTexture(EMenuTexture.ButtonNormal), CGame.m_ContentManager.GetMenuTexture(EMenuTexture.ButtonOver), CGame.m_ContentManager.GetMenuTexture(EMenuTexture.ButtonOver));
            m_ButtonQuit.SetPosition(v2Pos);
            m_ButtonQuit.SetSize(v2Size);
            m_ButtonQuit.SetColor(Color.Black);
            m_ButtonQuit.SetVisible(true);
            m_ButtonQuit.SetText(CLocalization.GetLocText(ELocText.PauseQuit));
            m_ButtonQuit.SetState(EButtonState.BUTTON_STATE_NORMAL);
            m_Panel.AddObject(m_ButtonQuit);

            // Clears to black and shows the accept and back prompts, which Exit hides again.
            CGame.m_GraphicManager.SetColorClear(Color.Black);
            CMenuStateMachine.DisplayAcceptAndBack();
        }

        /// <summary>
        /// Called each frame. It clears the highlight, applies navigation and re-highlights, then
        /// handles back and accept. It returns another state, this state, or whatever base.Update
        /// returns when nothing was chosen.
        /// </summary>
        public override CState Update(CTimeManager a_Time)
        {
            CInputManager inputMgr = CGame.m_InputManager;

            // The highlight is removed from the current button first. The second switch
            // re-highlights whichever button the selection ends on, so a move never leaves two
            // buttons in the over state.
            switch (m_eCurrentSelection)
            {
                case ESelectionIndex.SELECTION_BACK:
                    m_ButtonBack.SetState(EButtonState.BUTTON_STATE_NORMAL);
                    break;
                case ESelectionIndex.SELECTION_OPTIONS:
                    m_ButtonOptions.SetState(EButtonState.BUTTON_STATE_NORMAL);
                    break;
                case ESelectionIndex.SELECTION_TUTO:
                    m_ButtonTuto.SetState(EButtonState.BUTTON_STATE_NORMAL);
                    break;
                case ESelectionIndex.SELECTION_RESTART:
                    m_ButtonRestart.SetState(EButtonState.BUTTON_STATE_NORMAL);
                    break;
                case ESelectionIndex.SELECTION_QUIT:
                    m_ButtonQuit.SetState(EButtonState.BUTTON_STATE_NORMAL);
                    break;
            }

            CNetworkManager netMgr = CNetworkManager.GetInstance();
            // Input is read only when no network session is working or the pausing gamer is local,
            // so in online play only the gamer who paused controls the menu.
            if (!netMgr.IsWorking() || CGame.IsLocalGamer(netMgr.GetPauseGamer()))
            {
                // Menu Up
                if (inputMgr.GetCommand(ECommandVolley.UP, CProfileManager.GetPlayerIndex(0)).IsActivated())
                {
                    // Up wraps from the top slot to the bottom: from Back (0) the selection
                    // becomes SELECTION_NUMBER - 1, which is Quit (4).
                    if (m_eCurrentSelection == (ESelectionIndex)0)
                        m_eCurrentSelection = (ESelectionIndex)(ESelectionIndex.SELECTION_NUMBER - (ESelectionIndex)1);
                    else
                        m_eCurrentSelection = m_eCurrentSelection - 1;

                    // Without a Restart button the empty slot is skipped one step further up. For
                    // example, Up from Quit (4) lands on Restart (3) and is moved to Tuto (2).
                    if(!(CGame.GetCurrentGameMode() is CMiniGame) && m_eCurrentSelection == ESelectionIndex.SELECTION_RESTART)
                        m_eCurrentSelection = m_eCurrentSelection - 1;

                    CMenuSoundManager.GetInstance().Play(EMenuSound.MENU_SOUND_CHANGE);
                }
                // Menu Down
                else if (inputMgr.GetCommand(ECommandVolley.DOWN, CProfileManager.GetPlayerIndex(0)).IsActivated())
                {
                    // Down advances modulo the count of 5, so from Quit (4) it wraps to Back,
                    // since (4 + 1) % 5 = 0.
                    m_eCurrentSelection = (ESelectionIndex)(((int)m_eCurrentSelection + 1) % (int)ESelectionIndex.SELECTION_NUMBER);

                    // The same skip going down: Down from Tuto (2) lands on Restart (3) and moves
                    // on to Quit (4).
                    if(!(CGame.GetCurrentGameMode() is CMiniGame) && m_eCurrentSelection == ESelectionIndex.SELECTION_RESTART)
                        m_eCurrentSelection = (ESelectionIndex)(((int)m_eCurrentSelection + 1) % (int)ESelectionIndex.SELECTION_NUMBER);
                    
                    CMenuSoundManager.GetInstance().Play(EMenuSound.MENU_SOUND_CHANGE);
                }
            }

            // Highlights the button now selected. If nothing moved, this restores the highlight
            // cleared by the first switch.
            switch (m_eCurrentSelection)
            {
                case ESelectionIndex.SELECTION_BACK:
                    m_ButtonBack.SetState(EButtonState.BUTTON_STATE_OVER);
                    break;
                case ESelectionIndex.SELECTION_OPTIONS:
                    m_ButtonOptions.SetState(EButtonState.BUTTON_STATE_OVER);
                    break;
                case ESelectionIndex.SELECTION_TUTO:
                    m_ButtonTuto.SetState(EButtonState.BUTTON_STATE_OVER);
                    break;
                case ESelectionIndex.SELECTION_RESTART:
                    m_ButtonRestart.SetState(EButtonState.BUTTON_STATE_OVER);
                    break;
                case ESelectionIndex.SELECTION_QUIT:
                    m_ButtonQuit.SetState(EButtonState.BUTTON_STATE_OVER);
                    break;
            }

            // The want-pause flag is cleared every frame. It is raised again only in a frame where
            // a client chooses Back.
            netMgr.SetWantPause(false);
            if (!netMgr.IsWorking() || CGame.IsLocalGamer(netMgr.GetPauseGamer()))
            {
                // Menu Back
                if (inputMgr.GetInput(EInputVolley.BACK, CProfileManager.GetPlayerIndex(0)).IsPressed())
                {
                    // Sounds are resumed before the back sound plays, for both clients and
                    // non-clients.
                    CYellowPages.GetServiceAudio().ResumeAllSound();
                    CMenuSoundManager.GetInstance().Play(EMenuSound.MENU_SOUND_BACK);

                    // A client does not leave the pause state itself: it raises the flag and stays
                    // here. A non-client returns the game state directly.
                    if (CGame.IsClient())
                    {
                        netMgr.SetWantPause(true);
                    }
                    else
                        return CMenuStateMachine.m_aStates[(int)EMenuIndex.MENU_GAME];
                }

                // Menu Accept
                if (inputMgr.GetInput(EInputVolley.ACCEPT, CProfileManager.GetPlayerIndex(0)).IsPressed())
                {
                    // Every listed case returns, so a handled accept ends this frame's Update
                    // without reaching the panel update below.
                    switch (m_eCurrentSelection)
                    {
                        case ESelectionIndex.SELECTION_BACK:
                            CMenuSoundManager.GetInstance().Play(EMenuSound.MENU_SOUND_ACCEPT);
                            CYellowPages.GetServiceAudio().ResumeAllSound();
                            if (CGame.IsClient())
                            {
                                netMgr.SetWantPause(true);
                                return this;
                            }
                            else
                                return CMenuStateMachine.m_aStates[(int)EMenuIndex.MENU_GAME];

                        case ESelectionIndex.SELECTION_OPTIONS:
                            CMenuSoundManager.GetInstance().Play(EMenuSound.MENU_SOUND_ACCEPT);
                            // Options and Tuto are handed this state through SetStatePrecedent
                            // before being returned as the next state.
                            CMenuStateOptions stateOptions = (CMenuStateOptions)(CMenuStateMachine.m_aStates[(int)EMenuIndex.MENU_OPTIONS]);
                            stateOptions.SetStatePrecedent(this);
                            return stateOptions;

                        case ESelectionIndex.SELECTION_TUTO:
                            CMenuSoundManager.GetInstance().Play(EMenuSound.MENU_SOUND_ACCEPT);
                            CMenuStateTuto stateTuto = (CMenuStateTuto)(CMenuStateMachine.m_aStates[(int)EMenuIndex.MENU_TUTO]);
                            stateTuto.SetStatePrecedent(this);
                            return stateTuto;

                        case ESelectionIndex.SELECTION_RESTART:
                            // The running mode's type is mapped back to its EMiniGame value, so
                            // InitGame can build a fresh instance of the same game. For example, a
                            // CMiniGameStamina gives Stamina, and InitGame then creates a new
                            // CMiniGameStamina. A mode matching none of the tests keeps 0, the
                            // first EMiniGame value.
                            uint ui32MiniGameType = 0;
                            IGameMode currentGameMode = CGame.GetCurrentGameMode();
                            if (currentGameMode is CMiniGameAim)
                                ui32MiniGameType = (uint)CSaveManager.EMiniGame.Target;
                            else if (currentGameMode is CMiniGameJuggle)
                                ui32MiniGameType = (uint)CSaveManager.EMiniGame.Missile;
                            else if (currentGameMode is CMiniGameStamina)
                                ui32MiniGameType = (uint)CSaveManager.EMiniGame.Stamina;
                            else if (currentGameMode is CMiniGameArkanoid)
                                ui32MiniGameType = (uint)CSaveManager.EMiniGame.Arkanoid;
                            else if (currentGameMode is CMiniGameBasket)
                                ui32MiniGameType = (uint)CSaveManager.EMiniGame.Basket;

                            // Heroes are stopped and the game is reset before InitGame runs, so
                            // the new mini-game is created on a reset game.
                            foreach (CHero hero in CGame.m_lHero)
                            {
                                hero.Stop();
                            }
                            CGame.ResetGame();
                            InitGame(ui32MiniGameType);

                            CMenuSoundManager.GetInstance().Play(EMenuSound.MENU_SOUND_ACCEPT);
                            return CMenuStateMachine.m_aStates[(int)EMenuIndex.MENU_GAME];

                        case ESelectionIndex.SELECTION_QUIT:
                            // Quit tears down in the same order as Restart. It then switches back
                            // to menu music and stops all sounds before playing the accept sound
                            // and returning the start menu.
                            foreach (CHero hero in CGame.m_lHero)
                            {
                                hero.Stop();
                            }
                            CGame.ResetGame();
                            CMenuSoundManager.GetInstance().PlayMusic();
                            CYellowPages.GetServiceAudio().StopAllSound();
                            CMenuSoundManager.GetInstance().Play(EMenuSound.MENU_SOUND_ACCEPT);
                            return CMenuStateMachine.m_aStates[(int)EMenuIndex.MENU_START];
                    }
                }
            }

            // Reached only when no accept case and no non-client Back returned earlier. The panel
            // advances by m_fRealDeltaTime.
            m_Panel.Update(a_Time.m_fRealDeltaTime);

            return base.Update(a_Time);
        }

        public override void Exit()
        {
            base.Exit();
            // Drops the panel built by Enter; the next Enter builds a new one.
            m_Panel.Unload();
            CMenuStateMachine.HideAcceptAndBack();
        }

        /// <summary>
        /// Creates a new mini-game from its EMiniGame value, with any value outside the first four
        /// giving Basket. Hero slot 0 is forced to the classic hero before the indexes are
        /// initialized. The mode is created and started before it becomes current, and the game
        /// config is set to the mini-games mode index last.
        /// </summary>
        private void InitGame(uint a_ui32MiniGameType)
        {
            IGameMode miniGame;
            if (a_ui32MiniGameType == (uint)CSaveManager.EMiniGame.Target)
                miniGame = new CMiniGameAim();
            else if (a_ui32MiniGameType == (uint)CSaveManager.EMiniGame.Missile)
                miniGame = new CMiniGameJuggle();
            else if (a_ui32MiniGameType == (uint)CSaveManager.EMiniGame.Stamina)
                miniGame = new CMiniGameStamina();
            else if (a_ui32MiniGameType == (uint)CSaveManager.EMiniGame.Arkanoid)
                miniGame = new CMiniGameArkanoid();
            else
                miniGame = new CMiniGameBasket();

            CGame.m_aeHeroIndex[0] = EHero.HERO_CLASSIC;
            CGame.InitializeHeroIndexes();
            miniGame.CreateGameMode();
            miniGame.Start();
            CGame.SetCurrentGameMode(miniGame);
            CGame.m_GameMgr.GetGameConfig().SetGameModeIndex(EGameModeIndex.GAME_MODE_MINI_GAMES);
        }


        /// <summary>
        /// Exposes the selection as an int in ESelectionIndex order; for example, Tuto is 2.
        /// </summary>
        public override int GetButtonCurrentIndex() { return (int)m_eCurrentSelection; }
        /// <summary>
        /// Plays the change sound only when the index differs, returns the old button to normal,
        /// and stores the new index without highlighting it. The next Update's second switch sets
        /// the new button to over. The caller supplies the index in ESelectionIndex order.
        /// </summary>
        public override void SetButtonCurrentIndex(int a_iIndex)
        {
            if (a_iIndex != (int)m_eCurrentSelection)
                CMenuSoundManager.GetInstance().Play(EMenuSound.MENU_SOUND_CHANGE);

            switch (m_eCurrentSelection)
            {
                case ESelectionIndex.SELECTION_BACK:
                    m_ButtonBack.SetState(EButtonState.BUTTON_STATE_NORMAL);
                    break;
                case ESelectionIndex.SELECTION_OPTIONS:
                    m_ButtonOptions.SetState(EButtonState.BUTTON_STATE_NORMAL);
                    break;
                case ESelectionIndex.SELECTION_TUTO:
                    m_ButtonTuto.SetState(EButtonState.BUTTON_STATE_NORMAL);
                    break;
                case ESelectionIndex.SELECTION_RESTART:
                    m_ButtonRestart.SetState(EButtonState.BUTTON_STATE_NORMAL);
                    break;
                case ESelectionIndex.SELECTION_QUIT:
                    m_ButtonQuit.SetState(EButtonState.BUTTON_STATE_NORMAL);
                    break;
            }

            m_eCurrentSelection = (ESelectionIndex)a_iIndex;
        }
    }
}
