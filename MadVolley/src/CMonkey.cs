/*
 * Drives a jungle sprite that hides, pops up, waits, walks sideways and knocks any ball it touches
 * back into play, using a timed state machine over EMonkeyAction. Start must run first: it builds
 * the scene node, the renderable and its four clips, the collision circle and the sounds, and it
 * sets the initial state. Each Update advances the shared m_fTimer (only while the first ball is
 * launched), lets UpdateAction switch or step the current action, copies m_v2Position to the scene
 * node and collision circle, then steps the animation. Ball contact reaches the object through
 * ManageCollision, which starts Smashing; UpdateSmash pulls the ball in and then launches it.
 * GetAction and SetAction expose the state as an int, and on a client that is the only way the
 * state changes on a timer.
 */
using SoulEngine.Core;
using SoulEngine.Graphic;
using SoulEngine.Game;
using SoulEngine.Services;
using SoulEngine.Tools;
using Microsoft.Xna.Framework;
using System;


namespace MadVolley
{
    public class CMonkey : IUpdatable, IUnloadable, IObjectMovable, IOwner, IAudioEmitter, ITravelingStarter
    {
        /// <summary>
        /// 2D position shared by the scene node, the collision circle, the audio emitter and the
        /// smash end point.
        /// </summary>
        protected Vector2 m_v2Position = Vector2.Zero;
        /// <summary>
        /// X goal while Moving; UpdateAnimation also compares it with the position to play the run
        /// clip backwards.
        /// </summary>
        protected Vector2 m_v2PositionTarget = Vector2.Zero;

        protected const float MONKEY_RADIUS         = 0.5f;
        protected const float MONKEY_COLLISION_RADIUS = 0.5f;
        protected const float MONKEY_SMASH_PREP_TIME = 0.3f;
        /// <summary>
        /// Hidden respawn X is drawn across this full range; a Moving target is drawn between 0 and
        /// one of these bounds.
        /// </summary>
        protected const float MONKEY_XPOS_MIN       = -5.0f;
        protected const float MONKEY_XPOS_MAX       = 5.0f;

        protected const float MONKEY_APPEARING_TIME = 1.3f;
        protected const float MONKEY_DISAPPEARING_TIME = 0.7f;
        /// <summary>
        /// A hidden spell lasts MONKEY_HIDDEN_MIN_TIME plus a random draw scaled by
        /// MONKEY_HIDDEN_OFFSET_TIME, for example 2 + 0.5*5 = 4.5 s.
        /// </summary>
        protected const float MONKEY_HIDDEN_MIN_TIME= 2.0f;
        protected const float MONKEY_HIDDEN_OFFSET_TIME = 5.0f;
        protected const float MONKEY_WAITING_MAX_TIME=3.0f;
        protected const float MONKEY_X_SPEED = 2.5f;
        /// <summary>
        /// Length of the velocity vector that ComputeBallImpulsion returns.
        /// </summary>
        protected const float MONKEY_SMASH_IMP = 15.0f;

        /// <summary>
        /// GetAction and SetAction exchange these members as their ordinal ints, so reordering them
        /// changes what those ints mean.
        /// </summary>
        protected enum EMonkeyAction
        {
            Hidden,
            Hidding,
            Appearing,
            Moving,
            Waiting,
            Smashing
        }

        protected CRenderable3D m_Renderable;
        protected CTextureAnimation m_AnimationsStatic;
        protected CTextureAnimation m_AnimationsSmash;
        protected CTextureAnimation m_AnimationsMove;
        protected CTextureAnimation m_AnimationsHello;
        protected CSoundInstance m_SoundHit;
        protected CSoundInstance m_SoundHello;
        protected CRound m_Round = new CRound();

        protected CTextureAnimation m_CurrentAnimation;

        protected CSceneNode m_SceneNode;

        /// <summary>
        /// Seconds spent in the current action. StartNewAction resets it to zero, and Update adds
        /// time only while ball 0 is launched, so every phase freezes between rallies.
        /// </summary>
        protected float m_fTimer;
        /// <summary>
        /// Delay before m_eNextAction starts. A negative value switches the timed change off, and
        /// the action must then end on its own.
        /// </summary>
        protected float m_fNextActionTimer;

        protected CBall m_SmashedBall;
        /// <summary>
        /// Start and end of the straight-line pull that UpdateSmash applies to the held ball.
        /// </summary>
        protected Vector2 m_v2SmahBallIniPos;
        protected Vector2 m_v2SmahBallFinPos;

        protected EMonkeyAction m_eCurrentAction;
        protected EMonkeyAction m_eNextAction;

        /// <summary>
        /// Standing Y while the sprite is visible. The hidden Y is m_fMonkeyYAppearingPos + 1.5.
        /// </summary>
        protected float m_fMonkeyYPos;
        protected float m_fMonkeyYAppearingPos;

     

        /// <summary>
        /// Releases everything Start created, in no particular order. Start must have run, because
        /// every field is dereferenced without a null check.
        /// </summary>
        public virtual void Unload()
        {
            // Unregister sounds
            m_SoundHello.Unload();
            m_SoundHit.Unload();

            // Unregister Model
            m_Renderable.Unload();
            CGame.m_GameMgr.UnregisterUpdatable(this);

            // Unregister Animations
            m_AnimationsStatic.Unload();
            m_AnimationsSmash.Unload();
            m_AnimationsMove.Unload();
            m_AnimationsHello.Unload();

            // Unregister Collision
            CServiceCollision pScolisionMgr = CYellowPages.GetServiceCollision();
            // Removes the same m_Round that CreateCollisionForms registered.
            pScolisionMgr.UnregisterFormDynamic(m_Round);
        }

        /// <summary>
        /// The rectangle is attached to m_SceneNode, so the node must already exist; Start creates
        /// it before calling this method.
        /// </summary>
        protected void CreateRenderable()
        {
            // Create Model

            m_Renderable = CGame.m_GraphicManager.Create3DRectangle(1.7f, 1.7f, m_SceneNode, (string)null);

            // STATIC

            m_AnimationsStatic = new CTextureAnimation();
            m_AnimationsStatic.SetFirstNameIndex(0);
            m_AnimationsStatic.CreateAnimation(CGame.m_LevelContent, "Sprites/Field/Jungle/Npc_Monkey_Static_p", 24, 1.0f, 5);

            // SMASH

            m_AnimationsSmash = new CTextureAnimation();
            m_AnimationsSmash.SetFirstNameIndex(0);
            m_AnimationsSmash.CreateAnimation(CGame.m_LevelContent, "Sprites/Field/Jungle/Npc_Monkey_Shoot_p", 24, 1.0f, 5);

            // MOVE

            m_AnimationsMove = new CTextureAnimation();
            m_AnimationsMove.SetFirstNameIndex(0);
            m_AnimationsMove.CreateAnimation(CGame.m_LevelContent, "Sprites/Field/Jungle/Npc_Monkey_Run_p", 20, 0.5f, 5);

            // HELLO

            m_AnimationsHello = new CTextureAnimation();
            m_AnimationsHello.SetFirstNameIndex(0);
            // This clip is given MONKEY_APPEARING_TIME, the same constant UpdateAppearing uses for
            // the length of the appearing phase.
            m_AnimationsHello.CreateAnimation(CGame.m_LevelContent, "Sprites/Field/Jungle/Npc_Monkey_Spawn_p", 24, MONKEY_APPEARING_TIME, 5);
        }

        /// <summary>
        /// Registers the circle as a Hero-type form that collides with Ball forms, with the owner
        /// set so ManageCollision can be routed back to this object.
        /// </summary>
        protected void CreateCollisionForms()
        {
            // Create Forms
            CServiceCollision pScolisionMgr = CYellowPages.GetServiceCollision();
            pScolisionMgr.RegisterFormDynamic(m_Round);
            m_Round.SetOwner(this);
            m_Round.SetFormType((uint)EFormType.Hero);
            m_Round.SetFormCollideWithType((uint)EFormType.Ball);
            m_Round.m_fRadius = MONKEY_RADIUS;
        }

        public virtual void Start()
        {
            // The factor is 1.0 when GetScreenRatio returns 16/9, since 16/(16/9*9) = 1. If it
            // returns 4/3, the factor is 1 + 0.5*(16/12 - 1) ≈ 1.167, fSeeFoot ≈ 10.15 and the
            // appearing Y ≈ 9.65.
            float fScreenFactor = 1.0f + 0.5f*(16.0f/(CGame.GetScreenRatio()*9.0f) - 1.0f);
            float fSeeFoot = 8.7f * fScreenFactor;

            m_fMonkeyYPos = 8.2f;
            // At a factor of 1 this gives 8.7 - 0.5 = 8.2, so the hidden row sits at 9.7.
            m_fMonkeyYAppearingPos = fSeeFoot - MONKEY_RADIUS;

            m_SceneNode = new CSceneNode();
            m_SceneNode.SetPosition(new Vector3(0, 0.0f, 0.0f));
            m_SceneNode.SetScale(1.0f);
            CGame.m_SceneTree.AttachChild(m_SceneNode);

            // Must come before StartAnimation, which binds clips to m_Renderable.
            CreateRenderable();

            CreateCollisionForms();

            StartAnimation(m_AnimationsStatic, 0);
            


            m_fTimer = 0;
            m_SmashedBall = null;
            m_eCurrentAction = EMonkeyAction.Hidden;
            m_eNextAction = EMonkeyAction.Appearing;
            // The first pop-up waits only the random draw times 5, unlike later hidden spells,
            // which add the 2 s minimum.
            m_fNextActionTimer = CRandom.GetRandom()*5.0f;
            // The circle stays asleep while hidden, so the ball passes through. UpdateAppearing
            // wakes it again.
            m_Round.SetAwake(false);
            // This depends on m_fMonkeyYAppearingPos being set above.
            m_v2Position = ComputeNewPosition(true);

            // Sounds are created last, but Unload expects them to exist.
            m_SoundHit = new CSoundInstance(CGame.m_ContentManager.GetSound(EContentSound.SingeHit), this);
            m_SoundHello = new CSoundInstance(CGame.m_ContentManager.GetSound(EContentSound.Monkey), this);
        }

        public virtual void Update(CTimeManager a_Time)
        {
            if (CGame.m_aBall[0].GetLaunched())
            {
                m_fTimer += a_Time.m_fDeltaTime;
            }

            // Action logic runs first so that the position synced and the clip stepped afterwards
            // reflect this frame's movement.
            UpdateAction(a_Time);
            UpdatePositionAndOrientation();
            UpdateAnimation(a_Time.m_fDeltaTime);
        }

        public virtual void Stop()
        {
            Unload();
        }

        public virtual void Pause()
        {

        }

        public virtual void Resume()
        {

        }

        /// <summary>
        /// Restores the same starting state as Start while reusing the resources already created.
        /// </summary>
        public void ReInit()
        {
            m_SmashedBall = null;
            StartAnimation(m_AnimationsStatic, 0);
            m_fTimer = 0;
            m_SmashedBall = null;
            m_eCurrentAction = EMonkeyAction.Hidden;
            m_eNextAction = EMonkeyAction.Appearing;
            m_fNextActionTimer = CRandom.GetRandom()*5.0f;
            m_Round.SetAwake(false);
            m_v2Position = ComputeNewPosition(true);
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
        /// The emitter sits at the sprite's 2D position on the Z = 0 plane.
        /// </summary>
        public Vector3 GetAudioEmitterPosition()
        {
            Vector3 Position = Vector3.Zero;
            Position.X = m_v2Position.X;
            Position.Y = m_v2Position.Y;
            Position.Z = 0.0f;
            return Position;
        }

        public Vector3 GetAudioEmitterAt()
        {
            Vector3 At = Vector3.Zero;
            At.X = 0;
            At.Y = 0;
            At.Z = 1.0f;
            return At;
        }

        public Vector3 GetAudioEmitterUp()
        {
            Vector3 Up = Vector3.Zero;
            Up.X = 0;
            Up.Y = 1;
            Up.Z = 0;
            return Up;
        }

        public Vector3 GetAudioEmitterVelocity()
        {
            Vector3 Velocity = Vector3.Zero;
            Velocity.X = 0;
            Velocity.Y = 0;
            Velocity.Z = 1;
            return Velocity;
        }

        public void SetPosition(Vector2 a_v2Pos)
        {
            m_v2Position = a_v2Pos;
        }

        public Vector2 GetPosition()
        {
            return m_v2Position;
        }

        public virtual void Draw()
        {
        }

        protected virtual void UpdatePositionAndOrientation()
        {
            // position

            Vector2 v2Position = m_v2Position;
            Vector3 v3Position = Vector3.Zero;
            v3Position.X = v2Position.X;
            v3Position.Y = v2Position.Y;
            v3Position.Z = 0.0f;

            // Resetting to identity first keeps the node's transform limited to this translation
            // and the scale set in Start.
            m_SceneNode.SetMatrix(Matrix.Identity);
            m_SceneNode.SetPosition(v3Position);
            // Keeps the collision circle aligned with the drawn sprite.
            m_Round.m_v2Position = m_v2Position;
        }

        /// <summary>
        /// For each contact, the form that is not m_Round is the other party. A ball touched
        /// outside Smashing is grabbed if it accepts control: its position is stored as the pull
        /// start, and the pull end is set just below the sprite, for example a sprite at (2, 8.2)
        /// with a ball radius of 0.3 gives (2, 7.4).
        /// </summary>
        public void ManageCollision(CCollisionList a_ColList, bool a_bDynamic)
        {
            CCollisionList pCollisionList = a_ColList;
            bool bBallCollision = false;
            foreach (ICollision pCollision in pCollisionList)
            {
                CCollision2D pCollisionFrm2D = (CCollision2D) pCollision;
                CCollisionParameters pCollisionParameters;
                pCollisionFrm2D.ComputeCollisionParameters(out pCollisionParameters);
                CCollisionParameters2D pCollisionParameters2D = (CCollisionParameters2D) pCollisionParameters;
                IForm pFrmColided;
                if (pCollisionFrm2D.GetFormFirst() == m_Round)
                {
                    pFrmColided = pCollisionFrm2D.GetFormSecond();
                }
                else
                {
                    pFrmColided = pCollisionFrm2D.GetFormFirst();
                }

                if (pFrmColided.GetOwner() is CBall)
                {
                    bBallCollision = true;
                    // Skipping this while Smashing keeps the held ball from being replaced
                    // mid-pull.
                    if (m_eCurrentAction != EMonkeyAction.Smashing)
                    {
                        m_SmashedBall = (CBall) pFrmColided.GetOwner();
                        if (m_SmashedBall.CanTakeControl(this))
                        {
                            m_v2SmahBallIniPos = m_SmashedBall.GetPosition();
                            m_v2SmahBallFinPos = m_v2Position;
                            m_v2SmahBallFinPos.Y -= MONKEY_RADIUS + m_SmashedBall.GetRadius();
                            m_SmashedBall.TakeControl(this);
                            StartNewAction(EMonkeyAction.Smashing);
                        }
                        else
                        {
                            // Clears the reference so a refused ball never counts as held.
                            m_SmashedBall = null;
                        }
                    }
                }
            }


            // UpdateSmash nulls m_SmashedBall after the launch, so the first dynamic pass without
            // ball contact ends the smash. The short random delay and timer reset overwrite
            // whatever StartNewAction chose.
            if (a_bDynamic && !bBallCollision && m_eCurrentAction==EMonkeyAction.Smashing && m_SmashedBall==null)
            {
                StartNewAction(m_eNextAction);
                m_fNextActionTimer = CRandom.GetRandom()*2.0f;
                m_fTimer = 0.0f;
            }
        }

        /// <summary>
        /// A null clip leaves the current clip playing.
        /// </summary>
        protected void StartAnimation(CTextureAnimation a_pAnimation, float a_fBlend)
        {
            if (a_pAnimation != null)
            {
                m_CurrentAnimation = a_pAnimation;
                m_CurrentAnimation.StartAnimation(m_Renderable, a_fBlend);
            }
        }

        /// <summary>
        /// The smash and spawn clips play once and then fall back to the static clip. The run clip
        /// steps backwards when the target lies to the left. Each early return keeps a clip from
        /// being advanced twice in one frame.
        /// </summary>
        protected virtual void UpdateAnimation(float a_fdt)
        {
            if (m_CurrentAnimation != null)
            {
                // Conditional animations
                if (m_CurrentAnimation == m_AnimationsSmash && m_CurrentAnimation.IsAnimLastFrame(a_fdt))
                {
                    StartAnimation(m_AnimationsStatic, 0.0f);
                    return;
                }

                if (m_CurrentAnimation == m_AnimationsHello && m_CurrentAnimation.IsAnimLastFrame(a_fdt))
                {
                    StartAnimation(m_AnimationsStatic, 0.0f);
                    return;
                }

                if (m_CurrentAnimation == m_AnimationsMove && m_v2PositionTarget.X<m_v2Position.X)
                {
                    
                    m_CurrentAnimation.UpdateAnimation(-a_fdt);
                    return;
                }
               

                // Advance
                m_CurrentAnimation.UpdateAnimation(a_fdt);
            }
        }

        /// <summary>
        /// For the first MONKEY_SMASH_PREP_TIME seconds the ball is interpolated from its grab
        /// point to the pull end; at 0.15 s, fT = 0.5 puts it at the midpoint. After that the ball
        /// is released, launched with a computed velocity and dropped from m_SmashedBall, which
        /// lets ManageCollision leave Smashing.
        /// </summary>
        protected void UpdateSmash(CTimeManager a_Time)
        {
            if (m_SmashedBall != null)
            {
                if (m_fTimer < MONKEY_SMASH_PREP_TIME)
                {
                    float fT = m_fTimer/MONKEY_SMASH_PREP_TIME;
                    if (m_SmashedBall != null)
                    {
                        Vector2 v2NewPos = m_v2SmahBallFinPos*fT + m_v2SmahBallIniPos*(1.0f - fT);
                        m_SmashedBall.SetPosition(v2NewPos);
                    }
                }
                else
                {
                    m_SmashedBall.ReleaseControl(this);
                    m_SmashedBall.SetLaunched(true);
                    Vector2 v2Impulsion = ComputeBallImpulsion();
                    m_SmashedBall.SetVelocity(v2Impulsion);
                    m_SmashedBall.ActivateSpeedParticles();
                    m_SmashedBall = null;
                    CGame.StartQuakeCamera();
                    m_SoundHit.Play();
                }
            }
        }

        /// <summary>
        /// A timed change fires only when a delay is set, it has elapsed and this is not a client.
        /// The early return means the new action's own update first runs on the next frame.
        /// </summary>
        protected void UpdateAction(CTimeManager a_Time)
        {
            if ( m_fNextActionTimer >= 0.0f && m_fTimer >= m_fNextActionTimer && !CGame.IsClient())
            {
                StartNewAction(m_eNextAction);
                return;
            }
            

            switch (m_eCurrentAction)
            {
                case EMonkeyAction.Appearing:
                    UpdateAppearing(a_Time.m_fDeltaTime);
                    break;

                case EMonkeyAction.Hidden:
                    break;
                case EMonkeyAction.Waiting:
                    break;

                case EMonkeyAction.Hidding:
                    UpdateHidding(a_Time.m_fDeltaTime);
                    // Keeps the circle asleep for the whole retreat so the ball cannot hit a
                    // vanishing sprite.
                    m_Round.SetAwake(false);
                    break;

                case EMonkeyAction.Moving:
                    UpdateMoving(a_Time.m_fDeltaTime);
                    break;

                case EMonkeyAction.Smashing:
                    UpdateSmash(a_Time);
                    break;
            }
        }

        /// <summary>
        /// Resets the timer, prepares the requested action and picks its successor.
        /// m_eCurrentAction is assigned last, so the Waiting case can still see which action
        /// preceded it.
        /// </summary>
        protected void StartNewAction(EMonkeyAction a_eAction)
        {
            m_fTimer = 0.0f;
            switch (a_eAction)
            {
                case EMonkeyAction.Appearing:
                    m_SoundHello.Play();
                    StartAnimation(m_AnimationsHello, 0);
                    m_eNextAction = EMonkeyAction.Waiting;
                    // No timer here: UpdateAppearing starts m_eNextAction when the spawn time runs
                    // out.
                    m_fNextActionTimer = -1.0f;
                    m_v2Position.Y = m_fMonkeyYPos;
                    break;

                case EMonkeyAction.Hidden:
                    // Teleports to a random X on the hidden row while the sprite is out of view.
                    m_v2Position = ComputeNewPosition(true);
                    m_eNextAction = EMonkeyAction.Appearing;
                    m_fNextActionTimer = MONKEY_HIDDEN_MIN_TIME + CRandom.GetRandom()*MONKEY_HIDDEN_OFFSET_TIME;
                    break;

                case EMonkeyAction.Hidding:
                    m_eNextAction = EMonkeyAction.Hidden;
                    m_fNextActionTimer = -1.0f;
                    break;

                case EMonkeyAction.Moving:
                    StartAnimation(m_AnimationsMove, 0);
                    m_v2PositionTarget = ComputeNewPosition(false);
                    m_fNextActionTimer = -1.0f;
                    m_eNextAction = EMonkeyAction.Waiting;
                    break;

                case EMonkeyAction.Smashing:
                    // Passes this object to CGame.StartTraveling; GetTravelingEndPos on this class
                    // returns a point 1.9 units below the sprite.
                    CGame.StartTraveling(this);
                    StartAnimation(m_AnimationsSmash, 0);
                    m_fNextActionTimer = -1.0f;
                    // A random draw above MONKEY_SMASH_PREP_TIME (0.3) leads to Waiting after the
                    // smash, and any other draw leads to Hidding.
                    if (CRandom.GetRandom()>MONKEY_SMASH_PREP_TIME)
                    {
                        m_eNextAction = EMonkeyAction.Waiting;
                    }
                    else
                    {
                        m_eNextAction = EMonkeyAction.Hidding;
                    }
                    
                    break;

                case EMonkeyAction.Waiting:
                    // Waits 0.5 s plus the random draw scaled by 3, for example 0.5 + 0.6*3 = 2.3
                    // s.
                    m_fNextActionTimer = 0.5f + CRandom.GetRandom()*3.0f;
                    // Right after appearing the sprite always walks. Otherwise the same 0.3
                    // threshold chooses between walking and hiding.
                    if (m_eCurrentAction==EMonkeyAction.Appearing || CRandom.GetRandom()>MONKEY_SMASH_PREP_TIME)
                    {
                        m_eNextAction = EMonkeyAction.Moving;
                    }
                    else
                    {
                        m_eNextAction = EMonkeyAction.Hidding;
                    }
                    break;
            }
            m_eCurrentAction = a_eAction;
        }

        /// <summary>
        /// The circle wakes once half of the 1.3 s spawn has passed (0.65 s). At the end, Y is
        /// fixed to the standing row and the queued action, Waiting, begins.
        /// </summary>
        protected void UpdateAppearing(float a_fdt)
        {
            float fT = m_fTimer/MONKEY_APPEARING_TIME;
            if (fT<1.0f)
            {
                if (fT>0.5f)
                {
                    m_Round.SetAwake(true);
                }
            }
            else
            {
                m_Round.SetAwake(true);
                m_v2Position.Y = m_fMonkeyYPos;
                StartNewAction(m_eNextAction);
            }
        }

        /// <summary>
        /// Y moves linearly from the standing row to the hidden row over 0.7 s. At 16:9 it goes
        /// from 8.2 to 9.7, and at 0.35 s it is 8.95. When the time is up, the queued Hidden action
        /// teleports the sprite.
        /// </summary>
        protected void UpdateHidding(float a_fdt)
        {
            float fT = m_fTimer/MONKEY_DISAPPEARING_TIME;
            if (fT < 1.0f)
            {
                m_v2Position.Y = fT*(m_fMonkeyYAppearingPos + 1.5f) + (1.0f - fT)*m_fMonkeyYPos;
            }
            else
            {
                m_v2Position.Y = m_fMonkeyYAppearingPos + 1.5f;
                StartNewAction(m_eNextAction);
            }
        }

        /// <summary>
        /// Steps 2.5 units per second toward the target and clamps on arrival so it never
        /// overshoots, then switches to the static clip and Waiting.
        /// </summary>
        protected void UpdateMoving(float a_fdt)
        {
            if (m_v2Position.X < m_v2PositionTarget.X)
            {
                m_v2Position.X += MONKEY_X_SPEED * a_fdt;
                if (m_v2Position.X >= m_v2PositionTarget.X)
                {
                    m_v2Position.X = m_v2PositionTarget.X;
                    StartAnimation(m_AnimationsStatic, 0);
                    StartNewAction(EMonkeyAction.Waiting);
                }
            }
            else
            {
                m_v2Position.X -= MONKEY_X_SPEED * a_fdt;
                if (m_v2Position.X <= m_v2PositionTarget.X)
                {
                    m_v2Position.X = m_v2PositionTarget.X;
                    StartAnimation(m_AnimationsStatic, 0);
                    StartNewAction(EMonkeyAction.Waiting);
                }
            }
        }

        /// <summary>
        /// Hidden picks any X in [-5, 5] on the hidden row, for example a draw of 0.25 gives -2.5.
        /// Visible picks a target on the opposite side of centre, so it reads m_v2Position and
        /// needs it to be current.
        /// </summary>
        protected Vector2 ComputeNewPosition(bool a_bHidden)
        {
            Vector2 v2Res = Vector2.Zero;
            if (a_bHidden)
            {
                v2Res.Y = m_fMonkeyYAppearingPos + 1.5f;
                v2Res.X = MONKEY_XPOS_MIN + CRandom.GetRandom() * (MONKEY_XPOS_MAX - MONKEY_XPOS_MIN);
            }
            else
            {
                v2Res.Y = m_fMonkeyYPos;
                // At exactly X = 0 the target is drawn on the positive side.
                if (m_v2Position.X > 0)
                {
                    v2Res.X = CRandom.GetRandom() * MONKEY_XPOS_MIN;
                }
                else
                {
                    v2Res.X = CRandom.GetRandom() * MONKEY_XPOS_MAX;
                }
            }

            return v2Res;
        }

        /// <summary>
        /// Returns the spot 1.9 units below the sprite, near where the pulled ball ends up.
        /// </summary>
        public virtual Vector2 GetTravelingEndPos()
        {
            Vector2 v2Res = m_v2Position;
            v2Res.Y -= 1.9f;
            return v2Res;
        }

        /// <summary>
        /// Picks a random angle in [f2, fHalfAngle], with the sign depending on the last team to
        /// touch the ball, and returns (sin, -cos) scaled by 15, so angle 0 points straight down in
        /// -Y. X values inside (-1, 1) are pushed to ±1 first. For Team_Right at X = -4, f2 =
        /// sqrt(4)*1.413716650*0.47 ≈ 1.329, so the angle lies between about 1.329 and 1.414.
        /// </summary>
        protected Vector2 ComputeBallImpulsion()
        {
            Team eLastTeam = CGame.m_GameMgr.GetLastBallCollisionTeam();
            Vector2 v2Res = Vector2.Zero;


            float a_fAngle;
            float f2;
            float fHalfAngle = 1.413716650f;
            float fMonkeyXpos = m_v2Position.X;
            if (eLastTeam == Team.Team_Right)
            {
                if (fMonkeyXpos < 1.0f && fMonkeyXpos > -1.0f)
                {
                    fMonkeyXpos = -1.0f;
                }

                if (fMonkeyXpos < 0.0f)
                {
                    f2 = (float)Math.Sqrt(-fMonkeyXpos) * fHalfAngle * 0.47f;
                }
                else
                {
                    // On the far side, the lower bound turns negative and the upper bound shrinks.
                    // At X = 3, f2 ≈ -0.636 and fHalfAngle ≈ 1.4137 - 0.212 ≈ 1.202.
                    f2 = -fMonkeyXpos * fHalfAngle * 0.15f;
                    fHalfAngle -= fMonkeyXpos * fHalfAngle * 0.05f;
                }

                
                a_fAngle = f2 + CRandom.GetRandom()*(fHalfAngle - f2);
            }
            else
            {
                if (fMonkeyXpos < 1.0f && fMonkeyXpos > -1.0f)
                {
                    fMonkeyXpos = 1.0f;
                }

                if (fMonkeyXpos > 0.0f)
                {
                    f2 = (float)Math.Sqrt(fMonkeyXpos) * fHalfAngle * 0.47f;
                }
                else
                {
                    f2 = fMonkeyXpos * fHalfAngle * 0.15f;
                    fHalfAngle += fMonkeyXpos * fHalfAngle * 0.05f;
                }


                // Mirrors the Team_Right computation and negates the result, so this ball gets a
                // negative-angle direction with a negative X component.
                a_fAngle = -(f2 + CRandom.GetRandom()*(fHalfAngle - f2));
            }
            v2Res.X = (float)Math.Sin(a_fAngle);
            v2Res.Y = -(float)Math.Cos(a_fAngle);
            v2Res *= MONKEY_SMASH_IMP;
            return v2Res;
        }

        /// <summary>
        /// Ordinal of the current EMonkeyAction, the form SetAction accepts back.
        /// </summary>
        public int GetAction()
        {
            return (int)m_eCurrentAction;
        }

        /// <summary>
        /// Applies an externally chosen action only when it differs from the current one. If a held
        /// ball is being smashed, it is released and launched first; unlike UpdateSmash, no new
        /// velocity is set here.
        /// </summary>
        public void SetAction(int a_iAction)
        {
            if (a_iAction != (int) m_eCurrentAction)
            {
                if (m_eCurrentAction == EMonkeyAction.Smashing && m_SmashedBall != null)
                {
                    // Release Ball
                    m_SmashedBall.ReleaseControl(this);
                    m_SmashedBall.SetLaunched(true);
                    m_SmashedBall.ActivateSpeedParticles();
                    m_SmashedBall = null;
                    CGame.StartQuakeCamera();
                    m_SoundHit.Play();
                }

                // StartNewAction resets the timer and stores the cast value as the current action;
                // an int matching no member goes through the switch unchanged.
                StartNewAction((EMonkeyAction) a_iAction);
            }
        }

        public Vector2 GetPositionTarget()
        {
            return m_v2PositionTarget;
        }

        /// <summary>
        /// Sets the goal that UpdateMoving walks toward and UpdateAnimation compares for the run
        /// direction.
        /// </summary>
        public void SetPositionTarget(Vector2 a_v2PositionTarget)
        {
            m_v2PositionTarget = a_v2PositionTarget;
        }
    }
}
