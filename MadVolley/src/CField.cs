/*
 * Builds the playing field for a volley match scene. CreateField stores the graphic, effects and
 * scene managers, then calls virtual hooks that subclasses override to create the ground emitter,
 * particle emitters, renderables and song. Start shows the renderables and starts each animated
 * entry's optional animation, move and UV updaters. It also activates the emitters and plays the
 * song on repeat in place of the menu music. Update advances those updaters by the frame delta,
 * Stop hides and halts them along with the music, and Unload releases everything. CreateField must
 * run first, because it creates the lists that every other method iterates.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using SoulEngine.Core;
using SoulEngine.Graphic;
using SoulEngine.Tools;

namespace MadVolley
{ 
	/// <summary>
	/// The constants are only the defaults returned by the virtual physics getters at the end of
	/// the class, so a subclass changes a field's physics by overriding a getter.
	/// </summary>
	public class CField : IUnloadable {
		public const float DEFAULT_HERO_GRAVITY = 32.0f;
		public const float DEFAULT_BALL_GRAVITY = 13.0f;
		public const float DEFAULT_MOVE_GROUND_FRICTION = 17.0f;
		public const float DEFAULT_MOVE_GROUND_FORCE = 120.0f;
		protected CParticleEmitter m_EmitterGround;
		protected List<CParticleEmitter> m_vParticleEmitters;
		protected List<CRenderable3D> m_vStaticRenderables;
		protected List<SAnimatedRenderable> m_vAnimatedRenderables;
		protected CGraphicManager m_GraphicManager;
		protected CFXManager m_FXManager;
		protected CSceneTree m_SceneTree;
		protected Song m_Song;
		/// <summary>
		/// True only from Start playing a non-null song until the next StopMusic, so StopMusic
		/// halts the MediaPlayer only when this field started it.
		/// </summary>
		protected bool m_bSongPlaying;
		public float GetBackgroundHeight() {
			return (13.211111f);
		}
		public float GetBackgroundLength() {
			return (17.114584f);
		}
		/// <summary>
		/// The managers are stored before the hooks run because CreateSceneNode attaches nodes to
		/// m_SceneTree. The fixed order means a CreateRenderables override can rely on the emitters
		/// already existing.
		/// </summary>
		public void CreateField(CGraphicManager a_GraphicManager, CFXManager a_FXManager, CSceneTree a_SceneTree, bool a_bDisplayNet) {
			m_bSongPlaying = false;
			m_GraphicManager = a_GraphicManager;
			m_FXManager = a_FXManager;
			m_SceneTree = a_SceneTree;
			CreateEmitterGround();
			CreateParticleEmitters();
			CreateRenderables(a_bDisplayNet);
			CreateSong();
		}
		/// <summary>
		/// Only the ground emitter and each entry's animation are null-checked, since the base
		/// hooks may leave them null. The lists themselves must already exist, so CreateField has
		/// to run before this.
		/// </summary>
		public virtual void Unload() {
			if (m_EmitterGround != null) {
				m_EmitterGround.Unload();
			}
			foreach (CRenderable3D staticRenderable in m_vStaticRenderables) {
				staticRenderable.Unload();
			}
			foreach (SAnimatedRenderable animatedRenderable in m_vAnimatedRenderables) {
				animatedRenderable.m_Renderable.Unload();
				if (animatedRenderable.m_Animation != null) {
					animatedRenderable.m_Animation.Unload();
				}
			}
			foreach (CParticleEmitter particleEmitter in m_vParticleEmitters) {
				particleEmitter.Unload();
			}
		}
		/// <summary>
		/// The animation, move and UV updaters of each entry are optional and started only when
		/// present. The move updater drives the renderable's scene node, while the other two take
		/// the renderable itself.
		/// </summary>
		public virtual void Start() {
			foreach (CRenderable3D staticRenderable in m_vStaticRenderables) {
				staticRenderable.SetVisibility(true);
			}
			foreach (SAnimatedRenderable animatedRenderable in m_vAnimatedRenderables) {
				animatedRenderable.m_Renderable.SetVisibility(true);
				if (animatedRenderable.m_Animation != null) {
					animatedRenderable.m_Animation.StartAnimation(animatedRenderable.m_Renderable);
				}
				if (animatedRenderable.m_MoveUpdater != null) {
					animatedRenderable.m_MoveUpdater.StartMove(animatedRenderable.m_Renderable.GetSceneNode());
				}
				if (animatedRenderable.m_UVTransformUpdater != null) {
					animatedRenderable.m_UVTransformUpdater.StartTransform(animatedRenderable.m_Renderable);
				}
			}
			foreach (CParticleEmitter particleEmitter in m_vParticleEmitters) {
				particleEmitter.ActivateEmitter(true);
			}
			if (m_Song != null) {
				m_bSongPlaying = true;
				// The menu music is stopped before MediaPlayer.Play so the two tracks do not
				// overlap.
				CMenuSoundManager.GetInstance().StopMusic();
				MediaPlayer.Play(m_Song);
				MediaPlayer.IsRepeating = true;
			}
		}
		/// <summary>
		/// Static renderables and emitters need no per-frame work here; each present updater of an
		/// animated entry receives the same delta time.
		/// </summary>
		public virtual void Update(CTimeManager a_Time) {
			float t = a_Time.m_fDeltaTime;
			foreach (SAnimatedRenderable animatedRenderable in m_vAnimatedRenderables) {
				if (animatedRenderable.m_Animation != null) {
					animatedRenderable.m_Animation.UpdateAnimation(t);
				}
				if (animatedRenderable.m_MoveUpdater != null) {
					animatedRenderable.m_MoveUpdater.UpdateMove(t);
				}
				if (animatedRenderable.m_UVTransformUpdater != null) {
					animatedRenderable.m_UVTransformUpdater.UpdateTransform(t);
				}
			}
		}
		/// <summary>
		/// Unlike Start, this leaves the animations running and stops only the move and UV
		/// updaters, passing true to each.
		/// </summary>
		public virtual void Stop() {
			foreach (CRenderable3D staticRenderable in m_vStaticRenderables) {
				staticRenderable.SetVisibility(false);
			}
			foreach (SAnimatedRenderable animatedRenderable in m_vAnimatedRenderables) {
				animatedRenderable.m_Renderable.SetVisibility(false);
				if (animatedRenderable.m_MoveUpdater != null) {
					animatedRenderable.m_MoveUpdater.StopMove(true);
				}
				if (animatedRenderable.m_UVTransformUpdater != null) {
					animatedRenderable.m_UVTransformUpdater.StopTransform(true);
				}
			}
			foreach (CParticleEmitter particleEmitter in m_vParticleEmitters) {
				particleEmitter.ActivateEmitter(false);
			}
			StopMusic();
		}
		public void StopMusic() {
			if (m_bSongPlaying) {
				m_bSongPlaying = false;
				MediaPlayer.Stop();
			}	
		}
		/// <summary>
		/// ReInit, StartWind and StopWind have no effect in the base field until a subclass
		/// overrides them.
		/// </summary>
		public virtual void ReInit() {
		}
		/// <summary>
		/// Calling this on a field without a ground emitter does nothing, which is the base
		/// behaviour because CreateEmitterGround sets the emitter to null.
		/// </summary>
		public void ImpulseGroundParticles(Matrix a_Matrix) {
			if (m_EmitterGround != null) {
				m_EmitterGround.Impulse(a_Matrix);
			}
		}
		public virtual void StartWind(Vector2 a_v2Dir) {
		}
		public virtual void StopWind() {
		}
		protected virtual void CreateEmitterGround() {
			m_EmitterGround = null;
		}
		protected virtual void CreateParticleEmitters() {
			m_vParticleEmitters = new List<CParticleEmitter>();
		}
		/// <summary>
		/// The base field adds two static background rectangles, each one unit wide and
		/// GetBackgroundHeight tall, at x = -8.25 and x = 8.25.
		/// </summary>
		protected virtual void CreateRenderables(bool a_bDisplayNet) {
			m_vAnimatedRenderables = new List<SAnimatedRenderable>();
			m_vStaticRenderables = new List<CRenderable3D>();
			Vector3 a_v3Pos = new Vector3(-8.25f, 4.35f, 0.01f);
			// Black with alpha 100 of 255, applied through SetColor to both rectangles.
			Color color = new Color(0, 0, 0, 100);
			
			// Black Rect ***********
			CSceneNode SceneNode = CreateSceneNode(a_v3Pos);
			Texture2D a_Texture = CGraphicManager.GetInstance().GetContentManager().Load<Texture2D>("Sprites/texture_white");
			CRenderable3D Renderable = CGraphicManager.GetInstance().Create3DRectangle(1f, GetBackgroundHeight(), SceneNode,  a_Texture);
			Renderable.SetColor(color);
			Renderable.SetPriority(EGraphicPriority.Background);
			m_vStaticRenderables.Add(Renderable);
			
			// Only X changes, so the second rectangle mirrors the first across x = 0 and reuses
			// the same texture and colour.
			a_v3Pos.X = 8.25f;
			SceneNode = CreateSceneNode(a_v3Pos);
			Renderable = CGraphicManager.GetInstance().Create3DRectangle(1f, GetBackgroundHeight(), SceneNode,  a_Texture);
			Renderable.SetColor(color);
			Renderable.SetPriority(EGraphicPriority.Background);
			m_vStaticRenderables.Add(Renderable);
		}
		protected virtual void CreateSong() {
			m_Song = null;
		}
		public virtual Texture2D GetBallTexture() {
			return CGame.m_ContentManager.GetBallTexture(EBallType.Normal);
		}
		public virtual float GetBallGravity() {
			return (DEFAULT_BALL_GRAVITY);
		}
		public virtual float GetHeroGravity() {
			return (DEFAULT_HERO_GRAVITY);
		}
		public virtual float GetMoveGroundFriction() {
			return (DEFAULT_MOVE_GROUND_FRICTION);
		}
		public virtual float GetMoveGroundForce() {
			return (DEFAULT_MOVE_GROUND_FORCE);
		}
		/// <summary>
		/// Each node is reset to the identity matrix before its position is set and then attached
		/// to m_SceneTree, so this helper depends on CreateField having stored the tree.
		/// </summary>
		protected CSceneNode CreateSceneNode(Vector3 a_v3Pos) {
			CSceneNode SceneNode = new CSceneNode();
			SceneNode.SetMatrix(Matrix.Identity);
			SceneNode.SetPosition(a_v3Pos);
			m_SceneTree.AttachChild(SceneNode);
			return (SceneNode);
		}
	}
}
