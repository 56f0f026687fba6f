/*
 * Base UI node holding a position, size, colour, visibility flag and optional CUIObject parent,
 * with Update and Unload as empty virtual hooks for subclasses. Position and size resolve through
 * the parent chain in units of half the parent's size, so a child offset of 1 on an axis lands
 * half the parent's size away from the parent's position.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SoulEngine.Core;

namespace SoulEngine.Game {
    /// <summary>
    /// This is the class of all ui objects
    /// </summary>
    public class CUIObject : IUnloadable {
        protected       Vector2 m_v2Position;
        protected       Vector2 m_v2Size;
        
        /// <summary>
        /// Stays white until SetColor is called.
        /// </summary>
        protected       Color   m_Color = Color.White;
        protected       bool    m_bVisible;
        
        protected       CUIObject m_Parent = null;
        
        public void SetPosition( Vector2 a_v2Pos ) {
            m_v2Position = a_v2Pos;
        }

        public void SetPosition(float a_fX, float a_fY) {
            m_v2Position.X = a_fX;
            m_v2Position.Y = a_fY;
        }

        public void SetSize(Vector2 a_v2Size) {
            m_v2Size = a_v2Size;
        }

        public void SetSize(float a_fX, float a_fY) {
            m_v2Size.X = a_fX;
            m_v2Size.Y = a_fY;
        }

        public void SetParent(CUIObject a_Parent) {
            m_Parent = a_Parent;
        }

        public virtual void SetVisible(bool a_bVisible) {
            m_bVisible = a_bVisible;
        }

        public void SetColor(Color a_Color) {
            m_Color = a_Color;
        }

        public void SetColor(float a_Red, float a_Green, float a_Blue, float a_Alpha) {
            // Uses the XNA float constructor, which takes each channel in the 0 to 1 range.
            m_Color = new Color(a_Red, a_Green, a_Blue, a_Alpha);
        }

        public Vector2 GetPosition() {
            if( m_Parent != null ) {
                Vector2 v2Pos = m_Parent.GetPosition();
                Vector2 v2Size = m_Parent.GetSize();
                // Child offset scaled by half the parent's resolved size: a parent at (100,100)
                // with size (40,20) and a child offset of (1,-1) give (120,90).
                v2Pos.X += m_v2Position.X * v2Size.X * 0.5f;
                v2Pos.Y += m_v2Position.Y * v2Size.Y * 0.5f;
                return v2Pos;
            }
            return m_v2Position;
        }
        
        public Vector2 GetSize() {
            if( m_Parent != null ) {
                Vector2 v2Size = m_Parent.GetSize();
                // The child size is halved and then multiplied by the parent's: a parent size of
                // (40,20) and a child size of (1,1) give (20,10).
                v2Size.X = v2Size.X * ( m_v2Size.X * 0.5f );
                v2Size.Y = v2Size.Y * ( m_v2Size.Y * 0.5f );
                return v2Size;
            }
            return m_v2Size;
        }
        
        public virtual void Update(float a_fdt) {/* To be overriden */}
        
        public virtual void Unload() {}
    }
}
