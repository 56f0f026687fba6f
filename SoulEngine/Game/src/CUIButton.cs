/*
 * Draws a UI button as a C2DObject whose texture follows a button state, with a CText2D label over
 * it at 80% of the button's size. The state is set directly through SetState or, when focus
 * management is on, stepped by Update through a normal, over, pressed, hold and release cycle.
 * Both SetState and Update copy the button's resolved position, size and colour onto the label and
 * the 2D object and then call UpdateObject. Update also tints the quad grey or white by the
 * disabled flag. The label is registered with CText2DManager on construction and unregistered in
 * Unload.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SoulEngine.Graphic;

namespace SoulEngine.Game {

    /// <summary>
    /// This is the class of the buttons for the UI
    /// </summary>
    public class CUIButton : CUICtrl {
 
        protected       Texture2D       m_TextureNormal;
        protected       Texture2D       m_TextureOver;
        protected       Texture2D       m_TexturePressed;
        protected       C2DObject       m_Object2D;
        
        /// <summary>
        /// Label size factor: a button size of (100,40) gives the label (80,32).
        /// </summary>
        private     const   float       TEXT_SIZE_RATIO = 0.8f;
        
        /// <summary>
        /// Registered in both constructors, so Unload must run to take it back out of
        /// CText2DManager.
        /// </summary>
        protected       CText2D         m_Text2D = new CText2D();
        protected       EButtonState    m_eState;
        protected       bool            m_bManageFocus;
        protected       bool            m_bDisabled;
        
        public CUIButton(string a_strNormal, string a_strOver, string a_strPressed ) {
            // The inherited position and size still hold their defaults here; the 2D object gets
            // real values only on the next SetState or Update.
            m_Object2D = new C2DObject(m_v2Position, m_v2Size, (Texture2D)null );
            CGraphicManager GMInstance = CGraphicManager.GetInstance();
            
            // The three asset names are loaded through the ContentManager held by CGraphicManager.
            m_TextureNormal  = GMInstance.GetContentManager().Load<Texture2D>( a_strNormal );
            m_TextureOver    = GMInstance.GetContentManager().Load<Texture2D>( a_strOver   );
            m_TexturePressed = GMInstance.GetContentManager().Load<Texture2D>( a_strPressed );

            m_Object2D.SetTexture(m_TextureNormal);
            
            CText2DManager.GetInstance().RegisterText2D( m_Text2D );
        }
        
        
        public CUIButton(Texture2D a_Normal, Texture2D a_Over, Texture2D a_Pressed ) {
            m_Object2D = new C2DObject(m_v2Position, m_v2Size, (Texture2D)null );
            
            m_TextureNormal  = a_Normal;
            m_TextureOver    = a_Over;
            m_TexturePressed = a_Pressed;

            m_Object2D.SetTexture(m_TextureNormal);
            
            CText2DManager.GetInstance().RegisterText2D( m_Text2D );
        }
        
        
        public void SetText(string a_strText) {
            m_Text2D.SetText( a_strText );            
        }

        /// <summary>
        /// Forwards to both the label and the 2D object, and the 2D object writes the flag to its
        /// quad at once.
        /// </summary>
        public override void SetVisible(bool a_bVisible) {
            m_Text2D.SetVisible(a_bVisible);
            m_Object2D.SetVisible(a_bVisible);
        }
        
        public EButtonState GetState() {
            return m_eState;
        }
        
        /// <summary>
        /// If this button should take care of the focus itself
        /// </summary>
        /// <param name="a_bManageFocus">true if the manages the focus</param>
        public void SetManageFocus(bool a_bManageFocus) {
            m_bManageFocus = a_bManageFocus;
        }
        
        public virtual void SetState(EButtonState a_eButtonState) {
            m_eState = a_eButtonState;
            
            // Hold reuses the pressed texture and release reuses the over texture, so three
            // textures cover five states.
            switch( m_eState ) {
                case EButtonState.BUTTON_STATE_NORMAL: 
                    m_Object2D.SetTexture( m_TextureNormal ); 
                    break;
                case EButtonState.BUTTON_STATE_OVER: 
                    m_Object2D.SetTexture( m_TextureOver ); 
                    break;
                case EButtonState.BUTTON_STATE_PRESSED: 
                    m_Object2D.SetTexture( m_TexturePressed ); 
                    break;
                case EButtonState.BUTTON_STATE_HOLD: 
                    m_Object2D.SetTexture( m_TexturePressed ); 
                    break;
                case EButtonState.BUTTON_STATE_RELEASE:
                    m_Object2D.SetTexture( m_TextureOver ); 
                    break;
                default: break;
            }
            
            // Resolved through CUIObject.GetPosition and GetSize, so a parented button sits at its
            // parent's position plus its own offset times half the parent's size.
            m_Text2D.SetPosition(GetPosition());
            m_Object2D.SetPosition(GetPosition());
            m_Text2D.SetSize(GetSize()*TEXT_SIZE_RATIO);
            m_Object2D.SetSize(GetSize());
            m_Text2D.SetColor(m_Color);
            m_Object2D.UpdateObject();
        }
        
        /// <summary>
        /// Without focus management the state stays whatever SetState last set, and only the layout
        /// and the tint are refreshed.
        /// </summary>
        public override void Update(float a_fdt) {
            Vector2 v2Pos = Vector2.Zero;
            if( m_bManageFocus ) {
                bool bClick = false;
                
                Vector2 v2Inf = m_Object2D.GetInf();
                Vector2 v2Sup = m_Object2D.GetSup();
                // Inclusive test against the box from GetInf to GetSup, which spans twice the
                // object's size on each axis around its position.
                bool bInside = ( v2Pos.X >= v2Inf.X && v2Pos.X <= v2Sup.X && v2Pos.Y >= v2Inf.Y && v2Pos.Y <= v2Sup.Y );
                
                // One step per call: NORMAL turns OVER when inside; OVER turns NORMAL when
                // outside, or PRESSED on a click; PRESSED turns HOLD while clicking, otherwise
                // RELEASE; HOLD ends as RELEASE inside or NORMAL outside; RELEASE always turns
                // OVER on the next call, so it lasts one update.
                switch( m_eState ) {
                    case EButtonState.BUTTON_STATE_NORMAL: 
                        if( bInside ) {
                            m_eState = EButtonState.BUTTON_STATE_OVER;
                        }
                        m_Object2D.SetTexture( bInside ? m_TextureOver : m_TextureNormal ); 
                    break;
                    case EButtonState.BUTTON_STATE_OVER: 
                        if( bInside == false)  {
                            m_eState = EButtonState.BUTTON_STATE_NORMAL;
                        } else if ( bClick == true ) {
                            m_eState = EButtonState.BUTTON_STATE_PRESSED;
                        }
                        m_Object2D.SetTexture( m_TextureOver ); 
                    break;
                    case EButtonState.BUTTON_STATE_PRESSED: 
                        if ( bClick == false ) {
                            m_eState = EButtonState.BUTTON_STATE_RELEASE;
                        } else {
                            m_eState = EButtonState.BUTTON_STATE_HOLD;
                        }
                        m_Object2D.SetTexture( m_TexturePressed ); 
                    break;
                    case EButtonState.BUTTON_STATE_HOLD: 
                        if ( bClick == false ) {
                            if( bInside == true ) {
                                m_eState = EButtonState.BUTTON_STATE_RELEASE;
                                m_Object2D.SetTexture( m_TextureOver );                         
                            } else {
                                m_eState = EButtonState.BUTTON_STATE_NORMAL;
                                m_Object2D.SetTexture( m_TextureNormal ); 
                            }
                        } else {
                            m_Object2D.SetTexture( m_TexturePressed ); 
                        }     
                    break;
                    case EButtonState.BUTTON_STATE_RELEASE:
                        m_eState = EButtonState.BUTTON_STATE_OVER;
                        m_Object2D.SetTexture( m_TextureOver ); 
                    break;
                    default: break;
                }
            }
            
            // Layout is refreshed on every call whether or not the state changed, so position and
            // size changes take effect here.
            m_Text2D.SetPosition(GetPosition());
            m_Object2D.SetPosition(GetPosition());
            m_Text2D.SetSize(GetSize()*TEXT_SIZE_RATIO);
            m_Object2D.SetSize(GetSize());      
            m_Text2D.SetColor(m_Color);
            m_Object2D.UpdateObject();
            
            // Written after UpdateObject on every update, so any colour set on the quad elsewhere
            // is replaced here by grey or white.
            if (m_bDisabled == true) {
                CRenderable2DQuad Renderable = m_Object2D.GetRenderable();
                if(Renderable != null) {
                    Renderable.SetColor( Color.Gray );
                }
            }
            else {
                CRenderable2DQuad Renderable = m_Object2D.GetRenderable();
                if (Renderable != null) {
                    Renderable.SetColor(Color.White);
                }
            }
        }

        public void SetDisabled(bool a_bVal)
        {
            m_bDisabled = a_bVal;
        }
        public bool GetDisabled()
        {
            return (m_bDisabled);
        }
        
        /// <summary>
        /// Runs the base unload first, then releases the quad, then removes the label from
        /// CText2DManager.
        /// </summary>
        public override void Unload() {
            base.Unload();
            
            m_Object2D.Unload();
            m_Text2D.Unload();
        }
    }

}
