/*
 * Draws one textured, vertex-colored quad in world space through a BasicEffect, placed by the
 * world matrix of its scene node. It can also cross-fade from the shown texture to a second
 * texture by mixing pixels on the CPU. Load must run before Draw so the effect exists, SetVertices
 * must run before any UV or color call, and a scene node must be set before Draw or Unload.
 * StartBlend snapshots the current picture, SetBlendRatio moves the fade, and each Draw rebuilds
 * the mixed texture and records which texture it showed for GetTexture.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework ;
using SoulEngine.Core;

namespace SoulEngine.Graphic
{
    public class CRenderable3D : IRenderable, IDrawable, IUnloadable, IObjectMovable, ITexturedObject
    {
        #region PROTECTED_PROPERTIES

        //////////////////////////////////
        // PROTECTED PROPERTIES (18)
        //////////////////////////////////

        protected BasicEffect m_Effect;
        /// <summary>
        /// Main texture; Draw only reads it, because blended pixels go into separate textures.
        /// </summary>
        protected Texture2D m_Texture;
        protected Texture2D m_BlendTexture;
        /// <summary>
        /// Snapshot taken by StartBlend; the mix starts from these pixels rather than from
        /// m_Texture, so a new blend can begin from a half-finished one.
        /// </summary>
        protected Texture2D m_StartBlendTexture;
        /// <summary>
        /// Output of the CPU mix, drawn in place of m_Texture while a blend runs; StartBlend
        /// creates it at the blend texture's size and Unload disposes it.
        /// </summary>
        protected Texture2D m_RenderedBlendTexture;
        /// <summary>
        /// Set by each visible Draw: true when that draw showed m_RenderedBlendTexture; GetTexture
        /// and StartBlend read it.
        /// </summary>
        protected bool m_bRenderedBlendTextureUsed;
        /// <summary>
        /// Weight of the blend texture: 0 turns the CPU mix off, and 1 gives the blend texture's
        /// colors wherever both pixels are opaque.
        /// </summary>
        protected float m_fBlendRatio;
        /// <summary>
        /// Per-vertex UV into the blend texture, parallel to m_Vertices; it is reset to zeros
        /// whenever the vertices are replaced.
        /// </summary>
        protected Vector2[] m_av2BlendUV;
        /// <summary>
        /// Drawn as a triangle list. The UV setters address indices 0 to 5, so at least six
        /// vertices are needed. In left-to-right order, vertices 0 and 3 get UMin/VMin, 1 and 5 get
        /// UMax/VMax, 2 gets UMin/VMax and 4 gets UMax/VMin.
        /// </summary>
        protected VertexPositionColorTexture[] m_Vertices;
        protected VertexDeclaration m_VertexDecl ;
        protected bool m_bFogEnabled;
        protected Vector3 m_v3FogColor;
        protected float m_fFogDistEnd;
        /// <summary>
        /// Particle priority makes Draw test depth without writing it.
        /// </summary>
        protected EGraphicPriority m_ePriority;
        /// <summary>
        /// Supplies the world matrix in Draw; Unload detaches it from its parent.
        /// </summary>
        protected CSceneNode m_SceneNode;
        /// <summary>
        /// Get the scene node used to set the mesh position.
        /// </summary>
        /// <returns>The scene node</returns>
        public CSceneNode GetSceneNode()
        {
            return m_SceneNode;
        }
        /// <summary>
        /// Set the scene node used to set the mesh position.
        /// </summary>
        /// <param name="a_SceneNode">Scene node</param>
        public void SetSceneNode(CSceneNode a_SceneNode)
        {
            m_SceneNode = a_SceneNode;
        }
        /// <summary>
        /// Records which way U runs across the quad, so the flip methods swap U only once and the
        /// UV setters put UMin and UMax on the matching side.
        /// </summary>
        protected bool m_bLeftToRight = true;
        protected bool m_bIsVisible = true;
        /// <summary>
        /// Draw takes only AddressU from this mode; AddressV keeps the value of a newly constructed
        /// SamplerState.
        /// </summary>
        protected TextureAddressMode m_TextureAdressMode = TextureAddressMode.Clamp;
        // One sampler state a mode: a state bound to the device cannot be changed.
        private static Dictionary<TextureAddressMode, SamplerState> s_aSamplerStates = new Dictionary<TextureAddressMode, SamplerState>();

        #endregion // PROTECTED_PROPERTIES


        #region CONSTRUCTOR

        //////////////////////////////////
        // CONSTRUCTOR (1)
        //////////////////////////////////

        public CRenderable3D()
        {
            CGraphicManager lGraphicsManager = CGraphicManager.GetInstance();
            GraphicsDeviceManager lGameGraphics = lGraphicsManager.GetGraphicsDeviceManager();
            
            m_VertexDecl = VertexPositionColorTexture.VertexDeclaration;
            // Fog starts disabled, white, and ending 25 units away; the effect itself is fetched
            // only in Load.
            m_bFogEnabled = false;
            m_v3FogColor = new Vector3(1.0f, 1.0f, 1.0f);
            m_fFogDistEnd = 25.0f;
        }

        #endregion // CONSTRUCTOR

        #region PUBLIC_METHODS

        //////////////////////////////////
        // PUBLIC METHODS (26)
        //////////////////////////////////

        public void Load()
        {
            CGraphicManager lGraphicsManager = CGraphicManager.GetInstance();
            // Each Load replaces the effect and clears every blend texture reference and the blend
            // state, which drops any running blend; m_Texture is kept.
            m_Effect = lGraphicsManager.GetEffect(EEffectType.Normal);
            m_BlendTexture = null;
            m_RenderedBlendTexture = null;
            m_StartBlendTexture = null;
            m_bRenderedBlendTextureUsed = false;
            m_fBlendRatio = 0.0f;
        }
        public void LoadTexture(string a_TextureName)
        {
            CGraphicManager lGraphicsManager = CGraphicManager.GetInstance();
            m_Texture = lGraphicsManager.GetContentManager().Load<Texture2D>(a_TextureName);
        }
        public void SetTexture(Texture2D a_Texture)
        {
            // Replaces the texture shown when no blend runs; a running blend keeps its snapshot
            // and continues from it.
            m_Texture = a_Texture;
        }

        public void StartBlend(Texture2D a_Texture)
        {
            // With the ratio reset to 0, Draw shows the plain texture until SetBlendRatio is given
            // a non-zero value.
            this.m_fBlendRatio = 0.0f;
            m_BlendTexture = a_Texture ;
            // A null texture only cancels the blend, because Draw needs a blend texture to mix.
            if( a_Texture != null )
            {
                // Both work textures are created once, at the size of the first non-null blend
                // texture, and later blends reuse them.
                if (m_RenderedBlendTexture == null)
                {
                    CGraphicManager lGraphicsManager = CGraphicManager.GetInstance();
                    GraphicsDeviceManager lGameGraphics = lGraphicsManager.GetGraphicsDeviceManager();

                    m_RenderedBlendTexture = new Texture2D(lGameGraphics.GraphicsDevice, m_BlendTexture.Width, m_BlendTexture.Height);
                    m_StartBlendTexture = new Texture2D(lGameGraphics.GraphicsDevice, m_BlendTexture.Width, m_BlendTexture.Height);
                }

                // The array is sized by the blend texture and filled by whole-texture GetData, so
                // the shown texture must have the same width and height. With no m_Texture the
                // array stays transparent black.
                Color[] lPixelsC = new Color[m_BlendTexture.Width * m_BlendTexture.Height];
                // If the last Draw showed a mix, the snapshot takes that mix. Switching targets
                // mid-fade therefore starts from what is on screen instead of jumping back to
                // m_Texture.
                if (m_bRenderedBlendTextureUsed)
                {
                    m_RenderedBlendTexture.GetData<Color>(lPixelsC);
                }
                else
                {
                    if (m_Texture != null)
                        m_Texture.GetData<Color>(lPixelsC);
                }
                m_StartBlendTexture.SetData<Color>(lPixelsC);
            }
        }

        public void SetBlendTexture(Texture2D a_Texture)
        {
            // Unlike StartBlend, this takes no snapshot and allocates nothing. Draw writes into
            // m_RenderedBlendTexture, so StartBlend with a non-null texture must have run before a
            // non-zero ratio is drawn.
            this.m_BlendTexture = a_Texture;
        }

        public void SetBlendRatio(float a_fRatio)
        {
            // Only stored; the next Draw applies it. For example, 0.25 gives 75% of the start
            // pixel and 25% of the blend pixel where both are opaque.
            this.m_fBlendRatio = a_fRatio;
        }

        public Texture2D GetTexture()
        {
            // Reflects the last visible Draw, not the current ratio: before any Draw, or after one
            // with ratio 0, this returns m_Texture.
            if (m_bRenderedBlendTextureUsed)
            {
                return this.m_RenderedBlendTexture;
            }

            return this.m_Texture;
        }

        public void SetTextureAdressMode(TextureAddressMode a_TextureAddMode)
        {
            this.m_TextureAdressMode = a_TextureAddMode;
        }

        public void Unload()
        {
            // StartBlend creates the two work textures together, so checking one covers both.
            if (m_RenderedBlendTexture != null)
            {
                this.m_RenderedBlendTexture.Dispose();
                this.m_StartBlendTexture.Dispose();
            }
            // Needs m_SceneNode set. The node is removed from the scene tree before the drawable
            // is unregistered from the manager.
            if (this.m_SceneNode.GetParent() != null)
            {
                this.m_SceneNode.GetParent().DetachChild(this.m_SceneNode);
            }
            
            CGraphicManager lGraphicsManager = CGraphicManager.GetInstance();
            lGraphicsManager.UnregisterDrawable(this);
        }
        public void SetFogEnabled(bool a_bVal)
        {
            this.m_bFogEnabled = a_bVal;
        }
        public void SetFogColor(Vector3 a_vColor)
        {
            this.m_v3FogColor = a_vColor;
        }
        public void SetFogEndDist( float a_fDist )
        {
            // Draw applies fog from distance 0 to this value, so objects at this distance take the
            // full fog color.
            this.m_fFogDistEnd = a_fDist;
        }

        /// <summary>
        /// Draw the renderable 3D rectangle in world space.
        /// </summary>
        public void Draw()
        {
            // Hidden quads skip all work, including the CPU mix, so m_bRenderedBlendTextureUsed
            // keeps its value from the last visible draw.
            if( !IsVisible() )
            {
                return ;
            }
            
            CGraphicManager lGraphicsManager = CGraphicManager.GetInstance();
            m_Effect.View = lGraphicsManager.GetMatrixView();
            m_Effect.Projection = lGraphicsManager.GetMatrixProjection();
            GraphicsDeviceManager lGameGraphics = lGraphicsManager.GetGraphicsDeviceManager();

            m_Effect.World = m_SceneNode.GetMatrixWorld();

            // While both textures exist and the ratio is non-zero, the CPU mix reruns on every
            // Draw; nothing is cached between frames.
            if (m_Texture != null && m_BlendTexture != null && this.m_fBlendRatio != 0.0f)
            {
                m_bRenderedBlendTextureUsed = true;

                SurfaceFormat lTexFormat = m_Texture.Format;
                
                // The sentinels lie outside normal UVs, so the first vertex sets every min and
                // max.
                float lUMIN = 1000.0f;
                float lUMAX = -1000.0f;
                float lVMIN = 1000.0f;
                float lVMAX = -1000.0f;
                float lUBMIN = 1000.0f;
                float lUBMAX = -1000.0f;
                float lVBMIN = 1000.0f;
                float lVBMAX = -1000.0f;

                // Finds the UV bounding box of the quad in both textures; only that pixel
                // rectangle is mixed, not the whole texture.
                for (int i = 0; i < m_Vertices.Length; ++i)
                {
                    if (m_Vertices[i].TextureCoordinate.X < lUMIN)
                    {
                        lUMIN = m_Vertices[i].TextureCoordinate.X;
                    }
                    if (m_Vertices[i].TextureCoordinate.X > lUMAX)
                    {
                        lUMAX = m_Vertices[i].TextureCoordinate.X;
                    }
                    if (m_Vertices[i].TextureCoordinate.Y < lVMIN)
                    {
                        lVMIN = m_Vertices[i].TextureCoordinate.Y;
                    }
                    if (m_Vertices[i].TextureCoordinate.Y > lVMAX)
                    {
                        lVMAX = m_Vertices[i].TextureCoordinate.Y;
                    }


                    if (m_av2BlendUV[i].X < lUBMIN)
                    {
                        lUBMIN = m_av2BlendUV[i].X;
                    }
                    if (m_av2BlendUV[i].X > lUBMAX)
                    {
                        lUBMAX = m_av2BlendUV[i].X;
                    }
                    if (m_av2BlendUV[i].Y < lVBMIN)
                    {
                        lVBMIN = m_av2BlendUV[i].Y;
                    }
                    if (m_av2BlendUV[i].Y > lVBMAX)
                    {
                        lVBMAX = m_av2BlendUV[i].Y;
                    }
                }

                // UV bounds become pixels by truncation. For example, on a 128-wide texture, U
                // from 0.25 to 0.75 gives columns 32 to 96, a width of 64.
                int lUMin = (int)(m_Texture.Width * lUMIN);
                int lUMax = (int)(m_Texture.Width * lUMAX);
                int lUBMin = (int)(m_BlendTexture.Width * lUBMIN);
                int lUBMax = (int)(m_BlendTexture.Width * lUBMAX);

                int lVMin = (int)(m_Texture.Height * lVMIN);
                int lVMax = (int)(m_Texture.Height * lVMAX);
                int lVBMin = (int)(m_BlendTexture.Height * lVBMIN);
                int lVBMax = (int)(m_BlendTexture.Height * lVBMAX);

                // Width and height come from the main texture only and are reused for the blend
                // rectangle, so both UV spans must cover the same pixel size.
                int lWidth = lUMax - lUMin;
                int lHeight = lVMax - lVMin;
                int lSize = lWidth * lHeight;

                Color[] lPixelsC = new Color[lSize];
                Color[] lPixelsCB = new Color[lSize];

                Rectangle lRectB = new Rectangle(lUBMin, lVBMin, lWidth, lHeight);
                m_BlendTexture.GetData<Color>(0, lRectB, lPixelsCB, 0, lSize);
                Rectangle lRect = new Rectangle(lUMin, lVMin, lWidth, lHeight);
                // The mix starts from the StartBlend snapshot when one exists, otherwise from
                // m_Texture.
                Texture2D lStartTexture = (m_StartBlendTexture != null) ? m_StartBlendTexture : m_Texture;
                lStartTexture.GetData<Color>(0, lRect, lPixelsC, 0, lSize );

                for (int i = 0; i < lSize; ++i)
                {
                    float lMax = lPixelsC[i].A;
                    if (lPixelsCB[i].A > lMax)
                    {
                        lMax = lPixelsCB[i].A;
                    }
                    float lFactor = 1.0f - m_fBlendRatio;
                    float lFactorB = m_fBlendRatio;

                    // Transparent pixels take no part in the color mix. A clear start pixel takes
                    // the blend color whole, and a clear blend pixel keeps the start color. This
                    // second check wins when both are clear.
                    if (lPixelsC[i].A == 0)
                    {
                        lFactor = 0.0f;
                        lFactorB = 1.0f ;
                    }
                    if (lPixelsCB[i].A == 0)
                    {
                        lFactor = 1.0f;
                        lFactorB = 0.0f;
                    }

                    // Example with ratio 0.25, start R 200 and blend R 40, both opaque: 0.75 × 200
                    // + 0.25 × 40 = 160.
                    lPixelsC[i].R = (byte)((lFactor * lPixelsC[i].R) + (lFactorB * (float)lPixelsCB[i].R));
                    lPixelsC[i].G = (byte)((lFactor * lPixelsC[i].G) + (lFactorB * (float)lPixelsCB[i].G));
                    lPixelsC[i].B = (byte)((lFactor * lPixelsC[i].B) + (lFactorB * (float)lPixelsCB[i].B));
                    // Alpha always mixes linearly with the ratio, whatever the color overrides
                    // chose. A fade from a clear pixel therefore shows the blend color at rising
                    // opacity.
                    lPixelsC[i].A = (byte)(((1.0f - m_fBlendRatio) * lPixelsC[i].A) + (m_fBlendRatio * (float)lPixelsCB[i].A));
                }

                // Only the UV rectangle is written, at the main texture's pixel positions; the
                // rest of m_RenderedBlendTexture keeps whatever it held before.
                m_RenderedBlendTexture.SetData <Color>(0, lRect, lPixelsC, 0, lSize );

                m_Effect.Texture = this.m_RenderedBlendTexture;
            }
            else
            {
                m_bRenderedBlendTextureUsed = false;
                m_Effect.Texture = this.m_Texture;
            }
           
            // With no texture the quad is drawn with vertex colors only.
            if( m_Effect.Texture == null )
            {
                m_Effect.TextureEnabled = false ;
            }
            else
            {
                m_Effect.TextureEnabled = true ;
            }

            if (m_bFogEnabled)
            {
                m_Effect.FogEnabled = true;
                m_Effect.FogColor = m_v3FogColor;
                m_Effect.FogStart = 0.0f;
                m_Effect.FogEnd = m_fFogDistEnd;
            }
            else
            {
                m_Effect.FogEnabled = false;
            }
            

            // Source alpha over inverse source alpha, added.
            lGameGraphics.GraphicsDevice.BlendState = BlendState.NonPremultiplied;
            SamplerState lSampler;
            // Sampler states are cached per address mode and shared by all instances; a new one is
            // built only the first time a mode is drawn.
            if (!s_aSamplerStates.TryGetValue(m_TextureAdressMode, out lSampler))
            {
                lSampler = new SamplerState { AddressU = m_TextureAdressMode };
                s_aSamplerStates[m_TextureAdressMode] = lSampler;
            }
            lGameGraphics.GraphicsDevice.SamplerStates[0] = lSampler;
            
            // Particles test against depth but do not write it, so overlapping translucent
            // particles do not hide each other.
            if (m_ePriority == EGraphicPriority.Particle)
            {
                lGameGraphics.GraphicsDevice.DepthStencilState = DepthStencilState.DepthRead;
            }
            else
            {
                lGameGraphics.GraphicsDevice.DepthStencilState = DepthStencilState.Default;
            }
                        
            m_Effect.VertexColorEnabled = true;

            // Begin effect rendering
            m_Effect.CurrentTechnique.Passes[0].Apply();

            
            // Draw rectangle
            lGameGraphics.GraphicsDevice.DrawUserPrimitives<VertexPositionColorTexture>(
                PrimitiveType.TriangleList,
                m_Vertices,
                0,
                m_Vertices.Length / 3 );

            // Only the blend state is restored here; the sampler and depth-stencil states stay as
            // this draw set them.
            lGameGraphics.GraphicsDevice.BlendState = BlendState.Opaque;
        }

        public bool IsVisible()
        {
            return m_bIsVisible;
        }

        public void SetVisibility(bool a_bIsVisible)
        {
            m_bIsVisible = a_bIsVisible;
        }

        public bool GetVisibility()
        {
            return m_bIsVisible;
        }

        public void SetVertices(VertexPositionColorTexture[] a_Vertices)
        {
            m_Vertices = a_Vertices;
            // A new vertex array resets the blend UVs to zero, so SetBlendTextureUV must be called
            // after SetVertices.
            this.m_av2BlendUV = new Vector2[m_Vertices.Length];
        }

        public void SetPriority(EGraphicPriority a_ePriority)
        {
            m_ePriority = a_ePriority;
        }
        public EGraphicPriority GetPriority()
        {
            return m_ePriority;
        }
        public void SetColor(Color a_Color)
        {
            // Overwrites every vertex color. Draw enables vertex color, so the effect multiplies
            // this color, alpha included, with the texture.
            for (int i = 0; i < m_Vertices.Length; ++i)
            {
                m_Vertices[i].Color = a_Color;
            }
        }
        public void SetTextureLeftToRight()
        {
            // Swaps U between the two sides: vertices 0, 2 and 3 trade values with 1, 4 and 5. The
            // flag makes a repeated call do nothing.
            if (!m_bLeftToRight)
            {
                m_bLeftToRight = true ;

                float lU1 = m_Vertices[1].TextureCoordinate.X;
                float lU2 = m_Vertices[0].TextureCoordinate.X;

                m_Vertices[0].TextureCoordinate.X = lU1;
                m_Vertices[1].TextureCoordinate.X = lU2;
                m_Vertices[2].TextureCoordinate.X = lU1;
                m_Vertices[3].TextureCoordinate.X = lU1;
                m_Vertices[4].TextureCoordinate.X = lU2;
                m_Vertices[5].TextureCoordinate.X = lU2;
            }
        }

        public void SetTextureRightToLeft()
        {
            // Mirror of SetTextureLeftToRight; it runs only when the quad is currently left to
            // right.
            if (m_bLeftToRight)
            {
                m_bLeftToRight = false;

                float lU1 = m_Vertices[0].TextureCoordinate.X;
                float lU2 =  m_Vertices[1].TextureCoordinate.X ;

                m_Vertices[0].TextureCoordinate.X = lU2;
                m_Vertices[1].TextureCoordinate.X = lU1;
                m_Vertices[2].TextureCoordinate.X = lU2;
                m_Vertices[3].TextureCoordinate.X = lU2;
                m_Vertices[4].TextureCoordinate.X = lU1;
                m_Vertices[5].TextureCoordinate.X = lU1;
            }
        }
        
        public void SetTextureUV(float a_fUMin, float a_fUMax, float a_fVMin, float a_fVMax)
        {
            // V is the same in both directions; only where UMin and UMax go follows
            // m_bLeftToRight.
            if (m_bLeftToRight)
            {
                m_Vertices[0].TextureCoordinate.X = a_fUMin;
                m_Vertices[1].TextureCoordinate.X = a_fUMax;
                m_Vertices[2].TextureCoordinate.X = a_fUMin;
                m_Vertices[3].TextureCoordinate.X = a_fUMin;
                m_Vertices[4].TextureCoordinate.X = a_fUMax;
                m_Vertices[5].TextureCoordinate.X = a_fUMax;
            }
            else
            {
                m_Vertices[0].TextureCoordinate.X = a_fUMax;
                m_Vertices[1].TextureCoordinate.X = a_fUMin;
                m_Vertices[2].TextureCoordinate.X = a_fUMax;
                m_Vertices[3].TextureCoordinate.X = a_fUMax;
                m_Vertices[4].TextureCoordinate.X = a_fUMin;
                m_Vertices[5].TextureCoordinate.X = a_fUMin;
            }

            m_Vertices[0].TextureCoordinate.Y = a_fVMin;
            m_Vertices[1].TextureCoordinate.Y = a_fVMax;
            m_Vertices[2].TextureCoordinate.Y = a_fVMax;
            m_Vertices[3].TextureCoordinate.Y = a_fVMin;
            m_Vertices[4].TextureCoordinate.Y = a_fVMin;
            m_Vertices[5].TextureCoordinate.Y = a_fVMax;
        }
        public void SetBlendTextureUV(float a_fUMin, float a_fUMax, float a_fVMin, float a_fVMax)
        {
            // Uses the direction at call time; later flips change only the vertex UVs, not these
            // blend UVs.
            if (m_bLeftToRight)
            {
                m_av2BlendUV[0].X = a_fUMin;
                m_av2BlendUV[1].X = a_fUMax;
                m_av2BlendUV[2].X = a_fUMin;
                m_av2BlendUV[3].X = a_fUMin;
                m_av2BlendUV[4].X = a_fUMax;
                m_av2BlendUV[5].X = a_fUMax;
            }
            else
            {
                m_av2BlendUV[0].X = a_fUMax;
                m_av2BlendUV[1].X = a_fUMin;
                m_av2BlendUV[2].X = a_fUMax;
                m_av2BlendUV[3].X = a_fUMax;
                m_av2BlendUV[4].X = a_fUMin;
                m_av2BlendUV[5].X = a_fUMin;
            }

            m_av2BlendUV[0].Y = a_fVMin;
            m_av2BlendUV[1].Y = a_fVMax;
            m_av2BlendUV[2].Y = a_fVMax;
            m_av2BlendUV[3].Y = a_fVMin;
            m_av2BlendUV[4].Y = a_fVMin;
            m_av2BlendUV[5].Y = a_fVMax;
        }
        public void SetTextureU(float a_fUMin, float a_fUMax)
        {
            // Leaves V untouched. Under Wrap addressing, a U range wider than 1 repeats the
            // texture across the quad.
            if (m_bLeftToRight)
            {
                m_Vertices[0].TextureCoordinate.X = a_fUMin;
                m_Vertices[1].TextureCoordinate.X = a_fUMax;
                m_Vertices[2].TextureCoordinate.X = a_fUMin;
                m_Vertices[3].TextureCoordinate.X = a_fUMin;
                m_Vertices[4].TextureCoordinate.X = a_fUMax;
                m_Vertices[5].TextureCoordinate.X = a_fUMax;
            }
            else
            {
                m_Vertices[0].TextureCoordinate.X = a_fUMax;
                m_Vertices[1].TextureCoordinate.X = a_fUMin;
                m_Vertices[2].TextureCoordinate.X = a_fUMax;
                m_Vertices[3].TextureCoordinate.X = a_fUMax;
                m_Vertices[4].TextureCoordinate.X = a_fUMin;
                m_Vertices[5].TextureCoordinate.X = a_fUMin;
            }
        }
        public void CopyUvFromRenderable(CRenderable3D a_Renderable)
        {
            // Copies all six UVs as they stand, including any flip, but not m_bLeftToRight, so
            // later flips here follow this object's own flag. The other instance's protected
            // fields are reachable because both are the same class.
            m_Vertices[0].TextureCoordinate = a_Renderable.m_Vertices[0].TextureCoordinate;
            m_Vertices[1].TextureCoordinate = a_Renderable.m_Vertices[1].TextureCoordinate;
            m_Vertices[2].TextureCoordinate = a_Renderable.m_Vertices[2].TextureCoordinate;
            m_Vertices[3].TextureCoordinate = a_Renderable.m_Vertices[3].TextureCoordinate;
            m_Vertices[4].TextureCoordinate = a_Renderable.m_Vertices[4].TextureCoordinate;
            m_Vertices[5].TextureCoordinate = a_Renderable.m_Vertices[5].TextureCoordinate;
        }
        #endregion // PUBLIC_METHODS
    }
}
