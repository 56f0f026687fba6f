/*
 * Runs the Help & Options menu as one state of the menu state machine. Enter builds a full-screen
 * panel with a title and four stacked buttons, shows the accept/back prompts and pauses all sound.
 * Update is called each frame: it moves the highlight with up/down, then returns either the Start
 * menu on Back, the state for the chosen entry on Accept, or the base class's result. Exit unloads
 * the panel, hides the prompts and resumes sound. Update depends on m_Panel and the buttons that
 * Enter creates, so Enter must run before the first Update.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SoulEngine.Core;
using SoulEngine.Game;
using SoulEngine.Graphic;
using SoulEngine.Services;



namespace MadVolley
{
    // Classe du menu "Help & Options"
    public class CMenuStateHelpOptions : CMenuState
    {

        /// <summary>
        /// Order sets the on-screen order top to bottom and the up/down wrap; SELECTION_NUMBER is
        /// the count sentinel.
        /// </summary>
        protected enum ESelectionIndex
        {
            /// <summary>
            /// Values run 0 to 3 in declaration order, and Update's up/down arithmetic relies on
            /// them being contiguous from 0, with SELECTION_NUMBER equal to 4.
            /// </summary>
            SELECTION_OPTIONS,
            SELECTION_TUTO,
            SELECTION_CREDITS,
            SELECTION_QUIT,

            SELECTION_NUMBER
        }
        /// <summary>
        /// All four buttons are rebuilt on every Enter and added to m_Panel; Update only switches
        /// their state between NORMAL and OVER.
        /// </summary>
        protected CUIButton m_ButtonOptions;
        protected CUIButton m_ButtonTuto;
        protected CUIButton m_ButtonCredits;
        protected CUIButton m_ButtonQuit;
        /// <summary>
        /// Names the highlighted entry: after each Update, the button it names is in OVER state and
        /// the others are in NORMAL.
        /// </summary>
        protected ESelectionIndex m_eCurrentSelection;
        protected CUILabel m_LabelTitle;
        /// <summary>
        /// Holds the title and the buttons added through AddObject; Update drives it once per frame
        /// and Exit unloads it.
        /// </summary>
        protected CUIPanel m_Panel;





        public override void Enter()
        {
            // The base Enter runs before anything is built, and the UI is recreated from scratch
            // here, so no selection or button state survives from a previous visit.
            base.Enter();

            // Selection always restarts on Options when the menu is entered.
            m_eCurrentSelection = ESelectionIndex.SELECTION_OPTIONS;

            // Menu creation
            m_Panel = new CUIPanel(CGame.m_ContentManager.GetMenuTexture(EMenuTexture.Background));
            m_Panel.SetPosition(new Vector2(0.0f, 0.0f));
            m_Panel.SetSize(new Vector2(2.0f, 2.0f));
            m_Panel.SetVisible(true);

            m_LabelTitle = new CUILabel();
            m_LabelTitle.SetColor(Color.White);
            m_LabelTitle.SetPosition(new Vector2(0.0f, 0.8f));
            m_LabelTitle.SetSize(new Vector2(0.2f, 0.2f));
            m_LabelTitle.SetText(CLocalization.GetLocText(ELocText.TitleHelpOptions));
            m_LabelTitle.SetFontIndex(3);
            m_LabelTitle.SetVisible(true);
            m_Panel.AddObject(m_LabelTitle);

			// Start above the first slot and step down 0.3 before each button: Options at y 0.3,
			// Tuto 0.0, Credits -0.3, Quit -0.6.
			Vector2 buttonPos = new Vector2(0.0f, 0.6f);
			Vector2 buttonSize = new Vector2(0.8f, 0.15f);
			buttonPos -= new Vector2(0.0f, 0.3f);
            m_ButtonOptions = new CUIButton(CGame.m_ContentManager.GetMenuTexture(EMenuTexture.ButtonNormal),
                                            CGame.m_ContentManager.GetMenuTexture(EMenuTexture.ButtonOver),
                                            CGame.m_ContentManager.GetMenuTexture(EMenuTexture.ButtonOver));
            m_ButtonOptions.SetPosition(buttonPos);
            m_ButtonOptions.SetSize(buttonSize);
            m_ButtonOptions.SetColor(Color.Black);
            m_ButtonOptions.SetVisible(true);
            m_ButtonOptions.SetText(CLocalization.GetLocText(ELocText.PauseOptions));
            // Every button starts NORMAL, including Options, so the highlight on Options first
            // appears on the first Update.
            m_ButtonOptions.SetState(EButtonState.BUTTON_STATE_NORMAL);
            m_Panel.AddObject(m_ButtonOptions);

			buttonPos -= new Vector2(0.0f, 0.3f);
            m_ButtonTuto = new CUIButton(CGame.m_ContentManager.GetMenuTexture(EMenuTexture.ButtonNormal),
                                            CGame.m_ContentManager.GetMenuTexture(EMenuTexture.ButtonOver),
                                            CGame.m_ContentManager.GetMenuTexture(EMenuTexture.ButtonOver));
            m_ButtonTuto.SetPosition(buttonPos);
            m_ButtonTuto.SetSize(buttonSize);
            m_ButtonTuto.SetColor(Color.Black);
            m_ButtonTuto.SetVisible(true);
            m_ButtonTuto.SetText(CLocalization.GetLocText(ELocText.PauseTuto));
            m_ButtonTuto.SetState(EButtonState.BUTTON_STATE_NORMAL);
            m_Panel.AddObject(m_ButtonTuto);

			buttonPos -= new Vector2(0.0f, 0.3f);
            m_ButtonCredits = new CUIButton(CGame.m_ContentManager.GetMenuTexture(EMenuTexture.ButtonNormal),
                                            CGame.m_ContentManager.GetMenuTexture(EMenuTexture.ButtonOver),
                                            CGame.m_ContentManager.GetMenuTexture(EMenuTexture.ButtonOver));
            m_ButtonCredits.SetPosition(buttonPos);
            m_ButtonCredits.SetSize(buttonSize);
            m_ButtonCredits.SetColor(Color.Black);
            m_ButtonCredits.SetVisible(true);
            m_ButtonCredits.SetText(CLocalization.GetLocText(ELocText.StartCredits));
            m_ButtonCredits.SetState(EButtonState.BUTTON_STATE_NORMAL);
            m_Panel.AddObject(m_ButtonCredits);

			buttonPos -= new Vector2(0.0f, 0.3f);
            m_ButtonQuit = new CUIButton(CGame.m_ContentManager.GetMenuTexture(EMenuTexture.ButtonNormal),
                                            CGame.m_ContentManager.GetMenuTexture(EMenuTexture.ButtonOver),
                                            CGame.m_ContentManager.GetMenuTexture(EMenuTexture.ButtonOver));
            m_ButtonQuit.SetPosition(buttonPos);
            m_ButtonQuit.SetSize(buttonSize);
            m_ButtonQuit.SetColor(Color.Black);
            m_ButtonQuit.SetVisible(true);
            m_ButtonQuit.SetText(CLocalization.GetLocText(ELocText.StartQuitToDashboard));
            m_ButtonQuit.SetState(EButtonState.BUTTON_STATE_NORMAL);
            m_Panel.AddObject(m_ButtonQuit);

            CGame.m_GraphicManager.SetColorClear(Color.Black);

            // Paired with HideAcceptAndBack in Exit; removing either call leaves the prompts in
            // the wrong state after leaving this menu.
            CMenuStateMachine.DisplayAcceptAndBack();

			// All game sound is paused while this menu is open; Exit resumes it.
			CYellowPages.GetServiceAudio().PauseAllSound();
        }

        // Fonction principale du state, a appeler chaque frame
        public override CState Update(CTimeManager a_Time)
        {
            CInputManager inputMgr = CGame.m_InputManager;

            // Mange selection resetting
            switch (m_eCurrentSelection)
            {
                case ESelectionIndex.SELECTION_OPTIONS:
                    m_ButtonOptions.SetState(EButtonState.BUTTON_STATE_NORMAL);
                    break;
                case ESelectionIndex.SELECTION_TUTO:
                    m_ButtonTuto.SetState(EButtonState.BUTTON_STATE_NORMAL);
                    break;
                case ESelectionIndex.SELECTION_CREDITS:
                    m_ButtonCredits.SetState(EButtonState.BUTTON_STATE_NORMAL);
                    break;
                case ESelectionIndex.SELECTION_QUIT:
                    m_ButtonQuit.SetState(EButtonState.BUTTON_STATE_NORMAL);
                    break;
                default:
                    break;
            }


            // Selection update
            if (inputMgr.GetCommand(ECommandVolley.UP, CProfileManager.GetPlayerIndex(0)).IsActivated())
            {
                // Manual wrap from the first entry to the last, since subtracting from 0 would
                // leave the enum range.
                if (m_eCurrentSelection == ESelectionIndex.SELECTION_OPTIONS)
                {
                    m_eCurrentSelection = ESelectionIndex.SELECTION_QUIT;
                }
                else
                    m_eCurrentSelection = (ESelectionIndex)(((int)m_eCurrentSelection) - 1);

                CMenuSoundManager.GetInstance().Play(EMenuSound.MENU_SOUND_CHANGE);
            }
            else if (inputMgr.GetCommand(ECommandVolley.DOWN, CProfileManager.GetPlayerIndex(0)).IsActivated())
            {
                // Forward wrap: from Quit, (3 + 1) % 4 gives Options.
                m_eCurrentSelection = (ESelectionIndex)((((int)m_eCurrentSelection) + 1) % (int)ESelectionIndex.SELECTION_NUMBER);
                CMenuSoundManager.GetInstance().Play(EMenuSound.MENU_SOUND_CHANGE);
            }

            // Mange selection hilight
            switch (m_eCurrentSelection)
            {
                case ESelectionIndex.SELECTION_OPTIONS:
                    m_ButtonOptions.SetState(EButtonState.BUTTON_STATE_OVER);
                    break;
                case ESelectionIndex.SELECTION_TUTO:
                    m_ButtonTuto.SetState(EButtonState.BUTTON_STATE_OVER);
                    break;
                case ESelectionIndex.SELECTION_CREDITS:
                    m_ButtonCredits.SetState(EButtonState.BUTTON_STATE_OVER);
                    break;
                case ESelectionIndex.SELECTION_QUIT:
                    m_ButtonQuit.SetState(EButtonState.BUTTON_STATE_OVER);
                    break;
                default:
                    break;
            }

            // Back
            if (inputMgr.GetInput(EInputVolley.BACK, CProfileManager.GetPlayerIndex(0)).IsPressed())
            {
                CMenuSoundManager.GetInstance().Play(EMenuSound.MENU_SOUND_BACK);
                return CMenuStateMachine.m_aStates[(int)EMenuIndex.MENU_START];
            }

            // Validate selection
            if (inputMgr.GetInput(EInputVolley.ACCEPT, CProfileManager.GetPlayerIndex(0)).IsPressed())
            {
                CMenuSoundManager.GetInstance().Play(EMenuSound.MENU_SOUND_ACCEPT);
                switch (m_eCurrentSelection)
                {
                    case ESelectionIndex.SELECTION_OPTIONS:
                        // Options and tutorial are told to return here; credits gets no return
                        // state and is not told where to go back to.
                        CMenuStateOptions optionMenu = (CMenuStateOptions)CMenuStateMachine.m_aStates[(int)EMenuIndex.MENU_OPTIONS];
                        optionMenu.SetStatePrecedent(this);
                        return optionMenu;
                    case ESelectionIndex.SELECTION_TUTO:
                        CMenuStateTuto tutoMenu = (CMenuStateTuto)CMenuStateMachine.m_aStates[(int)EMenuIndex.MENU_TUTO];
                        tutoMenu.SetStatePrecedent(this);
                        return tutoMenu;
                    case ESelectionIndex.SELECTION_CREDITS:
                        return CMenuStateMachine.m_aStates[(int)EMenuIndex.MENU_CREDITS];
                    case ESelectionIndex.SELECTION_QUIT:
                        // Asks the game to exit; returning this keeps the state machine on this
                        // menu for the current frame.
                        CGame.GetInstance().Exit();
                        return (this);
                    default:
                        // This case is reached only if the selection held SELECTION_NUMBER, which
                        // neither Enter nor the wrap arithmetic ever assigns. The frame then
                        // carries on as if nothing was accepted.
                        break;
                }
            }

            // Real delta time, unlike the online menu, which uses the regular delta.
            m_Panel.Update(a_Time.m_fRealDeltaTime);

            // When no input above produced a transition, the base class decides which state comes
            // next.
            return base.Update(a_Time);
        }

        // Appele de la sortie d'etat 
        public override void Exit()
        {
            // Undoes what Enter set up. Because Enter rebuilds the panel, the unloaded panel is
            // never used again.
            base.Exit();
            m_Panel.Unload();

            CMenuStateMachine.HideAcceptAndBack();

            // Paired with PauseAllSound in Enter; the Start menu test expects a looping sound to
            // be playing again after Escape returns there.
            CYellowPages.GetServiceAudio().ResumeAllSound();
        }


    }
}
