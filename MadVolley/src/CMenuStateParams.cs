/*
 * Runs the match-parameters menu screen, where the host picks mode, points, sets, field, turbo and
 * difficulty from a three-by-two grid of buttons with an OK button beneath it. Enter builds the
 * panel through LoadMenu and resets the cursor. Each Update clears the highlight of the current
 * line, reads input only on a local game or on the network host, re-highlights the chosen button
 * and moves the field preview to the matching texture region. Exit copies every button's text
 * index into static fields, so the next visit starts from the same choices, and writes those
 * choices into the shared game config. The public getters and setters expose the cursor and the
 * button values as plain integers.
 */
using SoulEngine.Core;
using SoulEngine.Game;
using SoulEngine.Graphic;
using SoulEngine.Services;
using SoulEngine.Tools;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using Framework = Microsoft.Xna.Framework;

namespace MadVolley
{
    public class CMenuStateParams : CMenuState
    {
        /// <summary>
        /// Rows of the selection grid, top to bottom. SELECTION_NUMBER is not a row: it is the row
        /// count (4) and is used only as the modulus when the cursor wraps downward.
        /// </summary>
        protected   enum ESelectionIndex
        {
            SELECTION_L1,
            SELECTION_L2,
            SELECTION_L3,
            SELECTION_OK,
            SELECTION_NUMBER
        }


        /// <summary>
        /// Static last-used text index of each option button, so the values outlive this instance
        /// and carry over between visits. Exit writes them and LoadMenu reads them. The defaults 2
        /// for points and 1 for difficulty point at "Points: 15" and the medium difficulty text, in
        /// the order LoadMenu adds them.
        /// </summary>
        protected   static uint                             m_iButtonTurboPos       = 0; 
        protected   static uint                             m_iButtonNbPointsPos    = 2;
        protected   static uint                             m_iButtonNbSetsPos      = 0;
        protected   static uint                             m_iButtonDifficultyPos  = 1;
        protected   static uint                             m_iButtonFieldPos       = 0;
        protected   static uint                             m_iButtonModePos        = 0;


        /// <summary>
        /// Root panel that owns every label and button built in LoadMenu. Update ticks it and Exit
        /// unloads it.
        /// </summary>
        protected   CUIPanel                                m_PanelNbPlayers        = null;
        
        protected   CUIButtonDynamic                        m_ButtonTurbo           = null;
        protected   CUIButtonDynamic                        m_ButtonNbPoints        = null;
        protected   CUIButtonDynamic                        m_ButtonNbSets          = null;
        protected   CUIButtonDynamic                        m_ButtonDifficulty      = null;
        protected   CUIButtonDynamic                        m_ButtonField           = null;
        protected   CUIButtonDynamic                        m_ButtonMode            = null;
        protected   CUIButton                               m_ButtonOK              = null;
        
        
        /// <summary>
        /// Column of the cursor within rows L1 to L3: 0 is the left button and 1 the right one. The
        /// value is kept when the cursor moves between rows, and it is ignored on the OK row.
        /// </summary>
        protected   uint                                    m_ui32SelectionColumnIndex 
                                                                                        = 0;
        protected   ESelectionIndex                         m_eSelectionLineIndex
                                                                                        = ESelectionIndex.SELECTION_L1;

        protected   CUILabel                                m_LabelTitle            = null;
        
        /// <summary>
        /// Quad showing a preview of the chosen field. Update sets its texture and UV rectangle
        /// from the field button each frame. m_FieldTexture is sampled one quarter at a time, while
        /// m_RandomTexture is shown whole.
        /// </summary>
        protected   CRenderable2DQuad                           m_FieldPreview      = null;
        protected   Texture2D                               m_FieldTexture          = null;
        protected   Texture2D                               m_RandomTexture         = null;
        
        /// <summary>
        /// Hint label shown only while the turbo button is highlighted and disabled, that is, while
        /// no story has been finished.
        /// </summary>
        protected   CUILabel                                m_LockedText            = null;



        /// <summary>
        /// Builds the screen and puts the cursor on the top-left button. In trial mode the points
        /// choice is forced to index 0 ("Points: 5") before LoadMenu reads it, because trial mode
        /// also disables that button, so the player could not change it.
        /// </summary>
        public override void Enter()
        {
            base.Enter();

            if( CGame.GetIsTrialMode() )
            {
                m_iButtonNbPointsPos = 0;
            }

            // Menu
            LoadMenu();

            // Reset after LoadMenu so the cursor matches the highlight LoadMenu gave the mode
            // button, which is row L1, column 0.
            m_ui32SelectionColumnIndex      = 0;
            m_eSelectionLineIndex           = ESelectionIndex.SELECTION_L1;
            CGame.m_ui32NbPlayers = 1;

            CMenuStateMachine.DisplayAcceptAndBack();
        }

        /// <summary>
        /// Per-frame logic. ManageDeselection must run before UpdateSelection moves the cursor, so
        /// the buttons of the row being left go back to normal. ManageSelection runs afterwards to
        /// highlight the new target. When the selection is confirmed, the method returns the next
        /// state at once, which skips the preview, the panel update and base.Update for that frame.
        /// </summary>
        public override CState Update( CTimeManager a_Time )
        {
            UpdateTrialMode();

            ManageDeselection();

            CNetworkManager network     = CNetworkManager.GetInstance();
            bool            bNetwork    = network.IsWorking();

            // Input is read here only with no network session or on the host. Other network peers
            // never move the cursor in this method. The public setters further down are the only
            // other shown way to change it.
            if( !bNetwork || network.IsHost() )
            {
                if( UpdateSelection() )
                {
                    // A confirmed classic-mode game goes straight to the versus screen, while any
                    // other mode goes through hero selection first.
                    if( CGame.m_GameMgr.GetGameConfig().GetGameModeIndex() == EGameModeIndex.GAME_MODE_CLASSIC )
                    {
                        return CMenuStateMachine.m_aStates[(int)EMenuIndex.MENU_VERSUS];
                    }
                    else
                    {
                        return CMenuStateMachine.m_aStates[(int)EMenuIndex.MENU_HERO_SELECTION];
                    }
                }
            }

            ManageSelection();

            // Field text indices 0 to 3 map onto the four quarters of a 2x2 preview atlas. Index 4
            // ("Random") uses its own texture with the full 0 to 1 UV range.
            switch( m_ButtonField.GetCurrentTextIndex() )
            {
            case 4:
                m_FieldPreview.SetTexture( m_RandomTexture );
                m_FieldPreview.SetTextureUV( 0.0f, 1.0f, 0.0f, 1.0f );
                break;

            default:
                {
                    // The column comes from the low bit and the row from an integer division,
                    // because the index is unsigned. For example, index 3 gives fU = 0.5 * 1 = 0.5
                    // and fV = 0.5 * (3/2 = 1) = 0.5, which is the bottom-right quarter. Index 2
                    // gives fU 0 and fV 0.5.
                    float   fU = 0.5f * (m_ButtonField.GetCurrentTextIndex() % 2);
                    float   fV = 0.5f * (m_ButtonField.GetCurrentTextIndex() / 2);

                    m_FieldPreview.SetTexture( m_FieldTexture );
                    m_FieldPreview.SetTextureUV( fU, fU + 0.5f, fV, fV + 0.5f );
                }
                break;
            }

            m_PanelNbPlayers.Update( a_Time.m_fRealDeltaTime );

            CInputManager   input = CGame.m_InputManager;

            // Back is honoured under the same host-only rule as the cursor. A server returns to
            // the start menu and anything else returns to the local-game menu.
            if( !bNetwork || network.IsHost() )
            {
                if( input.GetInput( EInputVolley.BACK, CProfileManager.GetPlayerIndex( 0 ) ).IsPressed() )
                {
                    if( CGame.IsServer() )
                    {
                        return CMenuStateMachine.m_aStates[(int)EMenuIndex.MENU_START];
                    }
                    else
                    {
                        return CMenuStateMachine.m_aStates[(int)EMenuIndex.MENU_LOCAL_GAME];
                    }
                }
            }

            return base.Update( a_Time );
        }

        /// <summary>
        /// Tears the screen down and commits the choices. The static positions are saved first, so
        /// LoadMenu restores them next time. The game config is then filled from the same indices,
        /// whatever state comes next, including when the player backs out.
        /// </summary>
        public override void Exit()
        {
            base.Exit();

            m_FieldPreview.Unload();

            m_iButtonNbPointsPos    = m_ButtonNbPoints.GetCurrentTextIndex();
            m_iButtonNbSetsPos      = m_ButtonNbSets.GetCurrentTextIndex();
            m_iButtonDifficultyPos  = m_ButtonDifficulty.GetCurrentTextIndex();
            m_iButtonFieldPos       = m_ButtonField.GetCurrentTextIndex();
            m_iButtonModePos        = m_ButtonMode.GetCurrentTextIndex();
            m_iButtonTurboPos       = m_ButtonTurbo.GetCurrentTextIndex();

            // The back sound is played here, on leaving towards the local-game menu, rather than
            // in Update where Back is detected.
            if( CGame.m_StateMachine.GetStateNext() is CMenuStateLocalGame )
            {
                CMenuSoundManager.GetInstance().Play( EMenuSound.MENU_SOUND_BACK );
            }

            CGameConfig gameConfig = CGame.m_GameMgr.GetGameConfig();

            // Maps the points index to a score: 0 gives 5, 1 gives 10 and 2 gives 15. Any other
            // index leaves the config's point count as it was. The sets switch below follows the
            // same pattern: 0 gives 1 set, 1 gives 2 and 2 gives 3.
            switch( m_ButtonNbPoints.GetCurrentTextIndex() )
            {
            case 0:
                gameConfig.SetPointNb( 5 );
                break;

            case 1:
                gameConfig.SetPointNb( 10 );
                break;

            case 2:
                gameConfig.SetPointNb( 15 );
                break;
            }

            switch( m_ButtonNbSets.GetCurrentTextIndex() )
            {
            case 0:
                gameConfig.SetSetNb( 1 );
                break;

            case 1:
                gameConfig.SetSetNb( 2 );
                break;

            case 2:
                gameConfig.SetSetNb( 3 );
                break;
            }

            gameConfig.SetDifficultyIndex( m_ButtonDifficulty.GetCurrentTextIndex() );
            gameConfig.SetFieldIndex( m_ButtonField.GetCurrentTextIndex() );
            gameConfig.SetModeIndex( m_ButtonMode.GetCurrentTextIndex() );
            // Turbo reads the static copy saved a few lines above, which equals the turbo button's
            // index. Index 1 is the "On" text.
            gameConfig.SetTurbo( m_iButtonTurboPos == 1 );

            // Player slots alternate sides: slots 0 and 2 go left, slots 1 and 3 go right.
            CGame.m_aeTeam[0] = Team.Team_Left;
            CGame.m_aeTeam[1] = Team.Team_Right;
            CGame.m_aeTeam[2] = Team.Team_Left;
            CGame.m_aeTeam[3] = Team.Team_Right;

            // Classic mode has no hero selection screen (Update skips it), so all four slots get
            // the classic hero here.
            if( CGame.m_GameMgr.GetGameConfig().GetGameModeIndex() == EGameModeIndex.GAME_MODE_CLASSIC )
            {
                CGame.m_aeHeroIndex[0] = EHero.HERO_CLASSIC;
                CGame.m_aeHeroIndex[1] = EHero.HERO_CLASSIC;
                CGame.m_aeHeroIndex[2] = EHero.HERO_CLASSIC;
                CGame.m_aeHeroIndex[3] = EHero.HERO_CLASSIC;
            }

            // Menu
            m_PanelNbPlayers.Unload();

            CMenuStateMachine.HideAcceptAndBack();

            // Leaving this screen in either direction stops new players from joining when this
            // machine is the server.
            if( CGame.IsServer() )
            {
                CNetworkManager.GetInstance().StopNewPlayers();
            }
        }

        /// <summary>
        /// Puts every button of the current row back to the normal state, whichever column is
        /// selected. This lets ManageSelection highlight exactly one button afterwards. On row L3
        /// it also hides the turbo lock hint. It must be called before the row changes, or the old
        /// row keeps its highlight.
        /// </summary>
        public void ManageDeselection()
        {
            switch( m_eSelectionLineIndex )
            {
            case ESelectionIndex.SELECTION_L1:
                m_ButtonMode.SetState( EButtonState.BUTTON_STATE_NORMAL );
                m_ButtonNbPoints.SetState( EButtonState.BUTTON_STATE_NORMAL );
                break;

            case ESelectionIndex.SELECTION_L2:
                m_ButtonField.SetState( EButtonState.BUTTON_STATE_NORMAL );
                m_ButtonNbSets.SetState( EButtonState.BUTTON_STATE_NORMAL );
                break;

            case ESelectionIndex.SELECTION_L3:
                m_LockedText.SetVisible( false );
                m_ButtonTurbo.SetState( EButtonState.BUTTON_STATE_NORMAL );
                m_ButtonDifficulty.SetState( EButtonState.BUTTON_STATE_NORMAL );
                break;

            case ESelectionIndex.SELECTION_OK:
                m_ButtonOK.SetState( EButtonState.BUTTON_STATE_NORMAL );
                break;
            }
        }

        /// <summary>
        /// Highlights the button under the cursor: column 0 is the left button and any other column
        /// the right one. On the turbo button it also shows the lock hint if the button is
        /// disabled.
        /// </summary>
        public void ManageSelection()
        {
            switch( m_eSelectionLineIndex )
            {
            case ESelectionIndex.SELECTION_L1:
                if( m_ui32SelectionColumnIndex == 0 )
                {
                    m_ButtonMode.SetState( EButtonState.BUTTON_STATE_OVER );
                }
                else
                {
                    m_ButtonNbPoints.SetState( EButtonState.BUTTON_STATE_OVER );
                }
                break;

            case ESelectionIndex.SELECTION_L2:
                if( m_ui32SelectionColumnIndex == 0 )
                {
                    m_ButtonField.SetState( EButtonState.BUTTON_STATE_OVER );
                }
                else
                {
                    m_ButtonNbSets.SetState( EButtonState.BUTTON_STATE_OVER );
                }
                break;

            case ESelectionIndex.SELECTION_L3:
                if( m_ui32SelectionColumnIndex == 0 )
                {
                    m_ButtonTurbo.SetState( EButtonState.BUTTON_STATE_OVER );

                    if( m_ButtonTurbo.GetDisabled() )
                    {
                        m_LockedText.SetVisible( true );
                    }
                }
                else
                {
                    m_ButtonDifficulty.SetState( EButtonState.BUTTON_STATE_OVER );
                }

                break;

            case ESelectionIndex.SELECTION_OK:
                m_ButtonOK.SetState( EButtonState.BUTTON_STATE_OVER );
                break;
            }
        }

        /// <summary>
        /// Applies one frame of directional and confirm input from player 0's profile. It returns
        /// true only when the player confirms, either with Accept on OK or with Pause anywhere, and
        /// only while the network manager reports no players being waited for.
        /// </summary>
        public bool UpdateSelection()
        {
            CInputManager               input           = CGame.m_InputManager;

            CCommandOR                  upCommand       = input.GetCommand( ECommandVolley.UP , CProfileManager.GetPlayerIndex( 0 ) ) as CCommandOR;
            CCommandOR                  downCommand     = input.GetCommand( ECommandVolley.DOWN, CProfileManager.GetPlayerIndex( 0 ) ) as CCommandOR;

            // Down is tested first, so if both directions fire in the same frame, down wins. With
            // SELECTION_NUMBER equal to 4, moving down from SELECTION_OK (3) gives (3 + 1) % 4 =
            // 0, which wraps to L1.
            if( downCommand.IsActivated() )
            {
                m_eSelectionLineIndex = (ESelectionIndex)(((int)m_eSelectionLineIndex + 1) % ((int)ESelectionIndex.SELECTION_NUMBER));
                CMenuSoundManager.GetInstance().Play( EMenuSound.MENU_SOUND_CHANGE );
            }
            else if( upCommand.IsActivated() )
            {
                // Moving up from L1 wraps to the OK row instead of going below zero.
                if( m_eSelectionLineIndex == 0 )
                {
                    m_eSelectionLineIndex = ESelectionIndex.SELECTION_OK;
                }
                else
                {
                    m_eSelectionLineIndex -= 1;
                }
                CMenuSoundManager.GetInstance().Play( EMenuSound.MENU_SOUND_CHANGE );
            }

            CCommandOR                  rightCommand = input.GetCommand( ECommandVolley.RIGHT, CProfileManager.GetPlayerIndex( 0 ) ) as CCommandOR;
            CCommandOR                  leftCommand  = input.GetCommand( ECommandVolley.LEFT , CProfileManager.GetPlayerIndex( 0 ) ) as CCommandOR;

            // Left and right only matter on the three option rows, and the OK row ignores them.
            // With two columns, both directions toggle between 0 and 1. For example, right from 1
            // gives (1 + 1) % 2 = 0, and left from 0 gives 1.
            if( rightCommand.IsActivated() || leftCommand.IsActivated() )
            {
                switch( m_eSelectionLineIndex )
                {
                case ESelectionIndex.SELECTION_L1:
                case ESelectionIndex.SELECTION_L2:
                case ESelectionIndex.SELECTION_L3:
                    if( rightCommand.IsActivated() )
                    {
                        m_ui32SelectionColumnIndex = (m_ui32SelectionColumnIndex + 1) % 2;
                    }
                    else if( leftCommand.IsActivated() )
                    {
                        if( m_ui32SelectionColumnIndex > 0 )
                        {
                            m_ui32SelectionColumnIndex = 0;
                        }
                        else
                        {
                            m_ui32SelectionColumnIndex = 1;
                        }
                    }
                    CMenuSoundManager.GetInstance().Play( EMenuSound.MENU_SOUND_CHANGE );
                    break;
                }
            }

            // Accept presses the highlighted button if it is enabled and plays the accept sound. A
            // disabled button plays the wrong sound instead.
            if( input.GetInput( EInputVolley.ACCEPT, CProfileManager.GetPlayerIndex( 0 ) ).IsPressed() )
            {
                bool    bSound = false;

                switch( m_eSelectionLineIndex )
                {
                case ESelectionIndex.SELECTION_L1:
                    if( m_ui32SelectionColumnIndex == 0 )
                    {
                        CNetworkManager network = CNetworkManager.GetInstance();

                        bSound = !m_ButtonMode.GetDisabled();
                        if( bSound )
                        {
                            m_ButtonMode.SetState( EButtonState.BUTTON_STATE_PRESSED );
                        }
                    }
                    else
                    {
                        bSound = !m_ButtonNbPoints.GetDisabled();
                        if( bSound )
                        {
                            m_ButtonNbPoints.SetState( EButtonState.BUTTON_STATE_PRESSED );
                        }
                    }
                    break;

                case ESelectionIndex.SELECTION_L2:
                    if( m_ui32SelectionColumnIndex == 0 )
                    {
                        bSound = !m_ButtonField.GetDisabled();
                        if( bSound )
                        {
                            m_ButtonField.SetState( EButtonState.BUTTON_STATE_PRESSED );
                        }
                    }
                    else
                    {
                        bSound = !m_ButtonNbSets.GetDisabled();
                        if( bSound )
                        {
                            m_ButtonNbSets.SetState( EButtonState.BUTTON_STATE_PRESSED );
                        }
                    }
                    break;

                case ESelectionIndex.SELECTION_L3:
                    if( m_ui32SelectionColumnIndex == 0 )
                    {
                        bSound = !m_ButtonTurbo.GetDisabled();
                        if( bSound )
                        {
                            m_ButtonTurbo.SetState( EButtonState.BUTTON_STATE_PRESSED );
                        }
                    }
                    else
                    {
                        bSound = !m_ButtonDifficulty.GetDisabled();
                        if( bSound )
                        {
                            m_ButtonDifficulty.SetState( EButtonState.BUTTON_STATE_PRESSED );
                        }
                    }
                    break;

                // OK confirms only when the network manager is not waiting for players. Otherwise
                // bSound stays false and the wrong sound plays below.
                case ESelectionIndex.SELECTION_OK:
                    if( !CNetworkManager.GetInstance().WaitingPlayers() )
                    {
                        CMenuSoundManager.GetInstance().Play( EMenuSound.MENU_SOUND_ACCEPT );

                        return true;
                    }
                    break;
                }

                if( bSound )
                {
                    CMenuSoundManager.GetInstance().Play( EMenuSound.MENU_SOUND_ACCEPT );
                }
                else
                {
                    CMenuSoundManager.GetInstance().Play( EMenuSound.MENU_SOUND_WRONG );
                }
            }
            else if( input.GetInput( EInputVolley.PAUSE, CProfileManager.GetPlayerIndex( 0 ) ).IsPressed() &&
                     !CNetworkManager.GetInstance().WaitingPlayers() )
            {
                return true;
            }

            return false;
        }


        /// <summary>
        /// Creates the panel, the labels, the six option buttons, the OK button and the field
        /// preview. Each option button is added to the panel with its text list in a fixed order,
        /// and Exit and the value setters rely on those text indices. Each button's starting index
        /// comes from its static position field.
        /// </summary>
        public void LoadMenu()
        {
            m_PanelNbPlayers = new CUIPanel( CGame.m_ContentManager.GetMenuTexture(
                                                    EMenuTexture.Background ) );
            m_PanelNbPlayers.SetPosition( Vector2.Zero );
            m_PanelNbPlayers.SetSize( new Vector2( 2.0f, 2.0f ) );
            m_PanelNbPlayers.SetVisible( true );

            // Titre
            m_LabelTitle = new CUILabel();
            m_LabelTitle.SetColor( Color.White );
            m_LabelTitle.SetPosition( new Vector2( 0.0f, 0.8f ) );
            m_LabelTitle.SetSize( new Vector2( 0.2f, 0.2f ) );
            m_LabelTitle.SetText( CLocalization.GetLocText( ELocText.TitleParams ) );
            m_LabelTitle.SetFontIndex( 3 );
            m_LabelTitle.SetVisible( true );

            m_PanelNbPlayers.AddObject( m_LabelTitle );

            m_LockedText = new CUILabel();
            m_LockedText.SetColor( Color.White );
            m_LockedText.SetPosition( new Vector2( -0.55f, -0.55f ) );
            m_LockedText.SetSize( new Vector2( 0.2f, 0.14f ) );
            m_LockedText.SetText( CLocalization.GetLocText( ELocText.FinishStory ) );
            m_LockedText.SetFontIndex( 0 );
            m_LockedText.SetVisible( false );

            m_PanelNbPlayers.AddObject( m_LockedText );

            // The over texture is passed for both of the last two constructor arguments. The same
            // pattern is used for every button on this screen.
            m_ButtonMode = new CUIButtonDynamic( CGame.m_ContentManager.GetMenuTexture( EMenuTexture.ButtonNormal ),
                                                 CGame.m_ContentManager.GetMenuTexture( EMenuTexture.ButtonOver ), 
                                                 CGame.m_ContentManager.GetMenuTexture( EMenuTexture.ButtonOver ) );
            string strMode      = CLocalization.GetLocText( ELocText.Mode );
            string strSimple    = CLocalization.GetLocText( ELocText.Simple );
            string strDouble    = CLocalization.GetLocText( ELocText.Double );

            m_ButtonMode.AddText( string.Format( "{0}: {1}", strMode, strSimple ) );
            m_ButtonMode.AddText( string.Format( "{0}: {1}", strMode, strDouble ) );

            m_ButtonMode.SetPosition( new Vector2( -0.55f, 0.4f ) );
            m_ButtonMode.SetSize( new Vector2( 0.7f, 0.2f ) );
            m_ButtonMode.SetColor( Color.Black );

            // Si online on recupere le nombre de joueurs
            CNetworkManager network = CNetworkManager.GetInstance();
            // Online, the mode is taken from the connected player count and the button is locked.
            // Below 2 players the index is 0. Otherwise it is n/2 - 1: 2 or 3 players give 0
            // ("Simple") and 4 players give 1 ("Double"). The guard keeps the unsigned subtraction
            // from wrapping when the count is 0 or 1.
            if( network.IsWorking() )
            {
                uint uiNbConnected = (uint)network.GetPlayerNumber();
                m_iButtonModePos = ( uiNbConnected < 2 ) ? 0u : uiNbConnected / 2 - 1;
                m_ButtonMode.SetDisabled( true );
            }

            m_ButtonMode.SetCurrentTextIndex( m_iButtonModePos );
            m_ButtonMode.SetVisible( true );
            // The mode button starts highlighted because Enter places the cursor on row L1, column
            // 0.
            m_ButtonMode.SetState( EButtonState.BUTTON_STATE_OVER );

            m_PanelNbPlayers.AddObject( m_ButtonMode );

            m_ButtonField = new CUIButtonDynamic( CGame.m_ContentManager.GetMenuTexture( EMenuTexture.ButtonNormal ),
                                                  CGame.m_ContentManager.GetMenuTexture( EMenuTexture.ButtonOver ), 
                                                  CGame.m_ContentManager.GetMenuTexture( EMenuTexture.ButtonOver ) );
            string  strField    = CLocalization.GetLocText( ELocText.Field );
            string  strBeach    = CLocalization.GetLocText( ELocText.Beach );
            string  strJungle   = CLocalization.GetLocText( ELocText.Jungle );
            string  strSnow     = CLocalization.GetLocText( ELocText.Snow );
            string  strCity     = CLocalization.GetLocText( ELocText.City );
            string  strRandom   = CLocalization.GetLocText( ELocText.Random );

            m_ButtonField.AddText( string.Format( "{0}: {1}", strField, strBeach ) );
            m_ButtonField.AddText( string.Format( "{0}: {1}", strField, strJungle ) );
            m_ButtonField.AddText( string.Format( "{0}: {1}", strField, strSnow ) );
            m_ButtonField.AddText( string.Format( "{0}: {1}", strField, strCity ) );
            // "Random" must stay the fifth entry (index 4), because Update gives that index its
            // own preview texture.
            m_ButtonField.AddText( string.Format( "{0}: {1}", strField, strRandom ) );

            m_ButtonField.SetPosition( new Vector2( -0.65f, 0.0f ) );
            m_ButtonField.SetSize( new Vector2( 0.7f, 0.2f ) );
            m_ButtonField.SetColor( Color.Black );
            m_ButtonField.SetCurrentTextIndex( m_iButtonFieldPos );
            m_ButtonField.SetVisible( true );
            m_ButtonField.SetState( EButtonState.BUTTON_STATE_NORMAL );

            m_PanelNbPlayers.AddObject( m_ButtonField );

            m_ButtonNbPoints = new CUIButtonDynamic( CGame.m_ContentManager.GetMenuTexture( EMenuTexture.ButtonNormal ),
                                                     CGame.m_ContentManager.GetMenuTexture( EMenuTexture.ButtonOver ), 
                                                     CGame.m_ContentManager.GetMenuTexture( EMenuTexture.ButtonOver ) );
            string  strPoints   = CLocalization.GetLocText( ELocText.Points );

            // Entry order 5, 10, 15 must match the switch in Exit that converts the index into a
            // point count.
            m_ButtonNbPoints.AddText( string.Format( "{0}: 5", strPoints ) );
            m_ButtonNbPoints.AddText( string.Format( "{0}: 10", strPoints ) );
            m_ButtonNbPoints.AddText( string.Format( "{0}: 15", strPoints ) );

            m_ButtonNbPoints.SetPosition( new Vector2( 0.55f, 0.4f ) );
            m_ButtonNbPoints.SetSize( new Vector2( 0.7f, 0.2f ) );
            m_ButtonNbPoints.SetColor( Color.Black );
            m_ButtonNbPoints.SetVisible( true );
            m_ButtonNbPoints.SetState( EButtonState.BUTTON_STATE_NORMAL );
            m_ButtonNbPoints.SetCurrentTextIndex( m_iButtonNbPointsPos );

            m_PanelNbPlayers.AddObject( m_ButtonNbPoints );

            m_ButtonNbSets = new CUIButtonDynamic( CGame.m_ContentManager.GetMenuTexture( EMenuTexture.ButtonNormal ),
                                                   CGame.m_ContentManager.GetMenuTexture( EMenuTexture.ButtonOver ), 
                                                   CGame.m_ContentManager.GetMenuTexture( EMenuTexture.ButtonOver ) );
            string  strSets = CLocalization.GetLocText( ELocText.Set );

            m_ButtonNbSets.AddText( string.Format( "{0}: 1", strSets ) );
            m_ButtonNbSets.AddText( string.Format( "{0}: 2", strSets ) );
            m_ButtonNbSets.AddText( string.Format( "{0}: 3", strSets ) );

            m_ButtonNbSets.SetPosition( new Vector2( 0.65f, 0.0f ) );
            m_ButtonNbSets.SetSize( new Vector2( 0.7f, 0.2f ) );
            m_ButtonNbSets.SetColor( Color.Black );
            m_ButtonNbSets.SetCurrentTextIndex( m_iButtonNbSetsPos );
            m_ButtonNbSets.SetVisible( true );
            m_ButtonNbSets.SetState( EButtonState.BUTTON_STATE_NORMAL );

            m_PanelNbPlayers.AddObject( m_ButtonNbSets );

            m_ButtonDifficulty = new CUIButtonDynamic( CGame.m_ContentManager.GetMenuTexture( EMenuTexture.ButtonNormal ),
                                                       CGame.m_ContentManager.GetMenuTexture( EMenuTexture.ButtonOver ), 
                                                       CGame.m_ContentManager.GetMenuTexture( EMenuTexture.ButtonOver ) );
            string  strDifficulty   = CLocalization.GetLocText( ELocText.Difficulty );
            string  strEasy         = CLocalization.GetLocText( ELocText.Easy );
            string  strMedium       = CLocalization.GetLocText( ELocText.Medium );
            string  strHard         = CLocalization.GetLocText( ELocText.Hard );

            m_ButtonDifficulty.AddText( string.Format( "{0}: {1}", strDifficulty, strEasy ) );
            m_ButtonDifficulty.AddText( string.Format( "{0}: {1}", strDifficulty, strMedium ) );
            m_ButtonDifficulty.AddText( string.Format( "{0}: {1}", strDifficulty, strHard ) );

            m_ButtonDifficulty.SetPosition( new Vector2( 0.55f, -0.4f ) );
            m_ButtonDifficulty.SetSize( new Vector2( 0.7f, 0.2f ) );
            m_ButtonDifficulty.SetColor( Color.Black );
            m_ButtonDifficulty.SetCurrentTextIndex( m_iButtonDifficultyPos );
            m_ButtonDifficulty.SetVisible( true );
            m_ButtonDifficulty.SetState( EButtonState.BUTTON_STATE_NORMAL );

            m_PanelNbPlayers.AddObject( m_ButtonDifficulty );

            m_ButtonTurbo = new CUIButtonDynamic( CGame.m_ContentManager.GetMenuTexture( EMenuTexture.ButtonNormal ),
                                                  CGame.m_ContentManager.GetMenuTexture( EMenuTexture.ButtonOver ), 
                                                  CGame.m_ContentManager.GetMenuTexture( EMenuTexture.ButtonOver ) );
            string  strTurbo    = CLocalization.GetLocText( ELocText.Turbo );
            string  strOn       = CLocalization.GetLocText( ELocText.On );
            string  strOff      = CLocalization.GetLocText( ELocText.Off );

            // "Off" is index 0 and "On" is index 1. Exit enables turbo only for index 1.
            m_ButtonTurbo.AddText( string.Format( "{0}: {1}", strTurbo, strOff ) );
            m_ButtonTurbo.AddText( string.Format( "{0}: {1}", strTurbo, strOn ) );

            m_ButtonTurbo.SetPosition( new Vector2( -0.55f, -0.4f ) );
            m_ButtonTurbo.SetSize( new Vector2( 0.7f, 0.2f ) );
            m_ButtonTurbo.SetColor( Color.Black );
            m_ButtonTurbo.SetVisible( true );
            m_ButtonTurbo.SetState( EButtonState.BUTTON_STATE_NORMAL );

            m_PanelNbPlayers.AddObject( m_ButtonTurbo );

            // Turbo stays locked until at least one story has been finished. The saved position is
            // forced back to 0 ("Off") so a value chosen earlier cannot carry over, and this
            // happens before the index is applied to the button.
            if( CSaveManager.GetInstance().GetNbStoryFinished() < 1 )
            {
                m_iButtonTurboPos = 0;
                m_ButtonTurbo.SetDisabled( true );
            }

            m_ButtonTurbo.SetCurrentTextIndex( m_iButtonTurboPos );

            m_ButtonOK = new CUIButton( CGame.m_ContentManager.GetMenuTexture( EMenuTexture.ButtonNormal ),
                                        CGame.m_ContentManager.GetMenuTexture( EMenuTexture.ButtonOver ), 
                                        CGame.m_ContentManager.GetMenuTexture( EMenuTexture.ButtonOver ) );
            m_ButtonOK.SetPosition( new Vector2( 0.0f, -0.7f ) );
            m_ButtonOK.SetSize( new Vector2( 0.3f, 0.2f ) );
            m_ButtonOK.SetColor( Color.Black );
            m_ButtonOK.SetText( CLocalization.GetLocText( ELocText.Ok ) );
            m_ButtonOK.SetVisible( true );
            m_ButtonOK.SetState( EButtonState.BUTTON_STATE_NORMAL );

            m_PanelNbPlayers.AddObject( m_ButtonOK );

            // Preview du field

            CGame.m_GraphicManager.SetColorClear( Color.Black );

            CGraphicManager gMgr = CGraphicManager.GetInstance();

            m_FieldTexture  = gMgr.GetContentManager().Load<Texture2D>( "Sprites/Menu/Params/field_preview" );
            m_RandomTexture = gMgr.GetContentManager().Load<Texture2D>( "Sprites/Menu/Params/field_random" );

            Vector2 vPos        = new Vector2( 0.0f, 0.0f );
            // The preview height is scaled by the screen ratio, so the quad keeps the same shape
            // on different display ratios.
            Vector2 vSize       = new Vector2( 0.6f, 0.465f * CGame.GetScreenRatio() );
            m_FieldPreview      = gMgr.Create2DQuad( vPos, vSize, m_FieldTexture );

            m_FieldPreview.SetVisibility( true );
            m_FieldPreview.SetLayerDepth( 0.6f );
            // The starting UV rectangle is the top-left quarter of the atlas, which is field index
            // 0. Update overwrites it every frame.
            m_FieldPreview.SetTextureUV( 0.0f, 0.5f, 0.0f, 0.5f );
        }

        /// <summary>
        /// Runs every frame, so the field, points and sets buttons follow the current trial state.
        /// They are disabled in trial mode and re-enabled otherwise.
        /// </summary>
        protected   void UpdateTrialMode()
        {
            bool    bTrial = CGame.GetIsTrialMode();

            m_ButtonField.SetDisabled( bTrial );
            m_ButtonNbPoints.SetDisabled( bTrial );
            m_ButtonNbSets.SetDisabled( bTrial );
        }

        /// <summary>
        /// Encodes the cursor as row * 10 + column. For example, row L3 (2) with column 1 gives 21,
        /// and the OK row gives 30 or 31 depending on the kept column.
        /// </summary>
        public override int GetButtonCurrentIndex()
        {
            return (int)m_eSelectionLineIndex * 10 + (int)m_ui32SelectionColumnIndex;
        }

        /// <summary>
        /// Decodes a value made by GetButtonCurrentIndex: 21 gives row 21/10 = 2 (L3) and column
        /// 21%10 = 1. The change sound plays only when the encoded value differs. The current row
        /// is cleared before the cursor moves, and the next Update highlights the new target.
        /// </summary>
        public override void SetButtonCurrentIndex( int a_iIndex )
        {
            if( a_iIndex != ((int)m_eSelectionLineIndex * 10 + m_ui32SelectionColumnIndex) )
            {
                CMenuSoundManager.GetInstance().Play( EMenuSound.MENU_SOUND_CHANGE );
            }

            // Remove the over of the current index
            ManageDeselection();

            m_eSelectionLineIndex           = (ESelectionIndex)( a_iIndex/10 );
            m_ui32SelectionColumnIndex      = ( uint )( a_iIndex%10 );
        }

        /// <summary>
        /// Button numbers follow the grid row by row, left to right: 0 mode, 1 points, 2 field, 3
        /// sets, 4 turbo, 5 difficulty. Any other number returns 0.
        /// </summary>
        public int GetButtonValue( int a_iIndex )
        {
            switch( a_iIndex )
            {
            case 0:
                return (int)m_ButtonMode.GetCurrentTextIndex();
            case 1:
                return (int)m_ButtonNbPoints.GetCurrentTextIndex();
            case 2:
                return (int)m_ButtonField.GetCurrentTextIndex();
            case 3:
                return (int)m_ButtonNbSets.GetCurrentTextIndex();
            case 4:
                return (int)m_ButtonTurbo.GetCurrentTextIndex();
            case 5:
                return (int)m_ButtonDifficulty.GetCurrentTextIndex();
            default:
                return 0;
            }
        }

        /// <summary>
        /// Sets a button's text index using the same numbering as GetButtonValue. The accept sound
        /// plays only when the value actually changes, and an unknown button number does nothing.
        /// </summary>
        public void SetButtonValue( int a_iIndex, int a_iValue )
        {
            switch( a_iIndex )
            {
            case 0:
                if( a_iValue != m_ButtonMode.GetCurrentTextIndex() )
                {
                    CMenuSoundManager.GetInstance().Play( EMenuSound.MENU_SOUND_ACCEPT );
                }
                m_ButtonMode.SetCurrentTextIndex( (uint)a_iValue );
                break;
            case 1:
                if( a_iValue != m_ButtonNbPoints.GetCurrentTextIndex() )
                {
                    CMenuSoundManager.GetInstance().Play( EMenuSound.MENU_SOUND_ACCEPT );
                }
                m_ButtonNbPoints.SetCurrentTextIndex( (uint)a_iValue );
                break;
            case 2:
                if( a_iValue != m_ButtonField.GetCurrentTextIndex() )
                {
                    CMenuSoundManager.GetInstance().Play( EMenuSound.MENU_SOUND_ACCEPT );
                }
                m_ButtonField.SetCurrentTextIndex( (uint)a_iValue );
                break;
            case 3:
                if( a_iValue != m_ButtonNbSets.GetCurrentTextIndex() )
                {
                    CMenuSoundManager.GetInstance().Play( EMenuSound.MENU_SOUND_ACCEPT );
                }
                m_ButtonNbSets.SetCurrentTextIndex( (uint)a_iValue );
                break;
            case 4:
                if( a_iValue != m_ButtonTurbo.GetCurrentTextIndex() )
                {
                    CMenuSoundManager.GetInstance().Play( EMenuSound.MENU_SOUND_ACCEPT );
                }
                m_ButtonTurbo.SetCurrentTextIndex( (uint)a_iValue );
                break;
            case 5:
                if( a_iValue != m_ButtonDifficulty.GetCurrentTextIndex() )
                {
                    CMenuSoundManager.GetInstance().Play( EMenuSound.MENU_SOUND_ACCEPT );
                }
                m_ButtonDifficulty.SetCurrentTextIndex( (uint)a_iValue );
                break;
            }
        }
    }
}
