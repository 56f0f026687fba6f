/*
 * Lists online player-match sessions as up to five selectable buttons, each labelled with its
 * host's gamertag, and joins the chosen one. Enter builds the screen through LoadMenu and
 * highlights the first button. Each Update first returns to the Xbox Live menu if player 0 is no
 * longer signed in with online privileges, then handles trial locking, up/down navigation, back
 * and accept. Pressing the invitation input marks a refresh, which the next Update carries out
 * through NotifyServerNumberChanged: it grows, shrinks and relabels the buttons against a fresh
 * session search.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using System.Collections.Generic;

using SoulEngine.Core;
using SoulEngine.Game;
using SoulEngine.Graphic;
using SoulEngine.Services;

namespace MadVolley
{
    public class CMenuStateServerList : CMenuState
    {
        protected const float SERVERLIST_REFRESH_DURATION = 5f;
        /// <summary>
        /// Upper bound on server buttons; with rows stepping down by 0.3 from y 0.4, five buttons
        /// sit at 0.4, 0.1, -0.2, -0.5 and -0.8.
        /// </summary>
        protected const int SERVERLIST_MAX_SERVERS = 5;

        protected CUIPanel m_Panel;
        /// <summary>
        /// Index into m_lButtons of the highlighted button, or -1 when the list is empty; Update
        /// and NotifyServerNumberChanged keep it in range.
        /// </summary>
        protected int m_i32CurrentButton;
        protected CUILabel m_LabelTitle;
        /// <summary>
        /// Filled top to bottom by LoadMenu and NotifyServerNumberChanged, so index i matches the
        /// i-th session returned by NetworkSession.Find. Exit clears it because LoadMenu only
        /// appends.
        /// </summary>
        protected List<CUIButton> m_lButtons = new List<CUIButton>();

        protected float m_fRefreshTimer;
        protected CRenderable2DQuad m_QuadRefresh;
        protected CText2D m_TextRefresh;
        /// <summary>
        /// Set when the refresh input is pressed and consumed on the following Update, so the
        /// refresh work runs one call after the Refreshing label is put up.
        /// </summary>
        protected bool m_bRefreshNextFrame;

        public override void Enter()
        {
            base.Enter();

            LoadMenu();

            m_bRefreshNextFrame = false;          

            // Selection starts on the top button, or at -1 when no session was found, so accept
            // and the deselect/select helpers ignore it.
            m_i32CurrentButton = -1;              
            if (m_lButtons.Count > 0)
            {
                m_i32CurrentButton = 0;
                m_lButtons[m_i32CurrentButton].SetState(EButtonState.BUTTON_STATE_OVER);
            }

            CMenuStateMachine.DisplayAcceptAndBack();
            
            m_fRefreshTimer = SERVERLIST_REFRESH_DURATION;
        }

        public override CState Update(CTimeManager a_Time)
        {
            // Players could have been deconnected 
            if (CProfileManager.GetSignedInPlayer(0) == null ||
                !CProfileManager.GetSignedInPlayer(0).Privileges.AllowOnlineSessions)
            {
                // Returning before any input is read means no join is attempted for a profile that
                // has lost its sign-in or its online privilege.
                return CMenuStateMachine.m_aStates[(int)EMenuIndex.MENU_XBOX_LIVE];
            }

            // Re-applied every frame, so buttons lock or unlock as soon as the trial state
            // changes.
            UpdateTrialMode();

            // Manage the selected choice
            ManageDeselection();
               
            // Deselect, move, reselect: the old button is reset to normal before the index moves,
            // and the new one is set to over afterwards. UpdateSelection is skipped on an empty
            // list because it takes the index modulo the button count.
            if (m_lButtons.Count > 0)
            {
                UpdateSelection();
            }

            ManageSelection();

            // We go back
            CInputManager inputManager = CGame.m_InputManager;

            if (inputManager.GetInput(EInputVolley.BACK, CProfileManager.GetPlayerIndex(0)).IsPressed())
            {
                CMenuSoundManager.GetInstance().Play(EMenuSound.MENU_SOUND_BACK);

                return CMenuStateMachine.m_aStates[(int)EMenuIndex.MENU_START];
            }
            // We start a game
            else if (inputManager.GetInput(EInputVolley.ACCEPT, CProfileManager.GetPlayerIndex(0)).IsPressed())
            {
                // A negative index means there are no servers, and disabled buttons are the ones
                // locked by trial mode; both cases play the wrong sound instead of joining.
                if (m_i32CurrentButton >= 0 && !m_lButtons[m_i32CurrentButton].GetDisabled())
                {
                    CMenuSoundManager.GetInstance().Play(EMenuSound.MENU_SOUND_ACCEPT);

                    CNetworkManager netWork = CNetworkManager.GetInstance();
                    // The button index is passed straight through as the session number, so it
                    // relies on buttons being built in the same order as the sessions found.
                    netWork.JoinSession((uint)m_i32CurrentButton);
                    // If the join is not reported as working, the state stays on the server list
                    // and the frame continues normally.
                    if (netWork.IsWorking())
                    {                        
                        return CMenuStateMachine.m_aStates[(int)EMenuIndex.MENU_ONLINE_GAME];
                    }
                }
                else
                {
                    CMenuSoundManager.GetInstance().Play(EMenuSound.MENU_SOUND_WRONG);
                }
            }

            m_Panel.Update(a_Time.m_fDeltaTime);


            // Refresh requested during the previous Update: rebuild the buttons from the current
            // server count, restore the accept/back prompts and return the refresh icon and label
            // to their idle layout.
            if (m_bRefreshNextFrame)
            {
                uint ui32ServerNumber = CNetworkManager.GetInstance().GetServerNumber();
                NotifyServerNumberChanged(ui32ServerNumber);

                CMenuStateMachine.DisplayAcceptAndBack();
                m_bRefreshNextFrame = false;

                m_QuadRefresh.SetVisibility(true);
                m_TextRefresh.SetText(CLocalization.GetLocText(ELocText.Refresh));
                // The label moves right to 0.09 to sit beside the icon at -0.09; while refreshing,
                // the icon is hidden and the label is centred at 0.
                m_TextRefresh.SetPosition(new Vector2(0.09f, -0.9f));
            }

            if ( inputManager.GetInput(EInputVolley.INVITATION, CProfileManager.GetPlayerIndex(0)).IsPressed())
            {
                CMenuStateMachine.HideAcceptAndBack();
                // Only the flag is set here; the synchronous session searches happen on the next
                // Update.
                m_bRefreshNextFrame = true;

                m_QuadRefresh.SetVisibility(false);
                m_TextRefresh.SetText(CLocalization.GetLocText(ELocText.Refreshing));
                m_TextRefresh.SetPosition( new Vector2(0f, -0.9f) );
            }

            return base.Update(a_Time);
        }

        public override void Exit()
        {
            base.Exit();

            // The refresh quad and text were created apart from the panel, so they are unloaded
            // separately. The list is cleared because the next Enter calls LoadMenu, which appends
            // to it.
            m_Panel.Unload();

            m_QuadRefresh.Unload();
            m_TextRefresh.Unload();

            m_lButtons.Clear();
            
            // Hides the prompts shown by Enter and by each refresh.
            CMenuStateMachine.HideAcceptAndBack();
        }

        public void ManageDeselection()
        {
            // Called before the index changes, so the previously highlighted button returns to its
            // normal look.
            if (m_i32CurrentButton >= 0)
            {
                m_lButtons[m_i32CurrentButton].SetState(EButtonState.BUTTON_STATE_NORMAL);
            }
        }

        public void ManageSelection()
        {
            // Runs after UpdateSelection, so it highlights whichever button the index now points
            // at; at -1 nothing is touched.
            if (m_i32CurrentButton >= 0)
            {
                m_lButtons[m_i32CurrentButton].SetState(EButtonState.BUTTON_STATE_OVER);
            }
        }

        /// <summary>
        /// Moves the index with wraparound. With 3 buttons, DOWN goes 0→1→2→0, and UP from 0 or
        /// from -1 goes to 2. Callers must make sure the list is not empty, because DOWN divides by
        /// the count. The method always returns false.
        /// </summary>
        public bool UpdateSelection()
        {
            CInputManager inputManager = CGame.m_InputManager;

            if (inputManager.GetCommand(ECommandVolley.DOWN, CProfileManager.GetPlayerIndex(0)).IsActivated())
            {
                m_i32CurrentButton = (m_i32CurrentButton + 1) % m_lButtons.Count;

                if (m_lButtons.Count > 0)
                {
                    CMenuSoundManager.GetInstance().Play(EMenuSound.MENU_SOUND_CHANGE);
                }
            }
            else if (inputManager.GetCommand(ECommandVolley.UP, CProfileManager.GetPlayerIndex(0)).IsActivated())
            {
                if (m_i32CurrentButton <= 0)
                {
                    m_i32CurrentButton = m_lButtons.Count - 1;
                }
                else
                {
                    m_i32CurrentButton--;
                }

                if (m_lButtons.Count > 0)
                {
                    CMenuSoundManager.GetInstance().Play(EMenuSound.MENU_SOUND_CHANGE);
                }
            }
            
            return false;
        }

        /// <summary>
        /// Builds the panel, the title, one button per found session up to the cap, and the refresh
        /// icon and label. Buttons are appended to m_lButtons, which must be empty when this runs.
        /// </summary>
        public void LoadMenu()
        {
            CGame.m_GraphicManager.SetColorClear(Color.Black);

            m_Panel = new CUIPanel(CGame.m_ContentManager.GetMenuTexture(EMenuTexture.Background));
            m_Panel.SetPosition(Vector2.Zero);
            m_Panel.SetSize(new Vector2(2.0f, 2.0f));
            m_Panel.SetVisible(true);

            // Title
            m_LabelTitle = new CUILabel();
            m_LabelTitle.SetColor(Color.White);
            m_LabelTitle.SetPosition(new Vector2(0f, 0.8f));
            m_LabelTitle.SetSize(new Vector2(0.2f, 0.2f));
            m_LabelTitle.SetText(CLocalization.GetLocText(ELocText.TitleServerList));
            m_LabelTitle.SetFontIndex(3);
            m_LabelTitle.SetVisible(true);

            m_Panel.AddObject(m_LabelTitle);

            // Servers
            uint ui32Servers = CNetworkManager.GetInstance().GetServerNumber();
            // GetServerNumber is capped to the five button rows; the loop below is also bounded by
            // the sessions Find actually returns.
            if (ui32Servers > SERVERLIST_MAX_SERVERS)
            {
                ui32Servers = SERVERLIST_MAX_SERVERS;
            }

            int i32Index;
            // Gamers signed in to Live with online privileges are collected for the search. A
            // non-guest that arrives while the first entry is a guest goes to the front, so guest
            // G then local L gives [L, G]; any other gamer is appended in sign-in order.
            List<SignedInGamer> lGamers = new List<SignedInGamer>();
            for( int i=0 ; i<Gamer.SignedInGamers.Count ; i++)
            {
                SignedInGamer gamer = Gamer.SignedInGamers[i];
                if (gamer.Privileges.AllowOnlineSessions && gamer.IsSignedInToLive)
                {
                    if( lGamers.Count > 0 && lGamers[0].IsGuest == true && gamer.IsGuest == false )
                    {
                        lGamers.Insert( 0 , gamer);
                    }
                    else
                    {
                        lGamers.Add( gamer );
                    }
                }
            }
            // The using block disposes the session collection once the host gamertags have been
            // copied into the buttons.
            using (AvailableNetworkSessionCollection sessionsGet = NetworkSession.Find(NetworkSessionType.PlayerMatch, lGamers, null))
            {
                for (i32Index = 0; i32Index < (int)ui32Servers && i32Index < sessionsGet.Count; i32Index++)
                {
                    m_lButtons.Add(new CUIButtonDynamic(CGame.m_ContentManager.GetMenuTexture(EMenuTexture.ButtonNormal),
                                                        CGame.m_ContentManager.GetMenuTexture(EMenuTexture.ButtonOver),
                                                        CGame.m_ContentManager.GetMenuTexture(EMenuTexture.ButtonOver))
                                                        );
                    // Rows start at y 0.4 and step down by 0.3, so index 2 sits at -0.2.
                    m_lButtons[i32Index].SetPosition(new Vector2(0f, (0.4f - i32Index * 0.3f)));
                    m_lButtons[i32Index].SetSize(new Vector2(0.8f, 0.15f));
                    m_lButtons[i32Index].SetColor(Color.Black);
                    m_lButtons[i32Index].SetVisible(true);
                    m_lButtons[i32Index].SetState(EButtonState.BUTTON_STATE_NORMAL);

                    // Same rule as UpdateTrialMode: in trial mode, indices above 1 are disabled.
                    m_lButtons[i32Index].SetDisabled( i32Index > 1 && CGame.GetIsTrialMode() );

                    // The loop stops at the number of sessions Find returned.
                    string strName = sessionsGet[i32Index].HostGamertag;
                    m_lButtons[i32Index].SetText(strName);

                    m_Panel.AddObject(m_lButtons[i32Index]);
                }
            }

            // The quad's height is its width times the screen ratio; a ratio of 1.5 gives 0.1 by
            // 0.15.
            Vector2 v2Size = new Vector2(0.1f, 0.1f * CGame.GetScreenRatio());
            m_QuadRefresh = CGame.m_GraphicManager.Create2DQuad(new Vector2(-0.09f, -0.9f), v2Size, "Sprites/Menu/menu_invitation");
            m_QuadRefresh.SetVisibility(true);
            m_QuadRefresh.SetPriority(EGraphicPriority.Front);

            v2Size = new Vector2(0.3f, 0.16f);
            m_TextRefresh = new CText2D();
            m_TextRefresh.SetPosition(new Vector2(0.09f, -0.9f));
            m_TextRefresh.SetSize(v2Size);
            m_TextRefresh.SetColor(Color.White);
            m_TextRefresh.SetText(CLocalization.GetLocText(ELocText.Refresh));
            m_TextRefresh.SetVisible(true);
            // Registered with the global text manager; Exit unloads it.
            CGame.m_Text2DManager.RegisterText2D(m_TextRefresh);
        }



        protected void UpdateTrialMode()
        {
            bool bTrialMode = CGame.GetIsTrialMode();
            
            // If this server isn't reachable in trial, we disable it
            uint serversReachableInTrialMode = 2;

            uint ui32Number = (uint)m_lButtons.Count;
            for (int i = 0; i < ui32Number; ++i)
            {
                // With 2 reachable servers the test is i > 1, so while trial mode is on buttons 0
                // and 1 stay enabled and 2 to 4 are disabled. Outside trial mode every button is
                // enabled.
                m_lButtons[i].SetDisabled(i > serversReachableInTrialMode - 1 && bTrialMode);
            }
        }
        
        protected void RemoveLastButton()
        {
            // Detaches the last button from the panel, unloads it, then drops it from the list;
            // the list must not be empty.
            m_Panel.RemoveObject(m_lButtons[m_lButtons.Count - 1]);
            m_lButtons[m_lButtons.Count - 1].Unload();
            m_lButtons.RemoveAt(m_lButtons.Count - 1);
        }

        /// <summary>
        /// Reconciles the buttons with a new server count in three steps. First it adds rows for
        /// new servers, up to the cap and the sessions found. Then it removes rows beyond the
        /// reported count. Last it searches again to trim to the sessions now found, relabels every
        /// row and clamps the selection into range.
        /// </summary>
        protected void NotifyServerNumberChanged(uint a_ui32ServerNb)
        {
            
            int i32ServersNb = m_lButtons.Count;
            
            if (a_ui32ServerNb > i32ServersNb )
            {                
                List<SignedInGamer> lGamers = new List<SignedInGamer>();
                for (int i = 0; i < Gamer.SignedInGamers.Count; i++)
                {
                    SignedInGamer gamer = Gamer.SignedInGamers[i];
                    if (gamer.Privileges.AllowOnlineSessions && gamer.IsSignedInToLive)
                    {
                        if (lGamers.Count > 0 && lGamers[0].IsGuest == true && gamer.IsGuest == false)
                        {
                            lGamers.Insert(0, gamer);
                        }
                        else
                        {
                            lGamers.Add(gamer);
                        }
                    }
                }
                using (AvailableNetworkSessionCollection sessionsGet = NetworkSession.Find(NetworkSessionType.PlayerMatch, lGamers, null))
                {

                    uint ui32ServerNumber = a_ui32ServerNb;
                    if (ui32ServerNumber > SERVERLIST_MAX_SERVERS)
                    {
                        ui32ServerNumber = SERVERLIST_MAX_SERVERS;
                    }

                    // New buttons start at the current count, so existing rows keep their
                    // positions and the selection; for example, 2 buttons and a count of 4 adds
                    // rows 2 and 3.
                    for (int i = i32ServersNb; i < ui32ServerNumber && i < sessionsGet.Count; ++i)
                    {
                        m_lButtons.Add(new CUIButtonDynamic(CGame.m_ContentManager.GetMenuTexture(EMenuTexture.ButtonNormal),
                                                    CGame.m_ContentManager.GetMenuTexture(EMenuTexture.ButtonOver),
                                                    CGame.m_ContentManager.GetMenuTexture(EMenuTexture.ButtonOver))
                                                    );
                        m_lButtons[i].SetPosition(new Vector2(0f, (0.4f - i * 0.3f)));
                        m_lButtons[i].SetSize(new Vector2(0.8f, 0.15f));
                        m_lButtons[i].SetColor(Color.Black);
                        m_lButtons[i].SetVisible(true);
                        m_lButtons[i].SetState(EButtonState.BUTTON_STATE_NORMAL);

                        m_lButtons[i].SetDisabled( i > 1 && CGame.GetIsTrialMode() );

                        string strName = sessionsGet[i].HostGamertag;
                        m_lButtons[i].SetText(strName);

                        m_Panel.AddObject(m_lButtons[i]);
                    }
                }
            }
            else if (a_ui32ServerNb < i32ServersNb)
            {
                // Runs (button count − new count) times, each time removing the last row; 4
                // buttons and a count of 1 removes three.
                for (int i = (int)a_ui32ServerNb; i < i32ServersNb; ++i)
                {
                    RemoveLastButton();
                }

            }

            // Update the current button's number
            {
                List<SignedInGamer> lGamers = new List<SignedInGamer>();
                for (int i = 0; i < Gamer.SignedInGamers.Count; i++)
                {
                    SignedInGamer gamer = Gamer.SignedInGamers[i];
                    if (gamer.Privileges.AllowOnlineSessions && gamer.IsSignedInToLive)
                    {
                        if (lGamers.Count > 0 && lGamers[0].IsGuest == true && gamer.IsGuest == false)
                        {
                            lGamers.Insert(0, gamer);
                        }
                        else
                        {
                            lGamers.Add(gamer);
                        }
                    }
                }
                using (AvailableNetworkSessionCollection sessionsGet = NetworkSession.Find(NetworkSessionType.PlayerMatch, lGamers, null))
                {
                    {
                        // The second search may return fewer sessions than the count used above,
                        // so rows without a session are removed before the collection is indexed.
                        while (m_lButtons.Count > sessionsGet.Count)
                        {
                            RemoveLastButton();
                        }
                        for (int i = 0; i < m_lButtons.Count; i++)
                        {
                            // Every remaining row is relabelled, since the session at a given
                            // index may now have a different host.
                            m_lButtons[i].SetText(sessionsGet[i].HostGamertag);
                            m_lButtons[i].SetVisible(true);
                        }
                    }
                }

                // We check the current button
                if (m_lButtons.Count == 0)
                {
                    // No rows are left, so nothing can be selected.
                    m_i32CurrentButton = -1;
                }

                else if (m_i32CurrentButton >= m_lButtons.Count)
                {
                    // The highlighted row was removed; for example, index 4 with 2 remaining rows
                    // becomes 1.
                    m_i32CurrentButton = m_lButtons.Count - 1;
                }
                else if (m_i32CurrentButton == -1)
                {
                    // Rows appeared while nothing was selected, so the top one is taken.
                    m_i32CurrentButton = 0;
                }
            }
        }
    }
}
