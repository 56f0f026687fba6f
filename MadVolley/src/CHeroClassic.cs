/*
 * Drives a hero that has no renderable of its own and is drawn by particle emitters tinted by hero
 * index. Physics runs in fixed 5 ms substeps. A circular collision form is synced to the hero's
 * position each frame. Collisions push the hero out of type-4 forms, reset jumps on the bottom
 * form and spray hit particles on ball contact. After each move, squash scales and an eased head
 * offset resize and place the body and head emitters. CreateSpecificElements must create the
 * emitters before Start, Stop, Unload or UpdatePositionAndOrientation use them.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoulEngine.Core;
using SoulEngine.Game;
using SoulEngine.Graphic;
using SoulEngine.Services;
using SoulEngine.Tools;

namespace MadVolley
{
    public class CHeroClassic : CHero
    {
        /// <summary>
        /// COEF_1 is the body height scale forced by a hard landing; COEF_2 scales the body
        /// emitters' size and placement.
        /// </summary>
        protected const float COEF_1 = 0.7f;
        protected const float COEF_2 = 0.9f;
        protected const float COEF_2_X = 0.9f;

        protected CParticleEmitter m_ParticlesBack1;
        protected CParticleEmitter m_ParticlesBack2;
        protected CParticleEmitter m_ParticlesFront1;
        protected CParticleEmitter m_ParticlesFront2;
        protected CParticleEmitter m_ParticlesHit;

        /// <summary>
        /// Current head displacement, eased toward a target in UpdatePositionAndOrientation and set
        /// to a downward kick on landing.
        /// </summary>
        protected Vector3 m_v3HeadOffset;

        /// <summary>
        /// Height and width squash of the body; they rest at 0.95 and 1.0 after ReInit.
        /// </summary>
        protected float m_fBodyScale;
        protected float m_fBodyScaleX;
        /// <summary>
        /// Set when ApplyCollision meets the ball and cleared at the start of each Update.
        /// </summary>
        protected bool m_bBallTouched;

        /// <summary>
        /// Circular collision form that follows m_v2Position; it is registered in
        /// CreateCollisionForms and unregistered in Unload.
        /// </summary>
        protected CRound m_Round = new CRound();

        public CHeroClassic() : base() { m_fPowerRaiseCoef = 2.0f; }
        public override void Start()
        {
            base.Start();
            ReInit();
            m_ParticlesFront1.ActivateEmitter(true);
            m_ParticlesBack1.ActivateEmitter(true);
            m_ParticlesFront2.ActivateEmitter(true);
            m_ParticlesBack2.ActivateEmitter(true);
            m_RenderableShadow.SetColor(new Color(255, 255, 255, 255));
            if (m_eHeroTeam == Team.Team_Right)
            {
                m_ParticlesFront1.SetTextureRightToLeft();
                m_ParticlesFront2.SetTextureRightToLeft();
            }
            else
            {
                m_ParticlesFront1.SetTextureLeftToRight();
                m_ParticlesFront2.SetTextureLeftToRight();
            }
        }
        public override void Stop()
        {
            base.Stop();
            m_ParticlesFront1.TimedParticleKill(0f);
            m_ParticlesBack1.TimedParticleKill(0f);
            m_ParticlesFront2.TimedParticleKill(0f);
            m_ParticlesBack2.TimedParticleKill(0f);
            m_ParticlesFront1.ActivateEmitter(false);
            m_ParticlesBack1.ActivateEmitter(false);
            m_ParticlesFront2.ActivateEmitter(false);
            m_ParticlesBack2.ActivateEmitter(false);
        }

        public override void Unload()
		{
			base.Unload();
            // Unregisters the form so the collision service no longer tests it once its owner is
            // unloaded.
            CServiceCollision l_ServiceCollision = CYellowPages.GetServiceCollision();
            l_ServiceCollision.UnregisterFormDynamic(m_Round);
            m_ParticlesBack1.Unload();
            m_ParticlesBack2.Unload();
            m_ParticlesFront1.Unload();
            m_ParticlesFront2.Unload();
            m_ParticlesHit.Unload();
        }

        protected override string GetShadowTexture()
        {
            return "Sprites/Ball/Shadow";
        }
        protected override void CreateRenderable()
		{
            // No renderable: the body and head come from the particle emitters built in
            // CreateSpecificElements.
            m_Renderable = null;
        }

        protected override void CreateCollisionForms()
		{
            CServiceCollision l_ServiceCollision = CYellowPages.GetServiceCollision();
            l_ServiceCollision.RegisterFormDynamic(m_Round);
            // The owner is set so a collision pair can lead back to this hero through GetOwner, as
            // ApplyCollision does for the ball.
            m_Round.SetOwner(this);
            m_Round.SetFormType(2u);
            m_Round.SetFormCollideWithType(13u);
            m_Round.m_fRadius = HERO_DEFAULT_RADIUS;
        }
        protected override void CreateSpecificElements()
        {
            CParticleEmitterSettings l_Settings;

            // Hero indexes 0, 1 and 2 get blue, red and green, and any other index gets dark gray.
            // This color tints both front emitters and the hit emitter.
            Color l_cTmp = new Color();
            if (m_ui32HeroIndex == 0)
            {
                l_cTmp = Color.Blue;
            }
            else if (m_ui32HeroIndex == 1)
            {
                l_cTmp = Color.Red;
            }
            else if (m_ui32HeroIndex == 2)
            {
                l_cTmp = Color.Green;
            }
            else l_cTmp = Color.DarkGray;
            m_ParticlesBack1 = CGame.m_FXManager.CreateParticleEmitter(10, CGame.m_SceneTree, "Sprites/FX/DarkHero");
            m_ParticlesBack1.SetPriority(EGraphicPriority.Field);
            l_Settings = m_ParticlesBack1.GetSettings();

            // Back emitters start opaque black and fade to alpha 0 over a few hundredths of a
            // second, shrinking to 40 percent (0.91 to 0.364 here, 1.17 to 0.468 for the second).
            l_Settings.cInitialColor = new Color(0, 0, 0, 255);
            l_Settings.cFinalColor = l_Settings.cInitialColor;
            l_Settings.cFinalColor.A = 0;

            l_Settings.iNbParticle = 1;
            l_Settings.fEmittionGape = 0.01f;

            l_Settings.fMaxLife = 0.04f;

            l_Settings.fInitialSpeed = 0f;
            l_Settings.fInitialSpeedBias = 0f;
            l_Settings.v3InitialAcc = new Vector3(0f, 0f, 0f);

            l_Settings.v2InitialSize = new Vector2(0.90999997f, 0.90999997f);
            l_Settings.v2FinalSize = new Vector2(0.364f, 0.364f);
            l_Settings.v3EmissionBox = new Vector3(0f, 0f, 0f);

            l_Settings.fInitialRotationSpeed = 0f;
            l_Settings.fFinalRotationSpeed = 0f;

            m_ParticlesBack2 = CGame.m_FXManager.CreateParticleEmitter(10, CGame.m_SceneTree, "Sprites/FX/DarkHero");
            m_ParticlesBack2.SetPriority(EGraphicPriority.Field);
            l_Settings = m_ParticlesBack2.GetSettings();

            l_Settings.cInitialColor = new Color(0, 0, 0, 255);
            l_Settings.cFinalColor = l_Settings.cInitialColor;
            l_Settings.cFinalColor.A = 0;

            l_Settings.iNbParticle = 1;
            l_Settings.fEmittionGape = 0.01f;

            l_Settings.fMaxLife = 0.05f;

            l_Settings.fInitialSpeed = 0f;
            l_Settings.fInitialSpeedBias = 0f;
            l_Settings.v3InitialAcc = new Vector3(0f, 0f, 0f);

            l_Settings.v2InitialSize = new Vector2(1.17f, 1.17f);
            l_Settings.v2FinalSize = new Vector2(0.46799996f, 0.46799996f);
            l_Settings.v3EmissionBox = new Vector3(0f, 0f, 0f);

            l_Settings.fInitialRotationSpeed = 0f;
            l_Settings.fFinalRotationSpeed = 0f;

            // Front emitters keep one color and size through a 1 ms life, with no speed,
            // acceleration or rotation.
            m_ParticlesFront1 = CGame.m_FXManager.CreateParticleEmitter(3, CGame.m_SceneTree, "Sprites/FX/ClassicHeroHead");
            m_ParticlesFront1.SetPriority(EGraphicPriority.Field);
            l_Settings = m_ParticlesFront1.GetSettings();

            l_Settings.cInitialColor = l_cTmp;
            l_Settings.cFinalColor = l_Settings.cInitialColor;

            l_Settings.iNbParticle = 1;
            l_Settings.fEmittionGape = 0.01f;

            l_Settings.fMaxLife = 0.001f;

            l_Settings.fInitialSpeed = 0f;
            l_Settings.fInitialSpeedBias = 0f;
            l_Settings.v3InitialAcc = new Vector3(0f, 0f, 0f);

            l_Settings.v2InitialSize = new Vector2(0.78714997f, 0.78714997f);
            l_Settings.v2FinalSize = new Vector2(0.78714997f, 0.78714997f);
            l_Settings.v3EmissionBox = new Vector3(0f, 0f, 0f);

            l_Settings.fInitialRotationSpeed = 0f;
            l_Settings.fFinalRotationSpeed = 0f;
            
            m_ParticlesFront2 = CGame.m_FXManager.CreateParticleEmitter(3, CGame.m_SceneTree, "Sprites/FX/ClassicHero");
            m_ParticlesFront2.SetPriority(EGraphicPriority.Field);
            l_Settings = m_ParticlesFront2.GetSettings();

            l_Settings.cInitialColor = l_cTmp;
            l_Settings.cFinalColor = l_Settings.cInitialColor;

            l_Settings.iNbParticle = 1;
            l_Settings.fEmittionGape = 0.0f;

            l_Settings.fMaxLife = 0.001f;

            l_Settings.fInitialSpeed = 0f;
            l_Settings.fInitialSpeedBias = 0f;
            l_Settings.v3InitialAcc = new Vector3(0f, 0f, 0f);

            l_Settings.v2InitialSize = new Vector2(1.02375f, 1.02375f);
            l_Settings.v2FinalSize = new Vector2(1.02375f, 1.02375f);
            l_Settings.v3EmissionBox = new Vector3(0f, 0f, 0f);

            l_Settings.fInitialRotationSpeed = 0f;
            l_Settings.fFinalRotationSpeed = 0f;

            // The hit emitter releases three particles with speed 3 and a speed bias of 1, spread
            // by the direction bias in X and Y. They are pulled by a -1 Y acceleration and halve
            // in size over 0.3 s.
            m_ParticlesHit = CGame.m_FXManager.CreateParticleEmitter(3, CGame.m_SceneTree, "Sprites/FX/ClassicHeroDrop");
            l_Settings = m_ParticlesHit.GetSettings();

            l_Settings.cInitialColor = l_cTmp;
            l_Settings.cFinalColor = l_Settings.cInitialColor;

            l_Settings.iNbParticle = 3;
            l_Settings.fEmittionGape = 0.01f;

            l_Settings.fMaxLife = 0.3f;

            l_Settings.v3InitialDir = Vector3.Zero;
            l_Settings.v3InitialDirBias = new Vector3(1f, 1f, 0f);
            l_Settings.fInitialSpeed = 3.0f;
            l_Settings.fInitialSpeedBias = 1f;
            l_Settings.v3InitialAcc = new Vector3(0f, -1f, 0f);

            l_Settings.v2InitialSize = new Vector2(0.4f, 0.4f);
            l_Settings.v2FinalSize = new Vector2(0.2f, 0.2f);
            l_Settings.v3EmissionBox = new Vector3(0f, 0f, 0f);
        }

        public override EPower GetPower()
        {
            return EPower.None;
        }
        public override void Update(CTimeManager a_Time)
        {
            // The flag is cleared before base.Update, so IsBallTouched is true only if
            // ApplyCollision met the ball after this reset.
            m_bBallTouched = false;
            base.Update(a_Time);
        }

		public override void Draw()
		{
			base.Draw();
		}
        public override void ReInit()
        {
            base.ReInit();
            // Syncs the form to the reset position with a zero move, so its next move is measured
            // from here.
            m_Round.m_v2Position = m_v2Position;
            m_Round.SetMove(Vector2.Zero);
            m_v3HeadOffset = Vector3.Zero;
            m_fBodyScale = 0.95f;
            m_fBodyScaleX = 1.0f;
            m_bBallTouched = false;
        }
        protected override void ComputeNewPosition(CTimeManager a_Time)
		{
			base.ComputeNewPosition(a_Time);
			float l_fDelta = a_Time.m_fDeltaTime;
			// Leftover time carries over between calls so integration always uses 5 ms steps; a 16
			// ms frame runs three steps and keeps 1 ms for the next call.
			m_fDynamicDeltaTime += l_fDelta;
			const float l_fDynamicStep = 0.005f;
			while (m_fDynamicDeltaTime >= l_fDynamicStep)
			{
				m_fDynamicDeltaTime -= l_fDynamicStep;
				if (m_bJump)
					MakeJump(l_fDynamicStep);

				// Velocity is updated from the force first, and position then advances by the new
				// velocity.
				Vector2 l_v2Force = ComputeForce();
				m_v2Velocity += l_v2Force * l_fDynamicStep;
				Vector2 l_v2DeltaPos = m_v2Velocity * l_fDynamicStep;
				Vector2 l_v2NewPosition = m_v2Position + l_v2DeltaPos;
				m_v2Position = l_v2NewPosition;
			}
        }
		protected override void ManagePowerGauge(CTimeManager a_Time)
		{
			base.ManagePowerGauge(a_Time);
		}
		protected override void UpdatePositionAndOrientation()
		{
		    // The move must be taken before the form's position is overwritten, because it is the
		    // displacement since the last sync.
		    m_Round.SetMove(m_v2Position - m_Round.m_v2Position);
            m_Round.m_v2Position = m_v2Position;
		    base.UpdatePositionAndOrientation();
            float l_fDelta = CGame.m_TimeManager.m_fDeltaTime;
            // In the air the body is held at 0.92 wide and 0.97 tall. On the ground the width
            // regrows at 0.5 per second, so it goes from 0.92 to 1.0 in 0.16 s.
            if (!m_bOnGround)
            {
                m_fBodyScaleX = 0.92f;
                m_fBodyScale = 0.97f;
            }
            else
            {
                if (m_fBodyScaleX < 1f)
                {
                    m_fBodyScaleX += 0.5f * l_fDelta;
                    if (m_fBodyScaleX > 1f) m_fBodyScaleX = 1f;
                }
            }
            // Height eases back to 0.95 at 0.5 per second from either side and is clamped so it
            // never overshoots; from the landing value 0.7 this takes 0.5 s.
            if (m_fBodyScale < 0.95f)
            {
                m_fBodyScale += 0.5f * l_fDelta;
                if (m_fBodyScale > 0.95f) m_fBodyScale = 0.95f;
            }
            else if (m_fBodyScale > 0.95f)
            {
                m_fBodyScale -= 0.5f * l_fDelta;
                if (m_fBodyScale < 0.95f) m_fBodyScale = 0.95f;
            }
            // Body sizes follow the squash. At rest scales 1.0 and 0.95, the back body is 1.8R
            // wide by 1.71R tall and the front body is 1.575R by about 1.496R, where R is
            // HERO_DEFAULT_RADIUS.
            CParticleEmitterSettings l_Settings = m_ParticlesBack2.GetSettings();
            l_Settings.v2InitialSize = new Vector2(m_fBodyScaleX * COEF_2 * 2f * HERO_DEFAULT_RADIUS,
                        m_fBodyScale * COEF_2 * 2f * HERO_DEFAULT_RADIUS);
            l_Settings = m_ParticlesFront2.GetSettings();
            l_Settings.v2InitialSize = new Vector2(m_fBodyScaleX * COEF_2 * 1.75f * HERO_DEFAULT_RADIUS,
                       m_fBodyScale * COEF_2 * 1.75f * HERO_DEFAULT_RADIUS);

            Vector3 l_v3Position = Vector3.Zero;
            l_v3Position.X = m_v2Position.X;
            // The head sits 0.3 radii above the centre, multiplied by the height scale.
            l_v3Position.Y = m_v2Position.Y + m_fBodyScale * 0.3f * GetRadius();

            Vector3 l_v3TargetOffset = Vector3.Zero;
            // The head leans by a hundredth of the horizontal velocity and drops 0.14 while
            // stunned.
            l_v3TargetOffset.X += m_v2Velocity.X * 0.01f;

            // The head offset moves toward the target by at most this distance per frame (0.2
            // units per second, or 0.5 when stunned). When it is within one step, it snaps to the
            // target.
            float l_fSqueezingSpeed = 0.2f * l_fDelta;
            if (m_fStunGauge > 0)
            {
                l_v3TargetOffset.Y -= 0.14f;
                l_fSqueezingSpeed = 0.5f * l_fDelta;
            }

            Vector3 l_v3Delta = l_v3TargetOffset - m_v3HeadOffset;
            float l_fDeltaSize = l_v3Delta.Length();
            if (l_fDeltaSize <= l_fSqueezingSpeed)
            {
                m_v3HeadOffset = l_v3TargetOffset;
            }
            else
            {
                l_v3Delta *= (l_fSqueezingSpeed / l_fDeltaSize);
                m_v3HeadOffset += l_v3Delta;
            }
            l_v3Position += m_v3HeadOffset;
            m_ParticlesFront1.SetPosition(l_v3Position);
            m_ParticlesBack1.SetPosition(l_v3Position);

            l_v3Position.X = m_v2Position.X;
            // The body centre sits (1 - 0.9 * height scale) radii below the hero centre, which is
            // 0.145R at rest, so a lower height scale moves the body further below the centre.
            l_v3Position.Y = m_v2Position.Y - (1f - m_fBodyScale * COEF_2) * GetRadius();
            m_ParticlesFront2.SetPosition(l_v3Position);
            m_ParticlesBack2.SetPosition(l_v3Position);
        }
        protected override void ApplyCollision(CCollisionList a_ColList, CTimeManager a_Time, bool a_bDynamic)
		{
			base.ApplyCollision(a_ColList, a_Time, a_bDynamic);
			CCollisionList l_List = a_ColList;
			foreach (ICollision col in l_List)
			{
				CCollision2D l_Col = (CCollision2D)col;
				CCollisionParameters l_Param;
				l_Col.ComputeCollisionParameters(out l_Param);
				CCollisionParameters2D l_Param2D = (CCollisionParameters2D)l_Param;
				IForm l_Form;
				// The pair may list this hero's form first or second, so the other form is
				// whichever one is not m_Round.
				if (l_Col.GetFormFirst() == m_Round)
					l_Form = l_Col.GetFormSecond();
				else
					l_Form = l_Col.GetFormFirst();

				if (l_Form.GetOwner() is CBall) //Hero vs Ball
				{
                    // Hit particles spawn 0.45 units past the ball centre, on the line from the
                    // hero through the ball. They reuse the front body emitter's world matrix with
                    // only its translation replaced.
                    Vector2 l_v2BallPos = (l_Form.GetOwner() as CBall).GetPosition();
                    Vector2 l_v2Offset = Vector2.Zero;
                    l_v2Offset.X = l_v2BallPos.X - this.m_v2Position.X;
                    l_v2Offset.Y = l_v2BallPos.Y - this.m_v2Position.Y;
                    l_v2Offset.Normalize();
                    l_v2Offset *= 0.45f;
                    Matrix l_Matrix = m_ParticlesFront2.GetSceneNode().GetMatrixWorld();
                    Vector3 l_v3Tmp = Vector3.Zero;
                    l_v3Tmp.X = l_v2BallPos.X + l_v2Offset.X;
                    l_v3Tmp.Y = l_v2BallPos.Y + l_v2Offset.Y;
                    l_Matrix.Translation = l_v3Tmp;
                    m_ParticlesHit.Impulse(l_Matrix);
                    m_bBallTouched = true;
				}
				else
				{
					if (l_Form.GetFormType() == 4u)
					{
						// Pushes the hero out along the contact normal by the penetration depth,
						// then keeps that direction as a unit normal.
						Vector2 l_v2Move = l_Param2D.m_v2Normal * l_Param.m_fInterpenetration;
						m_v2Position += l_v2Move;
						Vector2 l_v2Normal = l_v2Move;
						l_v2Normal.Normalize();

                        // Bottom contact resets the jump count. When vertical velocity is below
                        // VERTICAL_SPEED_FOR_GROUND_CONTACT_FX, it also plays the ground effect,
                        // dips the head and squashes the body to COEF_1.
                        if (l_Form == CGame.m_BottomCollisionForm)
                        {
                            m_i32JumpNumber = 0;
                            
                            if (m_v2Velocity.Y < VERTICAL_SPEED_FOR_GROUND_CONTACT_FX)
                            {
                                LaunchGroundContactEffect();
                                m_v3HeadOffset.Y = -0.1f;
                                m_fBodyScale = COEF_1;
                            }
                                
                        }

						// Only the velocity component into the surface is removed. For example,
						// velocity (2, -3) against normal (0, 1) gives a dot of -3 and leaves (2,
						// 0). A hero already moving away is left unchanged.
						float l_fDot = Vector2.Dot(m_v2Velocity, l_v2Normal);
						if (l_fDot < 0)
						{
							m_v2Velocity -= l_v2Normal * l_fDot;
						}
					}
				}
			}
		}
		protected override void CreateAnimations()
		{
            base.CreateAnimations();
		}

		/// <summary>
		/// Replaces only the move sound id; all other sounds fall back to the base class.
		/// </summary>
		protected override int GetSoundName(EHeroSound a_eSound)
		{
			switch (a_eSound)
			{
				case EHeroSound.Move:
					return 47;
			}
			return base.GetSoundName(a_eSound);
		}

        public bool IsBallTouched()
        {
            return m_bBallTouched;
        }
        /// <summary>
        /// Produces the same spray as a ball contact in ApplyCollision, but aims at the first entry
        /// of CGame.m_aBall and does not set m_bBallTouched.
        /// </summary>
        public void LaunchParticleHit()
        {
            Vector2 l_v2BallPos = CGame.m_aBall[0].GetPosition();
            Vector2 l_v2Offset = Vector2.Zero;
            l_v2Offset.X = l_v2BallPos.X - this.m_v2Position.X;
            l_v2Offset.Y = l_v2BallPos.Y - this.m_v2Position.Y;
            l_v2Offset.Normalize();
            l_v2Offset *= 0.45f;
            Matrix l_Matrix = m_ParticlesFront2.GetSceneNode().GetMatrixWorld();
            Vector3 l_v3Tmp = Vector3.Zero;
            l_v3Tmp.X = l_v2BallPos.X + l_v2Offset.X;
            l_v3Tmp.Y = l_v2BallPos.Y + l_v2Offset.Y;
            l_Matrix.Translation = l_v3Tmp;
            m_ParticlesHit.Impulse(l_Matrix);
        }
    }
}
