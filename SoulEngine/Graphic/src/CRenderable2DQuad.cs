/*
 * Draws one textured rectangle in screen space through the graphic manager's shared SpriteBatch.
 * Position and size are in normalized viewport units, where -1..1 spans the screen and Y points
 * up. Draw converts them to a pixel rectangle on each call, using the current viewport. A pair of
 * UV corners picks the source region of the current texture, and the left-to-right flag mirrors it
 * by swapping the U bounds.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace SoulEngine.Graphic
{
    public class CRenderable2DQuad : IRenderable, IDrawable, SoulEngine.Core.IUnloadable, ITexturedObject
    {
        protected Texture2D m_BaseTexture;
        /// <summary>
        /// The texture actually drawn. SetTexture replaces it, while m_BaseTexture keeps the one
        /// last loaded by name.
        /// </summary>
        protected Texture2D m_CurrentTexture;
        protected Vector2 m_v2Position;
        protected Vector2 m_v2Size;
        protected Color m_Color;
        /// <summary>
        /// UV corners in 0..1 texture space; the defaults select the whole texture.
        /// </summary>
        protected Vector2 m_v2TextureUVMin;
        protected Vector2 m_v2TextureUVMax;
        protected float m_fAngle;
        protected Vector2 m_v2Origin;
        protected float m_fLayerDepth;
        /// <summary>
        /// False once the quad is mirrored. It is tracked so that a flip is applied only when the
        /// direction changes.
        /// </summary>
        protected bool m_bLeftToRight;

        protected bool m_bIsVisible = true;
        protected EGraphicPriority m_ePriority;

        /// <summary>
        /// True makes m_v2Position the quad's center; false makes it the top-left corner.
        /// </summary>
        protected bool m_bCentered = true;

        public CRenderable2DQuad()
        {
            m_bLeftToRight = true;

            m_v2Position = Vector2.Zero;
            m_v2Size = Vector2.Zero;
            m_Color = Color.White;
            m_v2TextureUVMin = Vector2.Zero;
            m_v2TextureUVMax = Vector2.One;
            m_v2Origin = new Vector2(0, 0);
            m_fAngle = 0.0f;
            m_fLayerDepth = 0.5f;
        }

        /// <summary>
        /// Clears both textures. Draw skips the quad until a texture is loaded or set again.
        /// </summary>
        public void Load()
        {
            m_BaseTexture = null;
            m_CurrentTexture = null;
        }

        public void LoadTexture(string a_TextureName)
        {
            m_BaseTexture = CGraphicManager.GetInstance().GetContentManager().Load<Texture2D>(a_TextureName);
            m_CurrentTexture = m_BaseTexture;
        }

        public void SetTexture(Texture2D a_Texture)
        {
            m_CurrentTexture = a_Texture;
        }

        public void StartBlend(Texture2D a_Texture)
        {
        }

        public void SetBlendTexture(Texture2D a_Texture)
        {
        }

        public void SetBlendRatio(float a_fRatio)
        {
        }

        public Texture2D GetTexture()
        {
            return m_CurrentTexture;
        }

        public void SetCentered(bool a_bBool)
        {
            m_bCentered = a_bBool;
        }

        /// <summary>
        /// Only removes the quad from drawing; the texture, obtained from the content manager, is
        /// not released here.
        /// </summary>
        public void Unload()
        {
            CGraphicManager GraphicManager = CGraphicManager.GetInstance();
            GraphicManager.UnregisterDrawable(this);
        }

        public void Draw()
        {
            if (!IsVisible() || m_CurrentTexture == null)
            {
                return;
            }

            Vector2 v2Size = m_v2Size;
            Vector2 v2Pos = m_v2Position;
            // Any quad other than a full-screen 2x2 one is shrunk by 0.92 in both size and
            // position, which pulls it toward the screen center.
            if (v2Size.X != 2 || v2Size.Y != 2)
            {
                v2Size = v2Size * 0.92f;
                v2Pos = v2Pos * 0.92f;
            }

            CGraphicManager GraphicManager = CGraphicManager.GetInstance();


            Viewport CurrentViewport = GraphicManager.GetGraphicsDeviceManager().GraphicsDevice.Viewport;
            int iWidth = CurrentViewport.Width;
            int iHeight = GraphicManager.GetGraphicsDeviceManager().GraphicsDevice.Viewport.Height;
            // Half the normalized size times the viewport size gives pixels. For example, width 1
            // on a 1280-pixel viewport becomes 0.92*0.5*1280 = 588 pixels after truncation.
            int iMainRenderWidth = (int)(v2Size.X * 0.5f * iWidth);
            int iMainRenderHeight = (int)(v2Size.Y * 0.5f * iHeight);

            int iMainRenderPosX;
            int iMainRenderPosY;

            if (m_bCentered)
            {
                // Maps -1..1 to 0..width and flips Y so that +1 is the top. Continuing the
                // example, X 0 gives 640 - 294 = 346 when centered.
                iMainRenderPosX = (int)((1f + v2Pos.X) * 0.5f * iWidth - 0.5f * iMainRenderWidth);
                iMainRenderPosY = (int)((1f - v2Pos.Y) * 0.5f * iHeight - 0.5f * iMainRenderHeight);
            }
            else
            {
                iMainRenderPosX = (int)((1f + v2Pos.X) * 0.5f * iWidth);
                iMainRenderPosY = (int)((1f - v2Pos.Y) * 0.5f * iHeight);
            }


            Rectangle MainRenderTargetSource = new Rectangle(iMainRenderPosX, iMainRenderPosY, iMainRenderWidth, iMainRenderHeight);

            int iTextureWidth = m_CurrentTexture.Width;
            int iTextureHeight = m_CurrentTexture.Height;
            // Source rectangle in texels, from the UV corners times the texture size. For example,
            // U 0.5..1 on a 256-wide texture starts at 128 and is 128 wide.
            Rectangle m_SpriteRectangle = new Rectangle((int)(iTextureWidth * m_v2TextureUVMin.X), (int)(iTextureHeight * m_v2TextureUVMin.Y), (int)(iTextureWidth * (m_v2TextureUVMax.X - m_v2TextureUVMin.X)), (int)(iTextureHeight * (m_v2TextureUVMax.Y - m_v2TextureUVMin.Y)));
            GraphicManager.GetSpriteBatch().Draw(m_CurrentTexture, MainRenderTargetSource, m_SpriteRectangle, m_Color, m_fAngle, m_v2Origin, SpriteEffects.None, m_fLayerDepth);

        }

        public bool IsVisible()
        {
            return m_bIsVisible;
        }

        public void SetVisibility(bool a_bIsVisible)
        {
            m_bIsVisible = a_bIsVisible;
        }

        /// <summary>
        /// Draw does not read the priority; only GetPriority exposes it.
        /// </summary>
        public void SetPriority(EGraphicPriority a_ePriority)
        {
            m_ePriority = a_ePriority;
        }

        public EGraphicPriority GetPriority()
        {
            return m_ePriority;
        }

        public void SetPosition(Vector2 a_v2Pos)
        {
            m_v2Position = a_v2Pos;
        }

        public Vector2 GetPosition()
        {
            return m_v2Position;
        }

        public void SetSize(Vector2 a_v2Size)
        {
            m_v2Size = a_v2Size;
        }

        public void SetUV(Vector2 a_v2TopLeft, Vector2 a_v2BottomRight)
        {
            m_v2TextureUVMin = a_v2TopLeft;
            m_v2TextureUVMax = a_v2BottomRight;
        }

        public void SetUVTopLeft(Vector2 a_v2TopLeft)
        {
            m_v2TextureUVMin = a_v2TopLeft;
        }

        public void SetUVBottomRight(Vector2 a_v2BottomRight)
        {
            m_v2TextureUVMax = a_v2BottomRight;
        }

        public void SetColor(Color a_cColor)
        {
            m_Color = a_cColor;
        }

        /// <summary>
        /// When the quad is mirrored, the U bounds are stored swapped, so callers always pass min
        /// before max and the frame still appears flipped. For example, 0..0.5 is stored as 0.5..0.
        /// </summary>
        public void SetTextureUV(float a_fUMin, float a_fUMax, float a_fVMin, float a_fVMax)
        {
            if (m_bLeftToRight)
            {
                m_v2TextureUVMin.X = a_fUMin;
                m_v2TextureUVMax.X = a_fUMax;
            }
            else
            {
                m_v2TextureUVMin.X = a_fUMax;
                m_v2TextureUVMax.X = a_fUMin;
            }
            m_v2TextureUVMin.Y = a_fVMin;
            m_v2TextureUVMax.Y = a_fVMax;
        }

        /// <summary>
        /// Swaps the stored U bounds only when the direction actually changes, so repeated calls do
        /// not flip the quad back and forth.
        /// </summary>
        public void SetTextureLeftToRight()
        {
            if (!m_bLeftToRight)
            {
                m_bLeftToRight = true;
                float a = m_v2TextureUVMin.X;
                m_v2TextureUVMin.X = m_v2TextureUVMax.X;
                m_v2TextureUVMax.X = a;
            }
        }

        public void SetTextureRightToLeft()
        {
            if (m_bLeftToRight)
            {
                m_bLeftToRight = false;
                float a = m_v2TextureUVMin.X;
                m_v2TextureUVMin.X = m_v2TextureUVMax.X;
                m_v2TextureUVMax.X = a;
            }
        }

        public void SetBlendTextureUV(float a_fUMin, float a_fUMax, float a_fVMin, float a_fVMax)
        {
        }

        public void SetOrigin(Vector2 a_v2Origin)
        {
            m_v2Origin = a_v2Origin;
        }

        public void SetAngle(float a_fAngle)
        {
            m_fAngle = a_fAngle;
        }

        /// <summary>
        /// Passed straight to SpriteBatch.Draw. How it orders quads depends on the sort mode given
        /// to the batch's Begin call.
        /// </summary>
        public void SetLayerDepth(float a_fLayerDepth)
        {
            m_fLayerDepth = a_fLayerDepth;
        }
    }
}
