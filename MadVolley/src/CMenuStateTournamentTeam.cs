using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using SoulEngine.Core;
using SoulEngine.Game;
using SoulEngine.Services;
using SoulEngine.Graphic;

namespace MadVolley
{
    public class CMenuStateTournamentTeam : CMenuState
    {
        protected CUIButton[] m_aButtons = new CUIButton[ 8 ];
        protected CUIPanel m_Panel;
        protected int m_i32ButtonIndex;

        protected CUILabel m_LabelTitle;

        public CMenuStateTournamentTeam()
        {
        }

        public override void Enter()
        {
            base.Enter();

            LoadMenu();

            m_i32ButtonIndex = 0;
            m_aButtons[ m_i32ButtonIndex ].
                SetState( EButtonState.BUTTON_STATE_OVER );

            CMenuStateMachine.DisplayAccept();
        }

        public override CState Update( CTimeManager a_Time )
        {
            // => Deal with Button Current Index :
            ManageDeselection();

            // => Update Selection
#if XBOX360
            if( Guide.IsVisible == false )
#endif
            {
                UpdateSelection();
            }

#if XBOX360
            // => Update Validation
            if( Guide.IsVisible == false )
#endif
            {
                CInputManager input = CGame.m_InputManager;
            
                // Accept :
                if( input.GetInput( EInputVolley.ACCEPT, CProfileManager.GetPlayerIndex( 0 ) ).IsPressed() == true )
                {

                    // check it's not busy
                    int occurences = 0;
                    for( int teamIndex = 0; teamIndex < CGame.m_ui32NbPlayers - 1; teamIndex++ )
                    {
                        if ( CGame.m_ai32TournamentTeam[ teamIndex ] == m_i32ButtonIndex )
                        {
                            occurences++;
                        }
                    }
            
                    if( occurences < 2 )
                    {
                        CMenuSoundManager.GetInstance().Play( EMenuSound.MENU_SOUND_ACCEPT );
            
                        CGame.m_ai32TournamentTeam[ CGame.m_ui32NbPlayers - 1 ] = m_i32ButtonIndex;

                        return CMenuStateMachine.m_aStates[ (int)EMenuIndex.MENU_TOURNAMENT_PARAMS ];
                    }
                    else
                    {
                        CMenuSoundManager.GetInstance().Play( EMenuSound.MENU_SOUND_WRONG );
                    }
                }
            }
                        
            // => Manage Selection 
            ManageSelection();

            // => Update panel
            m_Panel.Update( a_Time.m_fDeltaTime );

            return base.Update( a_Time );
        }

        public override void Exit()
        {
            base.Exit();

            m_Panel.Unload();

            CMenuStateMachine.HideAccept();
        }

        public void ManageDeselection()
        {
            // manage current button
            m_aButtons[ m_i32ButtonIndex ].SetState( EButtonState.BUTTON_STATE_NORMAL );
        }

        public void ManageSelection()
        {
            // manage selected button
            m_aButtons[ m_i32ButtonIndex ].SetState( EButtonState.BUTTON_STATE_OVER );
        }

        public bool UpdateSelection()
        {
            CInputManager input = CGame.m_InputManager;
            
            // switch from button to button
            if( input.GetCommand( ECommandVolley.RIGHT,
                CProfileManager.GetPlayerIndex( 0 ) ).IsActivated() == true )
            {
                if( m_i32ButtonIndex < 4 )
                {
                    m_i32ButtonIndex = ( m_i32ButtonIndex + 1 ) % 4;
                }
                else
                {
                    m_i32ButtonIndex = ( m_i32ButtonIndex + 1 ) % 4 + 4;
                }
                CMenuSoundManager.GetInstance().Play( EMenuSound.MENU_SOUND_CHANGE );
            }
            else if( input.GetCommand( ECommandVolley.LEFT,
                CProfileManager.GetPlayerIndex( 0 ) ).IsActivated() == true )
            {
                if( m_i32ButtonIndex == 0 )
                {
                    m_i32ButtonIndex = 3;
                }
                else if( m_i32ButtonIndex == 4 )
                {
                    m_i32ButtonIndex = 7;
                }
                else
                {
                    m_i32ButtonIndex--;
                }
                CMenuSoundManager.GetInstance().Play( EMenuSound.MENU_SOUND_CHANGE );
            }
            else if( input.GetCommand( ECommandVolley.DOWN,
                 CProfileManager.GetPlayerIndex( 0 ) ).IsActivated() == true ||
                     input.GetCommand( ECommandVolley.UP,
                CProfileManager.GetPlayerIndex( 0 ) ).IsActivated() == true )
            {
                m_i32ButtonIndex = ( m_i32ButtonIndex + 4 ) % 8;
                CMenuSoundManager.GetInstance().Play( EMenuSound.MENU_SOUND_CHANGE );
            }

            return false;
        }

        public void LoadMenu()
        {
            // Background :
            CGame.m_GraphicManager.SetColorClear( Color.Black );
            m_Panel = new CUIPanel( CGame.m_ContentManager.GetMenuTexture( EMenuTexture.Background ) );
            m_Panel.SetPosition( Vector2.Zero );
            m_Panel.SetSize( new Vector2( 2.0f, 2.0f ) );
            m_Panel.SetVisible( true );

            // Title
            m_LabelTitle = new CUILabel();
            m_LabelTitle.SetColor( Color.White );
            m_LabelTitle.SetPosition( new Vector2( 0.0f, 0.8f ) );
            m_LabelTitle.SetSize( new Vector2( 0.2f, 0.2f ) );
            m_LabelTitle.SetText( CLocalization.GetLocText( ELocText.TitleTournamentTeam ) );
            m_LabelTitle.SetFontIndex( 3 );
            m_LabelTitle.SetVisible( true );
            m_Panel.AddObject( m_LabelTitle );

            // Roster managing : 
            uint numberButtons = 8;

            for( uint index = 0; index < numberButtons; index++ )
            {
                m_aButtons[ index ] = new CUIButtonDynamic( CGame.m_ContentManager.GetMenuTexture( EMenuTexture.ButtonNormal ),
                    CGame.m_ContentManager.GetMenuTexture( EMenuTexture.ButtonOver ),
                    CGame.m_ContentManager.GetMenuTexture( EMenuTexture.ButtonOver ) );
                m_aButtons[ index ].SetSize( new Vector2( 0.3f, 0.15f ) );
                m_aButtons[ index ].SetColor( Color.Black );
                m_aButtons[ index ].SetVisible( true );
                m_aButtons[ index ].SetState( EButtonState.BUTTON_STATE_NORMAL );

                float bX = -0.6f + ( index % 4 ) * 0.4f;
                float bY = 0.4f - ( index / 4 ) * 0.6f;

                m_aButtons[ index ].SetPosition( new Vector2( bX, bY ) );

                m_aButtons[ index ].SetText( CLocalization.GetLocText( ELocText.Team ) + " " + ( index + 1 ).ToString() );
               
                m_Panel.AddObject( m_aButtons[ index ] );
            }

            CUILabel nameLabel;
            int[] aiNumberOccurences = new int[ 8 ];

            // Initialization
            for( int index = 0; index < 8; index++ )
            {
                aiNumberOccurences[ index ] = 0;
            }

            for( int index = 0; index < CGame.m_ui32NbPlayers - 1; index++ )
            {
                nameLabel = new CUILabel();
                
                nameLabel.SetColor( Color.Yellow );
                nameLabel.SetSize( new Vector2( 0.15f, 0.15f ) );
                nameLabel.SetText( CGame.m_lPlayerName[ index ] );
                nameLabel.SetFontIndex( 0 );
                nameLabel.SetVisible( true );
            
                m_Panel.AddObject( nameLabel );

                int rosterIndex = CGame.m_ai32TournamentTeam[ index ];
                
                ++aiNumberOccurences[ rosterIndex ];

                nameLabel.SetPosition( new Vector2( -0.6f + ( rosterIndex % 4 )  * 0.4f, 
                    0.4f - ( rosterIndex / 4 ) * 0.6f - 0.13f * aiNumberOccurences[ rosterIndex ] ) );
            }
        }

        public override int GetButtonCurrentIndex()
        {
            return m_i32ButtonIndex;
        }

        public override void SetButtonCurrentIndex( int a_iIndex )
        {
            if( a_iIndex != m_i32ButtonIndex )
            {
                CMenuSoundManager.GetInstance().Play( EMenuSound.MENU_SOUND_CHANGE );
            }

            ManageDeselection();

            m_i32ButtonIndex = a_iIndex;
        }
    }
}
