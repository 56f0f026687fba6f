/*
 * Checkbox UI object that stores three integer texture ids and an integer state, forwards
 * visibility to its 2D object, and unloads that object after the base.
 */
using SoulEngine.Core;

namespace SoulEngine.Game {

    /// <summary>
    /// This is the class of the ckeckbox for the UI
    /// </summary>
    public class CUICheckBox : CUIObject {
        /// <summary>
        /// Private states: off, over and on.
        /// </summary>
        private enum ECheckBox_STATE {
            CHECKBOX_STATE_OFF,
            CHECKBOX_STATE_OVER,    
            CHECKBOX_STATE_ON,
        };

        protected int               m_i32TextureNormal;
        protected int               m_i32TextureOver;
        protected int               m_i32TexturePressed;
        protected C2DObject         m_Object2D;
        protected CText2D           m_Text2D;

        /// <summary>
        /// Plain integer returned by GetState; nothing in the class converts it to or from
        /// ECheckBox_STATE.
        /// </summary>
        protected int               m_i32State;
        
public override void Unload() {
            base.Unload();
            m_Object2D.Unload();
        }

        /// <summary>
        /// Only stores the three ids; nothing here applies them to the 2D object.
        /// </summary>
        public void     SetTexture(int a_i32TextureNormal, int a_i32TextureOver, int a_i32TexturePressed) {
            m_i32TextureNormal    = a_i32TextureNormal;
            m_i32TextureOver      = a_i32TextureOver;
            m_i32TexturePressed   = a_i32TexturePressed;
        }
        
        public void     SetText(string a_strText) {
            
        }

        /// <summary>
        /// Only the 2D object is updated; the base visibility flag keeps its value.
        /// </summary>
        public override void SetVisible(bool a_bVisible) {
            m_Object2D.SetVisible(a_bVisible);
        }
        
        public int      GetState() {
            return m_i32State;
        }
        
        public override void Update(float a_fdt)
        {
            
        }
    }

}
