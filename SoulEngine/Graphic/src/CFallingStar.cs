/*
 * Animates one falling star: a sprite launched with an initial velocity that gravity bends along
 * Y, fading out near the end of its life and leaving a trail of shrinking, fading sprites. The
 * star works either in 3D, with rectangles on scene-tree nodes, or in 2D, with quads. Initialize
 * or Initialize2D picks the mode, and only the matching Launch or Launch2D is accepted. Update
 * moves the star and calls UpdateTrail, which ages trail points and lays new ones at a fixed
 * spacing along the path. Trail sprites come from a fixed pool reused as a ring, and Stop hides
 * the star and the whole pool.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoulEngine.Core;

namespace SoulEngine.Graphic
{
    public class CFallingStar : IObjectMovable, IUnloadable
    {
        /// <summary>
        /// Size of the trail pool. Once more points have been laid than this, the oldest slots are
        /// overwritten.
        /// </summary>
        protected const int STAR_TRAIL_LENGTH   = 100;
        /// <summary>
        /// Trail point life in seconds before being scaled by the launch duration in AddTrailPoint.
        /// </summary>
        protected const float STAR_TRAIL_DUR    = 1.2f;
        /// <summary>
        /// Final stretch, in seconds, over which the star's alpha drops from 255 to 0.
        /// </summary>
        protected const float STAR_DISAPPEAR_DUR= 0.5f;
        protected const float STAR_SIZE         = 0.2f;
        protected const float STAR_INITIAL_SPEED= 9.0f;
        protected const float STAR_GRAVITY      = 0.5f;

        protected const float STAR_SIZE_2D          = 0.02f;
        protected const float STAR_INITIAL_SPEED_2D = 1.3f;
        protected const float STAR_GRAVITY_2D       = 0.05f;

        protected CSceneNode m_SceneNode;
        protected CRenderable3D m_Renderable;
        protected CRenderable3D[] m_aTrail;
        /// <summary>
        /// Remaining life of each trail slot. A value of 0 marks a slot that UpdateTrail skips.
        /// </summary>
        protected float[] m_afTrailTimer = new float[STAR_TRAIL_LENGTH];

        protected CRenderable2DQuad m_2DRenderable;
        protected CRenderable2DQuad[] m_a2DTrail;

        protected int m_iTrailIndex;

        protected bool m_bLaunched;

        protected float m_fTimer;
        protected float m_fDuration;
        protected float m_fGravity;
        
        protected Vector3 m_v3Speed;
        protected Vector3 m_v3Pos;

        protected float m_fTrailStep;
        /// <summary>
        /// Path length not yet turned into trail points. It carries over between updates.
        /// </summary>
        protected float m_fTrailOffset;
        /// <summary>
        /// Position of the last trail point laid. New points are stepped forward from here.
        /// </summary>
        protected Vector3 m_v3TrailPos;

        protected bool m_b2D;

        protected Color m_cColor;
        protected Vector2 m_v2Size;

        /// <summary>
        /// Sets up 3D mode. The star and each of the 100 trail sprites get their own child node in
        /// a_SceneTree, and all start hidden.
        /// </summary>
        public void Initialize(CSceneTree a_SceneTree, string a_strTexture, string a_strTextureTrail, float a_fSizeCoef)
        {
            m_b2D = false;

            Texture2D Star  = CGraphicManager.GetInstance().GetContentManager().Load<Texture2D>(a_strTexture);
            Texture2D Trail = CGraphicManager.GetInstance().GetContentManager().Load<Texture2D>(a_strTextureTrail); 

            CSceneNode SceneNodeChild = new CSceneNode();
            SceneNodeChild.SetPosition(new Vector3(0,0,0));
            SceneNodeChild.SetScale(1.0f);
            a_SceneTree.AttachChild(SceneNodeChild);
            SetSceneNode(SceneNodeChild);

            // White with red and green lowered to 230, a slight blue tint shared by the star and
            // its trail.
            m_cColor            = Color.White;
            m_cColor.R          = 230;
            m_cColor.G          = 230;

            // With a_fSizeCoef at 1, the trail sprites are 0.2 wide and the star, drawn 10%
            // larger, is 0.22.
            m_v2Size            = new Vector2(STAR_SIZE * a_fSizeCoef);
            m_Renderable        = CGraphicManager.GetInstance().Create3DRectangle(1.1f*m_v2Size.X, 1.1f*m_v2Size.Y, SceneNodeChild, Star);
            m_Renderable.SetPriority(EGraphicPriority.Particle);
            m_Renderable.SetVisibility(false);
            m_Renderable.SetColor(m_cColor);

            m_aTrail = new CRenderable3D[STAR_TRAIL_LENGTH];
            for (int i = 0; i < STAR_TRAIL_LENGTH; i++)
            {
                CSceneNode SceneNodeTrail   = new CSceneNode();
                SceneNodeTrail.SetPosition(new Vector3(0,0,0));
                SceneNodeTrail.SetScale(1.0f);
                a_SceneTree.AttachChild(SceneNodeTrail);
                m_aTrail[i] = CGraphicManager.GetInstance().Create3DRectangle(m_v2Size.X, m_v2Size.Y, SceneNodeTrail, Trail);
                m_aTrail[i].SetPriority(EGraphicPriority.Particle);
                m_aTrail[i].SetVisibility(false);
                m_aTrail[i].SetColor(m_cColor);
            }

            m_fTrailStep = 0.03f * a_fSizeCoef;
        }
        
        public void Initialize2D(string a_strTexture, string a_strTextureTrail, float a_fSizeCoef, float a_fLayerDepth, float a_fScreenRatio)
        {
            m_b2D               = true;

            Texture2D Star      = CGraphicManager.GetInstance().GetContentManager().Load<Texture2D>(a_strTexture);
            Texture2D Trail     = CGraphicManager.GetInstance().GetContentManager().Load<Texture2D>(a_strTextureTrail);

            m_cColor            = Color.White;
            m_cColor.R          = 230;
            m_cColor.G          = 230;

            Vector2 v2Pos       = new Vector2(0.0f,0.0f);

            // Height is the width times a_fScreenRatio. With a coefficient of 1 and a ratio of
            // 1.5, the quad is 0.02 by 0.03.
            m_v2Size            = new Vector2(STAR_SIZE_2D * a_fSizeCoef, STAR_SIZE_2D * a_fSizeCoef * a_fScreenRatio);
            m_2DRenderable      = CGraphicManager.GetInstance().Create2DQuad(v2Pos, m_v2Size*1.1f, Star);
            m_2DRenderable.SetVisibility(false);
            m_2DRenderable.SetColor(m_cColor);
            m_2DRenderable.SetLayerDepth(a_fLayerDepth);

            m_a2DTrail          = new CRenderable2DQuad[STAR_TRAIL_LENGTH];
            for (int i = 0; i < STAR_TRAIL_LENGTH; i++)
            {
                m_a2DTrail[i]   = CGraphicManager.GetInstance().Create2DQuad(v2Pos, m_v2Size, Trail);
                m_a2DTrail[i].SetVisibility(false);
                m_a2DTrail[i].SetColor(m_cColor);
                m_a2DTrail[i].SetLayerDepth(a_fLayerDepth-0.001f);
            }

            // Spacing is 30% of the quad width, so 0.006 for a quad 0.02 wide.
            m_fTrailStep        = m_v2Size.X * 0.3f;
        }
        public CSceneNode GetSceneNode()
        {
            return m_SceneNode;
        }
        public void SetSceneNode(CSceneNode a_SceneNode)
        {
            m_SceneNode = a_SceneNode;
        }
        /// <summary>
        /// Only the renderables of the mode chosen at initialization are unloaded, since the other
        /// set was never created.
        /// </summary>
        public void Unload()
        {
            if (m_b2D)
            {
                m_2DRenderable.Unload();
                for (int i = 0; i < STAR_TRAIL_LENGTH; i++)
                {
                    m_a2DTrail[i].Unload();
                }
                return;
            }
            m_Renderable.Unload();
            for (int i = 0; i < STAR_TRAIL_LENGTH; i++)
            {
                m_aTrail[i].Unload();
            }
        }
        public void Update(float a_fdt)
        {
            if (m_bLaunched)
            {
                m_fTimer += a_fdt;
                // The star ends on the first update whose timer passes m_fDuration. Stop then
                // hides every trail point too, even those with life left.
                if (m_fTimer > m_fDuration)
                {
                    Stop();
                    return;
                }
                byte cAlpha;
                // Alpha ramps down linearly over the last STAR_DISAPPEAR_DUR seconds. With a
                // 3-second duration at 2.75 s, 0.25 s remain and alpha is 255 × 0.5, truncated to
                // 127.
                if (m_fDuration-m_fTimer < STAR_DISAPPEAR_DUR)
                {
                    cAlpha = (byte)(255 * ((m_fDuration - m_fTimer) / STAR_DISAPPEAR_DUR));
                }
                else
                {
                    cAlpha = 255;
                }
                Color cColor = m_cColor;
                cColor.A = cAlpha;

                // Gravity changes the speed before the speed moves the position, so this frame's
                // position step already includes this frame's gravity.
                m_v3Speed.Y        -= m_fGravity*a_fdt;

                Vector3 v3PosOff    = m_v3Speed*a_fdt;

                m_v3Pos            += v3PosOff;

                if (m_b2D)
                {
                    Vector2 v2Pos   = new Vector2(m_v3Pos.X, m_v3Pos.Y);
                    m_2DRenderable.SetPosition(v2Pos);
                    m_2DRenderable.SetColor(cColor);
                }
                else
                {
                    m_Renderable.GetSceneNode().SetPosition(m_v3Pos);

                    m_Renderable.SetColor(cColor);
                }

                // The star's alpha is passed on so that no trail point is more opaque than the
                // star.
                UpdateTrail(a_fdt, cAlpha);
            }
        }
        /// <summary>
        /// First ages the existing trail points, shrinking and fading each over its life. Then it
        /// lays new points between the last trail point and the star's current position.
        /// </summary>
        protected void UpdateTrail(float a_fdt, byte a_bAlpha)
        {
            for (int i = 0; i < STAR_TRAIL_LENGTH; i++)
            {
                if (m_afTrailTimer[i] > 0)
                {
                    // Each point counts down from STAR_TRAIL_DUR*m_fDuration and its fraction
                    // divides by the same life, so a point starts at full scale.
                    m_afTrailTimer[i]   -= a_fdt;
                    // An expired slot is clamped to 0 and hidden, so later passes skip it until
                    // AddTrailPoint reuses it.
                    if (m_afTrailTimer[i] <= 0)
                    {
                        m_afTrailTimer[i]   = 0;
                        if (m_b2D)
                        {
                            m_a2DTrail[i].SetVisibility(false);
                        }
                        else
                        {
                            m_aTrail[i].SetVisibility(false);
                        }
                        continue;
                    }
                    // Scale follows a quarter sine of the remaining life fraction: about 1 when
                    // fresh, 0.71 at half life and 0 at the end. Points therefore shrink slowly at
                    // first and faster near the end.
                    float fCoef = (float)(Math.Sin(1.57f*(m_afTrailTimer[i]/(STAR_TRAIL_DUR*m_fDuration))));
                    Color cColor= m_cColor;
                    // Alpha falls linearly with the same fraction, giving 127 at half life, before
                    // the cap by the star's alpha.
                    cColor.A = (byte)(255.0f*m_afTrailTimer[i]/(STAR_TRAIL_DUR*m_fDuration));
                    if (cColor.A > a_bAlpha)
                    {
                        cColor.A = a_bAlpha;
                    }
                    if (m_b2D)
                    {
                        m_a2DTrail[i].SetColor(cColor);
                        m_a2DTrail[i].SetSize(m_v2Size * fCoef);
                    }
                    else
                    {
                        m_aTrail[i].SetColor(cColor);
                        // The node matrix is rebuilt from identity, with each axis scaled by fCoef
                        // and the node's current position kept.
                        Matrix mMat = Matrix.Identity;
                        mMat.Translation = m_aTrail[i].GetSceneNode().GetPosition();
                        mMat.Forward *= fCoef;
                        mMat.Up *= fCoef;
                        mMat.Right *= fCoef;
                        m_aTrail[i].GetSceneNode().SetMatrix(mMat);
                    }
                }
            }
            // Emission walks along the straight line from the last trail point toward the star,
            // one step at a time. With a step of 0.03, no carried offset and a move of 0.1, three
            // points are laid at 0.03, 0.06 and 0.09 along the line, and 0.01 carries over.
            Vector3 v3Dist = m_v3Pos - m_v3TrailPos;
            float fDist   = v3Dist.Length();
            if (fDist > 0)
            {
                v3Dist /= fDist;
                m_fTrailOffset += fDist;
                while (m_fTrailOffset > m_fTrailStep)
                {
                    m_v3TrailPos += v3Dist*m_fTrailStep;
                    this.AddTrailPoint(m_v3TrailPos);
                    m_fTrailOffset -= m_fTrailStep;
                }
            }
        }
        /// <summary>
        /// a_v3Dir is not normalized here, so its length scales the speed along with a_fSpeed and
        /// STAR_INITIAL_SPEED.
        /// </summary>
        public void Launch(float a_fDuration, Vector3 a_v3Pos, Vector3 a_v3Dir, float a_fSpeed)
        {
            if (!m_b2D)
            {
                m_bLaunched = true;
                m_fTimer = 0;
                m_fDuration = a_fDuration;
           
                m_v3Pos = a_v3Pos;
                m_v3Speed = a_v3Dir * STAR_INITIAL_SPEED * a_fSpeed;
                m_fGravity = STAR_GRAVITY;

                m_Renderable.GetSceneNode().SetPosition(m_v3Pos);
                m_Renderable.SetVisibility(true);

                InitializeTrail();
            }
            else
            {
                // Calling the 3D launch on a star set up with Initialize2D throws, rather than
                // touching renderables that do not exist.
                throw new Exception("FX 2D doit etre lancé avec Launch2D");
            }
        }
        /// <summary>
        /// 2D counterpart of Launch. Z is forced to 0, and the 2D speed and gravity constants
        /// apply.
        /// </summary>
        public void Launch2D(float a_fDuration, Vector2 a_v2Pos, Vector2 a_v2Dir, float a_fSpeed)
        {
            if (m_b2D)
            {
                m_bLaunched = true;
                m_fTimer = 0.0f;
                m_fDuration = a_fDuration;

                m_v3Pos.X = a_v2Pos.X;
                m_v3Pos.Y = a_v2Pos.Y;
                m_v3Pos.Z = 0.0f;
                m_v3Speed.X = a_v2Dir.X * STAR_INITIAL_SPEED_2D * a_fSpeed;
                m_v3Speed.Y = a_v2Dir.Y * STAR_INITIAL_SPEED_2D * a_fSpeed;
                m_v3Speed.Z = 0.0f;
                m_fGravity = STAR_GRAVITY_2D;

                m_2DRenderable.SetPosition(a_v2Pos);
                m_2DRenderable.SetVisibility(true);

                InitializeTrail();
            }
            else
            {
                throw new Exception("FX 3D doit etre lancé avec Launch");
            }
        }
        /// <summary>
        /// Clears every slot's life, resets the carried offset and lays the first point at the
        /// launch position, so emission in UpdateTrail measures from there.
        /// </summary>
        protected void InitializeTrail()
        {
            m_iTrailIndex = 0;
            for (int i = 0; i < STAR_TRAIL_LENGTH; i++)
            {
                m_afTrailTimer[i] = 0;
            }
            m_fTrailOffset = 0.0f;
            m_v3TrailPos = m_v3Pos;
            this.AddTrailPoint(m_v3TrailPos);
        }
        protected void AddTrailPoint(Vector3 a_v3TrailPos)
        {
            // A point lives 1.2 times the star's duration, so 2.4 s for a 2-second star. It can
            // outlast the star's own time, but it is hidden anyway when Stop runs.
            m_afTrailTimer[m_iTrailIndex] = STAR_TRAIL_DUR * m_fDuration;
            if (!m_b2D)
            {
                m_aTrail[m_iTrailIndex].GetSceneNode().SetPosition(a_v3TrailPos);
                m_aTrail[m_iTrailIndex].SetVisibility(true);
                m_aTrail[m_iTrailIndex].SetColor(m_cColor);
            }
            else
            {
                Vector2 v2Pos = new Vector2(a_v3TrailPos.X, a_v3TrailPos.Y);
                m_a2DTrail[m_iTrailIndex].SetPosition(v2Pos);
                m_a2DTrail[m_iTrailIndex].SetVisibility(true);
                m_a2DTrail[m_iTrailIndex].SetColor(m_cColor);
            }
            m_iTrailIndex = (m_iTrailIndex + 1) % STAR_TRAIL_LENGTH;
        }
        /// <summary>
        /// Hides the star and every trail slot of the current mode. Trail timers are left as they
        /// are and are cleared at the next launch.
        /// </summary>
        public void Stop()
        {
            m_bLaunched = false;
            if (m_b2D)
            {
                m_2DRenderable.SetVisibility(false);
                for (int i = 0; i < STAR_TRAIL_LENGTH; i++)
                {
                    m_a2DTrail[i].SetVisibility(false);
                }
            }
            else
            {
                m_Renderable.SetVisibility(false);
                for (int i = 0; i < STAR_TRAIL_LENGTH; i++)
                {
                    m_aTrail[i].SetVisibility(false);
                }
            }
        }
        public bool IsLaunched()
        {
            return m_bLaunched;
        }
    }
}
