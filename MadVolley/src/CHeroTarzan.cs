/*
 * Runs a volleyball hero that can stick to side walls, wall-jump diagonally away from them, and
 * use its power to pull in the first ball, hold it and throw it toward the opposing side. Each
 * frame, Update runs the catch sequence (catching, held, releasing) through three flags.
 * ComputeNewPosition integrates movement in fixed 0.005 s steps, UpdatePositionAndOrientation
 * copies the result into the collision round, and ApplyCollision pushes the hero out of solid
 * forms and decides whether it grabs a wall. ManagePowerGauge starts a catch when
 * ComputeCatchedBall accepts the ball. SetState replays the same transitions with exit and enter
 * actions, while heroes not driven by a local gamer only get visual updates in Update.
 */
using System;
using SoulEngine.Graphic;
using SoulEngine.Core;
using Microsoft.Xna.Framework;
using SoulEngine.Services;
using SoulEngine.Game;
using Microsoft.Xna.Framework.Graphics;

namespace MadVolley
{
    /// <summary>
    /// Update checks the three catch flags in the order catching, catched, releasing and runs only
    /// the first one that is set. ReleaseBall clears all three.
    /// </summary>
    public class CHeroTarzan : CHero
    {
        // CONSTANTS
        protected const bool SWALLOW_BALL = true;

        /// <summary>
        /// Catch range. ComputeCatchedBall rejects the ball when its distance from the collision
        /// round's centre is this or more, so a ball 2.19 away is caught and one 2.2 away is not.
        /// </summary>
        public const float TARZAN_CATCH_DIST = 2.2f;

        /// <summary>
        /// Wall-jump speed. ComputeNewPosition splits it at 45 degrees, giving about 11.31 on each
        /// axis.
        /// </summary>
        protected const float HERO_TARZAN_JUMP_VEL = 16.0f;
        /// <summary>
        /// This friction and the pad force below replace the normal air values while m_bOnGrabJump
        /// is set, so horizontal speed settles toward padX * 70 / 11, about 6.36 at full stick.
        /// </summary>
        protected const float HERO_TARZAN_JUMP_FRICTION = 11.0f;
        protected const float HERO_TARZAN_JUMP_MOVE_FORCE = 70.0f;
        
        /// <summary>
        /// The throw strength is the hero's speed along the throw direction times this coefficient,
        /// clamped by ComputeReleaseImp to the range 9 to 12 given below.
        /// </summary>
        protected const float RELEASE_IMPULSE_COEF = 3.0f;
        protected const float RELEASE_MIN_IMPULSE = 9.0f;
        protected const float RELEASE_MAX_IMPULSE = 12.0f;
        
        /// <summary>
        /// Used both by GetRadius and by the collision round, so the two stay equal.
        /// </summary>
        protected const float HERO_TARZAN_RADIUS = 0.6f;
        /// <summary>
        /// Seconds the ball takes to travel into the hero in UpdateCatching; the catch ring
        /// particle also lives 0.2 s.
        /// </summary>
        protected const float CATCH_TIME = 0.2f;
        /// <summary>
        /// Seconds for UpdateReleasing to slide the ball from the hero's centre to just outside its
        /// edge before ReleaseBall gives it velocity.
        /// </summary>
        protected const float RELEASE_TIME = 0.05f;
        //
        protected const float HERO_TARZAN_CATCHED_SCALE = 1.2f;
        /// <summary>
        /// Scale change per second, so growing from 1.0 to 1.2 while holding the ball takes one
        /// second, about 0.0033 per frame at 60 frames per second.
        /// </summary>
        protected const float HERO_TARZAN_SCALE_SPEED = 0.2f;

        /// <summary>
        /// The splash follows the feet while grounded; the drop emitter bursts on wall grabs, wall
        /// jumps and hard landings; the catch ring fires on each power use.
        /// </summary>
        protected CParticleEmitter m_ParticleSplash;
        protected CParticleEmitter m_ParticleDrop;
        protected CParticleEmitter m_ParticleCatch;
        // JUMP VARS
        protected bool m_bGrabbed;
        /// <summary>
        /// Set only on a frame where jump is not held while grabbed, so holding jump into a wall
        /// does not wall-jump at once. ApplyCollision clears it on each grabbing contact.
        /// </summary>
        protected bool m_bCanGrabJump;
        /// <summary>
        /// True from a wall jump until the hero falls back to m_fGrabHeight, touches the bottom
        /// form or leaves the Grabbed_OnWallJump state. While it is set, air control uses the
        /// grab-jump constants and no wall can be grabbed.
        /// </summary>
        protected bool m_bOnGrabJump;
        /// <summary>
        /// Either +1 or -1: the sign of the wall-jump X velocity, pointing away from the grabbed
        /// wall.
        /// </summary>
        protected int m_iGrabSign;
        /// <summary>
        /// Hero Y at the moment of grabbing; Update ends the grab jump when the hero comes back
        /// down to it.
        /// </summary>
        protected float m_fGrabHeight;
        // BALL VARS
        protected bool m_bCatched;
        protected bool m_bCatching;
        protected bool m_bReleasing;
        /// <summary>
        /// Ball under control, or null when no catch is under way; CanAddPower reads this.
        /// </summary>
        protected CBall m_CatchedBall;
        /// <summary>
        /// Where the ball was when the catch started, the start point of the pull-in.
        /// </summary>
        protected Vector2 m_v2CatchBallIniPos;
        /// <summary>
        /// Ball offset from the hero's centre while held. ComputeCatchedBall sets it to zero, so
        /// the ball sits on the hero's centre.
        /// </summary>
        protected Vector2 m_v2CatchBallFinLocPos;
        /// <summary>
        /// Throw velocity, computed when the release begins and given to the ball by ReleaseBall.
        /// </summary>
        protected Vector2 m_v2ReleaseImp;
        /// <summary>
        /// Shared timer: it counts the pull-in, keeps counting while the ball is held, and is reset
        /// to count the release.
        /// </summary>
        protected float m_fCatchTimer;
        /// <summary>
        /// X of the grabbed wall's normal: positive for a wall on the hero's -X side, negative for
        /// one on its +X side. ComputeNewPosition drops the grab when velocity X has the same sign.
        /// </summary>
        protected float m_fGrabbedWallNormalX;
        /// <summary>
        /// Circular collision form for the hero, registered in CreateCollisionForms and
        /// unregistered in Unload.
        /// </summary>
        protected CRound m_Round = new CRound();
        /// <summary>
        /// Kept outside the animation table so Update, GetStaticAnimation and ApplyCollision can
        /// compare m_pCurrentAnimation against them by reference.
        /// </summary>
        protected CTextureAnimation m_AnimationOnWall;
        protected CTextureAnimation m_AnimationRelease;
        protected CTextureAnimation m_AnimationOnWallJump;
        protected CTextureAnimation m_AnimationOnWallLand;

        /// <summary>
        /// Current visual scale, kept between 1.0 and HERO_TARZAN_CATCHED_SCALE by the ramps in
        /// Update.
        /// </summary>
        protected float m_fCurrentScale;

        protected CSoundInstance m_SoundLandOnWall;

        
        // CONSTRUCTORS
        public CHeroTarzan()
        {
            m_fPowerRaiseCoef = 1.0f;
        }

        // OVERRIDES
        public override float GetRadius()
        {
            return HERO_TARZAN_RADIUS;
        }
        
        public override void Start()
        {
            base.Start();

            // Ground force is cut to 66% of whatever base.Start left, so a value of 30 becomes
            // 19.8.
            m_fMoveGroundForce *= 0.66f;
            
            // SFX
            m_SoundLandOnWall = new CSoundInstance(CGame.m_ContentManager.GetSound(EContentSound.GlueMur), this);

            // ReInit runs last, so catch, grab and scale state start clean and the collision round
            // is placed on the hero.
            ReInit();
        }
        
        public override void Stop()
        {
            base.Stop();
            // SFX
            m_ParticleSplash.TimedParticleKill(0.0f);
            m_ParticleSplash.ActivateEmitter(false);
            m_ParticleCatch.TimedParticleKill(0.0f);
            m_ParticleDrop.TimedParticleKill(0.0f);
        }
        
        public override void Unload()
        {
            base.Unload();
            CServiceCollision service = CYellowPages.GetServiceCollision();
            // Undoes the registration made in CreateCollisionForms.
            service.UnregisterFormDynamic(m_Round);
            // SFX
            m_ParticleSplash.Unload();
            m_ParticleCatch.Unload();
            m_ParticleDrop.Unload();
            m_SoundLandOnWall.Unload();
        }

        protected override void CreateRenderable()
        {
            float fWidth = 1.95f;
            float fHeight = 1.95f;
            // A 1.95 by 1.95 quad attached to the hero's scene node, using this hero's texture.
            m_Renderable = CGame.m_GraphicManager.Create3DRectangle(fWidth, fHeight, m_SceneNode, CGame.m_ContentManager.GetHeroTexture(EHero.HERO_TARZAN));
            
            m_Renderable.SetPriority(EGraphicPriority.Normal);
        }
        
        protected override void CreateCollisionForms()
        {
            CServiceCollision service = CYellowPages.GetServiceCollision();

            service.RegisterFormDynamic(m_Round);
            m_Round.SetOwner(this);
            m_Round.SetFormType((uint)EFormType.Hero);
            // Collision types are bit flags, so the OR lets the round collide with balls, walls
            // and projectiles. ApplyCollision still pushes only against CFrustrum2D, CLine and
            // CRectangle forms.
            m_Round.SetFormCollideWithType((uint)(EFormType.Ball | EFormType.Wall | EFormType.Projectile));
            m_Round.m_fRadius = HERO_TARZAN_RADIUS;
        }

        protected override void CreateSpecificElements()
        {
            // DROP
            m_ParticleDrop = CGame.m_FXManager.CreateParticleEmitter(5, CGame.m_SceneTree, "Sprites/Her_glue/glue_drop");
            // Drop burst: five particles launched mostly upward with random spread, pulled down at
            // 8 units per second squared, fading to transparent over about half a second. Each
            // block edits the settings after GetSettings with no call storing them back.
            CParticleEmitterSettings settings = m_ParticleDrop.GetSettings();
            settings.cInitialColor = Color.White;
            settings.cFinalColor = Color.White;
            settings.cFinalColor.A = 0;
            settings.iNbParticle = 5;
            settings.fMaxLife = 0.5f;
            settings.fMaxLifeBias = 0.2f;
            settings.v3InitialDir = new Vector3(0.0f, 1.0f, 0.0f);
            settings.v3InitialDirBias = new Vector3(0.5f, 1.0f, 0.0f);
            settings.fInitialSpeed = 4.0f;
            settings.fInitialSpeedBias = 2.0f;
            settings.v3InitialAcc = new Vector3(0.0f, -8.0f, 0.0f);
            settings.v2InitialSize = new Vector2(0.5f, 0.5f);
            settings.v2InitialSizeBias = new Vector2(0.2f, 0.2f);
            settings.v2FinalSize = new Vector2(0.5f, 0.5f);
            settings.bConstantSize = true;
            settings.v3EmissionBox = new Vector3(0.0f, 0.0f, 0.0f);
            settings.fInitialSpeedBias = 2.0f;

            // CATCH
            m_ParticleCatch = CGame.m_FXManager.CreateParticleEmitter(1, CGame.m_SceneTree, "Sprites/FX/Particle_Ring");
            settings = m_ParticleCatch.GetSettings();
            settings.cInitialColor = Color.Gold;
            settings.cFinalColor = Color.Gold;
            settings.cFinalColor.A = 0;
            settings.iNbParticle = 1;
            settings.fMaxLife = 0.2f;
            settings.bSquare = true;
            settings.fEmittionGape = 0.2f;
            settings.v3InitialDir = new Vector3(0.0f, 0.0f, 0.0f);
            settings.v3InitialDirBias = new Vector3(1.0f, 0.0f, 0.1f);
            settings.fInitialSpeed = 0.0f;
            settings.fInitialSpeedBias = 0.0f;
            settings.v3InitialAcc = new Vector3(0.0f, 0.0f, 0.0f);
            settings.v2InitialSize = new Vector2(5.0f, 5.0f);
            settings.v2FinalSize = new Vector2(1.0f, 1.0f);
            settings.v3EmissionBox = new Vector3(0.0f, 0.0f, 0.0f);
            settings.bUseRealTime = false;

            // SPLASH
            m_ParticleSplash = CGame.m_FXManager.CreateParticleEmitter(5, CGame.m_SceneTree, "Sprites/Her_glue/glue_splash");
            settings = m_ParticleSplash.GetSettings();
            settings.cInitialColor = Color.White;
            settings.cFinalColor = Color.White;
            settings.cFinalColor.A = 0;
            settings.iNbParticle = 1;
            settings.fMaxLife = 2.0f;
            settings.fEmittionGape = 0.4f;
            settings.v3InitialDir = new Vector3(0.0f, 1.0f, 0.0f);
            settings.v3InitialDirBias = new Vector3(0.5f, 1.0f, 0.0f);
            settings.fInitialSpeed = 0.0f;
            settings.fInitialSpeedBias = 0.0f;
            settings.v3InitialAcc = new Vector3(0.0f, 0.0f, 0.0f);
            settings.v2InitialSize = new Vector2(1.0f, 1.0f);
            settings.v2FinalSize = new Vector2(1.0f, 1.0f);
            settings.bConstantSize = true;
            settings.bSquare = true;
            settings.v3EmissionBox = new Vector3(0.0f, 0.0f, 0.0f);
            
        }

        protected override void CreateAnimations()
        {
            // base.CreateAnimations runs first. The entries below then fill this hero's slots in
            // m_apAnimations with its own textures.
            base.CreateAnimations();

            CContentManager ResMgr = CGame.m_ContentManager;

            int iIndex = 0;
            float fAnimationLengthInMilliSeconds = 1.0f;
            m_apAnimations[iIndex] = new CTextureAnimation();
            m_apAnimations[iIndex].CreateAnimation(ResMgr.GetGenericAnimation(EHero.HERO_TARZAN, EHeroAnim.Static), 24, fAnimationLengthInMilliSeconds, 5);
            
            iIndex = (int)EHeroAnim.Jump;
            fAnimationLengthInMilliSeconds = 0.5f;
            m_apAnimations[iIndex] = new CTextureAnimation();
            m_apAnimations[iIndex].CreateAnimation(ResMgr.GetGenericAnimation(EHero.HERO_TARZAN, EHeroAnim.Jump), 10, fAnimationLengthInMilliSeconds, 4);

            iIndex = (int)EHeroAnim.Jump_Static;
            fAnimationLengthInMilliSeconds = 0.4f;
            m_apAnimations[iIndex] = new CTextureAnimation();
            m_apAnimations[iIndex].CreateAnimation(ResMgr.GetGenericAnimation(EHero.HERO_TARZAN, EHeroAnim.Jump_Static), 7, fAnimationLengthInMilliSeconds, 3);

            iIndex = (int)EHeroAnim.Land;
            fAnimationLengthInMilliSeconds = 0.5f;
            m_apAnimations[iIndex] = new CTextureAnimation();
            m_apAnimations[iIndex].CreateAnimation(ResMgr.GetGenericAnimation(EHero.HERO_TARZAN, EHeroAnim.Land), 11, fAnimationLengthInMilliSeconds, 4);

            iIndex = (int)EHeroAnim.Move;
            fAnimationLengthInMilliSeconds = 0.9f;
            m_apAnimations[iIndex] = new CTextureAnimation();
            m_apAnimations[iIndex].CreateAnimation(ResMgr.GetGenericAnimation(EHero.HERO_TARZAN, EHeroAnim.Move), 24, fAnimationLengthInMilliSeconds, 5);

            iIndex = (int)EHeroAnim.UsePower;
            fAnimationLengthInMilliSeconds = 0.5f;
            m_apAnimations[iIndex] = new CTextureAnimation();
            m_apAnimations[iIndex].CreateAnimation(ResMgr.GetGenericAnimation(EHero.HERO_TARZAN, EHeroAnim.UsePower), 12, fAnimationLengthInMilliSeconds, 4);

            iIndex = (int)EHeroAnim.Stoned;
            fAnimationLengthInMilliSeconds = 1.0f;
            m_apAnimations[iIndex] = new CTextureAnimation();
            m_apAnimations[iIndex].CreateAnimation(ResMgr.GetGenericAnimation(EHero.HERO_TARZAN, EHeroAnim.Stoned), 23, fAnimationLengthInMilliSeconds, 5);

            iIndex = (int)EHeroAnim.WinPoint;
            fAnimationLengthInMilliSeconds = 1.0f;
            m_apAnimations[iIndex] = new CTextureAnimation();
            m_apAnimations[iIndex].CreateAnimation(ResMgr.GetGenericAnimation(EHero.HERO_TARZAN, EHeroAnim.WinPoint), 23, fAnimationLengthInMilliSeconds, 5);

            iIndex = (int)EHeroAnim.LosePoint;
            fAnimationLengthInMilliSeconds = 1.0f;
            m_apAnimations[iIndex] = new CTextureAnimation();
            m_apAnimations[iIndex].CreateAnimation(ResMgr.GetGenericAnimation(EHero.HERO_TARZAN, EHeroAnim.LosePoint), 23, fAnimationLengthInMilliSeconds, 5);

            iIndex = (int)EHeroAnim.Victory;
            fAnimationLengthInMilliSeconds = 2.0f;
            m_apAnimations[iIndex] = new CTextureAnimation();
            m_apAnimations[iIndex].CreateAnimation(ResMgr.GetGenericAnimation(EHero.HERO_TARZAN, EHeroAnim.Victory), 47, fAnimationLengthInMilliSeconds, 7);

            iIndex = (int)EHeroAnim.Defeat;
            fAnimationLengthInMilliSeconds = 2.0f;
            m_apAnimations[iIndex] = new CTextureAnimation();
            m_apAnimations[iIndex].CreateAnimation(ResMgr.GetGenericAnimation(EHero.HERO_TARZAN, EHeroAnim.Defeat), 47, fAnimationLengthInMilliSeconds, 7);

            iIndex = (int)EHeroAnim.Static_Alt;
            fAnimationLengthInMilliSeconds = 2.0f;
            m_apAnimations[iIndex] = new CTextureAnimation();
            m_apAnimations[iIndex].CreateAnimation(ResMgr.GetGenericAnimation(EHero.HERO_TARZAN, EHeroAnim.Static_Alt), 48, fAnimationLengthInMilliSeconds, 7);

            // RELEASE
            fAnimationLengthInMilliSeconds = 0.5f;
            // Release plays when UpdateCatched or SetState starts a throw. Update keeps the
            // PowerReleasing state only while this is the current animation.
            m_AnimationRelease = new CTextureAnimation();
            m_AnimationRelease.CreateAnimation(ResMgr.GetSpecificAnimation(ESpecificAnimationId.Glue_Release), 10, fAnimationLengthInMilliSeconds, 4);
            // ON WALL
            fAnimationLengthInMilliSeconds = 1.0f;
            m_AnimationOnWall = new CTextureAnimation();
            m_AnimationOnWall.CreateAnimation(ResMgr.GetSpecificAnimation(ESpecificAnimationId.Glue_OnWall), 24, fAnimationLengthInMilliSeconds, 5);
            // ON WALL JUMP
            fAnimationLengthInMilliSeconds = 0.3f;
            m_AnimationOnWallJump = new CTextureAnimation();
            m_AnimationOnWallJump.CreateAnimation(ResMgr.GetSpecificAnimation(ESpecificAnimationId.Glue_OnWallJump), 8, fAnimationLengthInMilliSeconds, 3);
            // ON WALL LAND
            fAnimationLengthInMilliSeconds = 0.5f;
            m_AnimationOnWallLand = new CTextureAnimation();
            m_AnimationOnWallLand.CreateAnimation(ResMgr.GetSpecificAnimation(ESpecificAnimationId.Glue_OnWallLand), 12, fAnimationLengthInMilliSeconds, 4);
        }


        public override EPower GetPower()
        {
            return EPower.Tarzan;
        }


        /// <summary>
        /// Order matters: state cleanup happens before base.Update, then the catch handlers run,
        /// then facing, splash and scale.
        /// </summary>
        public override void Update(CTimeManager a_Time)
        {
            // Once another animation has replaced the release animation, PowerReleasing drops to
            // Static by a direct field write, so SetState's exit action (ReleaseBall) does not run
            // here.
            if (m_pCurrentAnimation != m_AnimationRelease && m_eState == EHeroState.PowerReleasing)
            {
                m_eState = EHeroState.Static;
            }

            base.Update(a_Time);
            
            // Heroes not driven by a local gamer skip the grab-jump and catch handlers and only
            // get facing, splash and scale updates.
            if (!CGame.IsLocalGamer((int)m_ui32HeroIndex))
            {
                // Facing follows the team side except while grabbed or during a wall animation. In
                // those cases ApplyCollision and SetGrabbedWallNormalX set the facing from the
                // wall normal.
                if (!m_bGrabbed && m_pCurrentAnimation != m_AnimationOnWall &&
                        m_pCurrentAnimation != m_AnimationOnWallJump && m_pCurrentAnimation != m_AnimationOnWallLand)
                {
                    if (m_eHeroTeam == Team.Team_Left)
                    {
                        m_Renderable.SetTextureLeftToRight();
                    }
                    else
                    {
                        m_Renderable.SetTextureRightToLeft();
                    }
                }

                UpdateSplashFx();

                if (m_bCatched || m_bCatching)
                {
                    // Scale grows toward 1.2 while the ball is being caught or held and shrinks
                    // back toward 1.0 otherwise, clamped at each end. On this path ScaleHero
                    // applies it at once.
                    if (m_fCurrentScale < HERO_TARZAN_CATCHED_SCALE)
                    {
                        m_fCurrentScale += HERO_TARZAN_SCALE_SPEED * a_Time.m_fDeltaTime;
                        if (m_fCurrentScale > HERO_TARZAN_CATCHED_SCALE)
                        {
                            m_fCurrentScale = HERO_TARZAN_CATCHED_SCALE;
                        }

                        ScaleHero(m_fCurrentScale);
                    }
                }
                else
                {
                    if (m_fCurrentScale > 1.0f)
                    {
                        m_fCurrentScale -= HERO_TARZAN_SCALE_SPEED * a_Time.m_fDeltaTime;
                        if (m_fCurrentScale < 1.0f)
                        {
                            m_fCurrentScale = 1.0f;
                        }

                        ScaleHero(m_fCurrentScale);
                    }
                }

                return;
            }

            // The grab jump ends once the hero falls back to the height where it grabbed the wall,
            // which restores normal air control and wall grabbing.
            if (m_bOnGrabJump && m_v2Position.Y <= m_fGrabHeight)
            {
                m_bOnGrabJump = false;
            }

            // Only one catch-phase handler runs per frame, tested in this order.
            if (m_bCatching)
            {
                UpdateCatching(a_Time);
            }
            else if (m_bCatched)
            {
                UpdateCatched(a_Time);
            }
            else if (m_bReleasing)
            {
                UpdateReleasing(a_Time);
            }

            if (!m_bGrabbed && m_pCurrentAnimation != m_AnimationOnWall &&
                        m_pCurrentAnimation != m_AnimationOnWallJump && m_pCurrentAnimation != m_AnimationOnWallLand)
            {
                if (m_eHeroTeam == Team.Team_Left)
                {
                    m_Renderable.SetTextureLeftToRight();
                }
                else
                {
                    m_Renderable.SetTextureRightToLeft();
                }
            }

            UpdateSplashFx();

            // Same scale ramp as above but without calling ScaleHero; UpdatePositionAndOrientation
            // applies m_fCurrentScale while it differs from 1.0.
            if (m_bCatched || m_bCatching)
            {
                if (m_fCurrentScale < HERO_TARZAN_CATCHED_SCALE)
                {
                    m_fCurrentScale += HERO_TARZAN_SCALE_SPEED * a_Time.m_fDeltaTime;
                    if (m_fCurrentScale > HERO_TARZAN_CATCHED_SCALE)
                    {
                        m_fCurrentScale = HERO_TARZAN_CATCHED_SCALE;
                    }
                }
            }
            else
            {
                if (m_fCurrentScale > 1.0f)
                {
                    m_fCurrentScale -= HERO_TARZAN_SCALE_SPEED * a_Time.m_fDeltaTime;
                    if (m_fCurrentScale < 1.0f)
                    {
                        m_fCurrentScale = 1.0f;
                    }
                }
            }
        }

        protected void UpdateSplashFx()
        {
            // Places the splash at the hero's feet (centre Y minus radius), at Z -0.01. It keeps
            // the node matrix but resets its Up and Right to the world axes.
            if (m_bOnGround)
            {
                Matrix matrix = m_SceneNode.GetMatrix();
                Vector3 position = Vector3.Zero;
                position.X = m_v2Position.X;
                position.Y = m_v2Position.Y - GetRadius();
                position.Z = -0.01f;
                matrix.Translation = position;
                matrix.Up = Vector3.Up;
                matrix.Right = Vector3.Right;
                m_ParticleSplash.SetMatrix(matrix);
                m_ParticleSplash.ActivateEmitter(true);
            }
            else
            {
                m_ParticleSplash.ActivateEmitter(false);
            }
        }
        /// <summary>
        /// Empty overrides, so no base Pause or Resume behaviour runs for this hero.
        /// </summary>
        public override void Pause()
        {
        }
        
        public override void Resume()
        {
        }
        
        public override void Draw()
        {
            base.Draw();
        }
        
        public override void ReInit()
        {
            // Catch, grab and scale state are reset before base.ReInit runs.
            m_bOnGround = true;
            m_bGrabbed = false;
            m_iGrabSign = 1;
            m_bOnGrabJump = false;
            m_fGrabHeight = 0.0f;

            m_bCatched = false;
            m_bCatching = false;
            m_bReleasing = false;
            m_CatchedBall = null;
            m_fCatchTimer = 0.0f;
            m_fGrabbedWallNormalX = 0.0f;
            m_fCurrentScale = 1.0f;

            base.ReInit();
            
            // The round is synced after base.ReInit, so it takes the position as it stands after
            // the base reset. Its move is zeroed, so no displacement from the old place is
            // reported.
            m_Round.m_v2Position = m_v2Position;
            m_Round.SetMove(Vector2.Zero);
        }
        
        /// <summary>
        /// Runs base.ComputeNewPosition first, then integrates this hero's own movement in fixed
        /// 0.005 s steps, so the step stays the same whatever the frame time.
        /// </summary>
        protected override void ComputeNewPosition(CTimeManager a_Time)
        {
            base.ComputeNewPosition(a_Time);

            float fTemps = a_Time.m_fDeltaTime;

            
            // Leftover time carries between frames: a 0.0167 s frame runs three 0.005 s steps and
            // keeps 0.0017 s for the next one.
            m_fDynamicDeltaTime += fTemps;

            // The wall jump is armed only once jump is seen released while grabbed. This is
            // checked once per frame, before the steps.
            if (m_bGrabbed && !m_bCanGrabJump && !m_bJump)
            {
                m_bCanGrabJump = true;
            }

            while (m_fDynamicDeltaTime >= 0.005f)
            {
                m_fDynamicDeltaTime -= 0.005f;

                // JUMP OR GRAB JUMP
                if (m_bGrabbed && m_bCanGrabJump && m_bJump)
                {
                    // A wall jump replaces velocity instead of adding force, giving about (±11.31,
                    // 11.31), and it sets the jump count to 1.
                    m_v2Velocity.X = m_iGrabSign * HERO_TARZAN_JUMP_VEL * (float)Math.Cos(Math.PI / 4.0f);
                    m_v2Velocity.Y = HERO_TARZAN_JUMP_VEL * (float)Math.Sin(Math.PI / 4.0f);
                    
                    m_bGrabbed = false;
                    m_bOnGrabJump = true;
                    StartAnimation(m_AnimationOnWallJump, 0.0f);
                    m_i32JumpNumber = 1;
                    // FX
                    ImpulseParticleOnHeroPos(m_ParticleDrop);
                    m_eState = EHeroState.Grabbed_OnWallJump;
                }
                else
                {
                    if (!m_bGrabbed && m_bJump)
                    {
                        // Normal jumps go through the base MakeJump with the fixed step size.
                        MakeJump(0.005f);
                    }

                    // HORIZONTAL MOVE
                    float fForce = 0.0f;
                    // Horizontal force is pad force minus friction proportional to velocity, so
                    // speed tends toward padX * force / friction. The grab-jump case uses 70 and
                    // 11.
                    if (!m_bOnGrabJump)
                    {
                        if (m_bOnGround)
                        {
                            fForce = m_fPadX * m_fMoveGroundForce;
                            fForce -=  m_v2Velocity.X * m_fMoveGroundFriction;
                        }
                        else
                        {
                            fForce = m_fPadX * m_fMoveAirForce;
                            fForce -= m_v2Velocity.X * m_fMoveAirFriction;
                        }
                    }
                    else // GRAB JUMP
                    {
                        fForce -= HERO_TARZAN_JUMP_FRICTION * m_v2Velocity.X;
                        fForce += m_fPadX * HERO_TARZAN_JUMP_MOVE_FORCE;
                        
                    }

                    // VERTICAL MOVE
                    Vector2 v2Force;
                    // Gravity is off while grabbed, and ApplyCollision zeroes vertical speed on
                    // each wall contact, so the hero hangs in place.
                    if (m_bGrabbed)
                    {
                        v2Force = Vector2.Zero;
                    }
                    else
                    {
                        v2Force = (Vector2.UnitY * -m_fHeroGravity);
                    }
                    // During the Victory animation the hero hops. At the animation's start, while
                    // on the ground, a force of 1500 adds 7.5 to vertical speed in one step.
                    // Otherwise gravity is replaced by a fixed -10.
                    if (m_pCurrentAnimation == GetAnimation(EHeroAnim.Victory))
                    {
                        if (m_bOnGround && m_pCurrentAnimation.GetCurrentAnimTime() <= a_Time.m_fDeltaTime)
                        {
                            v2Force += (Vector2.UnitY * 1500.0f);
                            m_bOnGround = false;
                        }
                        else
                        {
                            v2Force.Y = -10.0f;
                        }
                    }
                    
                    // Pad Y adds vertical force scaled by HERO_JUMP_FORCE on every step.
                    v2Force += Vector2.UnitY * m_fPadY * HERO_JUMP_FORCE;

                    v2Force.X += fForce;

                    // Velocity is updated from force before the position moves, each over 0.005 s.
                    // In the wall-jump branch, velocity is set directly and only the position
                    // update runs.
                    m_v2Velocity += v2Force * 0.005f;
                }
                Vector2 v2Move = m_v2Velocity * 0.005f;
                Vector2 pos = (m_v2Position + v2Move);
                m_v2Position = pos;
            }

            // The grab ends when velocity X points away from the wall (same sign as the normal,
            // e.g. normal +1 and velocity +2) or the stun gauge is above zero. Vertical speed is
            // zeroed and the animation chosen by GetStaticAnimation starts.
            if (m_bGrabbed)
            {
                if (m_v2Velocity.X * m_fGrabbedWallNormalX > 0.0f || m_fStunGauge > 0.0f)
                {
                    m_bGrabbed = false;
                    m_v2Velocity.Y = 0.0f;
                    CTextureAnimation staticAnim = GetStaticAnimation();
                    StartAnimation(staticAnim, 0.0f);
                    m_eState = EHeroState.Jump_Static;
                }
            }
        }
        
        protected override void UpdatePositionAndOrientation()
        {
            // SetMove must get the displacement before the round's position is overwritten, since
            // the displacement is taken from the round's old position.
            m_Round.SetMove(m_v2Position - m_Round.m_v2Position);
            m_Round.m_v2Position = m_v2Position;

            base.UpdatePositionAndOrientation();

            // Reapplies the catch scale after the base update; this is skipped when the scale is
            // exactly 1.0.
            if (m_fCurrentScale != 1.0f)
            {
                ScaleHero(m_fCurrentScale);
            }
        }
        
        protected override void ApplyCollision(CCollisionList a_ColList, CTimeManager a_Time, bool a_bDynamic)
        {
            // While networking is active, Grabbed_Left and Grabbed_Right are written back to
            // Jump_Static by a direct field write before collisions are processed. The grab test
            // below can set them again.
            if (CNetworkManager.GetInstance().IsWorking())
            {
                if (m_eState == EHeroState.Grabbed_Left ||
                    m_eState == EHeroState.Grabbed_Right)
                {
                    m_eState = EHeroState.Jump_Static;
                }
            }

            base.ApplyCollision(a_ColList, a_Time, a_bDynamic);

            CCollisionList collisionList = a_ColList;

            foreach (ICollision collision in collisionList)
            {
                CCollision2D collision2d = (CCollision2D)collision;

                CCollisionParameters colParamsTemp;
                collision2d.ComputeCollisionParameters(out colParamsTemp);

                CCollisionParameters2D ccolParams = (CCollisionParameters2D)colParamsTemp;

                IForm otherForm;
                // Picks whichever form in the pair is not this hero's round.
                if (collision2d.GetFormFirst() == m_Round)
                {
                    otherForm = collision2d.GetFormSecond();
                }
                else
                {
                    otherForm = collision2d.GetFormFirst();
                }

                // Only these three form types are pushed against; other form types are ignored in
                // this loop.
                if (otherForm is CFrustrum2D ||
                    otherForm is CLine ||
                    otherForm is CRectangle)
                {
                    // Normal times interpenetration is the push-out vector that moves the hero
                    // just clear of the form.
                    Vector2 v2Normal = ccolParams.m_v2Normal * ccolParams.m_fInterpenetration;

                    m_v2Position += v2Normal;

                    Vector2 v2Normalized = v2Normal;
                    v2Normalized.Normalize();
                    // GRAB (FOR WALL)
                    if (v2Normalized.Y == 0.0f && m_bOnGrabJump == false && m_v2Velocity.X * v2Normalized.X < 0.0f)
                    {

                        // A grab needs an exactly horizontal normal, no grab jump in progress and
                        // velocity into the wall; for example, velocity X -3 against normal +1
                        // gives a product of -3, which is below 0.
                        bool catchWall = true;
                        // A rectangle centred at X = 0 can only be grabbed below Y = 4.35 minus
                        // the radius, which is 3.75.
                        if (otherForm is CRectangle && ((CRectangle)otherForm).GetPosition().X == 0.0f)
                        {
                            if (m_v2Position.Y > (4.35f - GetRadius()))
                            {
                                catchWall = false;
                            }
                        }

                        // No grab while the hero is on the ground.
                        if (m_bOnGround)
                        {
                            catchWall = false;
                        }

                        if (catchWall)
                        {
                            // Landing effects play only on the first contact of a grab; later
                            // contacts just refresh the grab values.
                            if (!m_bGrabbed)
                            {
                                StartAnimation(m_AnimationOnWallLand, 0.0f);

                                // SFX
                                m_SoundLandOnWall.Play();
                                ImpulseParticleOnHeroPos(m_ParticleDrop);
                                m_bGrabbed = true;
                            }
                            m_bCanGrabJump = false;
                            m_v2Velocity.Y = 0.0f;
                            m_fGrabHeight = m_v2Position.Y;
                            // A positive normal means the wall pushes toward +X, so the wall jump
                            // goes toward +X; state Grabbed_Left is used for that case.
                            if (v2Normalized.X > 0.0f)
                            {
                                m_iGrabSign = 1;
                                m_eState = EHeroState.Grabbed_Left;
                            }
                            else
                            {
                                m_iGrabSign = -1;
                                m_eState = EHeroState.Grabbed_Right;
                            }
                            
                            m_fGrabbedWallNormalX = v2Normalized.X;

                            if (m_fGrabbedWallNormalX > 0.0f)
                            {
                                m_Renderable.SetTextureLeftToRight();
                            }
                            else
                            {
                                m_Renderable.SetTextureRightToLeft();
                            }
                        }
                    }

                    // Touching the bottom collision form counts as landing: the jump count resets
                    // and any grab or grab jump ends, with state Land if the hero was grabbed.
                    if (otherForm == CGame.m_BottomCollisionForm)
                    {
                        m_i32JumpNumber = 0;

                        // FX
                        if (m_v2Velocity.Y < VERTICAL_SPEED_FOR_GROUND_CONTACT_FX)
                        {
                            // The ground effect and drops fire only when vertical speed at contact
                            // is below VERTICAL_SPEED_FOR_GROUND_CONTACT_FX.
                            LaunchGroundContactEffect();
                            ImpulseParticleOnHeroPos(m_ParticleDrop);
                        }

                        if (m_bGrabbed)
                        {
                            m_eState = EHeroState.Land;
                        }
                        m_bOnGrabJump = false;
                        m_bGrabbed = false;
                    }

                    // WALL
                    float fVelocityOnWallAxis = Vector2.Dot(m_v2Velocity, v2Normalized);
                    // Velocity into the surface is removed and velocity away from it kept. With
                    // velocity (-3, 2) and normal (1, 0) the dot is -3, and velocity becomes (0,
                    // 2).
                    if (fVelocityOnWallAxis < 0.0f)
                    {
                        m_v2Velocity -= v2Normalized * fVelocityOnWallAxis;
                    }
                }
            }
        }
        
        protected override void ManagePowerGauge(CTimeManager a_Time)
        {
            base.ManagePowerGauge(a_Time);

            // A press starts the power only when none is running. Success depends solely on
            // ComputeCatchedBall accepting the ball, and UsePower runs either way.
            if (!m_bPowerLaunched && CanUsePower() && GetActionButtonPressed())
            {
                // POWER
                ComputeCatchedBall();
                bool bPowerSuccess = false;
                if (m_CatchedBall != null)
                {
                    bPowerSuccess = true;
                }

                UsePower(bPowerSuccess);

                if (bPowerSuccess)
                {
                    m_bCatching = true;
                    m_fCatchTimer = 0.0f;

                    // Only the local gamer's hero claims the ball over the network. A server or
                    // offline game stamps the current ticks; a client adds the average
                    // client-server delta in milliseconds.
                    if (CGame.IsLocalGamer((int)m_ui32HeroIndex))
                    {
                        CNetworkManager net = CNetworkManager.GetInstance();
                        if (!net.IsWorking() || CGame.IsServer())
                        {
                            net.SetDateBallControl(DateTime.Now.Ticks);
                        }
                        else
                        {
                            net.SetDateBallControl((DateTime.Now + TimeSpan.FromMilliseconds(net.GetAverageDeltaTimeClientServer())).Ticks);
                        }

                        net.SetWantBall(true);
                        net.SetBallControllerIndex((int)m_ui32HeroIndex);
                    }
                }

                // FX
                ImpulseParticleOnHeroPos(m_ParticleCatch);

                if (bPowerSuccess)
                {
                    m_eState = EHeroState.PowerSuccess;
                }
                else
                {
                    m_eState = EHeroState.PowerFail;
                }
            }

            // The power timer advances each frame while m_bPowerLaunched is set; ReleaseBall
            // clears that flag.
            if (m_bPowerLaunched)
            {
                m_fPowerTimer += a_Time.m_fDeltaTime;
            }
        }

        protected override bool CanAddPower()
        {
            // The gauge may fill only while no ball is held or being caught.
            return m_CatchedBall == null;
        }
        
        public bool IsBallCatched()
        {
            return m_bCatched;
        }

        public bool IsGrabbed()
        {
            return m_bGrabbed;
        }

        public void SetGrabbed(bool a_bGrabbed)
        {
            m_bGrabbed = a_bGrabbed;
        }

        public float GetGrabbedWallNormalX()
        {
            return m_fGrabbedWallNormalX;
        }

        public void SetGrabbedWallNormalX(float a_fGrabbedNormalX)
        {
            // When already grabbed, the texture is also flipped to match the new normal, as
            // ApplyCollision does on a grab.
            m_fGrabbedWallNormalX = a_fGrabbedNormalX;
            if (m_bGrabbed)
            {
                if (m_fGrabbedWallNormalX > 0.0f)
                {
                    m_Renderable.SetTextureLeftToRight();
                }
                else
                {
                    m_Renderable.SetTextureRightToLeft();
                }
            }
        }

        protected override CTextureAnimation GetStaticAnimation()
        {
            // Checked in priority order: stun gauge, wall grab, airborne, ground speed beyond 0.5
            // in either direction, then standing still. The grab case also writes Grabbed_OnWall
            // to m_eState as a side effect.
            if (m_fStunGauge > 0.0f)
            {
                return GetAnimation(EHeroAnim.Stoned);
            }
            
            if (m_bGrabbed)
            {
                m_eState = EHeroState.Grabbed_OnWall;
                return m_AnimationOnWall;
            }

            if (!m_bOnGround)
            {
                return GetAnimation(EHeroAnim.Jump_Static);
            }

            if (m_bOnGround)
            {
                if (m_v2Velocity.X > 0.5f || m_v2Velocity.X < -0.5f)
                {
                    return GetAnimation(EHeroAnim.Move);
                }
            }

            return GetAnimation(EHeroAnim.Static);
        }

        protected void UpdateCatching(CTimeManager a_Time)
        {
            // The first call leaves the state as PowerSuccess from ManagePowerGauge; from the
            // second call on it becomes PowerCatching.
            if (m_fCatchTimer > 0.0f)
            {
                m_eState = EHeroState.PowerCatching;
            }

            m_fCatchTimer += a_Time.m_fDeltaTime;

            if (m_fCatchTimer < CATCH_TIME)
            {
                // Linear blend from the ball's start point to the hero's current centre plus the
                // offset. At 0.1 s, fLoc is 0.5 and the ball is halfway. The target follows the
                // hero as it moves.
                float fLoc = m_fCatchTimer / CATCH_TIME;
                Vector2 v2Position = (m_v2Position + m_v2CatchBallFinLocPos) * fLoc + m_v2CatchBallIniPos * (1.0f - fLoc);
                m_CatchedBall.SetPosition(v2Position);
            }
            else // CATCHED
            {
                // Runs once at the end of the pull-in: the catch completes and the
                // UsePowerSpecific sound plays.
                if (m_bCatching)
                {
                    m_bCatching = false;
                    m_bCatched = true;

                    m_bComputePosition = true;
                    m_bManageCollision = true;

                    GetSound(EHeroSound.UsePowerSpecific).Play();

                    m_eState = EHeroState.PowerCatched;
                }
            }
        }

        /// <summary>
        /// Hands the ball back to the simulation with the stored throw velocity. It clears every
        /// catch flag and m_bPowerLaunched, so the power can be used again; with no ball held it
        /// still clears the flags.
        /// </summary>
        protected void ReleaseBall()
        {
            if (m_CatchedBall != null)
            {
                m_CatchedBall.ReleaseControl(this);
                m_CatchedBall.SetBallZPosition(0.0f);
                m_CatchedBall.SetLaunched(true);
                m_CatchedBall.SetVelocity(m_v2ReleaseImp);
            }
            m_CatchedBall = null;
            m_bCatched = false;
            m_bReleasing = false;
            m_bCatching = false;
            m_bPowerLaunched = false;
        }

        protected Vector2 ComputeReleaseImp()
        {
            Vector2 v2Imp = Vector2.Zero;

            // The base throw direction is 45 degrees up toward the opposing side: (sqrt2, sqrt2)
            // for the left team and (-sqrt2, sqrt2) for the right, normalised to about (±0.707,
            // 0.707).
            v2Imp.Y = (float)Math.Sqrt(2.0);

            if (m_eHeroTeam == Team.Team_Left)
            {
                v2Imp.X = v2Imp.Y;
            }
            else
            {
                v2Imp.X = -v2Imp.Y;
            }

            v2Imp.Normalize();

            // Speed along the throw direction both bends the direction and sets the strength. For
            // the left team with velocity (4, 0), the dot is 2.83 and the direction becomes
            // (1.707, 0.707), normalised to (0.924, 0.383). The strength 8.49 is raised to 9,
            // giving about (8.31, 3.44).
            float fVelocityOnImp = Vector2.Dot(m_v2Velocity, v2Imp);
            // Relance meilleur avec une vitesse dans son sens de dégagement
            if (fVelocityOnImp > 0.0f)
            {
                Vector2 v2Tmp = v2Imp;
                Vector2 v2VelNormalized = m_v2Velocity;
                v2VelNormalized.Normalize();
                v2Imp += v2VelNormalized;
                if (v2Imp != Vector2.Zero)
                {
                    v2Imp.Normalize();
                }
                else
                {
                    v2Imp = v2Tmp;
                }
            }

            float fForceImp = fVelocityOnImp * RELEASE_IMPULSE_COEF;
            // Moving away from the opponent or standing still gives a zero or negative dot, so the
            // throw still gets the minimum strength of 9.
            if (fForceImp < RELEASE_MIN_IMPULSE)
            {
                fForceImp = RELEASE_MIN_IMPULSE;
            }
            else if (fForceImp > RELEASE_MAX_IMPULSE)
            {
                fForceImp = RELEASE_MAX_IMPULSE;
            }

            v2Imp *= fForceImp;

            return v2Imp;
        }
        
        protected void UpdateCatched(CTimeManager a_Time)
        {
            m_fCatchTimer += a_Time.m_fDeltaTime;

            // CONTROLE
            Vector2 v2Position = m_v2Position + m_v2CatchBallFinLocPos;
            // While held, the ball is pinned to the hero each frame and its velocity zeroed, so it
            // only follows the hero.
            m_CatchedBall.SetPosition(v2Position);
            

            // RELEASE
            if (m_fStunGauge > 0.0f || GetActionButtonPressed())
            {
                // A positive stun gauge or an action press starts the throw. The velocity is fixed
                // now from the hero's current motion, and the timer restarts for the release.
                m_bReleasing = true;
                m_fCatchTimer = 0.0f;
                m_v2ReleaseImp = ComputeReleaseImp();
                m_bCatched = false;

                if (m_AnimationRelease != null)
                {
                    // The release animation is set and started directly instead of through
                    // StartAnimation.
                    m_pCurrentAnimation = m_AnimationRelease;
                    m_pCurrentAnimation.StartAnimation(m_Renderable);
                }
            }
            else
            {
                m_CatchedBall.SetVelocity(Vector2.Zero);
            }

        }
        
        protected void UpdateReleasing(CTimeManager a_Time)
        {
            // The state is rewritten on every frame of the release; Update resets it to Static if
            // the release animation stops being current.
            m_eState = EHeroState.PowerReleasing;

            Vector2 v2Position = m_v2ReleaseImp;
            v2Position.Normalize();

            // The target offset is the throw direction scaled to ball radius plus hero radius plus
            // 0.1, so the ball ends 0.1 clear of the hero; with a ball radius of 0.5 that is 1.2
            // from the centre.
            v2Position *= m_CatchedBall.GetRadius() + GetRadius() + 0.1f;

            m_fCatchTimer += a_Time.m_fDeltaTime;

            // Over 0.05 s the ball slides linearly from the hero's centre to that point;
            // afterwards ReleaseBall launches it.
            if (m_fCatchTimer < RELEASE_TIME)
            {
                float fLoc = m_fCatchTimer / RELEASE_TIME;
                Vector2 v2CurrentPos = (m_v2Position + v2Position) * fLoc + m_v2Position * (1.0f - fLoc);
                m_CatchedBall.SetPosition(v2CurrentPos);
            }
            else // FIN
            {
                ReleaseBall();
            }
        }

        protected void ComputeCatchedBall()
        {
            // Always targets the first ball in the game's ball array. Its start point is stored
            // before the checks, even if the catch is then refused.
            m_CatchedBall = CGame.m_aBall[0];

            Vector2 v2BallPosition = m_CatchedBall.GetPosition();
            m_v2CatchBallIniPos = v2BallPosition;
            Vector2 v2Loc = v2BallPosition - m_Round.m_v2Position;
            
            // Ball must be grabable
            bool bBallGrabbable = true;
            // Checked in order: the ball must accept control, must be on the hero's own side (at
            // most one ball radius past X = 0), and must be less than TARZAN_CATCH_DIST from the
            // round's centre. The first failure rejects it.
            if (!m_CatchedBall.CanTakeControl(this))
            {
                bBallGrabbable = false;
            }
            // Ball must not be passed net
            else if ( ( (v2BallPosition.X > m_CatchedBall.GetRadius()) && (m_eHeroTeam == Team.Team_Left) ) || 
                ( (v2BallPosition.X < -m_CatchedBall.GetRadius()) && (m_eHeroTeam == Team.Team_Right) ) )
            {
                bBallGrabbable = false;
            }
            // Ball must be in range
            else if (v2Loc.Length() >= TARZAN_CATCH_DIST)
            {
                bBallGrabbable = false;
            }

            if (bBallGrabbable)
            {
                // On success the ball is frozen in place and drawn at Z -0.01, and the game
                // manager is informed through InformBallCollision.
                m_v2CatchBallFinLocPos = Vector2.Zero;
                m_CatchedBall.TakeControl(this);
                m_CatchedBall.SetBallZPosition(-0.01f);
                m_CatchedBall.SetVelocity(Vector2.Zero);

                CGame.m_GameMgr.InformBallCollision(this);
            }
            else
            {
                // A refused catch leaves m_CatchedBall null, which ManagePowerGauge reads as
                // failure.
                m_CatchedBall = null;
            }
        }

        public void InformCatchedBallCollision(CCollisionList a_ColList, bool a_bDynamic)
        {
            // Matters only during the release slide. If the held ball touches any form other than
            // this hero's round, the throw is cut short and the ball is launched from where it is.
            if (m_bReleasing)
            {
                if (a_ColList.Count > 0)
                {
                    foreach (ICollision pcCollision in a_ColList)
                    {
                        CCollision2D col = (CCollision2D)pcCollision;
                        IForm otherForm;
                        // Picks the form paired with the ball's round.
                        if (col.GetFormFirst() == m_CatchedBall.GetRound())
                        {
                            otherForm = col.GetFormSecond();
                        }
                        else
                        {
                            otherForm = col.GetFormFirst();
                        }
                        if (otherForm != m_Round)
                        {
                            ReleaseBall();
                            return;
                        }
                    }
                }
            }
        }

        protected override int GetSoundName(EHeroSound a_eSound)
        {
            // Maps four hero sounds to this hero's content sounds, and UsePowerFail uses the same
            // sound as the wall landing; all others fall back to the base mapping.
            switch (a_eSound)
            {
                case EHeroSound.HitBall:
                    return (int)EContentSound.GlueBalle;
                case EHeroSound.UsePowerSpecific:
                    return (int)EContentSound.GlueAvale;
                case EHeroSound.Move:
                    return (int)EContentSound.GlueMove;
                case EHeroSound.UsePowerFail:
                    return (int)EContentSound.GlueMur;

                default:
                    return base.GetSoundName(a_eSound);
            }
        }

        public CBall GetCatchedBall()
        {
            return m_CatchedBall;
        }

        public override void UsePowerOnline(bool a_bSuccess)
        {
            base.UsePowerOnline(a_bSuccess);
        }

        public override void SetState(EHeroState a_eState)
        {
            // Exit and enter actions run only on a real change of state, while base.SetState runs
            // every time. The direct m_eState writes elsewhere in this class bypass these actions.
            if (m_eState != a_eState)
            {
                // EXIT STATE
                switch (m_eState)
                {
                    // Leaving the release finishes it at once with the stored throw velocity.
                    case EHeroState.PowerReleasing:
                        ReleaseBall();
                        break;
                    case EHeroState.Grabbed_OnWallJump:
                        m_bOnGrabJump = false;
                        break;
                    // Leaving Move or Land marks the hero airborne; entering them marks it
                    // grounded.
                    case EHeroState.Move:
                    case EHeroState.Land:
                        m_bOnGround = false;
                        break;

                }

                // ENTER STATE
                switch ((EHeroState)a_eState)
                {
                    // Entering PowerSuccess or PowerCatching takes control of the first ball
                    // directly, without the range and side checks of ComputeCatchedBall.
                    case EHeroState.PowerSuccess:
                        // INIT COLLISISON
                        m_CatchedBall = CGame.m_aBall[0];
                        m_CatchedBall.TakeControl(this);
                        m_CatchedBall.SetBallZPosition(-0.01f);

                        UsePowerOnline(true);
                        ImpulseParticleOnHeroPos(m_ParticleCatch);
                        
                        break;
                    case EHeroState.PowerFail:
                        UsePowerOnline(false);
                        break;

                    case EHeroState.PowerCatching:
                        // INIT COLLISISON
                        m_CatchedBall = CGame.m_aBall[0];
                        m_CatchedBall.TakeControl(this);
                        m_CatchedBall.SetBallZPosition(-0.01f);

                        // Sets the flags so that Update runs UpdateCatching.
                        m_bCatching = true;
                        m_bCatched = false;
                        m_bReleasing = false;
                        this.StartAnimation(GetAnimation(EHeroAnim.UsePower), 0.0f);
                        
                        break;

                    case EHeroState.PowerCatched:
                        // Matches the end of UpdateCatching: the catch flags, position and
                        // collision management, and the UsePowerSpecific sound.
                        m_CatchedBall.TakeControl(this);

                        m_bComputePosition = true;
                        m_bManageCollision = true;
                        GetSound(EHeroSound.UsePowerSpecific).Play();

                        m_bCatching = false;
                        m_bCatched = true;
                        m_bReleasing = false;
                        break;
                    case EHeroState.PowerReleasing:
                        // Starts the release animation and sets the flags so that Update runs
                        // UpdateReleasing.
                        if (m_AnimationRelease != null)
                        {
                            m_pCurrentAnimation = m_AnimationRelease;
                            m_pCurrentAnimation.StartAnimation(m_Renderable);
                        }

                        m_bCatching = false;
                        m_bCatched = false;
                        m_bReleasing = true;
                        break;

                    case EHeroState.Grabbed_Left:
                        // Mirrors a grab from ApplyCollision with a fixed normal of +1 here and -1
                        // in the Grabbed_Right case, including the landing sound and drop
                        // particles.
                        m_bGrabbed = true;
                        StartAnimation(m_AnimationOnWallLand, 0.0f);

                        // SFX
                        m_SoundLandOnWall.Play();
                        ImpulseParticleOnHeroPos(m_ParticleDrop);
                        m_fGrabHeight = m_v2Position.Y;
                        m_iGrabSign = 1;
                        m_fGrabbedWallNormalX = 1.0f;

                        m_Renderable.SetTextureLeftToRight();
                        break;
                    case EHeroState.Grabbed_Right:
                        m_bGrabbed = true;
                        StartAnimation(m_AnimationOnWallLand, 0.0f);

                        // SFX
                        m_SoundLandOnWall.Play();
                        ImpulseParticleOnHeroPos(m_ParticleDrop);
                        m_fGrabHeight = m_v2Position.Y;
                        m_iGrabSign = -1;
                        m_fGrabbedWallNormalX = -1.0f;

                        m_Renderable.SetTextureRightToLeft();
                        break;
                    case EHeroState.Grabbed_OnWall:
                        // Enters the wall-hang animation without landing effects.
                        m_bGrabbed = true;
                        StartAnimation(m_AnimationOnWall, 0.0f);
                        
                        break;
                    case EHeroState.Grabbed_OnWallJump:
                        // Sets the wall-jump flags and animation; the jump velocity itself is not
                        // set here.
                        m_bGrabbed = false;
                        m_bOnGrabJump = true;
                        StartAnimation(m_AnimationOnWallJump, 0.0f);

                        break;
                    case EHeroState.Jump:
                        m_bGrabbed = false;
                        break;


                    case EHeroState.Move:
                    case EHeroState.Land:
                        m_bGrabbed = false;
                        m_bOnGround = true;
                        break;
                }
            }
            base.SetState(a_eState);
        }
    }
}
