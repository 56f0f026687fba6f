/*
 * Holds the state of one piece of 2D text without drawing it: string, colour, alignment, font
 * index, angle, scale, measured size and visibility. The text is registered elsewhere with
 * CText2DManager, and Unload removes it from there. Position, size and visibility resolve through
 * an optional C2DObject parent, the same way C2DObject resolves its own.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoulEngine.Core;

namespace SoulEngine.Game {

    /// <summary>
    /// This is the 2D Text Class
    /// </summary>
    public class CText2D: IUnloadable {
        public enum ETextAlign {
            Left,
            Center,
            Right,
        }

        protected     bool                    m_bVisible;
        protected     Vector2                 m_v2Position;
        protected     C2DObject               m_Parent = null;
        protected     string                  m_strText;
        protected     bool                    m_bKeepRatio = true;
        protected     Color                   m_Color;
        protected     float                   m_fAngle;
        /// <summary>
        /// Starts at One so that, under a parent, the text takes the parent's full resolved size
        /// until changed.
        /// </summary>
        protected     Vector2                 m_v2Size = Vector2.One;
        /// <summary>
        /// Changed only through SetRealTextSize; nothing in this class measures the text.
        /// </summary>
        protected     Vector2                 m_v2RealTextSize = Vector2.Zero;
        protected     int                     m_iFontIndex;
        /// <summary>
        /// Alignment used when SetAlign is never called.
        /// </summary>
        protected     CText2D.ETextAlign      m_eAlign = CText2D.ETextAlign.Center;
        
        public Vector2 GetPosition() {
            if( m_Parent != null ) {
                // The parent's resolved position plus this text's offset; without a parent the
                // offset is absolute.
                Vector2 v2Pos = m_Parent.GetPosition();
                v2Pos += m_v2Position;
                return v2Pos;
            }
            return m_v2Position;
        }

        public Vector2 GetSize() {
            if( m_Parent != null ) {
                // Per-axis product with the parent's resolved size: a parent size of (200,40) and
                // a factor of (0.8,0.8) give (160,32).
                Vector2 v2Size = m_Parent.GetSize();
                v2Size.X = v2Size.X * m_v2Size.X;
                v2Size.Y = v2Size.Y * m_v2Size.Y;
                return v2Size;
            }
            else {
                return m_v2Size;
            }
        }

        public Vector2 GetRealTextSize() {
            return m_v2RealTextSize;
        }

        public C2DObject GetParent() {
            return m_Parent;
        }
        
        public CText2D.ETextAlign GetAlign() {
            return m_eAlign;
        }
        
        public string GetText() {
            return m_strText;
        }
        
        public Color GetColor() {
            return m_Color;
        }
        
        public int GetFontIndex() {
            return m_iFontIndex;
        }

        public bool IsVisible() {
            if( m_Parent == null ) {
                return m_bVisible;
            }
            else {
                // Hidden whenever the parent chain resolves to hidden, whatever this flag holds.
                return m_Parent.IsVisible() && m_bVisible;
            }
        }
        
        public void SetPosition( Vector2 a_v2Pos ) {
            m_v2Position = a_v2Pos;
        }

        public void SetSize( Vector2 a_v2Pos ) {
            m_v2Size = a_v2Pos;
        }

        public void SetRealTextSize( Vector2 a_v2Pos ) {
            m_v2RealTextSize = a_v2Pos;
        }

        public void SetParent(C2DObject a_Parent) {
            m_Parent = a_Parent;
        }

        public void SetText( string a_srtName ) {
            m_strText = a_srtName;
        }

        public void SetAlign( CText2D.ETextAlign a_eAlign ) {
            m_eAlign = a_eAlign;
        }
        
        public void SetVisible(bool a_bVisible) {
            m_bVisible = a_bVisible;
        }
        
        public void SetKeepRatio(bool a_bBool) {
            m_bKeepRatio = a_bBool;
        }

        public bool GetKeepRatio() {
            return m_bKeepRatio;
        }

        public void SetColor(Color a_Color) {
            m_Color = a_Color;
        }
        
        public void SetColor(float a_fRed, float a_fGreen, float a_fBlue, float a_fAlpha) {
            // Each channel is scaled by 255 and truncated to a byte: 1.0 becomes 255 and 0.5
            // becomes 127.
            m_Color.R = (byte)(255.0f * a_fRed  );
            m_Color.G = (byte)(255.0f * a_fGreen);
            m_Color.B = (byte)(255.0f * a_fBlue );
            m_Color.A = (byte)(255.0f * a_fAlpha);
        }

        public void SetFontIndex(int a_iFont) {
            m_iFontIndex = a_iFont;
        }

        public void SetAngle(float a_fAngle) {
            m_fAngle = a_fAngle;
        }

        public float GetAngle() {
            return m_fAngle;
        }
        
        public void Unload() {
            // Removes this text from the shared CText2DManager; the fields of this object stay as
            // they are.
            CText2DManager.GetInstance().UnregisterText2D( this );
        }
    }

}
