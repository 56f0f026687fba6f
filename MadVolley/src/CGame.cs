/*
 * Hosts the whole volleyball game: the constructor sets up graphics, falling back to no
 * multisampling when the device refuses it, and LoadContent loads fonts, the camera, gauges, fade
 * and wind effects before starting a thread that loads the rest of the content. Each Update runs
 * the network, time, input, camera and menu state machine, and only while the menu is in its game
 * state does it advance effects, game objects, tornado, camera traveling, collisions, scene nodes
 * and power gauges. Heroes, ball, field, game mode, wind count and time scale are shared static
 * state. InitializeHeroIndexes picks the hero types that CreateHeros then reads, ReInit restarts a
 * rally, and ResetGame tears everything down and unloads level content.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;

using SoulEngine.Services;
using SoulEngine.Tools;
using SoulEngine.Game;
using SoulEngine.Core;
using SoulEngine.Graphic;

namespace MadVolley
{
	/// <summary>
	/// This is the main type for your game
	/// </summary>
	public class CGame : Game
	{
		#region Constants
		public const float CONST_DELTA_TIME = 0.005f;
		/// <summary>
		/// 2 × 4.35 = 8.7; half of it, 4.35, is the height the camera looks at and the wind emitter
		/// sits at.
		/// </summary>
		public const float FIELD_HEIGHT = 2.0f * 4.35f;
		public const float FIELD_LENGTH = 15.5f;
		/// <summary>
		/// Base height of shadows in ComputeShadowPos, before the radius term is added.
		/// </summary>
		public const float MIN_HEIGHT = 0.5f;
		public const float TWOD_TO_THREED_COEF = 0.008056f;
		/// <summary>
		/// Camera distance for a 16:9 screen; GetCameraDist scales it for other aspect ratios.
		/// </summary>
		public const float CAMERA_DIST = 11.2f;
		/// <summary>
		/// Fade, static and fade-in lengths, in that order, passed to CreateFadeOut in LoadContent.
		/// </summary>
		public const float FADEOUT_FADE_DUR = 0.1f;
		public const float FADEOUT_STATIC_DUR = 0.0f;
		public const float FADEOUT_IN_DUR = 0.1f;
		public const float FADEOUT_TOTAL_DUR = 0.1f;
		/// <summary>
		/// Sizes the team and gauge arrays and bounds the hero slot loops; slots 0 and 1 are the
		/// left side, 2 and 3 the right.
		/// </summary>
		public const int NB_MAX_HERO = 4;
		public const int NB_MAX_BALL = 3;
		#endregion
		#region Static Variables
		public static CTimeManager m_TimeManager = new CTimeManager();
		public static CInputManager m_InputManager = new CInputManager();
        public static CContentManager m_ContentManager = new CContentManager();
		public static CGraphicManager m_GraphicManager = null;
		public static CFXManager m_FXManager = null;
		static GraphicsDeviceManager m_GraphicsDeviceMgr;
		public static ELocLanguage m_eLanguage = ELocLanguage.English;
		/// <summary>
		/// Net count of StartWind calls minus StopWind calls: the step to 1 starts the wind, a
		/// later start with a different direction launches the tornado, and the step back to 0
		/// stops everything.
		/// </summary>
		protected static int m_iNbWindStarted = 0;

		// Nodes
		public static CSceneTree m_SceneTree = new CSceneTree();

		// Heros
		public static List<CHero> m_lHero = new List<CHero>();
		/// <summary>
		/// Hero type per slot, filled by the constructor and InitializeHeroIndexes and read by
		/// CreateHeros and GetHeroType; only the first NB_MAX_HERO entries are written here.
		/// </summary>
		public static EHero[] m_aeHeroIndex = new EHero[16];
		/// <summary>
		/// In the QUICK, CLASSIC and XBOX_LIVE modes CreateHeros replaces the team it gave each
		/// hero with the entry for that slot.
		/// </summary>
		public static Team[] m_aeTeam = new Team[NB_MAX_HERO];
		public static int[] m_ai32TournamentTeam = new int[16];
		/// <summary>
		/// Four entries, created in Initialize; AllClientOk and IsLocalGamer index them by player.
		/// </summary>
		public static CClientState[] m_aClientState = new CClientState[4];
		public static CServerState m_ServerState = new CServerState();

		// Multiplayer
		public static List<string> m_lPlayerName = new List<string>();

		// Ball
		public static CField m_CurrentField;
		public static IGameMode m_CurrentGameMode;
		/// <summary>
		/// Room for NB_MAX_BALL balls, but this class creates, moves and unloads only slot 0, and
		/// the wind and tornado code expects it to be non-null.
		/// </summary>
		public static CBall[] m_aBall = new CBall[NB_MAX_BALL];
		public static CText2DManager m_Text2DManager = null;

		// Tornado
		protected static CTornado m_Tornado;
		/// <summary>
		/// Recomputed from the total time on every frame the tornado is launched.
		/// </summary>
		protected static Vector3 m_v3TornadoPos = Vector3.Zero;

		// Wind
		protected static CParticleEmitter m_ParticleWind = null;
		protected static CSoundInstance m_SoundWind = null;
		#endregion

		#region Instance Variables
		public static CBVGameManager m_GameMgr;
		public static IForm m_BottomCollisionForm;
		/// <summary>
		/// Left-team heroes use slots 0 and 1 (left column), right-team heroes slots 2 and 3 (right
		/// column).
		/// </summary>
		private CUIGauge[] m_aGauge = new CUIGauge[NB_MAX_HERO];
		#endregion

		#region Static Methods
		/// <summary>
		/// Set by the constructor, so GetInstance returns the running game rather than making a new
		/// one.
		/// </summary>
		public static CGame m_Instance;
		public static CMenuStateMachine m_StateMachine = null;

		/// <summary>
		/// Number of human players: hero slot i is AI when this value is at most i, so with 2
		/// players slots 0 and 1 are human and slots 2 and 3 AI.
		/// </summary>
		public static uint m_ui32NbPlayers = 1;

		public static CFadeFx m_FadeOut;

		/// <summary>
		/// Hero that stopped time; while it is set, StopTime from any other hero is ignored and
		/// only this hero can undo it.
		/// </summary>
		public static CHero m_TimeStopper;

		/// <summary>
		/// Gameplay time scale set by StopTime, UnstopTime and SetTimeScale; traveling slow-motion
		/// lowers the time manager's scale only below this value and puts this value back when it
		/// ends.
		/// </summary>
		public static float m_fCurrentTimeScale;

		public static CQuakeCamera m_QuakeCamera;

		public static CTravelingCpnt m_TravelingCpnt;

		/// <summary>
		/// Source of the traveling target, asked for its position on every frame of the traveling.
		/// </summary>
		public static ITravelingStarter m_TravelingLauncher;
		/// <summary>
		/// Cooldown set to 3 seconds when traveling starts; it counts down by real time only while
		/// no traveling runs, and a new one may start once it reaches 0.
		/// </summary>
		public static float m_fTravelingTimer;

		/// <summary>
		/// Separate content manager rooted at "ContentField", so ResetGame can unload level assets
		/// without touching the main Content.
		/// </summary>
		public static ContentManager m_LevelContent;

		public static CAIManager m_AIManager = new CAIManager();

		public static float m_fPlayingTime = 0.0f;
		/// <summary>
		/// Set by CreateHeros and cleared by ResetGame, marking that created game objects wait to
		/// be torn down.
		/// </summary>
		public static bool m_bNeedGameReset = true;
		#endregion

		/// <summary>
		/// Attribute ids from SDL's SDL_GLattr enumeration, passed to SDL_GL_SetAttribute in the
		/// multisampling fallback.
		/// </summary>
		private const int SDL_GL_MULTISAMPLEBUFFERS = 13;
		private const int SDL_GL_MULTISAMPLESAMPLES = 14;
		/// <summary>
		/// Calls SDL2 directly through its Linux shared library to clear the multisample request
		/// that the graphics back end left set.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("libSDL2-2.0.so.0")]
		private static extern int SDL_GL_SetAttribute(int a_iAttribute, int a_iValue);

		#region Constructor
		public CGame()
		{
			Content.RootDirectory = "Content";
			m_LevelContent = new ContentManager(Content.ServiceProvider, "ContentField");

			// Stored before any manager is built so GetInstance, if called during construction,
			// returns this object.
			m_Instance = this;

			m_GameMgr = new CBVGameManager();

			m_GraphicManager = CGraphicManager.GetInstance();
			m_FXManager = CFXManager.GetInstance();

			m_GraphicManager.InitializeGraphicManager(this);
			m_GraphicsDeviceMgr = m_GraphicManager.GetGraphicsDeviceManager();

			// The back buffer takes the window's current client size, which GetScreenRatio,
			// GetCameraDist and GetVisibleScreenHeight later read back.
			m_GraphicsDeviceMgr.PreferredBackBufferWidth = this.Window.ClientBounds.Width;
			m_GraphicsDeviceMgr.PreferredBackBufferHeight = this.Window.ClientBounds.Height;
			m_GraphicsDeviceMgr.SynchronizeWithVerticalRetrace = true;
			m_GraphicsDeviceMgr.PreferMultiSampling = true;
			try
			{
				// Throws NoSuitableGraphicsDeviceException when the device cannot give the
				// requested settings, mainly multisampling.
				m_GraphicsDeviceMgr.ApplyChanges();
			}
			catch (NoSuitableGraphicsDeviceException)
			{
				// Multisampling is only a preference: without it on this device, start without it.
				// SDL keeps the multisample request of the failed try, and the window its visual,
				// unless the request is cleared and the window made again.
				SDL_GL_SetAttribute(SDL_GL_MULTISAMPLEBUFFERS, 0);
				SDL_GL_SetAttribute(SDL_GL_MULTISAMPLESAMPLES, 0);
				// CreateWindow is not public, so it is found by reflection and invoked on the
				// window object; if the window type has no such method, GetMethod returns null and
				// the Invoke call throws.
				Window.GetType().GetMethod("CreateWindow", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(Window, null);
				// Second attempt without multisampling; if this ApplyChanges throws as well, the
				// exception leaves the constructor.
				m_GraphicsDeviceMgr.PreferMultiSampling = false;
				m_GraphicsDeviceMgr.ApplyChanges();
			}

			// Update runs at the fixed target rate and is not tied to the draw rate.
			this.IsFixedTimeStep = true;

			for (uint i = 0, iNbHero = NB_MAX_HERO; i < iNbHero; ++i)
			{
				m_aeHeroIndex[i] = EHero.HERO_BLOBBY;
			}

			m_TimeStopper = null;

            // The language follows the current culture's three-letter ISO code: fr-FR or fr-CA
            // both give "fra" and choose French, and every other culture chooses English.
            if (System.Globalization.CultureInfo.CurrentCulture.ThreeLetterISOLanguageName == "fra")
            {
                m_eLanguage = ELocLanguage.French;
            }
            else
            {
                m_eLanguage = ELocLanguage.English;
            }
            
            CProfileManager.Initialize();
            m_StateMachine = new CMenuStateMachine();
        }
		#endregion

		#region Overriden functions
		/// <summary>
		/// Allows the game to perform any initialization it needs to before starting to run.
		/// This is where it can query for any required services and load any non-graphic
		/// related content.  Calling base.Initialize will enumerate through any components
		/// and initialize them as well.
		/// </summary>
		protected override void Initialize()
		{
			m_GraphicManager.CreateBatch();

            // Registered with the game manager so the AI is updated with the other game objects
            // during gameplay.
            m_GameMgr.RegisterUpdatable(m_AIManager);

			m_aBall[0] = null;
			
			m_QuakeCamera = new CQuakeCamera();
			m_TravelingCpnt = new CTravelingCpnt();
			m_fTravelingTimer = 0.0f;

            CYellowPages.GetServiceAudio().Initialize();
            CProfileManager.UpdatePresenceMode(PresenceMode.StartingGame);
			
			// Must run before AllClientOk or IsLocalGamer read these entries.
			for (int i = 0; i < 4; ++i) { m_aClientState[i] = new CClientState(); }

            base.Initialize();
		}

		/// <summary>
		/// LoadContent will be called once per game and is the place to load
		/// all of your content.
		/// </summary>
		protected override void LoadContent()
		{
			m_GraphicManager.CreateEffects();
			
			m_Text2DManager = CText2DManager.GetInstance();

			int iNbFonts = 4;
			String[] strFilenames = new String[iNbFonts];
			strFilenames[0] = "Font/font";
			strFilenames[1] = "Font/arial";
			strFilenames[2] = "Font/font_score";
			strFilenames[3] = "Font/font_title";
			m_Text2DManager.LoadFonts(m_GraphicManager.GetSpriteBatch(), Content, iNbFonts, strFilenames);

			// Camera sits at the field's mid-height, 4.35, pulled back by GetCameraDist, and looks
			// straight at the field centre with Y up.
			CYellowPages.GetServiceCamera().SetCameraViewMatrix(Matrix.CreateLookAt(new Vector3(0.0f, FIELD_HEIGHT / 2.0f, GetCameraDist()),
																		 new Vector3(0.0f, FIELD_HEIGHT / 2.0f, 0.0f),
																		 Vector3.Up));

			// 45-degree vertical field of view using the real viewport aspect ratio, with near and
			// far planes at 1 and 1000.
			CYellowPages.GetServiceCamera().SetCameraProjectionMatrix(Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45.0f),
																				 m_GraphicsDeviceMgr.GraphicsDevice.Viewport.AspectRatio,
																				 1.0f, 1000.0f));

			CYellowPages.CreatePrimitveBatch(m_GraphicsDeviceMgr.GraphicsDevice);

			// Listener stands at the field centre, one unit in front of it, so sounds pan relative
			// to the middle of the field.
			CYellowPages.GetServiceAudio().SetListenerPos(new Vector3(0.0f, FIELD_HEIGHT / 2.0f, 1.0f));

			m_ContentManager.LoadMenuSounds();

			m_TimeManager.Start();
			m_GameMgr.Start();

			CYellowPages.GetServiceCamera().Start();

			Texture2D texGaugeBack = m_GraphicManager.GetContentManager().Load<Texture2D>("Sprites/Interface/gauge_back");
			Texture2D texGaugeFront = m_GraphicManager.GetContentManager().Load<Texture2D>("Sprites/Interface/gauge_front");
			Texture2D texGaugeStunned = m_GraphicManager.GetContentManager().Load<Texture2D>("Sprites/Interface/gauge_full");
			// Positions in screen units: the top row is at y 0.9 and the row below at 0.75;
			// left-side gauges at x -0.7, right-side at 0.7, matching the team split used in
			// Update.
			for (int i = 0; i < NB_MAX_HERO; ++i)
			{
				m_aGauge[i] = new CUIGauge(texGaugeBack, texGaugeFront, null, texGaugeStunned);
				m_aGauge[i].SetSize(new Vector2(0.45f, 0.15f));

				Vector2 vPosition;
				if (i == 0)
					vPosition = new Vector2(-0.7f, 0.9f);
				else if (i == 1)
					vPosition = new Vector2(-0.7f, 0.75f);
				else if (i == 2)
					vPosition = new Vector2(0.7f, 0.9f);
				else
					vPosition = new Vector2(0.7f, 0.75f);

				m_aGauge[i].SetPosition(vPosition);

			}

			// Initialize menu state machine
			m_StateMachine.Initialize();

			// Fades over 0.1 s, holds for 0 s and fades in over 0.1 s using a white texture tinted
			// between these two colours.
			Color cColStart = Color.Black;
			Color cColEnd = Color.Transparent;
			m_FadeOut = new CFadeFx();
			m_FadeOut.CreateFadeOut(FADEOUT_FADE_DUR,
									FADEOUT_STATIC_DUR,
									FADEOUT_IN_DUR,
									"Sprites/texture_white",
									cColEnd,
									cColStart);

			m_Tornado = new CTornado();
			m_Tornado.Initialize(m_SceneTree, "Sprites/FX/Tornado", "Sprites/FX/TornadoFront");

			// Wind particles start at the field centre; StartWind later moves the emitter to the
			// side the wind blows from.
			m_ParticleWind = m_FXManager.CreateParticleEmitter(8, m_SceneTree, "Sprites/FX/Wind");
			m_ParticleWind.SetPosition(new Vector3(0.0f, FIELD_HEIGHT / 2.0f, 0.0f));
			CParticleEmitterSettings pEmitterSetts = m_ParticleWind.GetSettings();
			// Each particle lives 2 seconds and goes from opaque white to fully transparent at a
			// constant size of 10.
			pEmitterSetts.fMaxLife = 2.0f;
			pEmitterSetts.fEmittionGape = 0.25f;
			pEmitterSetts.cInitialColor = Color.White;
			pEmitterSetts.cFinalColor = new Color(255, 255, 255, 0);
			pEmitterSetts.iNbParticle = 1;
			pEmitterSetts.iNbParticleBias = 0;
			pEmitterSetts.v2InitialSize = new Vector2(10,10);
			pEmitterSetts.v2InitialSizeBias = new Vector2(0,0);
			pEmitterSetts.v2FinalSize = new Vector2(10, 10);
			// Emission box is a tenth of the field: 15.5 / 10 = 1.55 wide and 8.7 / 10 = 0.87
			// high, flat in Z.
			pEmitterSetts.v3EmissionBox = new Vector3(FIELD_LENGTH / 10.0f, FIELD_HEIGHT / 10.0f, 0);

			m_SoundWind = new CSoundInstance(CGame.m_ContentManager.GetSound(EContentSound.Wind), null);

			// The rest of the content loads on a new thread, so LoadContent returns without
			// waiting for it; the thread is a foreground thread, so the process does not exit
			// while it still runs.
			ThreadStart newThread = new ThreadStart(() => { CGame.m_ContentManager.LoadContent(); } );

			// Create a thread
			Thread runThread = new Thread(newThread);

			// Start the thread
			runThread.Start();

			base.LoadContent();
		}

		/// <summary>
		/// UnloadContent will be called once per game and is the place to unload
		/// all content.
		/// </summary>
		protected override void UnloadContent()
		{
			base.UnloadContent();
		}

		/// <summary>
		/// Allows the game to run logic such as updating the world,
		/// checking for collisions, gathering input, and playing audio.
		/// </summary>
		/// <param name="gameTime">Provides a snapshot of timing values.</param>
		protected override void Update(GameTime gameTime)
		{
			// The network session is updated first, and IsWorking is read again afterwards because
			// the update can end the session.
			CNetworkManager l_Network = CNetworkManager.GetInstance();
			bool l_bNetworkWorking = l_Network.IsWorking();
			if (l_bNetworkWorking)
			{
				l_Network.Update(m_TimeManager);
				l_bNetworkWorking = l_Network.IsWorking();
				
				// Stun values for all four slots are cleared after the network update on every
				// frame.
				l_Network.SetAddStun(false);
				l_Network.SetStunValue(0, 0.0f);
				l_Network.SetStunValue(1, 0.0f);
				l_Network.SetStunValue(2, 0.0f);
				l_Network.SetStunValue(3, 0.0f);
			}
			
			// Time advances before everything else so every update below in this frame reads the
			// same delta.
			m_TimeManager.Update(gameTime);

			CYellowPages.GetServiceInput().Update(gameTime);

			CYellowPages.GetServiceCamera().Update(m_TimeManager);

			m_StateMachine.Update(m_TimeManager);

            m_FadeOut.Update(m_TimeManager);
			
			// Update steam gauges.
			for (int i = 0; i < NB_MAX_HERO; ++i)
			{
				// Every gauge is hidden on each frame and only shown again below, during gameplay
				// in modes that use power.
				m_aGauge[i].SetVisible(false);
			}

            
			// Gameplay objects advance only in the game state and while the system Guide overlay
			// is hidden, so opening the Guide freezes play while menus, camera and audio keep
			// updating.
			if (m_StateMachine.GetStateCurrent() is CMenuStateGame && !Microsoft.Xna.Framework.GamerServices.Guide.IsVisible)
			{
				m_FXManager.Update(m_TimeManager);
				
				m_GameMgr.Update(m_TimeManager);

                

				// Update tornado
				UpdateTornado(m_TimeManager.m_fDeltaTime);

				// The tornado follows scaled game time, while traveling uses real time so the
				// camera keeps full speed during slow motion.
				UpdateTraveling(m_TimeManager.m_fRealDeltaTime);

                // Update all collisions.
				CYellowPages.GetServiceCollision().ComputeAllCollision();

				// Update all scenenodes.
				m_SceneTree.UpdateAllSceneNodes();

				for (int i = m_lHero.Count; i < NB_MAX_HERO; ++i)
				{
					m_aGauge[i].SetVisible(false);
				}

				// Power gauges appear in every mode except CLASSIC and MINI_GAMES; a power of 0 to
				// 100 maps to a fill of 0 to 1.
				if (m_GameMgr.GetGameConfig().GetGameModeIndex() != EGameModeIndex.GAME_MODE_CLASSIC && m_GameMgr.GetGameConfig().GetGameModeIndex() != EGameModeIndex.GAME_MODE_MINI_GAMES)
				{
					// Left-team heroes fill gauges from 0 and the others from 2, in list order; a
					// list ordered Left, Right, Left uses gauges 0, 2, 1, and at most two heroes
					// per side keeps the indices within 0 to 3.
					int iGaugeIndex = 0;
					int iGaugeIndexTeam2 = 2;
					for (int i = 0; i < m_lHero.Count; ++i)
					{
						//UpdateGauge
						if (m_lHero[i].GetRealTeam() == Team.Team_Left)
						{
							m_aGauge[iGaugeIndex].SetVisible(true);
							m_aGauge[iGaugeIndex].SetValue(m_lHero[i].GetPowerGauge() / 100.0f);
							m_aGauge[iGaugeIndex].Update(m_TimeManager.m_fRealDeltaTime);
							iGaugeIndex++;
						}
						else
						{
							m_aGauge[iGaugeIndexTeam2].SetVisible(true);
							m_aGauge[iGaugeIndexTeam2].SetValue(m_lHero[i].GetPowerGauge() / 100.0f);
							m_aGauge[iGaugeIndexTeam2].Update(m_TimeManager.m_fRealDeltaTime);
							iGaugeIndexTeam2++;
						}
					}
				}

			}

			CYellowPages.GetServiceAudio().Update(gameTime);

			base.Update(gameTime);
		}

        /// <summary>
        /// Runs only while the tornado is launched; it moves the tornado and pulls the ball toward
        /// it, and also sets the field's wind from the same vector.
        /// </summary>
        protected void UpdateTornado(float a_fdt)
        {
            if (m_Tornado.IsLaunched())
            {
                Vector3 vHeroPos = new Vector3(0.0f, 1.0f, 0.0f);
                // X sways ±4 around 0 with a period of 2 / 0.6 ≈ 3.33 s; Y drifts ±0.2 around 1
                // with a period of 10 s.
                m_v3TornadoPos.X = vHeroPos.X + 4.0f * (float)Math.Sin(0.6f * m_TimeManager.m_fTotalTime * Math.PI);
                m_v3TornadoPos.Y = vHeroPos.Y - 0.2f * (float)Math.Sin(0.2f * m_TimeManager.m_fTotalTime * Math.PI);
                m_v3TornadoPos.Z = 0.0f;

                m_Tornado.SetPosition(m_v3TornadoPos);
                m_Tornado.Update(m_TimeManager.m_fDeltaTime);

				// The pull is the vector from the ball to the point (tornado X, 6.96), with its
				// vertical part halved: ball at (0, 4.96) and tornado X at 2 give (2, 2), then (2,
				// 1).
				Vector2 a_v2WindForce = new Vector2(m_v3TornadoPos.X, 6.96f);
				a_v2WindForce -= m_aBall[0].GetPosition();
				a_v2WindForce.Y *= 0.5f;

                // Beyond a length of 0.5 the ball gets 4 times the pull and the field 2 times, so
                // (2, 1) gives the ball (8, 4); closer than that both forces are zeroed so the
                // ball is not pushed back and forth around the target.
                if (a_v2WindForce.Length() > 0.5f)
                {
					m_aBall[0].SetExternForce(a_v2WindForce * 4.0f);
					m_CurrentField.StartWind(a_v2WindForce * 2.0f);
                }
                else
                {
                    m_aBall[0].SetExternForce(Vector2.Zero); 
                    m_CurrentField.StartWind(Vector2.Zero);
                }
            }
        }

		/// <summary>
		/// Starts a camera move toward the starter's position in slow motion, unless the camera is
		/// upside down, a traveling already runs, or the cooldown has not run out.
		/// </summary>
		public static void StartTraveling(ITravelingStarter a_Starter)
		{
			Vector3 vCameraUp = CServiceCamera.GetInstance().GetCameraViewMatrix().Up;
			// Cannot execute traveling if the field is tilted
			if (vCameraUp.Y < 0.0f)
			{
				return;
			}

			if (m_fTravelingTimer <= 0.0f && !m_TravelingCpnt.GetIsStarted())
			{
				m_fTravelingTimer = 3.0f;
				m_TravelingLauncher = a_Starter;

				// The target is the negated 2D position with X clamped to ±3 and Z at -6: a
				// starter at (5, 2) gives (-3, -2, -6).
				Vector2 v2EndPosition = m_TravelingLauncher.GetTravelingEndPos();
				Vector3 v3EndPosition = Vector3.Zero;
				v3EndPosition.X = -v2EndPosition.X;
				v3EndPosition.Y = -v2EndPosition.Y;
				v3EndPosition.Z = -6.0f;
				if (v3EndPosition.X < -3.0f)
					v3EndPosition.X = -3.0f;
				else if (v3EndPosition.X > 3.0f)
					v3EndPosition.X = 3.0f;

				m_TravelingCpnt.StartTraveling(v3EndPosition, 0.2f, 0.3f, 0.4f);

				// Time is slowed to 0.2 only from a faster baseline; a slower or stopped scale,
				// such as 0 from StopTime, is kept.
				if (m_fCurrentTimeScale > 0.2f)
				{
					m_TimeManager.m_fTimeScale = 0.2f;
				}
			}
		}

		/// <summary>
		/// While a traveling runs it re-aims at the starter on every frame and eases time back up;
		/// otherwise it runs the cooldown down.
		/// </summary>
		protected void UpdateTraveling(float a_fdt)
		{
			// update cooldown
			if (m_TravelingCpnt.GetIsStarted())
			{
				// The starter is asked again on every frame, so the camera follows it with the
				// same negation and ±3 X clamp as StartTraveling.
				Vector2 v2EndPosition = m_TravelingLauncher.GetTravelingEndPos();
				Vector3 v3EndPosition = Vector3.Zero;
				v3EndPosition.X = -v2EndPosition.X;
				v3EndPosition.Y = -v2EndPosition.Y;
				v3EndPosition.Z = -6.0f;
				if (v3EndPosition.X < -3.0f)
					v3EndPosition.X = -3.0f;
				else if (v3EndPosition.X > 3.0f)
					v3EndPosition.X = 3.0f;

				m_TravelingCpnt.SetEndPos(v3EndPosition);

				// Update traveling
				if (m_TravelingCpnt.Update(a_fdt))
				{
					// A true result from the component's Update puts back the baseline scale from
					// m_fCurrentTimeScale.
					m_TimeManager.m_fTimeScale = m_fCurrentTimeScale;
				}
				else
				{
					// Scale ramps from 0.2 at time 0 to 0.6 at 0.45 and to 1.0 at 0.9, and is
					// applied only while it is below the baseline, so traveling never speeds time
					// past it.
					float fTravelingTimeScale = 0.2f + 0.8f * m_TravelingCpnt.GetCurrentTime() / 0.9f;
					if (m_fCurrentTimeScale > fTravelingTimeScale)
					{
						m_TimeManager.m_fTimeScale = fTravelingTimeScale;
					}
				}
			}
			else
			{
				// Keeps falling below zero between travelings; StartTraveling only checks that it
				// is not positive.
				m_fTravelingTimer -= a_fdt;
			}
		}

        /// <summary>
        /// Each call must be matched by a StopWind. The call that brings the count to 1 pushes the
        /// ball and the field and starts particles and sound; any later call with a direction
        /// different from the ball's current force launches the tornado instead, as when the two
        /// teams blow opposite ways.
        /// </summary>
        public static void StartWind(Vector2 a_v2Dir)
        {
            // FX : start a particle generator, set position
            m_iNbWindStarted++;
            if (m_iNbWindStarted == 1)
            {
                m_aBall[0].SetExternForce(a_v2Dir);
                m_CurrentField.StartWind(a_v2Dir);

                CParticleEmitterSettings settings = m_ParticleWind.GetSettings();
                float speed = 30;
                float acc = 0;
                // Wind toward +X comes from the left edge at x -12.75 with speed 30; any other
                // direction comes from x 12.75 with speed -30, so particles still move along the
                // shared direction (1, 0, 0) but the other way.
                if (a_v2Dir.X > 0.0f)
                {
                    m_ParticleWind.SetPosition(new Vector3(-12.75f, FIELD_HEIGHT / 2.0f, 0));
                }
                else
                {
                    m_ParticleWind.SetPosition(new Vector3(12.75f, FIELD_HEIGHT / 2.0f, 0));
                    speed = -speed;
                    acc = -acc;
                }
                settings.v3InitialDir = new Vector3(1, 0, 0);
                settings.v3InitialDirBias = new Vector3(0, 0, 0);
                settings.v3InitialAcc = new Vector3(acc, 0, 0);
                settings.fInitialSpeed = speed;
                settings.fInitialSpeedBias = 0;

                m_ParticleWind.ActivateEmitter(true);

                m_SoundWind.SetVolume(1.0f);
                m_SoundWind.Play();
            }
            else
            {
                // A second start in the same direction only raises the count; a different one
                // launches a 4-second tornado and fades the straight wind particles out over 0.5
                // s.
                if (!m_Tornado.IsLaunched() && m_aBall[0].GetExternForce() != a_v2Dir)
                {
                    m_Tornado.Launch(4.0f);

                    m_ParticleWind.TimedParticleKill(0.5f);
                    m_ParticleWind.ActivateEmitter(false);
                }
            }
        }

        /// <summary>
        /// Undoes one StartWind; when the count reaches 0 it stops sound, field wind, particles and
        /// any tornado and zeroes the ball's force. More stops than starts push the count below 0,
        /// so the next StartWind would not reach 1 and would not start the wind.
        /// </summary>
        public static void StopWind()
        {
            // FX: stop current particle generator
            m_iNbWindStarted--;
            if (m_iNbWindStarted == 0)
            {
                m_SoundWind.Stop();
                m_CurrentField.StopWind();

                m_ParticleWind.TimedParticleKill(0.5f);
                m_ParticleWind.ActivateEmitter(false);
                if (m_Tornado.IsLaunched())
                {
                    m_Tornado.Stop();
                }

                m_aBall[0].SetExternForce(Vector2.Zero);
            }
        }

		/// <summary>
		/// This is called when the game should draw itself.
		/// </summary>
		/// <param name="gameTime">Provides a snapshot of timing values.</param>
		protected override void Draw(GameTime gameTime)
		{
			// Prerender effects
			m_GraphicManager.PreRender();

			// The scene is drawn with the camera's current view and projection, then text, then
			// components through base.Draw, with PostRender closing the frame.
			m_GraphicManager.SetMatrixView(CYellowPages.GetServiceCamera().GetViewMatrix());
			m_GraphicManager.SetMatrixProjection(CYellowPages.GetServiceCamera().GetCameraProjectionMatrix());
			m_GraphicManager.Render();

			// Text rendering
			m_Text2DManager.Render();

			base.Draw(gameTime);

			// End of rendering operations
			m_GraphicManager.PostRender();
		}

		/// <summary>
		/// Reset game variables.
		/// </summary>
		public static void ResetGame()
		{
			// Tears down a match in dependency order: heroes, ball, field and game mode are
			// stopped and unloaded first, then the managers, camera, time, fade, wind and sound
			// are reset, and level content is unloaded last once nothing uses it.
			m_bNeedGameReset = false;
			// Ball, field and game mode may be null here; the wind emitter, sound and tornado must
			// exist, so LoadContent has to have run.
			for (int i = 0; i < m_lHero.Count; ++i)
			{
				m_lHero[i].Stop();
				m_lHero[i].Unload();
			}

			if (m_aBall[0] != null)
			{
				m_aBall[0].Unload();
				m_aBall[0] = null;
			}

			m_lHero.Clear();
			
			if (m_CurrentField != null)
			{
				m_CurrentField.Stop();
				m_CurrentField.Unload();
				m_CurrentField = null;
			}

			if (m_CurrentGameMode != null)
			{
				m_CurrentGameMode.Stop();
				m_CurrentGameMode.Unload();
				m_CurrentGameMode = null;
			}

			m_GameMgr.ResetGame();

            m_AIManager.Unload();
			
			m_fTravelingTimer = 0.0f;
			m_TravelingCpnt.StopTraveling();

			// Reset camera position
			CYellowPages.GetServiceCamera().SetCameraViewMatrix(Matrix.CreateLookAt(new Vector3(0.0f, FIELD_HEIGHT / 2.0f, GetCameraDist()),
															 new Vector3(0.0f, FIELD_HEIGHT / 2.0f, 0.0f),
															 Vector3.Up));

			// Restore time management
			m_TimeManager.m_fTimeScale = 1.0f;
			m_fCurrentTimeScale = 1.0f;

			m_FadeOut.Stop();

			// Reset Wind 
			m_iNbWindStarted = 0;

			m_ParticleWind.ActivateEmitter(false);
			m_ParticleWind.TimedParticleKill(0);

			m_SoundWind.Stop();
			m_Tornado.Stop();

			// Restart camera.
			CYellowPages.GetServiceCamera().Start();
            
            // Stop all sound.
            CYellowPages.GetServiceAudio().StopAllSound();

			// Frees everything loaded through the "ContentField" manager; the main Content stays
			// loaded.
			m_LevelContent.Unload();
		}

		/// <summary>
		/// Restarts play between rallies while keeping the created objects: it sets the serving
		/// team in CNormalMode, reinitialises field, mode and AI, clears wind, time stop and
		/// traveling, and needs a current field, game mode and ball.
		/// </summary>
		public static void ReInit(Team a_eTeam)
		{
			if (m_CurrentGameMode is CNormalMode)
			{
				((CNormalMode)m_CurrentGameMode).SetServingTeam(a_eTeam);
			}
			// Reached before the null check further down, so the field must already be set.
			m_CurrentField.ReInit();
			m_CurrentGameMode.ReInit();

            m_AIManager.Reinit();
			
			// Reset Wind 
			m_iNbWindStarted = 0;
			m_ParticleWind.ActivateEmitter(false);

			m_SoundWind.Stop();
			m_Tornado.Stop();

			if (m_CurrentField != null)
			{
				m_CurrentField.StopWind();
			}

			m_aBall[0].SetExternForce(Vector2.Zero);

			// Restore time management
			m_TimeManager.m_fTimeScale = 1.0f;
			m_fCurrentTimeScale = 1.0f;

			// Clearing the stopper lets a later StopTime call take effect again.
			m_TimeStopper = null;

			m_TravelingCpnt.StopTraveling();
		}

		public static void SetCurrentField(CField a_Field)
		{
			m_CurrentField = a_Field;
		}

		public static void SetCurrentGameMode(IGameMode a_GameMode)
		{
			m_CurrentGameMode = a_GameMode;
		}

		public static IGameMode GetCurrentGameMode()
		{
			return m_CurrentGameMode;
		}

		/// <summary>
		/// Forwards to the current field, which must be set.
		/// </summary>
		public static void ImpulseGroundParticles(Matrix a_Matrix)
		{
			m_CurrentField.ImpulseGroundParticles(a_Matrix);
		}

		public static void StartQuakeCamera()
		{
			m_QuakeCamera.StartQuakeCamera();
		}

        /// <summary>
        /// Builds the hero for a type; a CANON hero also gets each missile and its power missile
        /// registered for updates and placed in its own scene node at the origin. A type not in the
        /// switch leaves newHero null, and the SetHeroIndex call below throws.
        /// </summary>
        public CHero CreateHero(EHero a_eHeroIndex, int a_iPlayerIndex, Team a_eTeam, bool a_bIA)
        {
			CHero newHero = null;
			switch (a_eHeroIndex)
			{
				case EHero.HERO_BLOBBY:
				{
					newHero = new CHeroBlobby();
					break;
				}
				case EHero.HERO_BAR:
				{
					newHero = new CHeroBar();
					break;
				}
				case EHero.HERO_CAMERA:
				{
					newHero = new CHeroCamera();
					break;
				}
				case EHero.HERO_CANON:
				{
					newHero = new CHeroCanon();

					for (int i = 0; i < ((CHeroCanon)newHero).GetNbMissile(); ++i)
					{
						m_GameMgr.RegisterUpdatable(((CHeroCanon)newHero).GetMissile(i));

						CSceneNode node = new CSceneNode();
						node.AttachObjectMovable(((CHeroCanon)newHero).GetMissile(i));
						node.SetPosition(new Vector3(0.0f, 0.0f, 0.0f));
						node.SetScale(1.0f);
						m_SceneTree.AttachChild(node);
					}

					m_GameMgr.RegisterUpdatable(((CHeroCanon)newHero).GetMissilePower());

					CSceneNode nodePower = new CSceneNode();
					nodePower.AttachObjectMovable(((CHeroCanon)newHero).GetMissilePower());
					nodePower.SetPosition(new Vector3(0.0f, 0.0f, 0.0f));
					nodePower.SetScale(1.0f);
					m_SceneTree.AttachChild(nodePower);

					break;
				}
				case EHero.HERO_SPY:
				{
					newHero = new CHeroSpy();
					break;
				}
				case EHero.HERO_TARZAN:
				{
					newHero = new CHeroTarzan();
					break;
				}
				case EHero.HERO_TIME:
				{
					newHero = new CHeroTime();
					break;
				}
				case EHero.HERO_WIND:
				{
					newHero = new CHeroWind();
					break;
				}
				case EHero.HERO_CLASSIC:
				{
					newHero = new CHeroClassic();
					break;
				}
				default:
				{
					break;
				}
			}

			// The hero index is the slot number; the controller's player index is set separately
			// by CreateHeros.
			newHero.SetHeroIndex((uint)a_iPlayerIndex);
			newHero.SetTeam(a_eTeam);
			newHero.SetIsAI(a_bIA);

            return newHero;
        }

		/// <summary>
		/// Fills the hero type of each slot before CreateHeros. Slot 0 changes only in TOURNAMENT
		/// and otherwise keeps its current value; slots 1 to 3 take tournament entries in
		/// TOURNAMENT, and for AI slots a random, fixed or story-chosen type depending on the mode.
		/// </summary>
		public static void InitializeHeroIndexes()
		{
			CTournamentManager l_TournamentManager = m_GameMgr.GetTournamentManager();

			for (int i = 0; i < NB_MAX_HERO; ++i)
			{
				switch (i)
				{
					case 0:
					{
						// In simple tournament mode the left hero is the next one; otherwise slot
						// 0 is the first left-team hero.
						if (m_GameMgr.GetGameConfig().GetGameModeIndex() == EGameModeIndex.GAME_MODE_TOURNAMENT)
						{
							if (l_TournamentManager.IsModeSimple())
							{
								m_aeHeroIndex[i] = l_TournamentManager.GetNextHeroLeft().m_eHero;
							}
							else
							{
								m_aeHeroIndex[i] = l_TournamentManager.GetFirstHeroLeft().m_eHero;
							}
						}
						break;
					}
					case 1:
					{
						// Slot 1 is AI with at most one human player; as AI it gets a random type
						// in QUICK, the classic hero in CLASSIC and the story manager's choice in
						// STORY.
						bool bAI = (m_ui32NbPlayers <= 1);

						if (bAI)
						{
                            switch (m_GameMgr.GetGameConfig().GetGameModeIndex())
                            {
                                case EGameModeIndex.GAME_MODE_QUICK:
                                    {
                                        // The random value from GetRandomInt(8) is cast straight
                                        // to EHero.
                                        m_aeHeroIndex[i] = (EHero)CRandom.GetRandomInt(8);
                                        break;
                                    }
                                case EGameModeIndex.GAME_MODE_CLASSIC:
                                    {
                                        m_aeHeroIndex[i] = EHero.HERO_CLASSIC;
                                        break;
                                    }
                                case EGameModeIndex.GAME_MODE_STORY:
                                    {
                                        m_aeHeroIndex[i] = m_GameMgr.GetStoryManager().SearchNewHero();
                                        break;
                                    }
                                case EGameModeIndex.GAME_MODE_TOURNAMENT:
                                    {
                                        if (l_TournamentManager.IsModeSimple())
                                        {
                                            bAI = l_TournamentManager.GetNextHeroRight().m_bAI;
                                            m_aeHeroIndex[i] = l_TournamentManager.GetNextHeroRight().m_eHero;
                                        }
                                        else
                                        {
                                            bAI = l_TournamentManager.GetSecondHeroLeft().m_bAI;
                                            m_aeHeroIndex[i] = l_TournamentManager.GetSecondHeroLeft().m_eHero;
                                        }
                                        break;
                                    }
                                default:
                                    break;
                            }
						}
						else if (m_GameMgr.GetGameConfig().GetGameModeIndex() == EGameModeIndex.GAME_MODE_TOURNAMENT)
						{
							if (l_TournamentManager.IsModeSimple())
							{
								bAI = l_TournamentManager.GetNextHeroRight().m_bAI;
								m_aeHeroIndex[i] = l_TournamentManager.GetNextHeroRight().m_eHero;
							}
							else
							{
								bAI = l_TournamentManager.GetSecondHeroLeft().m_bAI;
								m_aeHeroIndex[i] = l_TournamentManager.GetSecondHeroLeft().m_eHero;
							}
						}
						break;
					}
					case 2:
					{
						// Slots 2 and 3 change outside TOURNAMENT only when they are AI and the
						// mode is not CLASSIC; in CLASSIC they keep their current type.
						bool bAI = (m_ui32NbPlayers <= 2);
						if (m_GameMgr.GetGameConfig().GetGameModeIndex() == EGameModeIndex.GAME_MODE_TOURNAMENT)
						{
							bAI = l_TournamentManager.GetFirstHeroRight().m_bAI;
							m_aeHeroIndex[i] = l_TournamentManager.GetFirstHeroRight().m_eHero;
						}
						else if (bAI && m_GameMgr.GetGameConfig().GetGameModeIndex() != EGameModeIndex.GAME_MODE_CLASSIC)
						{
							m_aeHeroIndex[i] = (EHero)CRandom.GetRandomInt(8);
						}
						break;
					}
					case 3:
					{
						bool bAI = (m_ui32NbPlayers <= 3);
						if (m_GameMgr.GetGameConfig().GetGameModeIndex() == EGameModeIndex.GAME_MODE_TOURNAMENT)
						{
							bAI = l_TournamentManager.GetSecondHeroRight().m_bAI;
							m_aeHeroIndex[i] = l_TournamentManager.GetSecondHeroRight().m_eHero;
						}
						else if (bAI && m_GameMgr.GetGameConfig().GetGameModeIndex() != EGameModeIndex.GAME_MODE_CLASSIC)
						{
							m_aeHeroIndex[i] = (EHero)CRandom.GetRandomInt(8);
						}
						break;
					}
				}
			}
		}

        /// <summary>
        /// Creates the heroes for the first a_iNbHeros slots from m_aeHeroIndex, so
        /// InitializeHeroIndexes should run first, then one ball; each object is registered for
        /// updates and attached to its own scene node.
        /// </summary>
        public void CreateHeros(int a_iNbHeros)
        {
			CTournamentManager l_TournamentManager = m_GameMgr.GetTournamentManager();

			// Marks that ResetGame is needed to unload what is created below.
			m_bNeedGameReset = true;
            int iNbHero = a_iNbHeros;
            int i;
            CHero tmpHero = null;
            bool bAI = false;
            // bAI carries over between iterations; slot 0 outside TOURNAMENT is created as human
            // and leaves it at its initial false.
            for (i = 0; i < iNbHero; i++)
            {
                switch(i)
                {
					case 0:
					{
						switch (m_GameMgr.GetGameConfig().GetGameModeIndex())
						{
							case EGameModeIndex.GAME_MODE_QUICK:
							case EGameModeIndex.GAME_MODE_STORY:
							case EGameModeIndex.GAME_MODE_CLASSIC:
							case EGameModeIndex.GAME_MODE_XBOX_LIVE:
							case EGameModeIndex.GAME_MODE_MINI_GAMES:
							{
								// For these modes the first player is always blue.
								tmpHero = CreateHero(m_aeHeroIndex[i], i, Team.Team_Left, false);
								break;
							}
							case EGameModeIndex.GAME_MODE_TOURNAMENT:
							{
								if (l_TournamentManager.IsModeSimple())
								{
									bAI = l_TournamentManager.GetNextHeroLeft().m_bAI;
								}
								else
								{
									bAI = l_TournamentManager.GetFirstHeroLeft().m_bAI;
								}

								tmpHero = CreateHero(m_aeHeroIndex[i], i, Team.Team_Left, bAI);
								break;
							}
							default:
							{
								break;
							}
						}
						break;
					}
                    case 1:
                    {
                        // Same AI rule and tournament override as InitializeHeroIndexes; in the
                        // single-player QUICK, STORY and CLASSIC cases the slot simply stays AI.
                        bAI = (m_ui32NbPlayers <= 1);
						if (bAI)
						{
							switch (m_GameMgr.GetGameConfig().GetGameModeIndex())
							{
								case EGameModeIndex.GAME_MODE_QUICK:
								case EGameModeIndex.GAME_MODE_STORY:
								case EGameModeIndex.GAME_MODE_CLASSIC:
								{
									break;
								}
								case EGameModeIndex.GAME_MODE_TOURNAMENT:
								{
									if (l_TournamentManager.IsModeSimple())
									{
										bAI = l_TournamentManager.GetNextHeroRight().m_bAI;
									}
									else
									{
										bAI = l_TournamentManager.GetSecondHeroLeft().m_bAI;
									}
									break;
								}
								default:
								{
									break;
								}
							}
						}
						else if (m_GameMgr.GetGameConfig().GetGameModeIndex() == EGameModeIndex.GAME_MODE_TOURNAMENT)
						{
							if (l_TournamentManager.IsModeSimple())
							{
								bAI = l_TournamentManager.GetNextHeroRight().m_bAI;
							}
							else
							{
								bAI = l_TournamentManager.GetSecondHeroLeft().m_bAI;
							}
						}
						// When the config's mode index is 1, slot 1 joins the left team with slot
						// 0; otherwise it is on the right.
						if (m_GameMgr.GetGameConfig().GetModeIndex() == 1) {
							tmpHero = CreateHero(m_aeHeroIndex[i], i, Team.Team_Left, bAI);
						} else {
							tmpHero = CreateHero(m_aeHeroIndex[i], i, Team.Team_Right, bAI);
						}
						break;
                    }
                    case 2:
                    {
						bAI = (m_ui32NbPlayers <= 2);

						if (m_GameMgr.GetGameConfig().GetGameModeIndex() == EGameModeIndex.GAME_MODE_TOURNAMENT)
						{
							bAI = l_TournamentManager.GetFirstHeroRight().m_bAI;
						}
						tmpHero = CreateHero(m_aeHeroIndex[i], i, Team.Team_Right, bAI);
                        break;
                    }
                    case 3:
                    {
						bAI = (m_ui32NbPlayers <= 3);
						if (m_GameMgr.GetGameConfig().GetGameModeIndex() == EGameModeIndex.GAME_MODE_TOURNAMENT)
						{
							bAI = l_TournamentManager.GetSecondHeroRight().m_bAI;
						}
						tmpHero = CreateHero(m_aeHeroIndex[i], i, Team.Team_Right, bAI);
                        break;
                    }
                }

				// These modes replace the team chosen above with the slot's m_aeTeam entry, so the
				// gauges and GetRealTeam follow that array.
				if ((m_GameMgr.GetGameConfig().GetGameModeIndex() == EGameModeIndex.GAME_MODE_QUICK
					|| m_GameMgr.GetGameConfig().GetGameModeIndex() == EGameModeIndex.GAME_MODE_CLASSIC
					|| m_GameMgr.GetGameConfig().GetGameModeIndex() == EGameModeIndex.GAME_MODE_XBOX_LIVE)
					)
				{
					tmpHero.SetTeam(m_aeTeam[i]);
				}
				
                // An AI hero gets a controller at the configured difficulty; a human hero's
                // controller is bound to a player index below.
                if (bAI)
                {
                    // Set the IA
                    CAIPlayer l_NewAI = new CAIPlayer();
                    l_NewAI.SetHero(tmpHero);
                    l_NewAI.SetLevel((int)m_GameMgr.GetGameConfig().GetDifficultyIndex());
                    m_AIManager.RegisterAI(l_NewAI);
                }
				else if (m_GameMgr.GetGameConfig().GetGameModeIndex() == EGameModeIndex.GAME_MODE_TOURNAMENT)
				{
					// In tournaments the pad comes from the tournament entry: simple mode uses the
					// next hero on the hero's side, doubles uses first or second by slot (0 and 2
					// first, the others second).
					if (l_TournamentManager.IsModeSimple())
					{
						if (tmpHero.GetRealTeam() == Team.Team_Left)
						{
							tmpHero.GetHeroController().SetPlayerIndex((PlayerIndex)(l_TournamentManager.GetNextHeroLeft().m_iPlayerIndex));
						}
						else
						{
							tmpHero.GetHeroController().SetPlayerIndex((PlayerIndex)(l_TournamentManager.GetNextHeroRight().m_iPlayerIndex));
						}
					}
					else
					{
						if (tmpHero.GetRealTeam() == Team.Team_Left)
						{
							if (i == 0)
							{
								tmpHero.GetHeroController().SetPlayerIndex((PlayerIndex)(l_TournamentManager.GetFirstHeroLeft().m_iPlayerIndex));
							}
							else
							{
								tmpHero.GetHeroController().SetPlayerIndex((PlayerIndex)(l_TournamentManager.GetSecondHeroLeft().m_iPlayerIndex));
							}
						}
						else
						{
							if (i == 2)
							{
								tmpHero.GetHeroController().SetPlayerIndex((PlayerIndex)(l_TournamentManager.GetFirstHeroRight().m_iPlayerIndex));
							}
							else
							{
								tmpHero.GetHeroController().SetPlayerIndex((PlayerIndex)(l_TournamentManager.GetSecondHeroRight().m_iPlayerIndex));
							}
						}
					}
				}
                else
                {
                    // Outside tournaments slot i uses the profile manager's player index i.
                    tmpHero.GetHeroController().SetPlayerIndex(CProfileManager.GetPlayerIndex(i));
                }

                CSceneNode nodeHero = new CSceneNode();
                nodeHero.AttachObjectMovable(tmpHero);
                nodeHero.SetPosition(new Vector3(0.0f, 0.0f, 0.0f));
                nodeHero.SetScale(1.0f);
                m_SceneTree.AttachChild(nodeHero);
                
                m_GameMgr.RegisterUpdatable(tmpHero);
                
                m_lHero.Add(tmpHero);
            }

            // One ball is created per match in slot 0 after all heroes, registered for updates and
            // attached at the origin.
            m_aBall[0] = new CBall();

            m_GameMgr.RegisterUpdatable(m_aBall[0]);

            CSceneNode nodeBall = new CSceneNode();
            nodeBall.AttachObjectMovable(m_aBall[0]);
            nodeBall.SetPosition(new Vector3(0.0f, 0.0f, 0.0f));
            nodeBall.SetScale(1.0f);
            m_SceneTree.AttachChild(nodeBall);
        }

        /// <summary>
        /// Builds a game only if the constructor has not already stored one.
        /// </summary>
        public static CGame GetInstance()
        {
            if (m_Instance == null)
                m_Instance = new CGame();
            return m_Instance;
        }

        /// <summary>
        /// Width over height of the preferred back buffer, 1280 × 720 giving about 1.78.
        /// </summary>
        public static float GetScreenRatio()
        {			
			float fScreenWidth = m_GraphicsDeviceMgr.PreferredBackBufferWidth;
			float fScreenHeight = m_GraphicsDeviceMgr.PreferredBackBufferHeight;
			return fScreenWidth / fScreenHeight;
        }

        /// <summary>
        /// Places a shadow just behind the field at a fixed base height and shifts it up and right
        /// as the object rises. Radius 0.4 gives base Y 0.5 + 0.3 = 0.8; an object at Y 7.325 gives
        /// a coefficient of (7.325 - 0.8) / (8.7 × 1.5) = 0.5, so the shadow moves by (0.5, 0.75).
        /// </summary>
        public static Vector3 ComputeShadowPos(Vector3 a_v3Pos, float a_fRadius, float a_fXOffset)
        {
            Vector3 r_v3Pos = a_v3Pos;


            r_v3Pos.X += a_fXOffset;
            r_v3Pos.Y = MIN_HEIGHT + a_fRadius * (15f / 20f);
            r_v3Pos.Z = -0.05f;

            Vector3 r_v3Depth = new Vector3(1f, 1.5f, 0.0f);
            // Only capped at 1, so an object below the base height gives a negative shift.
            float fDepthCoef = (a_v3Pos.Y - r_v3Pos.Y) / (FIELD_HEIGHT * 1.5f);
            if (fDepthCoef > 1.0f)
                fDepthCoef = 1.0f;

            r_v3Depth *= (float)fDepthCoef;

            r_v3Pos += r_v3Depth;

            return r_v3Pos;
        }

        public static EHero GetHeroType(uint a_ui32Index)
        {
            return m_aeHeroIndex[a_ui32Index];
        }

        public static void LaunchFadeOut()
        {
            m_FadeOut.Start();
        }

		/// <summary>
		/// Scales the 16:9 distance by 16 / (9 × ratio): 11.2 at 16:9, and 11.2 × 16 / (1.333 × 9)
		/// ≈ 14.9 at 4:3, moving the camera back on narrower screens.
		/// </summary>
		public static float GetCameraDist()
		{
			return (CAMERA_DIST * 16.0f) / (GetScreenRatio() * 9.0f);
		}

		public static CHero GetTimeStopper()
		{
			return m_TimeStopper;
		}

		/// <summary>
		/// The first caller stops time and wins; both the baseline and the live scale go to 0, so
		/// traveling leaves the freeze in place.
		/// </summary>
		public static void StopTime(CHero a_TimeStoppper)
		{
			if (m_TimeStopper == null)
			{
				m_fCurrentTimeScale = 0.0f;
				m_TimeManager.m_fTimeScale = 0.0f;
				m_TimeStopper = a_TimeStoppper;
			}
		}

		/// <summary>
		/// Only the hero that stopped time can restart it, and the scale returns to 1.0 rather than
		/// to any earlier value.
		/// </summary>
		public static void UnstopTime(CHero a_TimeStoppper)
		{
			if (a_TimeStoppper == m_TimeStopper)
			{
				m_fCurrentTimeScale = 1.0f;
				m_TimeManager.m_fTimeScale = 1.0f;
				m_TimeStopper = null;
			}
		}

		/// <summary>
		/// Sets the baseline and the live scale together so traveling restores this value.
		/// </summary>
		public static void SetTimeScale(float a_fTimeScale)
		{
			m_fCurrentTimeScale = a_fTimeScale;
			m_TimeManager.m_fTimeScale = m_fCurrentTimeScale;
		}

		public static bool GetTimeStopped()
		{
			return (m_TimeStopper != null);
		}

		/// <summary>
		/// Checks the heroes listed before a_Hero that share its power: true when one of them is on
		/// its team, or when a_Hero is a spy and any of them exists. For a list Spy left, Spy
		/// right, the second spy gets true and the first false; two non-spy heroes of the same
		/// power on opposite teams both get false.
		/// </summary>
		public static bool IsHeroNeedColor(CHero a_Hero)
		{
			int iNbHerosOfSameType = 0;
			int iNbHerosFromOtherTeam = 0;

			bool bIsSpy = (a_Hero.GetPower() == EPower.Spy);

			// Counting stops at a_Hero, so only earlier heroes matter; a hero not in the list is
			// compared against every hero.
			foreach (CHero hero in m_lHero)
			{
				if (hero == a_Hero)
				{
					if (iNbHerosOfSameType > 0 || (iNbHerosFromOtherTeam > 0 && bIsSpy))
					{
						return true;
					}
					else
					{
						return false;
					}
				}
				else if (hero.GetPower() == a_Hero.GetPower())
				{
					iNbHerosFromOtherTeam++;
					if (hero.GetRealTeam() == a_Hero.GetRealTeam())
					{
						iNbHerosOfSameType++;
					}
				}
			}

			if (iNbHerosOfSameType > 0)
			{
				return true;
			}
			else
			{
				if (iNbHerosFromOtherTeam > 0)
				{
					return bIsSpy;
				}
				else
				{
					return false;
				}
			}
		}

		public static float GetVisibleScreenHeight()
		{
			// The height factor is 1 at 16:9 and grows by half the extra distance ratio: at 4:3, 1
			// + 0.5 × (1.333 - 1) ≈ 1.167, so about 10.15 of height is visible.
			float fCameraHeight = 1.0f + 0.5f * (16.0f / (GetScreenRatio() * 9.0f) - 1.0f);
			float fVisibleHeight = FIELD_HEIGHT * fCameraHeight;
			
			return fVisibleHeight;
		}

		public static bool GetIsTrialMode()
		{
			return Guide.IsTrialMode;
		}
        #endregion

		/// <summary>
		/// Releases the wind sound, the graphics manager and the level content manager.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			m_SoundWind.Unload();
			m_GraphicManager.Dispose();
			m_LevelContent.Dispose();
		}

		/// <summary>
		/// Both IsClient and IsServer are false when no network session is working.
		/// </summary>
		public static bool IsClient()
		{
			CNetworkManager l_Network = CNetworkManager.GetInstance();
			bool l_bNetworkWorking = l_Network.IsWorking();
			
			return (l_bNetworkWorking && !l_Network.IsHost());
		}

		public static bool IsServer()
		{
			CNetworkManager l_Network = CNetworkManager.GetInstance();
			bool l_bNetworkWorking = l_Network.IsWorking();
			
			return (l_bNetworkWorking && l_Network.IsHost());
		}

		/// <summary>
		/// Checks the first m_ui32NbPlayers client states; with zero players it returns true.
		/// </summary>
		public static bool AllClientOk()
		{
			for (uint i = 0; i < m_ui32NbPlayers; ++i)
			{
				if (!m_aClientState[i].m_bLoadingComplete)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Offline every index counts as local; online a gamer is local only when its client state
		/// exists and names this machine.
		/// </summary>
		public static bool IsLocalGamer(int a_iGamerIndex)
		{
			bool l_bNetworkWorking = CNetworkManager.GetInstance().IsWorking();
			if (l_bNetworkWorking)
			{
				if (m_aClientState[a_iGamerIndex] == null || m_aClientState[a_iGamerIndex].m_Machine != CNetworkManager.GetInstance().GetMachine())
				{
					return false;
				}
			}
			return true;
		}
    }
}
