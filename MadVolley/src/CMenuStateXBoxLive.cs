/*
 * Menu where player 0 chooses between creating an online session and joining one. Enter builds a
 * panel with a title and two buttons, highlights create, shows the accept/back prompt and sets
 * presence to waiting in the lobby. Each Update first returns to the start menu if no profile is
 * signed in or it lacks the online-session privilege. It then moves the highlight and reacts to
 * accept or back. Exit unloads the panel and hides the prompt.
 */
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
using SoulEngine.Services;

namespace MadVolley
{
    public class CMenuStateXBoxLive : CMenuState
    {
        /// <summary>
        /// Button order for the highlight; SELECTION_NUMBER is the entry count, 2, used as the
        /// modulo when moving down.
        /// </summary>
        protected enum ESelectionIndex
        {
            SELECTION_CREATE = 0,
            SELECTION_JOIN,
            SELECTION_NUMBER
        }

        protected CUIPanel          m_PanelXBoxLive;
        protected CUIButton         m_ButtonCreateSession;
        protected CUIButton         m_ButtonJoinSession;

        /// <summary>
        /// Index of the highlighted button; Update shows it by giving that button the OVER state.
        /// </summary>
        protected ESelectionIndex   m_eCurrentIndex;

        protected CUILabel          m_LabelTitle;


        public override void Enter()
	    {
		    base.Enter();

           CGame.m_GraphicManager.SetColorClear(Color.Black);

            #region Init

            Vector2 v2Pos = new Vector2(0.0f, 0.0f);
            Vector2 v2Size = new Vector2(2.0f, 2.0f);

            m_PanelXBoxLive = new CUIPanel(CGame.m_ContentManager.GetMenuTexture(EMenuTexture.Background));
            m_PanelXBoxLive.SetPosition(v2Pos);
            m_PanelXBoxLive.SetSize(v2Size);
            m_PanelXBoxLive.SetVisible(true);

            m_LabelTitle = new CUILabel();
            m_LabelTitle.SetColor(Color.White);
            m_LabelTitle.SetPosition(new Vector2(0.0f, 0.8f));
            m_LabelTitle.SetSize(new Vector2(0.2f, 0.2f));
            m_LabelTitle.SetText(CLocalization.GetLocText(ELocText.TitleLive));
            m_LabelTitle.SetFontIndex(3);
            m_LabelTitle.SetVisible(true);
            m_PanelXBoxLive.AddObject(m_LabelTitle);
        
            string strText;

            strText = CLocalization.GetLocText(ELocText.CreateSession);
            // Both buttons share this 0.4 by 0.2 size and sit at y 0.3 and -0.3.
            v2Size.X = 0.4f;
            v2Size.Y = 0.2f;

            m_ButtonCreateSession = new CUIButton(
                                        CGame.m_ContentManager.GetMenuTexture(EMenuTexture.ButtonNormal),
                                        CGame.m_ContentManager.GetMenuTexture(EMenuTexture.ButtonOver),
                                        CGame.m_ContentManager.GetMenuTexture(EMenuTexture.ButtonOver));

            m_ButtonCreateSession.SetPosition(new Vector2(0.0f, 0.3f));
            m_ButtonCreateSession.SetSize(v2Size);
            m_ButtonCreateSession.SetColor(Color.Black);
            m_ButtonCreateSession.SetVisible(true);

            m_ButtonCreateSession.SetText(strText);
            m_ButtonCreateSession.SetState(EButtonState.BUTTON_STATE_NORMAL);

            m_PanelXBoxLive.AddObject(m_ButtonCreateSession);


            string strTextQuit = CLocalization.GetLocText(ELocText.JoinSession);

            m_ButtonJoinSession = new CUIButton(
                                        CGame.m_ContentManager.GetMenuTexture(EMenuTexture.ButtonNormal),
                                        CGame.m_ContentManager.GetMenuTexture(EMenuTexture.ButtonOver),
                                        CGame.m_ContentManager.GetMenuTexture(EMenuTexture.ButtonOver));

            m_ButtonJoinSession.SetPosition(new Vector2(0.0f, -0.3f));
            m_ButtonJoinSession.SetSize(v2Size);
            m_ButtonJoinSession.SetColor(Color.Black);
            m_ButtonJoinSession.SetVisible(true);

            m_ButtonJoinSession.SetText(strTextQuit);
            m_ButtonJoinSession.SetState(EButtonState.BUTTON_STATE_NORMAL);

            m_PanelXBoxLive.AddObject(m_ButtonJoinSession);

            // Create is highlighted every time this screen is entered.
            m_eCurrentIndex = ESelectionIndex.SELECTION_CREATE;

            #endregion

            CMenuStateMachine.DisplayAcceptAndBack();

            CProfileManager.UpdatePresenceMode( PresenceMode.WaitingInLobby );
	    }

        public override CState Update(CTimeManager a_Time)
        {
            // Check if he's able to play
        	SignedInGamer pProfile = CProfileManager.GetSignedInPlayer(0);

            // The check runs every frame, so signing out or losing the privilege while here
            // returns to the start menu before any input is read.
            if (pProfile == null || !pProfile.Privileges.AllowOnlineSessions)
            {
                return CMenuStateMachine.m_aStates[(int)EMenuIndex.MENU_START];
            }

            // Puts the highlighted button back to NORMAL before the selection may change. The
            // switch after UpdateSelection then sets the new one to OVER, so only one button is
            // highlighted at a time.
            switch (m_eCurrentIndex)
            {
                case ESelectionIndex.SELECTION_CREATE: m_ButtonCreateSession.SetState(EButtonState.BUTTON_STATE_NORMAL); break;
                case ESelectionIndex.SELECTION_JOIN: m_ButtonJoinSession.SetState(EButtonState.BUTTON_STATE_NORMAL); break;
            }


            // Menu navigation is ignored while the system guide overlay is open; accept and back
            // below are still read.
            if (!Guide.IsVisible)
            {
			    UpdateSelection();
            }

			switch (m_eCurrentIndex)
			{
                case ESelectionIndex.SELECTION_CREATE: m_ButtonCreateSession.SetState(EButtonState.BUTTON_STATE_OVER); break;
                case ESelectionIndex.SELECTION_JOIN: m_ButtonJoinSession.SetState(EButtonState.BUTTON_STATE_OVER); break;
			}

			m_PanelXBoxLive.Update(a_Time.m_fDeltaTime);

            CInputManager pInput = CGame.m_InputManager;

            if (pInput.GetInput(EInputVolley.ACCEPT, CProfileManager.GetPlayerIndex(0)).IsPressed())
            {
                CNetworkManager network = CNetworkManager.GetInstance();

                // Create requests a session and moves on only if the network manager reports it is
                // working. Otherwise the state stays, and Update goes on to the back check.
                if (m_eCurrentIndex == ESelectionIndex.SELECTION_CREATE)
                {
                    network.CreateSession();
                    if (network.IsWorking())
                        return CMenuStateMachine.m_aStates[(int)EMenuIndex.MENU_ONLINE_GAME];
                }
                else
                {
                    // Join goes straight to the server list without calling the network manager
                    // here.
                    return CMenuStateMachine.m_aStates[(int)EMenuIndex.MENU_SERVER_LIST];
                }
            }

            if (pInput.GetInput(EInputVolley.BACK, CProfileManager.GetPlayerIndex(0)).IsPressed())
            {
                // Back ends any session before returning to the start menu.
                CNetworkManager.GetInstance().KillSession();
                return CMenuStateMachine.m_aStates[(int)EMenuIndex.MENU_START];
            }

            return base.Update(a_Time);
        }

        public override void Exit()
        {
            base.Exit();
            m_PanelXBoxLive.Unload();
            CMenuStateMachine.HideAcceptAndBack();
        }

        /// <summary>
        /// Reads player 0's UP and DOWN commands, checking UP first, so only UP counts when both
        /// are active. With two entries, UP toggles explicitly and DOWN wraps by modulo, so both
        /// swap create and join: from JOIN (1), (1+1)%2 = 0 gives CREATE.
        /// </summary>
        protected void UpdateSelection()
        {
            CInputManager pInput = CGame.m_InputManager;

			bool bSoundMove = false;

            if (pInput.GetCommand(ECommandVolley.UP, CProfileManager.GetPlayerIndex(0)).IsActivated())
			{
				bSoundMove = true;

			    if (m_eCurrentIndex == ESelectionIndex.SELECTION_CREATE)
                    m_eCurrentIndex = ESelectionIndex.SELECTION_JOIN;
				else
					m_eCurrentIndex = ESelectionIndex.SELECTION_CREATE;
			}
            else if (pInput.GetCommand(ECommandVolley.DOWN, CProfileManager.GetPlayerIndex(0)).IsActivated())
			{
				bSoundMove = true;
				m_eCurrentIndex = (ESelectionIndex)(((int)m_eCurrentIndex + 1) % (int)ESelectionIndex.SELECTION_NUMBER);
			}

			// The change sound plays once per move, in either direction.
			if (bSoundMove)
				CMenuSoundManager.GetInstance().Play(EMenuSound.MENU_SOUND_CHANGE);

        }
    }
}
