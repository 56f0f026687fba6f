/*
 * Owns the XNA graphics device manager, content manager, sprite and primitive batches, one basic
 * effect, the view and projection matrices and a list of drawables, all behind one shared
 * instance. Setup runs in order: InitializeGraphicManager first, then CreateEffects and
 * CreateBatch once the device exists. Each frame is PreRender (clear and begin the sprite batch),
 * one or more Render calls that draw registered objects grouped by priority, and then PostRender
 * to end the batch. The Create methods build 2D quads or 3D rectangles, register them and hand
 * them back.
 */
#region using region.
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework; 
#endregion

namespace SoulEngine.Graphic
{
    /// <summary>
    /// Number is the count of real entries, so it sizes m_aEffects; only Normal indexes a slot.
    /// </summary>
    public enum EEffectType
    {
        Normal=0,
        Number=1
    }

    /// <summary>
    /// Render draws in this order, lowest value first; Number (7) is the count of passes and not a
    /// priority to give an object.
    /// </summary>
    public enum EGraphicPriority
    {
        Background=0,
        Field,
        Normal,
        Shadow,
        Alpha,
        Particle,
        Front,
        Number
    }

    public class CGraphicManager
    {
        #region singleton methods
        private static readonly CGraphicManager m_Instance = new CGraphicManager();

        public static CGraphicManager GetInstance()
        {
            return m_Instance;
        }
        #endregion

        public const float        PLATFORM_SAFE_ZONE_RATIO=0.92f;
        
        protected GraphicsDeviceManager m_GraphicsDeviceMgr;
        protected SpriteBatch           m_SpriteBatch;
        protected CPrimitiveBatch       m_PrimitiveBatch;
        protected ContentManager        m_ContentManager;
        /// <summary>
        /// One slot per effect type, so a single effect; the slot stays null until CreateEffects
        /// runs.
        /// </summary>
        protected BasicEffect[]         m_aEffects = new BasicEffect[(int)EEffectType.Number];
        
        protected Matrix                m_MatrixView;
        protected Matrix                m_MatrixProjection;
        /// <summary>
        /// May be touched from other threads, so every read or change of it in this class takes a
        /// lock on the list itself.
        /// </summary>
        private List<IDrawable>         m_vDrawable = new List<IDrawable>();
        
        /// <summary>
        /// Read by the next PreRender; stays black until SetColorClear changes it.
        /// </summary>
        protected Color m_ColorClear=Color.Black;

        public void Dispose()
        {
            // Call only after CreateEffects, since Dispose is called on every slot.
            for (int i = 0; i < (int)EEffectType.Number; ++i)
            {
                m_aEffects[i].Dispose();
            }
        }

        #region accesors method.

        public void SetMatrixView(Matrix a_Matrix)
        {
            m_MatrixView = a_Matrix;
        }

        public Matrix GetMatrixView()
        {
            return m_MatrixView;
        }

        public void SetMatrixProjection(Matrix a_Matrix)
        {
            m_MatrixProjection = a_Matrix;
        }

        public Matrix GetMatrixProjection()
        {
            return m_MatrixProjection;
        }

        /// <summary>
        /// Passing EEffectType.Number falls outside the one-slot array and throws.
        /// </summary>
        public BasicEffect GetEffect(EEffectType a_eEffect)
        {
            return m_aEffects[(int)a_eEffect];
        }
        #endregion

        #region create methods.

        /// <summary>
        /// start the graphic system.
        /// </summary>
        /// <param name="a_Game"></param>
        public void InitializeGraphicManager(Microsoft.Xna.Framework.Game a_Game)
        {
            // Building the GraphicsDeviceManager registers it with the game; CreateEffects and
            // CreateBatch later read its GraphicsDevice, so they must follow this call and the
            // device's creation.
            m_GraphicsDeviceMgr = new GraphicsDeviceManager(a_Game);

            // The game's own content manager is kept, so content loaded through it is the same
            // cache the game uses.
            m_ContentManager    = a_Game.Content;
        }

        /// <summary>
        /// create the basic and number effect.
        /// </summary>
        public void CreateEffects()
        {
            for (int i = 0; i < (int)EEffectType.Number; ++i)
            {
                m_aEffects[i] = new BasicEffect(m_GraphicsDeviceMgr.GraphicsDevice);
            }
        }

        /// <summary>
        /// create the 2D and primitive batch model.
        /// </summary>
        public void CreateBatch()
        {
            m_SpriteBatch     = new SpriteBatch(m_GraphicsDeviceMgr.GraphicsDevice);
            m_PrimitiveBatch = new CPrimitiveBatch(m_GraphicsDeviceMgr.GraphicsDevice);
        }

        /// <summary>
        /// return the graphic manager.
        /// </summary>
        public GraphicsDeviceManager GetGraphicsDeviceManager()
        {
            return m_GraphicsDeviceMgr;
        }

        /// <summary>
        /// get the 2D sprite batch.
        /// </summary>
        public SpriteBatch GetSpriteBatch()
        {
            return m_SpriteBatch;
        }

        /// <summary>
        /// get the primitive batch.
        /// </summary>
        /// <returns></returns>
        public CPrimitiveBatch GetPrimitiveBatch()
        {
            return m_PrimitiveBatch;
        }

        /// <summary>
        /// get the content manager.
        /// </summary>
        /// <returns></returns>
        public ContentManager GetContentManager()
        {
            return m_ContentManager;
        }

        /// <summary>
        /// set the graphic manager.
        /// </summary>
        /// <param name="a_GraphicDeviceMgr"></param>
        public void SetGraphicsDeviceManager(GraphicsDeviceManager a_GraphicDeviceMgr)
        {
            // Replacing the device manager does not rebuild the effects or batches, which keep the
            // device they were built with.
            m_GraphicsDeviceMgr = a_GraphicDeviceMgr;
        }

        /// <summary>
        /// set the sprite batch.
        /// </summary>
        /// <param name="a_priteBatch"></param>
        public void SetSpriteBatch(SpriteBatch a_priteBatch)
        {
            m_SpriteBatch = a_priteBatch;
        }

        /// <summary>
        /// set the primitive batch.
        /// </summary>
        /// <param name="a_CPrimitiveBatch"></param>
        public void SetPrimitiveBatch(CPrimitiveBatch a_CPrimitiveBatch)
        {
            m_PrimitiveBatch = a_CPrimitiveBatch;
        }
        #endregion

        #region render methods.
        /// <summary>
        /// set the color clear.
        /// </summary>
        /// <param name="a_ColorClear"></param>
        public void SetColorClear(Color a_ColorClear)
        {
            m_ColorClear = a_ColorClear;
        }

        /// <summary>
        /// clear the buffer.
        /// </summary>
        public void PreRender()
        {
            // PreRender, Render and PostRender must run in that order each frame: the Begin here
            // pairs with the End in PostRender, and SpriteBatch throws if Begin comes twice
            // without an End.
            m_GraphicsDeviceMgr.GraphicsDevice.Clear(m_ColorClear);

            // BackToFront sorts sprites by layer depth at End, so sprite order comes from depth,
            // not from priority order. Device state stays changed after End.
            m_SpriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend);
        }

        /// <summary>
        /// display everything.
        /// </summary>
        public void Render()
        {
            // One pass per priority, each walking the whole list, so n drawables cost 7 × n
            // checks; within a pass, objects draw in registration order. Example: with a Front
            // object registered before a Background one, the Background one still draws first, in
            // pass 0, and the Front one in pass 6.
            for (int i = 0; i < (int)EGraphicPriority.Number; ++i)
            {
                // The lock is taken per pass, so another thread can register or unregister between
                // passes. Draw runs while the lock is held, and a Draw that changes m_vDrawable on
                // the same thread re-enters the lock and breaks the foreach.
                lock (m_vDrawable)
                {
                    foreach (IDrawable drawable in m_vDrawable)
                    {
                        if ((int)drawable.GetPriority() == i)
                        {
                            drawable.Draw();
                        }
                    }
                }
            }
        }

        public void Render(EGraphicPriority a_ePriorityMin, EGraphicPriority a_ePriorityMax)
        {
            // Min is inclusive and max exclusive: Render(Field, Particle) draws Field, Normal,
            // Shadow and Alpha but not Particle. Passing Number as max includes Front.
            for (int i = (int)a_ePriorityMin; i < (int)a_ePriorityMax; ++i)
            {
                lock (m_vDrawable)
                {
                    foreach (IDrawable drawable in m_vDrawable)
                    {
                        if ((int)drawable.GetPriority() == i)
                        {
                            drawable.Draw();
                        }
                    }
                }
            }
        }

        public void  PostRender()
        {
            // Ends the batch begun in PreRender; any sprites drawn through it since then are
            // sorted and sent here.
            m_SpriteBatch.End();
        }
        #endregion

        #region register methods.

        /// <summary>
        /// register a new object.
        /// </summary>
        /// <param name="a_Drawable"></param>
        public void RegisterDrawable(IDrawable a_Drawable)
        {
            // Adding the same object twice makes it draw twice per pass; UnregisterDrawable
            // removes only the first copy.
            lock (m_vDrawable)
            {
                m_vDrawable.Add(a_Drawable);
            }
        }

        /// <summary>
        /// unregister an object.
        /// </summary>
        /// <param name="a_Drawable"></param>
        public void UnregisterDrawable(IDrawable a_Drawable)
        {
            lock (m_vDrawable)
            {
                m_vDrawable.Remove(a_Drawable);
            }
        }
        #endregion

        public CRenderable3D Create3DRectangle(    float a_fLenght, 
                                                float a_fHeight,
                                                CSceneNode a_Node, 
                                                string a_TextureName)
        {
            CRenderable3D renderable= new CRenderable3D();

            renderable.Load();

            // With a null name, no texture call is made at all.
            if (a_TextureName != null)
            {
                renderable.LoadTexture(a_TextureName);
            }
            
            renderable.SetSceneNode(a_Node);
            
            // Half extents center the rectangle on the node's origin in the local XY plane at z=0;
            // length 4 and height 2 give corners at x ±2 and y ±1.
            float num = 0.5f * a_fLenght;
            float num2 = 0.5f * a_fHeight;
            // Two triangles of three vertices each, for that example (-2,1),(2,-1),(-2,-1) and
            // (-2,1),(2,1),(2,-1), both wound the same way. Texture V grows downward, so UV (0,0)
            // sits at the top-left corner and (1,1) at the bottom-right.
            VertexPositionColorTexture[] v = new VertexPositionColorTexture[6];
            v[0] = new VertexPositionColorTexture(new Vector3(-num, num2, 0f), Color.White, new Vector2(0f, 0f));
            v[1] = new VertexPositionColorTexture(new Vector3(num, -num2, 0f), Color.White, new Vector2(1f, 1f));
            v[2] = new VertexPositionColorTexture(new Vector3(-num, -num2, 0f), Color.White, new Vector2(0f, 1f));
            v[3] = new VertexPositionColorTexture(new Vector3(-num, num2, 0f), Color.White, new Vector2(0f, 0f));
            v[4] = new VertexPositionColorTexture(new Vector3(num, num2, 0f), Color.White, new Vector2(1f, 0f));
            v[5] = new VertexPositionColorTexture(new Vector3(num, -num2, 0f), Color.White, new Vector2(1f, 1f));

            renderable.SetVertices(v);
                        
            // Registered at once, so the rectangle draws in every Render from now until
            // UnregisterDrawable is called with it.
            RegisterDrawable(renderable);

            return renderable;
        }

        public CRenderable3D Create3DRectangle(    float a_fLenght, 
                                                float a_fHeight,
                                                CSceneNode a_Node, 
                                                Texture2D a_Texture)
        {
            // Same build as the overload above, but it takes an already loaded texture instead of
            // a name.
            CRenderable3D renderable = new CRenderable3D();

            renderable.Load();

            if (a_Texture != null)
            {
                renderable.SetTexture(a_Texture);
            }

            renderable.SetSceneNode(a_Node);

            float num = 0.5f * a_fLenght;
            float num2 = 0.5f * a_fHeight;
            VertexPositionColorTexture[] v = new VertexPositionColorTexture[6];
            v[0] = new VertexPositionColorTexture(new Vector3(-num, num2, 0f), Color.White, new Vector2(0f, 0f));
            v[1] = new VertexPositionColorTexture(new Vector3(num, -num2, 0f), Color.White, new Vector2(1f, 1f));
            v[2] = new VertexPositionColorTexture(new Vector3(-num, -num2, 0f), Color.White, new Vector2(0f, 1f));
            v[3] = new VertexPositionColorTexture(new Vector3(-num, num2, 0f), Color.White, new Vector2(0f, 0f));
            v[4] = new VertexPositionColorTexture(new Vector3(num, num2, 0f), Color.White, new Vector2(1f, 0f));
            v[5] = new VertexPositionColorTexture(new Vector3(num, -num2, 0f), Color.White, new Vector2(1f, 1f));

            renderable.SetVertices(v);

            RegisterDrawable(renderable);

            return renderable;
        }

        /// <summary>
        /// create a 2D quad.
        /// </summary>
        /// <param name="a_v2Pos"></param>
        /// <param name="a_v2Size"></param>
        /// <param name="a_TextureName"></param>
        /// <returns></returns>
        public CRenderable2DQuad Create2DQuad(  Vector2 a_v2Pos, 
                                                Vector2 a_v2Size,
                                                string a_TextureName)
        {
            CRenderable2DQuad quad = new CRenderable2DQuad();

            if (a_TextureName != null)
            {
                quad.LoadTexture(a_TextureName);
            }

            quad.SetPosition(a_v2Pos);

            quad.SetSize(a_v2Size);

            // Registered like the 3D rectangles, so it draws from the next Render on.
            RegisterDrawable(quad);

            return quad;
        }

        public CRenderable2DQuad Create2DQuad(Vector2 a_v2Pos,
                                                Vector2 a_v2Size,
                                                Texture2D a_Texture)
        {
            // Same as the overload above, with a texture object instead of a name; a null texture
            // skips SetTexture.
            CRenderable2DQuad quad = new CRenderable2DQuad();

            if (a_Texture != null)
            {
                quad.SetTexture (a_Texture);
            }
            quad.SetPosition(a_v2Pos);

            quad.SetSize(a_v2Size);

            RegisterDrawable(quad);

            return quad;
        }
    }
}
