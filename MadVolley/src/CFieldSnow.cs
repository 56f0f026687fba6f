/*
 * Builds and runs the snow variant of a volleyball field: falling-snow and snowball-burst particle
 * emitters, background and net sprites, music, and a set of wind sounds. A side character walks in
 * from a random edge, waits, throws one shared missile, then walks back out. UpdateThrower drives
 * this each frame as a five-state machine, and ManageCollision receives the missile's hits and
 * bursts it into particles. Throws start and positions move only when CGame.IsClient is false; the
 * public getters and setters read that state and apply it from outside.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using SoulEngine.Core;
using SoulEngine.Graphic;
using SoulEngine.Services;
using SoulEngine.Tools;

namespace MadVolley
{
    public class CFieldSnow : CField, IOwner
    {
        /// <summary>
        /// Phases of the thrower cycle. Values follow declaration order, Idle 0 through WalkOut 4,
        /// and GetThrowerState and SetThrowerState exchange them as plain ints, so reordering the
        /// members changes those numbers.
        /// </summary>
        protected enum EThrowerState
        {
            Idle,
            WalkIn,
            Waiting,
            Throwing,
            WalkOut,
        }

        private const int SNOW_MISSILE_NB = 1;

        /* Particles */
        protected CParticleEmitter m_ParticleSnow;
        protected CParticleEmitter m_ParticleSnowFront;
        /// <summary>
        /// Burst played where the snowball hits or is killed. It is never added to
        /// m_vParticleEmitters, and Unload releases it directly.
        /// </summary>
        protected CParticleEmitter m_ParticleSnowBallExplosion;

        /// <summary>
        /// The single thrown snowball. It is created once in Start and reused for every throw, and
        /// LaunchMissile ignores a request while it is still alive.
        /// </summary>
        protected CMissile m_Missile;

        /// <summary>
        /// Shared phase clock. In Idle it counts down to the next throw. In every other state it
        /// counts up from zero and is reset at each transition.
        /// </summary>
        protected float m_fMissileTimer;
        /// <summary>
        /// Runs from zero while the thrower is on screen and drives the vertical bob of the held
        /// ball through a cosine.
        /// </summary>
        protected float m_fBallTimer;

        /// <summary>
        /// Sprite of the thrower character. It is created with no texture; StartAnimation gives it
        /// its frames.
        /// </summary>
        protected CRenderable3D m_RenderableSpec;
        /// <summary>
        /// Ball sprite held by the thrower. It is hidden at the moment of the throw, when the real
        /// missile takes over.
        /// </summary>
        protected CRenderable3D m_RenderableBall;

        protected CTextureAnimation m_AnimationWalk;
        protected CTextureAnimation m_AnimationStatic;
        protected CTextureAnimation m_AnimationThrow;

        /// <summary>
        /// Off-screen point where the thrower appears and leaves. m_v3ThrowerPosEnd is the point
        /// where it stands to throw. Both are picked per side in UpdateThrower.
        /// </summary>
        protected Vector3 m_v3ThrowerPosStart;
        protected Vector3 m_v3ThrowerPosEnd;

        protected EThrowerState m_eThrowerState = EThrowerState.Idle;
        protected bool m_bThrowerLeftSide;

        /// <summary>
        /// Animation that UpdateThrower advances each frame. It is switched only through
        /// StartAnimation, so it always matches what the thrower sprite shows.
        /// </summary>
        protected CTextureAnimation m_CurrentAnimation;

        /// <summary>
        /// Slot 0 is a looping bed that Update restarts whenever it stops; slots 1 to 4 are picked
        /// at random as occasional one-shots.
        /// </summary>
        private CSoundInstance[] m_aSound = new CSoundInstance[5];
        private float m_fSoundTimer;
        
        public CFieldSnow()
            : base()
        {
        }

        /// <summary>
        /// Calls the base version first, then puts a new emitter in m_EmitterGround with white
        /// particles that fade to transparent and fall under a downward acceleration.
        /// </summary>
        protected override void CreateEmitterGround()
        {
            base.CreateEmitterGround();
            // The emitter created here is the one kept in m_EmitterGround after this method
            // returns.
            m_EmitterGround = m_FXManager.CreateParticleEmitter(16, m_SceneTree, "Sprites/FX/Particle");

            CParticleEmitterSettings par = m_EmitterGround.GetSettings();
            par.cInitialColor = Color.White;
            par.cFinalColor = Color.White;
            par.cFinalColor.A = 0;

            par.iNbParticle = 4;
            par.iNbParticleBias = 0;

            par.v3InitialDir = new Vector3(0.0f, 0.3f, 0.0f);
            par.v3InitialDirBias = new Vector3(1.0f, 0.3f, 0.0f);

            par.fInitialSpeed = 1.0f;
            par.fInitialSpeedBias = 0.5f;

            par.v3InitialAcc = new Vector3(0.0f, -1.0f, 0.0f);
            par.v2InitialSize = new Vector2(1.5f, 1.5f);
            par.v2FinalSize = new Vector2(1.0f, 1.0f);
        }


        /// <summary>
        /// Adds two snowfall layers at height 8.7 plus the snowball burst. The front layer sits at
        /// z 1.0, emits less often (every 0.6 against 0.1), falls faster and has larger flakes than
        /// the back layer.
        /// </summary>
        protected override void CreateParticleEmitters()
        {
            base.CreateParticleEmitters();
            /* Snow on the ceiling */
            m_ParticleSnow = m_FXManager.CreateParticleEmitter(30, m_SceneTree, "Sprites/FX/Particle_Snowflake");
            m_ParticleSnow.SetPosition(new Vector3(0, 8.7f, 0));

            CParticleEmitterSettings par = m_ParticleSnow.GetSettings();

            par.fMaxLife = 3.0f;
            par.fEmittionGape = 0.1f;

            par.cInitialColor = Color.White;
            par.cFinalColor = Color.White;

            par.cInitialColor.A = 225;
            par.cFinalColor.A = 175;

            par.iNbParticle = 1;
            par.iNbParticleBias = 0;

            // Flakes start straight down, with some sideways spread from the X bias. The
            // acceleration set below is the value that StartWind and StopWind later overwrite.
            par.v3InitialDir = new Vector3(0.0f, -1.0f, 0.0f);
            par.v3InitialDirBias = new Vector3(0.2f, 0.0f, 0.0f);

            par.fInitialSpeed = 1.2f;
            par.fInitialSpeedBias = 0.2f;

            par.v3InitialAcc = new Vector3(0.0f, -1.0f, 0.0f);
            par.v2InitialSize = new Vector2(0.4f, 0.4f);
            par.v2InitialSizeBias = new Vector2(0.1f, 0.1f);

            par.bSquare = true;
            par.bConstantSize = true;

            par.v3EmissionBox = new Vector3(11.625f, 0.0f, 0.0f);
            m_vParticleEmitters.Add(m_ParticleSnow);

            /* Snow in the foreground*/
            m_ParticleSnowFront = m_FXManager.CreateParticleEmitter(5, m_SceneTree, "Sprites/FX/Particle_Snowflake");
            m_ParticleSnowFront.SetPosition(new Vector3(0, 8.7f, 1.0f));

            par = m_ParticleSnowFront.GetSettings();

            par.fMaxLife = 3.0f;
            par.fEmittionGape = 0.6f;

            par.cInitialColor = Color.White;
            par.cFinalColor = Color.White;

            par.iNbParticle = 1;
            par.iNbParticleBias = 0;

            par.v3InitialDir = new Vector3(0.0f, -1.0f, 0.0f);
            par.v3InitialDirBias = new Vector3(0.2f, 0.0f, 0.0f);

            par.cInitialColor.A = 225;
            par.cFinalColor.A = 175;

            par.fInitialSpeed = 2.8f;
            par.fInitialSpeedBias = 0.2f;

            par.v3InitialAcc = new Vector3(0.0f, -1.0f, 0.0f);
            par.v2InitialSize = new Vector2(2.0f, 2.0f);

            par.bSquare = true;
            par.bConstantSize = true;

            par.v3EmissionBox = new Vector3(15.5f/2.0f, 0.0f, 0.0f);
            m_vParticleEmitters.Add(m_ParticleSnowFront);

            // Burst fired on demand through Impulse, so its emission gap is zero. It throws five
            // particles upward that fall back under an acceleration of -3 and fade out.
            m_ParticleSnowBallExplosion = m_FXManager.CreateParticleEmitter(5, m_SceneTree, "Sprites/FX/Particle");
            par = m_ParticleSnowBallExplosion.GetSettings();

            par.fMaxLife = 1.0f;
            par.fEmittionGape = 0.0f;

            par.cInitialColor = Color.White;
            par.cFinalColor = Color.White;
            par.cFinalColor.A = 0;

            par.iNbParticle = 5;
            par.iNbParticleBias = 0;

            par.v3InitialDir = new Vector3(0.0f, 1.0f, 0.0f);
            par.v3InitialDirBias = new Vector3(1.0f, 0.0f, 0.0f);

            par.fInitialSpeed = 0.4f;

            par.v3InitialAcc = new Vector3(0.0f, -3.0f, 0.0f);
            par.v2InitialSize = new Vector2(3.0f, 3.0f);

            par.bSquare = true;
            par.bConstantSize = true;

            par.v3EmissionBox = new Vector3(0.0f, 0.0f, 0.0f);
        }


        /// <summary>
        /// Adds the background and, when a_bDisplayNet is true, the back and front net post
        /// sprites. It then creates the hidden thrower and ball sprites and the three thrower
        /// animations.
        /// </summary>
        protected override void CreateRenderables(bool a_bDisplayNet)
        {
            base.CreateRenderables(a_bDisplayNet);

            Texture2D backtext;
            CSceneNode node;
            CRenderable3D renderableBackground;
            
            node = new CSceneNode();
            node.SetMatrix(Matrix.Identity);
            // Background sits slightly behind the origin at z -0.1. The net's back post is at
            // -0.01 and its front post at 0.1, which layers them in depth around z 0.
            node.SetPosition(new Vector3(0f, 4.35f, -0.1f));
            m_SceneTree.AttachChild(node);

            backtext = CGame.m_LevelContent.Load<Texture2D>("Sprites/Field/snow/neige_bkg");
            renderableBackground = m_GraphicManager.Create3DRectangle(GetBackgroundLength(), GetBackgroundHeight(), node, backtext);
            m_vStaticRenderables.Add(renderableBackground);

            if (a_bDisplayNet)
            {
                Vector3 v3NetPos;
                Vector2 netSize;

                v3NetPos = new Vector3(0.0f, 3.1015599f, -0.01f);
                netSize = new Vector2(0.32224f, 3.1579518f);
                node = CreateSceneNode(v3NetPos);
                backtext = CGame.m_LevelContent.Load<Texture2D>("Sprites/Field/snow/poto_back");
                renderableBackground = m_GraphicManager.Create3DRectangle(netSize.X, netSize.Y, node, backtext);
                renderableBackground.SetPriority(EGraphicPriority.Background);
                m_vStaticRenderables.Add(renderableBackground);

                v3NetPos = new Vector3(0.0f, 2.05428f, 0.1f);
                netSize = new Vector2(0.451136f, 4.221344f);
                node = CreateSceneNode(v3NetPos);
                backtext = CGame.m_LevelContent.Load<Texture2D>("Sprites/Field/snow/poto_front");
                renderableBackground = m_GraphicManager.Create3DRectangle(netSize.X, netSize.Y, node, backtext);
                renderableBackground.SetPriority(EGraphicPriority.Background);
                m_vStaticRenderables.Add(renderableBackground);
            }

            node = new CSceneNode();
            node.SetMatrix(Matrix.Identity);
            m_SceneTree.AttachChild(node);

            // Thrower sprite starts hidden with no texture. It must exist before StartAnimation
            // below, because StartAnimation binds the animation to m_RenderableSpec.
            m_RenderableSpec = m_GraphicManager.Create3DRectangle(0.9f, 0.9f, node, (string)null);
            m_RenderableSpec.SetVisibility(false);
            m_RenderableSpec.SetColor(new Color(200, 200, 200, 255));
            
            m_AnimationStatic = new CTextureAnimation();
            m_AnimationStatic.CreateAnimation(CGame.m_ContentManager.GetGenericAnimation(EHero.HERO_SPY,
                                                                                          EHeroAnim.Static),
                                                24, 1f, 5);
            // Makes the idle pose current so that m_CurrentAnimation is set before the first
            // UpdateThrower call.
            StartAnimation(m_AnimationStatic);
            
            m_AnimationWalk = new CTextureAnimation();
            m_AnimationWalk.CreateAnimation(CGame.m_ContentManager.GetGenericAnimation(EHero.HERO_SPY,
                                                                                      EHeroAnim.Move),
                                              24, 0.5f, 5);
            m_AnimationThrow = new CTextureAnimation();
            m_AnimationThrow.CreateAnimation(CGame.m_ContentManager.GetGenericAnimation(EHero.HERO_SPY,
                                                                                        EHeroAnim.Jump),
                                                11, 0.4f, 4);

            node = new CSceneNode();
            node.SetMatrix(Matrix.Identity);
            m_SceneTree.AttachChild(node);

            m_RenderableBall = m_GraphicManager.Create3DRectangle(0.4f, 0.4f, node, "Sprites/FX/snowball");
            m_RenderableBall.SetVisibility(false);
            m_RenderableBall.SetColor(new Color(200, 200, 200, 255));
        }

        protected override void CreateSong()
        {
            m_Song = m_GraphicManager.GetContentManager().Load<Song>("Audio/music/music_snow");
        }

        /// <summary>
        /// Creates the missile, registers it with the game manager for updates, attaches it to the
        /// scene tree, and resets the thrower cycle and sound timers.
        /// </summary>
        public override void Start()
        {
            base.Start();

            m_Missile = new CMissile();
            m_Missile.SetRadius(0.35f);
            m_Missile.SetMissilePath("Sprites/FX/snowball");
            
            CGame.m_GameMgr.RegisterUpdatable(m_Missile);
            CSceneNode node = new CSceneNode();
            node.AttachObjectMovable(m_Missile);
            node.SetPosition(new Vector3(0.0f, 0.0f, 0.0f));
            node.SetScale(1.0f);
            m_SceneTree.AttachChild(node);
            
            m_Missile.SetMass(1.0f);
            // This field owns the missile, so ManageCollision and GetCollidingFormVelocity below
            // are where its collisions and velocity queries are answered.
            m_Missile.SetOwner(this);
            m_Missile.Start();
            m_Missile.SetTooHighKill(false);

            m_Missile.SetRotationSpeed(6.0f);
            m_Missile.LoadSound(38, -1, 39);

            // First throw comes after 1 to 3 seconds when GetRandom returns values from 0 to 1;
            // for example r = 0.5 gives 2.0 seconds.
            m_fMissileTimer = 1.0f + CRandom.GetRandom() * 2.0f;
            m_eThrowerState = EThrowerState.Idle;
            m_bThrowerLeftSide = true;
            m_fBallTimer = 0.0f;

            m_aSound[0] = new CSoundInstance(CGame.m_ContentManager.GetSound(EContentSound.SnowWave0), null);
            m_aSound[1] = new CSoundInstance(CGame.m_ContentManager.GetSound(EContentSound.SnowWave1), null);
            m_aSound[2] = new CSoundInstance(CGame.m_ContentManager.GetSound(EContentSound.SnowWave2), null);
            m_aSound[3] = new CSoundInstance(CGame.m_ContentManager.GetSound(EContentSound.SnowWave3), null);
            m_aSound[4] = new CSoundInstance(CGame.m_ContentManager.GetSound(EContentSound.SnowWave4), null);

            // First wind one-shot plays after 5 to 15 seconds, counted in Update.
            m_fSoundTimer = 5.0f + CRandom.GetRandom() * 10.0f;
        }

        /// <summary>
        /// Advances the thrower with scaled delta time, while the wind sounds count down with
        /// m_fRealDeltaTime.
        /// </summary>
        public override void Update(CTimeManager a_Time)
        {
            base.Update(a_Time);

            UpdateThrower(a_Time.m_fDeltaTime);
            
            m_fSoundTimer -= a_Time.m_fRealDeltaTime;
            if (m_fSoundTimer <= 0.0f)
            {
                // Adding one keeps slot 0, the looping bed handled just below, out of this pick.
                // The next one-shot is then scheduled 10 to 30 seconds away.
                int random = CRandom.GetRandomInt(4) + 1;
                m_fSoundTimer = 10.0f + CRandom.GetRandom() * 20.0f;
                m_aSound[random].Play();
            }

            if (!m_aSound[0].IsPlaying())
            {
                m_aSound[0].Play();
            }
        }

        public override void Stop()
        {
            base.Stop();
        }

        /// <summary>
        /// Pushes both snow layers sideways with the wind. X acceleration is 2.5 times the wind X,
        /// and Y is the base -1 plus the wind Y; a wind of (1, 0) gives (2.5, -1).
        /// ApplyNewAccelerationToParticles carries the change to flakes already falling.
        /// </summary>
        public override void StartWind(Vector2 a_v2Dir)
        {
            base.StartWind(a_v2Dir);

            float fImpulse = 2.5f;
            CParticleEmitterSettings par = m_ParticleSnow.GetSettings();
            par.v3InitialAcc = new Vector3(fImpulse * a_v2Dir.X, -1.0f + a_v2Dir.Y, 0.0f);
            m_ParticleSnow.ApplyNewAccelerationToParticles();

            par = m_ParticleSnowFront.GetSettings();
            par.v3InitialAcc = new Vector3(fImpulse * a_v2Dir.X, -1.0f + a_v2Dir.Y, 0.0f);
            m_ParticleSnowFront.ApplyNewAccelerationToParticles();
        }

        /// <summary>
        /// Restores the calm acceleration (0, -1) that CreateParticleEmitters set for both snow
        /// layers.
        /// </summary>
        public override void StopWind()
        {
            base.StopWind();
            
            CParticleEmitterSettings par = m_ParticleSnow.GetSettings();
            par.v3InitialAcc = new Vector3(0.0f, -1.0f, 0.0f);
            m_ParticleSnow.ApplyNewAccelerationToParticles();

            par = m_ParticleSnowFront.GetSettings();
            par.v3InitialAcc = new Vector3(0.0f, -1.0f, 0.0f);
            m_ParticleSnowFront.ApplyNewAccelerationToParticles();
        }

        /// <summary>
        /// Releases the objects created in Start and CreateRenderables that this class holds
        /// directly. The loop bound 5 matches the size of m_aSound.
        /// </summary>
        public override void Unload()
        {
            base.Unload();

            m_Missile.Unload();
            m_ParticleSnowBallExplosion.Unload();
            m_RenderableBall.Unload();
            m_RenderableSpec.Unload();
            m_AnimationStatic.Unload();
            m_AnimationThrow.Unload();
            m_AnimationWalk.Unload();

            for (int i = 0; i < 5; i++)
            {
                m_aSound[i].Unload();
            }
        }

        public override Texture2D GetBallTexture()
        {
            return CGame.m_ContentManager.GetBallTexture(EBallType.Orange);
        }

        public override float GetMoveGroundFriction()
        {
            return 3.0f;
        }

        public override float GetMoveGroundForce()
        {
            return 30.0f;
        }

        /// <summary>
        /// The vectors are copied before use. A launch is skipped while the missile is still alive,
        /// so at most one snowball is ever in flight.
        /// </summary>
        protected void LaunchMissile(Vector2 a_v2Start, Vector2 a_v2Dir)
        {
            Vector2 v2Start = new Vector2(a_v2Start.X, a_v2Start.Y);
            Vector2 v2Dir = new Vector2(a_v2Dir.X, a_v2Dir.Y);

            if (m_Missile.IsAlive() == false)
            {
                m_Missile.Initialize(this, v2Start, v2Dir, 15u);
                m_Missile.SetAlive(true);
            }
        }

        /// <summary>
        /// Kills any snowball still in flight when the field is reinitialized.
        /// </summary>
        public override void ReInit()
        {
            base.ReInit();
            
            m_Missile.KillMissile(false);
        }

        /// <summary>
        /// Collision handling runs only when the network manager is not working or this instance is
        /// the server. For a pair involving the missile, it fires the burst at the missile's matrix
        /// and passes the list to the missile.
        /// </summary>
        public void ManageCollision(CCollisionList a_ColList, bool a_bDynamic)
        {
            if (CNetworkManager.GetInstance().IsWorking() && !CGame.IsServer())
            {
                return;
            }

            foreach (ICollision colA in a_ColList)
            {
                CCollision2D col = (CCollision2D)colA;

                IForm formA = col.GetFormFirst();
                IForm formB = col.GetFormSecond();

                CMissile missile = null;

                // Swaps the pair so that formB is always the missile's form and formA the other
                // body, whichever order the collision reported them in.
                if (formA == m_Missile.GetForm())
                {
                    missile = m_Missile;
                    formA = formB;
                    formB = m_Missile.GetForm();
                }
                else if (formB == m_Missile.GetForm())
                {
                    missile = m_Missile;
                }

                if (missile.IsAlive() == true)
                {
                    // Particules
                    Matrix mat = missile.GetSceneNode().GetMatrix();
                    m_ParticleSnowBallExplosion.Impulse(mat);

                    missile.MissileCollision(a_ColList);
                }
            }
        }

        /// <summary>
        /// Only the missile's form reports a velocity. Any other form gets Vector2.Zero.
        /// </summary>
        public Vector2 GetCollidingFormVelocity(IForm a_Form)
        {
            if (m_Missile.GetForm() == a_Form)
            {
                return m_Missile.GetVelocity();
            }

            return Vector2.Zero;
        }

        /// <summary>
        /// Runs the thrower cycle: Idle, then WalkIn over 1 s, Waiting over 2 s, Throwing for one
        /// pass of the throw animation, WalkOut over 1 s, and back to Idle. It positions the
        /// thrower and held ball, plays the current animation (backwards on the way out), and kills
        /// the missile once it falls below Y 0.
        /// </summary>
        protected void UpdateThrower(float a_fdt)
        {
            Vector3 v3ThrowerPos = Vector3.Zero;
            Vector3 v3BallPos = Vector3.Zero;
            bool reverse = false;

            if (m_eThrowerState == EThrowerState.Idle)
            {
                m_fMissileTimer -= a_fdt;

                // Only a non-client starts a new throw. The countdown still runs on a client, but
                // there the state is changed from outside through SetThrowerState.
                if (m_fMissileTimer <= 0.0f
                    && !CGame.IsClient())
                {
                    int rand = CRandom.GetRandomInt(2);
                    m_bThrowerLeftSide = rand == 0;

                    // Left side walks in from x -8.75 to x -6.25; right side mirrors this. The
                    // sprite's texture direction is set to match the walking direction.
                    if (m_bThrowerLeftSide)
                    {
                        m_v3ThrowerPosStart = new Vector3(-8.75f, 4.0f, -0.01f);
                        m_v3ThrowerPosEnd = new Vector3(-6.25f, 4.0f, -0.01f);
                        m_RenderableSpec.SetTextureLeftToRight();
                    }
                    else
                    {
                        m_v3ThrowerPosStart = new Vector3(8.75f, 4.0f, -0.01f);
                        m_v3ThrowerPosEnd = new Vector3(6.25f, 4.0f, -0.01f);
                        m_RenderableSpec.SetTextureRightToLeft();
                    }

                    m_fMissileTimer = 0.0f;
                    m_eThrowerState = EThrowerState.WalkIn;

                    StartAnimation(m_AnimationWalk);
                    m_RenderableSpec.SetVisibility(true);
                    m_RenderableBall.SetVisibility(true);

                    v3ThrowerPos = m_v3ThrowerPosStart;
                    m_fBallTimer = 0.0f;
                }
            }
            else
            {
                // Defaults to the standing point. The states below overwrite it while walking or
                // throwing.
                v3ThrowerPos = m_v3ThrowerPosEnd;
                m_fBallTimer += a_fdt;
                m_fMissileTimer += a_fdt;

                if (m_eThrowerState == EThrowerState.WalkIn)
                {
                    if (m_fMissileTimer >= 1.0f)
                    {
                        v3ThrowerPos = m_v3ThrowerPosEnd;

                        m_eThrowerState = EThrowerState.Waiting;
                        StartAnimation(m_AnimationStatic);

                        m_fMissileTimer = 0.0f;
                    }
                    else
                    {
                        // Linear blend over the 1 s walk. At timer 0.4 on the left side, x = -6.25
                        // * 0.4 + -8.75 * 0.6 = -7.75.
                        v3ThrowerPos = m_v3ThrowerPosEnd * m_fMissileTimer
                                       + m_v3ThrowerPosStart * (1.0f - m_fMissileTimer);
                    }
                }
                else if (m_eThrowerState == EThrowerState.WalkOut)
                {
                    if (m_fMissileTimer >= 1.0f)
                    {
                        v3ThrowerPos = m_v3ThrowerPosStart;

                        m_eThrowerState = EThrowerState.Idle;
                        // Next throw comes 2 to 4 seconds after the thrower leaves.
                        m_fMissileTimer = 2.0f + CRandom.GetRandom() * 2.0f;
                        m_RenderableBall.SetVisibility(false);
                        m_RenderableSpec.SetVisibility(false);
                    }
                    else
                    {
                        // Same blend with start and end swapped, walking back to the edge. Setting
                        // reverse below plays the walk animation backwards.
                        v3ThrowerPos = m_v3ThrowerPosStart * m_fMissileTimer
                                       + m_v3ThrowerPosEnd * (1.0f - m_fMissileTimer);
                    }

                    reverse = true;
                }
                else if (m_eThrowerState == EThrowerState.Waiting)
                {
                    if (m_fMissileTimer > 2.0f)
                    {
                        m_fMissileTimer = 0.0f;
                        m_eThrowerState = EThrowerState.Throwing;

                        StartAnimation(m_AnimationThrow);

                        // Horizontal launch speed is 3.6 + 2.8r with a fixed upward 9.5; r = 0.5
                        // gives (5.0, 9.5). The X sign is flipped for a right-side thrower so the
                        // ball always heads inward.
                        float fBias = CRandom.GetRandom() * 2.8f;
                        float fImpulsionX = 3.6f + fBias;

                        // The missile starts where the held ball sprite currently is, so the
                        // hand-off looks continuous.
                        Vector3 v3Delta = m_RenderableBall.GetSceneNode().GetPosition();
                        Vector2 v2Pos = new Vector2(v3Delta.X, v3Delta.Y);
                        Vector2 v2Dir = new Vector2(fImpulsionX, 9.5f);

                        if (!m_bThrowerLeftSide)
                        {
                            v2Dir.X = -v2Dir.X;
                        }

                        m_RenderableBall.SetVisibility(false);

                        if (!CGame.IsClient())
                        {
                            LaunchMissile(v2Pos, v2Dir);
                        }

                        // The missile is put to sleep and shown small and grey. The Throwing
                        // branch wakes it and grows it to full size as the animation plays.
                        m_Missile.GetForm().SetAwake(false);
                        m_Missile.SetScale(0.57f);

                        m_Missile.GetRenderable().SetColor(new Color(200, 200, 200, 255));
                    }
                }
                else if (m_eThrowerState == EThrowerState.Throwing)
                {
                    // Thrower hops: it rises 4 units per second for the first half of the throw
                    // animation and comes down symmetrically in the second half. The missile is
                    // woken only in that second half.
                    if (m_fMissileTimer < 0.5f * m_CurrentAnimation.GetAnimDuration())
                    {
                        v3ThrowerPos.Y += 4.0f * m_fMissileTimer;
                    }
                    else
                    {
                        v3ThrowerPos.Y += 4.0f * (m_CurrentAnimation.GetAnimDuration() - m_fMissileTimer);
                        if (m_Missile.IsAlive())
                        {
                            m_Missile.GetForm().SetAwake(true);
                        }
                    }

                    // At the animation's last frame the missile is set to full size and white, and
                    // the thrower starts walking out.
                    if (m_CurrentAnimation.IsAnimLastFrame(a_fdt))
                    {
                        StartAnimation(m_AnimationWalk);
                        m_eThrowerState = EThrowerState.WalkOut;
                        m_Missile.SetScale(1.0f);

                        m_Missile.GetRenderable().SetColor(Color.White);

                        m_fMissileTimer = 0.0f;
                    }
                    else
                    {
                        // Scale and shade are eased with progress through the animation. At half
                        // the duration the scale is 0.57 + 0.43 * 0.5 = 0.785 and the grey level
                        // is 200 + 55 * 0.5, truncated to 227.
                        float scale = 0.57f + 0.43f * m_fMissileTimer / m_CurrentAnimation.GetAnimDuration();
                        m_Missile.SetScale(scale);

                        byte color = (byte)(200.0f + 55.0f * m_fMissileTimer / m_CurrentAnimation.GetAnimDuration());
                        m_Missile.GetRenderable().SetColor(new Color(color, color, color, (byte)255));
                    }
                }
            }

            // Only a non-client moves the sprites here. SetSpecPosition applies the same placement
            // from outside.
            if (!CGame.IsClient())
            {
                v3BallPos = v3ThrowerPos;
                v3BallPos.X -= 0.0f;
                // Ball floats 0.3 above the thrower and bobs by 0.05 with a period of about 0.63
                // s. At m_fBallTimer 0 the offset is 0.35.
                v3BallPos.Y += 0.3f + 0.05f * (float)Math.Cos(10.0f * m_fBallTimer);

                m_RenderableSpec.GetSceneNode().SetPosition(v3ThrowerPos);
                m_RenderableBall.GetSceneNode().SetPosition(v3BallPos);
            }

            // A negative delta runs the walk animation backwards while leaving the screen.
            if (reverse)
            {
                m_CurrentAnimation.UpdateAnimation(-a_fdt);
            }
            else
            {
                m_CurrentAnimation.UpdateAnimation(a_fdt);
            }

            // A missile that drops below ground level 0 is removed without waiting for a
            // collision.
            if (m_Missile.IsAlive() == true)
            {
                if (m_Missile.GetPosition().Y < 0.0f)
                {
                    m_Missile.KillMissile(false);
                }
            }
        }

        /// <summary>
        /// A null animation is ignored and the current one kept. Otherwise the new animation
        /// restarts from time 0 on the thrower sprite.
        /// </summary>
        protected void StartAnimation(CTextureAnimation a_pAnimation)
        {
            if (a_pAnimation != null)
            {
                m_CurrentAnimation = a_pAnimation;
                m_CurrentAnimation.StartAnimation(m_RenderableSpec, 0.0f);
            }
        }

        public Vector3 GetSpecPosition()
        {
            return m_RenderableSpec.GetSceneNode().GetPositionWorld(); 
        }

        /// <summary>
        /// Places the thrower at a 2D position, with z fixed at -0.01 as in UpdateThrower. The held
        /// ball gets the same bob offset, so both paths keep the ball in the same place relative to
        /// the thrower.
        /// </summary>
        public void SetSpecPosition(Vector2 a_v2Pos)
        {
            Vector3 v3Spec = new Vector3(a_v2Pos.X, a_v2Pos.Y, -0.01f);
            Vector3 v3Ball = v3Spec;
            v3Ball.Y += 0.3f + 0.05f * (float)Math.Cos(10.0f * m_fBallTimer);

            m_RenderableSpec.GetSceneNode().SetPosition(v3Spec);
            m_RenderableBall.GetSceneNode().SetPosition(v3Ball);
        }

        public Vector2 GetBallPosition()
        {
            return m_Missile.GetPosition();
        }

        public void SetBallPosition(Vector2 a_v2Pos)
        {
            m_Missile.SetPosition(a_v2Pos);
        }

        /// <summary>
        /// Moves the missile forward by a_fLatency scaled by the time scale, stepping a gravity of
        /// -10 times the missile's mass in 0.005 s increments and then applying the leftover time.
        /// For example, latency 0.012 at scale 1 takes two full steps and then a final 0.002 step.
        /// </summary>
        public void SetBallPositionWithPrediction(Vector2 a_v2Pos, Vector2 a_v2Vel, float a_fLatency)
        {
            Vector2 v2Pos = a_v2Pos;
            Vector2 v2Vel = a_v2Vel;

            float fTPredicted = a_fLatency * CGame.m_TimeManager.m_fTimeScale;
            Vector2 gravity = Vector2.UnitY * -10.0f * m_Missile.GetMass();

            while (fTPredicted >= 0.005f)
            {
                fTPredicted -= 0.005f;
                v2Vel += gravity * 0.005f;
                v2Pos += v2Vel * 0.005f;
            }

            v2Vel += gravity * fTPredicted;
            v2Pos += v2Vel * fTPredicted;

            m_Missile.SetPosition(v2Pos);
            m_Missile.SetVelocity(v2Vel);
        }

        public Vector2 GetBallVelocity()
        {
            return m_Missile.GetVelocity();
        }

        public void SetBallVelocity(Vector2 a_v2Vel)
        {
            m_Missile.SetVelocity(a_v2Vel);
        }

        /// <summary>
        /// The side flag chooses the texture direction when SetThrowerState enters WalkIn, so it
        /// must be set before that state change to take effect.
        /// </summary>
        public bool IsThrowerLeftSide()
        {
            return m_bThrowerLeftSide;
        }

        public void SetThrowerLeftSide(bool a_bLeftSide)
        {
            m_bThrowerLeftSide = a_bLeftSide;
        }

        public int GetThrowerState()
        {
            return (int)m_eThrowerState;
        }

        public bool GetMissileAlive()
        {
            return m_Missile.IsAlive();
        }

        /// <summary>
        /// Kills a live missile with the true flag and plays the burst at its world matrix. A
        /// request to make a dead missile alive instead launches it from the held ball's position
        /// with a zero direction.
        /// </summary>
        public void SetMissileAlive(bool a_bIsAlive)
        {
            if (a_bIsAlive == false && m_Missile.IsAlive())
            {
                m_Missile.KillMissile(true);
                m_ParticleSnowBallExplosion.Impulse(m_Missile.GetSceneNode().GetMatrixWorld());
                return;
            }
            else if (a_bIsAlive && !m_Missile.IsAlive())
            {
                Vector3 v3Delta = m_RenderableBall.GetSceneNode().GetPosition();
                Vector2 v2Pos = new Vector2(v3Delta.X, v3Delta.Y);
                LaunchMissile(v2Pos, Vector2.Zero);
            }
        }

        /// <summary>
        /// Applies a state received as an int and does nothing if it equals the current one. Each
        /// case repeats the entry steps of the matching transition in UpdateThrower, but WalkIn
        /// does not choose start or end points and Throwing launches nothing; positions come
        /// through the setters above.
        /// </summary>
        public void SetThrowerState(int a_iState)
        {
            if ((int)m_eThrowerState != a_iState)
            {
                m_eThrowerState = (EThrowerState)a_iState;

                switch (m_eThrowerState)
                {
                    case EThrowerState.Idle:
                        m_RenderableBall.SetVisibility(false);
                        m_RenderableSpec.SetVisibility(false);
                        return;
                    case EThrowerState.WalkIn:
                        {
                            if (m_bThrowerLeftSide)
                            {
                                m_RenderableSpec.SetTextureLeftToRight();
                            }
                            else
                            {
                                m_RenderableSpec.SetTextureRightToLeft();
                            }

                            m_fMissileTimer = 0.0f;

                            StartAnimation(m_AnimationWalk);
                            m_RenderableSpec.SetVisibility(true);
                            m_RenderableBall.SetVisibility(true);

                            m_fBallTimer = 0.0f;
                            return;
                        }
                    case EThrowerState.Waiting:
                        StartAnimation(m_AnimationStatic);
                        m_fMissileTimer = 0.0f;
                        return;
                    // Matches the throw entry in UpdateThrower: timer reset, throw animation,
                    // missile asleep, held ball hidden, missile small and grey. The launch itself
                    // comes separately through SetMissileAlive.
                    case EThrowerState.Throwing:
                        {
                            m_fMissileTimer = 0.0f;

                            StartAnimation(m_AnimationThrow);

                            CRandom.GetRandom();

                            m_Missile.GetForm().SetAwake(false);
                            m_RenderableBall.SetVisibility(false);

                            m_Missile.SetScale(0.57f);

                            m_Missile.GetRenderable().SetColor(new Color(200, 200, 200, 255));
                        }
                        return;
                    // Gives the missile full size and white, as the end of Throwing does in
                    // UpdateThrower, and restarts the timer for the walk out.
                    case EThrowerState.WalkOut:
                        StartAnimation(m_AnimationWalk);
                        m_Missile.SetScale(1.0f);

                        m_Missile.GetRenderable().SetColor(Color.White);

                        m_fMissileTimer = 0.0f;
                        break;
                }

                return;
            }
        }
    }
}
