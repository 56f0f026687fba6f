using System;
using SoulEngine.Core;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace SoulEngine.Graphic
{
    /// <summary>
    /// Tornado effect (similar to water ).
    /// </summary>
    public class CTornado : IObjectMovable, IUnloadable
    {
        #region CONSTANTS

        //////////////////////////////////
        // CONSTANTS (5)
        //////////////////////////////////

        /// <summary>
        /// Number of planes used to draw the tornado.
        /// </summary>
        protected const int TORNADO_PARTICLE_NB = 20;
        /// <summary>
        /// Total tornado height
        /// </summary>
        protected const float TORNADO_HEIGHT = 9.0f;
        /// <summary>
        /// Min tornado width
        /// </summary>
        protected const float TORNADO_MIN_LENGHT = 0.6f;
        /// <summary>
        /// Max tornado width
        /// </summary>
        protected const float TORNADO_MAX_LENGHT = 25.0f;
        /// <summary>
        /// Disappear duration
        /// </summary>
        protected const float TORNADO_DISAPPEAR_DUR = 0.5f;

        #endregion // CONSTANTS


        #region PROTECTED_PROPERTIES

        //////////////////////////////////
        // PROTECTED PROPERTIES (8)
        //////////////////////////////////

        protected CRenderable3D[] m_aRenderables = new CRenderable3D[TORNADO_PARTICLE_NB];

        protected CRenderable3D[] m_aRenderablesFront = new CRenderable3D[TORNADO_PARTICLE_NB];

        /// <summary>
        /// Each layer of the tornado is like a particle on a rail (dynamics of layers changes).
        /// </summary>
        protected float[] m_afXPosition = new float[TORNADO_PARTICLE_NB];

        /// <summary>
        /// uv coord of layer.
        /// </summary>
        protected float[] m_afTextureU = new float[TORNADO_PARTICLE_NB];

        protected CSceneNode m_SceneNode;

        protected bool m_bLaunched;

        /// <summary>
        /// Timer to keep track of the tornado state.
        /// </summary>
        protected float m_fTimer;

        /// <summary>
        /// Total duration
        /// </summary>
        protected float m_fDuration;
        
        #endregion // PROTECTED_PROPERTIES

        #region PUBLIC_METHODS

        //////////////////////////////////
        // PUBLIC METHODS (10)
        //////////////////////////////////

        public void Initialize(CSceneTree a_SceneTree, string a_strTexture, string a_strTextureFront)
        {
            // Loading textures
            Texture2D lTexture = CGraphicManager.GetInstance().GetContentManager().Load<Texture2D>(a_strTexture);
            // Both textures come through the content manager, which may return a shared cached
            // instance.
            Texture2D lTextureft = CGraphicManager.GetInstance().GetContentManager().Load<Texture2D>(a_strTextureFront);
            // Setup renderables

            // Setup first layers (the one that forms the main tornado body)
            for (int i = 0; i < TORNADO_PARTICLE_NB; ++i)
            {
                CSceneNode lSceneNode = new CSceneNode();

                lSceneNode.SetPosition(new Vector3(0, 0, 0));
                lSceneNode.SetScale(1.0f);
                a_SceneTree.AttachChild(lSceneNode);

                // m_SceneNode is overwritten on each iteration. Only the last call, after the
                // loops, decides the node that positions the whole tornado.
                this.SetSceneNode(lSceneNode);

                this.m_aRenderables[i] = CGraphicManager.GetInstance().Create3DRectangle(1.0f, 1.0f, lSceneNode , lTexture);
                this.m_aRenderables[i].SetVisibility(false);
                this.m_aRenderables[i].SetPriority(EGraphicPriority.Particle);
                // Wrap lets the scrolling U values used in Update repeat the texture instead of
                // clamping to its edge.
                this.m_aRenderables[i].SetTextureAdressMode(TextureAddressMode.Wrap);
            }
            // Setup the second layers (the "leafs" of the tornado)
            for (int i = 0; i < TORNADO_PARTICLE_NB; ++i)
            {
                CSceneNode lSceneNode = new CSceneNode();

                lSceneNode.SetPosition(new Vector3(0, 0, 0));
                lSceneNode.SetScale(1.0f);
                a_SceneTree.AttachChild(lSceneNode);

                this.SetSceneNode(lSceneNode);

                this.m_aRenderablesFront[i] = CGraphicManager.GetInstance().Create3DRectangle(0.7f, 1.0f, lSceneNode, lTextureft);
                this.m_aRenderablesFront[i].SetVisibility(false);
                this.m_aRenderablesFront[i].SetPriority(EGraphicPriority.Particle);
                this.m_aRenderablesFront[i].SetTextureAdressMode(TextureAddressMode.Wrap);

            }

            CSceneNode lSceneNodeS = new CSceneNode();

            lSceneNodeS.SetPosition(new Vector3(0, 0, 0));
            lSceneNodeS.SetScale(1.0f);

            a_SceneTree.AttachChild(lSceneNodeS);

            // This standalone node is the tornado's anchor. SetPosition, SetMatrix and Update all
            // read it, and no layer draws from it.
            this.SetSceneNode(lSceneNodeS);
        }

        #region IObjectMovable Members

        /// <summary>
        /// Get the scene node used to set the mesh position.
        /// </summary>
        /// <returns>The scene node</returns>
        public CSceneNode GetSceneNode()
        {
            return this.m_SceneNode;
        }

        /// <summary>
        /// Set the scene node used to set the mesh position.
        /// </summary>
        /// <param name="a_SceneNode">Scene node</param>
        public void SetSceneNode(CSceneNode a_SceneNode)
        {
            this.m_SceneNode = a_SceneNode;
        }

        /// <summary>
        /// Set the matrix of mesh for all meshes.
        /// </summary>
        /// <param name="a_Matrix">World matrix</param>
        public void SetMatrix(Matrix a_Matrix)
        {
            this.m_SceneNode.SetMatrix(a_Matrix);
        }

        /// <summary>
        /// Set the position of the 3D object.
        /// </summary>
        /// <param name="a_v3Pos">New position</param>
        public void SetPosition(Vector3 a_v3Pos)
        {
            this.m_SceneNode.SetPosition(a_v3Pos);
        }

        #endregion

        #region IUnloadable Members

        /// <summary>
        /// Unload the renderables.
        /// </summary>
        public void Unload()
        {
            for (int i = 0; i < TORNADO_PARTICLE_NB; ++i)
            {
                // Initialize must have run first, or these array entries are null.
                m_aRenderables[i].Unload();
                m_aRenderablesFront[i].Unload();
            }
        }

        #endregion

        /// <summary>
        /// Update layers (positions and dynamics). (called every loop)
        /// </summary>
        /// <param name="a_fdt">Time step</param>
        public void Update(float a_fdt)
        {
            if (this.m_bLaunched)
            {
                this.m_fTimer += a_fdt;
                Vector3 lPos = Vector3.Zero;

                Matrix lMat = Matrix.Identity;
                float lLenght, lWidth, lCol, lAlpha;

                // A negative duration means the tornado never fades. Otherwise alpha falls
                // linearly over the last 0.5 s. For example, with a duration of 3 s and a timer of
                // 2.75 s, alpha is 127.5.
                if ((m_fDuration < 0) || (this.m_fTimer < m_fDuration - TORNADO_DISAPPEAR_DUR))
                {
                    lAlpha = 255.0f;
                }
                else
                {
                    // Once the timer passes the duration, this value stays at zero. Update does
                    // not stop the effect by itself.
                    lAlpha = Math.Max(0.0f, (m_fDuration - m_fTimer) / TORNADO_DISAPPEAR_DUR * 255.0f);
                }
                // Gettting tornado  X pos.
                float lfX = this.m_SceneNode.GetPosition().X ;

                for (int iRe = 0; iRe < TORNADO_PARTICLE_NB; ++iRe)
                {
                    lMat = Matrix.Identity;
                    // Updating y pos.
                    lPos.Y = (this.m_SceneNode.GetPosition().Y) + iRe * (TORNADO_HEIGHT / TORNADO_PARTICLE_NB);
                    //updating  X pos .
                    // This code make the tornado update the particle positions (internal logic).
                    float lGoToCenterPerc = (iRe + 1) / ((float)TORNADO_PARTICLE_NB);
                    // Lower layers scroll faster. At layer 0 the percentage is 0.05 and the speed
                    // is about 2.72 per second; the top layer scrolls at 0.5 per second.
                    this.m_afTextureU[iRe] += a_fdt * (0.5f + 3.5f * (1.0f - (float)Math.Sqrt(lGoToCenterPerc)));

                    // Any positive offset is pulled back by one, which keeps the scrolling U at
                    // zero or below. Wrap addressing makes this shift invisible.
                    if (m_afTextureU[iRe] > 0)
                    {
                        m_afTextureU[iRe] -= 1.0f;
                    }
                    float lAccFactor = 0.5f + (lGoToCenterPerc * 2.0f);
                    float lDistX = m_afXPosition[iRe] - lfX;
                    if (lDistX < 0)
                    {
                        // Both branches are identical: each layer eases toward the anchor X, and
                        // higher layers ease faster, up to 2.5 times the distance per second for
                        // the top layer.
                        m_afXPosition[iRe] -= lDistX * lAccFactor * a_fdt;
                    }
                    else
                    {
                        m_afXPosition[iRe] -= lDistX * lAccFactor * a_fdt;
                    }
                    lPos.X = m_afXPosition[iRe];
                    lPos.Z = this.m_SceneNode.GetPosition().Z;
                    lMat.Translation = lPos;

                    // Width grows with the fourth power of height. Layer 0 is about 0.6 units wide
                    // and the top layer is 25 units wide.
                    lLenght = TORNADO_MIN_LENGHT + (lGoToCenterPerc * lGoToCenterPerc * lGoToCenterPerc * lGoToCenterPerc * (TORNADO_MAX_LENGHT - TORNADO_MIN_LENGHT));

                    lMat.Up = lMat.Up;
                    lMat.Left = lMat.Left * lLenght;

                    lCol = 200 + 40 * lGoToCenterPerc;

                    this.m_aRenderables[iRe].SetColor(new Color((byte)lCol, (byte)lCol, (byte)lCol, (byte)lAlpha));
                    this.m_aRenderables[iRe].GetSceneNode().SetMatrix(lMat);
                    this.m_aRenderablesFront[iRe].SetColor(new Color((byte)lCol, (byte)lCol, (byte)lCol, (byte)lAlpha));
                    this.m_aRenderablesFront[iRe].GetSceneNode().SetMatrix(lMat);
                    // Only the front layers scroll. The U span grows with width, so the texture
                    // density stays roughly constant across the layers.
                    this.m_aRenderablesFront[iRe].SetTextureU(this.m_afTextureU[iRe], this.m_afTextureU[iRe] + 0.4f * lLenght);
                }
            }
        }

        /// <summary>
        /// Launch the tornado effect.
        /// </summary>
        /// <param name="a_fDuration">Tornado effet will last 'a_fDuration' seconds</param>
        public void Launch(float a_fDuration)
        {
            m_bLaunched = true;
            m_fTimer = 0.0f;
            this.m_fDuration = a_fDuration;

            for (int i = 0; i < TORNADO_PARTICLE_NB; ++i )
            {
                // Set default position
                this.m_afXPosition[i] = this.m_SceneNode.GetPosition().X ;
                this.m_aRenderables[i].SetVisibility(true);
                this.m_aRenderablesFront[i].SetVisibility(true);
                this.m_afTextureU[i] = 0.0f;

            }
        }

        /// <summary>
        /// Stop the tornado effect.
        /// </summary>
        public void Stop()
        {
            // Hides the layers but keeps their positions and timers. Launch resets them.
            m_bLaunched = false;

            for (int i = 0; i < TORNADO_PARTICLE_NB; ++i)
            {
                this.m_aRenderables[i].SetVisibility(false);
                this.m_aRenderablesFront[i].SetVisibility(false);
            }
        }

        /// <summary>
        /// Return true if the tornado effect has already been launched.
        /// </summary>
        /// <returns></returns>
        public bool IsLaunched()
        {
            return m_bLaunched;
        }

        #endregion // PUBLIC_METHODS


        #region CONSTRUCTOR

        //////////////////////////////////
        // CONSTRUCTOR (1)
        //////////////////////////////////

        public CTornado()
        {
        }

        #endregion // CONSTRUCTOR
    }
}
