/*
 * Runs the tournament setup menu. Here players are added or removed by name, simple or double mode
 * is chosen, and the tournament starts. Update runs every frame. It ages the error message,
 * enables or disables the add and remove buttons from the player count, moves the highlight, and
 * polls the on-screen keyboard that AddPlayer opens. It then acts on Back or Accept. Player state
 * lives in statics on CGame: the count, the saved names and the team table. Exit copies the name
 * labels into the saved-name list, and LoadMenu rebuilds the labels from that list on the next
 * Enter.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using SoulEngine.Game;
using SoulEngine.Core;
using SoulEngine.Tools;
using SoulEngine.Services;
using SoulEngine.Graphic;

namespace MadVolley
{
    public class CMenuStateTournamentParams : CMenuState
    {

#region Protected Methods
    /// <summary>
    /// The values double as indexes into m_aButtons, and TOURNAMENT_PARAMS_NUMBER is the button
    /// count (4). UpdateSelection's modulo 2 relies on ADD_PLAYER being 0 and REMOVE_PLAYER being
    /// 1.
    /// </summary>
    protected enum ETournamentParamsIndex
    {
        TOURNAMENT_PARAMS_ADD_PLAYER = 0,
        TOURNAMENT_PARAMS_REMOVE_PLAYER,
        TOURNAMENT_PARAMS_MODE,
        TOURNAMENT_PARAMS_OK,
        TOURNAMENT_PARAMS_NUMBER,
    }
        /// <summary>
        /// Seconds an error message stays on screen after DisplayErrorMsg.
        /// </summary>
        protected const float m_fErrorDuration = 3.0f;
        /// <summary>
        /// LoadMenu fills every slot with a CUIButtonDynamic, so the casts of slot 2, the mode
        /// button, elsewhere in this class hold.
        /// </summary>
        protected CUIButton[] m_aButtons = new CUIButton[(int)ETournamentParamsIndex.TOURNAMENT_PARAMS_NUMBER];

        protected CUIPanel m_Panel;

        /// <summary>
        /// Button currently highlighted, driven by UpdateSelection or SetButtonCurrentIndex.
        /// </summary>
        protected ETournamentParamsIndex m_eButtonIndex;

        protected CUILabel m_LabelTitle;
        protected CUILabel m_LabelError;

        /// <summary>
        /// One label per named player, in entry order. RemovePlayer indexes it by
        /// CGame.m_ui32NbPlayers, so its count must match the player count after every add or
        /// remove.
        /// </summary>
        protected List<CUILabel> m_lPlayerNames = new List<CUILabel>();
        /// <summary>
        /// Eight team headers laid out as 4 columns by 2 rows, shown only in double mode.
        /// </summary>
        protected CUILabel[] m_aLabelTeam = new CUILabel[4 * 2];

        /// <summary>
        /// Set once a name is accepted. The same Update call then returns the hero selection state.
        /// </summary>
        protected bool m_bChooseHero = false;

        /// <summary>
        /// Counts down in seconds. The error label is visible while it is above zero.
        /// </summary>
        protected float m_fErrorTimer;

        /// <summary>
        /// Non-null while a keyboard request is pending. Update polls it, because AddPlayer passes
        /// no callback.
        /// </summary>
        private IAsyncResult m_KeyboardResult;

#endregion

#region Public Methods

        #region Default Methods

        /// <summary>
        /// Enter the game from the current state
        /// </summary>
        public override void Enter()
        {
            // Base setup runs first, then this state's flag is reset so that returning from hero
            // selection does not bounce straight back there.
            base.Enter();

            m_bChooseHero = false;
            // Builds the whole panel anew, including name labels restored from
            // CGame.m_lPlayerName.
            LoadMenu();
            m_eButtonIndex = ETournamentParamsIndex.TOURNAMENT_PARAMS_ADD_PLAYER;
            // The highlight always starts on Add Player.
            m_aButtons[(int)m_eButtonIndex].SetState(EButtonState.BUTTON_STATE_OVER);
            CMenuStateMachine.DisplayAcceptAndBack();
        }


        /// <summary>
        /// Update the current state
        /// </summary>
        /// <param name="a_Time">game time values</param>
        /// <returns>the new current state of game</returns>
        public override CState Update( CTimeManager a_Time )
        {
            // With a 3.0 s timer and 0.016 s frames, the message stays up for about 188 frames.
            if(m_fErrorTimer>0.0f)
            {
                m_fErrorTimer -= a_Time.m_fDeltaTime;
                m_LabelError.SetVisible(true);
            }
            else
            {
                m_LabelError.SetVisible(false);
            }

            // && binds tighter than ||, so Add is disabled at 16 players in any mode, or at 8 in
            // simple mode.
            if (CGame.m_ui32NbPlayers >= 16 || CGame.m_ui32NbPlayers >= 8 && CGame.m_GameMgr.GetTournamentManager().IsModeSimple())
            {
                m_aButtons[0].SetDisabled(true);
            }
            else
            {
                m_aButtons[0].SetDisabled(false);
            }

            // The count is unsigned, so this test is true only at exactly zero.
            if (CGame.m_ui32NbPlayers <= 0)
            {
                m_aButtons[1].SetDisabled(true);
            }
            else
            {
                m_aButtons[1].SetDisabled(false);
            }
            // The current button is set back to normal before the index can move. ManageSelection
            // near the end re-highlights whichever index is current, but early returns skip it.
            ManageDeselection();
            // Menu navigation is ignored while the system guide, such as the keyboard overlay, is
            // shown.
            if (!Guide.IsVisible)
            {
                UpdateSelection();
            }

            if (m_KeyboardResult != null && m_KeyboardResult.IsCompleted)
            {
                // The field is cleared before handling so each keyboard result is consumed exactly
                // once.
                IAsyncResult keyboardResult = m_KeyboardResult;
                m_KeyboardResult = null;
                GetPlayerName(keyboardResult);
            }

            // GetPlayerName has just run, so an accepted name leaves this frame straight for hero
            // selection.
            if (m_bChooseHero)
            {
                return CMenuStateMachine.m_aStates[(int)EMenuIndex.MENU_HERO_SELECTION];
            }
            if (!Guide.IsVisible)
            {
                CInputManager inputManager = CGame.m_InputManager;

                // Only player 0's controller drives this menu.
                if (inputManager.GetInput(EInputVolley.BACK, CProfileManager.GetPlayerIndex(0)).IsPressed())
                {
                    CMenuSoundManager.GetInstance().Play(EMenuSound.MENU_SOUND_BACK);

                    return CMenuStateMachine.m_aStates[(int)EMenuIndex.MENU_LOCAL_GAME];
                }

                if (inputManager.GetInput(EInputVolley.ACCEPT, CProfileManager.GetPlayerIndex(0)).IsPressed())
                {
                    CMenuSoundManager.GetInstance().Play(EMenuSound.MENU_SOUND_ACCEPT);

                    switch (m_eButtonIndex)
                    {
                        case ETournamentParamsIndex.TOURNAMENT_PARAMS_ADD_PLAYER:
                            // Text index 0 of the mode button means simple mode, capped at 8
                            // players. Otherwise the cap is 16. The cap follows the button text
                            // here, not the tournament manager.
                            if(((CUIButtonDynamic)m_aButtons[2]).GetCurrentTextIndex() == 0)
                            {

                                if (CGame.m_ui32NbPlayers < 8)
                                {
                                    // In simple mode, adding any player after the first needs pad
                                    // Two connected. For example, at count 0 no pad is checked,
                                    // and from count 1 pad Two must be present.
                                    if (CGame.m_ui32NbPlayers >= 1)
                                    {
                                        // We check here if the next player is connected otherwise we tell it to connect the gamepad
                                        GamePadState state = GamePad.GetState(PlayerIndex.Two);
                                        if (!state.IsConnected)
                                        {
                                            if (!Guide.IsVisible)
                                            {
                                                string Msg = string.Format("{0} {1}", CLocalization.GetLocText(ELocText.MessageConnectSecondPadMsg), 2);
                                                DisplayErrorMsg(Msg);
                                            }
                                            // Leaves the switch without counting the player, so
                                            // nothing is added.
                                            break;
                                        }
                                    }

                                    // The count goes up before the keyboard opens. GetPlayerName
                                    // takes it back if the name comes back empty.
                                    CGame.m_ui32NbPlayers++;
                                    AddPlayer();
                                }
                                else if (!Guide.IsVisible)
                                {
                                    // We store the number of player in the string
                                    string Msg = string.Format("{0} {1}", 8, CLocalization.GetLocText(ELocText.MessageMaxPlayerReachedMsg));
                                    DisplayErrorMsg(Msg);
                                }
                            }
                            else
                            {
                                // Double mode checks pads Four, Three and Two in that order, from
                                // counts 3, 2 and 1 respectively. At count 5, a missing pad Four
                                // is reported before a missing pad Three.
                                if (CGame.m_ui32NbPlayers < 16)
                                {
                                    if (CGame.m_ui32NbPlayers >= 3)
                                    {
                                        GamePadState state = GamePad.GetState(PlayerIndex.Four);
                                        if (!state.IsConnected)
                                        {
                                            if (!Guide.IsVisible)
                                            {
                                                string Msg = string.Format("{0} {1}", CLocalization.GetLocText(ELocText.MessageConnectSecondPadMsg), 4);
                                                DisplayErrorMsg(Msg);
                                            }
                                            break;
                                        }
                                    }
                                    if (CGame.m_ui32NbPlayers >= 2)
                                    {
                                        GamePadState state = GamePad.GetState(PlayerIndex.Three);
                                        if (!state.IsConnected)
                                        {
                                            if (!Guide.IsVisible)
                                            {
                                                string Msg = string.Format("{0} {1}", CLocalization.GetLocText(ELocText.MessageConnectSecondPadMsg), 3);
                                                DisplayErrorMsg(Msg);
                                            }
                                            break;
                                        }
                                    }

                                    if (CGame.m_ui32NbPlayers >= 1)
                                    {
                                        // We check here if the next player is connected otherwise we tell it to connect the gamepad
                                        GamePadState state = GamePad.GetState(PlayerIndex.Two);
                                        if (!state.IsConnected)
                                        {
                                            if (!Guide.IsVisible)
                                            {
                                                string Msg = string.Format("{0} {1}", CLocalization.GetLocText(ELocText.MessageConnectSecondPadMsg), 2);
                                                DisplayErrorMsg(Msg);
                                            }
                                            break;
                                        }
                                    }

                                    CGame.m_ui32NbPlayers++;
                                    AddPlayer();
                                }
                                else if (!Guide.IsVisible)
                                {
                                    // We store the number of player in the string
                                    string Msg = string.Format("{0} {1}", 16, CLocalization.GetLocText(ELocText.MessageMaxPlayerReachedMsg));
                                    DisplayErrorMsg(Msg);
                                }
                            }
                            break;
                        case ETournamentParamsIndex.TOURNAMENT_PARAMS_REMOVE_PLAYER:
                            // Decrementing first makes the count equal the index of the last
                            // label. With 3 players the count becomes 2, and RemovePlayer drops
                            // m_lPlayerNames[2].
                            if (CGame.m_ui32NbPlayers > 0)
                            {
                                CGame.m_ui32NbPlayers--;
                                RemovePlayer();
                            }
                            break;
                        case ETournamentParamsIndex.TOURNAMENT_PARAMS_MODE:
                            // Changing mode discards every player (labels, saved names and count),
                            // since the caps and the name layout differ between modes.
                            if (CGame.m_ui32NbPlayers != 0)
                            {
                                int iNbName = m_lPlayerNames.Count;
                                for (int i = 0; i < iNbName; ++i)
                                {
                                    m_Panel.RemoveObject(m_lPlayerNames[i]);
                                    m_lPlayerNames[i].Unload();
                                }
                                m_lPlayerNames.Clear();
                                CGame.m_lPlayerName.Clear();
                                CGame.m_ui32NbPlayers = 0;
                            }
                            // The button is put in its pressed state before NotifyModeChanged
                            // reads the button's current text index to set the mode.
                            m_aButtons[(int)ETournamentParamsIndex.TOURNAMENT_PARAMS_MODE].SetState(EButtonState.BUTTON_STATE_PRESSED);
                            NotifyModeChanged();
                            break;
                        case ETournamentParamsIndex.TOURNAMENT_PARAMS_OK:
                            // At least one player is required to start.
                            if (CGame.m_ui32NbPlayers < 1)
                            {
                                if (!Guide.IsVisible)
                                {
                                    DisplayErrorMsg(CLocalization.GetLocText(ELocText.MessageMinPlayerReachedMsg));
                                }
                            }
                            else
                            {
                                // The tournament and game are initialized before any player is
                                // registered.
                                CTournamentManager tournamentManager = CGame.m_GameMgr.GetTournamentManager();
                                tournamentManager.InitializeTournament();
                                tournamentManager.InitializeGame();

                                // Here we have everything so it's the time to register player
                                for (uint i = 0; i < CGame.m_ui32NbPlayers; ++i)
                                {
                                    if (tournamentManager.IsModeSimple())
                                    {
                                        // Simple-mode players are registered with team -1. Double
                                        // mode takes each player's team from
                                        // CGame.m_ai32TournamentTeam, indexed by player number.
                                        tournamentManager.RegisterPlayer(CGame.GetHeroType(i), (int)i, -1);
                                    }
                                    else
                                    {
                                        tournamentManager.RegisterPlayer(CGame.GetHeroType(i), (int)i, CGame.m_ai32TournamentTeam[i]);
                                    }
                                }
                                
                                // Leaving for the tournament tree skips the re-highlight and panel
                                // update below.
                                return CMenuStateMachine.m_aStates[(int)EMenuIndex.MENU_TOURNAMENT_TREE];
                            }
                            break;
                    }
                }
            }
            // Highlights the button that is current after this frame's navigation.
            ManageSelection();

            m_Panel.Update(a_Time.m_fDeltaTime);

            return base.Update( a_Time );
        }

        /// <summary>
        /// Exit the game from the current state
        /// </summary>
        public override void Exit()
        {
            base.Exit();

            // The saved-name list is rebuilt from the labels in order, so LoadMenu can restore the
            // same names on the next Enter.
            CGame.m_lPlayerName.Clear();
            foreach (CUILabel label in m_lPlayerNames)
            {
                CGame.m_lPlayerName.Add(label.GetText());
            }
            m_lPlayerNames.Clear();
            // Unloading the panel releases the labels just read, so the copy above must come
            // first.
            m_Panel.Unload();

            CMenuStateMachine.HideAcceptAndBack();
        }

        #endregion

        #region Selection

        public void ManageDeselection()
        {
            // Paired with ManageSelection. Together they keep exactly one button highlighted at a
            // time.
            m_aButtons[(int)m_eButtonIndex].SetState(EButtonState.BUTTON_STATE_NORMAL);
        }

        public void ManageSelection()
        {
            m_aButtons[(int)m_eButtonIndex].SetState(EButtonState.BUTTON_STATE_OVER);
        }
        
        /// <summary>
        /// Handles at most one direction per frame, since the branches are exclusive, and always
        /// returns false.
        /// </summary>
        public bool UpdateSelection()
        {
            CInputManager inputManager = CGame.m_InputManager;

            if (inputManager.GetCommand(ECommandVolley.RIGHT,CProfileManager.GetPlayerIndex(0)).IsActivated() ||
                inputManager.GetCommand(ECommandVolley.LEFT, CProfileManager.GetPlayerIndex(0)).IsActivated())
            {
                switch (m_eButtonIndex)
                {
                    case ETournamentParamsIndex.TOURNAMENT_PARAMS_ADD_PLAYER:
                    case ETournamentParamsIndex.TOURNAMENT_PARAMS_REMOVE_PLAYER:
                        // Left and right only toggle between Add (0) and Remove (1). On Mode or OK
                        // the index stays put, but the change sound still plays.
                        m_eButtonIndex = (ETournamentParamsIndex)(((int)m_eButtonIndex + 1) % 2);
                        break;
                }
                CMenuSoundManager.GetInstance().Play(EMenuSound.MENU_SOUND_CHANGE);
            }
            else if (inputManager.GetCommand(ECommandVolley.DOWN, CProfileManager.GetPlayerIndex(0)).IsActivated())
            {
                switch (m_eButtonIndex)
                {
                    case ETournamentParamsIndex.TOURNAMENT_PARAMS_ADD_PLAYER:
                    case ETournamentParamsIndex.TOURNAMENT_PARAMS_REMOVE_PLAYER:
                        // Down cycles Add/Remove, then Mode, then OK, then back to Add.
                        m_eButtonIndex = ETournamentParamsIndex.TOURNAMENT_PARAMS_MODE;
                        break;
                    case ETournamentParamsIndex.TOURNAMENT_PARAMS_MODE:
                        m_eButtonIndex = ETournamentParamsIndex.TOURNAMENT_PARAMS_OK;
                        break;
                    case ETournamentParamsIndex.TOURNAMENT_PARAMS_OK:
                        m_eButtonIndex = ETournamentParamsIndex.TOURNAMENT_PARAMS_ADD_PLAYER;
                        break;
                }
                CMenuSoundManager.GetInstance().Play(EMenuSound.MENU_SOUND_CHANGE);
            }
            else if (inputManager.GetCommand(ECommandVolley.UP, CProfileManager.GetPlayerIndex(0)).IsActivated())
            {
                switch (m_eButtonIndex)
                {
                    case ETournamentParamsIndex.TOURNAMENT_PARAMS_ADD_PLAYER:
                    case ETournamentParamsIndex.TOURNAMENT_PARAMS_REMOVE_PLAYER:
                        // Up runs the same cycle in reverse. From either top button it wraps to
                        // OK.
                        m_eButtonIndex = ETournamentParamsIndex.TOURNAMENT_PARAMS_OK;
                        break;
                    case ETournamentParamsIndex.TOURNAMENT_PARAMS_MODE:
                        m_eButtonIndex = ETournamentParamsIndex.TOURNAMENT_PARAMS_ADD_PLAYER;
                        break;
                    case ETournamentParamsIndex.TOURNAMENT_PARAMS_OK:
                        m_eButtonIndex = ETournamentParamsIndex.TOURNAMENT_PARAMS_MODE;
                        break;
                }
                CMenuSoundManager.GetInstance().Play(EMenuSound.MENU_SOUND_CHANGE);
            }

            return false;
        }

        #endregion

        #region Graphic

        /// <summary>
        /// Loads the graphic from the menu from the CContentManager class to the CGraphicManager
        /// </summary>
        public void LoadMenu()
        {
            // Every call makes a new panel and new controls. Exit unloads the previous panel.
            CGame.m_GraphicManager.SetColorClear(Color.Black);

            m_Panel = new CUIPanel(CGame.m_ContentManager.GetMenuTexture(EMenuTexture.Background));
            m_Panel.SetPosition(Vector2.Zero);
            m_Panel.SetSize(new Vector2(2.0f, 2.0f));
            m_Panel.SetVisible(true);

            // Menu title
            m_LabelTitle = new CUILabel();
            m_LabelTitle.SetColor(Color.White);
            m_LabelTitle.SetPosition(new Vector2(0.0f, 0.8f));
            m_LabelTitle.SetSize(new Vector2(0.2f,0.2f));
            m_LabelTitle.SetText(CLocalization.GetLocText(ELocText.TitleTournamentParams));
            m_LabelTitle.SetFontIndex(3);
            m_LabelTitle.SetVisible(true);
            m_Panel.AddObject(m_LabelTitle);

            //Menu Label
            m_LabelError = new CUILabel();
            m_LabelError.SetColor(Color.White);
            m_LabelError.SetPosition(new Vector2(0.0f, -0.95f));
            m_LabelError.SetSize(new Vector2(0.2f, 0.14f));
            m_LabelError.SetText("");
            m_LabelError.SetFontIndex(0);
            m_LabelError.SetVisible(false);
            m_Panel.AddObject(m_LabelError);

            string strMsg;

            // Buttons are created in enum order, so each slot's position and text follow its enum
            // value.
            uint ui32ButtonNumber = (uint)m_aButtons.Length;
            for(uint ite = 0; ite < ui32ButtonNumber; ++ite)
            {
                m_aButtons[ite] = new CUIButtonDynamic(CGame.m_ContentManager.GetMenuTexture(EMenuTexture.ButtonNormal),CGame.m_ContentManager.GetMenuTexture(EMenuTexture.ButtonOver),CGame.m_ContentManager.GetMenuTexture(EMenuTexture.ButtonOver));
                m_aButtons[ite].SetSize(new Vector2(0.8f, 0.15f));
                m_aButtons[ite].SetColor(Color.Black);
                m_aButtons[ite].SetVisible(true);
                m_aButtons[ite].SetState(EButtonState.BUTTON_STATE_NORMAL);
                strMsg = "";
                switch((ETournamentParamsIndex)ite)
                {
                    case ETournamentParamsIndex.TOURNAMENT_PARAMS_ADD_PLAYER:
                        m_aButtons[ite].SetPosition(new Vector2(-0.5f, -0.4f));
                        strMsg += CLocalization.GetLocText(ELocText.AddPlayer);
                        m_aButtons[ite].SetText(strMsg);
                        break;
                    case ETournamentParamsIndex.TOURNAMENT_PARAMS_REMOVE_PLAYER:
                        m_aButtons[ite].SetPosition(new Vector2(0.5f, -0.4f));
                        strMsg += CLocalization.GetLocText(ELocText.RemovePlayer);
                        m_aButtons[ite].SetText(strMsg);
                        break;
                    case ETournamentParamsIndex.TOURNAMENT_PARAMS_MODE:
                        m_aButtons[ite].SetPosition(new Vector2(0.0f, -0.6f));
                        // The mode button holds two texts, index 0 for simple and index 1 for
                        // double.
                        string strMode = CLocalization.GetLocText(ELocText.Mode);
                        string strSimple = CLocalization.GetLocText(ELocText.Simple);
                        string strDouble = CLocalization.GetLocText(ELocText.Double);
                        ((CUIButtonDynamic)m_aButtons[ite]).AddText(string.Format("{0}: {1}", strMode, strSimple));
                        ((CUIButtonDynamic)m_aButtons[ite]).AddText(string.Format("{0}: {1}", strMode, strDouble));

                        // The shown text is matched to the manager's mode, so the text index and
                        // IsModeSimple agree on entry.
                        if (CGame.m_GameMgr.GetTournamentManager().IsModeSimple())
                        {
                            ((CUIButtonDynamic)m_aButtons[ite]).SetCurrentTextIndex(0);
                        }
                        else
                        {
                            ((CUIButtonDynamic)m_aButtons[ite]).SetCurrentTextIndex(1);
                        }
                        break;
                    case ETournamentParamsIndex.TOURNAMENT_PARAMS_OK:
                        m_aButtons[ite].SetPosition(new Vector2(0.0f, -0.8f));
                        strMsg += CLocalization.GetLocText(ELocText.Ok);
                        m_aButtons[ite].SetText(strMsg);
                        break;

                }
                m_Panel.AddObject(m_aButtons[ite]);
            }

            // Reads the first m_ui32NbPlayers saved names, so that list must hold at least that
            // many entries. The labels get no position here; ChangeNamePosition places them
            // afterwards.
            if (CGame.m_lPlayerName.Count != 0)
            {
                for (int i = 0; i < CGame.m_ui32NbPlayers; ++i)
                {
                    CUILabel label = new CUILabel();
                    label.SetColor(Color.Yellow);
                    label.SetSize(new Vector2(0.15f, 0.15f));
                    label.SetText(CGame.m_lPlayerName[i]);
                    label.SetFontIndex(0);
                    label.SetVisible(true);
                    m_Panel.AddObject(label);
                    m_lPlayerNames.Add(label);
                }
                ChangeNamePosition();
            }

            // Team headers go in a grid: column i % 4 at x = -0.6 + 0.4·column, row i / 4 at y =
            // 0.6 − 0.4·row. For example, i = 5 lands at (−0.2, 0.2) and reads Team 6.
            for(int i = 0; i < 8; ++i)
            {
                m_aLabelTeam[i] = new CUILabel();
                m_aLabelTeam[i].SetColor(Color.White);
                m_aLabelTeam[i].SetSize(new Vector2(0.2f, 0.2f));
                m_aLabelTeam[i].SetPosition(new Vector2(-0.6f + (i%4) * 0.4f, 0.6f - (i / 4) * 0.4f));
                m_aLabelTeam[i].SetText(CLocalization.GetLocText(ELocText.Team) + " " + (i + 1).ToString());
                m_aLabelTeam[i].SetFontIndex(0);
                m_aLabelTeam[i].SetVisible(!CGame.m_GameMgr.GetTournamentManager().IsModeSimple());

                m_Panel.AddObject(m_aLabelTeam[i]);
            }
        }

        public override int GetButtonCurrentIndex()
        {
            return (int)m_eButtonIndex;
        }

        public override void SetButtonCurrentIndex(int a_iIndex)
        {
            // The sound plays only on an actual change.
            if (a_iIndex != (int)m_eButtonIndex)
            {
                CMenuSoundManager.GetInstance().Play(EMenuSound.MENU_SOUND_CHANGE);
            }
            // The old button is unhighlighted here. The new one is highlighted by ManageSelection
            // on the next Update.
            ManageDeselection();
            m_eButtonIndex = (ETournamentParamsIndex)a_iIndex;
        }

        public void AddPlayer()
        {
            // The default text uses the count Update has already incremented, so the first player
            // is offered Player 1. The null callback means completion is found by polling in
            // Update.
            m_KeyboardResult = Guide.BeginShowKeyboardInput(CProfileManager.GetPlayerIndex(0),
                                         CLocalization.GetLocText(ELocText.PlayerNameTitle),
                                         CLocalization.GetLocText(ELocText.PlayerNameMsg),
                                         CLocalization.GetLocText(ELocText.Player) + " " + CGame.m_ui32NbPlayers,
                                         null, null);

        }

        public void RemovePlayer()
        {
            // Precondition: the count has already been decremented, so it indexes the last label.
            m_Panel.RemoveObject(m_lPlayerNames[(int)CGame.m_ui32NbPlayers]);
            m_lPlayerNames[(int)CGame.m_ui32NbPlayers].Unload();
            m_lPlayerNames.RemoveAt((int)CGame.m_ui32NbPlayers);
        }


#endregion

#region Private Methods

        /// <summary>
        /// Completion handler for the on-screen keyboard opened by AddPlayer, called from Update
        /// once the keyboard result is complete. Update has already
        /// counted the player, so an empty or cancelled entry must undo that increment here, or the
        /// count and m_lPlayerNames would drift apart.
        /// </summary>
        private void GetPlayerName(IAsyncResult result)
        {
            string strMsg = Guide.EndShowKeyboardInput(result);
            if (strMsg != null && strMsg != "")
            {
                CUILabel label = new CUILabel();
                label.SetColor(Color.Yellow);
                // With the count at 1, the label starts at y = 0.5.
                label.SetPosition(new Vector2(0.0f, 0.7f - (CGame.m_ui32NbPlayers * 0.2f)));
                label.SetSize(new Vector2(0.2f, 0.2f));
                // Longer names are cut to 10 characters and a dot is appended. A 14-character name
                // becomes 10 characters plus a dot.
                if (strMsg.Length > 10)	//Nb max char in CUILabel
                {
                    strMsg = strMsg.Substring(0, 10);
                    strMsg = strMsg.Insert(10, ".");
                }
                // Characters below a space or above 127 become '*'. Replace changes every copy of
                // that character at once and keeps the length, so the loop index stays valid.
                for (int ite = 0; ite < strMsg.Length; ++ite)
                {
                    if (strMsg[ite] > 127 || strMsg[ite] < ' ')
                    {
                        strMsg = strMsg.Replace(strMsg[ite], '*');
                    }
                }
                label.SetText(strMsg);
                label.SetFontIndex(0);
                label.SetVisible(true);
                m_Panel.AddObject(label);
                // Adding the label here keeps the label count equal to the player count
                // incremented in Update.
                m_lPlayerNames.Add(label);
                
                m_bChooseHero = true;
            }
            else
            {
                CGame.m_ui32NbPlayers--;
            }
        }

        protected void NotifyModeChanged()
        {
            // Text index 0 of this button selects simple mode.
            CUIButtonDynamic buttonMode = (CUIButtonDynamic)m_aButtons[2];

            CGame.m_GameMgr.GetTournamentManager().SetModeSimple(buttonMode.GetCurrentTextIndex() == 0);
            // When called from Update after the mode switch, the names are already cleared, so
            // this lays out no labels.
            ChangeNamePosition();
            for (int ite = 0; ite < 8; ++ite)
            {
                // Team headers are shown only in double mode.
                m_aLabelTeam[ite].SetVisible(!CGame.m_GameMgr.GetTournamentManager().IsModeSimple());
            }
        }

        protected void ChangeNamePosition()
        {
            bool bModeSimple = CGame.m_GameMgr.GetTournamentManager().IsModeSimple();
            if(bModeSimple)
            {
                // Up to 4 names form one centred column from y = 0.5, stepping 0.2 down. With 5 or
                // more names, they form two columns of 4 at x = −0.4 and 0.4. For example, name 6
                // goes to column 1, row 2, at (0.4, 0.1).
                for (int ite = 0; ite < CGame.m_ui32NbPlayers; ++ite)
                {
                    CUILabel label = m_lPlayerNames[ite];
                    if (CGame.m_ui32NbPlayers < 5)
                    {
                        label.SetPosition(new Vector2(0.0f, 0.5f - ite * 0.2f));
                    }
                    else
                    {
                        label.SetPosition(new Vector2(-0.4f + ((int)ite / 4) * 0.8f, 0.5f - ((int)ite % 4) * 0.2f));
                    }
                }
            }
            else
            {
                // Counts how many names each of the 8 teams has placed so far, so team members
                // stack. Team numbers must be 0 to 7.
                int[] iNbPlayer = new int[8];
                for (int ite = 0; ite < 8; ++ite)
                {
                    iNbPlayer[ite] = 0;
                }

                for (int ite = 0; ite < CGame.m_ui32NbPlayers; ++ite)
                {
                    CUILabel label = m_lPlayerNames[ite];
                    int iTeam = CGame.m_ai32TournamentTeam[ite];

                    // Each name sits under its team's header, 0.1 lower per earlier teammate, and
                    // 0.4 lower on the second team row. A second member of team 5 lands at (−0.2,
                    // 0.0).
                    label.SetPosition(new Vector2(-0.6f + (iTeam % 4) * 0.4f, 0.5f - iNbPlayer[iTeam] * 0.1f - ((int)iTeam / 4) * 0.4f));
                    iNbPlayer[iTeam] += 1;
                }
            }
        }

        public void DisplayErrorMsg(string a_strMsg)
        {
            // A new message replaces any shown one and restarts the full 3 seconds.
            m_LabelError.SetText(a_strMsg);
            m_fErrorTimer = m_fErrorDuration;
        }
#endregion
#endregion
    }
}
