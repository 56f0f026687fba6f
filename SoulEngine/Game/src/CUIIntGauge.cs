using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SoulEngine.Graphic;
using SoulEngine.Core;

namespace SoulEngine.Game {

    /// <summary>
    /// This is the class of the Integer-bounded gauges for the UI (example: life, magic, stamina...)
    /// </summary>
    public class CUIIntGauge: IUnloadable {
        /// <summary>
        /// With 0.3 seconds and 2 cycles, one flicker cycle lasts 0.15 seconds.
        /// </summary>
        protected const float INTGAUGE_FLICKER_DUR = 0.3f; // Time to entirely flicker
        protected const int INTGAUGE_FLICKER_FREQ  = 2;	 // Number of flicker cycles in Duration

        protected       CRenderable2DQuad[] m_aQuad;
        protected       Vector2             m_v2Size;
        protected       Vector2             m_v2Pos;
        protected       Vector2             m_v2NextRelativePos;
        protected       int                 m_iCurrentValue;
        protected       int                 m_iMaxValue;
        protected       bool                m_bVisible;
        protected       float               m_fFlickerTime;

        //------------------------------------------------------------------
        //! \brief Constructor of the Integer-bounded gauge UI object
        //! \param Texture texture pointer of the gauge texture if needed
        //! \param MaxValue maximum number of points in the gauge
        //! \return
        //------------------------------------------------------------------
        public CUIIntGauge( Texture2D a_Texture, int a_iMaxValue) {
            CGraphicManager GMInstance = CGraphicManager.GetInstance();
            m_iMaxValue = a_iMaxValue ;

            m_v2Pos  = Vector2.Zero;
            m_v2Size = Vector2.One;
            if( a_Texture != null ) {
                // One quad per point, all hidden until the value and visibility are set.
                m_aQuad = new CRenderable2DQuad[m_iMaxValue];
                for( int i=0; i<m_iMaxValue; i++ ) {             
                    m_aQuad[i] = GMInstance.Create2DQuad( m_v2Pos, m_v2Size, a_Texture );
                    m_aQuad[i].SetVisibility( false );
                }
            }
            else {
                // Without a texture the gauge has no quads and a maximum of zero, so every loop
                // below does nothing.
                m_aQuad = null;
                m_iMaxValue = 0;
            }
            m_fFlickerTime = 0.0f ;
            m_bVisible = false;
        }
        
        //------------------------------------------------------------------
        //! \brief SetPosition take the absolute position of a gauge
        //! \note   The position defines the first rectangle (since we are in 2D integers)	
        //! \param  v2Pos the position
        //! \param  v2NextRelativePos the the relative step for the next rectangle
        //! \return
        //------------------------------------------------------------------
        public  void    SetPosition( Vector2 a_v2Pos, Vector2 a_v2NextRelativePos ) {
            m_v2Pos = a_v2Pos;
            m_v2NextRelativePos = a_v2NextRelativePos;
        }

        //------------------------------------------------------------------
        //! \brief SetSize take the size of all gauge rectangles
        //! \param  v2Size the size
        //! \return
        //------------------------------------------------------------------
        public  void    SetSize( Vector2  a_v2Size ) {
            m_v2Size = a_v2Size ;
        }
        
        //------------------------------------------------------------------
        //! \brief SetValue define the gauge current displayed value
        //! \param  iValue the value
        //! \return
        //------------------------------------------------------------------
        public  void    SetValue( int  a_iValue ) {
            if( a_iValue < m_iCurrentValue ) {
                m_fFlickerTime = INTGAUGE_FLICKER_DUR ;
            }
            m_iCurrentValue = a_iValue ;
        }
        
        //------------------------------------------------------------------
        //! \brief SetVisible change the current visitibility state of the gauge
        //! \param  bVisible true if visible else false if not
        //! \return
        //------------------------------------------------------------------
        public  void    SetVisible( bool  a_bVisible ) {
            m_bVisible = a_bVisible;
            for(int i=0; i<m_iMaxValue; i++ ) {
                m_aQuad[i].SetVisibility( m_bVisible && ( m_iCurrentValue > i ) );
            }
        }
        
        //------------------------------------------------------------------
        //! \brief Update the intgauge to be rendered on screen
        //! \return
        //------------------------------------------------------------------
        public  void    Update(float a_fdt) {
            Vector2 Pos = m_v2Pos;
            
            // The timer counts down by frame time and stops at zero.
            if ( m_fFlickerTime > 0.0f ) {
                m_fFlickerTime -= a_fdt;
                if( m_fFlickerTime < 0.0f) {
                    m_fFlickerTime = 0.0f ;
                }
            }
            for(int i=0; i< m_iMaxValue; i++ ) {
                m_aQuad[i].SetVisibility( m_bVisible && (m_iCurrentValue > i) );
                m_aQuad[i].SetPosition( Pos );
                m_aQuad[i].SetSize( m_v2Size );
                m_aQuad[i].SetColor( Color.White );
                
                Pos += m_v2NextRelativePos;

                // The flicker lands on the first point past the current value, the one just lost;
                // a value at or above the maximum matches no quad.
                if( i == m_iCurrentValue && m_fFlickerTime > 0.0f ) {
                    // Change Alpha value
                    float alpha = 127.0f * ( 1.0f + (float)System.Math.Cos( 2.0f * (m_fFlickerTime / INTGAUGE_FLICKER_DUR) * INTGAUGE_FLICKER_FREQ * (float)System.Math.PI ) );
                    Color c = Color.White;
                    c.A = (byte)alpha;
                    // The lost point is forced visible while it flickers, though its index is at
                    // or past the current value.
                    m_aQuad[i].SetVisibility( m_bVisible );
                    // The colour written during the flicker is reset to opaque on every later
                    // update in which this quad is not flickering.
                    m_aQuad[i].SetColor( c );
                }
            }
        }
        
        public  void    Unload() {
            for(int i=0; i< m_iMaxValue; i++ ) {
                m_aQuad[i].Unload();
            }
        }
    }
}
