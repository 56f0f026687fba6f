/*
 * Implements the camera hero, a CHero whose power stops time, draws a spiral of particles around
 * the point (0, 4.35) and turns the view upside down. ManagePowerGauge drives the local sequence
 * by m_fPowerTimer: trigger and time stop, a camera flip at 1.15 s, a time restart at 1.65 s, and
 * an upright view again once ball 0 crosses X = 0 in the watched direction. Update emits the
 * spiral and, for a gamer not local to this machine, advances the timer and runs the crossing test
 * itself. SetState undoes one flip when leaving TurnCamera. Motion uses fixed 0.005 s steps, and
 * the collision circle m_Round is kept in step with m_v2Position.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoulEngine.Core;
using SoulEngine.Game;
using SoulEngine.Graphic;
using SoulEngine.Services;

namespace MadVolley
{
  public class CHeroCamera : CHero
  {
    /// <summary>
    /// Emitter for the spiral; its live particles are mirrored through (0, 4.35) whenever the
    /// camera is flipped.
    /// </summary>
    protected CParticleEmitter m_ParticlesCam;
    /// <summary>
    /// Spiral parameter in seconds. It is advanced in 0.025 steps and reset to -0.025 when the
    /// power starts, so the first particle lands at parameter 0, the centre point (0, 4.35, 0.2).
    /// </summary>
    protected float m_fParticleTimer;
    /// <summary>
    /// Ball 0 position from the previous check, compared with the current one to detect the ball
    /// crossing X = 0.
    /// </summary>
    protected Vector2 m_v2PreviousBallPos;
    /// <summary>
    /// Circular collision form that follows m_v2Position; registered in CreateCollisionForms and
    /// unregistered in Unload.
    /// </summary>
    protected CRound m_Round = new CRound();
    /// <summary>
    /// Angle in radians per spiral second; at 30 the spiral makes about 4.8 turns per spiral
    /// second.
    /// </summary>
    protected float m_fFXRotationSpeed = 30.0f;
    /// <summary>
    /// Radius growth per spiral second: at parameter 0.225 a particle sits 2.7 units from the
    /// centre.
    /// </summary>
    protected float m_fFXMoveSpeed = 12.0f;

    /// <summary>
    /// Construct a camera hero object
    /// </summary>
    public CHeroCamera()
      : base()
    {
      // Coefficient inherited from CHero, set for this hero before any other setup.
      m_fPowerRaiseCoef = 0.7f;
    }

    /// <summary>
    /// Start updating and drawing this hero
    /// </summary>
    public override void Start()
    {
      base.Start();
      // ReInit runs after base.Start, so the collision circle is snapped to the start position and
      // any running power is cancelled with the upright view restored.
      ReInit();
    }

    /// <summary>
    /// Stop updating and drawing this hero
    /// </summary>
    public override void Stop()
    {
      base.Stop();
      // Zero delay passed to TimedParticleKill for the spiral emitter when the hero stops.
      m_ParticlesCam.TimedParticleKill(0.0f);
    }

    /// <summary>
    /// Release the bot
    /// </summary>
    public override void Unload()
    {
      base.Unload();
      // The collision circle is removed from the collision service before the emitter is released;
      // both are created by this class.
      CServiceCollision ServiceCollision = CYellowPages.GetServiceCollision();
      ServiceCollision.UnregisterFormDynamic(m_Round);
      m_ParticlesCam.Unload();
    }

    /// <summary>
    /// Create a form that can be rendered and updated
    /// </summary>
    protected override void CreateRenderable()
    {
      // Square quad of 1.95 by 1.95 attached to m_SceneNode, textured with the camera hero image.
      m_Renderable = CGame.m_GraphicManager.Create3DRectangle(1.95f, 1.95f, m_SceneNode, CGame.m_ContentManager.GetHeroTexture(EHero.HERO_CAMERA));
    }

    /// <summary>
    /// Create a form for collision
    /// </summary>
    protected override void CreateCollisionForms()
    {
      // Form
      CYellowPages.GetServiceCollision().RegisterFormDynamic(m_Round);
      // Type 2 and collide-with type 13 are passed as they stand; the radius is the shared
      // HERO_DEFAULT_RADIUS.
      m_Round.SetOwner(this);
      m_Round.SetFormType(2);
      m_Round.SetFormCollideWithType(13);
      m_Round.m_fRadius = HERO_DEFAULT_RADIUS;
    }

    /// <summary>
    /// Create camara specific elements like particle systems
    /// </summary>
    protected override void CreateSpecificElements()
    {
      // Spiral emitter attached to the scene tree root, not to the hero's node; its settings are
      // then written through the object returned by GetSettings.
      m_ParticlesCam = CGame.m_FXManager.CreateParticleEmitter(40, CGame.m_SceneTree, "Sprites/FX/Particle_Cam");
      CParticleEmitterSettings ParticleSett = m_ParticlesCam.GetSettings();
      ParticleSett.cInitialColor = Color.White;
      ParticleSett.cFinalColor = Color.White;
      ParticleSett.iNbParticle = 1;
      ParticleSett.fEmittionGape = 0.03f;
      ParticleSett.fMaxLife = 1.2f;
      // Speed, bias, acceleration and emission box are all zero and the size stays 5 by 5, so
      // where each particle appears comes from the matrix given to Impulse.
      ParticleSett.fInitialSpeed = 0.0f;
      ParticleSett.fInitialSpeedBias = 0.0f;
      ParticleSett.v3InitialAcc = new Vector3(0.0f, 0.0f, 0.0f);
      ParticleSett.v2InitialSize = new Vector2(5.0f, 5.0f);
      ParticleSett.v2FinalSize = new Vector2(5.0f, 5.0f);
      ParticleSett.v3EmissionBox = new Vector3(0.0f, 0.0f, 0.0f);
      ParticleSett.fFinalRotationSpeed = 40.0f;
    }

    /// <summary>
    /// Retrieve power for this hero
    /// </summary>
    /// <returns></returns>
    public override EPower GetPower()
    {
      // Identifies this hero's power as EPower.Camera.
      return EPower.Camera;
    }

    /// <summary>
    /// Update the bot
    /// </summary>
    /// <param name="a_Time"></param>
    public override void Update(CTimeManager a_Time)
    {
      // Base update runs first. The rest emits spiral particles and, for a gamer that is not
      // local, advances m_fPowerTimer by the real delta and runs the crossing test here.
      base.Update(a_Time);

      // If not local gamer, launch power gauge simulation
      if (!CGame.IsLocalGamer((int)m_ui32HeroIndex))
      {
        // Update timer
        m_fPowerTimer += a_Time.m_fRealDeltaTime;

        // If power launched, launch particles
        if (m_bPowerLaunched && m_fPowerTimer < 1.2f && m_fPowerTimer > 0.3f)
        {
          // The gap between the timer, offset by 0.3 s, and the particle timer is scaled by 1.2
          // and cut into 0.025 steps. Example: timer 0.5 with particle timer -0.025 gives 1.2 *
          // 0.225 = 0.27, so the loop fires 10 times and leaves the particle timer at 0.225; at
          // timer 0.52 the gap is negative and nothing is emitted; at 0.55 one particle follows.
          float fTimer = (1.2f * (m_fPowerTimer - m_fParticleTimer - 0.3f));
          while (fTimer >= 0.025f)
          {
            m_fParticleTimer += 0.025f;
            fTimer -= 0.025f;

            // Archimedean spiral around (0, 4.35) at z 0.2: angle p * 30 radians and radius p *
            // 12, with p the particle timer.
            float fRotation = m_fParticleTimer * m_fFXRotationSpeed;
            float fMove = m_fParticleTimer * m_fFXMoveSpeed;
            Vector3 v3PosParticle = Vector3.Zero;
            v3PosParticle.X = fMove * (float)System.Math.Cos(fRotation);
            v3PosParticle.Y = 4.35f + fMove * (float)System.Math.Sin(fRotation);
            v3PosParticle.Z = 0.2f;
            Matrix PositionMatrix = Matrix.Identity;
            PositionMatrix.Translation = v3PosParticle;

            // Each loop step emits one impulse at the translation of this matrix; its rotation
            // stays identity.
            m_ParticlesCam.Impulse(PositionMatrix);
          }
        }

        // Test if time should be unpaused
        if (m_bPowerLaunched && CGame.GetTimeStopper() != this)
        {
          // Only the first ball is watched. The test fires when the ball passes X = 0 between two
          // checks: from X > 0 to X <= 0 for Team_Left, or from X < 0 to X >= 0 for Team_Right.
          // Otherwise the position is stored for the next check.
          Vector2 v2BallPos = CGame.m_aBall[0].GetPosition();
          if ((m_eHeroTeam == Team.Team_Left && v2BallPos.X <= 0.0f && m_v2PreviousBallPos.X > 0.0f) ||
              (m_eHeroTeam == Team.Team_Right && v2BallPos.X >= 0.0f && m_v2PreviousBallPos.X < 0.0f))
          {
            CServiceCamera ServiceCamera = CYellowPages.GetServiceCamera();
            // Upright view, with up vector Vector3.Up, looking from (0, 4.35, camera distance) at
            // (0, 4.35, 0). In this branch m_bPowerLaunched stays set and the stored ball position
            // is not refreshed.
            ServiceCamera.SetCameraViewMatrix(Matrix.CreateLookAt(new Vector3(0.0f, 4.35f, CGame.GetCameraDist()), new Vector3(0.0f, 4.35f, 0.0f), Vector3.Up));
          }
          else
          {
            m_v2PreviousBallPos = v2BallPos;
          }
        }

        // This return keeps a remote hero from running the block below, which would emit the
        // spiral a second time in the same frame.
        return;
      }

      // If power launched, launch particles
      if (m_bPowerLaunched && m_fPowerTimer < 1.2f && m_fPowerTimer > 0.3f)
      {
        // Same spiral emission for the local gamer; here m_fPowerTimer is advanced by
        // ManagePowerGauge, not by this method.
        float fTimer = (1.2f * (m_fPowerTimer - m_fParticleTimer - 0.3f));
        while (fTimer >= 0.025f)
        {
          m_fParticleTimer += 0.025f;
          fTimer -= 0.025f;

          float fRotation = m_fParticleTimer * m_fFXRotationSpeed;
          float fMove = m_fParticleTimer * m_fFXMoveSpeed;
          Vector3 v3PosParticle = Vector3.Zero;
          v3PosParticle.X = fMove * (float)System.Math.Cos(fRotation);
          v3PosParticle.Y = 4.35f + fMove * (float)System.Math.Sin(fRotation);
          v3PosParticle.Z = 0.2f;
          Matrix PositionMatrix = Matrix.Identity;
          PositionMatrix.Translation = v3PosParticle;

          m_ParticlesCam.Impulse(PositionMatrix);
        }
      }
    }

    /// <summary>
    /// Draw the bot
    /// </summary>
    public override void Draw()
    {
      base.Draw();
    }

    /// <summary>
    /// Re initialize hero at the beginning of a point
    /// </summary>
    public override void ReInit()
    {
      // Re init round
      m_Round.m_v2Position = m_v2Position;

      // A power still running when a point restarts is cancelled and the upright view restored.
      // The collision circle was already moved to the current position above, and after
      // base.ReInit its pending move is cleared.
      if (m_bPowerLaunched)
      {
        m_bPowerLaunched = false;

        CServiceCamera ServiceCamera = CYellowPages.GetServiceCamera();
        ServiceCamera.SetCameraViewMatrix(Matrix.CreateLookAt(new Vector3(0.0f, 4.35f, CGame.GetCameraDist()), new Vector3(0.0f, 4.35f, 0.0f), Vector3.Up));
      }

      // Base Re init
      base.ReInit();

      // Reset velocity
      m_Round.SetMove(Vector2.Zero);
    }

    /// <summary>
    /// Compute a position using velocity, acceleration and deltatime
    /// </summary>
    /// <param name="a_Time"></param>
    protected override void ComputeNewPosition(CTimeManager a_Time)
    {
      // The base step runs first, then this hero integrates its own motion.
      base.ComputeNewPosition(a_Time);

      // Update new position using acceleration
      float fDeltaTime = a_Time.m_fDeltaTime;
      // Accumulator of unused time: frame time is cut into fixed 0.005 s steps and the remainder
      // is carried over. Example: 0.016 s with nothing stored gives 3 steps and leaves 0.001 for
      // the next frame.
      m_fDynamicDeltaTime += fDeltaTime;
      while (m_fDynamicDeltaTime >= 0.005f)
      {
        m_fDynamicDeltaTime -= 0.005f;

        if (m_bJump)
        {
          // The jump is applied per step with the fixed step length, not with the frame delta.
          MakeJump(0.005f);
        }
        Vector2 v2Force = ComputeForce();

        // During the Victory animation the hero hops once. When it is on the ground and the
        // animation time has just passed 0.3 s, within the last frame delta, 800 is added to the
        // upward force; over one 0.005 step that adds 4 to the vertical velocity. Clearing
        // m_bOnGround keeps the other steps of the same frame from hopping again.
        if (m_pCurrentAnimation == GetAnimation(EHeroAnim.Victory))
        {
          if (m_bOnGround && m_pCurrentAnimation.GetCurrentAnimTime() > 0.3f && m_pCurrentAnimation.GetCurrentAnimTime() <= 0.3f + a_Time.m_fDeltaTime)
          {
            v2Force += Vector2.UnitY * 800.0f;
            m_bOnGround = false;
          }
          else
          {
            // In every other step of the Victory animation, the vertical force from ComputeForce
            // is replaced by a constant -10.
            v2Force.Y = -10.0f;
          }
        }

        // Update velocity and position
        m_v2Velocity += v2Force * 0.005f;
        // Explicit Euler step: the velocity gains force * 0.005, with the force used as
        // acceleration, and the position then moves by velocity * 0.005.
        Vector2 v2NewMovement = m_v2Velocity * 0.005f;
        Vector2 v2NewPos = m_v2Position + v2NewMovement;
        m_v2Position = v2NewPos;
      }
    }

    /// <summary>
    /// Update position and orientation of the node
    /// </summary>
    protected override void UpdatePositionAndOrientation()
    {
      ///////////////////////////////////////////////
      // Update position and rotation of the forms

      // Update round form
      m_Round.SetMove(m_v2Position - m_Round.m_v2Position);
      // SetMove gets the offset from the circle's last synced position to the hero's. That offset
      // must be taken before the copy here overwrites the old position.
      m_Round.m_v2Position = m_v2Position;

      // The base update of node position and orientation runs after the circle is synced.
      base.UpdatePositionAndOrientation();
    }

    /// <summary>
    /// Apply collision on key
    /// </summary>
    /// <param name="a_ColList">List of collision</param>
    protected override void ApplyCollision(CCollisionList a_ColList, CTimeManager a_Time, bool a_bDynamic)
    {
      // Apply collision
      base.ApplyCollision(a_ColList, a_Time, a_bDynamic);

      // This loop only resolves collisions against frustum, line or rectangle forms; other form
      // kinds are ignored here.
      CCollisionList ColList = a_ColList;

      foreach (ICollision Collision in ColList)
      {
        CCollision2D Collision2D = (CCollision2D)Collision;
        CCollisionParameters CollisionParameters;
        Collision2D.ComputeCollisionParameters(out CollisionParameters);
        CCollisionParameters2D CollisionParameters2D = (CCollisionParameters2D)CollisionParameters;
        IForm FormOther;
        // The other form is whichever side of the pair is not m_Round.
        if (Collision2D.GetFormFirst() == m_Round)
        {
          FormOther = Collision2D.GetFormSecond();
        }
        else
        {
          FormOther = Collision2D.GetFormFirst();
        }

        if (FormOther is CFrustrum2D || FormOther is CLine || FormOther is CRectangle)
        {
          // Push-out: the hero moves along the collision normal by the interpenetration depth.
          // That push direction, normalized, serves as the surface normal below.
          Vector2 v2MoveBack = CollisionParameters2D.m_v2Normal * CollisionParameters.m_fInterpenetration;
          m_v2Position += v2MoveBack;

          Vector2 v2CollisionNormal = v2MoveBack;
          v2CollisionNormal.Normalize();

          // Touching the bottom form resets the jump count. A landing with vertical speed below
          // VERTICAL_SPEED_FOR_GROUND_CONTACT_FX also triggers the ground contact effect.
          if (FormOther == CGame.m_BottomCollisionForm)
          {
            m_i32JumpNumber = 0;
            if (m_v2Velocity.Y < VERTICAL_SPEED_FOR_GROUND_CONTACT_FX)
            {
              LaunchGroundContactEffect();
            }
          }

          // Only the part of the velocity heading into the surface is removed. Example: velocity
          // (3, -5) against normal (0, 1) gives a dot of -5 and leaves (3, 0); a velocity moving
          // away (dot >= 0) is left untouched.
          float fMoveDotCollisionNormal = Vector2.Dot(m_v2Velocity, v2CollisionNormal);
          if (fMoveDotCollisionNormal < 0.0f)
          {
            m_v2Velocity -= v2CollisionNormal * fMoveDotCollisionNormal;
          }
        }
      }
    }

    /// <summary>
    /// Manage power gauge state
    /// </summary>
    /// <param name="a_Delta"></param>
    protected override void ManagePowerGauge(CTimeManager a_Time)
    {
      // Base gauge handling runs first; then either the power is triggered or the running sequence
      // is advanced.
      base.ManagePowerGauge(a_Time);

      // Trigger: with the power usable and the action button pressed, the spiral restarts at
      // -0.025 and the power is spent through UsePower(true). The ball position is stored as the
      // crossing reference, and time is stopped with this hero as stopper.
      if (!m_bPowerLaunched)
      {
        // Manage power filling
        if (CanUsePower() && GetActionButtonPressed())
        {
          // Reset Timer
          m_fParticleTimer = -0.025f;
          UsePower(true);

          m_v2PreviousBallPos = CGame.m_aBall[0].GetPosition();

          CGame.StopTime(this);
        }
      }
      else
      {
        // Until 1.15 s the state is forced to UsePower on each call. It is written directly to
        // m_eState, so the exit and entry actions in SetState do not run.
        if (m_fPowerTimer < 1.15f)
        {
          m_eState = EHeroState.UsePower;
        }
        // This fires once per launch, in the call whose step takes the timer across 1.15; the
        // timer is only incremented further down. Example: 1.14 plus 0.016 reaches 1.156, so the
        // flip happens on that call.
        if (m_fPowerTimer < 1.15f && m_fPowerTimer + a_Time.m_fRealDeltaTime >= 1.15f)
        {
          CServiceCamera ServiceCamera = CYellowPages.GetServiceCamera();
          // The flip toggles the view: an upright view turns upside down, with Vector3.Down as up
          // vector, and an inverted one turns upright.
          if (ServiceCamera.GetCameraViewMatrix().Up.Y > 0.0f)
          {
            ServiceCamera.SetCameraViewMatrix(Matrix.CreateLookAt(new Vector3(0.0f, 4.35f, CGame.GetCameraDist()), new Vector3(0.0f, 4.35f, 0.0f), Vector3.Down));
          }
          else
          {
            ServiceCamera.SetCameraViewMatrix(Matrix.CreateLookAt(new Vector3(0.0f, 4.35f, CGame.GetCameraDist()), new Vector3(0.0f, 4.35f, 0.0f), Vector3.Up));
          }

          int iParticleNb = m_ParticlesCam.GetParticleNb();
          float fY = 4.35f;

          for (int i = 0; i < iParticleNb; i++)
          {
            CParticle particle = m_ParticlesCam.GetParticle(i);
            if (particle.IsLaunched())
            {
              Vector3 v3Position = particle.GetPosition();

              // Each live particle is rotated 180 degrees about (0, 4.35): X is negated and Y is
              // reflected, so 4.35 + d becomes 4.35 - d, and its GetAt vector is negated. Rolling
              // the view 180 degrees about that same centre then shows the spiral at the same
              // screen spots.
              v3Position.X = -v3Position.X;
              v3Position.Y = 2 * fY - v3Position.Y;
              particle.SetPosition(v3Position);
              particle.SetAt(particle.GetAt() * -1.0f);

              // Each moved particle gets one Update with the real frame delta.
              particle.Update(a_Time.m_fRealDeltaTime);
            }
          }

          m_eState = EHeroState.TurnCamera;
        }

        // At 1.65 s time resumes. The state is written directly, so SetState does not call
        // UnstopTime a second time and does not run its TurnCamera exit.
        if (m_fPowerTimer < 1.65f && m_fPowerTimer + a_Time.m_fRealDeltaTime >= 1.65f)
        {
          CGame.UnstopTime(this);
          m_eState = EHeroState.TimeUnstopped;
        }

        // Update timer
        m_fPowerTimer += a_Time.m_fRealDeltaTime;

        // Test if time should be unpaused
        if (CGame.GetTimeStopper() != this)
        {
          // Once this hero no longer holds time, the same crossing test as in Update runs on ball
          // 0. On a crossing, m_bPowerLaunched is cleared and the view is set upright; until then
          // the stored position follows the ball.
          Vector2 v2BallPos = CGame.m_aBall[0].GetPosition();
          if ((m_eHeroTeam == Team.Team_Left && v2BallPos.X <= 0.0f && m_v2PreviousBallPos.X > 0.0f) ||
              (m_eHeroTeam == Team.Team_Right && v2BallPos.X >= 0.0f && m_v2PreviousBallPos.X < 0.0f))
          {
            m_bPowerLaunched = false;

            CServiceCamera ServiceCamera = CYellowPages.GetServiceCamera();
            ServiceCamera.SetCameraViewMatrix(Matrix.CreateLookAt(new Vector3(0.0f, 4.35f, CGame.GetCameraDist()), new Vector3(0.0f, 4.35f, 0.0f), Vector3.Up));
          }
          else
          {
            m_v2PreviousBallPos = v2BallPos;
          }
        }
      }
    }

    /// <summary>
    /// Create animations for this hero
    /// </summary>
    protected override void CreateAnimations()
    {
      // Base animations are created first. Each slot assigned below gets a camera hero sheet,
      // replacing whatever base put there.
      base.CreateAnimations();

      CContentManager ContentManager = CGame.m_ContentManager;
      int iIndex = 0;
      float fTime = 1.0f;
      // Slot 0 takes the Static sheet through the literal index 0; the other slots are indexed by
      // their EHeroAnim value. The three numbers passed are set per sheet, with fTime in the
      // middle.
      m_apAnimations[iIndex] = new CTextureAnimation();
      m_apAnimations[iIndex].CreateAnimation(ContentManager.GetGenericAnimation(EHero.HERO_CAMERA, EHeroAnim.Static), 25, fTime, 5);

      iIndex = (int)EHeroAnim.Jump;
      fTime = 0.5f;
      m_apAnimations[iIndex] = new CTextureAnimation();
      m_apAnimations[iIndex].CreateAnimation(ContentManager.GetGenericAnimation(EHero.HERO_CAMERA, EHeroAnim.Jump), 10, fTime, 4);

      iIndex = (int)EHeroAnim.Jump_Static;
      fTime = 0.4f;
      m_apAnimations[iIndex] = new CTextureAnimation();
      m_apAnimations[iIndex].CreateAnimation(ContentManager.GetGenericAnimation(EHero.HERO_CAMERA, EHeroAnim.Jump_Static), 7, fTime, 3);

      iIndex = (int)EHeroAnim.Land;
      fTime = 0.5f;
      m_apAnimations[iIndex] = new CTextureAnimation();
      m_apAnimations[iIndex].CreateAnimation(ContentManager.GetGenericAnimation(EHero.HERO_CAMERA, EHeroAnim.Land), 12, fTime, 4);

      iIndex = (int)EHeroAnim.Move;
      fTime = 0.4f;
      m_apAnimations[iIndex] = new CTextureAnimation();
      m_apAnimations[iIndex].CreateAnimation(ContentManager.GetGenericAnimation(EHero.HERO_CAMERA, EHeroAnim.Move), 25, fTime, 5);

      iIndex = (int)EHeroAnim.UsePower;
      fTime = 0.5f;
      m_apAnimations[iIndex] = new CTextureAnimation();
      m_apAnimations[iIndex].CreateAnimation(ContentManager.GetGenericAnimation(EHero.HERO_CAMERA, EHeroAnim.UsePower), 13, fTime, 4);

      iIndex = (int)EHeroAnim.Stoned;
      fTime = 1.0f;
      m_apAnimations[iIndex] = new CTextureAnimation();
      m_apAnimations[iIndex].CreateAnimation(ContentManager.GetGenericAnimation(EHero.HERO_CAMERA, EHeroAnim.Stoned), 30, fTime, 6);

      iIndex = (int)EHeroAnim.WinPoint;
      fTime = 1.0f;
      m_apAnimations[iIndex] = new CTextureAnimation();
      m_apAnimations[iIndex].CreateAnimation(ContentManager.GetGenericAnimation(EHero.HERO_CAMERA, EHeroAnim.WinPoint), 24, fTime, 5);

      iIndex = (int)EHeroAnim.LosePoint;
      fTime = 1.0f;
      m_apAnimations[iIndex] = new CTextureAnimation();
      m_apAnimations[iIndex].CreateAnimation(ContentManager.GetGenericAnimation(EHero.HERO_CAMERA, EHeroAnim.LosePoint), 24, fTime, 5);

      iIndex = (int)EHeroAnim.Victory;
      // Victory lasts 2.0 s here; ComputeNewPosition makes the hero hop 0.3 s into this animation.
      fTime = 2.0f;
      m_apAnimations[iIndex] = new CTextureAnimation();
      m_apAnimations[iIndex].CreateAnimation(ContentManager.GetGenericAnimation(EHero.HERO_CAMERA, EHeroAnim.Victory), 48, fTime, 7);

      iIndex = (int)EHeroAnim.Defeat;
      fTime = 1.0f;
      m_apAnimations[iIndex] = new CTextureAnimation();
      m_apAnimations[iIndex].CreateAnimation(ContentManager.GetGenericAnimation(EHero.HERO_CAMERA, EHeroAnim.Defeat), 23, fTime, 5);

      iIndex = (int)EHeroAnim.Static_Alt;
      fTime = 2.0f;
      m_apAnimations[iIndex] = new CTextureAnimation();
      m_apAnimations[iIndex].CreateAnimation(ContentManager.GetGenericAnimation(EHero.HERO_CAMERA, EHeroAnim.Static_Alt), 49, fTime, 7);
    }

    /// <summary>
    /// Called when a message "UsePower" was received while online
    /// </summary>
    /// <param name="a_bSuccess">True if the client has enough energy to use the power</param>
    public override void UsePowerOnline(bool a_bSuccess)
    {
      // Reset Timer
      m_fParticleTimer = -0.025f;

      // Network counterpart of the local trigger in ManagePowerGauge. The spiral timer is reset
      // before the base call, and the ball reference and time stop follow whatever the value of
      // a_bSuccess.
      base.UsePowerOnline(a_bSuccess);

      m_v2PreviousBallPos = CGame.m_aBall[0].GetPosition();

      CGame.StopTime(this);
    }

    /// <summary>
    /// Set state of the hero
    /// </summary>
    /// <param name="a_eState"></param>
    public override void SetState(EHeroState a_eState)
    {
      // Actions run only on an actual change of state; base.SetState runs in every case.
      if (m_eState != a_eState)
      {
        // Exit previous state
        switch (m_eState)
        {
          // Leaving TurnCamera through SetState toggles the view and mirrors the particles once
          // more, which undoes one earlier turn. The delta comes from CGame.m_TimeManager, because
          // no time argument is passed.
          case EHeroState.TurnCamera:
            {
              CServiceCamera ServiceCamera = CYellowPages.GetServiceCamera();
              if (ServiceCamera.GetCameraViewMatrix().Up.Y > 0.0f)
              {
                ServiceCamera.SetCameraViewMatrix(Matrix.CreateLookAt(new Vector3(0.0f, 4.35f, CGame.GetCameraDist()), new Vector3(0.0f, 4.35f, 0.0f), Vector3.Down));
              }
              else
              {
                ServiceCamera.SetCameraViewMatrix(Matrix.CreateLookAt(new Vector3(0.0f, 4.35f, CGame.GetCameraDist()), new Vector3(0.0f, 4.35f, 0.0f), Vector3.Up));
              }

              int iParticleNb = m_ParticlesCam.GetParticleNb();
              float fY = 4.35f;

              for (int i = 0; i < iParticleNb; i++)
              {
                CParticle particle = m_ParticlesCam.GetParticle(i);
                if (particle.IsLaunched())
                {
                  Vector3 v3Position = particle.GetPosition();

                  v3Position.X = -v3Position.X;
                  v3Position.Y = 2 * fY - v3Position.Y;
                  particle.SetPosition(v3Position);
                  particle.SetAt(particle.GetAt() * -1.0f);

                  particle.Update(CGame.m_TimeManager.m_fRealDeltaTime);
                }
              }
            }
            break;
        }

        switch (a_eState)
        {
          case EHeroState.TimeUnstopped:
            {
              // Entering TimeUnstopped through SetState releases the time stop held by this hero.
              CGame.UnstopTime(this);
            }
            break;
        }
      }

      base.SetState(a_eState);
    }
  }
}
