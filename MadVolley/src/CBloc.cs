/*
 * Implements a breakable block. It draws a textured square at its scene node, registers a round
 * collision form with the collision service, and loses one life each time a ball's form touches
 * it. Start reads the scene node position and the base color chosen by SetLife, so both should be
 * set before it. After each hit the block fades back in from transparent, and its form stays
 * asleep until Update finishes that fade. At zero life it hides itself, calls the owner's
 * BlocDestroyed and fires a particle burst aimed away from the ball.
 */
using System;

using SoulEngine.Core;
using SoulEngine.Graphic;
using SoulEngine.Services;
using SoulEngine.Tools;
using SoulEngine.Game;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MadVolley
{
    public class CBloc : IUpdatable, IOwner, IObjectMovable, IUnloadable, IAudioEmitter
    {
        /// <summary>
        /// Radius of the collision circle; the drawn quad and the debris particle use twice this,
        /// so both are 0.66 units wide and match the circle.
        /// </summary>
        protected const float ARKANOID_RADIUS = 0.33f;

        protected CSceneNode m_SceneNode;
        protected CRenderable3D m_Renderable;
        protected bool m_bIsAlive;

        /// <summary>
        /// Hits left before destruction; at 1 or less the block is white, above 1 it takes a bluish
        /// tint.
        /// </summary>
        protected int m_iCurrentLife;

        protected CParticleEmitter m_Particles;

        protected IBlocOwner m_Owner;
        /// <summary>
        /// Kept as a float from 0 to 255 so that small per-frame increments add up before the byte
        /// cast in Update.
        /// </summary>
        protected float m_fCurrentAlpha;
        protected Color m_BaseColor;

        protected CRound m_Round = new CRound();

        protected CSoundInstance m_SoundHit;

        protected Texture2D m_Texture;

        public CBloc(IBlocOwner a_Owner, Texture2D a_Texture)
        {
            this.m_Owner = a_Owner;
            this.m_Texture = a_Texture;
        }

        /// <summary>
        /// Recomputes the color right away; for example SetLife(2) gives the tinted color, and the
        /// first ball hit drops life to 1 and turns the block white.
        /// </summary>
        public void SetLife(int a_iLife)
        {
            m_iCurrentLife = a_iLife;
            InitBaseColor();
        }

        protected void InitBaseColor()
        {
            if (m_iCurrentLife <= 1)
            {
                m_BaseColor = new Color(255, 255, 255, 255);
            }
            else
            {
                m_BaseColor = new Color(150, 150, 200, 255);
            }
        }

        #region overrides

        public void Start()
        {
            m_Renderable = CGame.m_GraphicManager.Create3DRectangle(ARKANOID_RADIUS * 2, ARKANOID_RADIUS * 2, m_SceneNode, m_Texture);
            m_Renderable.SetColor(m_BaseColor);
            m_Renderable.SetVisibility(true);

            // Form type and collide-with type are both 1, and the block owns the form so that the
            // collision list can be matched back to it.
            CYellowPages.GetServiceCollision().RegisterFormDynamic(m_Round);
            m_Round.SetOwner(this);
            m_Round.SetFormType(1);
            m_Round.SetFormCollideWithType(1);
            m_Round.SetAwake(true);

            // The circle is centred on the node's X and Y; Z is not used by the 2D form.
            m_Round.m_fRadius = ARKANOID_RADIUS;
            m_Round.m_v2Position.X = m_SceneNode.GetPosition().X;
            m_Round.m_v2Position.Y = m_SceneNode.GetPosition().Y;

            m_bIsAlive = true;

            // Configures a one-particle burst the size of the block, launched at speed 3 and
            // pulled down at -10, fading from the base color to alpha 0 within 0.5 s while its
            // spin slows from 2 to 0.5.
            m_Particles = CGame.m_FXManager.CreateParticleEmitter(1, CGame.m_SceneTree, "Sprites/FX/Bloc");
            CParticleEmitterSettings lSettings = m_Particles.GetSettings();
            lSettings.cInitialColor = m_BaseColor;
            lSettings.cFinalColor = m_BaseColor;
            lSettings.cFinalColor.A = 0;

            lSettings.iNbParticle = 1;
            lSettings.fEmittionGape = 0.1f;

            lSettings.fMaxLife = 0.5f;

            lSettings.v3InitialDir = new Vector3(0, 1, 0);
            lSettings.v3InitialDirBias = new Vector3(0, 0, 0);

            lSettings.fInitialSpeed = 3;

            lSettings.v3InitialAcc = new Vector3(0, -10, 0);
            lSettings.v2InitialSize = new Vector2(ARKANOID_RADIUS * 2, ARKANOID_RADIUS * 2);
            lSettings.v2FinalSize = new Vector2(ARKANOID_RADIUS * 2, ARKANOID_RADIUS * 2);
            lSettings.v3EmissionBox = new Vector3(0, 0, 0);

            lSettings.fInitialRotationSpeed = 2;
            lSettings.fFinalRotationSpeed = 0.5f;

            // Fully opaque at start, so Update runs no fade until the first hit.
            m_fCurrentAlpha = 255;

            m_SoundHit = new CSoundInstance(CGame.m_ContentManager.GetSound(EContentSound.BlocHit), this);
        }

        public void Update(CTimeManager a_Time)
        {
            if (m_bIsAlive)
            {
                if (m_fCurrentAlpha < 255)
                {
                    // 400 alpha per second, so a fade from 0 to 255 takes about 0.64 s; the clamp
                    // then wakes the form again, letting the ball hit once more.
                    m_fCurrentAlpha += a_Time.m_fDeltaTime * 400;
                    if (m_fCurrentAlpha >= 255)
                    {
                        m_fCurrentAlpha = 255;
                        m_Round.SetAwake(true);
                    }
                }

                // Applied every frame, so a base color changed by a hit shows at once with the
                // current alpha.
                Color lColor = m_BaseColor;
                lColor.A = (byte)m_fCurrentAlpha;
                m_Renderable.SetColor(lColor);
            }
        }

        public void Stop()
        {
        }

        public void Pause()
        {
        }

        public void Resume()
        {
        }

        /// <summary>
        /// For each entry, the form that is not m_Round is taken as the other one, and only forms
        /// owned by a CBall count. Each ball entry in one list costs one life, so two entries cost
        /// two.
        /// </summary>
        public void ManageCollision(CCollisionList a_ColList, bool a_bDynamic)
        {
            CCollisionList lColList = a_ColList;
            if (lColList.Count > 0)
            {
                foreach (ICollision lCol in lColList)
                {
                    CCollision2D lDetails = (CCollision2D)lCol;

                    CCollisionParameters lParameters;
                    lDetails.ComputeCollisionParameters(out lParameters);

                    CCollisionParameters2D lParametersTyped = (CCollisionParameters2D)lParameters;

                    IForm lOtherForm;
                    if (lDetails.GetFormFirst() == m_Round)
                    {
                        lOtherForm = lDetails.GetFormSecond();
                    }
                    else
                    {
                        lOtherForm = lDetails.GetFormFirst();
                    }

                    if (lOtherForm.GetOwner() is CBall)
                    {
                        m_SoundHit.Play();

                        --m_iCurrentLife;
                        InitBaseColor();

                        // Restarts the fade-in and puts the form to sleep until Update completes
                        // it.
                        m_fCurrentAlpha = 0;
                        m_Round.SetAwake(false);

                        if (m_iCurrentLife <= 0)
                        {
                            // SetIsAlive(false) hides the quad, sleeps the form and zeroes alpha;
                            // the owner is told before the burst is set up.
                            SetIsAlive(false);
                            m_Owner.BlocDestroyed(this);

                            // Vector from ball to block, not normalized; for a block at (2,3) and
                            // a ball at (2,1) the debris starts along (0,2,0), away from the ball.
                            Vector2 lDirBloc = m_Round.GetPosition();
                            lDirBloc -= ((CBall)lOtherForm.GetOwner()).GetPosition();

                            CParticleEmitterSettings lSettings = m_Particles.GetSettings();
                            lSettings.cInitialColor = m_BaseColor;
                            lSettings.cFinalColor = m_BaseColor;
                            lSettings.cFinalColor.A = 0;
                            lSettings.v3InitialDir = new Vector3(lDirBloc.X, lDirBloc.Y, 0);

                            // Each axis of the world matrix is normalized to drop scale while
                            // keeping rotation and translation, so the impulse happens at the
                            // block with unit axes.
                            Matrix lMatrix = m_Renderable.GetSceneNode().GetMatrixWorld();
                            Vector3 lUnitVector = lMatrix.Left;
                            lMatrix.Left = Vector3.Normalize(lUnitVector);
                            lUnitVector = lMatrix.Up;
                            lMatrix.Up = Vector3.Normalize(lUnitVector);
                            lUnitVector = lMatrix.Forward;
                            lMatrix.Forward = Vector3.Normalize(lUnitVector);

                            m_Particles.Impulse(lMatrix);
                        }
                    }
                }
            }
        }

        public CSceneNode GetSceneNode()
        {
            return m_SceneNode;
        }

        public void SetSceneNode(CSceneNode a_SceneNode)
        {
            m_SceneNode = a_SceneNode;
        }

        public void Unload()
        {
            m_SoundHit.Unload();
            m_Renderable.Unload();

            CServiceCollision lServiceCollision = CYellowPages.GetServiceCollision();
            lServiceCollision.UnregisterFormDynamic(m_Round);

            CGame.m_GameMgr.UnregisterUpdatable(this);

            m_Particles.Unload();
        }

        /// <summary>
        /// The sound position is the collision centre with Z set to 0.
        /// </summary>
        public Vector3 GetAudioEmitterPosition()
        {
            Vector3 lPosition = Vector3.Zero;
            lPosition.X = m_Round.m_v2Position.X;
            lPosition.Y = m_Round.m_v2Position.Y;
            lPosition.Z = 0;

            return lPosition;
        }


        /// <summary>
        /// Fixed orientation: facing +Z, with +Y as up in GetAudioEmitterUp.
        /// </summary>
        public Vector3 GetAudioEmitterAt()
        {
            Vector3 lResult = Vector3.Zero;
            lResult.X = 0;
            lResult.Y = 0;
            lResult.Z = 1;

            return lResult;
        }

        public Vector3 GetAudioEmitterUp()
        {
            Vector3 lResult = Vector3.Zero;
            lResult.X = 0;
            lResult.Y = 1;
            lResult.Z = 0;

            return lResult;
        }

        public Vector3 GetAudioEmitterVelocity()
        {
            Vector3 lResult = Vector3.Zero;
            lResult.X = 0;
            lResult.Y = 0;
            lResult.Z = 1;

            return lResult;
        }

        public bool IsAlive()
        {
            return m_bIsAlive;
        }

        /// <summary>
        /// Alpha always resets to 0 and the color to white. Reviving with true therefore starts a
        /// fade-in from transparent, Update brings back the base color, and the form wakes only
        /// when that fade completes.
        /// </summary>
        public void SetIsAlive(bool a_bIsAlive)
        {
            m_bIsAlive = a_bIsAlive;
            m_Renderable.SetVisibility(m_bIsAlive);
            if (!m_bIsAlive)
            {
                m_Round.SetAwake(false);
            }
            m_fCurrentAlpha = 0;

            Color lColor = Color.White;
            lColor.A = (byte)m_fCurrentAlpha;
            m_Renderable.SetColor(lColor);
        }
        #endregion
    }
}
