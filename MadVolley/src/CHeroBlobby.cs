/*
 * Drives the Blobby hero, whose power is a held mega jump. ManagePowerGauge starts the power on an
 * action press, zeroing vertical speed and turning on a particle emitter placed under the hero.
 * ComputeNewPosition keeps the power going while the button is held and the hero is not falling,
 * then integrates motion in fixed 5 ms steps. MakeJump chooses the impulse scale from the jump
 * count. ApplyCollision pushes the hero out of rectangles and lines and resets the jump count on
 * the bottom form. A CRound collision form shares the hero's position and is kept in sync by
 * ReInit and UpdatePositionAndOrientation.
 */
using System;
using SoulEngine.Graphic;
using SoulEngine.Core;
using SoulEngine.Services;
using SoulEngine.Tools;
using SoulEngine.Game;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace MadVolley
{
    public class CHeroBlobby : CHero
    {
        protected const bool DOUBLE_JUMP = true;
        protected const bool MEGA_JUMP = true;

        /// <summary>
        /// Created in CreateSpecificElements, so it is null until then. Each time it is moved, it
        /// is placed at the hero's world position lowered by the radius, which is the base of the
        /// hero.
        /// </summary>
        protected CParticleEmitter m_ParticleMegaJump;

        /// <summary>
        /// Dynamic collision circle standing for the hero. It is registered in CreateCollisionForms
        /// and unregistered in Unload.
        /// </summary>
        protected CRound m_Round = new CRound();

        public CHeroBlobby()
            : base()
        {
            m_fPowerRaiseCoef = 2.0f;
        }

        public override void Start()
        {
            base.Start();
            // ReInit runs after base.Start so that the collision circle and the emitter match the
            // position that the base has just set.
            ReInit();
        }

        public override void Stop()
        {
            base.Stop();
            // Removes the live particles at once and turns off emission, so no mega jump trail
            // outlives the hero.
            m_ParticleMegaJump.TimedParticleKill(0);
            m_ParticleMegaJump.ActivateEmitter(false);
        }

        public override void Unload()
        {
            base.Unload();
            CServiceCollision lServiceCollision = CYellowPages.GetServiceCollision();
            // Unregisters the same circle that CreateCollisionForms registered, so the collision
            // service does not keep the unloaded hero as owner.
            lServiceCollision.UnregisterFormDynamic(m_Round);
            m_ParticleMegaJump.Unload();
        }

        protected override void CreateRenderable()
        {
            m_Renderable = CGame.m_GraphicManager.Create3DRectangle(1.82f, 1.82f, m_SceneNode, CGame.m_ContentManager.GetHeroTexture(EHero.HERO_BLOBBY));
        }

        protected override void CreateCollisionForms()
        {
            CServiceCollision lServiceCollision = CYellowPages.GetServiceCollision();
            lServiceCollision.RegisterFormDynamic(m_Round);
            m_Round.SetOwner(this);
            m_Round.SetFormType(2);
            m_Round.SetFormCollideWithType(13);
            m_Round.m_fRadius = HERO_DEFAULT_RADIUS;
        }

        protected override void CreateSpecificElements()
        {
            // One emitter per hero. Its settings make one white particle every 0.1 s that stays in
            // place, grows from size 1 to 5 and fades to transparent over a 1 s life.
            m_ParticleMegaJump = CGame.m_FXManager.CreateParticleEmitter(10, CGame.m_SceneTree, "Sprites/FX/Particle_Jump");
            CParticleEmitterSettings lSetting = m_ParticleMegaJump.GetSettings();
            lSetting.cInitialColor = Color.White;
            lSetting.cFinalColor = Color.White;
            lSetting.cFinalColor.A = 0;
            lSetting.iNbParticle = 1;
            lSetting.fMaxLife = 1.0f;
            lSetting.bSquare = true;
            lSetting.fEmittionGape = 0.1f;

            lSetting.v3InitialDir = new Vector3(0, 0, 0);
            lSetting.v3InitialDirBias = new Vector3(1, 0, 0.1f);

            lSetting.fInitialSpeed = 0;
            lSetting.fInitialSpeedBias = 0;
            lSetting.v3InitialAcc = new Vector3(0, 0, 0);

            lSetting.v2InitialSize = new Vector2(1.0f, 1.0f);
            lSetting.v2FinalSize = new Vector2(5.0f, 5.0f);

            lSetting.v3EmissionBox = new Vector3(0, 0, 0);

            lSetting.bUseRealTime = false;
        }

        public override EPower GetPower()
        {
            return EPower.MegaJump;
        }

        public override void Update(CTimeManager a_Time)
        {
            base.Update(a_Time);

            // The hero shows the UsePower state for as long as the mega jump runs. Once it ends,
            // or the point is over, the state drops back to Static. Only the UsePower state is
            // reset, so other states are kept.
            if (m_bPowerLaunched == true && CGame.m_GameMgr.IsEndOfPoint() == false)
            {
                m_eState = EHeroState.UsePower;
            }
            else if (m_eState == EHeroState.UsePower)
            {
                m_eState = EHeroState.Static;
            }
        }

        public override void Draw()
        {
            base.Draw();
        }

        public override void ReInit()
        {
            base.ReInit();
            // Snaps the circle to the hero with no movement, so collision does not treat the reset
            // as a sweep from the old spot.
            m_Round.m_v2Position = m_v2Position;
            m_Round.SetMove(Vector2.Zero);
            m_ParticleMegaJump.ActivateEmitter(false);
        }

        protected override void ComputeNewPosition(CTimeManager a_Time)
        {
            base.ComputeNewPosition(a_Time);

            float lfTimeAvail = a_Time.m_fDeltaTime;
            // Time left over from the last frame is carried forward. For example, 0.016 s plus 0
            // left over gives three 0.005 s steps and carries 0.001 s to the next frame.
            m_fDynamicDeltaTime += lfTimeAvail;

            if (m_bPowerLaunched == true)
            {
                // The mega jump lasts only while the button is pressed or held and vertical speed
                // is zero or upward. Releasing the button or starting to fall ends the power and
                // stops the emitter.
                if ((GetActionButtonPressed() || GetActionButtonHold()) && m_v2Velocity.Y >= 0)
                {
                    m_bJump = true;
                    // Moves the emitter to the hero's base each frame, so the trail follows the
                    // rising hero.
                    Matrix lMatrixParticle = m_Renderable.GetSceneNode().GetMatrixWorld();
                    Vector3 lPosParticle = lMatrixParticle.Translation;
                    lPosParticle.Y -= GetRadius();
                    lMatrixParticle.Translation = lPosParticle;
                    m_ParticleMegaJump.SetMatrix(lMatrixParticle);
                }
                else
                {
                    m_ParticleMegaJump.ActivateEmitter(false);
                    m_bPowerLaunched = false;
                }
            }

            const float DT = 0.005f;

            while (m_fDynamicDeltaTime >= DT)
            {
                m_fDynamicDeltaTime -= DT;

                // MakeJump runs on every substep while m_bJump is set, so the hold time of the
                // jump is counted in 0.005 s steps.
                if (m_bJump == true)
                {
                    MakeJump(DT);
                }

                Vector2 lDownForce = ComputeForce();

                if (m_pCurrentAnimation == GetAnimation(EHeroAnim.Victory))
                {
                    // During the Victory animation, a grounded hero gets one upward push of 500
                    // when the animation time passes 0.3 s. Clearing m_bOnGround stops this from
                    // firing again on later substeps. At all other times the vertical force is a
                    // fixed -10.
                    if (m_bOnGround == true && m_pCurrentAnimation.GetCurrentAnimTime() > 0.3f && m_pCurrentAnimation.GetCurrentAnimTime() <= 0.3f + a_Time.m_fDeltaTime)//le joueur saute
                    {
                        lDownForce += Vector2.UnitY * 500;
                        m_bOnGround = false;
                    }
                    else
                    {
                        lDownForce.Y = -10;
                    }
                }
                // Semi-implicit Euler step: velocity is updated first, then position is moved with
                // the new velocity.
                m_v2Velocity += lDownForce * DT;
                Vector2 lMove = m_v2Velocity * DT;
                m_v2Position = m_v2Position + lMove;
            }
        }

        public override void MakeJump(float a_fdt)
        {
            // A first jump is always allowed. A second one is allowed only while the power is
            // launched. Once the count reaches 2, or 1 without the power, the branch below only
            // extends the current jump.
            if (m_i32JumpNumber < 1 || (m_i32JumpNumber == 1 && m_bPowerLaunched == true))
            {
                GetSound(EHeroSound.Jump).Play();

                if (m_bPowerLaunched == false)
                {
                    StartAnimation(GetAnimation(EHeroAnim.Jump), HERO_ANIM_BLEND_DURATION);
                }
                m_fJumpTimer = HERO_JUMP_DURATION;
                if (m_i32JumpNumber == 0)
                {
                    if (m_bPowerLaunched == true)
                    {
                        // Traced from the ground with the power: the count goes from 0 to 1 here
                        // and then to 2, so no further jump is possible until a bottom collision
                        // resets it.
                        m_fPadY = HERO_MEGAJUMP_COEF;
                        m_i32JumpNumber = 1;
                    }
                    else
                    {
                        m_fPadY = 1.0f;
                    }
                }
                else
                {
                    // Reached only when the count is 1 and the power is launched, meaning a mega
                    // jump started in the air. That case gets the smaller 0.85 scale, not the mega
                    // coefficient.
                    m_fPadY = 0.85f;
                }
                m_i32JumpNumber++;
            }
            else if (m_fJumpTimer > 0)
            {
                // Holding the jump keeps applying the long jump coefficient until
                // HERO_JUMP_DURATION has run out in substep time.
                m_fJumpTimer -= a_fdt;

                if (m_fJumpTimer > 0)
                {
                    m_fPadY = HERO_JUMP_LONG_FORCE_COEF;
                }
            }
        }

        protected override void ManagePowerGauge(CTimeManager a_Time)
        {
            base.ManagePowerGauge(a_Time);

            if (m_bPowerLaunched == false)
            {
                if (CanUsePower())
                {
                    if (GetActionButtonPressed())
                    {
                        UsePower(true);
                        // Vertical speed is zeroed so the mega jump starts from rest. This also
                        // meets the condition of zero or upward speed that ComputeNewPosition
                        // checks to keep the power going.
                        m_v2Velocity.Y = 0;
                        Matrix lMatrixParticle = m_Renderable.GetSceneNode().GetMatrixWorld();
                        Vector3 lPosParticle = lMatrixParticle.Translation;
                        lPosParticle.Y -= GetRadius();
                        lMatrixParticle.Translation = lPosParticle;
                        m_ParticleMegaJump.SetMatrix(lMatrixParticle);
                        m_ParticleMegaJump.ActivateEmitter(true);
                    }
                }
            }
            else
            {
                // While the power runs, its elapsed time is added up here, not the gauge.
                m_fPowerTimer += a_Time.m_fDeltaTime;
            }
        }

        protected override void UpdatePositionAndOrientation()
        {
            // The move is taken from the circle's old position before that position is
            // overwritten. Swapping these two lines would always give a zero move.
            m_Round.SetMove(m_v2Position - m_Round.m_v2Position);
            m_Round.m_v2Position = m_v2Position;
            base.UpdatePositionAndOrientation();
        }

        protected override void ApplyCollision(CCollisionList a_ColList, CTimeManager a_Time, bool a_bDynamic)
        {
            base.ApplyCollision(a_ColList, a_Time, a_bDynamic);

            CCollisionList lColL = a_ColList;
            foreach (ICollision lVCol in lColL)
            {
                CCollision2D lCol = (CCollision2D)lVCol;
                CCollisionParameters lParam;
                lCol.ComputeCollisionParameters(out lParam);
                CCollisionParameters2D lParam2D = (CCollisionParameters2D)lParam;
                IForm lForm;

                if (lCol.GetFormFirst() == m_Round)
                {
                    lForm = lCol.GetFormSecond();
                }
                else
                {
                    lForm = lCol.GetFormFirst();
                }

                // Only rectangles and lines push the hero, so other kinds of form pass through
                // this loop without effect.
                if (lForm is CRectangle || lForm is CLine)
                {
                    // The push-out is the contact normal scaled by the depth of overlap. Its
                    // direction, once normalized, is used for both the ground test and the
                    // velocity clamp below.
                    Vector2 lDist = lParam2D.m_v2Normal * lParam.m_fInterpenetration;
                    m_v2Position += lDist;
                    Vector2 lNormalized = lDist;
                    lNormalized.Normalize();
                    if (lForm == CGame.m_BottomCollisionForm)
                    {
                        m_i32JumpNumber = 0;
                        // The landing effect plays only for a landing faster than
                        // VERTICAL_SPEED_FOR_GROUND_CONTACT_FX. Upward is positive Y, so a fall
                        // has negative speed.
                        if (m_v2Velocity.Y < VERTICAL_SPEED_FOR_GROUND_CONTACT_FX)
                        {
                            LaunchGroundContactEffect();
                        }
                    }
                    float lfScalar = Vector2.Dot(m_v2Velocity, lNormalized);
                    if (lfScalar < 0)
                    {
                        // Only the part of the velocity that points into the surface is removed.
                        // For example, velocity (3, -4) on a normal of (0, 1) gives a dot product
                        // of -4 and a result of (3, 0).
                        m_v2Velocity = m_v2Velocity - lNormalized * lfScalar;
                    }
                }
            }
        }

        protected override void CreateAnimations()
        {
            base.CreateAnimations();
            CContentManager lContentM = CGame.m_ContentManager;

            // Each slot is filled at the literal index written before it, not in numeric order.
            // Changing an index moves that clip to another slot, while reordering the blocks
            // changes nothing. The second argument is the frame count and the third is the
            // duration in seconds.
            int lAnimNum = 0;
            float lfAnimDuration = 1.0f;
            m_apAnimations[lAnimNum] = new CTextureAnimation();
            m_apAnimations[lAnimNum].CreateAnimation(lContentM.GetGenericAnimation(EHero.HERO_BLOBBY, EHeroAnim.Static), 24, lfAnimDuration, 5);

            lAnimNum = 1;
            lfAnimDuration = 0.5f;
            m_apAnimations[lAnimNum] = new CTextureAnimation();
            m_apAnimations[lAnimNum].CreateAnimation(lContentM.GetGenericAnimation(EHero.HERO_BLOBBY, EHeroAnim.Jump), 10, lfAnimDuration, 4);
            lAnimNum = 4;
            lfAnimDuration = 0.4f;
            m_apAnimations[lAnimNum] = new CTextureAnimation();
            m_apAnimations[lAnimNum].CreateAnimation(lContentM.GetGenericAnimation(EHero.HERO_BLOBBY, EHeroAnim.Jump_Static), 7, lfAnimDuration, 3);
            lAnimNum = 5;
            lfAnimDuration = 0.5f;
            m_apAnimations[lAnimNum] = new CTextureAnimation();
            m_apAnimations[lAnimNum].CreateAnimation(lContentM.GetGenericAnimation(EHero.HERO_BLOBBY, EHeroAnim.Land), 11, lfAnimDuration, 4);

            lAnimNum = 3;
            lfAnimDuration = 0.5f;
            m_apAnimations[lAnimNum] = new CTextureAnimation();
            m_apAnimations[lAnimNum].CreateAnimation(lContentM.GetGenericAnimation(EHero.HERO_BLOBBY, EHeroAnim.Move), 24, lfAnimDuration, 5);

            lAnimNum = 2;
            lfAnimDuration = 0.5f;
            m_apAnimations[lAnimNum] = new CTextureAnimation();
            m_apAnimations[lAnimNum].CreateAnimation(lContentM.GetGenericAnimation(EHero.HERO_BLOBBY, EHeroAnim.UsePower), 12, lfAnimDuration, 4);

            lAnimNum = 11;
            lfAnimDuration = 1.0f;
            m_apAnimations[lAnimNum] = new CTextureAnimation();
            m_apAnimations[lAnimNum].CreateAnimation(lContentM.GetGenericAnimation(EHero.HERO_BLOBBY, EHeroAnim.Stoned), 24, lfAnimDuration, 5);
            
            lAnimNum = 7;
            lfAnimDuration = 1.0f;
            m_apAnimations[lAnimNum] = new CTextureAnimation();
            m_apAnimations[lAnimNum].CreateAnimation(lContentM.GetGenericAnimation(EHero.HERO_BLOBBY, EHeroAnim.WinPoint), 23, lfAnimDuration, 5);
            lAnimNum = 8;
            lfAnimDuration = 1.0f;
            m_apAnimations[lAnimNum] = new CTextureAnimation();
            m_apAnimations[lAnimNum].CreateAnimation(lContentM.GetGenericAnimation(EHero.HERO_BLOBBY, EHeroAnim.LosePoint), 23, lfAnimDuration, 5);
            lAnimNum = 9;
            lfAnimDuration = 1.0f;
            m_apAnimations[lAnimNum] = new CTextureAnimation();
            m_apAnimations[lAnimNum].CreateAnimation(lContentM.GetGenericAnimation(EHero.HERO_BLOBBY, EHeroAnim.Victory), 23, lfAnimDuration, 5);
            lAnimNum = 10;
            lfAnimDuration = 2.0f;
            m_apAnimations[lAnimNum] = new CTextureAnimation();
            m_apAnimations[lAnimNum].CreateAnimation(lContentM.GetGenericAnimation(EHero.HERO_BLOBBY, EHeroAnim.Defeat), 47, lfAnimDuration, 7);


            lAnimNum = 12;
            lfAnimDuration = 2.0f;
            m_apAnimations[lAnimNum] = new CTextureAnimation();
            m_apAnimations[lAnimNum].CreateAnimation(lContentM.GetGenericAnimation(EHero.HERO_BLOBBY, EHeroAnim.Static_Alt), 48, lfAnimDuration, 7);

        }

        protected override int GetSoundName(EHeroSound a_eSound)
        {
            switch (a_eSound)
            {
                case EHeroSound.UsePower:
                    // Only the power sound is overridden. All other sounds use the base mapping.
                    return 41;
                default:
                    return base.GetSoundName(a_eSound);
            }
        }

        public override void UsePowerOnline(bool a_bSuccess)
        {
            base.UsePowerOnline(a_bSuccess);
            // Runs the same emitter placement as a local launch. It does not zero vertical speed.
            Matrix lMatrixParticle = m_Renderable.GetSceneNode().GetMatrixWorld();
            Vector3 lPosParticle = lMatrixParticle.Translation;
            lPosParticle.Y -= GetRadius();
            lMatrixParticle.Translation = lPosParticle;
            m_ParticleMegaJump.SetMatrix(lMatrixParticle);
            m_ParticleMegaJump.ActivateEmitter(true);
        }

        public override void SetState(EHeroState a_eState)
        {
            // Leaving UsePower for any other state ends the mega jump, clearing the launch flag
            // and stopping the trail. Setting the same state again does nothing here.
            if (m_eState != a_eState)
            {
                switch (m_eState)
                {
                    case EHeroState.UsePower:
                        m_bPowerLaunched = false;
                        m_ParticleMegaJump.ActivateEmitter(false);
                        break;
                }
            }
            base.SetState(a_eState);
        }
    }
}
