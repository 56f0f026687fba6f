using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using SoulEngine.Core;
using SoulEngine.Services;
using SoulEngine.Graphic;
using SoulEngine.Tools;
using SoulEngine.Game;

/**
 * @file	Hero.cs
 * @brief	Implementation file for the CHero class.
 */
namespace MadVolley
{
    /**
     * @class	CHero
     * @brief	CHero represent an hero in the game.
     */
    public class CHero : IUpdatable, IObjectMovable, IOwner, IAudioEmitter, IUnloadable, ITravelingStarter
    {
        #region Constants

        protected const float HERO_ANIM_BLEND_DURATION = 0f;                        /*!< Defines the blending duration between anims */
        public const float HERO_DEFAULT_RADIUS = 0.65f;                             /*!< CHero hitbox radius */
        public static string[] g_aszHeroNames = new string[] {"Jumpy", "Bat Man", "Camera", "Canon", "Spy", "Glu", "Clock", "Windy"}; /*!< Default hero names */

        protected const float HERO_JUMP_FORCE = 2800f;                              /*!< Force applied when hero jumps */
        protected const float HERO_JUMP_DURATION = .75f;                            /*!< Duration in sec of force applied */
        protected const float HERO_JUMP_LONG_FORCE_COEF = 0.0035f;                  /*!< Force applied per sec during the jump */
        protected const float HERO_MEGAJUMP_COEF = 1.13f;                           /*!< Force applied for superjump power */

        protected const float POWER_RAISE_SPEED_ALWAYS = 7f;                            /*!< Power increase speed */
        protected const float POWER_RAISE_SPEED_BALL_POS = 0f;                          /*!< Amount of power given when ball on hero's side */
        protected const float POWER_RAISE_SPEED_LAST_HIT = 0f;                          /*!< Amount of power given when opponent has the last hit */
        protected const float POWER_RAISE_SPEED_DONTMOVE = 0f;                          /*!< Amount of power given when dont move */
        protected const float POWER_TOUCH_GAIN = 0f;                                    /*!< Amount of power given to the hero hitting the ball */
        protected const float POWER_AD_TOUCH_GAIN = 0f;                                 /*!< Amount of power given to hero's opponent hitting the ball */
        protected const float POWER_GAUGE_SPEED = 20f;                                  /*!< Speed of filling-out power bar */
        protected const float DEFAULT_POWER_MAX_VALUE = 100f;                       /*!< Max power value */
        protected const float DEFAULT_POWER_START_VALUE = 100f;                      /*!< Start power value */
        protected const float DEFAULT_POWER_LOST_WHEN_USE = 100f;                   /*!< Amount of power lost if power used */
        protected const float DEFAULT_STUN_MAX = 3f;                                /*!< Max amount of stun */
        protected const float DEFAULT_MOVE_AIR_FORCE = 90f;                         /*!< Drag force for air moves */
        protected const float DEFAULT_MOVE_AIR_FRICTION = 13f;                      /*!< Friction applied during a "stop" move */

        protected const float VERTICAL_SPEED_FOR_GROUND_CONTACT_FX = -2.5f;             /*!< Speed treshold for activating ground contact particles */

        #endregion

        #region Members

        protected float m_fHeroGravity = 35f;                                      /*!< Gravity applied on us */
        protected Vector2 m_v2Velocity = Vector2.Zero;                             /*!< Velocity applied */
        protected Vector2 m_v2Position = Vector2.Zero;                             /*!< Position in the world */
        protected Vector2 m_v2OldPosition = Vector2.Zero;                          /*!< Position before moving */
        protected Team m_eHeroTeam;                                                /*!< The que hero is on */
        protected int m_i32JumpNumber;                                             /*!< Current jump number */
        protected bool m_bOnGround;                                                /*!< true if on the ground */
        protected uint m_ui32HeroIndex;                                            /*!< hero id in app */
        protected CRenderable3D m_Renderable;                                      /*!< main 3d rendering primitive */
        protected CTextureAnimation m_pCurrentAnimation;                           /*!< Current played animation */
        protected CTextureAnimation[] m_apAnimations = new CTextureAnimation[13];  /*!< All the hero animations */
        protected CSceneNode m_SceneNode;                                          /*!< Scene Node to place the hero in the world */
        protected float m_fRenderableOffset;                                       /*!< offset in rneredable */
        protected CRenderable3D m_RenderableShadow;                                /*!< main rendering primitive for shadow */
        protected int m_iCurrentNbTouch = 0;                                       /*!< Track where the hero is in the 3 points of his camp */
        protected CParticleEmitter m_ParticlesPower;                               /*!< Particles to show on power success or fail */
        protected CParticleEmitter m_ParticlesStun;                                /*!< Particles to show on stun */
        protected CHeroController m_HeroController = new CHeroController();        /*! Kind of hero */
        protected float m_fJumpTimer;                                              /*!< Time elapsed during long jump */
        protected EPower m_ePower;                                                 /*!< Power of the hero.*/
        protected float m_fPowerGauge;                                             /*!< Current power gauge */
        protected float m_fTargetPowerGauge;                                       /*!< Target power gauge */
        protected bool m_bPowerLaunched = false;                                   /*!< Track power */
        protected float m_fPowerTimer = 0;                                         /*!< Timer for power */
        protected float m_fPowerDuration = 0;                                      /*!< Power Duration */
        protected float m_fStaticAltTimer;                                         /*!< Timer for changing alt static */
        protected float m_fStunGauge;                                              /*!< Is this hero stunned ? */
        protected float m_fPowerLostWhenUse = DEFAULT_POWER_LOST_WHEN_USE;         /*!< Gauge lost when using power */
        protected float m_fPowerRaiseCoef = 1f;                                    /*!< Power raise coef for all power raise event */
        protected float m_fMoveGroundForce = 120f;                                 /*!< Drag force for ground moves */
        protected float m_fMoveAirForce = DEFAULT_MOVE_AIR_FORCE;                  /*!< Drag force for air moves */
        protected float m_fMoveGroundFriction = 17f;                               /*!< Friction applied during a "stop" move */
        protected float m_fMoveAirFriction = DEFAULT_MOVE_AIR_FRICTION;            /*!< Friction applied during a "stop" move */
        protected bool m_bComputePosition = true;                                 /*!< If false, don't do ComputeNewPosition in update. */
        protected bool m_bManageCollision = true;                                  /*!< If false, don't do ManageCollision in update. */
        protected float m_fPadX;                                                   /*!< pad value */
        protected float m_fPadY;                                                   /*!< pad value */
        protected bool m_bJump;                                                    /*!< pad value */
        protected uint m_ui32PosIndex;                                             /*!< Position on team for resetting */
        protected uint m_ui32HeroSoundMoveIndex;                                   /*!< Sound index */
        protected CSoundInstance[] m_apSounds = new CSoundInstance[10];            /*!< Sound array */
        protected float m_fDynamicDeltaTime;                                       /*< delta last ball movement */
        protected float m_fMoveSoundTimer;                                         /*!< Timer for move sound */
        protected EHeroState m_eState;                                             /*! state of the hero */

        #endregion

        #region IUnloadable Implementation

        /**
 		 * @fn	    public virtual void Unload()
 		 * @brief	Unloads all object of the hero.
 		 */
        public virtual void Unload()
        {
            // Start must have run before Unload: it creates the sounds, particles and shadow that
            // are unloaded here without null checks.
            for (int i = 0; i < m_apSounds.Length; i++)
            {
                m_apSounds[i].Unload();
            }

            m_ParticlesPower.Unload();
            m_ParticlesStun.Unload();

            foreach (CTextureAnimation anim in m_apAnimations)
            {
                if (anim != null)
                {
                    anim.Unload();
                }
            }

            if (m_Renderable != null)
            {
                m_Renderable.Unload();
            }

            m_RenderableShadow.Unload();

            CGame.m_GameMgr.UnregisterUpdatable(this);
        }

        #endregion

        #region CHero Methods

        /**
 		 * @fn	    public virtual void Start()
 		 * @brief	Initializes the base object of the hero.
 		 */
        public virtual void Start()
        {
            m_fDynamicDeltaTime = 0f;

            m_fRenderableOffset = 0f;

            CreateRenderable();
            CreateShadow();

            if (m_Renderable != null)
            {
                m_Renderable.SetPriority(EGraphicPriority.Normal);
            }

            // Gravity and ground movement values come from the current field, replacing the member
            // defaults. Air values keep their constants.
            m_fHeroGravity = CGame.m_CurrentField.GetHeroGravity();

            m_fMoveGroundFriction = CGame.m_CurrentField.GetMoveGroundFriction();
            m_fMoveGroundForce = CGame.m_CurrentField.GetMoveGroundForce();

            if (m_eHeroTeam == Team.Team_Left)
            {
                if (m_Renderable != null)
                {
                    m_Renderable.SetTextureLeftToRight();
                }

                m_RenderableShadow.SetTextureLeftToRight();
            }

            else
            {
                if (m_Renderable != null)
                {
                    m_Renderable.SetTextureRightToLeft();
                }

                m_RenderableShadow.SetTextureRightToLeft();
            }

            // The tint follows the hero index: blue, red and green for indices 0 to 2, grey for
            // the rest.
            if (m_Renderable != null && CGame.IsHeroNeedColor(this))
            {
                Color HeroColor;

                if (m_ui32HeroIndex == 0)
                {
                    HeroColor = new Color(150, 150, 255, 255);
                }

                else if (m_ui32HeroIndex == 1)
                {
                    HeroColor = new Color(255, 150, 150, 255);
                }

                else if (m_ui32HeroIndex == 2)
                {
                    HeroColor = new Color(150, 255, 150, 255);
                }

                else
                {
                    HeroColor = new Color(150, 150, 150, 255);
                }

                m_Renderable.SetColor(HeroColor);
            }

            CreateSpecificElements();

            m_HeroController.SetHero(this);

            // The rest height needs GetRadius, which hero kinds may override, so it is set only
            // after CreateSpecificElements has run.
            m_v2Position.Y = GetInitialHeight();

            m_fPowerGauge = DEFAULT_POWER_START_VALUE;
            m_fTargetPowerGauge = DEFAULT_POWER_START_VALUE;

            // The sound array gets one entry per EHeroSound value, up to 10. Sounds with no
            // content still get an instance holding null, so GetSound never returns a null slot
            // for a valid index.
            for (int i = 0; i < m_apSounds.Length; i++)
            {
                int iSoundName = GetSoundName((EHeroSound)i);

                if (iSoundName == -1)
                {
                    m_apSounds[i] = new CSoundInstance(null, this);
                }

                else
                {
                    m_apSounds[i] = new CSoundInstance(CGame.m_ContentManager.GetSound((EContentSound)iSoundName), this);
                }
            }

            CreateAnimations();
            // CreateAnimations in this class leaves every slot null, and StartAnimation ignores
            // null, so without an override no animation is ever current.
            StartAnimation(GetAnimation(EHeroAnim.Static), 0f);

            CreatePowerParticles();

            m_bOnGround = false;

            // Classic and mini-game modes have no powers. With EPower.None, Update skips gauge
            // management entirely.
            if (CGame.m_GameMgr.GetGameConfig().GetGameModeIndex() == EGameModeIndex.GAME_MODE_CLASSIC || CGame.m_GameMgr.GetGameConfig().GetGameModeIndex() == EGameModeIndex.GAME_MODE_MINI_GAMES)
            {
                m_ePower = EPower.None;
            }

            else
            {
                m_ePower = GetPower();
            }

            CreateCollisionForms();

            m_fStaticAltTimer = CRandom.GetRandom() * 3f;
        }

        /**
         * @fn	protected virtual void CreateRenderable()
         * @brief	Creates the hero's renderable object.
         */
        protected virtual void CreateRenderable()
        {
        }

        protected virtual string GetShadowTexture()
        {
            return null;
        }

        /**
         * @fn	protected virtual void CreateShadow()
         * @brief	Creates the shadow renderable.
         */
        protected virtual void CreateShadow()
        {
            CSceneNode ShadowNode = new CSceneNode();
            // The shadow sits slightly behind the hero on Z, and its lower priority makes it draw
            // under the hero.
            ShadowNode.SetPosition(new Vector3(0f, 0f, -0.09f));
            ShadowNode.SetScale(1f);
            CGame.m_SceneTree.AttachChild(ShadowNode);

            m_RenderableShadow = CGame.m_GraphicManager.Create3DRectangle(GetHeight(), GetHeight(), ShadowNode, GetShadowTexture());
            m_RenderableShadow.SetPriority(EGraphicPriority.Shadow);
            m_RenderableShadow.SetColor(new Color(10, 10, 10, 75));
        }

        /**
         * @fn	protected virtual void CreateAnimations()
         * @brief	Creates all the animations.
         */
        protected virtual void CreateAnimations()
        {
            for (int i = 0; i < m_apAnimations.Length; i++)
            {
                m_apAnimations[i] = null;
            }
        }

        /**
         * @fn	protected virtual void CreateSpecificElements()
         * @brief	Creates hero's specific elements.
         */
        protected virtual void CreateSpecificElements()
        {

        }

        /**
         * @fn	protected virtual void CreateCollisionForms()
         * @brief	Creates hero's specific collision forms.
         */
        protected virtual void CreateCollisionForms()
        {

        }

        /**
         * @fn	protected virtual void CreatePowerParticles()
         * @brief	Creates the power particles.
         */
        protected virtual void CreatePowerParticles()
        {
            m_ParticlesPower = CGame.m_FXManager.CreateParticleEmitter(8, CGame.m_SceneTree, "Sprites/FX/Star");
            CParticleEmitterSettings ParamParticlesPower = m_ParticlesPower.GetSettings();

            ParamParticlesPower.cInitialColor = Color.Yellow;
            ParamParticlesPower.cFinalColor = Color.Yellow;
            ParamParticlesPower.cFinalColor.A = 0;

            ParamParticlesPower.iNbParticle = 6;
            ParamParticlesPower.iNbParticleBias = 2;

            ParamParticlesPower.fMaxLife = 1.0f;

            ParamParticlesPower.v3InitialDir = new Vector3(0, 0, 0);
            ParamParticlesPower.v3InitialDirBias = new Vector3(1, 1, 0);

            ParamParticlesPower.fInitialSpeed = 4;
            ParamParticlesPower.fInitialSpeedBias = 1;

            ParamParticlesPower.v3InitialAcc = new Vector3(0, 0, 0);
            ParamParticlesPower.v2InitialSize = new Vector2(1, 1);
            ParamParticlesPower.v2InitialSizeBias = new Vector2(.5f, .5f);

            ParamParticlesPower.v2FinalSize = new Vector2(.5f, .5f);

            ParamParticlesPower.v3EmissionBox = new Vector3(.5f, .5f, 0);

            m_ParticlesStun = CGame.m_FXManager.CreateParticleEmitter(7, CGame.m_SceneTree, "Sprites/FX/QuestionMark");
            ParamParticlesPower = m_ParticlesStun.GetSettings();

            ParamParticlesPower.cInitialColor = Color.Yellow;
            ParamParticlesPower.cFinalColor = Color.Yellow;
            ParamParticlesPower.cFinalColor.A = 0;

            ParamParticlesPower.iNbParticle = 1;
            ParamParticlesPower.iNbParticleBias = 0;

            ParamParticlesPower.fMaxLife = .3f;
            ParamParticlesPower.fMaxLifeBias = .05f;

            ParamParticlesPower.fEmittionGape = .06f;

            ParamParticlesPower.v3InitialDir = new Vector3(0, 1, 0);
            ParamParticlesPower.v3InitialDirBias = new Vector3(0, 0, 0);

            ParamParticlesPower.fInitialSpeed = 0;
            ParamParticlesPower.fInitialSpeedBias = 0;

            ParamParticlesPower.v3InitialAcc = new Vector3(0, 0, 0);
            ParamParticlesPower.v2InitialSize = new Vector2(.3f, .3f);
            ParamParticlesPower.v2InitialSizeBias = new Vector2(0, 0);

            ParamParticlesPower.v2FinalSize = new Vector2(.5f, .5f);

            ParamParticlesPower.v3EmissionBox = new Vector3(.8f, .1f, 0);
        }

        /**
         * @fn	public virtual EPower GetPower()
         * @brief	Gets the power of this hero.
         * @return	The power of the hero.
         */
        public virtual EPower GetPower()
        {
            return EPower.None;
        }

        /*!
          \fn	        public bool GetPowerLaunched()
          \brief		Gets a value indicating whether the power was launched

          \return		The power launched.
         */
        public bool GetPowerLaunched()
        {
            return m_bPowerLaunched;
        }

        /**
 		 * @fn	  public virtual void Update(CTimeManager a_Time)
 		 * @brief	  Updates the CHero.
 		 *
 		 * @param	a_Time  Manages time.
 		 */
        public virtual void Update(CTimeManager a_Time)
        {
            // Heroes not driven by a local gamer skip input, physics and power, and only play the
            // state received over the network through SetState and UpdateOnline.
            if (!CGame.IsLocalGamer((int)m_ui32HeroIndex))
            {
                UpdateOnline(a_Time);

                return;
            }

            // Stun particles
            if (m_fStunGauge > 0)
            {
                // The stun counts down in game time, so it does not wear off while time is
                // stopped. Static starts on the frame it runs out, so the stun pose does not
                // linger.
                m_fStunGauge -= a_Time.m_fDeltaTime;

                if (m_fStunGauge <= 0)
                {
                    StartAnimation(GetAnimation(EHeroAnim.Static), HERO_ANIM_BLEND_DURATION);
                }
                else
                {
                    m_ParticlesStun.ActivateEmitter(true);

                    Vector3 ParticlesPos = Vector3.Zero;
                    ParticlesPos.X = m_v2Position.X;
                    // Stun particles sit 0.2 above the head. Position Y is the centre, so
                    // subtracting the radius gives the feet and adding the height gives the top:
                    // 1.155 - 0.65 + 1.3 + 0.2 = 2.005 at rest.
                    ParticlesPos.Y = m_v2Position.Y - GetRadius() + GetHeight() + .2f;
                    m_ParticlesStun.SetPosition(ParticlesPos);
                }
            }

            else
            {
                m_ParticlesStun.ActivateEmitter(false);
            }

            // we first store all the Pad variables
            m_HeroController.Update(a_Time);

            // only do it if needed
            if (m_ePower != EPower.None)
            {
                // Manage power
                ManagePowerGauge(a_Time);
            }

            // Compute and apply the new position
            if (m_bComputePosition)
            {
                ComputeNewPosition(a_Time);
            }

            float fUpdateDt = a_Time.m_fDeltaTime;

            // if the hero is stopping the time, he is not affected by the time stopping
            if (CGame.m_TimeStopper == this)
            {
                fUpdateDt = a_Time.m_fRealDeltaTime;
            }

            UpdateAnimation(fUpdateDt);

            UpdatePositionAndOrientation();

            UpdateMoveSound(fUpdateDt);

            UpdateShadow();
        }

        public virtual void Stop()
        {
        }

        public virtual void Pause()
        {

        }

        public virtual void Resume()
        {

        }

        #endregion

        #region Accessors

        /*!
          \fn		    public CSceneNode GetSceneNode()

          \brief		Gets the scene node of this hero.

          \return		The scene node.
         */
        public CSceneNode GetSceneNode()
        {
            return m_SceneNode;
        }
        
        public void SetSceneNode(CSceneNode a_SceneNode)
        {
            m_SceneNode = a_SceneNode;
        }

        /*!
          \fn		    public Vector3 GetAudioEmitterPosition()
          
          \brief		Gets the emitter position.

          \return		The emitter position.
         */
        public Vector3 GetAudioEmitterPosition()
        {
            Vector3 EmitterPos = Vector3.Zero;
            EmitterPos.X = m_v2Position.X;
            EmitterPos.Y = m_v2Position.Y;
            EmitterPos.Z = 0;
            return EmitterPos;
        }

        /*!
          \fn		    public Vector3 GetAudioEmitterAt()
         
          \brief		Gets the emitter at.

          \return		Directional vector.
         */
        public Vector3 GetAudioEmitterAt()
        {
            Vector3 AudioEmitterAt = Vector3.Zero;
            AudioEmitterAt.X = 0;
            AudioEmitterAt.Y = 0;
            AudioEmitterAt.Z = 1;

            return AudioEmitterAt;
        }

        /*!
          \fn		    public Vector3 GetAudioEmitterUp()

          \brief		Gets the emitter up.

          \return		Direction vector.
         */
        public Vector3 GetAudioEmitterUp()
        {
            Vector3 AudioEmitterUp = Vector3.Zero;
            AudioEmitterUp.X = 0;
            AudioEmitterUp.Y = 1;
            AudioEmitterUp.Z = 0;

            return AudioEmitterUp;
        }

        /*!
          \fn		    public Vector3 GetAudioEmitterVelocity()
         
          \brief		Gets the emitter velocity.

          \return		The emitter velocity.
         */
        public Vector3 GetAudioEmitterVelocity()
        {
            Vector3 EmitterVelocity = Vector3.Zero;
            EmitterVelocity.X = 0;
            EmitterVelocity.Y = 0;
            EmitterVelocity.Z = 1;

            return EmitterVelocity;
        }

        /*!
          \fn		    public uint GetHeroIndex()
          
          \brief		Gets the hero index.

          \return		The hero index.
         */
        public uint GetHeroIndex()
        {
            return m_ui32HeroIndex;
        }

        public void SetHeroIndex(uint a_ui32HeroIndex)
        {
            m_ui32HeroIndex = a_ui32HeroIndex;
        }

        /*!
          \fn		    public Team GetTeam()

          \brief		Gets the team.

          \return		The team.
         */
        public Team GetTeam()
        {
            return m_eHeroTeam;
        }

        public virtual Team GetRealTeam()
        {
            return m_eHeroTeam;
        }

        public void SetTeam(Team a_eTeam)
        {
            m_eHeroTeam = a_eTeam;
        }

        public virtual Vector2 GetVelocity(IForm a_Form)
        {
            return m_v2Velocity;
        }

        public Vector2 GetVelocity()
        {
            return m_v2Velocity;
        }

        public void SetVelocity(Vector2 a_v2Velocity)
        {
            m_v2Velocity = a_v2Velocity;
        }

        public void SetIsAI(bool a_bVal)
        {
            if (a_bVal)
            {
               m_HeroController.SetControllerType(EControllerType.CONTROLLER_TYPE_AI);
            }
            else
            {
                m_HeroController.SetControllerType(EControllerType.CONTROLLER_TYPE_PLAYER);
            }
        }

        public void SetPower(EPower a_ePower)
        {
            m_ePower = a_ePower;
        }

        /*!
          \fn		    public bool GetIsAI()

          \brief		Gets a value indicating whether this CHero is AI

          \return		true if this CHero is AI, false if it is not.
         */
        public bool GetIsAI()
        {
            return m_HeroController.GetControllerType() == EControllerType.CONTROLLER_TYPE_AI;
        }

        /*!
          \fn	public void SetPosition(Vector2 a_v2Pos)
          \brief	    Sets a position.

          \param		a_v2Pos 	The v 2 position.
         */
        public void SetPosition(Vector2 a_v2Pos)
        {
            // The previous position is kept so collision code can compare the move. The scene node
            // is updated at once, so the hero does not render one frame at the old spot.
            m_v2OldPosition = m_v2Position;

            m_v2Position = a_v2Pos;

            UpdatePositionAndOrientation();
        }

        /*!
          \fn		    public Vector2 GetPosition()
         
          \brief		Gets the position.

          \return		The position.
         */
        public Vector2 GetPosition()
        {
            return m_v2Position;
        }

        /*!
          \fn		    public virtual Vector2 GetTravelingEndPos()

          \brief		Gets the traveling end position.

          \return		The traveling end position.
         */
        public virtual Vector2 GetTravelingEndPos()
        {
            return m_v2Position;
        }

        /*!
          \fn		    public virtual float GetRadius()
          
          \brief		Gets the radius.

          \return		The radius.
         */
        public virtual float GetRadius()
        {
            return HERO_DEFAULT_RADIUS;
        }

        /*!
          \fn		    public virtual float GetHeight()

          \brief		Gets the height.

          \return		The height.
         */
        public virtual float GetHeight()
        {
            return 1.3f;
        }

        /*!
          \fn		    public CHeroController GetHeroController()

          \brief		Gets the hero controller.

          \return		The hero controller.
         */
        public CHeroController GetHeroController()
        {
            return m_HeroController;
        }

        /*!
          \fn		    public float GetPowerGauge()
          
          \brief		Gets the power gauge.

          \return		The power gauge.
         */
        public float GetPowerGauge()
        {
            return m_fPowerGauge;
        }

        public void SetPowerGauge(float a_fGauge)
        {
            if (m_fPowerGauge != a_fGauge)
            {
                m_fPowerGauge = a_fGauge;

                if (m_fPowerGauge == DEFAULT_POWER_MAX_VALUE)
                {
                    GetSound(EHeroSound.FullPower).Play();
                }
            }
        }

        /*!
          \fn		    public float GetStunGauge()
          
          \brief		Gets the stun gauge.

          \return		The stun gauge.
         */
        public float GetStunGauge()
        {
            return m_fStunGauge;
        }

        public void SetStunGauge(float a_fStunGauge)
        {
            m_fStunGauge = a_fStunGauge;
        }

        /*!
          \fn		    public bool IsOnGround()
          
          \brief		Gets a value indicating whether this CHero is on ground.

          \return		true if on ground, false if not.
         */
        public bool IsOnGround()
        {
            return m_bOnGround;
        }

        public void SetOnGround(bool a_bOnGround)
        {
            m_bOnGround = a_bOnGround;

            if (m_bOnGround)
            {
                m_i32JumpNumber = 0;
            }
        }

        public void SetOnWall(bool a_bOnWall)
        {
            if (a_bOnWall)
            {
                StartAnimation(GetAnimation(EHeroAnim.Static), HERO_ANIM_BLEND_DURATION);
                
                if (GetSound(EHeroSound.Move) != null)
                {
                    GetSound(EHeroSound.Move).Stop();
                }

                m_fMoveSoundTimer = 0f;
            }
        }

        /*!
          \fn        public bool CanUsePower()

          \brief		Gets a value indicating whether this CHero can use the power.

          \return		true if it succeeds, false if it fails.
         */
        public bool CanUsePower()
        {
            // A power may fire only when time is not stopped, the hero is not stunned, and the
            // gauge covers the full cost.
            bool bUsed = !(CGame.GetTimeStopped()) && (m_fStunGauge <= 0.0f) && (m_fPowerGauge >= m_fPowerLostWhenUse);

            return bUsed;
        }

        /*!
          \fn		    public void SetPosIndex(uint a_ui32PosIndex)

          \brief		Sets the position index.

          \param		a_ui32PosIndex	Zero-based index of the position.
         */
        public void SetPosIndex(uint a_ui32PosIndex)
        {
            m_ui32PosIndex = a_ui32PosIndex;
        }

        #endregion

        #region Methods

        /*!
          \fn		    public virtual void Draw()
         
          \brief		Draws this CHero.
         */
        public virtual void Draw()
        {
        }

        public virtual void ReInit()
        {
            // Slots 0 and 1 start at negative X and slots 2 and 3 at positive X, unless the mode
            // index is 0, where slot 1 goes to the right side at 3.875.
            switch (m_ui32PosIndex)
            {
                case 0:
                    {
                        m_v2Position.X = -3.875f;

                        break;
                    }

                case 1:
                    {
                        if (CGame.m_GameMgr.GetGameConfig().GetModeIndex() == 0)
                        {
                            m_v2Position.X = 3.875f;
                        }

                        else
                        {
                            m_v2Position.X = -5.425f;
                        }

                        break;
                    }

                case 2:
                    {
                        m_v2Position.X = 3.875f;

                        break;
                    }

                case 3:
                    {
                        m_v2Position.X = 5.425f;

                        break;
                    }
            }

            m_v2Position.Y = GetInitialHeight();

            m_v2Velocity.X = 0;
            m_v2Velocity.Y = 0;

            m_iCurrentNbTouch = 0;
            m_iCurrentNbTouch = 0;
            m_fJumpTimer = 0;

            m_bPowerLaunched = false;
            m_fPowerTimer = 0;
            m_fStunGauge = 0;
            // The alternate idle timer is randomized again so that several heroes do not play
            // their alternate idle at the same moment after a point.
            m_fStaticAltTimer = CRandom.GetRandom() * 3f;

            StartAnimation(GetStaticAnimation(), HERO_ANIM_BLEND_DURATION);
        }

        /*!
          \fn		    protected float GetInputX()
          
          \brief		Gets the input x coordinate.

          \return		The input x coordinate.
         */
        protected float GetInputX()
        {
            if (m_fStunGauge > 0)
            {
                return 0;
            }

            return m_HeroController.GetInputX();
        }

        /*!
          \fn		    protected float GetInputY()
         
          \brief		Gets the input y coordinate.

          \return		The input y coordinate.
         */
        protected float GetInputY()
        {
            if (m_fStunGauge > 0)
            {
                return 0;
            }

            return m_HeroController.GetInputY();
        }

        /*!
          \fn		    protected bool GetActionButtonPressed()

          \brief		Gets a value indicating whether the action button was pressed.

          \return		true if the action button was pressed, false if not.
         */
        protected bool GetActionButtonPressed()
        {
            if (m_fStunGauge > 0)
            {
                return false;
            }

            return m_HeroController.GetActionButtonPressed();
        }

        /*!
          \fn		    protected bool GetActionButtonHold()

          \brief		Gets a value indicating whether the action button is held.

          \return		true if the action button is held, false if not
         */
        protected bool GetActionButtonHold()
        {
            if (m_fStunGauge > 0)
            {
                return false;
            }

            return m_HeroController.GetActionButtonHold();
        }

        /*!
          \fn		    protected float GetInitialHeight()

          \brief		Gets the initial height.

          \return		The initial height.
         */
        protected float GetInitialHeight()
        {
            // fixing some problems when summing up small values
            return 0.5f + GetRadius() + .005f;
        }

        /*!
          \fn		    protected virtual void ComputeNewPosition(CTimeManager a_Time)
         
          \brief		Computes the new position.

          \param		a_Time	The time.
         */
        protected virtual void ComputeNewPosition(CTimeManager a_Time)
        {
            m_fPadX = GetInputX();
            m_fPadY = 0;
            // Vertical input only sets the jump flag here; m_fPadY is reset each frame and set
            // again by MakeJump, so the jump force never comes straight from the stick.
            m_bJump = GetInputY() > 0;

            if (m_fStunGauge > 0)
            {
                m_bJump = false;
                m_fPadX = 0;
                m_fPadY = 0;
            }

            // Horizontal speeds under 0.05 snap to zero so friction does not leave an endless
            // creep. The "no move" power test and the Move-to-Static switch both depend on an
            // exact zero.
            if (m_v2Velocity.X < .05f && m_v2Velocity.X > -.05f)
            {
                m_v2Velocity.X = 0;
            }
        }

        /*!
          \fn		    protected Vector2 ComputeForce()
          
          \brief		Computes the force.

          \return		.
         */
        protected Vector2 ComputeForce()
        {
            // we start by computing the X
            float fY = 0;

            if (m_bOnGround == true)
            {
                fY = m_fPadX * m_fMoveGroundForce;

                fY -= m_v2Velocity.X * m_fMoveGroundFriction;
            }
            else
            {
                fY = m_fPadX * m_fMoveAirForce;

                fY -= m_v2Velocity.X * m_fMoveAirFriction;
            }

            // Gravity is scaled by nothing here; it is a force per update that ComputeNewPosition
            // overrides are expected to integrate. The jump impulse is m_fPadY times 2800, so a
            // first jump (pad 1) adds 2800, and a held jump (pad 0.0035) adds 9.8 per update.
            Vector2 v2Force = Vector2.UnitY * -m_fHeroGravity;

            // The X result is built in the local fY and lands in v2Force.X. The horizontal force
            // is pad input times move force minus velocity times friction, so velocity settles
            // where they balance: on ground with force 120 and friction 17, full input gives a top
            // speed of about 120 / 17 ≈ 7.06.
            v2Force.Y += (m_fPadY * HERO_JUMP_FORCE);
            v2Force.X += fY;
            return v2Force;
        }

        /*!
          \fn		    protected virtual void UpdatePositionAndOrientation()

          \brief		Updates the position and orientation.
         */
        protected virtual void UpdatePositionAndOrientation()
        {
            // we have to position the hero in 3D
            Vector2 v2Position = m_v2Position;
            Vector3 Position = Vector3.Zero;
            Position.X = v2Position.X;
            Position.Y = v2Position.Y;
            Position.Z = 0;

            Matrix WorldMatrix = Matrix.Identity;

            m_SceneNode.SetMatrix(WorldMatrix);
            m_SceneNode.SetPosition(Position);
        }

        /*!
          \fn		    public void AddStunPoints(float a_fStunPoints)
          
          \brief		Adds a stun points to 'a_fStunPoints'.

          \param		a_fStunPoints	Stun coef to add.
         */
        public void AddStunPoints(float a_fStunPoints)
        {
            m_fStunGauge += a_fStunPoints;
            // The stun gauge is held in seconds. Update counts it down by game delta time, and
            // stacked stuns are capped at 3 seconds.
            if (m_fStunGauge > DEFAULT_STUN_MAX)
            {
                m_fStunGauge = DEFAULT_STUN_MAX;
            }
        }

        /*!
          \fn		    public virtual Vector2 ComputeBallDirectionAfterCol(CCollisionParameters2D a_ColParam, CRound a_BallRound, IForm a_HeroForm)

          \brief		Computes the ball direction after collision.

          \param		a_ColParam  	The col parameter.
          \param		a_BallRound 	The ball round.
          \param		a_HeroForm  	The hero form.

          \return		.
         */
        public virtual Vector2 ComputeBallDirectionAfterCol(CCollisionParameters2D a_ColParam, CRound a_BallRound, IForm a_HeroForm)
        {
            Vector2 Vec = a_ColParam.m_v2Normal;

            return Vec;
        }

        /*!
          \fn		    public virtual void LaunchGroundContactEffect()

          \brief		Launches the ground contact effect.
         */
        public virtual void LaunchGroundContactEffect()
        {
            GetSound(EHeroSound.Land).Play();

            Matrix TrMat = Matrix.Identity;

            Vector3 v3Pos = Vector3.Zero;
            v3Pos.X = m_v2Position.X;
            v3Pos.Y = m_v2Position.Y;
            v3Pos.Y -= GetRadius();
            v3Pos.Z = 0;

            TrMat.Translation = v3Pos;
            CGame.ImpulseGroundParticles(TrMat);
        }

        /*!
          \fn		    public virtual void UsePower(bool a_bSuccess)

          \brief		Uses the power.

          \param		a_bSuccess	true to success.
         */
        public virtual void UsePower(bool a_bSuccess)
        {
            StartAnimation(GetAnimation(EHeroAnim.UsePower), HERO_ANIM_BLEND_DURATION);

            m_bPowerLaunched = true;
            m_fPowerTimer = 0;

            // The full 100 is removed on use, so with the start value of 100 the gauge drops to 0.
            // CanUsePower only allows use when the gauge is at least this amount, so it never goes
            // negative through this path.
            m_fPowerGauge -= m_fPowerLostWhenUse;
            // The target is pulled down to the new value so ManagePowerGauge does not refill the
            // gauge back to its old level.
            m_fTargetPowerGauge = m_fPowerGauge;

            if (m_HeroController.GetControllerType() == EControllerType.CONTROLLER_TYPE_PLAYER)
            {
                // In tournament mode the vibration always goes to the first profile's pad,
                // whatever the hero index.
                if (CGame.m_GameMgr.GetGameConfig().GetGameModeIndex() == EGameModeIndex.GAME_MODE_TOURNAMENT)
                {
                    CYellowPages.GetServiceInput().LaunchVibration((int)CProfileManager.GetPlayerIndex(0), 0, 1, 0.5f);
                }

                else if (CGame.IsLocalGamer((int)m_ui32HeroIndex))
                {
                    CYellowPages.GetServiceInput().LaunchVibration((int)CProfileManager.GetPlayerIndex((int)m_ui32HeroIndex), 0, 1, 0.5f);
                }
            }
            
            // The stats arrays are indexed by hero index, so the index must stay within their
            // bounds.
            CGame.m_GameMgr.GetGameStats().m_ui32PowerUseNb[m_ui32HeroIndex]++;
            
            if (CGame.m_GameMgr.GetGameConfig().GetGameModeIndex() == EGameModeIndex.GAME_MODE_TOURNAMENT &&
                !GetIsAI())
		    {
			    CGame.m_GameMgr.GetTournamentManager().GetStats().m_ui32PowerUseNb[m_ui32HeroIndex]++;
		    }

            CParticleEmitterSettings ParamParticlesPower = m_ParticlesPower.GetSettings();
            if (a_bSuccess == true)
            {
                ParamParticlesPower.cInitialColor = Color.Yellow;
                ParamParticlesPower.cFinalColor = Color.Yellow;

                GetSound(EHeroSound.UsePower).Play();

                StartTraveling();
            }
            else
            {
                ParamParticlesPower.cInitialColor = Color.Red;
                ParamParticlesPower.cFinalColor = Color.Red;

                GetSound(EHeroSound.UsePowerFail).Play();
            }
            
            ImpulseParticleOnHeroPos(m_ParticlesPower);
        }

        protected void StartTraveling()
        {
            if (m_ePower != EPower.Smash)
            {
                return;
            }

            // The traveling sequence for Smash starts only near the net, with X between -3 and 3
            // and the hero high enough, Y at least 3.915. Elsewhere the power is used without it.
            if (m_v2Position.X < -3f)
            {
                return;
            }

            if (m_v2Position.X > 3f)
            {
                return;
            }

            if (m_v2Position.Y < 3.915f)
            {
                return;
            }

            CGame.StartTraveling(this);
        }

        public virtual void MakeJump(float a_fdt)
        {
            // The first call after landing starts the jump and sets the full impulse. Later calls
            // keep a small lift while the 0.75 second timer runs, so holding jump gives a higher
            // jump. SetOnGround(true) sets the jump count back to 0.
            if (m_i32JumpNumber < 1)
            {
                GetSound(EHeroSound.Jump).Play();

                StartAnimation(GetAnimation(EHeroAnim.Jump), HERO_ANIM_BLEND_DURATION);

                m_fPadY = 1;
                m_fJumpTimer = HERO_JUMP_DURATION;
                m_i32JumpNumber++;
            }
            else
            {
                if (m_fJumpTimer > 0)
                {
                    m_fJumpTimer -= a_fdt;
                    // The lift is applied only while time is left after this frame's subtraction,
                    // so the frame that empties the timer gets no extra force.
                    if (m_fJumpTimer > 0)
                    {
                        m_fPadY = HERO_JUMP_LONG_FORCE_COEF;                                // to accelerate the hero jump
                    }
                }
            }
        }

        public virtual void EndOfPoint(bool a_bWon)
        {
            if (a_bWon)
            {
                GetSound(EHeroSound.WinPoint).Play();

                StartAnimation(GetAnimation(EHeroAnim.WinPoint), HERO_ANIM_BLEND_DURATION);
            }
            else
            {
                GetSound(EHeroSound.LosePoint).Play();

                StartAnimation(GetAnimation(EHeroAnim.LosePoint), HERO_ANIM_BLEND_DURATION);
            }
        }

        /*!
          \fn		    public void ManageCollision(CCollisionList a_ColList, bool a_bDynamic)

          \brief		Manages the collision.

          \param		a_ColList	The col list.
          \param		a_bDynamic	true to dynamic.
         */
        public void ManageCollision(CCollisionList a_ColList, bool a_bDynamic)
        {
            if (!CGame.IsLocalGamer((int)m_ui32HeroIndex))
            {
                return;
            }

            // The server clears the on-wall flag for this client each collision pass. It is set
            // again below only when the hero stops while in the Move animation.
            if (CGame.IsServer())
            {
                CGame.m_aClientState[m_ui32HeroIndex].m_bOnWall = false;
            }

            if (m_bManageCollision)
            {
                ApplyCollision(a_ColList, CGame.m_TimeManager, a_bDynamic);

                // Ground state and the Move-to-Static switch are settled only in the static
                // collision pass. The dynamic pass only applies the collision response.
                if (!a_bDynamic)
                {
                    UpdatePositionAndOrientation();

                    // compute if I'm on the ground
                    if (m_v2Velocity.Y <= 0.0f && m_v2Position.Y <= GetInitialHeight())
                    {
                        m_bOnGround = true;
                    }
                    else
                    {
                        m_bOnGround = false;
                    }

                    if (m_pCurrentAnimation == GetAnimation(EHeroAnim.Move) &&
                        m_v2Velocity.X < 0.5f && m_v2Velocity.X > -0.5f)
                    {
                        StartAnimation(GetAnimation(EHeroAnim.Static), HERO_ANIM_BLEND_DURATION);

                        if (GetSound(EHeroSound.Move) != null)
                        {
                            GetSound(EHeroSound.Move).Stop();
                        }

                        m_fMoveSoundTimer = 0f;
                        
                        if (CGame.IsServer())
                        {
                            CGame.m_aClientState[m_ui32HeroIndex].m_bOnWall = true;
                        }

                        if (m_eState == EHeroState.Move)
                        {
                            m_eState = EHeroState.Static;
                        }
                    }
                }
            }
        }

        protected virtual void ApplyCollision(CCollisionList a_ColList, CTimeManager a_Time, bool a_bDynamic)
        {
        }

        /*!
          \fn		    protected virtual void ManagePowerGauge(CTimeManager a_Time)
          
          \brief		Manages the power gauge.

          \param		a_Time	The time.
         */
        protected virtual void ManagePowerGauge(CTimeManager a_Time)
        {
            // depends on team
            if (CGame.m_aBall[0].GetLaunched())
            {
                // Power builds only while the first ball is in play. With the always rate of 7 per
                // second and a coefficient of 1, an empty gauge takes about 14.3 seconds of play
                // to fill; the other raise rates are zero.
                AddPower(m_fPowerRaiseCoef * POWER_RAISE_SPEED_ALWAYS * a_Time.m_fDeltaTime, false);

                // check if they are power raising for last hit
                if (CGame.m_GameMgr.GetLastBallCollisionTeam() != m_eHeroTeam &&
                    CGame.m_GameMgr.GetLastBallCollisionTeam() != Team.Number)
                {
                    AddPower(m_fPowerRaiseCoef * POWER_RAISE_SPEED_LAST_HIT * a_Time.m_fDeltaTime, false);
                }

                // check if they are power raising for ball on their side
                float fPos = CGame.m_aBall[0].GetPosition().X;
                // Operator precedence groups each team test with its own position test, so this
                // reads as (left and ball at positive X) or (right and ball at negative X).
                if (m_eHeroTeam == Team.Team_Left && fPos > 0 ||
                    m_eHeroTeam == Team.Team_Right && fPos < 0)
                {
                    AddPower(m_fPowerRaiseCoef * POWER_RAISE_SPEED_BALL_POS * a_Time.m_fDeltaTime, false);
                }

                // if no move
                if (m_bOnGround && m_v2Velocity.X == 0)
                {
                    AddPower(m_fPowerRaiseCoef * POWER_RAISE_SPEED_DONTMOVE * a_Time.m_fDeltaTime, false);
                }
            }

            // The displayed gauge climbs toward the target at 20 per real second, so it keeps
            // filling even while game time is stopped. From 0 to 100 that takes 5 seconds.
            if (m_fPowerGauge < m_fTargetPowerGauge)
            {
                m_fPowerGauge += POWER_GAUGE_SPEED * a_Time.m_fRealDeltaTime;

                if (m_fPowerGauge > m_fTargetPowerGauge)
                {
                    m_fPowerGauge = m_fTargetPowerGauge;
                }
                
                // Exact float equality with 100 relies on the clamp just above having set the
                // value to the target, which ForceAddPower caps at exactly 100.
                if (m_fPowerGauge == DEFAULT_POWER_MAX_VALUE)
                {
                    GetSound(EHeroSound.FullPower).Play();
                }
            }
        }

        /*!
          \fn		    public void LaunchHitAnimation()
          
          \brief		Launches the hit animation.
         */
        public void LaunchHitAnimation()
        {
            StartAnimation(GetAnimation(EHeroAnim.HitBall), HERO_ANIM_BLEND_DURATION);
        }

        /*!
          \fn		    public void LaunchEndOfMatchAnimation(bool a_bWin)

          \brief		Launches end of the match animation.

          \param		a_bWin	true to win.
         */
        public void LaunchEndOfMatchAnimation(bool a_bWin)
        {
            if (a_bWin)
            {
                StartAnimation(GetAnimation(EHeroAnim.Victory), HERO_ANIM_BLEND_DURATION);
            }
            else
            {
                StartAnimation(GetAnimation(EHeroAnim.Defeat), HERO_ANIM_BLEND_DURATION);
            }
        }

        /*!
          \fn		    public void AddPower(float a_fAdd, bool a_bSmoothed)

          \brief		Applies the power.

          \param		a_fAdd		quantity to add.
          \param		a_bSmoothed	true to smooth.
         */
        public void AddPower(float a_fAdd, bool a_bSmoothed)
        {
            if (CanAddPower())
            {
                ForceAddPower(a_fAdd, a_bSmoothed);
            }
        }

        /*!
			\fn	public void ForceAddPower(float a_fAdd, bool a_bSmoothed)
			\brief	Force applies the power.

			\param	a_fAdd	   	The amount to add.
			\param	a_bSmoothed	true to smoothed value.
		 */
        public void ForceAddPower(float a_fAdd, bool a_bSmoothed)
        {
            // Once the target reaches the maximum, further gains are ignored entirely, including
            // the unsmoothed part. When unsmoothed, both target and shown gauge move together and
            // skip the gradual fill.
            if (m_fTargetPowerGauge < DEFAULT_POWER_MAX_VALUE)
            {
                m_fTargetPowerGauge += a_fAdd;
                if (m_fTargetPowerGauge > 100)
                {
                    m_fTargetPowerGauge = 100;
                }

                if (a_bSmoothed == false)
                {
                    m_fPowerGauge += a_fAdd;
                    if (m_fPowerGauge > DEFAULT_POWER_MAX_VALUE)
                    {
                        m_fPowerGauge = DEFAULT_POWER_MAX_VALUE;
                    }
                    
                    if (m_fPowerGauge == DEFAULT_POWER_MAX_VALUE)
                    {
                        GetSound(EHeroSound.FullPower).Play();
                    }
                }
            }
        }

        /*!
          \fn		    protected virtual bool CanAddPower()

          \brief		Determines if we can can add power.

          \return		true if we can can add power, false if not.
         */
        protected virtual bool CanAddPower()
        {
            return true;
        }

        public virtual CSoundInstance GetSound(EHeroSound a_eSound)
        {
            return m_apSounds[(int)a_eSound];
        }

        /// <summary>
        /// Sounds not listed here return -1 and get a silent instance. Hero kinds override this to
        /// supply the rest.
        /// </summary>
        protected virtual int GetSoundName(EHeroSound a_eSound)
        {
            EHeroSound e = a_eSound;
            switch (e)
            {
                case EHeroSound.Jump:

                    return (int)EContentSound.Jump;

                case EHeroSound.UsePower:

                    return (int)EContentSound.Power;

                case EHeroSound.HitBall:

                    return (int)EContentSound.HitBall5;

                case EHeroSound.Land:

                    return (int)EContentSound.Land;

                case EHeroSound.FullPower:

                    return (int)EContentSound.GaugeFull;

                case EHeroSound.Move:

                    return (int)EContentSound.Move;
            }
		    
            return -1;
        }
        
        protected virtual CTextureAnimation GetAnimation(EHeroAnim a_eAnim)
        {
            return m_apAnimations[(int)a_eAnim];
        }

        protected virtual void StartAnimation(CTextureAnimation a_pAnimation, float a_fBlend)
        {
            if (a_pAnimation != null)
            {
                m_pCurrentAnimation = a_pAnimation;
                m_pCurrentAnimation.StartAnimation(m_Renderable, a_fBlend);
            }
        }

        protected virtual CTextureAnimation GetStaticAnimation()
        {
            if (m_fStunGauge > 0)
            {
                return GetAnimation(EHeroAnim.Stoned);
            }

            if (!m_bOnGround)
            {
                return GetAnimation(EHeroAnim.Jump_Static);
            }
            else if (m_bOnGround)
            {
                if (m_v2Velocity.X > 0.5f || m_v2Velocity.X < -0.5f)
                {
                    return GetAnimation(EHeroAnim.Move);
                }
            }

            return GetAnimation(EHeroAnim.Static);
        }

        protected virtual void UpdateAnimation(float a_fdt)
        {
            if (m_pCurrentAnimation != null)
            {
                CTextureAnimation pStaticAnim = GetStaticAnimation();
                bool bUseLoop = false;

                if (m_pCurrentAnimation == GetAnimation(EHeroAnim.LosePoint) ||
                    m_pCurrentAnimation == GetAnimation(EHeroAnim.WinPoint) ||
                    m_pCurrentAnimation == GetAnimation(EHeroAnim.Victory) ||
                    m_pCurrentAnimation == GetAnimation(EHeroAnim.Defeat))
                {
                    bUseLoop = true;
                }
			
		        // test if landing
                if (!bUseLoop && m_pCurrentAnimation != GetAnimation(EHeroAnim.Land) && m_pCurrentAnimation != GetAnimation(EHeroAnim.Stoned) &&
                    m_pCurrentAnimation != GetAnimation(EHeroAnim.UsePower) && !m_bOnGround && m_v2Velocity.Y < -1f &&
                    m_v2Position.Y < 0.5f + GetRadius() - .01f * m_v2Velocity.Y)
				{
					StartAnimation(GetAnimation(EHeroAnim.Land), HERO_ANIM_BLEND_DURATION);
				}

                // test if we should restart an animation
                if (m_pCurrentAnimation != pStaticAnim)
                {
                    // Idle, move and airborne loops switch freely to whichever base pose now fits.
                    // Land gives way early only to Move or Stoned; other one-shot animations run
                    // to their last frame before returning.
                    if (m_pCurrentAnimation == GetAnimation(EHeroAnim.Static) || m_pCurrentAnimation == GetAnimation(EHeroAnim.Move) ||
                        m_pCurrentAnimation == GetAnimation(EHeroAnim.Jump_Static))
                    {
                        StartAnimation(pStaticAnim, HERO_ANIM_BLEND_DURATION);
                    }

                    else if (m_pCurrentAnimation == GetAnimation(EHeroAnim.Land) && pStaticAnim != GetAnimation(EHeroAnim.Static) &&
                        pStaticAnim != GetAnimation(EHeroAnim.Static_Alt) && pStaticAnim != GetAnimation(EHeroAnim.Jump_Static))
                    {
                        StartAnimation(pStaticAnim, HERO_ANIM_BLEND_DURATION);
                    }

                    else if (m_pCurrentAnimation == GetAnimation(EHeroAnim.Static_Alt) && pStaticAnim != GetAnimation(EHeroAnim.Static))
                    {
                        StartAnimation(pStaticAnim, HERO_ANIM_BLEND_DURATION);
                    }

                    else if (bUseLoop)
                    {
                        // Win, loss and match-end animations keep looping and never return to the
                        // base pose on their own.
                        m_pCurrentAnimation.UpdateAnimation(a_fdt);
                    }

                    else
                    {
                        bool bAnimFinished = m_pCurrentAnimation.IsAnimLastFrame(a_fdt);
                        if (bAnimFinished == true)
                        {
                            StartAnimation(pStaticAnim, HERO_ANIM_BLEND_DURATION);
                        }
                        else
                        {
                            m_pCurrentAnimation.UpdateAnimation(a_fdt);
                        }
                    }
                }

                else
                {
                    float fAnimDt = a_fdt;

                    if (m_pCurrentAnimation == GetAnimation(EHeroAnim.Move))
                    {
                        // Move plays backwards when the hero moves toward its own back line; left
                        // heroes face +X and right heroes face -X, matching the texture flip in
                        // Start.
                        if ((m_eHeroTeam == Team.Team_Left && m_v2Velocity.X < 0) ||
                            (m_eHeroTeam == Team.Team_Right && m_v2Velocity.X > 0))
                        {
                            fAnimDt = -fAnimDt;
                        }
                    }

                    m_pCurrentAnimation.UpdateAnimation(fAnimDt);
                }

                if (m_pCurrentAnimation == GetAnimation(EHeroAnim.Static))
                {
                    m_fStaticAltTimer += a_fdt;

                    if (m_fStaticAltTimer > 6f)
                    {
                        m_fStaticAltTimer = CRandom.GetRandom() * 3f;
                        StartAnimation(GetAnimation(EHeroAnim.Static_Alt), HERO_ANIM_BLEND_DURATION);
                    }
                }

                else
                {
                    m_fStaticAltTimer = CRandom.GetRandom() * 3f;
                }

                // During a network match the local hero's state follows its current animation so
                // it can be sent to peers. States tied to powers, grabs, camera turns and time
                // release are left alone, and PowerFail only once its animation reaches its last
                // frame.
                if (CNetworkManager.GetInstance().IsWorking())
                {
                    if (m_eState != EHeroState.PowerEnded &&
                        m_eState != EHeroState.TurnCamera &&
                        m_eState != EHeroState.PowerSuccess &&
                        (m_eState != EHeroState.PowerFail || m_pCurrentAnimation.IsAnimLastFrame(a_fdt)) &&
                        m_eState != EHeroState.PowerCatching && 
                        m_eState != EHeroState.PowerReleasing &&
                        m_eState != EHeroState.Grabbed_Left &&
                        m_eState != EHeroState.Grabbed_Right &&
                        m_eState != EHeroState.Grabbed_OnWall &&
                        m_eState != EHeroState.TimeUnstopped)
                    {
                        if (m_pCurrentAnimation == GetAnimation(EHeroAnim.Static_Alt))
                        {
                            m_eState = EHeroState.Static_Alt;
                            return;
                        }

                        if (m_pCurrentAnimation == GetAnimation(EHeroAnim.Stoned))
                        {
                            m_eState = EHeroState.Stoned;
                            return;
                        }

                        if (m_pCurrentAnimation == GetAnimation(EHeroAnim.Jump_Static))
                        {
                            m_eState = EHeroState.Jump_Static;
                            return;
                        }

                        if (m_pCurrentAnimation == GetAnimation(EHeroAnim.Move))
                        {
                            m_eState = EHeroState.Move;
                            return;
                        }

                        if (m_pCurrentAnimation == GetAnimation(EHeroAnim.Static))
                        {
                            m_eState = EHeroState.Static;
                            return;
                        }

                        if (m_pCurrentAnimation == GetAnimation(EHeroAnim.Land))
                        {
                            m_eState = EHeroState.Land;
                            return;
                        }

                        if (m_pCurrentAnimation == GetAnimation(EHeroAnim.Jump))
                        {
                            m_eState = EHeroState.Jump;
                            return;
                        }
                    }
                }
            }
        }

        protected virtual void UpdateMoveSound(float a_fdt)
        {
            CSoundInstance MoveSound = GetSound(EHeroSound.Move);

            if (MoveSound == null)
            {
                return;
            }

            float fSoundVolume = 0f;

            if (m_bOnGround)
            {
                // Volume grows with ground speed at 0.2 per unit and caps at 1, reached at speed
                // 5. In the air it is always 0, which also resets the cycle timer.
                fSoundVolume = m_v2Velocity.X * 0.2f;

                if (fSoundVolume < 0)
                    fSoundVolume = -fSoundVolume;

                if (fSoundVolume > 1)
                    fSoundVolume = 1;
            }

            if (fSoundVolume > 0)
            {
                bool bStartSound = false;

                m_fMoveSoundTimer += a_fdt;

                // Hero kinds without an animation, and CHeroCanon, loop the move sound whenever it
                // stops. The others restart it once per move animation cycle, so steps stay in
                // time with the frames.
                if (m_pCurrentAnimation == null || this is CHeroCanon)
                {
                    bStartSound = !MoveSound.IsPlaying();
                }
                else
                {
                    if (m_fMoveSoundTimer >= m_pCurrentAnimation.GetAnimDuration())
                    {
                        m_fMoveSoundTimer -= m_pCurrentAnimation.GetAnimDuration();

                        // The sound restarts only when the cycle boundary fell within this frame.
                        // After a long frame carries the timer past several cycles, no extra plays
                        // stack up.
                        bStartSound = m_fMoveSoundTimer <= a_fdt;
                    }
                }

                if (bStartSound)
                {
                    MoveSound.Play();
                }
            }

            else
            {
                m_fMoveSoundTimer = 0;
            }

            MoveSound.SetVolume(fSoundVolume);
        }
        
        protected void UpdateShadow()
        {
            Vector3 v3Shadow = new Vector3();
            v3Shadow.X = m_v2Position.X;
            v3Shadow.Y = m_v2Position.Y;
            v3Shadow.Z = 0f;

            Vector3 v3Pos = CGame.ComputeShadowPos(v3Shadow, GetRadius(), 0.4f);

            // The shadow is drawn from the hero's own current texture and UVs, so it follows every
            // animation frame. The shear in the Up vector slants it across the ground.
            v3Pos.Y += 1.8f * m_fRenderableOffset;

            Matrix TransMatrix = Matrix.Identity;
            TransMatrix.Up = new Vector3(0.5f, 1.75f - 1f, 0f);

            TransMatrix.Translation = v3Pos;

            m_RenderableShadow.GetSceneNode().SetMatrix(TransMatrix);

            if (m_Renderable != null)
            {
                m_RenderableShadow.SetTexture(m_Renderable.GetTexture());
                m_RenderableShadow.CopyUvFromRenderable(m_Renderable);
            }
        }

        /*!
          \fn		    protected void ImpulseParticleOnHeroPos(CParticleEmitter a_Emitter)
         
          \brief		Impulse particle on hero position.

          \param		a_Emitter	emitter.
         */
        protected void ImpulseParticleOnHeroPos(CParticleEmitter a_Emitter)
        {
            ImpulseParticle(a_Emitter, m_v2Position);
        }

        /*!
          \fn		    protected void ImpulseParticle(CParticleEmitter a_Emitter, Vector2 a_v2Position)

          \brief		Impulses the particle at the given position.

          \param		a_Emitter	  	The emitter.
          \param		a_v2Position  	The position.
         */
        protected void ImpulseParticle(CParticleEmitter a_Emitter, Vector2 a_v2Position)
        {
            Matrix TrMat = Matrix.Identity;

            Vector3 v3Pos = Vector3.Zero;
            v3Pos.X = a_v2Position.X;
            v3Pos.Y = a_v2Position.Y;
            v3Pos.Z = 0;

            TrMat.Translation = v3Pos;
            a_Emitter.Impulse(TrMat);
        }

        /*!
          \fn		    public void InformBallHitBy(CHero a_Hitter)
          
          \brief		Informs ball hit by.

          \param		a_Hitter	The hitter.
         */
        public void InformBallHitBy(CHero a_Hitter)
        {
            Team HeroTeam = GetRealTeam();
            Team HitterTeam = a_Hitter.GetRealTeam();

            // Power goes to the hero when an opponent hits the ball, and again when it hits the
            // ball itself. Both gains are smoothed. Real team is used so a hero on a borrowed team
            // is judged by its own side.
            if (HeroTeam != HitterTeam)
            {
                // do common things for other hit by
                AddPower(m_fPowerRaiseCoef * POWER_AD_TOUCH_GAIN, true);
            }

            if (a_Hitter == this)
            {
                AddPower(m_fPowerRaiseCoef * POWER_TOUCH_GAIN, true);
            }
        }

        /*!
          \fn		    protected void ScaleHero(float a_fScale)
          
          \brief		Scale hero.

          \param		a_fScale	The scale.
         */
        protected void ScaleHero(float a_fScale)
        {
            Matrix ScaleMat = Matrix.CreateScale(a_fScale);
            Vector3 Position = m_SceneNode.GetPosition();

            // Scaling keeps the node's position: the scale is multiplied in and the translation
            // restored, so the hero grows in place rather than drifting from the origin.
            m_SceneNode.SetMatrix(Matrix.Multiply(m_SceneNode.GetMatrix(), ScaleMat));

            m_SceneNode.SetPosition(Position);
        }
            
        /*!
          \fn		    public void ResetNbTouch()
          
          \brief		Resets the number of touch.
         */
        public void ResetNbTouch()
        {
            m_iCurrentNbTouch = 0;
        }

        /*!
          \fn		    public int GetNbTouch()
          
          \brief		Gets the number of touch.

          \return		The number of touch.
         */
        public int GetNbTouch()
        {
            return m_iCurrentNbTouch;
        }

        /*!
          \fn		    public void SetPadX(float a_fPadX)
          
          \brief		Sets the pad x coordinate.

          \param		a_fPadX	x coordinate.
         */
        public void SetPadX(float a_fPadX)
        {
            m_fPadX = a_fPadX;
        }

        /*!
          \fn		    public void SetJump(bool a_bJump)

          \brief		Sets a jump.

          \param		a_bJump	true to jump.
         */
        public void SetJump(bool a_bJump)
        {
            m_bJump = a_bJump;
        }
        #endregion

        #region Online Methods

        public EHeroState GetState()
        {
            return m_eState;
        }

        public virtual void SetState(EHeroState a_eState)
        {
            // The cast assumes the current game mode is a CNormalMode; any other mode throws here
            // and in UpdateOnline.
            CNormalMode NormalMode = (CNormalMode)CGame.m_CurrentGameMode;
            // Once the game is over, incoming states are dropped, so end-of-match animations are
            // not cut short by late network updates.
            if (NormalMode.GetScoreManager().IsGameOver())
            {
                return;
            }

            if (m_eState != a_eState)
            {
                // Leaving any grounded state clears the ground flag; entering Static, Static_Alt,
                // Move or Land sets it again. Remote heroes get their grounded state only from
                // these transitions.
                switch (m_eState)
                {
                    case EHeroState.Static:
                    case EHeroState.Static_Alt:
                    case EHeroState.Move:
                    case EHeroState.Land:
                        {
                            m_bOnGround = false;
                        }
                        break;
                    case EHeroState.UsePower:
                        break;
                    case EHeroState.Stoned:
                        break;
                }

                switch (a_eState)
                {
                    case EHeroState.Static:
                        {
                            m_bOnGround = true;
                            StartAnimation(GetAnimation(EHeroAnim.Static), HERO_ANIM_BLEND_DURATION);
                        }
                        break;
                    case EHeroState.Static_Alt:
                        {
                            m_bOnGround = true;
                            StartAnimation(GetAnimation(EHeroAnim.Static_Alt), HERO_ANIM_BLEND_DURATION);
                        }
                        break;
                    case EHeroState.Move:
                        {
                            m_bOnGround = true;
                            StartAnimation(GetAnimation(EHeroAnim.Move), HERO_ANIM_BLEND_DURATION);
                        }
                        break;
                    case EHeroState.Jump:
                        {
                            GetSound(EHeroSound.Jump).Play();
                            StartAnimation(GetAnimation(EHeroAnim.Jump), HERO_ANIM_BLEND_DURATION);
                        }
                        break;
                    case EHeroState.Jump_Static:
                        {
                            StartAnimation(GetAnimation(EHeroAnim.Jump_Static), HERO_ANIM_BLEND_DURATION);
                        }
                        break;
                    case EHeroState.Land:
                        {
                            m_bOnGround = true;
                            StartAnimation(GetAnimation(EHeroAnim.Land), HERO_ANIM_BLEND_DURATION);
                            LaunchGroundContactEffect();
                        }
                        break;
                    case EHeroState.Stoned:
                        {
                            StartAnimation(GetAnimation(EHeroAnim.Stoned), HERO_ANIM_BLEND_DURATION);
                        }
                        break;
                    case EHeroState.UsePower:
                        {
                            UsePowerOnline(true);
                        }
                        break;
                }
            }

            m_eState = a_eState;
        }
        
        public virtual void UpdateOnline(CTimeManager a_Time)
        {
            // Stun particles
            if (m_eState == EHeroState.Stoned)
            {
                m_ParticlesStun.ActivateEmitter(true);

                Vector3 ParticlesPos = Vector3.Zero;
                ParticlesPos.X = m_v2Position.X;
                ParticlesPos.Y = m_v2Position.Y - GetRadius() + GetHeight() + .2f;
                m_ParticlesStun.SetPosition(ParticlesPos);
            }

            else
            {
                m_ParticlesStun.ActivateEmitter(false);
            }
            
            float fUpdateDt = a_Time.m_fDeltaTime;

            // if the hero is stopping the time, he is not affected by the time stopping
            if (CGame.m_TimeStopper == this)
            {
                fUpdateDt = a_Time.m_fRealDeltaTime;
            }

            CNormalMode NormalMode = (CNormalMode)CGame.m_CurrentGameMode;
            if (!NormalMode.GetScoreManager().IsGameOver())
            {
                if (m_pCurrentAnimation != null)
                {
                    bool bUseLoop = false;

                    // Remote heroes loop only Move, the point and match results, and the on-wall
                    // grab. Every other animation falls back to Static on its last frame, because
                    // no local physics drives the state.
                    if (m_pCurrentAnimation == GetAnimation(EHeroAnim.Move) || m_pCurrentAnimation == GetAnimation(EHeroAnim.LosePoint) ||
                        m_pCurrentAnimation == GetAnimation(EHeroAnim.WinPoint) || m_pCurrentAnimation == GetAnimation(EHeroAnim.Victory) ||
                        m_pCurrentAnimation == GetAnimation(EHeroAnim.Defeat) || m_eState == EHeroState.Grabbed_OnWall)
                    {
                        bUseLoop = true;
                    }

                    if (!bUseLoop && m_pCurrentAnimation.IsAnimLastFrame(fUpdateDt))
                    {
                        StartAnimation(GetAnimation(EHeroAnim.Static), HERO_ANIM_BLEND_DURATION);
                    }
                }
            }

            if (m_pCurrentAnimation != null)
            {
                float fAnimDt = fUpdateDt;

                if (m_pCurrentAnimation == GetAnimation(EHeroAnim.Move))
                {
                    if ((m_eHeroTeam == Team.Team_Left && m_v2Velocity.X < 0) ||
                        (m_eHeroTeam == Team.Team_Right && m_v2Velocity.X > 0))
                    {
                        fAnimDt = -fAnimDt;
                    }
                }

                m_pCurrentAnimation.UpdateAnimation(fAnimDt);
            }
            
            UpdateMoveSound(fUpdateDt);

            UpdateShadow();
        }

        public virtual void UsePowerOnline(bool a_bSuccess)
        {
            UsePower(a_bSuccess);
        }

        #endregion
    }
}
