/*
 * Simulates one particle of an emitter. LaunchParticle draws randomized start values from a
 * CParticleEmitterSettings, expressed in the frame of the given matrix, and shows the rectangle.
 * Each Update applies drag and acceleration to the velocity and turns the particle's facing in the
 * XY plane. It also blends size, color and spin rate linearly from start to end values over the
 * particle's life, then pushes the result to the scene node as a matrix. The particle hides itself
 * once its life runs out, and ApplyNewAcceleration and TimedParticleKill adjust a particle already
 * in flight.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoulEngine.Core;
using SoulEngine.Tools;

namespace SoulEngine.Graphic
{
    public class CParticle : IObjectMovable, IUnloadable
    {
        protected CSceneNode m_SceneNode;
        protected CRenderable3D m_Renderable;

        protected Vector3 m_v3Position = Vector3.Zero;
        /// <summary>
        /// Facing direction. Update keeps it a unit vector in the XY plane, and it becomes the
        /// matrix Up axis.
        /// </summary>
        protected Vector3 m_v3At = Vector3.UnitZ;
        protected Vector3 m_v3Size = Vector3.One;

        protected Vector3 m_v3Speed = Vector3.Zero;
        protected Vector3 m_v3Acc = Vector3.Zero;

        protected Vector2 m_v2InitialSize = Vector2.One;
        protected Vector2 m_v2FinalSize = Vector2.One;

        protected Color m_cInitialColor = Color.White;
        protected Color m_cFinalColor = Color.White;

        protected float m_fTimer;
        protected float m_fMaxLife;
        protected float m_fViscosity;

        protected float m_fInitialRotationSpeed;
        protected float m_fFinalRotationSpeed;

        protected bool m_bLaunched;

        public CSceneNode GetSceneNode()
        {
            return m_SceneNode;
        }
        public void SetSceneNode(CSceneNode a_SceneNode)
        {
            m_SceneNode = a_SceneNode;
        }
        /// <summary>
        /// The particle attaches itself to a new child node of a_SceneTree, and the rectangle stays
        /// hidden until LaunchParticle.
        /// </summary>
        public void Initialize(CSceneTree a_SceneTree, Texture2D a_Texture)
        {
            CSceneNode SceneNodeChild = new CSceneNode();
            SceneNodeChild.AttachObjectMovable(this);
            SceneNodeChild.SetPosition(new Vector3(0,0,0));
            SceneNodeChild.SetScale(1.0f);
            a_SceneTree.AttachChild(SceneNodeChild);

            // The rectangle is bound to m_SceneNode, not to the local node, so m_SceneNode must
            // already be set when this line runs.
            m_Renderable = CGraphicManager.GetInstance().Create3DRectangle(1,1, m_SceneNode, a_Texture);

            m_Renderable.SetVisibility(false);
            m_Renderable.SetPriority(EGraphicPriority.Particle);
        }
        public CRenderable3D GetRenderable()
        {
            return m_Renderable;
        }
        public void Unload()
        {
            m_Renderable.Unload();
        }

        public Vector3 GetPosition()
        {
            return m_v3Position;
        }
        public Vector3 GetAt()
        {
            return m_v3At;
        }
        public Vector3 GetUp()
        {
            // Perpendicular to the facing within the XY plane: a facing of (1,0,0) gives (0,1,0).
            Vector3 v3Up = Vector3.Cross(Vector3.UnitZ, m_v3At);

            return v3Up;
        }
        public void SetPosition(Vector3 v3Pos)
        {
            m_v3Position = v3Pos;
        }
        public void SetAt(Vector3 v3At)
        {
            m_v3At = v3At;
        }
        public float GetTotalTime()
        {
            return m_fMaxLife;
        }
        public float GetCurrentTime()
        {
            return m_fTimer;
        }
        public void Update(float a_fdt)
        {
            if (m_bLaunched)
            {
                // The life test runs before the timer advances. So the first update uses a
                // coefficient of 0, and the particle hides on the update after the timer reaches
                // m_fMaxLife.
                if (m_fTimer >= m_fMaxLife)
                {
                    m_bLaunched = false;
                    m_Renderable.SetVisibility(false);
                    return;
                }
                float fCoef = m_fTimer / m_fMaxLife;
                // Drag removes viscosity × dt of the speed each update, before acceleration is
                // added. For example, a viscosity of 2 at dt 0.1 keeps 80% of the speed.
                m_v3Speed -= m_v3Speed * m_fViscosity * a_fdt;
                m_v3Speed += m_v3Acc * a_fdt;
                m_v3Position += m_v3Speed*a_fdt;

                // Spin rate is blended from initial to final. The facing is then rebuilt as a unit
                // vector from its current XY angle plus this frame's turn.
                float fCurrentSpeed = fCoef * m_fFinalRotationSpeed + (1 - fCoef) * m_fInitialRotationSpeed;
                float fCurrentAngle = CMathTools.GetXYAngle(m_v3At) + fCurrentSpeed*a_fdt;

                m_v3At.X = (float)Math.Cos(fCurrentAngle);
                m_v3At.Y = (float)Math.Sin(fCurrentAngle);
                m_v3At.Z = 0.0f;

                // Size moves linearly from initial to final, while the depth scale stays 1.
                m_v3Size.X = fCoef * m_v2FinalSize.X + (1 - fCoef) * m_v2InitialSize.X;
                m_v3Size.Y = fCoef * m_v2FinalSize.Y + (1 - fCoef) * m_v2InitialSize.Y;
                m_v3Size.Z = 1.0f;

                Color cColor = Color.White;
                // Same blend for each color channel, and the byte cast truncates.
                cColor.R = (byte)(m_cFinalColor.R*(fCoef) + m_cInitialColor.R*(1-fCoef));
                cColor.G = (byte)(m_cFinalColor.G*(fCoef) + m_cInitialColor.G*(1-fCoef));
                cColor.B = (byte)(m_cFinalColor.B*(fCoef) + m_cInitialColor.B*(1-fCoef));
                cColor.A = (byte)(m_cFinalColor.A*(fCoef) + m_cInitialColor.A*(1-fCoef));

                m_Renderable.SetColor(cColor);
                this.UpdateRenderable();

                m_fTimer += a_fdt;
            }
        }
        /// <summary>
        /// Builds the node matrix. Up is the facing scaled by height, and Right is facing × UnitZ
        /// scaled by width. Forward keeps its identity direction scaled by the Z size, and
        /// Translation is the position.
        /// </summary>
        protected void UpdateRenderable()
        {
            Matrix mMat      = Matrix.Identity;
            Vector3 v3XAxis  = Vector3.Cross(m_v3At, Vector3.UnitZ);

            mMat.Up = m_v3At;
            mMat.Right = v3XAxis;
            mMat.Right *= m_v3Size.X;
            mMat.Up *= m_v3Size.Y;
            mMat.Forward *= m_v3Size.Z;
            mMat.Translation = m_v3Position;

            m_SceneNode.SetMatrix(mMat);
        }

        public void LaunchParticle(CParticleEmitterSettings a_Settings, Matrix a_Matrix)
        {
            m_bLaunched = true;

            m_fTimer= 0.0f;
            m_Renderable.SetVisibility(true);

            m_v3Position    = a_Matrix.Translation;
            m_v3At          = a_Matrix.Up;

            // The direction is given in the matrix's frame: its X, Y and Z later map to Right, Up
            // and Forward. Each bias is scaled by a value from CRandom.GetRandomAround0.
            Vector3 v3Dir = a_Settings.v3InitialDir;

            v3Dir.X += a_Settings.v3InitialDirBias.X * CRandom.GetRandomAround0();  
            v3Dir.Y += a_Settings.v3InitialDirBias.Y * CRandom.GetRandomAround0(); 
            v3Dir.Z += a_Settings.v3InitialDirBias.Z * CRandom.GetRandomAround0(); 

            // A direction that randomizes to exactly zero falls back to UnitY, which maps to the
            // matrix Up axis. This way, normalizing never divides by zero.
            if (v3Dir != Vector3.Zero)
            {
                v3Dir.Normalize();
            }
            else
            {
                v3Dir = Vector3.UnitY;
            }
            v3Dir *= a_Settings.fInitialSpeed + a_Settings.fInitialSpeedBias * CRandom.GetRandomAround0();

            m_v3Speed = a_Matrix.Forward * v3Dir.Z + a_Matrix.Right*v3Dir.X + a_Matrix.Up*v3Dir.Y;
            m_v3Acc = a_Settings.v3InitialAcc;
            m_v3Acc.X += a_Settings.v3InitialAccBias.X * CRandom.GetRandomAround0();
            m_v3Acc.Y += a_Settings.v3InitialAccBias.Y * CRandom.GetRandomAround0();
            m_v3Acc.Z += a_Settings.v3InitialAccBias.Z * CRandom.GetRandomAround0();

            m_v2InitialSize = a_Settings.v2InitialSize;
            m_v2InitialSize.X += a_Settings.v2InitialSizeBias.X * CRandom.GetRandomAround0();
            // With bSquare set, the height copies the randomized width and the Y bias is unused.
            if (a_Settings.bSquare)
            {
                m_v2InitialSize.Y = m_v2InitialSize.X;
            }
            else
            {
                m_v2InitialSize.Y += a_Settings.v2InitialSizeBias.Y * CRandom.GetRandomAround0();
            }
            // With bConstantSize set, the end size equals the start size, so the particle never
            // grows or shrinks.
            if (a_Settings.bConstantSize)
            {
                m_v2FinalSize = m_v2InitialSize;
            }
            else
            {
                m_v2FinalSize = a_Settings.v2FinalSize;
                m_v2FinalSize.X += a_Settings.v2FinalSizeBias.X * CRandom.GetRandomAround0();
                if (a_Settings.bSquare)
                {
                    m_v2FinalSize.Y = m_v2FinalSize.X;
                }
                else
                {
                    m_v2FinalSize.Y += a_Settings.v2FinalSizeBias.Y * CRandom.GetRandomAround0();
                }
            }
            m_fMaxLife      = a_Settings.fMaxLife + a_Settings.fMaxLifeBias * CRandom.GetRandomAround0();
            m_fViscosity    = a_Settings.fViscosity;

            m_cInitialColor = a_Settings.cInitialColor;
            m_cFinalColor   = a_Settings.cFinalColor;

            m_fInitialRotationSpeed = a_Settings.fInitialRotationSpeed + a_Settings.fInitialRotationSpeedBias * CRandom.GetRandomAround0();
            m_fFinalRotationSpeed = a_Settings.fFinalRotationSpeed + a_Settings.fFinalRotationSpeedBias * CRandom.GetRandomAround0();

            // Start size and color are applied now, so the particle already shows them before its
            // first Update.
            m_v3Size.X = m_v2InitialSize.X;
            m_v3Size.Y = m_v2InitialSize.Y;
            m_v3Size.Z = 1.0f;

            m_Renderable.SetColor(m_cInitialColor);
            this.UpdateRenderable();
        }
        public bool IsLaunched()
        {
            return m_bLaunched;
        }
        /// <summary>
        /// Resamples only the acceleration, with fresh random biases, and only for a particle in
        /// flight. Speed and life are untouched.
        /// </summary>
        public void ApplyNewAcceleration(CParticleEmitterSettings a_Settings)
        {
            if (m_bLaunched)
            {
                m_v3Acc = a_Settings.v3InitialAcc;

                m_v3Acc.X += a_Settings.v3InitialAccBias.X * CRandom.GetRandomAround0();
                m_v3Acc.Y += a_Settings.v3InitialAccBias.Y * CRandom.GetRandomAround0();
                m_v3Acc.Z += a_Settings.v3InitialAccBias.Z * CRandom.GetRandomAround0();
            }
        }
        /// <summary>
        /// Shortens the remaining life to a_fTime. A value of 0 hides the particle at once.
        /// Otherwise, if more than a_fTime remains, the current blended size and color become the
        /// new start values and the timer restarts with a_fTime as the life. With a life of 4, a
        /// timer of 1 and an a_fTime of 1, the start values become the 25% blend and the particle
        /// reaches its end values 1 second later. If a_fTime or less remains, nothing changes.
        /// </summary>
        public void TimedParticleKill(float a_fTime)
        {
            if (m_bLaunched)
            {
                if (a_fTime == 0.0f)
                {
                    m_bLaunched = false;
                    m_Renderable.SetVisibility(false);
                    return;
                }
                if (m_fTimer < m_fMaxLife - a_fTime)
                {
                    float fCoef = m_fTimer / m_fMaxLife;
                    Vector2 v2NewInitialSize    = Vector2.Zero;
                    v2NewInitialSize.X = fCoef * m_v2FinalSize.X + (1 - fCoef) * m_v2InitialSize.X;
                    v2NewInitialSize.Y = fCoef * m_v2FinalSize.Y + (1 - fCoef) * m_v2InitialSize.Y;
                    m_v2InitialSize = v2NewInitialSize;
                    Color cNewInitialColor = Color.White;
                    cNewInitialColor.R = (byte)(m_cFinalColor.R * (fCoef) + m_cInitialColor.R * (1 - fCoef));
                    cNewInitialColor.G = (byte)(m_cFinalColor.G * (fCoef) + m_cInitialColor.G * (1 - fCoef));
                    cNewInitialColor.B = (byte)(m_cFinalColor.B * (fCoef) + m_cInitialColor.B * (1 - fCoef));
                    cNewInitialColor.A = (byte)(m_cFinalColor.A * (fCoef) + m_cInitialColor.A * (1 - fCoef));
                    m_cInitialColor = cNewInitialColor;

                    m_fTimer = 0.0f;
                    m_fMaxLife = a_fTime;
                }
            }
        }
        public void SetTextureLeftToRight()
        {
            m_Renderable.SetTextureLeftToRight();
        }
        public void SetTextureRightToLeft()
        {
            m_Renderable.SetTextureRightToLeft();
        }
    }
}
