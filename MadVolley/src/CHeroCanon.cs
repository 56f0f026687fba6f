/*
 * Drives a hero that fires small missiles from a pool of three and can launch one power missile
 * that flies along a curved path into the opposing side. Firing and physics run in
 * ComputeNewPosition, which advances the hero in fixed 0.005 s steps. The power missile is
 * launched and moved in ManagePowerGauge, or in UsePowerOnline and Update when the hero is not
 * played locally. Which pool missiles are alive is mirrored in a bit field of the shared client
 * state. A local hero sets those bits when it fires, and for other heroes CheckMissiles creates or
 * destroys missiles to match them. ApplyCollision pushes the hero out of static shapes, detonates
 * missiles and stuns opposing heroes when the power missile hits.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SoulEngine;
using SoulEngine.Core;
using SoulEngine.Game;
using SoulEngine.Graphic;
using SoulEngine.Services;

namespace MadVolley
{
    /// <summary>
    /// Hero subclass whose pool missiles and power missile are separate CMissile objects owned here
    /// and set up in Start. All of them are resolved against collisions in ApplyCollision.
    /// </summary>
    public class CHeroCanon : CHero
    {
        /// <summary>
        /// Stun points added to each opposing hero when the power missile detonates on a valid
        /// target.
        /// </summary>
        protected const float HERO_POWER_STUN = 1.75f;
        /// <summary>
        /// Seconds the power missile takes to travel from its start point to its end point. Start
        /// copies it into m_fPowerDuration.
        /// </summary>
        protected const float CANON_POWER_DURATION = 1.4f;
        /// <summary>
        /// Size of the pool, and also the number of bits used in the client state's missile bit
        /// field.
        /// </summary>
        protected const int CANON_MISSILE_NB = 3;
        /// <summary>
        /// Seconds that must pass after a shot before the next pool missile can be fired.
        /// </summary>
        protected const float CANON_RELOAD_TIME = 0.3f;

        /// <summary>
        /// Collision circle for the hero body. It is moved to m_v2Position in
        /// UpdatePositionAndOrientation and ReInit.
        /// </summary>
        protected CRound m_Round = new CRound();
        /// <summary>
        /// Pool of regular missiles. The array index is the bit index in m_baMissiles, so the order
        /// must stay stable.
        /// </summary>
        protected CMissile[] m_aMissile = new CMissile[CANON_MISSILE_NB];
        /// <summary>
        /// The single power missile. Its position is driven each frame by the curve in
        /// ManagePowerGauge or Update, not by its own velocity.
        /// </summary>
        protected CMissile m_MissilePower = new CMissile();
        protected CParticleEmitter m_ExplosionSmall;
        protected CParticleEmitter m_ExplosionBig;
        /// <summary>
        /// Curve control data for the power missile, fixed at launch. The end point and start
        /// tangent depend on the team.
        /// </summary>
        protected Vector2 m_v2PowerInitialPos;
        protected Vector2 m_v2PowerFinalPos;
        protected Vector2 m_v2PowerInitialTangent;
        /// <summary>
        /// Fixed end tangent. The third control point is end minus this, i.e. 9 units above the end
        /// point, so the missile comes down onto its target.
        /// </summary>
        protected Vector2 m_v2PowerFinalTangent = new Vector2(0f, -9f);

        /// <summary>
        /// Time left before the next shot. It counts down only while positive and can end slightly
        /// below zero.
        /// </summary>
        protected float m_fReloadTimer;
        
        /// <summary>
        /// The pool missiles are allocated here so that Start can configure them. Without this,
        /// Start would hit null entries.
        /// </summary>
        public CHeroCanon()
        {
            m_fPowerRaiseCoef = 1f;
            for (int i = 0; i < CANON_MISSILE_NB; ++i)
            {
                m_aMissile[i] = new CMissile();
            }
        }

        /// <summary>
        /// Configures every missile after the base hero starts, then resets the hero state through
        /// ReInit.
        /// </summary>
        public override void Start()
        {
            base.Start();

            for (int i = 0; i < CANON_MISSILE_NB; i++)
            {
                // Mass 0 for every missile, and this hero registered as owner so collisions can be
                // traced back to it in ApplyCollision.
                m_aMissile[i].SetMass(0f);
                m_aMissile[i].SetOwner(this);
                m_aMissile[i].Start();
                m_aMissile[i].CreateFireParticleNormal();
                m_aMissile[i].CreateSmokeParticle();
                m_aMissile[i].LoadSound((int)EContentSound.CanonFire, -1, -1);
                // Clears this missile's alive bit in the shared client state so remote copies do
                // not spawn it.
                CGame.m_aClientState[m_ui32HeroIndex].m_baMissiles.SetBit(i, false);
            }
            m_MissilePower.SetMass(0f);
            m_MissilePower.SetOwner(this);
            m_MissilePower.Start();
            m_MissilePower.CreateFireParticleNormal();
            m_MissilePower.CreateSmokeParticle();
            m_MissilePower.LoadSound((int)EContentSound.MissileLaunch, -1,
                (int)EContentSound.Explosion);

            m_fPowerDuration = CANON_POWER_DURATION;
            // Scales the inherited ground move force by the base jump-duration constant. Each call
            // to Start multiplies it again.
            m_fMoveGroundForce *= HERO_JUMP_DURATION;
            // ReInit kills all missiles and clears their bits, so the hero starts with nothing in
            // flight.
            ReInit();
        }

        /// <summary>
        /// Kills the two explosion emitters' particles at once when the hero stops.
        /// </summary>
        public override void Stop()
        {
            base.Stop();
            m_ExplosionSmall.TimedParticleKill(0f);
            m_ExplosionBig.TimedParticleKill(0f);
        }

        /// <summary>
        /// Releases what this class created: the collision circle registration, both emitters and
        /// all missiles.
        /// </summary>
        public override void Unload()
        {
            base.Unload();

            CServiceCollision l_ServiceCollision = CYellowPages.GetServiceCollision();
            // The round was registered as a dynamic form in CreateCollisionForms, so it must be
            // unregistered before the hero goes away.
            l_ServiceCollision.UnregisterFormDynamic(m_Round);

            m_ExplosionSmall.Unload();
            m_ExplosionBig.Unload();
            for (int i = 0; i < CANON_MISSILE_NB; i++)
            {
                m_aMissile[i].Unload();
            }
            m_MissilePower.Unload();
        }
        
        protected override void CreateRenderable()
        {
            m_Renderable = CGame.m_GraphicManager.Create3DRectangle(1.755f, 1.755f, 
                m_SceneNode, CGame.m_ContentManager.GetHeroTexture(EHero.HERO_CANON));
        }
        
        /// <summary>
        /// Registers the body circle as a hero-type form that collides only with wall and
        /// projectile types, using the default hero radius.
        /// </summary>
        protected override void CreateCollisionForms()
        {
            CYellowPages.GetServiceCollision().RegisterFormDynamic(m_Round);
            m_Round.SetOwner(this);
            m_Round.SetFormType((uint)EFormType.Hero);

            m_Round.SetFormCollideWithType((uint)(EFormType.Wall | EFormType.Projectile));
            m_Round.m_fRadius = CHero.HERO_DEFAULT_RADIUS;
        }

        /// <summary>
        /// Builds two single-particle explosion emitters with no direction, speed or acceleration,
        /// so each burst stays where it is placed. The small one is gray, 1 by 1, and lives 0.2 s.
        /// </summary>
        protected override void CreateSpecificElements()
        {
            m_ExplosionSmall = CGame.m_FXManager.CreateParticleEmitter(1, CGame.m_SceneTree,
                "Sprites/FX/explosion", 16, false);
            CParticleEmitterSettings l_Settings = m_ExplosionSmall.GetSettings();

            l_Settings.cInitialColor = Color.Gray;
            l_Settings.cFinalColor = Color.Gray;
            l_Settings.iNbParticle = 1;
            l_Settings.fEmittionGape = 0.03f;
            l_Settings.fMaxLife = 0.2f;
            l_Settings.v3InitialDir = new Vector3(0, 0, 0);
            l_Settings.v3InitialDirBias = new Vector3(1, 1, 0);
            l_Settings.fInitialSpeed = 0f;
            l_Settings.fInitialSpeedBias = 0f;
            l_Settings.v3InitialAcc = new Vector3(0f, 0f, 0f);
            l_Settings.v2InitialSize = new Vector2(1f, 1f);
            l_Settings.v2FinalSize = new Vector2(1f, 1f);
            l_Settings.v3EmissionBox = new Vector3(0f, 0f, 0f);
            l_Settings.fFinalRotationSpeed = 0;

            // The big explosion is white, 3 by 3, and lives 0.6 s. ApplyCollision and SetState use
            // it when the power missile goes off.
            m_ExplosionBig = CGame.m_FXManager.CreateParticleEmitter(1, CGame.m_SceneTree,
                "Sprites/FX/explosion", 16, false);
            l_Settings = m_ExplosionBig.GetSettings();

            l_Settings.cInitialColor = Color.White;
            l_Settings.cFinalColor = Color.White;
            l_Settings.iNbParticle = 1;
            l_Settings.fEmittionGape = 0.03f;
            l_Settings.fMaxLife = 0.6f;
            l_Settings.fMaxLifeBias = 0f;
            l_Settings.v3InitialDir = new Vector3(0, 0, 0);
            l_Settings.v3InitialDirBias = new Vector3(1, 1, 0);
            l_Settings.fInitialSpeed = 0f;
            l_Settings.fInitialSpeedBias = 0f;
            l_Settings.v3InitialAcc = new Vector3(0f, 0f, 0f);
            l_Settings.v2InitialSize = new Vector2(3f, 3f);
            l_Settings.v2FinalSize = new Vector2(3f, 3f);
            l_Settings.v3EmissionBox = new Vector3(0f, 0f, 0f);
            l_Settings.fFinalRotationSpeed = 0;
        }

        public override EPower GetPower()
        {
            return EPower.Canon;
        }
        
        /// <summary>
        /// For a hero not played locally, advances the power missile here, because ManagePowerGauge
        /// handles it only on the launching side. It then runs the base update and, for non-local
        /// heroes, syncs the pool missiles with the network bits.
        /// </summary>
        public override void Update(CTimeManager a_Time)
        {
            if(CGame.IsLocalGamer((int)m_ui32HeroIndex))
            {
                // The launched flag is a one-frame signal. It is cleared at the start of every
                // local update and set again only in the frame a missile is fired.
                CGame.m_aClientState[m_ui32HeroIndex].m_bMissileLaunched = false;
            }
            else
            {
                // Same curve step as in ManagePowerGauge. See there for the easing and a worked
                // example.
                if (m_bPowerLaunched)
                {
                    m_fPowerTimer += a_Time.m_fDeltaTime;

                    if (!m_MissilePower.IsAlive())
                    {
                        m_bPowerLaunched = false;
                    }
                    else
                    {
                        Vector2 v2CurrPos = m_MissilePower.GetPosition();

                        float fDuration = m_fPowerTimer / m_fPowerDuration;

                        if (fDuration >= 1f)
                            m_MissilePower.SetPosition(m_v2PowerFinalPos);
                        else
                        {
                            fDuration *= (float)Math.Sqrt(fDuration);

                            Vector2 v2P1 = m_v2PowerInitialPos;
                            Vector2 v2P2 = m_v2PowerInitialPos + m_v2PowerInitialTangent;
                            Vector2 v2P3 = m_v2PowerFinalPos - m_v2PowerFinalTangent;
                            Vector2 v2P4 = m_v2PowerFinalPos;

                            float fComp = (1 - fDuration);

                            Vector2 v2NewPos = fComp * fComp * fComp * v2P1 + 3 * fComp * fComp * fDuration * v2P2 +
                                               3 * fComp * fDuration * fDuration * v2P3 + fDuration * fDuration *
                                               fDuration * v2P4;

                            Vector2 v2Diff = v2NewPos - v2CurrPos;

                            m_MissilePower.SetPosition(v2NewPos);

                            if (v2Diff != Vector2.Zero)
                                m_MissilePower.SetVelocity(v2Diff);
                        }
                    }
                }
            }

            base.Update(a_Time);

            // Keeps the hero in the UsePower state for as long as the power missile is flying,
            // overriding what the base update set.
            if (m_bPowerLaunched)
                m_eState = EHeroState.UsePower;

            // Runs after base.Update so the network bits are applied once the hero's own update
            // for the frame has finished.
            if (!CGame.IsLocalGamer((int) m_ui32HeroIndex))
                CheckMissiles();
        }

        /// <summary>
        /// If the form belongs to one of the pool missiles, returns that missile's velocity. For
        /// the body circle, the power missile or any other form, it returns the hero's velocity.
        /// </summary>
        public override Vector2 GetVelocity(IForm a_Form)
        {
            if(a_Form != m_Round)
            {
                for (int i = 0; i < CANON_MISSILE_NB; ++i)
                {
                    if (m_aMissile[i].GetForm() == a_Form)
                        return m_aMissile[i].GetVelocity();
                }
            }

            return m_v2Velocity;
        }

        public override void Draw()
        {
            base.Draw();
        }

        /// <summary>
        /// Resets the hero. It snaps the body circle to the hero position, kills every missile
        /// without explosion effects, clears all missile bits, zeroes the circle's move and makes a
        /// shot available at once.
        /// </summary>
        public override void ReInit()
        {
            base.ReInit();

            m_Round.m_v2Position = m_v2Position;

            m_MissilePower.KillMissile(false);
            for (int i = 0; i < CANON_MISSILE_NB; i++)
            {
                m_aMissile[i].KillMissile(false);
                CGame.m_aClientState[m_ui32HeroIndex].m_baMissiles.SetBit(i, false);
            }

            m_Round.SetMove(Vector2.Zero);
            m_fReloadTimer = 0f;
        }
        
        /// <summary>
        /// Fires at most one pool missile per call when jump is held and the reload is done, then
        /// integrates forces in fixed 0.005 s steps.
        /// </summary>
        protected override void ComputeNewPosition(CTimeManager a_Time)
        {
            base.ComputeNewPosition(a_Time);

            float fDeltaTime = a_Time.m_fDeltaTime;
            bool bJump = false;

            m_fDynamicDeltaTime += fDeltaTime;

            if (m_bJump)
                bJump = true;

            // Counts down only while positive. With a 0.016 s frame, a timer starting at 0.3 s
            // reaches zero or below after 19 frames.
            if (m_fReloadTimer > 0f)
                m_fReloadTimer -= a_Time.m_fDeltaTime;

            // If all three missiles are alive, nothing is fired and the reload timer is not
            // restarted.
            if (bJump && m_fReloadTimer <= 0f)
            {
                for (int i = 0; i < CANON_MISSILE_NB; i++)
                {
                    // The first dead slot in index order is reused. The missile spawns 1.3 units
                    // above the body circle.
                    if (!m_aMissile[i].IsAlive())
                    {
                        // The ball spawns 1.3 units above the hero's centre and is given the value
                        // 11. It collides with structures, characters (heroes and the ball),
                        // terrain and the post top.
                        m_aMissile[i].Initialize(this, m_Round.GetPosition() + new Vector2(0f, 1.3f), 11f, (uint)(EFormType.Wall | EFormType.Hero | EFormType.Ball));
                        m_aMissile[i].SetAlive(true);
                        m_fReloadTimer = CANON_RELOAD_TIME;
                        StartAnimation(GetAnimation(EHeroAnim.Jump), 0f);

                        // Only the local side publishes the bit and the launched flag. Other
                        // machines recreate the missile from the bit in CheckMissiles.
                        if (CGame.IsLocalGamer((int)m_ui32HeroIndex))
                        {
                            CGame.m_aClientState[m_ui32HeroIndex].m_baMissiles.SetBit(i, true);
                            CGame.m_aClientState[m_ui32HeroIndex].m_bMissileLaunched = true;
                        }
                        // Setting the index to the pool size ends the loop, so a single press
                        // fires only one missile.
                        i = CANON_MISSILE_NB;
                    }
                }
            }

            // Fixed-step integration. Time left over is carried in m_fDynamicDeltaTime to the next
            // frame. For example, a 0.016 s frame runs three 0.005 s steps and keeps 0.001 s.
            while (m_fDynamicDeltaTime >= 0.005f)
            {
                m_fDynamicDeltaTime -= 0.005f;

                Vector2 v2Force = ComputeForce();

                m_v2Velocity += v2Force * 0.005f;

                Vector2 v2Delta = m_v2Velocity * 0.005f;
                Vector2 v2NewPosition = m_v2Position + v2Delta;

                m_v2Position = v2NewPosition;
            }
        }

        protected override void UpdatePositionAndOrientation()
        {
            // SetMove must read the old circle position before it is overwritten, so the circle
            // gets this frame's displacement for collision sweeping.
            m_Round.SetMove(m_v2Position - m_Round.m_v2Position);
            m_Round.m_v2Position = m_v2Position;

            base.UpdatePositionAndOrientation();
        }

        public int GetNbMissile()
        {
            return CANON_MISSILE_NB;
        }

        public CMissile GetMissile(int a_iIndex)
        {
            return m_aMissile[a_iIndex];
        }

        public CMissile GetMissilePower()
        {
            return m_MissilePower;
        }

        /// <summary>
        /// Handles each collision pair that involves this hero's forms. The body is pushed out of
        /// rectangles and lines. Pool missiles detonate with a small explosion, and the power
        /// missile may detonate and stun opposing heroes.
        /// </summary>
        protected override void ApplyCollision(CCollisionList a_ColList, CTimeManager a_Time, bool a_bDynamic)
        {
            base.ApplyCollision(a_ColList, a_Time, a_bDynamic);

            CCollisionList l_ColList = a_ColList;

            foreach (ICollision l_Col in l_ColList)
            {
                CCollision2D l_Collision2D = (CCollision2D)l_Col;

                CCollisionParameters l_Params;
                l_Collision2D.ComputeCollisionParameters(out l_Params);

                CCollisionParameters2D l_Params2D = (CCollisionParameters2D)l_Params;

                // A pair can list this hero's form first or second. This test finds which side is
                // ours so l_Form is our form and l_Other is whatever it hit.
                bool b1 = l_Collision2D.GetFormFirst() == m_Round || l_Collision2D.GetFormFirst() == m_MissilePower.GetForm();
                for (int i = 0; i < CANON_MISSILE_NB; i++)
                {
                    b1 |= l_Collision2D.GetFormFirst() == m_aMissile[i].GetForm();
                }

                IForm l_Form;
                IForm l_Other;
                if (b1)
                {
                    l_Form = l_Collision2D.GetFormFirst();
                    l_Other = l_Collision2D.GetFormSecond();
                }
                else
                {
                    l_Form = l_Collision2D.GetFormSecond();
                    l_Other = l_Collision2D.GetFormFirst();
                }

                // l_Missile stays null when our form is the body circle, so the missile branch
                // below is skipped for body contacts.
                CMissile l_Missile = null;
                if (m_MissilePower.GetForm() == l_Form)
                    l_Missile = m_MissilePower;
                else
                {
                    for (int i = 0; i < CANON_MISSILE_NB; i++)
                    {
                        if (m_aMissile[i].GetForm() == l_Form)
                        {
                            l_Missile = m_aMissile[i];
                            i = CANON_MISSILE_NB;
                        }
                    }
                }

                if (l_Form == m_Round)
                {
                    if (l_Other is CRectangle || l_Other is CLine)
                    {
                        // static 
                        Vector2 v2PushOutNormal = l_Params2D.m_v2Normal * l_Params2D.m_fInterpenetration;
                        // Moves the hero out along the contact normal by the overlap depth, before
                        // the velocity is adjusted.
                        m_v2Position += v2PushOutNormal;

                        Vector2 v2Normal = v2PushOutNormal;
                        v2Normal.Normalize();

                        // Touching the bottom form counts as landing. It resets the jump count and
                        // plays the ground effect when the downward speed is below the threshold.
                        if (l_Other == CGame.m_BottomCollisionForm)
                        {
                            m_i32JumpNumber = 0;

                            if (m_v2Velocity.Y < CHero.VERTICAL_SPEED_FOR_GROUND_CONTACT_FX)
                                LaunchGroundContactEffect();
                        }
                        
                        // project velocity on the negotiate plan
                        float fDotP = Vector2.Dot(m_v2Velocity, v2Normal);

                        // Removes only the velocity part that points into the surface. For
                        // example, velocity (2, -5) against normal (0, 1) gives a dot product of
                        // -5 and becomes (2, 0). Velocity already moving away is left unchanged.
                        if (fDotP < 0)
                        {
                            m_v2Velocity -= v2Normal * fDotP;
                        }
                    }
                }

                if (l_Missile != null)
                {
                    if (l_Missile == m_MissilePower)
                    {
                        // The power missile stuns when it hits a hero whose real team differs from
                        // ours and whose team is not Team.Number, or when it hits a non-hero in
                        // the non-dynamic collision pass.
                        bool bStun = false;
                        if (l_Other.GetOwner() is CHero)
                        {
                            CHero l_Hero = (CHero) l_Other.GetOwner();
                            if (l_Hero.GetRealTeam() != m_eHeroTeam)
                            {
                                if (l_Hero.GetTeam() != Team.Number)
                                    bStun = true;
                            }
                        }
                        else if (!a_bDynamic)
                            bStun = true;

                        if (bStun)
                        {
                            m_ExplosionBig.Impulse(l_Missile.GetSceneNode().GetMatrixWorld());

                            l_Missile.MissileCollision(a_ColList);
                            CGame.StartQuakeCamera();

                            // On detonation the stun goes to every opposing hero in the game, not
                            // just the one that was hit.
                            foreach (CHero Hero in CGame.m_lHero)
                            {
                                if (Hero.GetRealTeam() != m_eHeroTeam)
                                {
                                    if (Hero.GetTeam() != Team.Number)
                                    {
                                        Hero.AddStunPoints(HERO_POWER_STUN);

                                        // Stun given to a hero controlled on another machine is
                                        // also queued on the network manager so that machine
                                        // applies it.
                                        if(!CGame.IsLocalGamer((int)Hero.GetHeroIndex()))
                                        {
                                            CNetworkManager NetMgr = CNetworkManager.GetInstance();
                                            NetMgr.SetAddStun(true);
                                            NetMgr.SetStunValue((int)Hero.GetHeroIndex(), HERO_POWER_STUN);
                                        }

                                        if (!Hero.GetIsAI())
                                        {
                                            // In tournament mode, vibration goes to the controller
                                            // of profile player 0. Otherwise it goes only to the
                                            // hit hero's own controller, and only when that hero
                                            // is local.
                                            if (CGame.m_GameMgr.GetGameConfig().GetGameModeIndex() == EGameModeIndex.GAME_MODE_TOURNAMENT)
                                                CYellowPages.GetServiceInput().LaunchVibration((int)CProfileManager.GetPlayerIndex(0), 0.5f, 0.5f,0.2f);
                                            else
                                            {
                                                if(CGame.IsLocalGamer((int)Hero.GetHeroIndex()))
                                                    CYellowPages.GetServiceInput().LaunchVibration((int)CProfileManager.GetPlayerIndex((int)Hero.GetHeroIndex()), 0.5f, 0.5f, 0.2f);
                                            }
                                                
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Pool missiles explode on any contact their collision mask allows.
                        m_ExplosionSmall.Impulse(l_Missile.GetSceneNode().GetMatrix());

                        l_Missile.MissileCollision(a_ColList);
                    }
                }
            }
        }

        /// <summary>
        /// Launches the power missile when the power is usable, the action button is pressed and no
        /// power missile is alive. While it is in flight, moves it along a cubic Bézier curve each
        /// frame.
        /// </summary>
        protected override void ManagePowerGauge(CTimeManager a_Time)
        {
            base.ManagePowerGauge(a_Time);

            if (!m_bPowerLaunched)
            {
                if (CanUsePower() && GetActionButtonPressed() && !m_MissilePower.IsAlive())
                {
                    UsePower(true);
                    // The start point is 1.3 units above the body circle, the same offset used for
                    // the pool missiles.
                    m_v2PowerInitialPos = m_Round.GetPosition() + new Vector2(0f, 1.3f);
                    // The shell collides only with characters (heroes and the ball) and terrain, so
                    // structures and the post top do not stop it.
                    m_MissilePower.Initialize(this, m_v2PowerInitialPos, 0f, (uint)(EFormType.Hero | EFormType.Ball | EFormType.Wall));

                    // The left team aims at x = 3.875 and the right team at x = -3.875, both at y
                    // = 0. The start tangent rises 9 units and leans 0.5 units backward.
                    if (m_eHeroTeam == Team.Team_Left)
                    {
                        m_v2PowerFinalPos = new Vector2(3.875f, 0);
                        m_v2PowerInitialTangent = new Vector2(-0.5f, 9f);
                    }
                    else
                    {
                        m_v2PowerFinalPos = new Vector2(-3.875f, 0);
                        m_v2PowerInitialTangent = new Vector2(0.5f, 9f);
                    }
                    m_MissilePower.SetAlive(true);
                }
            }
            else
            {
                m_fPowerTimer += a_Time.m_fDeltaTime;

                if (!m_MissilePower.IsAlive())
                {
                    m_bPowerLaunched = false;
                }
                else
                {
                    Vector2 v2CurrPos = m_MissilePower.GetPosition();

                    // Normalised flight time. Once it reaches 1, the missile is pinned to the end
                    // point until a collision or a state change kills it.
                    float fDuration = m_fPowerTimer/m_fPowerDuration;

                    if (fDuration >= 1f)
                        m_MissilePower.SetPosition(m_v2PowerFinalPos);
                    else
                    {
                        // Eases time to t^1.5, so the missile starts slowly and speeds up. For
                        // example, t = 0.5 becomes about 0.354.
                        fDuration *= (float) Math.Sqrt(fDuration);

                        Vector2 v2P1 = m_v2PowerInitialPos;
                        Vector2 v2P2 = m_v2PowerInitialPos + m_v2PowerInitialTangent;
                        Vector2 v2P3 = m_v2PowerFinalPos - m_v2PowerFinalTangent;
                        Vector2 v2P4 = m_v2PowerFinalPos;

                        float fComp = (1 - fDuration);

                        // Cubic Bézier curve. Example for a left-team launch from (-3, 1.3) at t =
                        // 0.5: the weights are 0.270, 0.443, 0.242 and 0.044 on (-3, 1.3), (-3.5,
                        // 10.3), (3.875, 9) and (3.875, 0), which gives about (-1.25, 7.10).
                        Vector2 v2NewPos = fComp*fComp*fComp*v2P1 + 3*fComp*fComp*fDuration*v2P2 +
                                           3*fComp*fDuration*fDuration*v2P3 + fDuration*fDuration*fDuration*v2P4;

                        Vector2 v2Diff = v2NewPos - v2CurrPos;
                        m_MissilePower.SetPosition(v2NewPos);

                        // The velocity is set to this frame's displacement and is left unchanged
                        // on frames where the missile does not move.
                        if (v2Diff != Vector2.Zero)
                            m_MissilePower.SetVelocity(v2Diff);
                    }
                }
            }
        }

        /// <summary>
        /// While the power missile flies, its position is reported as the end point. Otherwise the
        /// hero's own position is reported.
        /// </summary>
        public override Vector2 GetTravelingEndPos()
        {
            if (m_MissilePower.IsAlive())
                return m_MissilePower.GetPosition();
            return m_v2Position;
        }

        /// <summary>
        /// Fills the animation slots with this hero's textures. Each slot has its own duration in
        /// seconds, ranging from 0.5 for the jump to 2 for victory and the alternate idle.
        /// </summary>
        protected override void CreateAnimations()
        {
            base.CreateAnimations();

            CContentManager l_Content = CGame.m_ContentManager;
            int iAnim = 0;
            float fTime = 1.0f;

            // Slot 0 gets the static animation. The other slots are indexed by their EHeroAnim
            // value.
            m_apAnimations[iAnim] = new CTextureAnimation();
            m_apAnimations[iAnim].CreateAnimation(l_Content.GetGenericAnimation(EHero.HERO_CANON, EHeroAnim.Static), 24, fTime, 5);

            iAnim = (int)EHeroAnim.Jump;
            fTime = 0.5f;
            m_apAnimations[iAnim] = new CTextureAnimation();
            m_apAnimations[iAnim].CreateAnimation(l_Content.GetGenericAnimation(EHero.HERO_CANON, EHeroAnim.Jump), 10, fTime, 4);

            iAnim = (int)EHeroAnim.Move;
            fTime = 1.0f;
            m_apAnimations[iAnim] = new CTextureAnimation();
            m_apAnimations[iAnim].CreateAnimation(l_Content.GetGenericAnimation(EHero.HERO_CANON, EHeroAnim.Move), 24, fTime, 5);

            iAnim = (int)EHeroAnim.UsePower;
            fTime = 0.7f;
            m_apAnimations[iAnim] = new CTextureAnimation();
            m_apAnimations[iAnim].CreateAnimation(l_Content.GetGenericAnimation(EHero.HERO_CANON, EHeroAnim.UsePower), 14, fTime, 4);

            iAnim = (int)EHeroAnim.Stoned;
            fTime = 1f;
            m_apAnimations[iAnim] = new CTextureAnimation();
            m_apAnimations[iAnim].CreateAnimation(l_Content.GetGenericAnimation(EHero.HERO_CANON, EHeroAnim.Stoned), 24, fTime, 5);


            iAnim = (int)EHeroAnim.WinPoint;
            fTime = 1f;
            m_apAnimations[iAnim] = new CTextureAnimation();
            m_apAnimations[iAnim].CreateAnimation(l_Content.GetGenericAnimation(EHero.HERO_CANON, EHeroAnim.WinPoint), 24, fTime, 5);

            iAnim = (int)EHeroAnim.LosePoint;
            fTime = 1f;
            m_apAnimations[iAnim] = new CTextureAnimation();
            m_apAnimations[iAnim].CreateAnimation(l_Content.GetGenericAnimation(EHero.HERO_CANON, EHeroAnim.LosePoint), 24, fTime, 5);

            iAnim = (int)EHeroAnim.Victory;
            fTime = 2f;
            m_apAnimations[iAnim] = new CTextureAnimation();
            m_apAnimations[iAnim].CreateAnimation(l_Content.GetGenericAnimation(EHero.HERO_CANON, EHeroAnim.Victory), 47, fTime, 7);

            iAnim = (int)EHeroAnim.Defeat;
            fTime = 1.6f;
            m_apAnimations[iAnim] = new CTextureAnimation();
            m_apAnimations[iAnim].CreateAnimation(l_Content.GetGenericAnimation(EHero.HERO_CANON, EHeroAnim.Defeat), 40, fTime, 7);

            iAnim = (int)EHeroAnim.Static_Alt;
            fTime = 2f;
            m_apAnimations[iAnim] = new CTextureAnimation();
            m_apAnimations[iAnim].CreateAnimation(l_Content.GetGenericAnimation(EHero.HERO_CANON, EHeroAnim.Static_Alt), 48, fTime, 7);
        }

        /// <summary>
        /// Replaces only the move sound. Every other hero sound comes from the base class.
        /// </summary>
        protected override int GetSoundName(EHeroSound a_eSound)
        {
            switch (a_eSound)
            {
                case EHeroSound.Move:
                    return (int)EContentSound.Roule;
                default:
                    return base.GetSoundName(a_eSound);
            }
        }

        /// <summary>
        /// Makes the missiles of a hero played on another machine match that machine's alive bits.
        /// A missile that is alive but has its bit cleared explodes and is removed. A missile with
        /// its bit set that is not alive is spawned from the body position.
        /// </summary>
        protected void CheckMissiles()
        {
            CClientState CurrClientState = CGame.m_aClientState[m_ui32HeroIndex];

            for (int i = 0; i < CANON_MISSILE_NB; ++i)
            {
                CMissile Missile = m_aMissile[i];

                if (!CurrClientState.m_baMissiles.GetBit(i) && Missile.IsAlive())
                {
                    m_ExplosionSmall.Impulse(Missile.GetSceneNode().GetMatrixWorld());
                    Missile.KillMissile(true);
                }
                else if (CurrClientState.m_baMissiles.GetBit(i) && !Missile.IsAlive())
                {
                    Missile.Initialize(this, m_Round.GetPosition() + new Vector2(0f, 1.3f), 11f, (uint)(EFormType.Wall | EFormType.Hero | EFormType.Ball));
                    Missile.SetAlive(true);
                    StartAnimation(GetAnimation(EHeroAnim.Jump), 0f);
                    // Clears the launched flag after the missile has been recreated from its bit.
                    CGame.m_aClientState[m_ui32HeroIndex].m_bMissileLaunched = false;
                }
            }
        }

        /// <summary>
        /// Network-side launch of the power missile, with the same start point, team-based end
        /// point and tangent as ManagePowerGauge. It runs without checking the button or the gauge.
        /// </summary>
        public override void UsePowerOnline(bool a_bSuccess)
        {
            base.UsePowerOnline(a_bSuccess);

            m_v2PowerInitialPos = m_Round.GetPosition() + new Vector2(0f, 1.3f);
            m_MissilePower.Initialize(this, m_v2PowerInitialPos, 0f, (uint)(EFormType.Hero | EFormType.Ball | EFormType.Wall));

            if (m_eHeroTeam == Team.Team_Left)
            {
                m_v2PowerFinalPos = new Vector2(3.875f, 0);
                m_v2PowerInitialTangent = new Vector2(-0.5f, 9f);
            }
            else
            {
                m_v2PowerFinalPos = new Vector2(-3.875f, 0);
                m_v2PowerInitialTangent = new Vector2(0.5f, 9f);
            }

            m_MissilePower.SetAlive(true);
        }

        /// <summary>
        /// When the hero leaves the UsePower state, the power missile detonates with the big
        /// explosion and the launched flag is cleared before the base class changes state.
        /// </summary>
        public override void SetState(EHeroState a_eState)
        {
            if (m_eState != a_eState)
            {
                switch (m_eState)
                {
                    // The switch tests the state being left, not the new one, so this runs only on
                    // the transition out of UsePower.
                    case EHeroState.UsePower:
                        m_ExplosionBig.Impulse(m_MissilePower.GetSceneNode().GetMatrixWorld());
                        m_MissilePower.KillMissile(true);
                        m_bPowerLaunched = false;
                        break;
                    default:
                        break;
                }
            }

            base.SetState(a_eState);
        }
    }
}
