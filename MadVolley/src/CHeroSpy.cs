/*
 * Runs the spy hero, whose power teleports it to the other side of the court and later brings it
 * back. Activating the power stops game time while the UsePower animation plays. On that
 * animation's last frame the hero jumps to the mirrored x position at its initial height, stuns
 * nearby opponents, saves its team in m_eRealTeam and switches m_eHeroTeam to Team.Number. The
 * power ends on a fresh press of the action button or after SPY_POWER_DURATION seconds, and the
 * hero returns to its own side. Remote transitions reach SetState, while the local path assigns
 * m_eState directly, so the two paths do not trigger each other.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MadVolley;
using SoulEngine.Core;
using SoulEngine.Services;
using SoulEngine;
using SoulEngine.Game;
using SoulEngine.Graphic;

namespace MadVolley
{
    /// <summary>
    /// Spy variant of CHero, with its own physics step, collision response and teleport power built
    /// on the base hero lifecycle.
    /// </summary>
    public class CHeroSpy:CHero
    {
        /// <summary>
        /// Seconds of game time, accumulated in m_fPowerTimer, after which an active power forces
        /// the return to the hero's own side.
        /// </summary>
        protected const float SPY_POWER_DURATION= 8.0f;
        /// <summary>
        /// Team the spy really belongs to while m_eHeroTeam holds Team.Number during the power;
        /// GetRealTeam returns it, and the stun loops compare opponents against it.
        /// </summary>
        protected Team m_eRealTeam;

        /// <summary>
        /// Emitter impulsed at both the departure and the arrival point of each teleport.
        /// </summary>
        protected CParticleEmitter m_ParticlesSpy;

        /// <summary>
        /// Circular collision form standing in for the hero; its position must be set by hand after
        /// every teleport, because it only follows m_v2Position in UpdatePositionAndOrientation.
        /// </summary>
        protected CRound m_Round=new CRound();

        public CHeroSpy()
        {
            m_fPowerRaiseCoef = 1.43f;
        }

        public override void Start()
        {
            base.Start();

            // The team set up by base.Start must be captured before ReInit, because ReInit copies
            // m_eRealTeam back into m_eHeroTeam; in the other order the hero would take the
            // field's default enum value.
            m_eRealTeam = m_eHeroTeam;

            ReInit();
        }

        public override void Stop()
        {
            base.Stop();

            // A zero delay kills the spy particles immediately instead of letting them fade out.
            m_ParticlesSpy.TimedParticleKill(0.0f);
        }

        public override void Unload()
        {
            base.Unload();

            CServiceCollision Colli = CYellowPages.GetServiceCollision();
            // Undoes the registration made in CreateCollisionForms, so the collision service no
            // longer holds this form.
            Colli.UnregisterFormDynamic(m_Round);

            m_ParticlesSpy.Unload();
        }

        protected override void CreateRenderable()
        {
            m_Renderable = CGame.m_GraphicManager.Create3DRectangle(1.82f, 1.82f, m_SceneNode, 
                                                                    CGame.m_ContentManager.GetHeroTexture(EHero.HERO_SPY));
        }

        protected override void CreateCollisionForms()
        {
            // The form is registered first and configured afterwards; its radius is the shared
            // default hero radius.
            CYellowPages.GetServiceCollision().RegisterFormDynamic(m_Round);
            m_Round.SetOwner(this);
            m_Round.SetFormType(2);
            m_Round.SetFormCollideWithType(13);
            m_Round.m_fRadius = HERO_DEFAULT_RADIUS;
        }


        protected override void CreateSpecificElements()
        {
            // The emitter has capacity for 16 particles and emits 8 per impulse. Each particle
            // fades from white to fully transparent and shrinks from size 2 to 1 over one second.
            // With a zero emission box, every particle starts exactly at the impulse point and
            // drifts mostly upward, with a random spread on x and y.
            m_ParticlesSpy = CGame.m_FXManager.CreateParticleEmitter(16, CGame.m_SceneTree, "Sprites/FX/Particle_Spy");
            CParticleEmitterSettings Settings = m_ParticlesSpy.GetSettings();
            Settings.cInitialColor = Color.White;
            Settings.cFinalColor = new Color(255, 255, 255, 0);
            Settings.iNbParticle = 8;
            Settings.fMaxLife = 1.0f;
            Settings.v3InitialDir = new Vector3(0.0f, 1.0f, 0.0f);
            Settings.v3InitialDirBias = new Vector3(1.0f, 1.0f, 0.0f);
            Settings.fInitialSpeed = 1.0f;
            Settings.fInitialSpeedBias = 0.5f;
            Settings.v3InitialAcc = new Vector3(0.0f, 0.0f, 0.0f);
            Settings.v2InitialSize = new Vector2(2.0f, 2.0f);
            Settings.v2FinalSize = new Vector2(1.0f, 1.0f);
            Settings.v3EmissionBox = new Vector3(0.0f, 0.0f, 0.0f);
        }

        protected override void CreateAnimations()
        {
            // The base animations are created first, and each entry set below overwrites the base
            // slot for that animation with the spy's textures.
            base.CreateAnimations();

            CContentManager Content = CGame.m_ContentManager;
            int iIndex = (int)EHeroAnim.Static;
            float fSpeed = 1.0f;
            m_apAnimations[iIndex] = new CTextureAnimation();
            m_apAnimations[iIndex].CreateAnimation(Content.GetGenericAnimation(EHero.HERO_SPY, EHeroAnim.Static),
                                                 24,
                                                 fSpeed,
                                                 5);

            iIndex = (int)EHeroAnim.Jump;
            fSpeed = 0.5f;
            m_apAnimations[iIndex] = new CTextureAnimation();
            m_apAnimations[iIndex].CreateAnimation(Content.GetGenericAnimation(EHero.HERO_SPY, EHeroAnim.Jump),
                                                 11,
                                                 fSpeed,
                                                 4);

            iIndex = (int)EHeroAnim.Jump_Static;
            fSpeed = 0.4f;
            m_apAnimations[iIndex] = new CTextureAnimation();
            m_apAnimations[iIndex].CreateAnimation(Content.GetGenericAnimation(EHero.HERO_SPY, EHeroAnim.Jump_Static),
                                                 7,
                                                 fSpeed,
                                                 3);

            iIndex = (int)EHeroAnim.Land;
            fSpeed = 0.5f;
            m_apAnimations[iIndex] = new CTextureAnimation();
            m_apAnimations[iIndex].CreateAnimation(Content.GetGenericAnimation(EHero.HERO_SPY, EHeroAnim.Land),
                                                 10,
                                                 fSpeed,
                                                 4);

            iIndex = (int)EHeroAnim.Move;
            fSpeed = 0.5f;
            m_apAnimations[iIndex] = new CTextureAnimation();
            m_apAnimations[iIndex].CreateAnimation(Content.GetGenericAnimation(EHero.HERO_SPY, EHeroAnim.Move),
                                                 24,
                                                 fSpeed,
                                                 5);

            iIndex = (int)EHeroAnim.UsePower;
            fSpeed = 0.5f;
            m_apAnimations[iIndex] = new CTextureAnimation();
            m_apAnimations[iIndex].CreateAnimation(Content.GetGenericAnimation(EHero.HERO_SPY, EHeroAnim.UsePower),
                                                 12,
                                                 fSpeed,
                                                 4);

            iIndex = (int)EHeroAnim.Stoned;
            fSpeed = 1.0f;
            m_apAnimations[iIndex] = new CTextureAnimation();
            m_apAnimations[iIndex].CreateAnimation(Content.GetGenericAnimation(EHero.HERO_SPY, EHeroAnim.Stoned),
                                                 24,
                                                 fSpeed,
                                                 5);


            iIndex = (int)EHeroAnim.WinPoint;
            fSpeed = 1.0f;
            m_apAnimations[iIndex] = new CTextureAnimation();
            m_apAnimations[iIndex].CreateAnimation(Content.GetGenericAnimation(EHero.HERO_SPY, EHeroAnim.WinPoint),
                                                 23,
                                                 fSpeed,
                                                 5);

            iIndex = (int)EHeroAnim.LosePoint;
            fSpeed = 1.0f;
            m_apAnimations[iIndex] = new CTextureAnimation();
            m_apAnimations[iIndex].CreateAnimation(Content.GetGenericAnimation(EHero.HERO_SPY, EHeroAnim.LosePoint),
                                                 23,
                                                 fSpeed,
                                                 5);

            iIndex = (int)EHeroAnim.Victory;

            fSpeed = 1.0f;
            m_apAnimations[iIndex] = new CTextureAnimation();
            m_apAnimations[iIndex].CreateAnimation(Content.GetGenericAnimation(EHero.HERO_SPY, EHeroAnim.Victory),
                                                 23,
                                                 fSpeed,
                                                 5);

            iIndex = (int)EHeroAnim.Defeat;

            // Defeat and Static_Alt run at double speed, which offsets their much longer frame
            // counts.
            fSpeed = 2.0f;
            m_apAnimations[iIndex] = new CTextureAnimation();
            m_apAnimations[iIndex].CreateAnimation(Content.GetGenericAnimation(EHero.HERO_SPY, EHeroAnim.Defeat),
                                                 47,
                                                 fSpeed,
                                                 7);

            iIndex = (int)EHeroAnim.Static_Alt;
            fSpeed = 2.0f;
            m_apAnimations[iIndex] = new CTextureAnimation();
            m_apAnimations[iIndex].CreateAnimation(Content.GetGenericAnimation(EHero.HERO_SPY, EHeroAnim.Static_Alt),
                                                 48,
                                                 fSpeed,
                                                 7);
        }

        public override EPower GetPower()
        {
            return EPower.Spy;
        }

        public override Team GetRealTeam()
        {
            return m_eRealTeam;
        }

        public override void Update(CTimeManager a_Time)
        {
            base.Update(a_Time);
        }

        public override void Draw()
        {
            base.Draw();
        }

        public override void ReInit()
        {
            base.ReInit();

            // Placing the form on the hero and clearing its move keeps the collision system from
            // seeing a jump from the form's old position; restoring m_eHeroTeam cancels any team
            // switch left over from a power in progress.
            m_Round.m_v2Position = m_v2Position;

            m_eHeroTeam = m_eRealTeam;

            m_Round.SetMove(new Vector2());
        }

        protected override void ComputeNewPosition(CTimeManager a_Time)
        {
            base.ComputeNewPosition(a_Time);

            // The hero is frozen while the UsePower animation plays. Otherwise, time is consumed
            // in fixed 0.005 s steps through an accumulator: with a delta of 0.016, three steps
            // run and about 0.001 carries over to the next frame.
            if (m_pCurrentAnimation != GetAnimation(EHeroAnim.UsePower))
            {
                float fEtapeDeltaTime = a_Time.m_fDeltaTime;
                m_fDynamicDeltaTime += fEtapeDeltaTime;
                while (m_fDynamicDeltaTime >= 0.005f)
                {
                    m_fDynamicDeltaTime -= 0.005f;

                    if (m_bJump)
                    {
                        MakeJump(0.005f);
                    }

                    Vector2 v2Force = ComputeForce();
                    // During the Victory animation the hero makes one hop. The 500 upward force is
                    // added only on the frame whose delta window crosses 0.3 s of animation time,
                    // and clearing m_bOnGround stops later substeps of the same frame from adding
                    // it again. In all other substeps the vertical force is replaced by a weak
                    // -10.
                    if (m_pCurrentAnimation == GetAnimation(EHeroAnim.Victory))
                    {
                        if (m_bOnGround && m_pCurrentAnimation.GetCurrentAnimTime() > 0.3f
                               && m_pCurrentAnimation.GetCurrentAnimTime() <= 0.3f + a_Time.m_fDeltaTime)
                        {
                            v2Force += Vector2.UnitY * 500.0f;
                            m_bOnGround = false;
                        }
                        else
                        {
                            v2Force.Y = -10.0f;
                        }
                    }
                    // Velocity is updated before position, so each position step already uses the
                    // new velocity.
                    m_v2Velocity += v2Force * 0.005f;

                    Vector2 v2Speed = m_v2Velocity * 0.005f;
                    Vector2 v2NewPosition = m_v2Position + v2Speed;

                    m_v2Position = v2NewPosition;
                }
            }
        }

        protected override void UpdatePositionAndOrientation()
        {
            // The move must be computed before the form's position is overwritten, since it is the
            // displacement from the form's old position.
            m_Round.SetMove(m_v2Position - m_Round.m_v2Position);
            m_Round.m_v2Position = m_v2Position;
            
            base.UpdatePositionAndOrientation();
        }

        /// <summary>
        /// Only rectangles and lines push the hero back. It is moved along the collision normal by
        /// the interpenetration depth, and the part of its velocity heading into the surface is
        /// removed. Contact with the bottom form also resets the jump count.
        /// </summary>
        protected override void ApplyCollision(CCollisionList a_ColList, CTimeManager a_Time, bool a_bDynamic)
        {
            base.ApplyCollision(a_ColList, a_Time, a_bDynamic);

            foreach (CCollision2D item in a_ColList)
            {
                CCollisionParameters Param;
                item.ComputeCollisionParameters(out Param);
                CCollisionParameters2D Param2D = (CCollisionParameters2D)Param;

                IForm
                    FormCollid;
                // A collision pair can list this hero's form in either slot, so the other form is
                // picked from whichever slot does not hold m_Round.
                if (item.GetFormFirst() == m_Round)
                {
                    FormCollid = item.GetFormSecond();
                }
                else
                {
                    FormCollid = item.GetFormFirst();
                }

                if (FormCollid is CRectangle || FormCollid is CLine)
                {
                    Vector2 v2Move = Param2D.m_v2Normal * Param.m_fInterpenetration;
                    m_v2Position += v2Move;

                    Vector2 v2NormMove = v2Move;
                    v2NormMove.Normalize();

                    if (FormCollid == CGame.m_BottomCollisionForm)
                    {
                        m_i32JumpNumber = 0;

                        // The ground contact effect fires only when the downward speed is beyond
                        // the threshold, so a gentle landing plays nothing.
                        if (m_v2Velocity.Y < VERTICAL_SPEED_FOR_GROUND_CONTACT_FX)
                        {
                            LaunchGroundContactEffect();
                        }
                    }

                    // Only a negative component along the normal is cancelled. For example,
                    // velocity (2,-3) against normal (0,1) gives a dot product of -3, and velocity
                    // becomes (2,0); a hero already moving away keeps its speed.
                    float fNormalSpeed = Vector2.Dot(m_v2Velocity, v2NormMove);
                    if (fNormalSpeed < 0)
                    {
                        m_v2Velocity -= v2NormMove * fNormalSpeed;
                    }
                }
            }
        }


        protected override void ManagePowerGauge(CTimeManager a_Time)
        {
            base.ManagePowerGauge(a_Time);

            // PowerEnded lasts for only one call before it turns into PowerAnimationEnded.
            if (m_eState == EHeroState.PowerEnded)
            {
                m_eState = EHeroState.PowerAnimationEnded;
            }

            if (!m_bPowerLaunched)
            {
                if (CanUsePower() && GetActionButtonPressed())
                {
                    UsePower(true);

                    // Time is stopped with this hero as the stopper, so the game freezes while the
                    // power animation runs.
                    CGame.StopTime(this);
                }
            }
            else
            {
                if (m_pCurrentAnimation == GetAnimation(EHeroAnim.UsePower))
                {
                    m_eState = EHeroState.UsePower;

                    // Real delta time is used because game time is stopped while this animation
                    // plays.
                    if (m_pCurrentAnimation.IsAnimLastFrame(a_Time.m_fRealDeltaTime))
                    {
                        ImpulseParticleOnHeroPos(m_ParticlesSpy);
                        // The teleport mirrors the hero to the opposite half: the left team lands
                        // at x = 3.875 and the right team at x = -3.875.
                        if (m_eHeroTeam == Team.Team_Left)
                        {
                            m_v2Position.X = 3.875f;
                        }
                        else
                        {
                            m_v2Position.X = -3.875f;
                        }

                        m_v2Position.Y = GetInitialHeight();
                        StartAnimation(GetStaticAnimation(), 0.0f);

                        // The form is moved directly so that the next collision pass starts at the
                        // new spot; clearing velocity and vertical input stops any earlier jump or
                        // motion from carrying through the teleport.
                        m_Round.m_v2Position = m_v2Position;
                        m_v2Velocity = Vector2.Zero;
                        m_HeroController.SetInputY(0);

                        ImpulseParticleOnHeroPos(m_ParticlesSpy);

                        bool bSound = false;

                        // Each hero on another team, except those on Team.Number, that lies within
                        // twice this hero's radius of the landing spot gets 0.5 stun points. The
                        // sound plays at most once, however many heroes are hit. Heroes that are
                        // not local also have the stun sent through the network manager.
                        foreach (CHero item in CGame.m_lHero)
                        {
                            if (item.GetTeam() != GetRealTeam() && item.GetTeam() != Team.Number)
                            {
                                Vector2 v2Diff = item.GetPosition();
                                v2Diff -= m_v2Position;

                                if (v2Diff.Length() < 2.0f * GetRadius())
                                {
                                    item.AddStunPoints(0.5f);

                                    if (!bSound)
                                    {
                                        bSound = true;
                                        GetSound(EHeroSound.UsePowerSpecific).Play();
                                    }

                                    if (!CGame.IsLocalGamer((int)item.GetHeroIndex()))
                                    {
                                        CNetworkManager NetManager = CNetworkManager.GetInstance();
                                        NetManager.SetAddStun(true);
                                        NetManager.SetStunValue((int)item.GetHeroIndex(), 0.5f);
                                    }
                                }
                            }
                        }

                        // The team is switched after the loop, so the loop still compares
                        // opponents against the pre-switch team. Heroes whose GetTeam returns
                        // Team.Number are skipped by the stun loops.
                        m_eRealTeam = m_eHeroTeam;
                        m_eHeroTeam = Team.Number;

                        CGame.UnstopTime(this);
                    }
                }
                else
                {
                    // Releases the time stop if this hero still holds it after the animation has
                    // changed before the last-frame branch ran.
                    if (CGame.GetTimeStopper() == this)
                    {
                        CGame.UnstopTime(this);
                    }

                    m_fPowerTimer += a_Time.m_fDeltaTime;

                    m_eState = EHeroState.PowerAnimationEnded;

                    // The power ends on a new press (pressed but not held, so a button still held
                    // from activation does not count) or when the timer reaches 8 seconds.
                    if ((GetActionButtonPressed() && !GetActionButtonHold())
                        || m_fPowerTimer >= SPY_POWER_DURATION)
                    {
                        m_eState = EHeroState.PowerEnded;

                        // The real team is restored before the side is chosen, so the hero returns
                        // to its own half: left at -3.875, right at 3.875.
                        m_eHeroTeam = m_eRealTeam;

                        ImpulseParticleOnHeroPos(m_ParticlesSpy);
                        if (m_eHeroTeam == Team.Team_Left)
                        {
                            m_v2Position.Y = GetInitialHeight();
                            m_v2Position.X = -3.875f;
                        }
                        else
                        {
                            m_v2Position.Y = GetInitialHeight();
                            m_v2Position.X = 3.875f;
                        }

                        m_Round.m_v2Position = m_v2Position;
                        m_v2Velocity = Vector2.Zero;
                        m_HeroController.SetInputY(0);

                        ImpulseParticleOnHeroPos(m_ParticlesSpy);

                        // Clearing the launched flag sends the next call back to the activation
                        // branch.
                        m_bPowerLaunched = false;
                    }
                }
            }
        }

        protected override int GetSoundName(EHeroSound a_eSound)
        {
            switch (a_eSound)
            {
                // The power-specific sound has its own entry for this hero; every other sound
                // falls back to the base mapping.
                case EHeroSound.UsePowerSpecific:
                {
                    return 46;
                }
                default:
                {
                    return base.GetSoundName(a_eSound);
                }
            }
        }

        public override void UsePowerOnline(bool a_bSuccess)
        {
            base.UsePowerOnline(a_bSuccess);

            // The online activation freezes time the same way the local path does; the later
            // transitions arrive through SetState.
            CGame.StopTime(this);
        }

        /// <summary>
        /// Runs the spy's transition work only when the state actually changes, and then always
        /// forwards to base.SetState.
        /// </summary>
        public override void SetState(EHeroState a_eState)
        {
            if (m_eState != a_eState)
            {
                switch(m_eState)
                {
                // Leaving UsePower completes a teleport whose new position was already set:
                // departure particles appear at m_v2OldPosition and arrival particles at the
                // current position. The sound plays if an opponent is within range, but unlike the
                // local path no stun points are added here.
                case EHeroState.UsePower:
                    ImpulseParticle(m_ParticlesSpy, m_v2OldPosition);
                    StartAnimation(GetStaticAnimation(), 0.0f);

                    m_Round.m_v2Position = m_v2Position;

                    ImpulseParticleOnHeroPos(m_ParticlesSpy);

                    bool bSound = false;

                    foreach (CHero item in CGame.m_lHero)
                    {
                        if (item.GetTeam() != GetRealTeam() && item.GetTeam() != Team.Number)
                        {
                            Vector2 v2Diff = item.GetPosition();
                            v2Diff -= m_v2Position;

                            if (v2Diff.Length() < 2.0f * GetRadius() && !bSound)
                            {
                                bSound = true;
                                GetSound(EHeroSound.UsePowerSpecific).Play();
                            }
                        }
                    }

                    m_eRealTeam = m_eHeroTeam;
                    m_eHeroTeam = Team.Number;

                    CGame.UnstopTime(this);
                    break;
                }
                switch(a_eState)
                {
                // Entering PowerEnded releases the time stop and restores the real team. It emits
                // particles at both positions and clears the launched flag, so the power can be
                // used again.
                case EHeroState.PowerEnded:
                    CGame.UnstopTime(this);

                    m_eHeroTeam = m_eRealTeam;
                    ImpulseParticle(m_ParticlesSpy, m_v2OldPosition);
                    m_Round.m_v2Position = m_v2Position;
                    m_v2Velocity = Vector2.Zero;
                    ImpulseParticleOnHeroPos(m_ParticlesSpy);

                    m_bPowerLaunched = false;
                    break;
                }
            }

            base.SetState(a_eState);
            return;
        }
    }
}
