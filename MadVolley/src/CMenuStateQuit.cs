/*
 * Shows a two-step quit screen built from two overlapping full-size quads with localized textures.
 * The first ACCEPT press hides the first quad and fades the second one in over two seconds; a
 * later ACCEPT press, once the fade is complete, exits the game. Enter resets the state so each
 * visit starts on the first screen.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using SoulEngine.Core;
using SoulEngine.Game;
using SoulEngine.Graphic;

namespace MadVolley
{
    // ######################################################################
    // #                     CMenuStateQuit
    // ######################################################################
    public class CMenuStateQuit : CMenuState
    {
        protected CRenderable2DQuad m_Quad;
        protected CRenderable2DQuad m_Quad2;
        /// <summary>
        /// Set by the first ACCEPT press and cleared only by Enter.
        /// </summary>
        protected bool m_bAccept;
        /// <summary>
        /// Counts seconds since acceptance; reaching 2 ends the fade and arms the exit press.
        /// </summary>
        protected float m_fTimer;

        // ++++++++++++++++++++++++++++++++++++++++++++++++++
        // +            INIT
        // ++++++++++++++++++++++++++++++++++++++++++++++++++
        public override void Enter()
        {
            base.Enter();

            // init quad
            Vector2 a_vCenter = new Vector2(0, 0);
            Vector2 a_vSize = new Vector2(2, 2);

            // Both quads share one center and size, so the second one replaces the first on
            // screen.
            m_Quad = CGame.m_GraphicManager.Create2DQuad(a_vCenter, a_vSize, CLocalization.GetLocTexture(ELocTexure.Quit1, CGame.m_eLanguage));
            m_Quad2 = CGame.m_GraphicManager.Create2DQuad(a_vCenter, a_vSize, CLocalization.GetLocTexture(ELocTexure.Quit2, CGame.m_eLanguage));
            m_Quad2.SetVisibility(false);

            // Resetting here makes a re-entered state start at the first screen again.
            m_bAccept = false;
            m_fTimer = 0;
            // set clear color
            CGame.m_GraphicManager.SetColorClear(Color.Black);
        }
    
        // ++++++++++++++++++++++++++++++++++++++++++++++++++
        // +            UPDATE
        // ++++++++++++++++++++++++++++++++++++++++++++++++++    
        public override CState Update( CTimeManager a_Time )
        {
            
            // title screen
            if( !m_bAccept )
            {
                m_Quad.SetVisibility(true);
                m_Quad2.SetVisibility(false);
            }
            
            // to kill
            else if( m_fTimer < 2f )
            {
                m_fTimer += a_Time.m_fRealDeltaTime;
                
                m_Quad.SetVisibility(false);
                m_Quad2.SetVisibility(true);
                
                float a_fALpha = 255;
                // Alpha rises 127.5 per second, so at 1 second it is 127.5 and from 2 seconds it
                // is capped at 255.
                a_fALpha = MathHelper.Min(127.5f * m_fTimer, 255f);
                
                Color a_Color = Color.White;
                // The byte cast truncates, e.g. 0.5 s gives 63.75, which becomes 63.
                a_Color.A = (byte)a_fALpha;
                m_Quad2.SetColor(a_Color);
            }
            else
            {
                m_Quad.SetVisibility(false);
                m_Quad2.SetVisibility(true);
                m_Quad2.SetColor(Color.White);
            }

            // Only player index 0's input is read, and a press during the fade does nothing.
            if( CGame.m_InputManager.GetInput( EInputVolley.ACCEPT, CProfileManager.GetPlayerIndex(0) ).IsPressed() )
            {
                if( !m_bAccept )
                {
                    // The fade begins on the next Update, because the visibility branch above has
                    // already run this frame.
                    m_bAccept = true;
                }
                else if( m_fTimer >= 2f )
                {
                    // exit the game
                    CGame.GetInstance().Exit();
                }
           }

            return base.Update(a_Time);
        }
        
        // ++++++++++++++++++++++++++++++++++++++++++++++++++
        // +            EXIT
        // ++++++++++++++++++++++++++++++++++++++++++++++++++
        public override void Exit()
        {
            base.Exit();
        }
    }
}
