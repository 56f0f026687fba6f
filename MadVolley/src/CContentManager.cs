/*
 * Loads and hands out the game's menu textures, hero portraits, ball sprites, hero animations and
 * sounds. Each kind is kept in an array indexed by casting an enum value to int. LoadContent is
 * the single entry point for graphics: it sizes every array from the enums' Number members, loads
 * the menu assets first and raises the menu-ready flag, then loads match animations, the remaining
 * balls and the game sounds before raising the all-done flag. The Get methods only read these
 * arrays, so they return null for any slot not yet filled and throw if the array has not been
 * allocated yet. Sounds live apart: their array exists from construction, and LoadMenuSounds is a
 * separate public call that LoadContent does not make.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using SoulEngine.Graphic;
using SoulEngine.Services;
using SoulEngine.Tools;

namespace MadVolley
{
	public class CContentManager
	{
		/// <summary>
		/// Set only by the last statement of LoadContent, after the game sounds; a new instance
		/// starts with false.
		/// </summary>
		protected bool m_bLoadingDone;
		/// <summary>
		/// Set midway through LoadContent, once the menu textures, the Normal ball, every hero
		/// portrait, each hero's menu animations and the classic texture exist. It turns true
		/// before m_bLoadingDone.
		/// </summary>
		protected bool m_bLoadingForMenuDone;
		
		//--------------
		//--Hero images
		//----
		protected Texture2D[] m_aHeroTexture;
		//--
		
		//--Animations
		protected CAnimationContent[] m_aScpecificAnimation;
		/// <summary>
		/// Indexed [hero, animation], sized from EHero.NUMBER_OF_HERO and EHeroAnim.Number. Any
		/// slot that no loader assigns keeps its default null, for example Jump_Static and Land for
		/// HERO_CANON.
		/// </summary>
		protected CAnimationContent[,] m_aGenericAnimation;
		
		//--classic character
		protected Texture2D m_HeroClassicTexture;
		
		//-------------
		//--Ball textures
		//----
		protected Texture2D[] m_aBallTexture;
		//--
		
		//-------------
		//--Menu textures
		//-------------
		protected Texture2D[] m_aMenuTexture;
		
		//--
		
		//--------------
		//--Field textures
		//----
		protected Texture2D[] m_aFieldTexture;
		//--
		
		//--
		protected CSound[] m_aSounds;
		
		public CContentManager() : base()
		{
			// Only the sound array is created here. Its fixed length of 51 must exceed every
			// EContentSound value stored or read, or indexing throws IndexOutOfRangeException. All
			// other arrays wait for LoadContent, so texture and animation getters fail before it
			// runs.
			this.m_aSounds = new CSound[51];
		}
		
		/// <summary>
		/// Must run before any texture or animation getter. Calling it again replaces every array
		/// with a fresh empty one and then refills it, so a caller that kept an old array reference
		/// would not see the new entries.
		/// </summary>
		public void LoadContent()
		{
			//--Menu
			m_aMenuTexture = new Texture2D[(int)EMenuTexture.Number];
			
			//--Hero
			this.m_aHeroTexture = new Texture2D[(int)EHero.NUMBER_OF_HERO];
			
			//--Specific animations
			this.m_aScpecificAnimation = new CAnimationContent[(int)ESpecificAnimationId.Number];
			
			//--Generic animations
			this.m_aGenericAnimation = new CAnimationContent[(int)EHero.NUMBER_OF_HERO, (int)EHeroAnim.Number];
			
			//--Ball
			this.m_aBallTexture = new Texture2D[(int)EBallType.Number];
			
			//--Fields
			this.m_aFieldTexture = new Texture2D[(int)EFieldTexture.Number];
			
			// Every texture here goes through this object's ContentManager. XNA's ContentManager
			// caches by asset name, so a second load of the same name returns the same Texture2D.
			// A missing asset throws ContentLoadException, which stops LoadContent before either
			// flag is set.
			CGraphicManager l_GraphMgr = CGraphicManager.GetInstance();
			
			//Menu
			m_aMenuTexture[(int)EMenuTexture.Background] = l_GraphMgr.GetContentManager().Load<Texture2D>("Sprites/Menu/menu_background");
			// The button normal and hover states are two separate assets, each stored in its own
			// EMenuTexture slot.
			m_aMenuTexture[(int)EMenuTexture.ButtonNormal] = l_GraphMgr.GetContentManager().Load<Texture2D>("Sprites/Menu/menu_params_button_dynamic");
			m_aMenuTexture[(int)EMenuTexture.ButtonOver] = l_GraphMgr.GetContentManager().Load<Texture2D>("Sprites/Menu/menu_params_button_dynamic_over");
			// The Start* entries come from Sprites/Menu/Start, except StartStar on the last line,
			// which is read from Sprites/FX.
			m_aMenuTexture[(int)EMenuTexture.StartBkg] = l_GraphMgr.GetContentManager().Load<Texture2D>("Sprites/Menu/Start/menu_start_background");
			m_aMenuTexture[(int)EMenuTexture.StartDecors] = l_GraphMgr.GetContentManager().Load<Texture2D>("Sprites/Menu/Start/decors");
			m_aMenuTexture[(int)EMenuTexture.StartName] = l_GraphMgr.GetContentManager().Load<Texture2D>("Sprites/Menu/Start/GameName");
			m_aMenuTexture[(int)EMenuTexture.StartSun] = l_GraphMgr.GetContentManager().Load<Texture2D>("Sprites/Menu/Start/Soleil");
			m_aMenuTexture[(int)EMenuTexture.StartBird] = l_GraphMgr.GetContentManager().Load<Texture2D>("Sprites/Menu/Start/bird");
			m_aMenuTexture[(int)EMenuTexture.StartCrab] = l_GraphMgr.GetContentManager().Load<Texture2D>("Sprites/Menu/Start/crabe");
			m_aMenuTexture[(int)EMenuTexture.StartStar] = l_GraphMgr.GetContentManager().Load<Texture2D>("Sprites/FX/MenuStar");
			
			//Balle
			m_aBallTexture[(int)EBallType.Normal] = l_GraphMgr.GetContentManager().Load<Texture2D>("Sprites/Ball/ball_normal");
			
			//Hero
			for(int i = 0; i < (int)EHero.NUMBER_OF_HERO; ++i)
			{
				// Portraits are loaded for every hero index before the menu flag, so
				// GetHeroTexture already works once GetLoadingForMenuDone is true.
				LoadHeroImage(i);
			}
			for(int i = 0; i < (int)EHero.NUMBER_OF_HERO; ++i)
			{
				// Each hero gets only its Static slot and one celebration slot here.
				// LoadHeroContent fills the rest later.
				LoadHeroForMenuContent(i);
			}
			
			// The classic texture is loaded once, not per hero, and it is in place before the menu
			// flag is raised.
			m_HeroClassicTexture = l_GraphMgr.GetContentManager().Load<Texture2D>("Sprites/classic");

			// From here on GetLoadingForMenuDone returns true, even though the match animations,
			// the Basket and Orange balls and the game sounds are not loaded yet.
			m_bLoadingForMenuDone = true;
			
			for(int i = 0; i < (int)EHero.NUMBER_OF_HERO; ++i)
			{
				// The second pass over the same hero indices. It assigns only slots the menu pass
				// left empty, so no slot is written twice.
				LoadHeroContent(i);
			}
			
			//--Ball basket + orange balloon
			m_aBallTexture[(int)EBallType.Basket] = l_GraphMgr.GetContentManager().Load<Texture2D>("Sprites/Ball/basketball");
			// Basket and Orange are filled only after the menu flag. Until this line
			// GetBallTexture returns null for them, while Normal is already available.
			m_aBallTexture[(int)EBallType.Orange] = l_GraphMgr.GetContentManager().Load<Texture2D>("Sprites/Ball/ball_orange");
			
			//--Loading sounds
			this.LoadGameSounds();
			
			// This is the last statement, so true means every load above returned without
			// throwing.
			m_bLoadingDone = true;
			
			
		}
		
		/// <summary>
		/// Returns the portrait stored by LoadHeroImage. a_eHero is cast straight to an index, so a
		/// value at or beyond NUMBER_OF_HERO throws IndexOutOfRangeException.
		/// </summary>
		public Texture2D GetHeroTexture(EHero a_eHero)
		{
			return this.m_aHeroTexture[(int)a_eHero];
		}
		
		/// <summary>
		/// Returns the single classic texture loaded during the menu stage of LoadContent.
		/// </summary>
		public Texture2D GetHeroClassicTexture()
		{
			return this.m_HeroClassicTexture;
		}
		
		/// <summary>
		/// Normal is available from the menu stage. Basket and Orange may still be null until
		/// LoadContent passes their loads.
		/// </summary>
		public Texture2D GetBallTexture(EBallType a_eBall)
		{
			return this.m_aBallTexture[(int)a_eBall];
		}
		
		/// <summary>
		/// Returns a slot of the menu array, which LoadContent fills before it raises the menu
		/// flag.
		/// </summary>
		public Texture2D GetMenuTexture(EMenuTexture a_eMenu)
		{
			return m_aMenuTexture[(int)a_eMenu];
		}
		
		/// <summary>
		/// Indexes the array that LoadContent sizes to EFieldTexture.Number. Like the other
		/// getters, it throws a NullReferenceException if LoadContent has not run.
		/// </summary>
		public Texture2D GetFieldTexture(EFieldTexture a_eField)
		{
			return this.m_aFieldTexture[(int)a_eField];
		}
		
		/// <summary>
		/// Only true after LoadContent has finished every step, including LoadGameSounds.
		/// </summary>
		public bool GetLoadingDone()
		{
			return m_bLoadingDone;
		}
		
		/// <summary>
		/// Becomes true before GetLoadingDone does, so callers can tell menu readiness apart from
		/// full readiness.
		/// </summary>
		public bool GetLoadingForMenuDone()
		{
			return m_bLoadingForMenuDone;
		}
		
		/// <summary>
		/// A two-dimensional lookup. Which EHeroAnim slots hold data depends on the hero; for
		/// HERO_CANON, for example, Jump_Static and Land stay null, and Victory stays null until
		/// LoadHeroContent runs.
		/// </summary>
		public CAnimationContent GetGenericAnimation(EHero a_eHero, EHeroAnim a_eAnim)
		{
			return m_aGenericAnimation[(int)a_eHero, (int)a_eAnim];
		}
		
		/// <summary>
		/// Only the four Glue_* entries are filled, by the HERO_TARZAN branch of LoadHeroContent.
		/// Every other ESpecificAnimationId slot returns null.
		/// </summary>
		public CAnimationContent GetSpecificAnimation(ESpecificAnimationId a_eAnim)
		{
			return m_aScpecificAnimation[(int)a_eAnim];
		}
		
		
		/// <summary>
		/// Called once per hero index by LoadContent before the menu flag is set. There is no
		/// default case, so an index outside the listed heroes leaves that row untouched. Every
		/// CAnimationContent here, and in LoadHeroContent, receives the same trailing arguments 0
		/// and 1.
		/// </summary>
		protected void LoadHeroForMenuContent(int a_iIndex)
		{
			CGraphicManager l_GraphMgr = CGraphicManager.GetInstance();
			switch(a_iIndex)
			{
				case (int)EHero.HERO_BLOBBY:
				    
				    m_aGenericAnimation[a_iIndex, (int)EHeroAnim.Static] = new CAnimationContent("Sprites/Her_Normal/Her_Normal_Static_p", 0, 1);
				    m_aGenericAnimation[a_iIndex, (int)EHeroAnim.Victory] = new CAnimationContent("Sprites/Her_Normal/Her_Normal_Win_Match_p", 0, 1);
				   
    				break;
				    
				case (int)EHero.HERO_BAR:
				   
				    m_aGenericAnimation[a_iIndex, (int)EHeroAnim.Static] = new CAnimationContent("Sprites/Her_Batte/Her_Batte_Normal_Static_p", 0, 1);
				    m_aGenericAnimation[a_iIndex, (int)EHeroAnim.Victory] = new CAnimationContent("Sprites/Her_Batte/Her_Batte_Win_Match_p", 0, 1);


					break;

				case (int)EHero.HERO_CAMERA:
				    
				    m_aGenericAnimation[a_iIndex, (int)EHeroAnim.Static] = new CAnimationContent("Sprites/Her_Camera/Her_Camera_Normal_Static_p", 0, 1);
				    m_aGenericAnimation[a_iIndex, (int)EHeroAnim.Victory] = new CAnimationContent("Sprites/Her_Camera/Her_Camera_Win_Match_p", 0, 1);

					break;
				    
				case (int)EHero.HERO_CANON:
				   
				    m_aGenericAnimation[a_iIndex, (int)EHeroAnim.Static] = new CAnimationContent("Sprites/Her_Canon/Her_Canon_Normal_Static_p", 0, 1);
				    // HERO_CANON fills WinPoint here instead of Victory. Its Victory slot is set
				    // only in LoadHeroContent, so during the menu stage
				    // GetGenericAnimation(HERO_CANON, Victory) returns null.
				    m_aGenericAnimation[a_iIndex, (int)EHeroAnim.WinPoint] = new CAnimationContent("Sprites/Her_Canon/Her_Canon_Win_Point_p", 0, 1);

					break;
				    
				case (int)EHero.HERO_SPY:
				   
				    m_aGenericAnimation[a_iIndex, (int)EHeroAnim.Static] = new CAnimationContent("Sprites/Her_Spy/Her_Spy_Static_p", 0, 1);
				    m_aGenericAnimation[a_iIndex, (int)EHeroAnim.Victory] = new CAnimationContent("Sprites/Her_Spy/Her_Spy_Win_Match_p", 0, 1);

					break;
					
				case (int)EHero.HERO_TARZAN:
				   
				    // HERO_TARZAN reads from the Sprites/Her_glue folder. Like HERO_CANON, it
				    // takes WinPoint here and Victory later in LoadHeroContent.
				    m_aGenericAnimation[a_iIndex, (int)EHeroAnim.Static] = new CAnimationContent("Sprites/Her_glue/Her_Glue_Normal_Static_p", 0, 1);
				    m_aGenericAnimation[a_iIndex, (int)EHeroAnim.WinPoint] = new CAnimationContent("Sprites/Her_glue/Her_Glue_Win_Point_p", 0, 1);

					break;
				    
				case (int)EHero.HERO_TIME:

				    m_aGenericAnimation[a_iIndex, (int)EHeroAnim.Static] = new CAnimationContent("Sprites/Her_Time/Her_Time_Normal_Static_p", 0, 1);
				    m_aGenericAnimation[a_iIndex, (int)EHeroAnim.Victory] = new CAnimationContent("Sprites/Her_Time/Her_Time_Win_Match_p", 0, 1);

					break;
				    
				case (int)EHero.HERO_WIND:
				   
				    m_aGenericAnimation[a_iIndex, (int)EHeroAnim.Static] = new CAnimationContent("Sprites/Her_Wind/Her_Wind_Normal_Static_p", 0, 1);
				    m_aGenericAnimation[a_iIndex, (int)EHeroAnim.Victory] = new CAnimationContent("Sprites/Her_Wind/Her_Wind_Win_Match_p", 0, 1);

					break;
			}
		}
		
		/// <summary>
		/// Fills the match animations for one hero after the menu flag is set. Each case writes
		/// only slots the menu pass did not write; for instance, HERO_BLOBBY gets WinPoint here
		/// because its menu pass used Victory. An index with no case leaves that hero's row
		/// unchanged.
		/// </summary>
		protected void LoadHeroContent(int a_iIndex)
		{
			CGraphicManager l_GraphMgr = CGraphicManager.GetInstance();
			switch(a_iIndex)
			{
				case (int)EHero.HERO_BLOBBY:
				    
				    m_aGenericAnimation[a_iIndex, (int)EHeroAnim.Jump] = new CAnimationContent("Sprites/Her_Normal/Her_Normal_Jump_Impulse_p", 0, 1);
				    m_aGenericAnimation[a_iIndex, (int)EHeroAnim.Jump_Static] = new CAnimationContent("Sprites/Her_Normal/Her_Normal_Jump_Static_p", 0, 1);
				    m_aGenericAnimation[a_iIndex, (int)EHeroAnim.Land] = new CAnimationContent("Sprites/Her_Normal/Her_Normal_Jump_Land_p", 0, 1);
				    m_aGenericAnimation[a_iIndex, (int)EHeroAnim.Move] = new CAnimationContent("Sprites/Her_Normal/Her_Normal_Walk_p", 0, 1);
				    m_aGenericAnimation[a_iIndex, (int)EHeroAnim.UsePower] = new CAnimationContent("Sprites/Her_Normal/Her_Normal_Power_p", 0, 1);
				    m_aGenericAnimation[a_iIndex, (int)EHeroAnim.Stoned] = new CAnimationContent("Sprites/Her_Normal/Her_Normal_Stoned_p", 0, 1);
				    m_aGenericAnimation[a_iIndex, (int)EHeroAnim.WinPoint] = new CAnimationContent("Sprites/Her_Normal/Her_Normal_Win_Point_p", 0, 1);
				    m_aGenericAnimation[a_iIndex, (int)EHeroAnim.LosePoint] = new CAnimationContent("Sprites/Her_Normal/Her_Normal_Lose_Point_p", 0, 1);
				    m_aGenericAnimation[a_iIndex, (int)EHeroAnim.Defeat] = new CAnimationContent("Sprites/Her_Normal/Her_Normal_Lose_Match_p", 0, 1);
				    m_aGenericAnimation[a_iIndex, (int)EHeroAnim.Static_Alt] = new CAnimationContent("Sprites/Her_Normal/Her_Normal_Static_Alter_p", 0, 1);

    				break;
				    
				case (int)EHero.HERO_BAR:
				   
				    m_aGenericAnimation[a_iIndex, (int)EHeroAnim.Jump] = new CAnimationContent("Sprites/Her_Batte/Her_Batte_Normal_Jump_Impulse_p", 0, 1);
				    m_aGenericAnimation[a_iIndex, (int)EHeroAnim.Jump_Static] = new CAnimationContent("Sprites/Her_Batte/Her_Batte_Normal_Jump_Static_p", 0, 1);
				    m_aGenericAnimation[a_iIndex, (int)EHeroAnim.Land] = new CAnimationContent("Sprites/Her_Batte/Her_Batte_Normal_Jump_Land_p", 0, 1);
				    m_aGenericAnimation[a_iIndex, (int)EHeroAnim.Move] = new CAnimationContent("Sprites/Her_Batte/Her_Batte_Normal_Walk_p", 0, 1);
				    m_aGenericAnimation[a_iIndex, (int)EHeroAnim.UsePower] = new CAnimationContent("Sprites/Her_Batte/Her_Batte_Normal_Power_p", 0, 1);
				    m_aGenericAnimation[a_iIndex, (int)EHeroAnim.Stoned] = new CAnimationContent("Sprites/Her_Batte/Her_Batte_Normal_Stoned_p", 0, 1);
				    m_aGenericAnimation[a_iIndex, (int)EHeroAnim.WinPoint] = new CAnimationContent("Sprites/Her_Batte/Her_Batte_Win_Point_p", 0, 1);
				    m_aGenericAnimation[a_iIndex, (int)EHeroAnim.LosePoint] = new CAnimationContent("Sprites/Her_Batte/Her_Batte_Lose_Point_p", 0, 1);
				    m_aGenericAnimation[a_iIndex, (int)EHeroAnim.Defeat] = new CAnimationContent("Sprites/Her_Batte/Her_Batte_Lose_Match_p", 0, 1);
				    m_aGenericAnimation[a_iIndex, (int)EHeroAnim.Static_Alt] = new CAnimationContent("Sprites/Her_Batte/Her_Batte_Normal_Static_Alter_p", 0, 1);

					break;

				case (int)EHero.HERO_CAMERA:
				    
				    m_aGenericAnimation[a_iIndex, (int)EHeroAnim.Jump] = new CAnimationContent("Sprites/Her_Camera/Her_Camera_Normal_Jump_Impulse_p", 0, 1);
				    m_aGenericAnimation[a_iIndex, (int)EHeroAnim.Jump_Static] = new CAnimationContent("Sprites/Her_Camera/Her_Camera_Normal_Jump_Static_p", 0, 1);
				    m_aGenericAnimation[a_iIndex, (int)EHeroAnim.Land] = new CAnimationContent("Sprites/Her_Camera/Her_Camera_Normal_Jump_Land_p", 0, 1);
				    m_aGenericAnimation[a_iIndex, (int)EHeroAnim.Move] = new CAnimationContent("Sprites/Her_Camera/Her_Camera_Normal_Walk_p", 0, 1);
				    m_aGenericAnimation[a_iIndex, (int)EHeroAnim.UsePower] = new CAnimationContent("Sprites/Her_Camera/Her_Camera_Normal_Power_p", 0, 1);
				    m_aGenericAnimation[a_iIndex, (int)EHeroAnim.Stoned] = new CAnimationContent("Sprites/Her_Camera/Her_Camera_Normal_Stoned_p", 0, 1);
				    m_aGenericAnimation[a_iIndex, (int)EHeroAnim.WinPoint] = new CAnimationContent("Sprites/Her_Camera/Her_Camera_Win_Point_p", 0, 1);
				    m_aGenericAnimation[a_iIndex, (int)EHeroAnim.LosePoint] = new CAnimationContent("Sprites/Her_Camera/Her_Camera_Lose_Point_p", 0, 1);
				    m_aGenericAnimation[a_iIndex, (int)EHeroAnim.Defeat] = new CAnimationContent("Sprites/Her_Camera/Her_Camera_Lose_Match_p", 0, 1);
				    m_aGenericAnimation[a_iIndex, (int)EHeroAnim.Static_Alt] = new CAnimationContent("Sprites/Her_Camera/Her_Camera_Normal_Static_Alter_p", 0, 1);

					break;
				    
				case (int)EHero.HERO_CANON:
				   
				    m_aGenericAnimation[a_iIndex, (int)EHeroAnim.Move] = new CAnimationContent("Sprites/Her_Canon/Her_Canon_Normal_Walk_p", 0, 1);
				    // HERO_CANON has no Jump_Static or Land entries, and its Jump slot holds the
				    // Shoot sequence. Code that plays Jump for this hero therefore shows the shot.
				    m_aGenericAnimation[a_iIndex, (int)EHeroAnim.Jump] = new CAnimationContent("Sprites/Her_Canon/Her_Canon_Normal_Shoot_p", 0, 1);//Shoot
				    m_aGenericAnimation[a_iIndex, (int)EHeroAnim.UsePower] = new CAnimationContent("Sprites/Her_Canon/Her_Canon_Normal_Power_p", 0, 1);
				    m_aGenericAnimation[a_iIndex, (int)EHeroAnim.Stoned] = new CAnimationContent("Sprites/Her_Canon/Her_Canon_Normal_Stoned_p", 0, 1);
				    m_aGenericAnimation[a_iIndex, (int)EHeroAnim.LosePoint] = new CAnimationContent("Sprites/Her_Canon/Her_Canon_Lose_Point_p", 0, 1);
				    m_aGenericAnimation[a_iIndex, (int)EHeroAnim.Victory] = new CAnimationContent("Sprites/Her_Canon/Her_Canon_Win_Match_p", 0, 1);
				    m_aGenericAnimation[a_iIndex, (int)EHeroAnim.Defeat] = new CAnimationContent("Sprites/Her_Canon/Her_Canon_Lose_Match_p", 0, 1);
				    m_aGenericAnimation[a_iIndex, (int)EHeroAnim.Static_Alt] = new CAnimationContent("Sprites/Her_Canon/Her_Canon_Normal_Static_Alter_p", 0, 1);

					break;
				    
				case (int)EHero.HERO_SPY:
				   
				    m_aGenericAnimation[a_iIndex, (int)EHeroAnim.Jump] = new CAnimationContent("Sprites/Her_Spy/Her_Spy_Jump_Impulse_p", 0, 1);
				    m_aGenericAnimation[a_iIndex, (int)EHeroAnim.Jump_Static] = new CAnimationContent("Sprites/Her_Spy/Her_Spy_Jump_Static_p", 0, 1);
				    m_aGenericAnimation[a_iIndex, (int)EHeroAnim.Land] = new CAnimationContent("Sprites/Her_Spy/Her_Spy_Jump_Land_p", 0, 1);
				    m_aGenericAnimation[a_iIndex, (int)EHeroAnim.Move] = new CAnimationContent("Sprites/Her_Spy/Her_Spy_Walk_p", 0, 1);
				    m_aGenericAnimation[a_iIndex, (int)EHeroAnim.UsePower] = new CAnimationContent("Sprites/Her_Spy/Her_Spy_Power_p", 0, 1);
				    m_aGenericAnimation[a_iIndex, (int)EHeroAnim.Stoned] = new CAnimationContent("Sprites/Her_Spy/Her_Spy_Stoned_p", 0, 1);
				    m_aGenericAnimation[a_iIndex, (int)EHeroAnim.WinPoint] = new CAnimationContent("Sprites/Her_Spy/Her_Spy_Win_Point_p", 0, 1);
				    m_aGenericAnimation[a_iIndex, (int)EHeroAnim.LosePoint] = new CAnimationContent("Sprites/Her_Spy/Her_Spy_Lose_Point_p", 0, 1);
				    m_aGenericAnimation[a_iIndex, (int)EHeroAnim.Defeat] = new CAnimationContent("Sprites/Her_Spy/Her_Spy_Lose_Match_p", 0, 1);
				    m_aGenericAnimation[a_iIndex, (int)EHeroAnim.Static_Alt] = new CAnimationContent("Sprites/Her_Spy/Her_Spy_Static_Alter_p", 0, 1);

					break;
					
				case (int)EHero.HERO_TARZAN:
				   
				    m_aGenericAnimation[a_iIndex, (int)EHeroAnim.Jump] = new CAnimationContent("Sprites/Her_glue/Her_Glue_Normal_Jump_Impulse_p", 0, 1);
				    m_aGenericAnimation[a_iIndex, (int)EHeroAnim.Jump_Static] = new CAnimationContent("Sprites/Her_glue/Her_Glue_Normal_Jump_Static_p", 0, 1);
				    m_aGenericAnimation[a_iIndex, (int)EHeroAnim.Land] = new CAnimationContent("Sprites/Her_glue/Her_Glue_Normal_Jump_Land_p", 0, 1);
				    m_aGenericAnimation[a_iIndex, (int)EHeroAnim.Move] = new CAnimationContent("Sprites/Her_glue/Her_Glue_Normal_Walk_p", 0, 1);
				    // For HERO_TARZAN the UsePower slot holds the Catch sequence rather than a
				    // Power sequence.
				    m_aGenericAnimation[a_iIndex, (int)EHeroAnim.UsePower] = new CAnimationContent("Sprites/Her_glue/Her_Glue_Normal_Catch_p", 0, 1);
				    m_aGenericAnimation[a_iIndex, (int)EHeroAnim.Stoned] = new CAnimationContent("Sprites/Her_glue/Her_Glue_Normal_Stoned_p", 0, 1);
				    m_aGenericAnimation[a_iIndex, (int)EHeroAnim.LosePoint] = new CAnimationContent("Sprites/Her_glue/Her_Glue_Lose_Point_p", 0, 1);
				    m_aGenericAnimation[a_iIndex, (int)EHeroAnim.Victory] = new CAnimationContent("Sprites/Her_glue/Her_Glue_Win_Match_p", 0, 1);
				    m_aGenericAnimation[a_iIndex, (int)EHeroAnim.Defeat] = new CAnimationContent("Sprites/Her_glue/Her_Glue_Lose_Match_p", 0, 1);
				    m_aGenericAnimation[a_iIndex, (int)EHeroAnim.Static_Alt] = new CAnimationContent("Sprites/Her_glue/Her_Glue_Normal_Static_Alter_p", 0, 1);
				   
				   	// The four wall animations go into the shared specific-animation array, not
				   	// the hero's row. They exist only once this HERO_TARZAN case has run; before
				   	// that, GetSpecificAnimation returns null for them.
				   	m_aScpecificAnimation[(int)ESpecificAnimationId.Glue_OnWall] = new CAnimationContent("Sprites/Her_glue/Her_Glue_OnWall_Static_p", 0, 1);
			    	m_aScpecificAnimation[(int)ESpecificAnimationId.Glue_Release] = new CAnimationContent("Sprites/Her_glue/Her_Glue_Normal_Release_p", 0, 1);
			    	m_aScpecificAnimation[(int)ESpecificAnimationId.Glue_OnWallJump] = new CAnimationContent("Sprites/Her_glue/Her_Glue_OnWall_Impulse_p", 0, 1);
			    	m_aScpecificAnimation[(int)ESpecificAnimationId.Glue_OnWallLand] = new CAnimationContent("Sprites/Her_glue/Her_Glue_OnWall_Land_p", 0, 1);
			    	
					break;
					
				case (int)EHero.HERO_TIME:
				   
				    m_aGenericAnimation[a_iIndex, (int)EHeroAnim.Jump] = new CAnimationContent("Sprites/Her_Time/Her_Time_Normal_Jump_Impulse_p", 0, 1);
				    m_aGenericAnimation[a_iIndex, (int)EHeroAnim.Jump_Static] = new CAnimationContent("Sprites/Her_Time/Her_Time_Normal_Jump_Static_p", 0, 1);
				    m_aGenericAnimation[a_iIndex, (int)EHeroAnim.Land] = new CAnimationContent("Sprites/Her_Time/Her_Time_Normal_Jump_Land_p", 0, 1);
				    m_aGenericAnimation[a_iIndex, (int)EHeroAnim.Move] = new CAnimationContent("Sprites/Her_Time/Her_Time_Normal_Walk_p", 0, 1);
				    m_aGenericAnimation[a_iIndex, (int)EHeroAnim.UsePower] = new CAnimationContent("Sprites/Her_Time/Her_Time_Normal_Power_p", 0, 1);
				    m_aGenericAnimation[a_iIndex, (int)EHeroAnim.Stoned] = new CAnimationContent("Sprites/Her_Time/Her_Time_Normal_Stoned_p", 0, 1);
				    m_aGenericAnimation[a_iIndex, (int)EHeroAnim.WinPoint] = new CAnimationContent("Sprites/Her_Time/Her_Time_Win_Point_p", 0, 1);
				    m_aGenericAnimation[a_iIndex, (int)EHeroAnim.LosePoint] = new CAnimationContent("Sprites/Her_Time/Her_Time_Lose_Point_p", 0, 1);
				    m_aGenericAnimation[a_iIndex, (int)EHeroAnim.Defeat] = new CAnimationContent("Sprites/Her_Time/Her_Time_Lose_Match_p", 0, 1);
				    m_aGenericAnimation[a_iIndex, (int)EHeroAnim.Static_Alt] = new CAnimationContent("Sprites/Her_Time/Her_Time_Normal_Static_Alter_p", 0, 1);

					break;
				    
				case (int)EHero.HERO_WIND:
				   
				    m_aGenericAnimation[a_iIndex, (int)EHeroAnim.Jump] = new CAnimationContent("Sprites/Her_Wind/Her_Wind_Normal_Jump_Impulse_p", 0, 1);
				    m_aGenericAnimation[a_iIndex, (int)EHeroAnim.Jump_Static] = new CAnimationContent("Sprites/Her_Wind/Her_Wind_Normal_Jump_Static_p", 0, 1);
				    m_aGenericAnimation[a_iIndex, (int)EHeroAnim.Land] = new CAnimationContent("Sprites/Her_Wind/Her_Wind_Normal_Jump_Land_p", 0, 1);
				    m_aGenericAnimation[a_iIndex, (int)EHeroAnim.Move] = new CAnimationContent("Sprites/Her_Wind/Her_Wind_Normal_Walk_p", 0, 1);
				    m_aGenericAnimation[a_iIndex, (int)EHeroAnim.UsePower] = new CAnimationContent("Sprites/Her_Wind/Her_Wind_Normal_Power_p", 0, 1);
				    m_aGenericAnimation[a_iIndex, (int)EHeroAnim.Stoned] = new CAnimationContent("Sprites/Her_Wind/Her_Wind_Normal_Stoned_p", 0, 1);
				    m_aGenericAnimation[a_iIndex, (int)EHeroAnim.WinPoint] = new CAnimationContent("Sprites/Her_Wind/Her_Wind_Win_Point_p", 0, 1);
				    m_aGenericAnimation[a_iIndex, (int)EHeroAnim.LosePoint] = new CAnimationContent("Sprites/Her_Wind/Her_Wind_Lose_Point_p", 0, 1);
				    m_aGenericAnimation[a_iIndex, (int)EHeroAnim.Defeat] = new CAnimationContent("Sprites/Her_Wind/Her_Wind_Lose_Match_p", 0, 1);
				    m_aGenericAnimation[a_iIndex, (int)EHeroAnim.Static_Alt] = new CAnimationContent("Sprites/Her_Wind/Her_Wind_Normal_Static_Alter_p", 0, 1);

					break;
			}
		}
		
		/// <summary>
		/// Loads one portrait into m_aHeroTexture, mapping each EHero value to its own folder. An
		/// unmatched index leaves the slot null.
		/// </summary>
		protected void LoadHeroImage(int a_iIndex)
		{
			CGraphicManager l_GraphMgr = CGraphicManager.GetInstance();
			switch(a_iIndex)
			{
				case (int)EHero.HERO_BLOBBY:
					m_aHeroTexture[a_iIndex] = l_GraphMgr.GetContentManager().Load<Texture2D>("Sprites/Her_Normal/jumper");
					break;
				
				case (int)EHero.HERO_BAR:
					m_aHeroTexture[a_iIndex] = l_GraphMgr.GetContentManager().Load<Texture2D>("Sprites/Her_Batte/batte");	
					break;
				
				case (int)EHero.HERO_CAMERA:
					m_aHeroTexture[a_iIndex] = l_GraphMgr.GetContentManager().Load<Texture2D>("Sprites/Her_Camera/camera");
					break;
				
				case (int)EHero.HERO_CANON:
					m_aHeroTexture[a_iIndex] = l_GraphMgr.GetContentManager().Load<Texture2D>("Sprites/Her_Canon/canon");	
					break;
				
				case (int)EHero.HERO_SPY:
					m_aHeroTexture[a_iIndex] = l_GraphMgr.GetContentManager().Load<Texture2D>("Sprites/Her_Spy/spy");
					break;
				
				case (int)EHero.HERO_TARZAN:
					m_aHeroTexture[a_iIndex] = l_GraphMgr.GetContentManager().Load<Texture2D>("Sprites/Her_glue/Her_Glue");
					break;
				
				case (int)EHero.HERO_TIME:
					m_aHeroTexture[a_iIndex] = l_GraphMgr.GetContentManager().Load<Texture2D>("Sprites/Her_Time/time");
					break;
				
				case (int)EHero.HERO_WIND:
					m_aHeroTexture[a_iIndex] = l_GraphMgr.GetContentManager().Load<Texture2D>("Sprites/Her_Wind/wind");
					break;
			}
		}
		
		/// <summary>
		/// Works even before LoadContent, because the array comes from the constructor. It returns
		/// null for any sound that neither loader has stored yet.
		/// </summary>
		public CSound GetSound(EContentSound a_eSound)
		{
			return m_aSounds[(int)a_eSound];
		}

		/// <summary>
		/// LoadContent does not call this method, so these menu sounds exist only if a caller runs
		/// it. Its entries share the array with LoadGameSounds, so overlapping slots hold whichever
		/// loader ran last.
		/// </summary>
		public void LoadMenuSounds()
		{
			//--Musiques
			this.m_aSounds[(int)EContentSound.HitBall12D] = new CSound("Audio/sound_hitball1");
			// Wind is created here with true as a second argument. LoadGameSounds later replaces
			// this entry with a one-argument CSound, so after LoadContent the Wind slot holds the
			// game version.
			this.m_aSounds[(int)EContentSound.Wind] = new CSound("Audio/wind", true);
			
			// The menu entries sit under Audio/menu; Point, Victory and Defait come from
			// Audio/global.
			this.m_aSounds[(int)EContentSound.Select] = new CSound("Audio/menu/select");
			this.m_aSounds[(int)EContentSound.Click] = new CSound("Audio/menu/click");
			this.m_aSounds[(int)EContentSound.Wrong] = new CSound("Audio/menu/wrong");
			this.m_aSounds[(int)EContentSound.Back] = new CSound("Audio/menu/back");
			this.m_aSounds[(int)EContentSound.Point] = new CSound("Audio/global/point");
			this.m_aSounds[(int)EContentSound.Victory] = new CSound("Audio/global/victory");
			this.m_aSounds[(int)EContentSound.Defait] = new CSound("Audio/global/defait");
		}
		
		/// <summary>
		/// Called at the end of LoadContent, just before m_bLoadingDone is set. Each line builds a
		/// new CSound and overwrites whatever the slot held before.
		/// </summary>
		protected void LoadGameSounds()
		{
			//--game contacts
			this.m_aSounds[(int)EContentSound.HitBall1] = new CSound("Audio/sound_hitball1");
			this.m_aSounds[(int)EContentSound.SingeHit] = new CSound("Audio/character/singe_hit");
			this.m_aSounds[(int)EContentSound.Monkey] = new CSound("Audio/character/monkey");
			
			//--Selection
			this.m_aSounds[(int)EContentSound.Wind] = new CSound("Audio/wind");
			
			//--game field
			this.m_aSounds[(int)EContentSound.SnowWave0] = new CSound("Audio/field/Snow_Wave0", true);
			this.m_aSounds[(int)EContentSound.SnowWave1] = new CSound("Audio/field/Snow_Wave1");
			this.m_aSounds[(int)EContentSound.SnowWave2] = new CSound("Audio/field/Snow_Wave2");
			this.m_aSounds[(int)EContentSound.SnowWave3] = new CSound("Audio/field/Snow_Wave3");
			this.m_aSounds[(int)EContentSound.SnowWave4] = new CSound("Audio/field/Snow_Wave4");
			this.m_aSounds[(int)EContentSound.Jungle] = new CSound("Audio/field/jungle", true);
			this.m_aSounds[(int)EContentSound.JungleBird1] = new CSound("Audio/field/Jungle_Bird1");
			this.m_aSounds[(int)EContentSound.JungleBird2] = new CSound("Audio/field/Jungle_Bird2");
			this.m_aSounds[(int)EContentSound.JungleBird3] = new CSound("Audio/field/Jungle_Bird3");
			this.m_aSounds[(int)EContentSound.JungleBird4] = new CSound("Audio/field/Jungle_Bird4");
			this.m_aSounds[(int)EContentSound.Ville] = new CSound("Audio/field/ville", true);
			this.m_aSounds[(int)EContentSound.BeachAmbiant] = new CSound("Audio/field/Beach_Ambiant", true);
			this.m_aSounds[(int)EContentSound.BeachBird] = new CSound("Audio/field/Beach_Bird");
			
			//--Murs
			this.m_aSounds[(int)EContentSound.Mur] = new CSound("Audio/global/mur");
			// Mur and GlueMur are separate slots loaded from different folders, Audio/global and
			// Audio/character/glue.
			this.m_aSounds[(int)EContentSound.GlueMur] = new CSound("Audio/character/glue/mur");
			
			//--PowerUps
			this.m_aSounds[(int)EContentSound.Bonus] = new CSound("Audio/global/bonus");
			
			//--Personnalités
			//-Balloon
			this.m_aSounds[(int)EContentSound.HitBall5] = new CSound("Audio/sound_hitball5");
			
			//-Ballon orange
			this.m_aSounds[(int)EContentSound.HitBall53D] = new CSound("Audio/sound_hitball5");
			//-Basket
			this.m_aSounds[(int)EContentSound.BlocHit] = new CSound("Audio/blochit");
			
			//--Jumper
			this.m_aSounds[(int)EContentSound.Jump] = new CSound("Audio/character/jump");
			// Power reads sound_power from the Audio root, while the other entries in this group
			// read from Audio/character.
			this.m_aSounds[(int)EContentSound.Power] = new CSound("Audio/sound_power");
			this.m_aSounds[(int)EContentSound.Land] = new CSound("Audio/character/land");
			this.m_aSounds[(int)EContentSound.GaugeFull] = new CSound("Audio/character/gauge_full");
			this.m_aSounds[(int)EContentSound.Move] = new CSound("Audio/character/move");
			
			//--Batte
			this.m_aSounds[(int)EContentSound.BatPower] = new CSound("Audio/character/batte/pouvoir");
			// Both bat entries come from Audio/character/batte.
			this.m_aSounds[(int)EContentSound.BatWrong] = new CSound("Audio/character/batte/wrong");
			
			//--Canon
			this.m_aSounds[(int)EContentSound.SnowBallTrow] = new CSound("Audio/field/snowball_throw");
			// SnowBall and SnowBallTrow come from Audio/field. BonusFall on the next line comes
			// from Audio/global.
			this.m_aSounds[(int)EContentSound.SnowBall] = new CSound("Audio/field/snowball");
			this.m_aSounds[(int)EContentSound.BonusFall] = new CSound("Audio/global/bonus_fall");
			
			//--Jumpers
			this.m_aSounds[(int)EContentSound.JumperPower] = new CSound("Audio/character/jumper/power");
			
			//--Canon
			this.m_aSounds[(int)EContentSound.CanonFire] = new CSound("Audio/character/canon/canon_fire");
			// Explosion is taken from Audio/global, while the other canon entries come from
			// Audio/character/canon.
			this.m_aSounds[(int)EContentSound.MissileLaunch] = new CSound("Audio/character/canon/missile_launch");
			this.m_aSounds[(int)EContentSound.Explosion] = new CSound("Audio/global/explosion");
			this.m_aSounds[(int)EContentSound.Roule] = new CSound("Audio/character/canon/roule");
			
			//--Spy
			this.m_aSounds[(int)EContentSound.Coughing] = new CSound("Audio/character/spy/coughing");
			
			//--Time
			this.m_aSounds[(int)EContentSound.Slap] = new CSound("Audio/sound_slap");
			
			//--Poisse
			this.m_aSounds[(int)EContentSound.GlueBalle] = new CSound("Audio/character/glue/balle");
			// GlueBalle, GlueAvale and GlueMove all read from Audio/character/glue, the same
			// folder as GlueMur above.
			this.m_aSounds[(int)EContentSound.GlueAvale] = new CSound("Audio/character/glue/avale");
			this.m_aSounds[(int)EContentSound.GlueMove] = new CSound("Audio/character/glue/move");
		}
	}
}
