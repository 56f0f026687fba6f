/*
 * A hero whose power stops game time: when CanUsePower allows and the action button is pressed, it
 * emits a particle burst and calls CGame.StopTime. The power ends when m_fPowerTimer reaches
 * m_fPowerDuration (3 s from Start), when the hero touches a ball, or when SetState leaves
 * UsePower, and each of these paths calls CGame.UnstopTime. While the power runs, movement and the
 * power timer use the real delta instead of the game delta. Movement is integrated in fixed 0.005
 * s steps and copied into a circle collision form. ApplyCollision then pushes the hero out of
 * rectangles and lines and removes the velocity that points into them.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using SoulEngine.Core;
using SoulEngine.Services;
using SoulEngine.Tools;
using SoulEngine.Game;
using SoulEngine.Graphic;

namespace MadVolley
{
    public class CHeroTime : CHero
    {
        #region Specific
        /// <summary>
        /// Burst emitter for the power: impulsed on launch, cut after 0.25 s when a ball ends the
        /// power, and killed at once in Stop.
        /// </summary>
        protected CParticleEmitter m_ParticleTime = null;
        /// <summary>
        /// Seconds; used both as the power duration set in Start and as the particle lifetime, so a
        /// burst fades as an uninterrupted power runs out.
        /// </summary>
        private const float TIME_POWER_DURATION = 3.0f;
        /// <summary>
        /// Circle collision form registered in CreateCollisionForms and unregistered in Unload; its
        /// position and move are kept in step with m_v2Position.
        /// </summary>
        protected CRound m_Round = new CRound();
        #endregion
        
        public CHeroTime()
            :base()
        {
            m_fPowerRaiseCoef = 1.43f;
        }
        
        override public void Start()
        {
            base.Start();
            ReInit();
            // Assigned after base.Start, so it replaces any value the base sets there.
            m_fPowerDuration = TIME_POWER_DURATION;
        }

        override public void Stop()
        {
            base.Stop();
            // A zero delay removes the time particles immediately.
            m_ParticleTime.TimedParticleKill(0.0f);
        }

        override public void Unload()
        {
            base.Unload();
            CServiceCollision serviceCollision = CYellowPages.GetServiceCollision();
            // Balances the RegisterFormDynamic call in CreateCollisionForms.
            serviceCollision.UnregisterFormDynamic(m_Round);

            m_ParticleTime.Unload();
        }

        protected override void CreateRenderable()
        {
            m_Renderable = CGame.m_GraphicManager.Create3DRectangle(1.885f, 1.885f, m_SceneNode, CGame.m_ContentManager.GetHeroTexture(EHero.HERO_TIME));
        }

        protected override void CreateSpecificElements()
        {
            m_ParticleTime = CGame.m_FXManager.CreateParticleEmitter(0xA, CGame.m_SceneTree, "Sprites/FX/Particle_Time");
            // Same offset as the impulse translation used in ManagePowerGauge and UsePowerOnline.
            m_ParticleTime.SetPosition(new Vector3(0.0f, 4.35f, 0.0f));

            CParticleEmitterSettings emitterSettings = m_ParticleTime.GetSettings();

            // Particle life equals the power duration, and the final color's zero alpha fades each
            // particle out over that life; zero speed and acceleration keep the particles where
            // they spawn in the emission box while their spin slows from about 10 to 0.
            emitterSettings.fMaxLife = TIME_POWER_DURATION;
            emitterSettings.cInitialColor = Color.White;
            emitterSettings.cFinalColor = new Color(255, 255, 255, 0);
            emitterSettings.fInitialSpeed = 0.0f;
            emitterSettings.fInitialSpeedBias = 0.0f;
            emitterSettings.v3InitialAcc = Vector3.Zero;
            emitterSettings.v3InitialAccBias = Vector3.Zero;
            emitterSettings.iNbParticle = 10;
            emitterSettings.iNbParticleBias = 0;
            emitterSettings.v2InitialSize = new Vector2(2, 2);
            emitterSettings.v2InitialSizeBias = new Vector2(0, 0);
            emitterSettings.v2FinalSize = new Vector2(2, 2);
            emitterSettings.v3EmissionBox = new Vector3(7.75f, 4.35f, 0.0f);
            emitterSettings.fInitialRotationSpeed = 10.0f;
            emitterSettings.fInitialRotationSpeedBias = 3.0f;
            emitterSettings.fFinalRotationSpeed = 0.0f;
        }

        protected override void CreateCollisionForms()
        {
            CServiceCollision serviceCollision = CYellowPages.GetServiceCollision();

            serviceCollision.RegisterFormDynamic(m_Round);
            m_Round.SetOwner(this);
            m_Round.SetFormType((uint)EFormType.Hero);
            // Ball contacts are what ApplyCollision uses to end the power early; walls and lines
            // give the push-out response.
            m_Round.SetFormCollideWithType((uint)(EFormType.Ball | EFormType.Wall | EFormType.Projectile));
            m_Round.m_fRadius = CHero.HERO_DEFAULT_RADIUS;
        }

        override public EPower GetPower()
        {
            return EPower.Time;
        }

        override public void Update(CTimeManager a_Time)
        {
            base.Update(a_Time);

            // UsePower while the power runs and the point has not ended; back to Static once it
            // stops, but only from UsePower, so other states are left alone. m_eState is written
            // directly, so SetState's cleanup does not run from here.
            if (m_bPowerLaunched && !CGame.m_GameMgr.IsEndOfPoint())
            {
                m_eState = EHeroState.UsePower;
            }
            else  if(m_eState == EHeroState.UsePower)
            {
                m_eState = EHeroState.Static;
            }
        }

        override public void Draw()
        {
            base.Draw();
        }

        override public void ReInit()
        {
            base.ReInit();
            // Puts the form on the hero with zero move, so the next UpdatePositionAndOrientation
            // does not report the distance from the form's old place as motion.
            m_Round.m_v2Position = m_v2Position;
            m_Round.SetMove(Vector2.Zero);
        }

        override protected void ComputeNewPosition(
            CTimeManager		a_Time)
        {
            base.ComputeNewPosition(a_Time);

            float fDeltaTime = a_Time.m_fDeltaTime;

            if (m_bPowerLaunched)
            {
                // While the power runs, the hero integrates with the real delta rather than the
                // game delta.
                fDeltaTime = a_Time.m_fRealDeltaTime;
            }

            m_fDynamicDeltaTime += fDeltaTime;
            // Time accumulates and is spent in 0.005 s slices, with the remainder kept for the
            // next frame; for example, 0.016 s gives three steps and leaves 0.001 s.
            while (m_fDynamicDeltaTime >= 0.005f) // Fixed time
            {
                // Keep the rest
                m_fDynamicDeltaTime -= 0.005f;

                // Jump
                if (m_bJump)
                {
                    MakeJump(0.005f);
                }

                // Velocity
                Vector2 v2Force = ComputeForce();
                // Velocity is updated first and the new velocity moves the position, with the jump
                // impulse applied on each step while m_bJump is set.
                m_v2Velocity += v2Force * 0.005f;

                // Position
                Vector2 v2Move = m_v2Velocity * 0.005f;
                Vector2 v2NewPos = m_v2Position + v2Move;

                m_v2Position = v2NewPos;
            }
        }

        override protected void UpdatePositionAndOrientation()
        {
            // The move is the displacement since the last frame, taken from the form's old
            // position, so it must be computed before that position is overwritten on the next
            // line.
            m_Round.SetMove(m_v2Position - m_Round.m_v2Position);
            m_Round.m_v2Position = m_v2Position;
            // Update form after calling base.UpdatePositionAndOrientation() (if we update the form before, the current form move is erase by the base function)
            base.UpdatePositionAndOrientation();
        }

        override protected void ApplyCollision(
            CCollisionList	a_ColList,
            CTimeManager	a_Time,
            bool			a_bDynamic
            )
        {
            base.ApplyCollision(a_ColList, a_Time, a_bDynamic);

            List<ICollision> colList = a_ColList;
            foreach (ICollision collision in colList)
            {
                CCollision2D col2D = (CCollision2D)collision;
                CCollisionParameters colParam;
                col2D.ComputeCollisionParameters(out colParam);
                CCollisionParameters2D col2DParam = (CCollisionParameters2D)colParam;

                IForm other;
                // The pair has no fixed order, so whichever form is not m_Round is the other.
                if (col2D.GetFormFirst() == m_Round) { // Second is the other
                    other = col2D.GetFormSecond();
                }
                else {                               // First is the other
                    other = col2D.GetFormFirst();
                }

                // Touching a ball during the power ends it at once: time resumes and the particles
                // are cut after 0.25 s.
                if (other.GetOwner() is CBall && m_bPowerLaunched)
                {
                    m_bPowerLaunched = false;
                    CGame.UnstopTime(this);
                    m_ParticleTime.TimedParticleKill(0.25f);
                }

                if (other is CRectangle || other is SoulEngine.Services.CLine)
                {
                    // Pushes the hero out along the contact normal by the penetration depth; the
                    // normal used below is this correction, normalized.
                    Vector2 v2PenetrationCorrection = col2DParam.m_v2Normal * colParam.m_fInterpenetration;
                    m_v2Position += v2PenetrationCorrection;

                    Vector2 normal = v2PenetrationCorrection;
                    normal.Normalize();

                    // Fall on ground
                    if (other == CGame.m_BottomCollisionForm) 
                    {
                        // Only the bottom form counts as ground and resets the jump count; the
                        // landing effect plays when the vertical velocity is below
                        // VERTICAL_SPEED_FOR_GROUND_CONTACT_FX.
                        m_i32JumpNumber = 0;
                        if (m_v2Velocity.Y < VERTICAL_SPEED_FOR_GROUND_CONTACT_FX)
                        {
                            LaunchGroundContactEffect();
                        }
                    }

                    // Response
                    float fVelDotNorm = Vector2.Dot(m_v2Velocity, normal);
                    // Only velocity heading into the surface is removed and the tangential part
                    // stays: velocity (3, -5) against normal (0, 1) gives a dot of -5 and becomes
                    // (3, 0); velocity moving away is untouched, so there is no bounce.
                    if (fVelDotNorm < 0)
                    {
                        m_v2Velocity -= normal * fVelDotNorm;
                    }

                }
            }
        }

        override protected void ManagePowerGauge(CTimeManager a_Time)
        {
            base.ManagePowerGauge(a_Time);

            float fDeltaTime = a_Time.m_fDeltaTime;

            if (m_bPowerLaunched)
            {
                // A running power is timed with the real delta, not the game delta.
                fDeltaTime = a_Time.m_fRealDeltaTime;
            }
            else if (CanUsePower() && GetActionButtonPressed())
            {
                // The return below skips the timer, so counting starts on the next frame.
                UsePower(true);

                // Effect
                Matrix emitterWorldMatrix = Matrix.Identity;
                Vector3 toteToSpawn = new Vector3(0, 4.35f, 0.0f);
                emitterWorldMatrix.Translation = toteToSpawn;
                m_ParticleTime.Impulse(emitterWorldMatrix);

                CGame.StopTime(this);
                return;
            }

            if (m_bPowerLaunched)
            {
                m_fPowerTimer += fDeltaTime;

                if (m_fPowerTimer >= m_fPowerDuration)
                {
                    // Ending by timeout resumes time but leaves the particles alone; their
                    // lifetime already matches the duration.
                    m_bPowerLaunched = false;
                    CGame.UnstopTime(this);
                }
            }
        }

        protected override void CreateAnimations()
        {
            base.CreateAnimations();

            // Each animation is built from this hero's texture for that state, a frame count, an
            // fTimePerFrame value and a last count; Victory, Defeat and Static_Alt share 47 frames
            // with a value of 2.
            CContentManager contentMgr = CGame.m_ContentManager;
            int iNbAnim = 0;
            float fTimePerFrame = 1;

            //Idle
            iNbAnim = (int)EHeroAnim.Static;
            fTimePerFrame = 1;
            m_apAnimations[iNbAnim] = new CTextureAnimation();
            m_apAnimations[iNbAnim].CreateAnimation(contentMgr.GetGenericAnimation(EHero.HERO_TIME, EHeroAnim.Static), 24, fTimePerFrame, 5); 

            //Jump
            iNbAnim = (int)EHeroAnim.Jump;
            fTimePerFrame = 0.5f;
            m_apAnimations[iNbAnim] = new CTextureAnimation();
            m_apAnimations[iNbAnim].CreateAnimation(contentMgr.GetGenericAnimation(EHero.HERO_TIME, EHeroAnim.Jump), 9, fTimePerFrame, 3); 
            
            //JumpStatic
            iNbAnim = (int)EHeroAnim.Jump_Static;
            fTimePerFrame = 0.4f;
            m_apAnimations[iNbAnim] = new CTextureAnimation();
            m_apAnimations[iNbAnim].CreateAnimation(contentMgr.GetGenericAnimation(EHero.HERO_TIME, EHeroAnim.Jump_Static), 7, fTimePerFrame, 3); 
            
            //Land
            iNbAnim = (int)EHeroAnim.Land;
            fTimePerFrame = 0.5f;
            m_apAnimations[iNbAnim] = new CTextureAnimation();
            m_apAnimations[iNbAnim].CreateAnimation(contentMgr.GetGenericAnimation(EHero.HERO_TIME, EHeroAnim.Land), 9, fTimePerFrame, 3); 

            //Move
            iNbAnim = (int)EHeroAnim.Move;
            fTimePerFrame = 0.5f;
            m_apAnimations[iNbAnim] = new CTextureAnimation();
            m_apAnimations[iNbAnim].CreateAnimation(contentMgr.GetGenericAnimation(EHero.HERO_TIME, EHeroAnim.Move), 18,fTimePerFrame, 5);

            //Use power
            iNbAnim = (int)EHeroAnim.UsePower;
            fTimePerFrame = 0.4f;
            m_apAnimations[iNbAnim] = new CTextureAnimation();
            m_apAnimations[iNbAnim].CreateAnimation(contentMgr.GetGenericAnimation(EHero.HERO_TIME, EHeroAnim.UsePower), 6, fTimePerFrame, 3);
            
            //Stoned
            iNbAnim = (int)EHeroAnim.Stoned;
            fTimePerFrame = 1;
            m_apAnimations[iNbAnim] = new CTextureAnimation();
            m_apAnimations[iNbAnim].CreateAnimation(contentMgr.GetGenericAnimation(EHero.HERO_TIME, EHeroAnim.Stoned), 24, fTimePerFrame, 5);

            //WinPoint
            iNbAnim = (int)EHeroAnim.WinPoint;
            fTimePerFrame = 1;
            m_apAnimations[iNbAnim] = new CTextureAnimation();
            m_apAnimations[iNbAnim].CreateAnimation(contentMgr.GetGenericAnimation(EHero.HERO_TIME, EHeroAnim.WinPoint), 24, fTimePerFrame, 5);

            //LosePoint
            iNbAnim = (int)EHeroAnim.LosePoint;
            fTimePerFrame = 1;
            m_apAnimations[iNbAnim] = new CTextureAnimation();
            m_apAnimations[iNbAnim].CreateAnimation(contentMgr.GetGenericAnimation(EHero.HERO_TIME, EHeroAnim.LosePoint), 24, fTimePerFrame, 5);
            
            //Victory
            iNbAnim = (int)EHeroAnim.Victory;
            fTimePerFrame = 2;
            m_apAnimations[iNbAnim] = new CTextureAnimation();
            m_apAnimations[iNbAnim].CreateAnimation(contentMgr.GetGenericAnimation(EHero.HERO_TIME, EHeroAnim.Victory), 47, fTimePerFrame, 7);

            //Defeat
            iNbAnim = (int)EHeroAnim.Defeat;
            fTimePerFrame = 2;
            m_apAnimations[iNbAnim] = new CTextureAnimation();
            m_apAnimations[iNbAnim].CreateAnimation(contentMgr.GetGenericAnimation(EHero.HERO_TIME, EHeroAnim.Defeat), 47, fTimePerFrame, 7);

            //Static_Alt
            iNbAnim = (int)EHeroAnim.Static_Alt;
            fTimePerFrame = 2;
            m_apAnimations[iNbAnim] = new CTextureAnimation();
            m_apAnimations[iNbAnim].CreateAnimation(contentMgr.GetGenericAnimation(EHero.HERO_TIME, EHeroAnim.Static_Alt), 47, fTimePerFrame, 7);
        }

        override public void UsePowerOnline(bool a_bSuccess)
        {
            // Repeats the launch effect and time stop of ManagePowerGauge without its CanUsePower
            // and button checks; a_bSuccess goes only to the base.
            base.UsePowerOnline(a_bSuccess);

            Matrix emitterWorldMatrix = Matrix.Identity;
            Vector3 toteToSpawn = new Vector3(0, 4.35f, 0.0f);
            emitterWorldMatrix.Translation = toteToSpawn;
            m_ParticleTime.Impulse(emitterWorldMatrix);

            CGame.StopTime(this);
        }

        override public void SetState(EHeroState a_eState)
        {
            // Leaving UsePower for any other state ends the power and resumes time before the base
            // changes state; setting the same state again adds nothing.
            if (m_eState != a_eState)
            {
                switch (m_eState)
                {
                    case EHeroState.UsePower:
                        {
                            m_bPowerLaunched = false;
                            CGame.UnstopTime(this);
                            break;
                        }
                }
            }
            base.SetState(a_eState);
        }
    }
}
