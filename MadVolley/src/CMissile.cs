/*
 * Implements a gravity-driven projectile, drawn as a textured quad with a separate shadow or
 * target-marker quad, optional fire and smoke particle trails, and up to three sounds. Setters and
 * SetSceneNode come first, then Start builds the quads and registers a sleeping collision circle,
 * and only after that can particle emitters be created, since they hang under the missile's
 * renderable node. Initialize places the circle and wakes it, and SetAlive(true) starts the sounds
 * and lets Update advance the missile in fixed 0.005 s physics steps, orient its node and place
 * the shadow. MissileCollision or the too-high test ends flight through KillMissile, and Unload
 * releases everything and unregisters it.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using System;
using SoulEngine.Core;
using SoulEngine.Game;
using SoulEngine.Tools;
using SoulEngine.Services;
using SoulEngine.Graphic;

namespace MadVolley
{
	public class CMissile : IUpdatable, IObjectMovable, IUnloadable, IAudioEmitter
	{
		/// <summary>
		/// Stun points given to an enemy hero per hit; the same value is sent to the network
		/// manager when that hero is not local.
		/// </summary>
		protected const float HERO_COL_STUN = 1.0f;

		/// <summary>
		/// The collision circle holds the authoritative position; the scene node only mirrors it
		/// through UpdatePositionAndOrientation.
		/// </summary>
		protected CRound m_Round = new CRound();
		/// <summary>
		/// Copied into the circle by Start and Initialize, and used to size the quads and particles
		/// when they are created, so changing it after Start does not resize existing quads.
		/// </summary>
		protected float m_fRadius = 0.22f;
		protected Vector2 m_v2Velocity = Vector2.Zero;
		/// <summary>
		/// Stays false until SetAlive(true); while false, Update does nothing.
		/// </summary>
		protected bool m_bIsAlive;
		/// <summary>
		/// When nonzero, the sprite spins by this rate times the frame delta instead of facing its
		/// velocity.
		/// </summary>
		protected float m_fRotationSpeed;
		protected CRenderable3D m_Renderable;
		protected CParticleEmitter m_ParticlesFire;
		protected CParticleEmitter m_ParticlesSmoke;
		protected CRenderable3D m_RenderableShadow;
		/// <summary>
		/// Must be set before Start, which attaches the missile quad to it, and
		/// UpdatePositionAndOrientation writes its matrix.
		/// </summary>
		protected CSceneNode m_SceneNode;
		/// <summary>
		/// Multiplies gravity, so acceleration is -10 × mass per second; a mass of 2 falls twice as
		/// fast.
		/// </summary>
		protected float m_fMass = 1.0f;
		protected float m_fScale = 1.0f;

		protected string m_strMissilePath = "Sprites/Her_Canon/missile";
		protected string m_strFxPath = "Sprites/FX/Particle";
		/// <summary>
		/// When true and no target marker is used, Update kills the missile once it is above the
		/// screen height and above the top of the first ball.
		/// </summary>
		protected bool m_bTooHighKill = true;

		/// <summary>
		/// Chooses between a dark copy of the sprite and a target marker; read by Start and Update,
		/// so set it before Start.
		/// </summary>
		protected bool m_bTargetShadow;

		/// <summary>
		/// Holds leftover frame time smaller than one 0.005 s physics step, carried to the next
		/// Update.
		/// </summary>
		protected float m_fDynamicDeltaTime;

		protected CSoundInstance m_SoundMove;
		protected CSoundInstance m_SoundKill;
		protected CSoundInstance m_SoundFire;

		#region Get/Set
		public CSceneNode GetSceneNode() { return m_SceneNode; }
		public void SetSceneNode(CSceneNode a_SceneNode) { m_SceneNode = a_SceneNode; }
		public CRenderable3D GetRenderable() { return m_Renderable; }
		public IForm GetForm() { return m_Round; }
		public void SetTargetShadow(bool a_bVal) { m_bTargetShadow = a_bVal; }
		public void SetTooHighKill(bool a_bVal) { m_bTooHighKill = a_bVal; }
		public void SetRadius(float a_fRadius) { m_fRadius = a_fRadius; }
		public void SetRotationSpeed(float a_fSpeed) { m_fRotationSpeed = a_fSpeed; }
		public void SetScale(float a_fScale) { m_fScale = a_fScale; }
		#endregion

		/// <summary>
		/// Resets motion, creates both quads hidden, and registers the circle asleep, so an unused
		/// missile neither shows nor collides.
		/// </summary>
		public void Start()
		{
			m_fDynamicDeltaTime = 0.0f;

			m_Round.m_fRadius = m_fRadius;
			m_Round.m_v2Position.X = 0.0f;
			m_Round.m_v2Position.Y = 0.0f;

			m_v2Velocity.X = 0.0f;
			m_v2Velocity.Y = 0.0f;

			m_bIsAlive = false;

			m_Renderable = CGame.m_GraphicManager.Create3DRectangle(2.0f * m_fRadius, 2.0f * m_fRadius, m_SceneNode, m_strMissilePath);
			m_Renderable.SetVisibility(false);

			// The shadow node is attached to the scene root, not the missile node, because each
			// live Update replaces its whole matrix.
			CSceneNode l_SceneShadow = new CSceneNode();
			l_SceneShadow.SetPosition(new Vector3(0, 0, -0.09f));
			l_SceneShadow.SetScale(1.0f);
			CGame.m_SceneTree.AttachChild(l_SceneShadow);

			if (!m_bTargetShadow)
			{
				// No texture here: each Update copies the missile texture onto it, and the dark
				// translucent color makes it a silhouette.
				m_RenderableShadow = CGame.m_GraphicManager.Create3DRectangle(2.0f * m_fRadius, 2.0f * m_fRadius, l_SceneShadow, (Texture2D)null);
				m_RenderableShadow.SetPriority(EGraphicPriority.Shadow);
				m_RenderableShadow.SetColor(new Color(10, 10, 10, 75));
				m_RenderableShadow.SetVisibility(false);
			}
			else
			{
				// The target marker is twice the missile's diameter.
				m_RenderableShadow = CGame.m_GraphicManager.Create3DRectangle(4.0f * m_fRadius, 4.0f * m_fRadius, l_SceneShadow, "Sprites/FX/Target");
				m_RenderableShadow.SetPriority(EGraphicPriority.Shadow);
				m_RenderableShadow.SetVisibility(false);
			}

			// Register
			CYellowPages.GetServiceCollision().RegisterFormDynamic(m_Round);

			m_Round.SetAwake(false);
		}

		/// <summary>
		/// Requires Start first because it reparents the emitter under m_Renderable's node so the
		/// smoke follows the missile. One puff lives 0.3 s and one is added every 0.03 s; it grows
		/// from one to three diameters while fading to transparent.
		/// </summary>
		public void CreateSmokeParticle()
		{
			m_ParticlesSmoke = CGame.m_FXManager.CreateParticleEmitter(10, CGame.m_SceneTree, "Sprites/FX/Particle");
			// L'emetteur de particules sera centré sur le missile.
			m_ParticlesSmoke.SetPosition(new Vector3(0, 0, 0));

			// On associe l'emetteur de particule à l'arbre de scene.
			CGame.m_SceneTree.DetachChild(m_ParticlesSmoke.GetSceneNode());
			m_Renderable.GetSceneNode().AttachChild(m_ParticlesSmoke.GetSceneNode());


			// Parametrage de l'emetteur :
			CParticleEmitterSettings l_PES = m_ParticlesSmoke.GetSettings();
			l_PES.fMaxLife = 0.3f;		// La particule dure 0.3 secondes.
			l_PES.fMaxLifeBias = 0.0f;
			l_PES.iNbParticle = 1;		// Il y aura au maximum 1 particule a la fois.
			l_PES.fEmittionGape = 0.03f;		// On ajoute une particules toutes les 0.03 secondes.
			l_PES.cInitialColor = Color.Gray;
			l_PES.cFinalColor = Color.Gray;
			l_PES.cFinalColor.A = 0;
			l_PES.iNbParticleBias = 0;		// Il y a 0 proba qu'il y ai + de particules que l_PES.iNbParticle
			l_PES.v2InitialSize = new Vector2(2.0f * m_fRadius, 2.0f * m_fRadius);
			l_PES.v2InitialSizeBias = new Vector2(0,0);
			l_PES.v2FinalSize = new Vector2(6.0f * m_fRadius, 6.0f * m_fRadius);
			l_PES.v3EmissionBox = new Vector3(0, 0, 0);
			l_PES.v3InitialDir = new Vector3(0.0f, 0.0f, 0.0f);
			l_PES.v3InitialDirBias = new Vector3(1.0f, 0.0f, 0.0f);
			l_PES.fInitialSpeed = 0.3f;
			l_PES.fInitialSpeedBias = 0.3f;
			l_PES.bUseRealTime = false;
		}

		/// <summary>
		/// Short fire trail: each particle lives 0.1 s and shrinks from the missile's diameter to
		/// its radius, orange to red, using m_strFxPath.
		/// </summary>
		public void CreateFireParticleNormal()
		{
			m_ParticlesFire = CGame.m_FXManager.CreateParticleEmitter(10, CGame.m_SceneTree, m_strFxPath);
			// L'emetteur de particules sera centré sur le missile.
			m_ParticlesFire.SetPosition(new Vector3(0, 0, 0));

			// On associe l'emetteur de particule à l'arbre de scene.
			CGame.m_SceneTree.DetachChild(m_ParticlesFire.GetSceneNode());
			m_Renderable.GetSceneNode().AttachChild(m_ParticlesFire.GetSceneNode());


			// Parametrage de l'emetteur :
			CParticleEmitterSettings l_PES = m_ParticlesFire.GetSettings();
			l_PES = m_ParticlesFire.GetSettings();
			l_PES.fMaxLife = 0.1f;
			l_PES.fMaxLifeBias = 0.0f;
			l_PES.iNbParticle = 1;
			l_PES.fEmittionGape = 0.01f;
			l_PES.cInitialColor = Color.Orange;
			l_PES.cFinalColor = Color.Red;
			l_PES.iNbParticleBias = 0;
			l_PES.v2InitialSize = new Vector2(2.0f * m_fRadius, 2.0f * m_fRadius);
			l_PES.v2InitialSizeBias = new Vector2(0, 0);
			l_PES.v2FinalSize = new Vector2(1.0f * m_fRadius, 1.0f * m_fRadius);
			l_PES.v3EmissionBox = new Vector3(0, 0, 0);
			l_PES.bUseRealTime = false;
		}

		/// <summary>
		/// Longer fire trail with a 30-particle pool: each particle lives 0.3 s and shrinks to a
		/// quarter of its starting size.
		/// </summary>
		public void CreateFireParticleLong()
		{
			m_ParticlesFire = CGame.m_FXManager.CreateParticleEmitter(30, CGame.m_SceneTree, m_strFxPath);
			// L'emetteur de particules sera centré sur le missile.
			m_ParticlesFire.SetPosition(new Vector3(0, 0, 0));

			// On associe l'emetteur de particule à l'arbre de scene.
			CGame.m_SceneTree.DetachChild(m_ParticlesFire.GetSceneNode());
			m_Renderable.GetSceneNode().AttachChild(m_ParticlesFire.GetSceneNode());


			// Parametrage de l'emetteur :
			CParticleEmitterSettings l_PES = m_ParticlesFire.GetSettings();
			l_PES.fMaxLife = 0.3f;
			l_PES.fMaxLifeBias = 0.0f;
			l_PES.iNbParticle = 1;
			l_PES.fEmittionGape = 0.01f;
			l_PES.cInitialColor = Color.Orange;
			l_PES.cFinalColor = Color.Red;
			l_PES.iNbParticleBias = 0;
			l_PES.v2InitialSize = new Vector2(2.0f * m_fRadius, 2.0f * m_fRadius);
			l_PES.v2InitialSizeBias = new Vector2(0, 0);
			l_PES.v2FinalSize = new Vector2(0.5f * m_fRadius, 0.5f * m_fRadius);
			l_PES.v3EmissionBox = new Vector3(0, 0, 0);
			l_PES.bUseRealTime = false;
		}

		/// <summary>
		/// Each argument is an EContentSound value, or -1 for none; a null sound is skipped by
		/// every later call. The missile is the audio emitter, so the sounds follow its position.
		/// </summary>
		public void LoadSound(int a_iFire, int a_iMove, int a_iKill)
		{
			if (a_iFire != -1) m_SoundFire = new CSoundInstance(CGame.m_ContentManager.GetSound((EContentSound)a_iFire), this);
			else m_SoundFire = null;

			if (a_iMove != -1) m_SoundMove = new CSoundInstance(CGame.m_ContentManager.GetSound((EContentSound)a_iMove), this);
			else m_SoundMove = null;

			if (a_iKill != -1) m_SoundKill = new CSoundInstance(CGame.m_ContentManager.GetSound((EContentSound)a_iKill), this);
			else m_SoundKill = null;
		}

		/// <summary>
		/// Assumes Start has created both quads; also removes the circle from the collision service
		/// and the missile from the game manager's updates.
		/// </summary>
		public virtual void Unload()
		{
			if (m_SoundMove != null) m_SoundMove.Unload();
			if (m_SoundFire != null) m_SoundFire.Unload();
			if (m_SoundKill != null) m_SoundKill.Unload();

			if (m_ParticlesFire != null) m_ParticlesFire.Unload();
			if (m_ParticlesSmoke != null) m_ParticlesSmoke.Unload();

			m_Renderable.Unload();
			m_RenderableShadow.Unload();

			CServiceCollision l_ServiceCollision = CYellowPages.GetServiceCollision();
			l_ServiceCollision.UnregisterFormDynamic(m_Round);

			CGame.m_GameMgr.UnregisterUpdatable(this);
		}

		/// <summary>
		/// Emitters are re-enabled every live frame because KillMissile switches them off.
		/// </summary>
		public void Update(CTimeManager a_Time)
		{
			if (m_bIsAlive)
			{
				// The visible screen height serves as the threshold both for fading the target
				// marker and for the too-high kill.
				float l_fZFloor = CGame.GetVisibleScreenHeight();

				if (m_ParticlesFire != null) m_ParticlesFire.ActivateEmitter(true);
				if (m_ParticlesSmoke != null) m_ParticlesSmoke.ActivateEmitter(true);

				m_Renderable.SetVisibility(true);
				ChooseNewDirection(a_Time);
				ComputeNewPosition(a_Time);
				UpdatePositionAndOrientation();

				Vector3 l_vShadowPos;
				Color l_cColor;

				if (m_bTargetShadow)
				{
					l_vShadowPos = m_Renderable.GetSceneNode().GetPosition();
					l_cColor = Color.White;
					if (l_vShadowPos.Y > l_fZFloor)
					{
						// Alpha falls linearly over 5 units above the threshold: 2.5 units above
						// gives 255 − 127.5 = 127.5, stored as 127; at 5 or more it is 0.
						l_cColor.A = (byte)Math.Max(0.0f, 255.0f - (255.0f * (l_vShadowPos.Y - l_fZFloor) / 5.0f));
					}
					m_RenderableShadow.SetColor(l_cColor);
					// The marker keeps the missile's X but sits at a fixed height of 0.5 + 0.75 ×
					// radius.
					l_vShadowPos.Y = 0.5f + m_fRadius * 0.75f;
				}
				else
				{
					l_vShadowPos = CGame.ComputeShadowPos(m_Renderable.GetSceneNode().GetPosition(), m_fRadius, 0.1f);

					m_RenderableShadow.SetTexture(m_Renderable.GetTexture());
				}


				m_RenderableShadow.SetVisibility(true);
				Matrix l_mMatShadow = Matrix.Identity;
				// Up of (0.5, 0.75) with Right left at (1, 0) slants and flattens the shadow quad;
				// both axes are then scaled like the missile.
				l_mMatShadow.Up = new Vector3(0.5f, 0.75f, 0.0f);
				l_mMatShadow.Up *= m_fScale;
				l_mMatShadow.Right *= m_fScale;
				l_mMatShadow.Translation = l_vShadowPos;
				m_RenderableShadow.GetSceneNode().SetMatrix(l_mMatShadow);

				if (!m_bTargetShadow && m_bTooHighKill)
				{
					float l_fHeight = m_Round.GetPosition().Y;
					// The top of the first ball is its Y plus its radius; the missile must be
					// above both that and the screen height.
					if (l_fHeight > l_fZFloor && l_fHeight > CGame.m_aBall[0].GetPosition().Y + CGame.m_aBall[0].GetRadius())
					{
						KillMissile(true);
					}
				}
			}
		}

		/// <summary>
		/// Hides everything, puts the circle to sleep and stops the move sound; the fire sound is
		/// not stopped, and the kill sound plays only when requested and loaded.
		/// </summary>
		public void KillMissile(bool a_bPlaySound)
		{
			m_bIsAlive = false;
			m_Renderable.SetVisibility(false);
			m_RenderableShadow.SetVisibility(false);
			m_Round.SetAwake(false);

			if (m_ParticlesFire != null) m_ParticlesFire.ActivateEmitter(false);
			if (m_ParticlesSmoke != null) m_ParticlesSmoke.ActivateEmitter(false);

			if (m_SoundMove != null) m_SoundMove.Stop();

			if (m_SoundKill != null)
			{
				if (a_bPlaySound) m_SoundKill.Play();
			}
		}

		/// <summary>
		/// Any non-empty list kills the missile first, then each pair is checked for a hero form of
		/// type 2. A teammate of a hero owner is ignored; if the owner is not a hero, any hero is
		/// stunned.
		/// </summary>
		public void MissileCollision(CCollisionList a_ColList)
		{
			if (a_ColList != null && a_ColList.Count > 0)
			{
				KillMissile(true);

				CCollision2D l_Col;
				IForm l_FormCollision;
				foreach (ICollision l_Col2 in a_ColList)
				{
					l_Col = (CCollision2D)l_Col2;

					// Pair order is not fixed, so the form that is not this circle is taken as the
					// one hit.
					if (l_Col.GetFormFirst() == m_Round)
					{
						l_FormCollision = l_Col.GetFormSecond();
					}
					else
					{
						l_FormCollision = l_Col.GetFormFirst();
					}

					if (l_FormCollision.GetOwner() is CHero && l_FormCollision.GetFormType() == 2)
					{
						CHero l_Hero = (CHero)l_FormCollision.GetOwner();

						if ((GetOwner() is CHero) && l_Hero.GetRealTeam() == ((CHero)GetOwner()).GetRealTeam())
						{

						}
						else
						{
							l_Hero.AddStunPoints(HERO_COL_STUN);
							m_Round.SetAwake(false);

							// Online info
							if (!CGame.IsLocalGamer((int)l_Hero.GetHeroIndex()))
							{
								CNetworkManager l_Net = CNetworkManager.GetInstance();

								l_Net.SetAddStun(true);
								l_Net.SetStunValue((int)l_Hero.GetHeroIndex(), HERO_COL_STUN);
							}
						}
					}
				}
			}
		}

		#region IObjectManipulation
		public void Stop() { }
		public void Pause() { }
		public void Resume() { }
		#endregion

		/// <summary>
		/// Form type 8 marks the circle as a missile, and a_uiColWith selects what it collides
		/// with. The missile stays not alive until SetAlive(true), but the node is oriented at once
		/// so it starts at the spawn point.
		/// </summary>
		public void Initialize(IOwner a_Owner, Vector2 a_v2Pos, float a_fVelocityY, uint a_uiColWith)
		{
			m_Round.SetAwake(true);
			m_Round.SetOwner(a_Owner);
			m_Round.SetFormType(8);
			m_Round.SetFormCollideWithType(a_uiColWith);

			m_Round.m_fRadius = m_fRadius;
			m_Round.m_v2Position = a_v2Pos;

			m_v2Velocity.X = 0.0f;
			m_v2Velocity.Y = a_fVelocityY;

			m_bIsAlive = false;

			UpdatePositionAndOrientation();
		}

		/// <summary>
		/// Same as the other overload, but takes a full launch velocity instead of only a vertical
		/// speed.
		/// </summary>
		public void Initialize(IOwner a_Owner, Vector2 a_v2Pos, Vector2 a_v2Vel, uint a_uiColWith)
		{
			m_Round.SetAwake(true);
			m_Round.SetOwner(a_Owner);
			m_Round.SetFormType(8);
			m_Round.SetFormCollideWithType(a_uiColWith);

			m_Round.m_fRadius = m_fRadius;
			m_Round.m_v2Position = a_v2Pos;

			m_v2Velocity = a_v2Vel;

			m_bIsAlive = false;

			UpdatePositionAndOrientation();
		}

		/// <summary>
		/// Drawing is done by the renderables through the scene tree, so there is nothing to do
		/// here.
		/// </summary>
		public void Draw()
		{
			if (m_bIsAlive) { }
		}

		protected void ChooseNewDirection(CTimeManager a_Time)
		{

		}

		/// <summary>
		/// Fixed 0.005 s steps: a 0.016 s frame with an empty accumulator runs 3 steps and carries
		/// 0.001 s. Velocity is updated before position in each step.
		/// </summary>
		protected void ComputeNewPosition(CTimeManager a_Time)
		{
			float l_fDeltaTime = a_Time.m_fDeltaTime;

			m_fDynamicDeltaTime += l_fDeltaTime;

			while (m_fDynamicDeltaTime >= 0.005f)
			{
				m_fDynamicDeltaTime -= 0.005f;

				// Integration 1 : Gravity
				Vector2 l_v2Gravity = Vector2.UnitY * -10.0f * m_fMass;

				m_v2Velocity = m_v2Velocity + (l_v2Gravity * 0.005f);
				Vector2 l_v2Vel = m_v2Velocity * 0.005f;
				Vector2 l_v2Pos = m_Round.m_v2Position + l_v2Vel;
				m_Round.m_v2Position = l_v2Pos;
			}
		}

		/// <summary>
		/// Up is the unit direction of travel, and Right is Up turned clockwise, (Up.Y, −Up.X);
		/// both are scaled by m_fScale. In spin mode the current node Up is read back, so the angle
		/// accumulates between frames, using the global time manager's delta.
		/// </summary>
		protected virtual void UpdatePositionAndOrientation()
		{
			Vector2 l_v2Pos = m_Round.m_v2Position;

			Vector3 l_v3Pos = Vector3.Zero;

			l_v3Pos.X = l_v2Pos.X;
			l_v3Pos.Y = l_v2Pos.Y;
			l_v3Pos.Z = 0.0f;

			Matrix l_mMatPos = Matrix.Identity;

			Vector3 l_v3Up = Vector3.Zero;
			if (m_fRotationSpeed != 0.0f)
			{
				l_v3Up = m_SceneNode.GetMatrix().Up;
				float l_fAngle = CMathTools.GetXYAngle(l_v3Up) + m_fRotationSpeed * CGame.m_TimeManager.m_fDeltaTime;
				l_v3Up.X = (float)Math.Cos(l_fAngle);
				l_v3Up.Y = (float)Math.Sin(l_fAngle);
			}
			else
			{
				l_v3Up.X = m_v2Velocity.X;
				l_v3Up.Y = m_v2Velocity.Y;

				// Zero velocity has no direction, so the sprite points straight up instead of
				// normalizing a zero vector.
				if (l_v3Up == Vector3.Zero)
				{
					l_v3Up.X = 0.0f;
					l_v3Up.Y = 1.0f;
				}
				else
				{
					l_v3Up.Normalize();
				}
			}

			Vector3 l_v3Right = Vector3.Zero;
			l_v3Right.X = l_v3Up.Y;
			l_v3Right.Y = -l_v3Up.X;

			l_mMatPos.Up = l_v3Up * m_fScale;
			l_mMatPos.Right = l_v3Right * m_fScale;
			l_mMatPos.Translation = l_v3Pos;

			m_SceneNode.SetMatrix(l_mMatPos);
		}

		#region Evoluted Get/Set
		public Vector2 GetPosition()
		{
			return m_Round.GetPosition();
		}

		/// <summary>
		/// Moves the collision circle and the scene node together at once.
		/// </summary>
		public void SetPosition(Vector2 a_v2Pos)
		{
			m_Round.m_v2Position = a_v2Pos;
			UpdatePositionAndOrientation();
		}

		/// <summary>
		/// Also re-orients the node, since facing follows velocity when there is no spin.
		/// </summary>
		public void SetVelocity(Vector2 a_v2Pos)
		{
			m_v2Velocity = a_v2Pos;
			UpdatePositionAndOrientation();
		}

		public Vector2 GetVelocity()
		{
			return m_v2Velocity;
		}

		public bool IsAlive()
		{
			return m_bIsAlive;
		}

		/// <summary>
		/// True starts the move and fire sounds on every call; false only clears the flag, without
		/// hiding anything or stopping sounds, unlike KillMissile.
		/// </summary>
		public void SetAlive(bool a_bIsAlive)
		{
			if (a_bIsAlive)
			{
				if (m_SoundMove != null) m_SoundMove.Play();
				if (m_SoundFire != null) m_SoundFire.Play();
			}

			m_bIsAlive = a_bIsAlive;
		}

		public float GetRadius()
		{
			return m_Round.GetRadius();
		}

		public float GetMass()
		{
			return m_fMass;
		}

		public void SetMass(float a_fMass)
		{
			m_fMass = a_fMass;
		}

		public IOwner GetOwner()
		{
			return m_Round.GetOwner();
		}

		public void SetOwner(IOwner a_Owner)
		{
			m_Round.SetOwner(a_Owner);
		}

		public void SetMissilePath(string a_strMissilePath)
		{
			m_strMissilePath = a_strMissilePath;
		}

		public void SetFxPath(string a_strFxPath)
		{
			m_strFxPath = a_strFxPath;
		}

		public CParticleEmitter GetParticlesFire()
		{
			return m_ParticlesFire;
		}

		public CParticleEmitter GetParticlesSmoke()
		{
			return m_ParticlesSmoke;
		}
		#endregion
		#region IEmitter

		/// <summary>
		/// The sound source is placed at the circle's position on the Z = 0 plane.
		/// </summary>
		public Vector3 GetAudioEmitterPosition()
		{
			Vector3 l_v3Pos = Vector3.Zero;

			l_v3Pos.X = m_Round.m_v2Position.X;
			l_v3Pos.Y = m_Round.m_v2Position.Y;
			l_v3Pos.Z = 0;
			return l_v3Pos;
		}

		/// <summary>
		/// The emitter always faces +Z, with +Y as up.
		/// </summary>
		public Vector3 GetAudioEmitterAt()
		{
			Vector3 l_vAt = Vector3.Zero;

			l_vAt.X = 0;
			l_vAt.Y = 0;
			l_vAt.Z = 1;
			return l_vAt;
		}

		public Vector3 GetAudioEmitterUp()
		{
			Vector3 l_vUp = Vector3.Zero;

			l_vUp.X = 0;
			l_vUp.Y = 1;
			l_vUp.Z = 0;
			return l_vUp;
		}

		/// <summary>
		/// The reported velocity is the constant (0, 0, 1), whatever the missile's actual motion.
		/// </summary>
		public Vector3 GetAudioEmitterVelocity()
		{
			Vector3 l_vEmitter = Vector3.Zero;

			l_vEmitter.X = 0;
			l_vEmitter.Y = 0;
			l_vEmitter.Z = 1;
			return l_vEmitter;
		}
		#endregion
	}
}
