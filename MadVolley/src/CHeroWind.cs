/*
 * Implements a hero whose power blows a horizontal wind toward the opposing side for a fixed
 * duration. A round collision form follows the hero: it is registered when the collision forms are
 * created, kept at the hero's position with its last displacement, and unregistered on Unload.
 * Movement is integrated in fixed 0.005 s steps. Wall contacts push the hero back out and remove
 * the velocity that points into the wall. The power gauge starts the wind when the action button
 * is pressed and the power is usable, and stops it when the timer reaches the duration. Leaving
 * the UsePower state through SetState also stops it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

using SoulEngine;
using SoulEngine.Core;
using SoulEngine.Game;
using SoulEngine.Graphic;
using SoulEngine.Services;
using SoulEngine.Tools;

namespace MadVolley
{
	public class CHeroWind : CHero
	{
		/// <summary>
		/// Compared against m_fPowerTimer, which is accumulated from frame delta times, so it
		/// shares their unit.
		/// </summary>
		public const float WIND_POWER_DURATION = 4.0f;
		/// <summary>
		/// Magnitude of the wind's X component; StartWind picks the sign by team.
		/// </summary>
		private const float WIND_FORCE = 6.5f;
		
		/// <summary>
		/// Collision form for this hero, registered in CreateCollisionForms and unregistered in
		/// Unload.
		/// </summary>
		protected CRound m_Round = new CRound();
		
		public CHeroWind()
			: base()
		{
			m_fPowerRaiseCoef = HERO_JUMP_DURATION;
		}
		
		#region Management
		
		public override void Start()
		{
			base.Start();
			
			ReInit();
			
			// Assigned after base.Start and ReInit, so this value holds when ManagePowerGauge
			// compares the timer against it.
			m_fPowerDuration = WIND_POWER_DURATION;
		}
		
		public override void Stop()
		{
			base.Stop();
		}
		
		public override void Unload()
		{
			base.Unload();
			
			CServiceCollision serviceCollision = CYellowPages.GetServiceCollision();
			serviceCollision.UnregisterFormDynamic(m_Round);
		}
		
		#endregion
		
		#region Creation
		
		protected override void CreateRenderable()
		{
			m_Renderable = CGame.m_GraphicManager.Create3DRectangle(1.755f, 1.755f, m_SceneNode, CGame.m_ContentManager.GetHeroTexture(EHero.HERO_WIND));
		}
		
		protected override void CreateCollisionForms()
		{
			// Round
			CYellowPages.GetServiceCollision().RegisterFormDynamic(m_Round);
			
			m_Round.SetOwner(this);
			m_Round.SetFormType((uint)EFormType.Hero);
			m_Round.SetFormCollideWithType((uint)(EFormType.Ball | EFormType.Wall | EFormType.Projectile));
			m_Round.m_fRadius = HERO_DEFAULT_RADIUS;
		}
		
		protected override void CreateSpecificElements()
		{
		}
		
		protected override void CreateAnimations()
		{
			base.CreateAnimations();
			
			CContentManager content = CGame.m_ContentManager;
			
			// The second argument of each CreateAnimation call is built from this value, e.g.
			// Static gets 5*4+3 = 23 and Jump gets 5*2+0 = 10. Every EHeroAnim slot except HitBall
			// is filled here.
			const int archerwind_maxcol = 5;
			
			int index;
			float delay;
			
			index = (int)EHeroAnim.Static;
			delay = 1.0f;
			m_apAnimations[index] = new CTextureAnimation();
			m_apAnimations[index].CreateAnimation(content.GetGenericAnimation(EHero.HERO_WIND, EHeroAnim.Static), archerwind_maxcol * 4 + 3, delay, archerwind_maxcol);
			
			index = (int)EHeroAnim.Jump;
			delay = 0.5f;
			m_apAnimations[index] = new CTextureAnimation();
			m_apAnimations[index].CreateAnimation(content.GetGenericAnimation(EHero.HERO_WIND, EHeroAnim.Jump), archerwind_maxcol * 2 + 0, delay, archerwind_maxcol - 1);
			
			index = (int)EHeroAnim.Jump_Static;
			delay = 0.4f;
			m_apAnimations[index] = new CTextureAnimation();
			m_apAnimations[index].CreateAnimation(content.GetGenericAnimation(EHero.HERO_WIND, EHeroAnim.Jump_Static), archerwind_maxcol * 1 + 2, delay, archerwind_maxcol - 2);

			index = (int)EHeroAnim.Land;
			delay = 0.5f;
			m_apAnimations[index] = new CTextureAnimation();
			m_apAnimations[index].CreateAnimation(content.GetGenericAnimation(EHero.HERO_WIND, EHeroAnim.Land), archerwind_maxcol * 1 + 4, delay, archerwind_maxcol - 1);
			
			index = (int)EHeroAnim.Move;
			delay = 0.5f;
			m_apAnimations[index] = new CTextureAnimation();
			m_apAnimations[index].CreateAnimation(content.GetGenericAnimation(EHero.HERO_WIND, EHeroAnim.Move), archerwind_maxcol * 3 + 3, delay, archerwind_maxcol);
			
			index = (int)EHeroAnim.UsePower;
			delay = 0.4f;
			m_apAnimations[index] = new CTextureAnimation();
			m_apAnimations[index].CreateAnimation(content.GetGenericAnimation(EHero.HERO_WIND, EHeroAnim.UsePower), archerwind_maxcol * 1 + 3, delay, archerwind_maxcol - 2);

			index = (int)EHeroAnim.Stoned;
			delay = 1.0f;
			m_apAnimations[index] = new CTextureAnimation();
			m_apAnimations[index].CreateAnimation(content.GetGenericAnimation(EHero.HERO_WIND, EHeroAnim.Stoned), archerwind_maxcol * 4 + 3, delay, archerwind_maxcol);

			index = (int)EHeroAnim.WinPoint;
			delay = 1.0f;
			m_apAnimations[index] = new CTextureAnimation();
			m_apAnimations[index].CreateAnimation(content.GetGenericAnimation(EHero.HERO_WIND, EHeroAnim.WinPoint), 4 * archerwind_maxcol + 2, delay, archerwind_maxcol);

			index = (int)EHeroAnim.LosePoint;
			delay = 1.0f;
			m_apAnimations[index] = new CTextureAnimation();
			// Unlike most entries, the last argument is a fixed 6 rather than derived from the
			// column count; 6*5 = 30.
			m_apAnimations[index].CreateAnimation(content.GetGenericAnimation(EHero.HERO_WIND, EHeroAnim.LosePoint), 6 * archerwind_maxcol, delay, 6);
			
			index = (int)EHeroAnim.Victory;
			delay = 1.0f;
			m_apAnimations[index] = new CTextureAnimation();
			m_apAnimations[index].CreateAnimation(content.GetGenericAnimation(EHero.HERO_WIND, EHeroAnim.Victory), 4 * archerwind_maxcol + 3, delay, archerwind_maxcol);
			
			index = (int)EHeroAnim.Defeat;
			delay = 1.4f;
			m_apAnimations[index] = new CTextureAnimation();
			m_apAnimations[index].CreateAnimation(content.GetGenericAnimation(EHero.HERO_WIND, EHeroAnim.Defeat), 6 * archerwind_maxcol, delay, 6);
			
			index = (int)EHeroAnim.Static_Alt;
			delay = 2.0f;
			m_apAnimations[index] = new CTextureAnimation();
			// 9*5+2 = 47, with 7 as the last argument.
			m_apAnimations[index].CreateAnimation(content.GetGenericAnimation(EHero.HERO_WIND, EHeroAnim.Static_Alt), 9 * archerwind_maxcol + 2, delay, 7);
		}
		
		#endregion
		
		#region Access
		
		public override EPower GetPower()
		{
			return EPower.Wind;
		}
		
		public override void Draw()
		{
			base.Draw();
		}
		
		#endregion
		
		#region Reinit
		
		public override void ReInit()
		{
			base.ReInit();
			
			m_Round.m_v2Position = m_v2Position;
			// Zero move, so no displacement from before the reset carries into the next collision
			// pass.
			m_Round.SetMove(Vector2.Zero);
		}
		
		#endregion

		#region Movement

		/// <summary>
		/// An accumulator drives fixed 0.005 s steps and carries any remainder to the next frame.
		/// For example, a 0.012 s frame runs two steps and keeps 0.002. In each step the jump is
		/// applied first, then force changes velocity, then the new velocity moves the position.
		/// </summary>
		protected override void ComputeNewPosition(CTimeManager a_Time)
		{
			base.ComputeNewPosition(a_Time);
			
			float delta = a_Time.m_fDeltaTime;
			
			// Acceleration management
			m_fDynamicDeltaTime += delta;
			while (m_fDynamicDeltaTime >= 0.005f)
			{
				m_fDynamicDeltaTime -= 0.005f;
				
				if (m_bJump == true)
				{
					MakeJump(0.005f);
				}
				
				Vector2 v2Force = ComputeForce();
				
				// Acceleration
				m_v2Velocity += v2Force * 0.005f;
				
				// Movement
				Vector2 v2Move = m_v2Velocity * 0.005f;
				Vector2 v2NewPos = m_v2Position + v2Move;
				m_v2Position = v2NewPos;
			}
		}

		#endregion
		
		public override void Update(CTimeManager a_Time)
		{
			base.Update(a_Time);
			
			// While the power is active and the point has not ended, the state is forced to
			// UsePower every frame. Otherwise UsePower falls back to Static. These writes set the
			// field directly, so SetState's wind-stopping branch does not run for them.
			if (m_bPowerLaunched == true && CGame.m_GameMgr.IsEndOfPoint() == false)
			{
				m_eState = EHeroState.UsePower;
			}
			else
			{
				if (m_eState == EHeroState.UsePower)
				{
					m_eState = EHeroState.Static;
				}
			}
		}

		protected override void UpdatePositionAndOrientation()
		{
			// The displacement must be taken before the form's position is overwritten. For
			// example, a form at (1,0) and a hero at (1.2,0) give a move of (0.2,0).
			m_Round.SetMove(m_v2Position - m_Round.m_v2Position);
			m_Round.m_v2Position = m_v2Position;

			base.UpdatePositionAndOrientation();
		}

		protected override void ApplyCollision(CCollisionList a_ColList, CTimeManager a_Time, bool a_bDynamic)
		{
			base.ApplyCollision(a_ColList, a_Time, a_bDynamic);
			
			// Move the hero outside the walls
			foreach (ICollision collision in a_ColList)
			{
				// Unpack collision objects
				CCollision2D colFormField2D = (CCollision2D)collision;
				CCollisionParameters collisionParam;
				colFormField2D.ComputeCollisionParameters(out collisionParam);
				CCollisionParameters2D collisionParam2D = (CCollisionParameters2D)collisionParam;
				
				// Determine who is the second colliding form
				IForm colForm1;
				if (colFormField2D.GetFormFirst() == m_Round)
		        {
		            colForm1 = colFormField2D.GetFormSecond();
		        }
		        else
		        {
		            colForm1 = colFormField2D.GetFormFirst();
		        }
				
				// Walls collision
				if (colForm1 is CRectangle || colForm1 is CLine)
				{
					// The hero is pushed out along the contact normal by the overlap depth.
					Vector2 v2Move = collisionParam2D.m_v2Normal * collisionParam2D.m_fInterpenetration;
					m_v2Position += v2Move;
					
					Vector2 v2VelAxis = v2Move;
					v2VelAxis.Normalize();
					
					// Touching the bottom form resets the jump count. A ground effect plays when
					// the vertical speed is below the threshold.
					if (colForm1 == CGame.m_BottomCollisionForm)
					{
						m_i32JumpNumber = 0;
						
						if (m_v2Velocity.Y < VERTICAL_SPEED_FOR_GROUND_CONTACT_FX)
						{
							LaunchGroundContactEffect();
						}
					}
					
					// Only the velocity component pointing into the wall is removed. For example,
					// velocity (3,-4) with axis (0,1) gives a dot of -4, leaving (3,0).
					float fDot = Vector2.Dot(m_v2Velocity, v2VelAxis);
					if (fDot < 0.0f)
					{
						m_v2Velocity -= v2VelAxis * fDot;
					}
				}
			}
		}
		
		protected override void ManagePowerGauge(CTimeManager a_Time)
		{
			base.ManagePowerGauge(a_Time);
			
			float fDeltaTime = a_Time.m_fDeltaTime;
			
			bool bTimeStopped = CGame.GetTimeStopped();
			CHero power = CGame.GetTimeStopper();
			// When the time stopper is a CHeroTime, real delta time is used, so the wind timer
			// keeps running while time is stopped.
			if (power is CHeroTime)
			{
				fDeltaTime = a_Time.m_fRealDeltaTime;
			}
			
			
			if (m_bPowerLaunched == false)
			{
				if (CanUsePower() == true)
				{
					if (GetActionButtonPressed() == true)
					{
						UsePower(true);
						StartWind();
					}
				}
			}
			else
			{
				m_fPowerTimer += fDeltaTime;
				
				// The wind ends on the first frame where the accumulated timer reaches
				// m_fPowerDuration.
				if (m_fPowerTimer >= m_fPowerDuration)
				{
					m_bPowerLaunched = false;
					StopWind();
				}
			}
		}
		
		/// <summary>
		/// A left-team hero blows toward +X (6.5, 0). Any other team value, Team.Number included,
		/// blows toward -X.
		/// </summary>
		protected void StartWind()
		{
			Vector2 a_v2Wind = Vector2.Zero;
			if (m_eHeroTeam == Team.Team_Left)
			{
				a_v2Wind.X = WIND_FORCE;
			}
			else
			{
				a_v2Wind.X = -WIND_FORCE;				
			}
			a_v2Wind.Y = 0;
			
			CGame.StartWind(a_v2Wind);
		}
		
		protected void StopWind()
		{
			CGame.StopWind();
		}
		
		public override void UsePowerOnline(bool a_bSuccess)
		{
			base.UsePowerOnline(a_bSuccess);
			// The wind starts after the base call whatever a_bSuccess holds.
			StartWind();
		}
		
		#region State

		public override void SetState(EHeroState a_eState)
		{
			if (m_eState != a_eState)
			{
				// When leaving UsePower for a different state, the launch flag is cleared and the
				// wind stopped before base.SetState runs. Setting the same state again does
				// nothing extra.
				switch (m_eState)
				{
					case EHeroState.UsePower:
						{
							m_bPowerLaunched = false;
							StopWind();
							break;
						}
				}
			}
			
			base.SetState(a_eState);
		}

		#endregion
	}
}
