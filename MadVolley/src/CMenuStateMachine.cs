/*
 * Runs the game's menu screens as a finite state machine. The constructor fills a shared static
 * array with one instance of each menu state, indexed by EMenuIndex, and wires a few button-driven
 * transitions. Initialize must run next: it creates the on-screen prompts and the fade, and starts
 * at the logo state. Each frame, Update lets the current state choose the next one; when it
 * differs, a fade starts and the switch happens during the fade-in phase. The static Display/Hide
 * helpers show the shared accept/back/restart/quit prompts and record which set is shown, so
 * Update can hide them while pad 0 is disconnected and restore them afterwards.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using SoulEngine;
using SoulEngine.Core;
using SoulEngine.Game;
using SoulEngine.Graphic;

namespace MadVolley
{
    /// <summary>
    /// Extends the engine state machine with fades, shared prompt widgets and access to the current
    /// menu by index; most widgets are static so menu states can toggle them without a reference to
    /// the machine.
    /// </summary>
    public class CMenuStateMachine : CFiniteStateMachine
    {
        /// <summary>
        /// Screen positions passed to Create2DQuad and CText2D.SetPosition; every prompt uses a Y
        /// of -0.9, so all of them sit on one row.
        /// </summary>
        public static float BUTTON_ACCEPT_X = 0.8f;
        public static float BUTTON_ACCEPT_Y = -0.9f;
        public static float BUTTON_BACK_X = -0.8f;
        public static float BUTTON_BACK_Y = -0.9f;
        /// <summary>
        /// Centre positions used by DisplayAccept, DisplayAcceptBlack and DisplayBack when a single
        /// prompt is shown on its own.
        /// </summary>
        public static float BUTTON_CENTER_X = -0.11f;
        public static float BUTTON_CENTER_Y = -0.9f;
        public static float TEXT_ACCEPT_X = 0.6f;
        public static float TEXT_ACCEPT_Y = -0.9f;
        public static float TEXT_BACK_X = -0.65f;
        public static float TEXT_BACK_Y = -0.9f;
        public static float TEXT_CENTER_X = 0.05f;
        public static float TEXT_CENTER_Y = -0.9f;
        
        /// <summary>
        /// Only two button quads exist; the Restart and Quit texts are drawn next to these same
        /// accept and back quads.
        /// </summary>
        public static CRenderable2DQuad m_QuadAccept = null;
        public static CRenderable2DQuad m_QuadBack = null;
        public static CText2D m_TextAccept = null;
        public static CText2D m_TextBack = null;
        public static CText2D m_TextRestart = null;
        public static CText2D m_TextQuit = null;
        
        /// <summary>
        /// Static and filled by the constructor, so building a second machine replaces every entry
        /// in this shared array.
        /// </summary>
        public static CMenuState[] m_aStates = new CMenuState[(int)EMenuIndex.NUMBER_OF_MENU];

        protected Song m_Song = null;
        
        /// <summary>
        /// True from the frame a fade is started until the fade stops reporting itself as
        /// activated; while true, Update does not query the current state for its next state.
        /// </summary>
        protected bool m_bIsFading = false;
        /// <summary>
        /// The state the current state asked for in its last Update; when it differs from
        /// m_StateCurrent, a fade begins and the change is applied during that fade.
        /// </summary>
        protected CMenuState m_NextState = null;
        public CFadeFx m_Fade = null;
        

        /// <summary>
        /// Top-right list of network player names, filled in by Update each frame while it is
        /// visible.
        /// </summary>
        protected static CText2D m_Text2DPlayerNumber = null;
        
        /// <summary>
        /// Seconds since pad 0 was seen disconnected; zero means no disconnection is in progress,
        /// so the value is both a flag and the phase of the warning's blink.
        /// </summary>
        protected static float m_fPadDisconnectedTimer = 0f;
        /// <summary>
        /// Holds an EButtonDisplayed value as an int, naming the prompt set that should come back
        /// once the pad is reconnected.
        /// </summary>
        protected static int m_eButtonDisplayed = (int)EButtonDisplayed.None;
        public static CText2D m_TextPadDisconnected = null;
        
        public CMenuStateMachine() : base()
        {            
            CInputManager p_InputManager = CGame.m_InputManager;
            
            m_aStates[(int)EMenuIndex.MENU_LOGO] = new CMenuStateLogo();
            m_aStates[(int)EMenuIndex.MENU_START] = new CMenuStateStart();
            m_aStates[(int)EMenuIndex.MENU_OPTIONS] = new CMenuStateOptions();
            m_aStates[(int)EMenuIndex.MENU_CREDITS] = new CMenuStateCredits();
            m_aStates[(int)EMenuIndex.MENU_PARAMS] = new CMenuStateParams();
            m_aStates[(int)EMenuIndex.MENU_HERO_SELECTION] = new CMenuStateHeroSelection();
            m_aStates[(int)EMenuIndex.MENU_GAME] = new CMenuStateGame();
            m_aStates[(int)EMenuIndex.MENU_PAUSE] = new CMenuStatePause();
            m_aStates[(int)EMenuIndex.MENU_GAME_OVER] = new CMenuStateGameOver();
            m_aStates[(int)EMenuIndex.MENU_STORY_ENDED] = new CMenuStateStoryEnded();
            m_aStates[(int)EMenuIndex.MENU_TOURNAMENT_TREE] = new CMenuStateTournamentTree();
            m_aStates[(int)EMenuIndex.MENU_TOURNAMENT_ENDED] = new CMenuStateTournamentEnded();
            m_aStates[(int)EMenuIndex.MENU_XBOX_LIVE] = new CMenuStateXBoxLive();
            m_aStates[(int)EMenuIndex.MENU_STATS] = new CMenuStateStats();
            m_aStates[(int)EMenuIndex.MENU_VERSUS] = new CMenuStateVS();
            m_aStates[(int)EMenuIndex.MENU_MINI_GAMES] = new CMenuStateMiniGames();
            m_aStates[(int)EMenuIndex.MENU_MINI_GAMES_LOADING] = new CMenuStateMiniGamesLoading();
            m_aStates[(int)EMenuIndex.MENU_MINI_GAMES_SCORES] = new CMenuStateMiniGameScore();
            m_aStates[(int)EMenuIndex.MENU_LOCAL_GAME] = new CMenuStateLocalGame();
            m_aStates[(int)EMenuIndex.MENU_TUTO] = new CMenuStateTuto();
            m_aStates[(int)EMenuIndex.MENU_HELP_OPTIONS] = new CMenuStateHelpOptions();
            m_aStates[(int)EMenuIndex.MENU_ONLINE_GAME] = new CMenuStateOnlineGame();
            m_aStates[(int)EMenuIndex.MENU_SERVER_LIST] = new CMenuStateServerList();
            m_aStates[(int)EMenuIndex.MENU_TOURNAMENT_PARAMS] = new CMenuStateTournamentParams();
            m_aStates[(int)EMenuIndex.MENU_TOURNAMENT_TEAM] = new CMenuStateTournamentTeam();

            CTransitionTime p_TransitionTime3s = new CTransitionTime(3.0f);
            p_TransitionTime3s.Initialize();
            
            // One transition object with pad index 0 is shared by the three accept transitions
            // below.
            CTransitionButton p_TransitionButtonAccept = new CTransitionButton(EInputVolley.ACCEPT, 0);

            CTransitionButton p_TransitionButtonBack = new CTransitionButton(EInputVolley.BACK, 0);

            // Accept leaves the story-ended, tournament-tree and tournament-ended screens for
            // credits, versus and start respectively.
            m_aStates[(int)EMenuIndex.MENU_STORY_ENDED].AddTransition(m_aStates[(int)EMenuIndex.MENU_CREDITS], p_TransitionButtonAccept);
            m_aStates[(int)EMenuIndex.MENU_TOURNAMENT_TREE].AddTransition(m_aStates[(int)EMenuIndex.MENU_VERSUS], p_TransitionButtonAccept);
            m_aStates[(int)EMenuIndex.MENU_TOURNAMENT_ENDED].AddTransition(m_aStates[(int)EMenuIndex.MENU_START], p_TransitionButtonAccept);

            // Back from the credits and stats screens returns to start.
            m_aStates[(int)EMenuIndex.MENU_CREDITS].AddTransition(m_aStates[(int)EMenuIndex.MENU_START], p_TransitionButtonBack);
            
            m_aStates[(int)EMenuIndex.MENU_STATS].AddTransition(m_aStates[(int)EMenuIndex.MENU_START], p_TransitionButtonBack);
        }
        
        /// <summary>
        /// Must run after the constructor and before the first Update, because Update dereferences
        /// m_Fade, m_TextPadDisconnected and m_Text2DPlayerNumber. Every widget it creates starts
        /// hidden.
        /// </summary>
        public void Initialize()
        {
            // Height is multiplied by the screen ratio; with a ratio of 1.6 the button size
            // becomes 0.1 by 0.16.
            Vector2 v2Size = new Vector2(0.1f, 0.1f*CGame.GetScreenRatio());
            m_QuadAccept = CGame.m_GraphicManager.Create2DQuad(new Vector2(BUTTON_ACCEPT_X, BUTTON_ACCEPT_Y), v2Size, "Sprites/Menu/menu_accept");
            m_QuadBack = CGame.m_GraphicManager.Create2DQuad(new Vector2(BUTTON_BACK_X, BUTTON_BACK_Y), v2Size, "Sprites/Menu/menu_back");
            m_QuadAccept.SetVisibility(false);
            m_QuadBack.SetVisibility(false);
            // Front priority keeps the button icons above the other 2D quads of the menus.
            m_QuadAccept.SetPriority(EGraphicPriority.Front);
            m_QuadBack.SetPriority(EGraphicPriority.Front);
            
            // This single size is reused by all five prompt texts created below.
            v2Size = new Vector2(0.3f, 0.16f);
            m_TextAccept = new CText2D();
            m_TextAccept.SetPosition(new Vector2(TEXT_ACCEPT_X, TEXT_ACCEPT_Y));
            m_TextAccept.SetSize(v2Size);
            m_TextAccept.SetColor(Color.White);
            m_TextAccept.SetText(CLocalization.GetLocText(ELocText.Accept));
            m_TextAccept.SetVisible(false);
            CGame.m_Text2DManager.RegisterText2D(m_TextAccept);

            m_TextBack = new CText2D();
            m_TextBack.SetPosition(new Vector2(TEXT_BACK_X, TEXT_BACK_Y));
            m_TextBack.SetSize(v2Size);
            m_TextBack.SetColor(Color.White);
            m_TextBack.SetText(CLocalization.GetLocText(ELocText.Back));
            m_TextBack.SetVisible(false);
            CGame.m_Text2DManager.RegisterText2D(m_TextBack);
            
            // Restart and Quit take the Accept and Back text positions so they line up with the
            // two shared button quads.
            m_TextRestart = new CText2D();
            m_TextRestart.SetPosition(new Vector2(TEXT_ACCEPT_X, TEXT_ACCEPT_Y));
            m_TextRestart.SetSize(v2Size);
            m_TextRestart.SetColor(Color.White);
            m_TextRestart.SetText(CLocalization.GetLocText(ELocText.Restart));
            m_TextRestart.SetVisible(false);
            CGame.m_Text2DManager.RegisterText2D(m_TextRestart);

            m_TextQuit = new CText2D();
            m_TextQuit.SetPosition(new Vector2(TEXT_BACK_X, TEXT_BACK_Y));
            m_TextQuit.SetSize(v2Size);
            m_TextQuit.SetColor(Color.White);
            m_TextQuit.SetText(CLocalization.GetLocText(ELocText.Quit));
            m_TextQuit.SetVisible(false);
            CGame.m_Text2DManager.RegisterText2D(m_TextQuit);
            
            // Horizontally centred at x 0 on the prompt row, where it stands in for the hidden
            // prompts.
            m_TextPadDisconnected = new CText2D();
            m_TextPadDisconnected.SetPosition(new Vector2(0.0f, TEXT_ACCEPT_Y));
            m_TextPadDisconnected.SetSize(v2Size);
            m_TextPadDisconnected.SetColor(Color.White);
            m_TextPadDisconnected.SetText(CLocalization.GetLocText(ELocText.PadDisconnected));
            m_TextPadDisconnected.SetVisible(false);
            CGame.m_Text2DManager.RegisterText2D(m_TextPadDisconnected);

            // The logo screen becomes the first current state.
            base.Initialize(m_aStates[(int)EMenuIndex.MENU_LOGO]);

            m_bIsFading = false;
            m_Fade = new CFadeFx();
            Color color = Color.Black;
            Color color2 = Color.Transparent;
            // A fade between transparent and black drawn with a white texture; Update relies on
            // its IsFadeIn and IsActivated states to time the switch between menus.
            m_Fade.CreateFadeOut(0.2f, 0.0f, 0.2f, "Sprites/texture_white", color2, color);


            m_Text2DPlayerNumber = new CText2D();
            m_Text2DPlayerNumber.SetPosition(new Vector2(0.8f, 0.9f));
            m_Text2DPlayerNumber.SetSize(new Vector2(0.1f, 0.1f));
            m_Text2DPlayerNumber.SetColor(Color.Yellow);
            m_Text2DPlayerNumber.SetText("");
            m_Text2DPlayerNumber.SetVisible(false);
            // Font index 2, right-aligned, so the names extend left from the x position 0.8.
            m_Text2DPlayerNumber.SetFontIndex(2);
            m_Text2DPlayerNumber.SetAlign(CText2D.ETextAlign.Right);
            CGame.m_Text2DManager.RegisterText2D(m_Text2DPlayerNumber);
        }
        
        /// <summary>
        /// Per-frame driver, in this order: advance either the current state or the fade, handle
        /// the pad-disconnect warning, start a fade if a change was requested, then refresh the
        /// player list.
        /// </summary>
        public void Update(CTimeManager a_Time)
        {            
            if (!m_bIsFading)
            {
                // The cast requires every state reachable from the machine to be a CMenuState.
                m_NextState = (CMenuState)m_StateCurrent.Update(a_Time);
            }
            else
            {
                m_Fade.Update(a_Time);
                // The switch happens only while the fade is active and in its fade-in phase. After
                // ChangeState, m_StateCurrent equals m_NextState, so this branch runs just once
                // per fade.
                if (m_NextState != m_StateCurrent && m_Fade.IsFadeIn() && m_Fade.IsActivated())
                {
                    ChangeState(m_NextState);
                    // The new state gets one Update on the frame it becomes current; its return
                    // value is discarded, so m_NextState keeps pointing at the new state.
                    m_StateCurrent.Update(a_Time);
                }
                else if (!m_Fade.IsActivated())
                {
                    // Once the fade is over, fading ends and the next frame queries the current
                    // state again.
                    m_bIsFading = false;
                }
            }

            // The disconnect warning is not used on the start, game, versus, mini-games-loading
            // and logo screens; there it is simply kept hidden.
            if (m_StateCurrent != m_aStates[(int)EMenuIndex.MENU_START] && m_StateCurrent != m_aStates[(int)EMenuIndex.MENU_GAME] && m_StateCurrent != m_aStates[(int)EMenuIndex.MENU_VERSUS] &&
                m_StateCurrent != m_aStates[(int)EMenuIndex.MENU_MINI_GAMES_LOADING] && m_StateCurrent != m_aStates[(int)EMenuIndex.MENU_LOGO])
            {
                bool bPad0Connected = CProfileManager.IsPadConnected(0);

                if (!bPad0Connected)
                {
                    // First frame of a disconnection. Each Hide call resets m_eButtonDisplayed to
                    // None, so every case writes the value back to remember what to restore.
                    if (m_fPadDisconnectedTimer == 0.0f)
                    {
                        m_TextPadDisconnected.SetVisible(true);
                        switch ((EButtonDisplayed)m_eButtonDisplayed)
                        {
                            case EButtonDisplayed.Accept:
                                HideAccept();
                                m_eButtonDisplayed = (int)EButtonDisplayed.Accept;
                                break;
                            case EButtonDisplayed.Back:
                                HideBack();
                                m_eButtonDisplayed = (int)EButtonDisplayed.Back;
                                break;
                            case EButtonDisplayed.AcceptAndBack:
                                HideAcceptAndBack();
                                m_eButtonDisplayed = (int)EButtonDisplayed.AcceptAndBack;
                                break;
                            case EButtonDisplayed.RestartAndQuit:
                                HideRestartAndQuit();
                                m_eButtonDisplayed = (int)EButtonDisplayed.RestartAndQuit;
                                break;
                            default:
                                break;
                        }
                    }

                    m_fPadDisconnectedTimer += a_Time.m_fDeltaTime;

                    // Alpha = 127 * (1 + cos(2πt)) runs from 254 down to 0 and back once per
                    // second: t = 0 gives 254, t = 0.5 gives 0, t = 1 gives 254 again.
                    float fAlpha = 127f * (1f + (float)Math.Cos(m_fPadDisconnectedTimer * 2.0 * Math.PI));
                    Color clr = Color.White;
                    clr.A = (byte)fAlpha;

                    m_TextPadDisconnected.SetColor(clr);
                }
                else if (m_fPadDisconnectedTimer > 0.0f)
                {
                    // The warning is hidden before the Display call below because every Display
                    // helper skips showing anything while m_TextPadDisconnected is visible.
                    m_TextPadDisconnected.SetVisible(false);
                    m_fPadDisconnectedTimer = 0.0f;

                    switch ((EButtonDisplayed)m_eButtonDisplayed)
                    {
                        case EButtonDisplayed.Accept:
                            DisplayAccept();
                            break;
                        case EButtonDisplayed.Back:
                            DisplayBack();
                            break;
                        case EButtonDisplayed.AcceptAndBack:
                            DisplayAcceptAndBack();
                            break;
                        case EButtonDisplayed.RestartAndQuit:
                            DisplayRestartAndQuit();
                            break;
                        default:
                            break;
                    }
                }
            }
            else
            {
                // Keeps the warning off on the excluded screens, even when a disconnection began
                // on another screen.
                m_TextPadDisconnected.SetVisible(false);
            }

            // Checked after the fading block, so a change returned by the current state this frame
            // starts its fade on the same frame.
            if (m_NextState != m_StateCurrent && !m_bIsFading)
            {
                m_Fade.Start();
                m_bIsFading = true;
            }

            // Rebuilds the list only while it is visible and the network manager reports it is
            // working.
            if (m_Text2DPlayerNumber.IsVisible() && CNetworkManager.GetInstance().IsWorking())
            {
                string strText = "";
                CNetworkManager pNetworkManager = CNetworkManager.GetInstance();
                int iPlayerNumber = pNetworkManager.GetPlayerNumber();

                for (int p = 0; p < iPlayerNumber; ++p)
                {
                    string strPlayerName = pNetworkManager.GetPlayerName(p);
                    // Names longer than 9 characters are cut to their first 9.
                    if (strPlayerName.Length > 9)
                    {
                        strPlayerName = strPlayerName.Substring(0, 9);
                    }
                    strText += string.Format("{0}", strPlayerName);
                    // A newline is placed between names but not after the last one.
                    if (p < iPlayerNumber-1)
                    {
                        strText += "\n";
                    }
                }

                m_Text2DPlayerNumber.SetText(strText);
                // Size and offset grow with the player count: with 3 players the size is 0.3 by
                // 0.3 and the position is (0.8, 0.6).
                m_Text2DPlayerNumber.SetSize(new Vector2(0.1f * iPlayerNumber, 0.1f * iPlayerNumber));
                m_Text2DPlayerNumber.SetPosition(new Vector2(0.8f, 0.9f - 0.1f * iPlayerNumber));
            }
        }
        
        /// <summary>
        /// Moves both quads back to their side positions, since DisplayAccept and DisplayBack may
        /// have moved them to the centre. The set is recorded even while the disconnect warning is
        /// up, so Update can show it once the pad returns.
        /// </summary>
        public static void DisplayAcceptAndBack()
        {
            if (!m_TextPadDisconnected.IsVisible())
            {
                m_QuadAccept.SetPosition(new Vector2(BUTTON_ACCEPT_X,BUTTON_ACCEPT_Y));
                m_QuadBack.SetPosition(new Vector2(BUTTON_BACK_X, BUTTON_BACK_Y));
                m_TextAccept.SetPosition(new Vector2(TEXT_ACCEPT_X, TEXT_ACCEPT_Y));
                m_TextBack.SetPosition(new Vector2(TEXT_BACK_X, TEXT_BACK_Y));
                // Resets the colour in case DisplayAcceptBlack last set the accept text to black.
                m_TextAccept.SetColor(Color.White);
                m_QuadAccept.SetVisibility(true);
                m_QuadBack.SetVisibility(true);
                m_TextAccept.SetVisible(true);
                m_TextBack.SetVisible(true);
            }
            m_eButtonDisplayed = (int)EButtonDisplayed.AcceptAndBack;
		}
        
        /// <summary>
        /// Hiding clears the recorded set to None, so a later reconnection does not bring these
        /// prompts back.
        /// </summary>
        public static void HideAcceptAndBack()
        {
            m_QuadAccept.SetVisibility(false);
            m_QuadBack.SetVisibility(false);
            m_TextAccept.SetVisible(false);
            m_TextBack.SetVisible(false);
            m_eButtonDisplayed = (int)EButtonDisplayed.None;
        }      
        
        /// <summary>
        /// Uses the accept and back quads with the Restart and Quit texts; the positions are reset
        /// because the single-prompt helpers may have centred the quads.
        /// </summary>
        public static void DisplayRestartAndQuit()
        {
            if (!m_TextPadDisconnected.IsVisible())
            {
                m_QuadAccept.SetPosition(new Vector2(BUTTON_ACCEPT_X, BUTTON_ACCEPT_Y));
                m_QuadBack.SetPosition(new Vector2(BUTTON_BACK_X, BUTTON_BACK_Y));
                m_TextRestart.SetPosition(new Vector2(TEXT_ACCEPT_X, TEXT_ACCEPT_Y));
                m_TextQuit.SetPosition(new Vector2(TEXT_BACK_X, TEXT_BACK_Y));
                m_QuadAccept.SetVisibility(true);
                m_QuadBack.SetVisibility(true);
                m_TextRestart.SetVisible(true);
                m_TextQuit.SetVisible(true);
            }
            m_eButtonDisplayed = (int)EButtonDisplayed.RestartAndQuit;
        }
        
        public static void HideRestartAndQuit()
        {
            m_QuadAccept.SetVisibility(false);
            m_QuadBack.SetVisibility(false);
            m_TextRestart.SetVisible(false);
            m_TextQuit.SetVisible(false);
            m_eButtonDisplayed = (int)EButtonDisplayed.None;
        }

        /// <summary>
        /// Shows only the accept prompt, centred; the quad keeps the shared Y of BUTTON_ACCEPT_Y.
        /// </summary>
        public static void DisplayAccept()
        {
            if (!m_TextPadDisconnected.IsVisible())
            {
                m_QuadAccept.SetPosition(new Vector2(BUTTON_CENTER_X, BUTTON_ACCEPT_Y));
                m_TextAccept.SetPosition(new Vector2(TEXT_CENTER_X, TEXT_CENTER_Y));
                m_TextAccept.SetColor(Color.White);
                m_QuadAccept.SetVisibility(true);
                m_TextAccept.SetVisible(true);
            }
            m_eButtonDisplayed = (int)EButtonDisplayed.Accept;
        }

        /// <summary>
        /// Same as DisplayAccept but with black text. It records Accept, so a restore after a
        /// reconnection goes through DisplayAccept and the text comes back white.
        /// </summary>
        public static void DisplayAcceptBlack()
        {
            if (!m_TextPadDisconnected.IsVisible())
            {
                m_QuadAccept.SetPosition(new Vector2(BUTTON_CENTER_X, BUTTON_ACCEPT_Y));
                m_TextAccept.SetPosition(new Vector2(TEXT_CENTER_X, TEXT_CENTER_Y));
                m_TextAccept.SetColor(Color.Black);
                m_QuadAccept.SetVisibility(true);
                m_TextAccept.SetVisible(true);
            }
            m_eButtonDisplayed = (int)EButtonDisplayed.Accept;
        }

        /// <summary>
        /// Hides only the accept pair and clears the recorded set to None.
        /// </summary>
        public static void HideAccept()
        {
            m_QuadAccept.SetVisibility(false);
            m_TextAccept.SetVisible(false);
            m_eButtonDisplayed = (int)EButtonDisplayed.None;
        }

        /// <summary>
        /// Shows only the back prompt, moved to the centre position.
        /// </summary>
        public static void DisplayBack()
        {
            if (!m_TextPadDisconnected.IsVisible())
            {
                m_QuadBack.SetPosition(new Vector2(BUTTON_CENTER_X, BUTTON_ACCEPT_Y));
                m_TextBack.SetPosition(new Vector2(TEXT_CENTER_X, TEXT_CENTER_Y));
                m_QuadBack.SetVisibility(true);
                m_TextBack.SetVisible(true);
            }
            m_eButtonDisplayed = (int)EButtonDisplayed.Back;
        }

        public static void HideBack()
        {
            m_QuadBack.SetVisibility(false);
            m_TextBack.SetVisible(false);
            m_eButtonDisplayed = (int)EButtonDisplayed.None;
        }
        
        /// <summary>
        /// Only changes visibility; Update fills in the names while the list is visible and the
        /// network is working.
        /// </summary>
        public static void DisplayPlayerNumber()
        {
            m_Text2DPlayerNumber.SetVisible(true);
        }

        public static void HidePlayerNumber()
        {
            m_Text2DPlayerNumber.SetVisible(false);
        }
        
        /// <summary>
        /// Returns the state requested by the last Update, or the target of the last forced change.
        /// </summary>
        public CState GetStateNext()
        {
            return m_NextState;
        }
               
        /// <summary>
        /// Linear search for the current state in the shared array. It returns 0 when the state is
        /// not found, which looks the same as the state stored at index 0.
        /// </summary>
        public int GetStateCurrentIndex()
        {
            for (int s = 0; s < (int)EMenuIndex.NUMBER_OF_MENU; ++s)
            {
                if (m_StateCurrent == m_aStates[s])
                {
                    return s;
                }
            }
            return 0;
        }
        
        /// <summary>
        /// Switches menus at once, without a fade, when the index differs from the current one. The
        /// index must lie within the array.
        /// </summary>
        public void SetStateCurrentIndex(int a_iIndex)
        {
            if (a_iIndex != GetStateCurrentIndex())
            {
                // The accept sound plays only when leaving the online-game, params or game-over
                // screens through this call.
                if (m_StateCurrent is CMenuStateOnlineGame ||
                    m_StateCurrent is CMenuStateParams ||
                    m_StateCurrent is CMenuStateGameOver)
                {
                    CMenuSoundManager.GetInstance().Play(EMenuSound.MENU_SOUND_ACCEPT);
                }
                // Setting m_NextState as well keeps Update from seeing a mismatch and starting a
                // fade for this change.
                m_NextState = m_aStates[a_iIndex];
                base.ChangeState(m_NextState);
                // The new state is updated once with the global time manager, and the state it
                // returns is discarded.
                m_StateCurrent.Update(CGame.m_TimeManager);
            }
        }
        /// <summary>
        /// Both accessors forward to the current state, which must be a CMenuState.
        /// </summary>
        public int GetButtonCurrentIndex() { return ((CMenuState)m_StateCurrent).GetButtonCurrentIndex(); }
        public void SetButtonCurrentIndex(int a_iIndex) { ((CMenuState)m_StateCurrent).SetButtonCurrentIndex(a_iIndex); }
        
        
        /// <summary>
        /// Refreshes the prompt texts and the pad-disconnected text after a language change.
        /// </summary>
        public void NotifyLanguageChanged()
        {
            // Only texts that come from CLocalization are refreshed here; the player-name text is
            // rebuilt by Update.
            m_TextPadDisconnected.SetText(CLocalization.GetLocText(ELocText.PadDisconnected));
            m_TextAccept.SetText(CLocalization.GetLocText(ELocText.Accept));
            m_TextBack.SetText(CLocalization.GetLocText(ELocText.Back));
            m_TextRestart.SetText(CLocalization.GetLocText(ELocText.Restart));
            m_TextQuit.SetText(CLocalization.GetLocText(ELocText.Quit));
        }

        /// <summary>
        /// Sets up the given animation object with the victory clip of the chosen hero; heroes not
        /// listed leave it untouched.
        /// </summary>
        public static void CreateVictoryTextureAnimation(EHero a_eHero, CTextureAnimation a_eTextureAnimation)
        {
            switch (a_eHero)
            {
                case EHero.HERO_BAR:
                    // Bar, camera and time pass 47 to 49 with 2.0 and 7, while the other heroes
                    // pass 23 or 24 with 1.0 and 5.
                    a_eTextureAnimation.CreateAnimation(CGame.m_ContentManager.GetGenericAnimation(EHero.HERO_BAR, EHeroAnim.Victory), 49, 2.0f, 7);
                    break;
                case EHero.HERO_BLOBBY:
                    a_eTextureAnimation.CreateAnimation(CGame.m_ContentManager.GetGenericAnimation(EHero.HERO_BLOBBY, EHeroAnim.Victory), 23, 1.0f, 5);
                    break;
                case EHero.HERO_CAMERA:
                    a_eTextureAnimation.CreateAnimation(CGame.m_ContentManager.GetGenericAnimation(EHero.HERO_CAMERA, EHeroAnim.Victory), 48, 2.0f, 7);
                    break;
                case EHero.HERO_CANON:
                    // Canon and Tarzan use their WinPoint clip instead of a Victory clip.
                    a_eTextureAnimation.CreateAnimation(CGame.m_ContentManager.GetGenericAnimation(EHero.HERO_CANON, EHeroAnim.WinPoint), 24, 1.0f, 5);
                    break;
                case EHero.HERO_SPY:
                    a_eTextureAnimation.CreateAnimation(CGame.m_ContentManager.GetGenericAnimation(EHero.HERO_SPY, EHeroAnim.Victory), 23, 1.0f, 5);
                    break;
                case EHero.HERO_TARZAN:
                    a_eTextureAnimation.CreateAnimation(CGame.m_ContentManager.GetGenericAnimation(EHero.HERO_TARZAN, EHeroAnim.WinPoint), 23, 1.0f, 5);
                    break;
                case EHero.HERO_TIME:
                    a_eTextureAnimation.CreateAnimation(CGame.m_ContentManager.GetGenericAnimation(EHero.HERO_TIME, EHeroAnim.Victory), 47, 2.0f, 7);
                    break;
                case EHero.HERO_WIND:
                    a_eTextureAnimation.CreateAnimation(CGame.m_ContentManager.GetGenericAnimation(EHero.HERO_WIND, EHeroAnim.Victory), 23, 1.0f, 5);
                    break;
                default:
                    break;
            }
        }

    }
}
