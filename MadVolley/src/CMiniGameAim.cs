/*
 * Runs a one-player aiming mini-game in which the ball is launched from the right side towards the
 * left, and hitting it back into a shrinking round target placed at random on the right scores
 * points. CreateGameMode builds the static court forms, the target's dynamic collision circle, its
 * rotating sprite, a burst particle, a sound, one hero, a beach field and a ball gauge.
 * StartMiniGame must then reset the counters before UpdateMiniGame runs. Each frame,
 * UpdateMiniGame counts down two timers, one that moves the target and one that throws the ball,
 * and spins the sprite. ManageCollision scores a hit and re-arms both timers. ReInit counts lost
 * balls until five end the game.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SoulEngine.Core;
using SoulEngine.Game;
using SoulEngine.Graphic;
using SoulEngine.Services;
using SoulEngine.Tools;

namespace MadVolley
{
	/// <summary>
	/// Implements IOwner; m_Round.SetOwner(this) ties the target circle to this object, and
	/// ManageCollision acts on the collision list it receives for that circle.
	/// </summary>
	public class CMiniGameAim : CMiniGame, IOwner
	{
		/// <summary>
		/// The game sets m_bFinished on the fifth lost ball. The gauge starts at 4 and afterwards
		/// shows 5 - 1 - lost.
		/// </summary>
		protected const int AIM_NB_MAX_BALL = 5;
		/// <summary>
		/// The first target uses this radius. Each later target is 0.05 smaller, reaching the 0.4
		/// floor after 16 steps (1.2 - 16 × 0.05).
		/// </summary>
		protected const float AIM_OBJECTIVE_RADIUS_MAX = 1.2f;
		protected const float AIM_OBJECTIVE_RADIUS_MIN = 0.4f;
		protected const float AIM_OBJECTIVE_RADIUS_STEP = 0.05f;
		/// <summary>
		/// The X range of 2 to 6.75 keeps every target centre to the right of the net at X = 0. Y
		/// runs from 2 to 7.2.
		/// </summary>
		protected const float AIM_POS_X_MIN = 2f;
		protected const float AIM_POS_X_MAX = 6.75f;
		protected const float AIM_POS_Y_MIN = 2f;
		protected const float AIM_POS_Y_MAX = 7.2f;
		/// <summary>
		/// Added to m_fCurrentAngle per unit of frame delta time. The particle rotation uses the
		/// same speed so the burst spins like the sprite.
		/// </summary>
		protected const float AIM_OBJECTIVE_ROTATION_SPEED = 2f;

		protected CRenderable3D m_Renderable;

		protected CRound m_Round;
		protected CParticleEmitter m_Particles;

		/// <summary>
		/// Countdown to the next throw; the ball is launched when it crosses zero, and a value of
		/// zero or less means no throw is pending.
		/// </summary>
		protected float m_fTrowBallTimer;
		/// <summary>
		/// Countdown to moving the target, set to 0.2 after each hit; zero means idle.
		/// </summary>
		protected float m_fNewTargetTimer;
		protected float m_fCurrentRadius;
		/// <summary>
		/// Hits since the last lost ball. Each hit scores its running count, so three hits in a row
		/// score 1 + 2 + 3 = 6.
		/// </summary>
		protected int m_iConsecutive;
		/// <summary>
		/// Becomes true only after the ball has passed left of X = ball radius since the last throw
		/// or hit. This stops the target scoring off the ball while it is still near the launch
		/// point on the right.
		/// </summary>
		protected bool m_bCanCatch;
		protected int m_iNbBallLost;
		/// <summary>
		/// Number of targets placed so far, which drives the radius shrink in
		/// ComputeRandomPosition.
		/// </summary>
		protected int m_iNbBonus;
		protected float m_fCurrentAngle;

		protected CUIIntGauge m_Gauge;

		protected CSoundInstance m_SoundBonusCatched;

		public override void CreateGameMode()
		{
			base.CreateGameMode();

			// fHeight is the net height. The net, its cap and the hero divider are all centred on
			// fMiddleX.
			float fMiddleX = 0f;
			float fHeight = 4.35f;

			// A small ball-only circle sits on top of the net at Y = 4.25, just below its top
			// edge.
			CRound tblRound = new CRound();
			tblRound.m_fRadius = 0.1f;
			tblRound.m_v2Position.X = fMiddleX;
			tblRound.m_v2Position.Y = fHeight - 0.1f;

			tblRound.SetFormType((uint)(EFormType.Wall));
			tblRound.SetFormCollideWithType((uint)EFormType.Ball);

			CYellowPages.GetServiceCollision().RegisterFormStatic(tblRound);
			m_lForms.Add(tblRound);

			//Net
			CRectangle NetRectangle = new CRectangle();
			// The net spans Y from -0.1 up to 4.25 and blocks only the ball.
			NetRectangle.m_fHeight = fHeight;
			NetRectangle.m_fWidth = 0.2f;
			NetRectangle.m_v2Position.X = fMiddleX;
			NetRectangle.m_v2Position.Y = fHeight * 0.5f - 0.1f;

			CYellowPages.GetServiceCollision().RegisterFormStatic(NetRectangle);

			NetRectangle.SetFormType((uint)(EFormType.Wall));
			NetRectangle.SetFormCollideWithType((uint)(EFormType.Ball));

			m_lForms.Add(NetRectangle);


			// Twice the net's height and centred at fHeight, so it covers Y 0 to 8.7. It blocks
			// only the hero, keeping the hero on the left while the ball can pass over the net.
			CRectangle VerticalRectangle = new CRectangle();
			VerticalRectangle.m_fHeight = 2f * fHeight;
			VerticalRectangle.m_fWidth = 0.2f;
			VerticalRectangle.m_v2Position.X = fMiddleX;
			VerticalRectangle.m_v2Position.Y = fHeight;

			CYellowPages.GetServiceCollision().RegisterFormStatic(VerticalRectangle);

			VerticalRectangle.SetFormType((uint)(EFormType.Wall));
			VerticalRectangle.SetFormCollideWithType((uint)(EFormType.Hero));

			m_lForms.Add(VerticalRectangle);


			//Ground
			CRectangle BottomCollisionForm = new CRectangle();
			// Spans Y 0 to 0.5 and X -8.75 to 8.75, and stops the ball, the hero and projectiles.
			// It is also stored in CGame.m_BottomCollisionForm.
			BottomCollisionForm.m_fHeight = 0.5f;
			BottomCollisionForm.m_fWidth = 17.5f;
			BottomCollisionForm.m_v2Position.X = fMiddleX;
			BottomCollisionForm.m_v2Position.Y = 0.25f;

			CYellowPages.GetServiceCollision().RegisterFormStatic(BottomCollisionForm);

			BottomCollisionForm.SetFormType((uint)(EFormType.Wall));
			BottomCollisionForm.SetFormCollideWithType((uint)(EFormType.Ball | EFormType.Hero | EFormType.Projectile));

			CGame.m_BottomCollisionForm = BottomCollisionForm;

			m_lForms.Add(BottomCollisionForm);


			//Walls
			CRectangle tblLeftWall = new CRectangle();
			// Side walls are 100 tall and centred at Y 50, so they cover Y 0 to 100. The ball-only
			// walls sit at ±8 (inner edge 7.75); the hero-only walls sit further out at ±8.65
			// (inner edge 8.4).
			tblLeftWall.m_fHeight = 100f;
			tblLeftWall.m_fWidth = 0.5f;
			tblLeftWall.m_v2Position.X = -8f;
			tblLeftWall.m_v2Position.Y = 50f;

			CYellowPages.GetServiceCollision().RegisterFormStatic(tblLeftWall);

			tblLeftWall.SetFormType((uint)(EFormType.Wall));
			tblLeftWall.SetFormCollideWithType((uint)(EFormType.Ball));

			m_lForms.Add(tblLeftWall);


			CRectangle tblLeftWallBis = new CRectangle();
			tblLeftWallBis.m_fHeight = 100f;
			tblLeftWallBis.m_fWidth = 0.5f;
			tblLeftWallBis.m_v2Position.X = -8.65f;
			tblLeftWallBis.m_v2Position.Y = 50f;

			CYellowPages.GetServiceCollision().RegisterFormStatic(tblLeftWallBis);

			tblLeftWallBis.SetFormType((uint)(EFormType.Wall));
			tblLeftWallBis.SetFormCollideWithType((uint)(EFormType.Hero));

			m_lForms.Add(tblLeftWallBis);


			CRectangle tblRightWall = new CRectangle();
			tblRightWall.m_fHeight = 100f;
			tblRightWall.m_fWidth = 0.5f;
			tblRightWall.m_v2Position.X = 8f;
			tblRightWall.m_v2Position.Y = 50f;

			CYellowPages.GetServiceCollision().RegisterFormStatic(tblRightWall);

			tblRightWall.SetFormType((uint)(EFormType.Wall));
			tblRightWall.SetFormCollideWithType((uint)(EFormType.Ball));

			m_lForms.Add(tblRightWall);

			CRectangle tblRightWallBis = new CRectangle();
			tblRightWallBis.m_fHeight = 100f;
			tblRightWallBis.m_fWidth = 0.5f;
			tblRightWallBis.m_v2Position.X = 8.65f;
			tblRightWallBis.m_v2Position.Y = 50f;

			CYellowPages.GetServiceCollision().RegisterFormStatic(tblRightWallBis);

			tblRightWallBis.SetFormType((uint)(EFormType.Wall));
			tblRightWallBis.SetFormCollideWithType((uint)(EFormType.Hero));
			
			m_lForms.Add(tblRightWallBis);


			//Player
			m_Round = new CRound();
			CYellowPages.GetServiceCollision().RegisterFormDynamic(m_Round);
			m_Round.SetOwner(this);
			m_Round.SetFormType((uint)EFormType.Ball);
			m_Round.SetFormCollideWithType((uint)EFormType.Ball);

			m_Round.m_fRadius = AIM_OBJECTIVE_RADIUS_MAX;

			// The sprite hangs from its own node at the origin. UpdateMiniGame scales the 2 × 2
			// quad's axes by the radius, so its width tracks 2 × radius, e.g. 2.4 at radius 1.2.
			CSceneNode parent = new CSceneNode();
			parent.SetMatrix(Matrix.Identity);
			parent.SetPosition(new Vector3(0f, 0f, 0f));
			parent.SetScale(1f);
			CGame.m_SceneTree.AttachChild(parent);

			m_Renderable = CGame.m_GraphicManager.Create3DRectangle(2f, 2f, parent, "Sprites/FX/AimBonus");
			m_Renderable.SetColor(Color.Red);
			m_Renderable.SetPriority(EGraphicPriority.Field);

			// One particle per impulse, growing from 2 × radius to 15 × radius over 0.7 s. Its
			// colour goes from red to a fully transparent GreenYellow. The sizes here are for the
			// first radius; ManageCollision rescales them per hit.
			m_Particles = CGame.m_FXManager.CreateParticleEmitter(1, CGame.m_SceneTree, "Sprites/FX/AimBonus");
			CParticleEmitterSettings settings = m_Particles.GetSettings();

			settings.cInitialColor = Color.Red;
			settings.cFinalColor = Color.GreenYellow;
			settings.cFinalColor.A = 0;
			settings.iNbParticle = 1;
			settings.fEmittionGape = 0.1f;
			settings.fMaxLife = 0.7f;
			settings.fInitialSpeed = 0f;
			settings.fInitialSpeedBias = 0f;
			settings.v3InitialAcc = new Vector3(0f, 0f, 0f);
			settings.v2InitialSize = new Vector2(2f * AIM_OBJECTIVE_RADIUS_MAX, 2f * AIM_OBJECTIVE_RADIUS_MAX);
			settings.v2FinalSize = new Vector2(15f * AIM_OBJECTIVE_RADIUS_MAX, 15f * AIM_OBJECTIVE_RADIUS_MAX);
			settings.v3EmissionBox = new Vector3(0f, 0f, 0f);
			settings.fInitialRotationSpeed = AIM_OBJECTIVE_ROTATION_SPEED;
			settings.fFinalRotationSpeed = AIM_OBJECTIVE_ROTATION_SPEED;


			m_SoundBonusCatched = new CSoundInstance(CGame.m_ContentManager.GetSound(EContentSound.Bonus), null);			


			// Only one hero is created. The field is always the beach, and the gauge reuses its
			// ball texture with 4 slots.
			CGame.GetInstance().CreateHeros(1);

			CGame.m_GameMgr.GetGameStats().Initialize();

			CField currentField = null;
			currentField = new CFieldBeach();
			currentField.CreateField(CGame.m_GraphicManager, CGame.m_FXManager, CGame.m_SceneTree, true);
			CGame.SetCurrentField(currentField);


			m_Gauge = new CUIIntGauge(currentField.GetBallTexture(), 4);
			m_Gauge.SetSize(new Vector2(0.07f, 0.07f * CGame.GetScreenRatio()));
			m_Gauge.SetPosition(new Vector2(-0.9f, 0.9f), new Vector2(0.08f, 0f));

			m_Gauge.SetVisible(true);
		}

		protected override void StartMiniGame()
		{
			base.StartMiniGame();

			// Cleared before ComputeRandomPosition, so the first target gets the full 1.2 radius
			// and the counter becomes 1.
			m_iNbBonus = 0;

			ComputeRandomPosition();

			m_iConsecutive = 0;
			// The first throw waits one second, while later throws wait 0.5 s.
			m_fTrowBallTimer = 1f;
			m_fNewTargetTimer = 0f;
			m_iNbBallLost = 0;
			// 4 equals AIM_NB_MAX_BALL - 1 - 0, the same formula ReInit uses.
			m_Gauge.SetValue(4);

			SetInitialBallPos();

			m_fCurrentAngle = 0f;
			// ComputeRandomPosition has already set this same 1.2 radius for bonus 0.
			m_fCurrentRadius = AIM_OBJECTIVE_RADIUS_MAX;
			m_Round.m_fRadius = m_fCurrentRadius;
		}

		public override void ReInit()
		{
			// Resets the ball to the launch point, breaks the hit chain, counts a lost ball and
			// schedules a throw in 0.5 s. After the first loss, for example, the gauge shows 5 - 1
			// - 1 = 3.
			CGame.m_aBall[0].ReInit();
			Vector2 TopRight = new Vector2(AIM_POS_X_MAX, 4.35f);
			CGame.m_aBall[0].SetPosition(TopRight);
			SetInitialBallPos();
			m_fTrowBallTimer = 0.5f;
			m_iConsecutive = 0;
			++m_iNbBallLost;

			if (m_iNbBallLost >= AIM_NB_MAX_BALL)
			{
				m_bFinished = true;
			}
			else
			{
				m_Gauge.SetValue(AIM_NB_MAX_BALL - 1 - m_iNbBallLost);
			}

			m_fCurrentAngle = 0f;
			// Catching stays off until the next throw has carried the ball to the left side.
			m_bCanCatch = false;
		}

		/// <summary>
		/// The launch point is the right edge of the target range at net height, (6.75, 4.35).
		/// </summary>
		protected void SetInitialBallPos()
		{
			Vector2 v2Position = new Vector2(AIM_POS_X_MAX, 4.35f);
			CGame.m_aBall[0].SetPosition(v2Position);
		}

		protected void ComputeRandomPosition()
		{
			Vector2 v2Position = Vector2.Zero;
			// Scales CRandom.GetRandom() across each range. For example, 0.5 gives X = 2 + 0.5 ×
			// 4.75 = 4.375.
			v2Position.X = AIM_POS_X_MIN + CRandom.GetRandom() * (AIM_POS_X_MAX - AIM_POS_X_MIN);
			v2Position.Y = AIM_POS_Y_MIN + CRandom.GetRandom() * (AIM_POS_Y_MAX - AIM_POS_Y_MIN);
			m_Round.m_v2Position = v2Position;

			// Wakes the circle again after ManageCollision put it to sleep on a hit.
			m_Round.SetAwake(true);

			Vector3 v3Pos = Vector3.Zero;
			v3Pos.X = v2Position.X;
			v3Pos.Y = v2Position.Y;
			v3Pos.Z = 0f;
			m_Renderable.GetSceneNode().SetPosition(v3Pos);

			// Uses the count before incrementing it. For example, the fourth target (m_iNbBonus =
			// 3) gets 1.2 - 0.15 = 1.05.
			m_fCurrentRadius = AIM_OBJECTIVE_RADIUS_MAX - (m_iNbBonus * AIM_OBJECTIVE_RADIUS_STEP);
			if (m_fCurrentRadius < AIM_OBJECTIVE_RADIUS_MIN)
			{
				m_fCurrentRadius = AIM_OBJECTIVE_RADIUS_MIN;
			}
			++m_iNbBonus;
			m_Round.m_fRadius = m_fCurrentRadius;

			// Clears any motion so the dynamic circle stays where it was placed.
			m_Round.m_v2Move = Vector2.Zero;
		}

		protected override void UpdateMiniGame(CTimeManager a_Time)
		{
			base.UpdateMiniGame(a_Time);

			// The target moves 0.2 s after a hit. The ball is thrown at 0.5 s, and only then does
			// TrowBall show the sprite, so the jump happens while it is hidden.
			if (m_fNewTargetTimer > 0f)
			{
				m_fNewTargetTimer -= a_Time.m_fDeltaTime;
				if (m_fNewTargetTimer <= 0f)
				{
					ComputeRandomPosition();

					m_fNewTargetTimer = 0f;
				}
			}

			if (m_fTrowBallTimer > 0f)
			{
				m_fTrowBallTimer -= a_Time.m_fDeltaTime;
				if (m_fTrowBallTimer <= 0f)
				{
					TrowBall();
				}
			}

			//Enable catch if ball first go to Left
			if (!m_bCanCatch)
			{
				if (CGame.m_aBall[0].GetPosition().X < CGame.m_aBall[0].GetRadius())
				{
					m_bCanCatch = true;
				}
			}

			m_Gauge.Update(a_Time.m_fDeltaTime);

			m_fCurrentAngle += AIM_OBJECTIVE_ROTATION_SPEED * CGame.m_TimeManager.m_fDeltaTime;

			// Builds a rotation basis: Up is Right turned 90° as (-y, x), and both are scaled by
			// the radius so the sprite spins at the target's size. Translation keeps the position
			// that ComputeRandomPosition set.
			Vector3 v3Right = CMathTools.GetXYVector(m_fCurrentAngle);
			Vector3 v3Up = Vector3.Zero;
			v3Up.X = -v3Right.Y;
			v3Up.Y = v3Right.X;
			v3Up.Z = v3Right.Z;

			Matrix matAim = Matrix.Identity;
			matAim.Right = v3Right * m_fCurrentRadius;
			matAim.Up = v3Up * m_fCurrentRadius;
			matAim.Translation = m_Renderable.GetSceneNode().GetPosition();
			m_Renderable.GetSceneNode().SetMatrix(matAim);
		}		

		public void ManageCollision(CCollisionList a_ColList, bool a_bDynamic)
		{
			// Scores only for a dynamic contact while catching is allowed and the point is not
			// ending. The other checks keep a single pass from scoring twice.
			if ((a_bDynamic) && (a_ColList.Count > 0) && (m_bCanCatch) && (!CGame.m_GameMgr.IsEndOfPoint()))
			{
				++m_iConsecutive;
				m_iPoints += m_iConsecutive;

				// Sleeps the circle so the ball cannot hit it again before it moves.
				m_Round.SetAwake(false);

				CParticleEmitterSettings settings = m_Particles.GetSettings();
				settings.v2InitialSize = new Vector2(2f * m_fCurrentRadius, 2f * m_fCurrentRadius);
				settings.v2FinalSize = new Vector2(15f * m_fCurrentRadius, 15f * m_fCurrentRadius);


				// The world matrix axes carry the radius scale from UpdateMiniGame. Normalising
				// them leaves only orientation and position, because the particle sizes above
				// already include the radius.
				Matrix matBonus = m_Renderable.GetSceneNode().GetMatrixWorld();
				Vector3 v3Vecteur;
				v3Vecteur = matBonus.Left;
				matBonus.Left = Vector3.Normalize(v3Vecteur);
				v3Vecteur = matBonus.Up;
				matBonus.Up = Vector3.Normalize(v3Vecteur);
				v3Vecteur = matBonus.Forward;
				matBonus.Forward = Vector3.Normalize(v3Vecteur);

				m_Particles.Impulse(matBonus);

				m_fNewTargetTimer = 0.2f;

				// The ball returns to the launch point at once and is thrown again after the 0.5 s
				// timer.
				CGame.m_aBall[0].ReInit();
				SetInitialBallPos();

				//Hide AimBonus
				m_Renderable.SetVisibility(false);

				//Trow back the ball
				m_fTrowBallTimer = 0.5f;

				m_SoundBonusCatched.Play();

				m_bCanCatch = false;
			}
		}

		protected void TrowBall()
		{
			CBall ball = CGame.m_aBall[0];
			// Launches up and to the left from the launch point. Catching is cleared so it only
			// re-enables once the ball has crossed left.
			Vector2 v2Velocity = new Vector2(-8f, 10f);

			ball.SetLaunched(true);
			ball.SetVelocity(v2Velocity);

			m_bCanCatch = false;

			CGame.m_GameMgr.ResetBallCollision();

			//Reshow AimBonus
			m_Renderable.SetVisibility(true);
		}

		public override void Unload()
		{
			base.Unload();

			// Releases what CreateGameMode made for this game and removes the target circle from
			// the dynamic collision list.
			m_SoundBonusCatched.Unload();
			m_Gauge.Unload();
			m_Particles.Unload();
			CYellowPages.GetServiceCollision().UnregisterFormDynamic(m_Round);
			m_Renderable.Unload();
		}

		public override void ShowGame()
		{
			base.ShowGame();

			// The gauge's visibility follows the game's show and hide calls.
			m_Gauge.SetVisible(true);
		}

		public override void HideGame()
		{
			base.HideGame();

			m_Gauge.SetVisible(false);
		}

		public override bool NeedEndOfPointFade()
		{
			// Fades for 0 to 3 lost balls and skips the fade from 4 on, when the gauge reads 5 - 1
			// - 4 = 0.
			return (m_iNbBallLost < AIM_NB_MAX_BALL - 1);
		}
	}
}
