/*
 * Wraps a renderable quad made by CGraphicManager and keeps a local position, size, visibility
 * flag and parent link, which resolve into absolute values through the parent chain. The position
 * and size setters only change fields; UpdateObject pushes the resolved position, size and
 * combined visibility onto the quad, so it must run after those changes for them to show.
 * SetVisible, SetPriority, SetTexture and SetColor write to the quad at once, and Unload releases
 * it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoulEngine.Graphic;
using SoulEngine.Core;

namespace SoulEngine.Game {

    /// <summary>
    /// 2D Object, this is not a renderable object
    /// </summary>
    public class C2DObject : IUnloadable {
        
        /// <summary>
        /// Offset from the parent's resolved position, or an absolute position when there is no
        /// parent.
        /// </summary>
        protected   Vector2                 m_v2Position;
        /// <summary>
        /// With a parent this is a per-axis factor on the parent's resolved size; without one it is
        /// the size itself.
        /// </summary>
        protected   Vector2                 m_v2Size;
        
        protected   bool                    m_bVisible;        
        protected   C2DObject               m_Parent = null;
        protected   int                     m_i32RenderPriority = 0;

        protected   CRenderable2DQuad       m_pRenderable;

        public C2DObject( Vector2 a_v2Pos, Vector2 a_v2Size, string a_strTexture ) {
            CGraphicManager GMInstance = CGraphicManager.GetInstance();
            m_pRenderable = GMInstance.Create2DQuad( a_v2Pos, a_v2Size, a_strTexture );
            m_v2Position = a_v2Pos;
            m_v2Size = a_v2Size;
            m_bVisible = true;
        }

        public C2DObject( Vector2 a_v2Pos, Vector2 a_v2Size, Texture2D a_Texture ) {
            CGraphicManager GMInstance = CGraphicManager.GetInstance();
            m_pRenderable = GMInstance.Create2DQuad( a_v2Pos, a_v2Size, a_Texture );
            m_v2Position = a_v2Pos;
            m_v2Size = a_v2Size;
            m_bVisible = true;
        }
        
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

        public void SetSize(float a_fX, float a_fY)
        {
            m_v2Size.X = a_fX;
            m_v2Size.Y = a_fY;
        }

        public void SetParent(C2DObject a_Parent) {
            m_Parent = a_Parent;
        }

        public virtual void SetVisible(bool a_bVisible) {
            m_bVisible = a_bVisible;
            // Only this object's own flag reaches the quad here; the parent's visibility is folded
            // in on the next UpdateObject.
            m_pRenderable.SetVisibility( a_bVisible );
        }

        public void SetPriority( int a_i32Priority ) {
            m_i32RenderPriority = a_i32Priority;
            // The integer is cast straight to EGraphicPriority, so it should match one of that
            // enum's values.
            m_pRenderable.SetPriority( (EGraphicPriority)m_i32RenderPriority );
        }
        
        public void SetTexture( Texture2D a_Texture ) {
            m_pRenderable.SetTexture( a_Texture );
        }

        public Vector2 GetPosition() {
            // Recurses up the parent chain and adds each ancestor's offset: a parent at (100,50)
            // and a child offset of (10,5) give (110,55).
            if( m_Parent != null ) {
                Vector2 v2Pos = m_Parent.GetPosition();
                v2Pos += m_v2Position;
                return v2Pos;
            }
            return m_v2Position;
        }

        public Vector2 GetSize() {
            // Sizes multiply per axis down the chain: a parent size of (100,50) and a child factor
            // of (0.5,0.2) give (50,10).
            if( m_Parent != null ) {
                Vector2 v2Size = m_Parent.GetSize();
                v2Size.X = v2Size.X * m_v2Size.X;
                v2Size.Y = v2Size.Y * m_v2Size.Y;
                return v2Size;
            }
            return m_v2Size;
        }

        /// <summary>
        /// Size acts as a half extent here: position (10,10) and size (2,3) give a lower corner of
        /// (8,7), and GetSup gives (12,13).
        /// </summary>
        public Vector2 GetInf() {
            Vector2 v2Pos = GetPosition();
            v2Pos -= GetSize();
            
            return v2Pos;
        }
        
        public Vector2 GetSup() {
            Vector2 v2Pos = GetPosition();
            v2Pos += GetSize();
            
            return v2Pos;
        }

        public C2DObject GetParent() {
            return m_Parent;
        }
        
        public bool IsVisible() {
            // The object counts as visible only if it and every ancestor have their flag set.
            if( m_Parent == null ) {
                return m_bVisible;
            }
            else {
                return m_Parent.IsVisible() && m_bVisible;
            }
        }

        public int GetPriority() {
            return m_i32RenderPriority;
        }
        
        public Texture2D GetTexture() {
            return m_pRenderable.GetTexture();
        }
        
        public CRenderable2DQuad GetRenderable() {
            return m_pRenderable;
        }

        /// <summary>
        /// Changes the mix between the color and the texture
        /// </summary>
        /// <param name="a_Color">The color with alpha</param>
        public void SetColor(Color a_Color) {
            m_pRenderable.SetColor(a_Color);
        }
        
        /// <summary>
        /// This updates the graphical rhepresentation of the 2dObject
        /// </summary>
        public void UpdateObject() {
            // The parent chain is resolved at call time, so a moved parent shows up only when the
            // child calls this again.
            m_pRenderable.SetPosition( GetPosition() );
            m_pRenderable.SetSize( GetSize() );
            m_pRenderable.SetVisibility( IsVisible() );
        }
        
        public void Unload() {
            m_pRenderable.Unload();
        }
    }
}
