/*
 * Simulates, collides and draws one volley ball. Start builds the ball's quad, shadow, off-screen
 * marker, particle emitters and hit sound, and registers the CRound form whose position is the
 * ball's authoritative location. Each Update advances that position in fixed 5 ms physics steps
 * unless the ball is held, not launched, or was placed by the network this frame. ManageCollision
 * then turns the form's collision list into new velocities, hero-touch bookkeeping, network
 * ball-control claims and end-of-point decisions. UpdatePositionAndOrientation turns the physics
 * state into the displayed transform, smoothing toward it when another machine controls the ball.
 * SetSceneNode must be called before Start, and ReInit resets per-point state.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoulEngine.Core;
using SoulEngine.Graphic;
using SoulEngine.Game;
using SoulEngine.Services;
using SoulEngine.Tools;
using System;

namespace MadVolley
{
    /// <summary>
    /// Ball entity. Its physics live in m_Round (position, radius, last move) plus m_v2Velocity,
    /// and every visual is rebuilt from them in UpdatePositionAndOrientation.
    /// </summary>
    public class CBall : IUpdatable, IOwner, IObjectMovable, IUnloadable, IAudioEmitter
    {
        /// <summary>
        /// Node supplied through SetSceneNode. Start attaches the ball quad to it, and
        /// UpdatePositionAndOrientation and SmoothPosition read and write it, so it must be set
        /// before Start.
        /// </summary>
        protected CSceneNode m_SceneNode;
        protected CRenderable3D m_Renderable;
        protected CRenderable3D m_RenderableShadow;
        protected CRenderable3D m_RenderablePoint;
        protected CParticleEmitter m_ParticleSpeed;
        protected CParticleEmitter m_ParticleTrail;
        /// <summary>
        /// Request flag for the speed effect. UpdateTrailParticle clears it whenever speed is at
        /// most 12 or time is stopped, so ActivateSpeedParticles must re-arm it for each fast shot.
        /// </summary>
        protected bool m_bSpeedParticle;

        /// <summary>
        /// Spin angle accumulated from horizontal velocity and combined with the squash angle to
        /// orient the ball quad.
        /// </summary>
        protected float m_fCurrentAngle;

        /// <summary>
        /// Copied into m_Round in Start and passed to ComputeShadowPos.
        /// </summary>
        public const float RADIUS = .45f;
        /// <summary>
        /// Used twice: as the offset below wall height for the off-screen marker, and as the
        /// minimum normalized impact strength that plays the wall sound.
        /// </summary>
        protected const float POINT_RADIUS = .2f;

        /// <summary>
        /// Every hero hit yields a speed clamped between MIN_IMPULSE_SPEED (11) and this value
        /// (12); the speed effect also needs the ball faster than this.
        /// </summary>
        protected const float MAX_IMPULSE_SPEED = 12;
        protected const float MIN_IMPULSE_SPEED = 11;

        /// <summary>
        /// Besides damping the previous speed when a hero moves against the ball, 0.9 is the side
        /// length of the ball and shadow quads and the starting size of both particle emitters.
        /// </summary>
        protected const float BALL_REBOUND_COEF = .9f;
        /// <summary>
        /// Multiplies the hero's speed component along the collision normal when a launched ball is
        /// hit.
        /// </summary>
        protected const float BALL_HERO_SPEED_COEF = 1.3f;
        /// <summary>
        /// Multiplier on the ball's previous speed in a hero hit; at 1 it leaves that speed
        /// unchanged.
        /// </summary>
        protected const float BALL_BALL_SPEED_COEF = 1f;
        /// <summary>
        /// 0.3 scales hero speed on a serve, sets the deepest squash (ratio 1 - 0.3), keeps 0.3 of
        /// the velocity on a top-border bounce, and is the minimum shadow alpha.
        /// </summary>
        protected const float BALL_HERO_LAUNCH_COEF = 0.3f;
        /// <summary>
        /// The spin angle changes by -0.5 times the horizontal velocity per second, so a ball
        /// moving right turns the other way.
        /// </summary>
        protected const float BALL_ROTATION_COEF = - 0.5f;
        /// <summary>
        /// Weight of the reflected velocity when the ball strikes a round border from its top.
        /// </summary>
        protected const float BALL_REBOUND_ENDOFPOINT_COEF = .7f;

        /// <summary>
        /// Replaces the field gravity while the game manager reports end of point.
        /// </summary>
        protected const float ENDOFPOINT_GRAVITY = 15;

        /// <summary>
        /// Seconds a hero stays the remembered toucher; the same 0.1 is also the vertical margin in
        /// round-border tests and is passed to ComputeShadowPos.
        /// </summary>
        protected const float BALL_COLLISION_TIMER = 0.1f;

        /// <summary>
        /// Highest displayed speed in SmoothPosition: 40 units per second, about 0.67 units per
        /// frame at 60 frames per second.
        /// </summary>
        protected const float BALL_SMOOTH = 40;
        /// <summary>
        /// Base stick time; each use adds the network latency to it.
        /// </summary>
        protected const float BALL_STICK_ONLINE_PLAYER_TIMER = 0.15f;

        /// <summary>
        /// Collision form. m_v2Position is the physics position and m_v2Move the last frame's
        /// displacement, which the border tests in ManageCollision read.
        /// </summary>
        protected CRound m_Round = new CRound();
        protected Vector2 m_v2Velocity = Vector2.Zero;
        /// <summary>
        /// Velocity snapshot taken at the end of Update; other balls read it in ManageCollision so
        /// a ball-to-ball push uses the velocity from before this frame's responses.
        /// </summary>
        protected Vector2 m_v2VelocityBeforeCol = Vector2.Zero;
        /// <summary>
        /// Position before the current integration or network placement; interpenetration
        /// correction rebuilds the form's move from it.
        /// </summary>
        protected Vector2 m_v2PreviousPos = Vector2.Zero;
        /// <summary>
        /// Extra acceleration added to gravity in every physics step.
        /// </summary>
        protected Vector2 m_v2ExternForce = Vector2.Zero;
        /// <summary>
        /// Until set by a hero or snow-field collision, DistantCollision or SetLaunched, Update
        /// does not integrate and the ball stays where it was placed.
        /// </summary>
        protected bool m_bLaunched;
        /// <summary>
        /// Owner holding the ball. While set, Update does not integrate and ManageCollision makes
        /// no response.
        /// </summary>
        protected IOwner m_ExternController;

        /// <summary>
        /// Last hero to touch the ball. It is cleared when the collision timer runs out during a
        /// dynamic pass with no collisions.
        /// </summary>
        protected CHero m_PreviousCollisionOwner;

        /// <summary>
        /// Squash state: angle of the squash axis, the axis itself, and the scale, where 1 means
        /// undeformed.
        /// </summary>
        protected float m_fScaleAngle;
        protected Vector3 m_v3ScaleVector = Vector3.Up;
        protected float m_fScaleValue = 1f;

        /// <summary>
        /// Default field gravity, replaced by the field's value in Start.
        /// </summary>
        protected float m_fGravity = 12;

        protected CSoundInstance m_SoundHit;

        /// <summary>
        /// Z coordinate used for the displayed position; physics stays 2D.
        /// </summary>
        protected float m_fBallZPosition;
        /// <summary>
        /// Counts down from 0.1 s after each hero contact; while positive, m_PreviousCollisionOwner
        /// is kept.
        /// </summary>
        protected float m_fCollisionTimer;
        /// <summary>
        /// Carries simulated time shorter than one 5 ms step over to the next frame.
        /// </summary>
        protected float m_fDynamicDeltaTime;

        /// <summary>
        /// Reset to zero at the start of every Update and returned by GetEntityTouched.
        /// </summary>
        protected int m_i32EntityTouched;
        protected int m_i32HeroHitBallIndex;
        /// <summary>
        /// Set when the ground form is hit; the ground check at the end of ManageCollision consumes
        /// it once the ball is not sticking and its controller is local.
        /// </summary>
        protected bool m_bGroundTouched;

        /// <summary>
        /// Position and velocity captured at the start of ManageCollision, before any response, and
        /// exposed through GetPositionOnline and GetVelocityOnline.
        /// </summary>
        protected Vector2 m_v2BallPosOnline;
        protected Vector2 m_v2BallVelOnline;

        /// <summary>
        /// Stick state: when a remote hero touches the ball, the display holds at its current world
        /// position until the stick timer ends, then smooths back to the physics position for the
        /// smooth timer.
        /// </summary>
        protected bool m_bStickOnOnlinePlayer;
        protected Vector2 m_v2OnlinePlayerPos;
        protected float m_fStickOnOnlinePlayerTimer;
        protected float m_fSmoothToNormalPosTimer;

        /// <summary>
        /// Set by SetPositionOnline so that the next Update skips integration; Update clears it at
        /// its end.
        /// </summary>
        protected bool m_bSetPositionThisFrame;

        /// <summary>
        /// Time of the last ReInit; on clients it is shifted by the average client-server delta.
        /// </summary>
        protected DateTime m_DateLastReinit;

        #region IUpdatable

        /// <summary>
        /// Builds every visual and the collision form, then puts the ball at a fixed starting
        /// point, stopped and unlaunched. It needs m_SceneNode and CGame.m_CurrentField to be
        /// ready.
        /// </summary>
        public void Start()
        {
            // Field-specific ball texture on a 0.9 by 0.9 quad attached to the ball's own node.
            Texture2D texture = CGame.m_CurrentField.GetBallTexture();

            m_Renderable = CGame.m_GraphicManager.Create3DRectangle(
                BALL_REBOUND_COEF,
                BALL_REBOUND_COEF,
                m_SceneNode,
                texture
                );

            // The field's gravity overrides the default of 12.
            m_fGravity = CGame.m_CurrentField.GetBallGravity();

            // The shadow node sits under the scene tree root, not under the ball node, so its
            // matrix is set on its own each frame; its Z of -0.09 keeps it behind the ball.
            CSceneNode shadowSceneNode = new CSceneNode();
            shadowSceneNode.SetPosition(new Vector3(0, 0, -0.09f));
            shadowSceneNode.SetScale(1);
            CGame.m_SceneTree.AttachChild(shadowSceneNode);

            m_RenderableShadow = CGame.m_GraphicManager.Create3DRectangle(
                BALL_REBOUND_COEF,
                BALL_REBOUND_COEF,
                shadowSceneNode,
                "Sprites/Ball/Shadow");
            m_RenderableShadow.SetPriority(EGraphicPriority.Shadow);

            // Separate node for the marker shown when the ball is above wall height.
            CSceneNode pointSceneNode = new CSceneNode();
            pointSceneNode.SetPosition(new Vector3(0, 0, 0));
            pointSceneNode.SetScale(1);
            CGame.m_SceneTree.AttachChild(pointSceneNode);

            m_RenderablePoint = CGame.m_GraphicManager.Create3DRectangle(
                .4f,
                .4f,
                pointSceneNode,
                "Sprites/Ball/Point");

            // The round is registered as a dynamic form, with this ball as owner, so another
            // ball's ManageCollision can reach this ball through GetOwner.
            CServiceCollision collision = CYellowPages.GetServiceCollision();
            collision.RegisterFormDynamic(m_Round);
            m_Round.SetOwner(this);
            m_Round.SetFormType(1u);
            m_Round.SetFormCollideWithType(15u);

            // Speed effect: up to 50 particles, red turning yellow, living 0.3 s and shrinking
            // from 0.9 to a quarter of that.
            m_ParticleSpeed = CGame.m_FXManager.CreateParticleEmitter(50, CGame.m_SceneTree, "Sprites/FX/Particle");
            m_ParticleSpeed.SetPosition(new Vector3(0, 0, 0));
            CParticleEmitterSettings pPartSet = m_ParticleSpeed.GetSettings();

            pPartSet.fMaxLife = 0.3f;
            pPartSet.fMaxLifeBias = 0.0f;
            pPartSet.iNbParticle = 1;
            pPartSet.fEmittionGape = 0.01f;
            pPartSet.cInitialColor = Color.Red;
            pPartSet.cFinalColor = Color.Yellow;
            
            pPartSet.v3InitialDir = Vector3.Zero;
            pPartSet.v3InitialDirBias = Vector3.One;
            pPartSet.fInitialSpeed = 0.0f;
            pPartSet.fInitialSpeedBias = 0.0f;
            pPartSet.iNbParticleBias = 0;
            pPartSet.v2InitialSize = new Vector2(BALL_REBOUND_COEF, BALL_REBOUND_COEF);
            pPartSet.v2InitialSizeBias = new Vector2(0, 0);
            pPartSet.v2FinalSize = new Vector2(.25f * BALL_REBOUND_COEF, .25f * BALL_REBOUND_COEF);
            pPartSet.v3EmissionBox = new Vector3(0, 0, 0);

            // Normal trail: up to 8 white particles that fade to full transparency within 0.08 s.
            m_ParticleTrail = CGame.m_FXManager.CreateParticleEmitter(8, CGame.m_SceneTree, "Sprites/FX/Particle_Ball");
            m_ParticleTrail.SetPosition(new Vector3(0, 0, -0.01f));
            pPartSet = m_ParticleTrail.GetSettings();

            pPartSet.fMaxLife = 0.08f;
            pPartSet.fMaxLifeBias = 0.0f;
            pPartSet.iNbParticle = 1;
            pPartSet.fEmittionGape = 0.01f;
            pPartSet.cInitialColor = Color.White;
            pPartSet.cFinalColor = pPartSet.cInitialColor;
            pPartSet.cFinalColor.A = 0;
            

            pPartSet.v3InitialDir = Vector3.Zero;
            pPartSet.v3InitialDirBias = Vector3.One;
            pPartSet.fInitialSpeed = 0f;
            pPartSet.fInitialSpeedBias = 0f;
            pPartSet.iNbParticleBias = 0;
            pPartSet.v2InitialSize = new Vector2(BALL_REBOUND_COEF, BALL_REBOUND_COEF);
            pPartSet.v2InitialSizeBias = new Vector2(0.0f, 0.0f);
            // 1.5 times 0.45, so trail particles grow from 0.9 to 0.675.
            pPartSet.v2FinalSize = new Vector2(1.5f*.45f, 1.5f*.45f);
            pPartSet.v3EmissionBox = new Vector3(0, 0, 0);

            m_Round.m_fRadius = RADIUS;

            // Fixed starting position, used until ReInit, SetPosition or the network moves the
            // ball.
            m_Round.m_v2Position.X = -3.875f;
            m_Round.m_v2Position.Y = 3.9149997f;

            m_v2Velocity.X = 0;
            m_v2Velocity.Y = 0;
            m_bLaunched = false;

            m_ExternController = null;
            m_v2ExternForce = Vector2.Zero;

            m_PreviousCollisionOwner = null;

            m_bSpeedParticle = false;
            // Wall and net hit sound; the ball is its emitter, so it plays at
            // GetAudioEmitterPosition.
            m_SoundHit = new CSoundInstance(CGame.m_ContentManager.GetSound(EContentSound.Mur), this);
            m_fCollisionTimer = 0;
            m_fDynamicDeltaTime = 0.0f;

            m_bSetPositionThisFrame = false;
        }

        /// <summary>
        /// Releases the sound, the three renderables and both emitters, removes the round from
        /// collision and the ball from the update manager.
        /// </summary>
        public virtual void Unload()
        {
            m_SoundHit.Unload();
            m_Renderable.Unload();
            m_RenderableShadow.Unload();
            m_RenderablePoint.Unload();
            m_ParticleSpeed.Unload();
            m_ParticleTrail.Unload();

            CServiceCollision collision = CYellowPages.GetServiceCollision();
            collision.UnregisterFormDynamic(m_Round);
            CGame.m_GameMgr.UnregisterUpdatable(this);
        }

        /// <summary>
        /// The ball's 2D physics position at Z = 0.
        /// </summary>
        public Vector3 GetAudioEmitterPosition()
        {
            Vector3 v3Pos = Vector3.Zero;
            v3Pos.X = m_Round.m_v2Position.X;
            v3Pos.Y = m_Round.m_v2Position.Y;
            v3Pos.Z = 0;

            return v3Pos;
        }
        /// <summary>
        /// Fixed forward vector along +Z.
        /// </summary>
        public Vector3 GetAudioEmitterAt()
        {
            Vector3 v3At = Vector3.Zero;
            v3At.X = 0;
            v3At.Y = 0;
            v3At.Z = 1;
            return v3At;
        }
        /// <summary>
        /// Fixed up vector along +Y.
        /// </summary>
        public Vector3 GetAudioEmitterUp()
        {
            Vector3 v3At = Vector3.Zero;
            v3At.X = 0;
            v3At.Y = 1;
            v3At.Z = 0;
            return v3At;
        }
        /// <summary>
        /// Returns the fixed vector (0, 0, 1) whatever the ball's motion.
        /// </summary>
        public Vector3 GetAudioEmitterVelocity()
        {
            Vector3 v3At = Vector3.Zero;
            v3At.X = 0;
            v3At.Y = 0;
            v3At.Z = 1;
            return v3At;
        }

        /// <summary>
        /// Per-frame step: integrates when the ball is free, refreshes visuals in every case, then
        /// snapshots velocity for ball-to-ball collisions.
        /// </summary>
        public void Update(CTimeManager a_Time)
        {
            m_i32EntityTouched = 0;
            CNetworkManager networkMgr = CNetworkManager.GetInstance();

            // Integration needs all three: a launched ball, no holder, and no network placement
            // this frame.
            if (m_bLaunched && m_ExternController == null && !m_bSetPositionThisFrame)
            {
                m_v2PreviousPos = m_Round.m_v2Position;

                ComputeNewPosition(a_Time);

                UpdatePositionAndOrientation();

                // Stores this frame's displacement in the form; ManageCollision's border test
                // reads its Y part.
                Vector2 v2PosDiff = m_Round.m_v2Position - m_v2PreviousPos;
                m_Round.SetMove(v2PosDiff);
            }
            else
            {
                // Held, unlaunched or network-placed balls still need display smoothing, squash
                // recovery and shadow updates.
                UpdatePositionAndOrientation();
            }

            UpdateTrailParticle();

            m_v2VelocityBeforeCol = m_v2Velocity;
            
            // Network placement only blocks one frame of integration.
            m_bSetPositionThisFrame = false;
        }

        /// <summary>
        /// Places the active particle emitter at the ball's displayed position, with its right axis
        /// pointing opposite the velocity so particles trail behind.
        /// </summary>
        protected void UpdateTrailParticle()
        {
            Matrix matrix = Matrix.Identity;
            Vector3 v3View = Vector3.Zero;
            v3View.X = -m_v2Velocity.X;
            v3View.Y = -m_v2Velocity.Y;
            v3View.Z = 0;

            if (v3View != Vector3.Zero)
            {
                v3View.Normalize();
            }
            else
            {
                // A stopped ball gets a fixed direction so the matrix still has valid axes.
                v3View = Vector3.Right;
            }

            Vector3 v3Up = Vector3.Zero;
            // Rotates the view direction 90 degrees counterclockwise: a view of (1, 0) gives an up
            // of (0, 1).
            v3Up.X = -v3View.Y;
            v3Up.Y = v3View.X;
            v3Up.Z = 0;
            Vector3 v3Pos = m_Renderable.GetSceneNode().GetPosition();
            v3Pos.Z = -0.01f;

            matrix.Right = v3View;
            matrix.Up = v3Up;
            matrix.Translation = v3Pos;

            // Hero hits are clamped to 12, so the speed effect shows only once another change,
            // such as gravity on the way down, pushes the ball faster than that.
            if (m_bSpeedParticle && m_v2Velocity.Length() > MAX_IMPULSE_SPEED && !CGame.GetTimeStopped())
            {
                m_ParticleSpeed.SetMatrix(matrix);
                m_ParticleTrail.ActivateEmitter(false);
                m_ParticleSpeed.ActivateEmitter(true);
            }
            else
            {
                // The request flag is dropped here, so a later fast phase needs
                // ActivateSpeedParticles again.
                m_bSpeedParticle = false;
                m_ParticleSpeed.ActivateEmitter(false);
                m_ParticleTrail.SetMatrix(matrix);
                m_ParticleTrail.ActivateEmitter(true);
            }
        }

        /// <summary>
        /// Responds to every collision of the ball's form in one pass. A static pass (a_bDynamic
        /// false) corrects interpenetration for every entry and runs round-border tests; a dynamic
        /// pass corrects only until the first penetrating entry has been handled. Within the pass,
        /// at most one hero impulse is applied and only the first penetrating entry sets the
        /// squash.
        /// </summary>
        public void ManageCollision(CCollisionList a_ColList, bool a_bDynamic)
        {
            CCollisionList ColList = a_ColList;
            // Read once here, then re-read after InformBallCollision, which can end the point.
            bool bEndOfPoint = CGame.m_GameMgr.IsEndOfPoint();

            // Captured before any response so the network sees this frame's incoming state.
            m_v2BallPosOnline = m_Round.GetPosition();
            m_v2BallVelOnline = m_v2Velocity;

            // If the ball is controlled by an external controller, we don't do any collision
            if (m_ExternController != null)
            {
                // A held ball reacts to nothing itself; a holder of type CHeroTarzan is told about
                // the collisions instead.
                if (m_ExternController is CHeroTarzan)
                {
                    ((CHeroTarzan)m_ExternController).InformCatchedBallCollision((CCollisionList)ColList, a_bDynamic);
                }

                return;
            }

            if (ColList.Count > 0)
            {
                // Cleared only after a penetrating entry updates the squash, so it also limits
                // dynamic-pass correction.
                bool bFirst = true;
                // Ensures at most one hero impulse per call.
                bool bFirstHit = true;
                // Once set by a round-border test, every later entry in this list is skipped at
                // the owner filter.
                bool bInCollWithBottom = false;
                bool bInCollWithTop = false;
                bool bResetHitLocal = true;
                
                // collision management
                foreach (CCollision2D colTmp in ColList)
                {
                    // calculculates collision parameters
                    CCollisionParameters colParam;
                    colTmp.ComputeCollisionParameters(out colParam);
                    CCollisionParameters2D ColParam = (CCollisionParameters2D)colParam;

                    // Get the collision owner
                    IForm pOther;
                    if (colTmp.GetFormFirst() == m_Round)
                        pOther = colTmp.GetFormSecond();
                    else
                        pOther = colTmp.GetFormFirst();

                    // Avoid some collisions
                    IOwner owner = pOther.GetOwner();
                    // Monkeys and minigame-aim forms never affect the ball.
                    if (owner is CMonkey || owner is CMiniGameAim || bInCollWithBottom)
                    {
                        continue;
                    }

                    // Is Hero
                    bool isHero = owner is CHero;

                    // Online Configuration Check
                    if (isHero && CNetworkManager.GetInstance().IsWorking())
                    {
                        // Online, a hero that is not a local gamer is not simulated here. If the
                        // stick timer is still positive, the display freezes at the ball's current
                        // world position, and the entry is skipped.
                        bResetHitLocal = CGame.IsLocalGamer((int)((CHero)pOther.GetOwner()).GetHeroIndex());

                        if (!bResetHitLocal)
                        {
                            if (m_fStickOnOnlinePlayerTimer > 0)
                            {
                                m_bStickOnOnlinePlayer = true;
                                m_v2OnlinePlayerPos.X = m_SceneNode.GetPositionWorld().X;
                                m_v2OnlinePlayerPos.Y = m_SceneNode.GetPositionWorld().Y;
                            }
                            continue;
                        }

                        // A local hero's touch cancels sticking and re-arms the stick timer; with
                        // a latency of 0.05 it becomes 0.2.
                        m_bStickOnOnlinePlayer = false;
                        m_fSmoothToNormalPosTimer = 0;
                        m_fStickOnOnlinePlayerTimer = BALL_STICK_ONLINE_PLAYER_TIMER + CNetworkManager.GetInstance().GetLatency();
                    }

                    // detect collisions with borders to fix rounded corners
                    bool bPreviousWithTop = false;
                    // Round borders are tested only in the static pass.
                    if (pOther is CRound && !a_bDynamic)
                    {
                        // Ball center above the border center; the let statistic below needs this.
                        if (m_Round.m_v2Position.Y > ((CRound)pOther).m_v2Position.Y)
                            bPreviousWithTop = true;

                        // Top threshold is the border Y plus 0.1, lowered by any downward move.
                        // With border Y 2 and move Y -0.3 it is 1.8, so a ball at Y 1.9 counts as
                        // a top collision.
                        float fMaxPos = ((CRound)pOther).m_v2Position.Y + BALL_COLLISION_TIMER;
                        if (m_Round.m_v2Move.Y < 0)
                        {
                            fMaxPos += m_Round.m_v2Move.Y;
                        }

                        if (m_Round.m_v2Position.Y >= fMaxPos)
                            bInCollWithTop = true;

                        // A ball at or below the border Y minus 0.1 ignores this border
                        // completely: no correction and no bounce.
                        if (!(m_Round.m_v2Position.Y > ((CRound)pOther).m_v2Position.Y - BALL_COLLISION_TIMER))
                        {
                            continue;
                        }
                        bInCollWithBottom = true;
                    }

                    // fix interpenetration 
                    if (bFirst || !a_bDynamic)
                    {
                        // Pushes the ball out along the normal by the penetration depth and
                        // rebuilds the form's move from the previous position so the form stays
                        // consistent.
                        if (ColParam.m_fInterpenetration > 0)
                        {
                            // apply the same correction on both ball and obstacle
                            Vector2 v2Correction = ColParam.m_v2Normal * ColParam.m_fInterpenetration;
                            m_Round.m_v2Position += v2Correction;
                            m_Round.SetMove(m_Round.m_v2Position - m_v2PreviousPos);
                        }
                    }

                    // the hero gets the ball
                    if (isHero && !bEndOfPoint)
                    {
                        bool bOnce = false;
                        CHero pHero = (CHero)pOther.GetOwner();
                        // Team.Number stands for no previous toucher, so any real team differs
                        // from it.
                        Team PreHeroTeam = Team.Number;
                        if (m_PreviousCollisionOwner != null)
                        {
                            PreHeroTeam = m_PreviousCollisionOwner.GetRealTeam();
                        }
                        Team HeroTeam = pHero.GetRealTeam();

                        // Every hero contact re-arms the 0.1 s memory of the toucher.
                        m_fCollisionTimer = BALL_COLLISION_TIMER;

                        // reset collisioner heroes
                        if (pOther.GetOwner() != m_PreviousCollisionOwner)
                        {
                            bOnce = true;
                            m_PreviousCollisionOwner = pHero;
                        }

                        CNetworkManager networkMgr = CNetworkManager.GetInstance();
                        if (CGame.IsLocalGamer((int)pHero.GetHeroIndex()))
                        {
                            // Offline or on the server the control date is now; a client shifts it
                            // by the average client-server delta.
                            if (!networkMgr.IsWorking() || CGame.IsServer())
                            {
                                networkMgr.SetDateBallControl(DateTime.Now.Ticks);
                            }
                            else
                            {
                                networkMgr.SetDateBallControl((DateTime.Now + TimeSpan.FromMilliseconds(networkMgr.GetAverageDeltaTimeClientServer())).Ticks);
                            }
                            networkMgr.SetWantBall(true);
                            networkMgr.SetBallControllerIndex((int)pHero.GetHeroIndex());
                        }

                        // Sound and InformBallCollision fire only for a new toucher whose real
                        // team differs from the previous toucher's.
                        if (bOnce && HeroTeam != PreHeroTeam)
                        {
                            ((CHero)pOther.GetOwner()).GetSound(EHeroSound.HitBall).Play();
                            CGame.m_GameMgr.InformBallCollision(pOther.GetOwner());
                            bEndOfPoint = CGame.m_GameMgr.IsEndOfPoint();
                        }    
                    }

                    // charg the impulse only on first collision
                    if (bFirstHit && isHero && !bEndOfPoint)
                    {
                        float fMaxSpeed = MAX_IMPULSE_SPEED;
                        float fMinSpeed = MIN_IMPULSE_SPEED;

                        bFirstHit = false;
                        CHero pHero = (CHero)pOther.GetOwner();
                        pHero.LaunchHitAnimation();

                        Vector2 v2Dir = pHero.ComputeBallDirectionAfterCol(ColParam, m_Round, pOther);
                        float fImpulseSpeed;
                        // Launched ball: previous speed, times 0.9 when the hero moves against the
                        // ball, plus 1.3 times the hero's speed along the normal, clamped to
                        // 11..12. Example: speed 10 against the hero, normal component 2, gives 9
                        // + 2.6 = 11.6.
                        if (m_bLaunched)
                        {
                            float fPreviousSpeed = m_v2Velocity.Length();
                            Vector2 v2HeroSpeed = pHero.GetVelocity(pOther);
                            if (Vector2.Dot(v2HeroSpeed, m_v2Velocity) < 0)
                            {
                                fPreviousSpeed *= BALL_REBOUND_COEF;
                            }
                            fPreviousSpeed *= BALL_BALL_SPEED_COEF;

                            float fScalarSpeed = Vector2.Dot(v2HeroSpeed, ColParam.m_v2Normal);
                            // A hero moving away from the normal adds nothing rather than slowing
                            // the ball.
                            if (fScalarSpeed < 0)
                            {
                                fScalarSpeed = 0;
                            }
                            fImpulseSpeed = fScalarSpeed * BALL_HERO_SPEED_COEF + fPreviousSpeed;                            

                            if (fImpulseSpeed < fMinSpeed)
                            {
                                fImpulseSpeed = fMinSpeed;
                            }
                            if (fImpulseSpeed > fMaxSpeed)
                            {
                                fImpulseSpeed = fMaxSpeed;
                            }
                        }
                        else
                        {
                            Vector2 v2HeroSpeed = pHero.GetVelocity(pOther);
                            float ScalHeroSpeed = Vector2.Dot(v2HeroSpeed,v2Dir) * BALL_HERO_LAUNCH_COEF;
                            if (ScalHeroSpeed < 0)
                            {
                                ScalHeroSpeed = 0;
                            }
                            else if (ScalHeroSpeed > 1)
                            {
                                ScalHeroSpeed = 1;
                            }

                            fImpulseSpeed = fMinSpeed + (fMaxSpeed - fMinSpeed) * (ScalHeroSpeed);
                        }

                        // The direction from ComputeBallDirectionAfterCol is scaled by the impulse
                        // speed and replaces the velocity entirely.
                        v2Dir *= fImpulseSpeed;
                        m_v2Velocity = v2Dir;
                    }
                    else if (!bEndOfPoint && pOther == CGame.m_BottomCollisionForm)
                    {
                        m_bGroundTouched = true;

                        if (!m_bStickOnOnlinePlayer)
                        {
                            if (CGame.IsLocalGamer(CNetworkManager.GetInstance().GetBallControllerIndex()))
                            {
                                m_bGroundTouched = false;

                                // Kill hero
                                Team team = Team.Team_Right;
                                // X below 0 means the left team loses the point, otherwise the
                                // right team does.
                                if (m_Round.GetPosition().X < 0)
                                    team = Team.Team_Left;

                                // end point
                                if (!CGame.m_GameMgr.IsEndOfPoint())
                                {
                                    CGame.m_GameMgr.SetEndOfPointThisFrame(true);
                                    CGame.m_GameMgr.SetTeamLosePoint(this, team);
                                }
                            }
                        }
                    }
                    // FIELD MINIGAME
                    else
                    {
                        // MINIGAME JUGGLE
                        IOwner pOwner = pOther.GetOwner();
                        // Juggle form: the velocity's normal component is replaced by the form's
                        // own normal velocity, so the ball leaves at the paddle's speed along the
                        // normal.
                        if (pOwner is CMiniGameJuggle)
                        {
                            Vector2 v2FormTangent = ((CMiniGameJuggle)pOwner).GetCollidingFormVelocity(pOther);

                            float ScalarprodVecNor = Vector2.Dot(m_v2Velocity, ColParam.m_v2Normal);
                            m_v2Velocity -= (ColParam.m_v2Normal * ScalarprodVecNor);

                            ScalarprodVecNor = Vector2.Dot(v2FormTangent, ColParam.m_v2Normal);
                            m_v2Velocity += (ColParam.m_v2Normal * ScalarprodVecNor);

                        }

                        // SNOW MINIGAME
                        else if (pOwner is CFieldSnow)
                        {
                            CNetworkManager pNetworkManager = CNetworkManager.GetInstance();
                            if (!pNetworkManager.IsWorking() || CGame.IsServer())
                            {
                                Vector2 v2FormTangent = ((CFieldSnow)pOwner).GetCollidingFormVelocity(pOther);

                                float ScalarprodVecNor = Vector2.Dot(v2FormTangent, ColParam.m_v2Normal);
                                m_v2Velocity += 0.5f * (ColParam.m_v2Normal * ScalarprodVecNor);

                                if (CGame.IsServer())
                                {
                                    int iHeroHit;
                                    for (iHeroHit = 0; iHeroHit < CGame.m_lHero.Count; iHeroHit++)
                                    {
                                        if (CGame.IsLocalGamer(iHeroHit))
                                            break;
                                    }

                                    pNetworkManager.SetDateBallControl(DateTime.Now.Ticks);
                                    pNetworkManager.SetBallControllerIndex(iHeroHit);
                                    pNetworkManager.SetWantBall(true);
                                }
                            }
                        }
                        // CITY MINIGAME
                        else if (pOwner is CFieldCity)
                        {
                            // City field: zeroing the penetration skips the squash and
                            // ball-to-ball steps below; the position was already corrected.
                            ColParam.m_fInterpenetration = 0;
                        }
                        // WALLS,ETC...
                        else
                        {
                            // Walls, the net and the rest bounce only when approaching (velocity
                            // dot normal below zero). Subtracting 1.9 times the normal component
                            // leaves -0.9 of it, so -10 becomes +9.
                            Vector2 PreBallVel = m_v2Velocity;
                            float fScalarprod = Vector2.Dot(m_v2Velocity, ColParam.m_v2Normal);
                            if (!bEndOfPoint)
                            {
                                if (fScalarprod < 0)
                                {
                                    if (bInCollWithTop)
                                    {
                                        // Top hit on a round border: keeps 0.3 of the old velocity
                                        // and adds 0.7 of the 0.9-restitution reflection.
                                        Vector2 v2SmallImpulse = m_v2Velocity - (ColParam.m_v2Normal * (1.9f  * fScalarprod));
                                        m_v2Velocity = m_v2Velocity * BALL_HERO_LAUNCH_COEF + (v2SmallImpulse * BALL_REBOUND_ENDOFPOINT_COEF);
                                    }
                                    else
                                    {
                                        m_v2Velocity -= (ColParam.m_v2Normal * (1.9f  * fScalarprod));
                                    }
                                }

                                // Collision with WALLS counted as letDone
                                Object pOwner2 = CGame.m_GameMgr.GetLastBallCollisionOwner();
                                if (bPreviousWithTop && pOwner2 is CHero && Math.Sign(PreBallVel.X) == Math.Sign(m_v2Velocity.X))
                                {
                                    CGame.m_GameMgr.GetGameStats().m_ui32LetNb[((CHero)pOwner2).GetHeroIndex()]++;

                                    if (CGame.m_GameMgr.GetGameConfig().GetGameModeIndex() == EGameModeIndex.GAME_MODE_TOURNAMENT && !((CHero)pOwner2).GetIsAI())
                                    {
                                        CGame.m_GameMgr.GetTournamentManager().GetStats().m_ui32LetNb[((CHero)pOwner2).GetHeroIndex()]++;
                                    }
                                }
                            }
                            else
                            {
                                if (fScalarprod < 0)
                                {
                                    if (bInCollWithTop)
                                    {
                                        Vector2 v2SmallImpulse = m_v2Velocity - (ColParam.m_v2Normal * (1.9f  * fScalarprod));
                                        m_v2Velocity = m_v2Velocity * BALL_HERO_LAUNCH_COEF + (v2SmallImpulse * BALL_REBOUND_ENDOFPOINT_COEF);
                                    }
                                    else
                                    {
                                        // During end of point the restitution drops to 0.7: a
                                        // normal component of -10 becomes +7.
                                        m_v2Velocity -= (ColParam.m_v2Normal * (1.7f  * fScalarprod));
                                    }
                                }
                            }
                        }
                    }

                    // Ball is now launched
                    if (pOther.GetOwner() is CHero || pOther.GetOwner() is CFieldSnow)
                    {
                        m_bLaunched = true;
                    }

                    // correction of the balle rotation and orientation
                    // ball left the hand of the player
                    if (ColParam.m_fInterpenetration > 0)
                    {
                        float fScalarprod;

                        if (bFirst)
                        {
                            // ball is hit by hand
                            if (isHero)
                            {
                                // Hero hit: squash along the new velocity, with strength equal to
                                // speed over 12, capped at 1.
                                m_v3ScaleVector.X = m_v2Velocity.X;
                                m_v3ScaleVector.Y = m_v2Velocity.Y;
                                m_v3ScaleVector.Z = 0;
                                m_v3ScaleVector.Normalize();

                                fScalarprod = m_v2Velocity.Length() / MAX_IMPULSE_SPEED;

                                if (fScalarprod > 1)
                                {
                                    fScalarprod = 1;
                                }
                            }
                            // ball is hit by something else
                            else
                            {
                                // Other hit: squash along the normal, with strength equal to the
                                // absolute normal speed after the response divided by 10, capped
                                // at 1.
                                m_v3ScaleVector.X = ColParam.m_v2Normal.X;
                                m_v3ScaleVector.Y = ColParam.m_v2Normal.Y;
                                m_v3ScaleVector.Z = 0;

                                fScalarprod = Vector2.Dot(m_v2Velocity, ColParam.m_v2Normal);

                                if (fScalarprod < 0)
                                {
                                    fScalarprod = -fScalarprod;
                                }

                                if (fScalarprod > 10)
                                {
                                    fScalarprod = 1;
                                }
                                else
                                {
                                    fScalarprod /= 10;
                                }

                                // Sound walls and net
                                if (fScalarprod > POINT_RADIUS && !CGame.GetTimeStopped())
                                {
                                    float fVolume = fScalarprod;
                                    m_SoundHit.SetVolume(fVolume);
                                    m_SoundHit.Play();
                                }
                            }

                            // Strength 1 gives ratio 0.7; the ratio only ever deepens an existing
                            // squash, never lightens it.
                            float fDeformRatio = 1 - BALL_HERO_LAUNCH_COEF * fScalarprod;
                            if (fDeformRatio < m_fScaleValue)
                            {
                                m_fScaleValue = fDeformRatio;
                            }
                            m_fScaleAngle = MathHelper.PiOver2 - CMathTools.GetXYAngle(m_v3ScaleVector);
                            bFirst = false;
                        }
                        // ball hits another ball
                        if (pOther.GetOwner() is CBall)
                        {
                            CBall ball = (CBall)pOther.GetOwner();
                            Vector2 v2BallVelBeforeCol = ball.m_v2VelocityBeforeCol;
                            fScalarprod = Vector2.Dot(ColParam.m_v2Normal, v2BallVelBeforeCol);
                            m_v2Velocity += ColParam.m_v2Normal * fScalarprod * 0.5f;
                        }
                    }
                }

                // Visuals are refreshed once, after all responses.
                UpdatePositionAndOrientation();
            }
            else if (a_bDynamic)
            {
                // A dynamic pass with no collisions runs the toucher memory down in real time;
                // once it expires, the same hero touching again counts as a new toucher.
                m_fCollisionTimer -= CGame.m_TimeManager.m_fRealDeltaTime;

                if (m_fCollisionTimer <= 0)
                {
                    m_fCollisionTimer = 0;
                    m_PreviousCollisionOwner = null;
                }
            }

            // Detection Ball touch ground 
            if (m_bGroundTouched && !m_bStickOnOnlinePlayer && CGame.IsLocalGamer(CNetworkManager.GetInstance().GetBallControllerIndex()))
            {
                m_bGroundTouched = false;

                // Kill hero
                Team team = Team.Team_Right;
                if (m_Round.GetPosition().X < 0)
                    team = Team.Team_Left;

                // end poin
                if (!CGame.m_GameMgr.IsEndOfPoint())
                {
                    CGame.m_GameMgr.SetEndOfPointThisFrame(true);
                    CGame.m_GameMgr.SetTeamLosePoint(this, team);
                }
            }
        }

        /// <summary>
        /// Nothing is stopped, paused or resumed here; the ball's state stays as it is.
        /// </summary>
        public void Stop()
        {

        }

        public void Pause()
        {

        }

        public void Resume()
        {

        }

        #endregion //IUpdatable

        #region IObjectMovable

        /// <summary>
        /// Set before Start, which attaches the ball quad to this node.
        /// </summary>
        public CSceneNode GetSceneNode()
        {
            return m_SceneNode;
        }

        public void SetSceneNode(CSceneNode a_SceneNode)
        {
            m_SceneNode = a_SceneNode;
        }

        #endregion

        /// <summary>
        /// Nothing to do; the ball shows through the renderables and emitters created in Start.
        /// </summary>
        public void Draw()
        {

        }

        /// <summary>
        /// Resets per-point state: the ball stops where it is, unlaunched and unheld, undeformed
        /// and unspun, with timers cleared and the stick timer re-armed.
        /// </summary>
        public void ReInit()
        {
            m_v2Velocity.X = 0;
            m_v2Velocity.Y = 0;
            m_bLaunched = false;

            m_ExternController = null;
            m_v2ExternForce = Vector2.Zero;
            // Zero move and a matching previous position, so the next correction or integration
            // starts from a clean displacement.
            m_Round.SetMove(Vector2.Zero);
            m_v2PreviousPos = m_Round.m_v2Position;

            m_fCurrentAngle = 0;
            m_fScaleValue = 1;
            UpdatePositionAndOrientation();

            m_fBallZPosition = 0;
            m_fCollisionTimer = 0;

            m_fSmoothToNormalPosTimer = 0;
            m_fStickOnOnlinePlayerTimer = BALL_STICK_ONLINE_PLAYER_TIMER + CNetworkManager.GetInstance().GetLatency();
            m_bStickOnOnlinePlayer = false;
            m_v2OnlinePlayerPos = Vector2.Zero;
            m_bGroundTouched = false;

            m_bSetPositionThisFrame = false;

            // Clients shift the stored time by the average client-server delta.
            if (CGame.IsServer())
            {
                m_DateLastReinit = DateTime.Now;
            }
            else
            {
                m_DateLastReinit = DateTime.Now + TimeSpan.FromMilliseconds(CNetworkManager.GetInstance().GetAverageDeltaTimeClientServer());
            }
        }

        /// <summary>
        /// Semi-implicit Euler in fixed 5 ms steps: each step adds acceleration to velocity, then
        /// velocity to position. A 16 ms frame with an empty accumulator runs 3 steps and carries 1
        /// ms over.
        /// </summary>
        protected void ComputeNewPosition(CTimeManager a_Time)
        {
            // ball motion
            Vector2 v2Accel;

            // add gravity
            if (!CGame.m_GameMgr.IsEndOfPoint())
            {
                // Field gravity in normal play, 15 during end of point.
                v2Accel = Vector2.UnitY * (-m_fGravity);
            }
            else
            {
                v2Accel = Vector2.UnitY * (-ENDOFPOINT_GRAVITY);
            }

            // add external accel
            v2Accel += m_v2ExternForce;

            // Uses the frame delta from the time manager passed in; leftover time stays in
            // m_fDynamicDeltaTime.
            float fDelta = a_Time.m_fDeltaTime;
            m_fDynamicDeltaTime += fDelta;

            // Intermediate speed
            while (m_fDynamicDeltaTime >= 0.005f)
            {
                m_fDynamicDeltaTime -= 0.005f;
                m_v2Velocity += (v2Accel * 0.005f);

                Vector2 v2MotionTmp = m_v2Velocity * 0.005f;
                Vector2 v2NewPos = m_Round.m_v2Position + v2MotionTmp;
                m_Round.m_v2Position = v2NewPos;
            }
        }

        /// <summary>
        /// Chooses the displayed position, then builds the ball, shadow and marker transforms.
        /// Offline, under local control or while unlaunched, it shows the exact physics position
        /// unless sticking or smoothing back; under remote control it always smooths toward the
        /// physics position.
        /// </summary>
        protected virtual void UpdatePositionAndOrientation()
        {
            Vector2 v2Pos = m_Round.GetPosition();
            Vector3 v3Pos = Vector3.Zero;

            if (!CNetworkManager.GetInstance().IsWorking()
                || CGame.IsLocalGamer(CNetworkManager.GetInstance().GetBallControllerIndex())
                || !m_bLaunched)
            {
                // End of point cancels sticking and smoothing, so the ball is shown exactly.
                if (CGame.m_GameMgr.IsEndOfPoint())
                {
                    m_bStickOnOnlinePlayer = false;
                    m_fSmoothToNormalPosTimer = 0;
                    m_fStickOnOnlinePlayerTimer = BALL_STICK_ONLINE_PLAYER_TIMER + CNetworkManager.GetInstance().GetLatency();
                }

                // While sticking, the display moves toward the frozen position; when the timer
                // runs out, smoothing back lasts the same base-plus-latency time.
                if (m_bStickOnOnlinePlayer && m_fStickOnOnlinePlayerTimer > 0)
                {
                    m_fStickOnOnlinePlayerTimer -= CGame.m_TimeManager.m_fDeltaTime;

                    v3Pos = SmoothPosition(m_v2OnlinePlayerPos);

                    if (m_fStickOnOnlinePlayerTimer <= 0)
                    {
                        m_bStickOnOnlinePlayer = false;
                        m_fSmoothToNormalPosTimer = BALL_STICK_ONLINE_PLAYER_TIMER + CNetworkManager.GetInstance().GetLatency();
                    }
                }
                else
                {
                    if (m_fSmoothToNormalPosTimer > 0)
                    {
                        m_fSmoothToNormalPosTimer -= CGame.m_TimeManager.m_fDeltaTime;
                        v3Pos = SmoothPosition(v2Pos);
                    }
                    else
                    {
                        // Exact position, with the Z set through SetBallZPosition.
                        v3Pos.X = v2Pos.X;
                        v3Pos.Y = v2Pos.Y;
                        v3Pos.Z = m_fBallZPosition;
                    }
                }
            }
            else
            {
                v3Pos = SmoothPosition(v2Pos);
            }

            Matrix matrix = Matrix.Identity;
            Vector3 v3Vec = matrix.Right;
            // Squash recovers by 0.8 per second, so 0.7 returns to 1 in 0.375 s; at 1 the squash
            // angle resets.
            m_fScaleValue += CGame.m_TimeManager.m_fDeltaTime * .8f;
            if (m_fScaleValue > 1)
            {
                m_fScaleValue = 1;
                m_fScaleAngle = 0;
            }
            // A horizontal speed of 10 changes the angle by -5 per second.
            m_fCurrentAngle += m_v2Velocity.X * BALL_ROTATION_COEF * CGame.m_TimeManager.m_fDeltaTime;
            v3Vec = CMathTools.GetXYVector(m_fCurrentAngle + m_fScaleAngle);

            Vector3 v3Up = Vector3.Zero;
            // Up is the right vector turned 90 degrees counterclockwise.
            v3Up.X = -v3Vec.Y;
            v3Up.Y = v3Vec.X;

            v3Up.Z = v3Vec.Z;

            matrix.Right = v3Vec;
            matrix.Up = v3Up;

            // Scales along the squash axis and keeps the perpendicular axis, applied after the
            // spin rotation.
            if (m_fScaleValue != 1)
            {
                Matrix matrixDef = Matrix.Identity;
                matrixDef.Up = m_v3ScaleVector * m_fScaleValue;

                Vector3 v3Right = Vector3.Zero;
                v3Right.X = m_v3ScaleVector.Y;
                v3Right.Y = -m_v3ScaleVector.X;

                matrixDef.Right = v3Right;

                matrix = Matrix.Multiply(matrix, matrixDef);
            }


            matrix.Translation = v3Pos;
            m_SceneNode.SetMatrix(matrix);

            Vector3 shadowPosition = CGame.ComputeShadowPos(v3Pos, RADIUS, BALL_COLLISION_TIMER);

            Matrix ShadowMatrix = Matrix.Identity;
            // Shadow scale is (4 - Y) / 3 clamped to 0.4..1: Y 1 gives 1, Y 2.5 gives 0.5, and Y
            // 2.8 or more gives 0.4.
            float fShadowSZ = Math.Min(1, Math.Max(0.4f, (4 - shadowPosition.Y) / 3.0f));

            Matrix ScaleMatrix = Matrix.Identity;
            ScaleMatrix.Up = new Vector3(0, fShadowSZ, 0);
            ScaleMatrix.Right = new Vector3(fShadowSZ, 0, 0);

            ShadowMatrix = Matrix.Multiply(ShadowMatrix, ScaleMatrix);

            ShadowMatrix.Translation = shadowPosition;

            m_RenderableShadow.GetSceneNode().SetMatrix(ShadowMatrix);

            // Alpha is (2 - Y) clamped to 0.3..1, times 255: Y 1.5 gives 127.
            fShadowSZ = Math.Min(1, Math.Max(BALL_HERO_LAUNCH_COEF, 2 - shadowPosition.Y));
            m_RenderableShadow.SetColor(new Color((byte)0, (byte)0, (byte)0, (byte)(255.0f * fShadowSZ)));

            // A screen ratio of 16/9 gives a factor of 1 and wall height 8.7; a ratio of 4/3 gives
            // about 1.167 and wall height about 10.15.
            float fRatio = 1 + 0.5f * (16.0f / (CGame.GetScreenRatio() * 9.0f) - 1.0f);
            float fWallHeight = 8.7f * fRatio;

            // Draw Fake Point
            if (m_Round.m_v2Position.Y > fWallHeight)
            {
                v3Pos.Y = fWallHeight - POINT_RADIUS;

                matrix = Matrix.Identity;

                if (m_v2Velocity.Y < 0)
                {
                    matrix.Up = -matrix.Up;
                    matrix.Right = -matrix.Right;
                }

                m_RenderablePoint.GetSceneNode().SetMatrix(matrix);
                m_RenderablePoint.GetSceneNode().SetPosition(v3Pos);

                m_RenderablePoint.SetVisibility(true);
            }
            else
            {
                m_RenderablePoint.SetVisibility(false);
            }
        }

        /// <summary>
        /// Physics position, which can differ from the smoothed display.
        /// </summary>
        public Vector2 GetPosition()
        {
            return m_Round.GetPosition();
        }

        public Vector2 GetPositionOnline()
        {
            return m_v2BallPosOnline;
        }

        public Vector2 GetVelocityOnline()
        {
            return m_v2BallVelOnline;
        }

        public Vector2 GetVelocity()
        {
            return m_v2Velocity;
        }

        public bool GetLaunched()
        {
            return m_bLaunched;
        }

        /// <summary>
        /// Teleports the physics position without touching move, previous position or velocity,
        /// then refreshes visuals.
        /// </summary>
        public void SetPosition(Vector2 a_v2Pos)
        {
            m_Round.m_v2Position = a_v2Pos;
            UpdatePositionAndOrientation();
        }

        /// <summary>
        /// Network placement: blocks the next Update's integration, and records the displacement as
        /// the form's move only for a launched ball.
        /// </summary>
        public void SetPositionOnline(Vector2 a_v2Pos)
        {
            m_bSetPositionThisFrame = true;

            m_v2PreviousPos = m_Round.m_v2Position;
            m_Round.m_v2Position = a_v2Pos;

            if (m_bLaunched)
            {
                Vector2 v2PosDiff = m_Round.m_v2Position - m_v2PreviousPos;
                m_Round.SetMove(v2PosDiff);
            }
            else
            {
                m_Round.SetMove(Vector2.Zero);
            }

            UpdatePositionAndOrientation();
        }

        public void SetVelocity(Vector2 a_v2Vel)
        {
            m_v2Velocity = a_v2Vel;
        }

        /// <summary>
        /// True when the ball is free or already held by this controller.
        /// </summary>
        public bool CanTakeControl(IOwner a_Controller)
        {
            if (m_ExternController != null && m_ExternController != a_Controller)
                return false;

            return true;
        }

        /// <summary>
        /// Succeeds only when the ball is free; it returns false even when the same controller
        /// already holds it.
        /// </summary>
        public bool TakeControl(IOwner a_Controller)
        {
            if (m_ExternController == null)
            {
                m_ExternController = a_Controller;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Only the current holder can release the ball.
        /// </summary>
        public void ReleaseControl(IOwner a_Controller)
        {
            if (m_ExternController == a_Controller)
                m_ExternController = null;
        }

        /// <summary>
        /// Sets the Z used by the displayed position and by SmoothPosition.
        /// </summary>
        public void SetBallZPosition(float m_fZ)
        {
            m_fBallZPosition = m_fZ;
        }

        public void SetLaunched(bool a_bVal)
        {
            m_bLaunched = a_bVal;
        }


        public float GetRadius()
        {
            return m_Round.m_fRadius;
        }

        public void SetExternForce(Vector2 a_v2Force)
        {
            m_v2ExternForce = a_v2Force;
        }

        public Vector2 GetExternForce()
        {
            return m_v2ExternForce;
        }

        public void ActivateSpeedParticles()
        {
            m_bSpeedParticle = true;
        }

        /// <summary>
        /// Set to false to cancel a pending speed effect.
        /// </summary>
        public void ActivateSpeedParticles(bool a_bSpeedParticle)
        {
            m_bSpeedParticle = a_bSpeedParticle;
        }

        public bool IsSpeedParticlesAcivated()
        {
            return m_bSpeedParticle;
        }

        public CRound GetRound()
        {
            return m_Round;
        }

        /// <summary>
        /// Start already registers the round; this pairs with UnregisterForUpdate.
        /// </summary>
        public void RegisterForUpdate()
        {
            CServiceCollision collision = CYellowPages.GetServiceCollision();
            collision.RegisterFormDynamic(m_Round);
        }

        public void UnregisterForUpdate()
        {
            CServiceCollision collision = CYellowPages.GetServiceCollision();
            collision.UnregisterFormDynamic(m_Round);
        }

        /// <summary>
        /// Plays at the volume last set by a wall hit.
        /// </summary>
        public void PlayWallSound()
        {
            m_SoundHit.Play();
        }
        /// <summary>
        /// Indexes m_lHero by list position, unlike DistantCollision, which matches GetHeroIndex.
        /// </summary>
        public void PlayHitSound(int a_iHeroHitBallIndex)
        {
            CHero hero = CGame.m_lHero[a_iHeroHitBallIndex];
            CSoundInstance soundInstance = hero.GetSound(EHeroSound.HitBall);

            soundInstance.Play();
        }

        public int GetEntityTouched()
        {
            return m_i32EntityTouched;
        }

        public int GetHeroHitBallIndex()
        {
            return m_i32HeroHitBallIndex;
        }

        public float GetGravity()
        {
            return m_fGravity;
        }

        /// <summary>
        /// Applies a hero hit reported over the network. It re-arms sticking, clears the ground
        /// flag and finds the hero by index; outside end of point it records the toucher. It always
        /// plays the hit, informs the game manager, launches the ball and squashes it from the
        /// current velocity, which it does not change.
        /// </summary>
        public void DistantCollision(int a_iHeroIndex)
        {
            m_fStickOnOnlinePlayerTimer = BALL_STICK_ONLINE_PLAYER_TIMER + CNetworkManager.GetInstance().GetLatency();
            m_fSmoothToNormalPosTimer = 0;

            m_bStickOnOnlinePlayer = false;
            m_bGroundTouched = false;

            CHero pHero = null;
            int i;
            for (i = 0; i < CGame.m_lHero.Count; i++)
            {
                pHero = CGame.m_lHero[i];
                if (pHero.GetHeroIndex() == a_iHeroIndex)
                {
                    break;
                }
            }

            bool bEndOfPoint = CGame.m_GameMgr.IsEndOfPoint();

            if (!bEndOfPoint)
            {
                Team PreHeroTeam = Team.Number;

                if (m_PreviousCollisionOwner != null)
                {
                    PreHeroTeam = m_PreviousCollisionOwner.GetRealTeam();
                }

                Team HeroTeam = pHero.GetRealTeam();

                m_fCollisionTimer = BALL_COLLISION_TIMER;

                // reset collisioner heroes
                if (pHero != m_PreviousCollisionOwner)
                {
                    m_PreviousCollisionOwner = pHero;
                }
            }

            pHero.GetSound(EHeroSound.HitBall).Play();
            CGame.m_GameMgr.InformBallCollision(pHero);

            pHero.LaunchHitAnimation();

            m_bLaunched = true;

            m_v3ScaleVector.X = m_v2Velocity.X;
            m_v3ScaleVector.Y = m_v2Velocity.Y;
            m_v3ScaleVector.Z = 0;
            m_v3ScaleVector.Normalize();

            float fScalarprod = m_v2Velocity.Length() / MAX_IMPULSE_SPEED;

            if (fScalarprod > 1)
            {
                fScalarprod = 1;
            }

            float fDeformRatio = 1 - BALL_HERO_LAUNCH_COEF * fScalarprod;
            if (fDeformRatio < m_fScaleValue)
            {
                m_fScaleValue = fDeformRatio;
            }
            m_fScaleAngle = MathHelper.PiOver2 - CMathTools.GetXYAngle(m_v3ScaleVector);

            // Classic heroes also show their hit particles.
            if (pHero is CHeroClassic)
            {
                 ((CHeroClassic)pHero).LaunchParticleHit();
            }
        }

        /// <summary>
        /// Moves from the node's current world position toward the target by at most 40 times the
        /// frame delta. With a delta of 0.02 the step is at most 0.8, so a target 2 units away is
        /// reached over 3 frames.
        /// </summary>
        public Vector3 SmoothPosition(Vector2 a_v2Pos)
        {
            Vector3 v3CurPos = new Vector3(m_SceneNode.GetPositionWorld().X, m_SceneNode.GetPositionWorld().Y, m_fBallZPosition);

            float fDeltaTime = CGame.m_TimeManager.m_fDeltaTime;
            float fMaxOffsetLenght = BALL_SMOOTH * fDeltaTime;

            Vector2 v2Vec = new Vector2(a_v2Pos.X - v3CurPos.X, a_v2Pos.Y - v3CurPos.Y);

            if (v2Vec.Length() > fMaxOffsetLenght)
            {
                v2Vec.Normalize();
                v2Vec *= fMaxOffsetLenght;
            }

            v3CurPos.X += v2Vec.X;
            v3CurPos.Y += v2Vec.Y;

            return v3CurPos;
        }

        /// <summary>
        /// Set in ReInit, with client times shifted by the client-server delta.
        /// </summary>
        public DateTime GetDateLastReinit()
        {
            return m_DateLastReinit;
        }
    }
}
