/*
 * Runs one volleyball match. CreateGameMode builds the static collision geometry (floor, separate
 * side walls for heroes and ball, and a net), the heroes, the field and a hidden HUD. Start resets
 * match state, assigns hero slots, places the ball and, in tournament or story mode, starts a
 * timed intro banner while the heroes are locked. Each frame, Update copies the CScoreManager
 * counts into the HUD, animates the banner and runs the end-of-match countdown that finally raises
 * the finished flag. ReInit, run between points, places the ball again and shows a ROUND banner
 * when a new set has begun. CreateGameMode must run before the other calls because they use the
 * objects it creates; Stop unregisters the collision forms and Unload releases the HUD objects.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SoulEngine;
using SoulEngine.Core;
using SoulEngine.Game;
using SoulEngine.Graphic;
using SoulEngine.Services;
using SoulEngine.Tools;


namespace MadVolley
{
	/// <summary>
	/// Match rules and HUD for one game, built on the shared CGame singletons and this instance's
	/// own CScoreManager.
	/// </summary>
	public class CNormalMode : IGameMode, IUnloadable
	{
		/// <summary>
		/// Builds the level once. Every collision form is registered as static and kept in m_lForms
		/// so Stop can unregister it. The HUD objects are all created hidden, and ShowGame or
		/// Update reveals them.
		/// </summary>
		public void CreateGameMode()
		{
            // All walls and the net are placed relative to this centre. The left half of the court
            // is negative x.
            float l_fFieldCenterX = 0;
			float l_fNetScreenY = 4.35f;

			// Create level
			CRectangle l_Rectangle = new CRectangle();
			// Floor: 17.5 wide and 0.5 high, centred at (0, 0.25). It spans x -8.75 to 8.75 and y
			// 0 to 0.5, and it is the only form that stops heroes, balls and projectiles alike.
			l_Rectangle.m_fHeight = 0.5f;
			l_Rectangle.m_fWidth = 17.5f;
            l_Rectangle.m_v2Position.X = l_fFieldCenterX;
			l_Rectangle.m_v2Position.Y = 0.25f;
			CYellowPages.GetServiceCollision().RegisterFormStatic(l_Rectangle);
			l_Rectangle.SetFormType((uint)EFormType.Wall);
			l_Rectangle.SetFormCollideWithType((uint)(EFormType.Hero | EFormType.Ball | EFormType.Projectile));
			// Exposes the floor globally so other code can test contact with the ground.
			CGame.m_BottomCollisionForm = l_Rectangle;
			m_lForms.Add(l_Rectangle);

			// Left hero wall at x -8, height 100 centred at y 50, so it spans y 0 to 100. The ball
			// uses its own wall further out at -8.65, which lets the ball travel past where heroes
			// are stopped.
			CRectangle l_Rectangle2 = new CRectangle();
			l_Rectangle2.m_fHeight = 100;
			l_Rectangle2.m_fWidth = 0.5f;
            l_Rectangle2.m_v2Position.X = l_fFieldCenterX - 8;
            l_Rectangle2.m_v2Position.Y = 50f;
			CYellowPages.GetServiceCollision().RegisterFormStatic(l_Rectangle2);
			l_Rectangle2.SetFormType((uint)EFormType.Wall);
			l_Rectangle2.SetFormCollideWithType((uint)EFormType.Hero);
			m_lForms.Add(l_Rectangle2);

			// Left ball wall, 0.65 beyond the hero wall.
			CRectangle l_Rectangle3 = new CRectangle();
			l_Rectangle3.m_fHeight = 100;
			l_Rectangle3.m_fWidth = 0.5f;
            l_Rectangle3.m_v2Position.X = l_fFieldCenterX - 8.65f;
            l_Rectangle3.m_v2Position.Y = 50f;
			CYellowPages.GetServiceCollision().RegisterFormStatic(l_Rectangle3);
			l_Rectangle3.SetFormType((uint)EFormType.Wall);
			l_Rectangle3.SetFormCollideWithType((uint)EFormType.Ball);
			m_lForms.Add(l_Rectangle3);

			// Right hero wall, the mirror of the left one at x 8.
			CRectangle l_Rectangle5 = new CRectangle();
			l_Rectangle5.m_fHeight = 100;
			l_Rectangle5.m_fWidth = 0.5f;
            l_Rectangle5.m_v2Position.X = 8f;
            l_Rectangle5.m_v2Position.Y = 50f;
			CYellowPages.GetServiceCollision().RegisterFormStatic(l_Rectangle5);
			l_Rectangle5.SetFormType((uint)EFormType.Wall);
			l_Rectangle5.SetFormCollideWithType((uint)EFormType.Hero);
			m_lForms.Add(l_Rectangle5);

			// Right ball wall at x 8.65, the mirror of the left ball wall.
			CRectangle l_Rectangle6 = new CRectangle();
			l_Rectangle6.m_fHeight = 100;
			l_Rectangle6.m_fWidth = 0.5f;
            l_Rectangle6.m_v2Position.X = 8.65f;
            l_Rectangle6.m_v2Position.Y = 50f;
			CYellowPages.GetServiceCollision().RegisterFormStatic(l_Rectangle6);
			l_Rectangle6.SetFormType((uint)EFormType.Wall);
			l_Rectangle6.SetFormCollideWithType((uint)EFormType.Ball);
			m_lForms.Add(l_Rectangle6);

			// Create net
			CRound l_Net1 = new CRound();
			// Net cap: a circle of radius 0.1 centred at y 4.35 - 0.1 = 4.25, so its top is at the
			// net height of 4.35. It blocks only the ball.
			float l_fNetHalfWidth = 0.1f;
            l_Net1.m_fRadius = l_fNetHalfWidth;
            l_Net1.m_v2Position.X = l_fFieldCenterX;
			l_Net1.m_v2Position.Y = l_fNetScreenY - l_fNetHalfWidth;
			l_Net1.SetFormType((uint)EFormType.Wall);
			l_Net1.SetFormCollideWithType((uint)EFormType.Ball);
			CYellowPages.GetServiceCollision().RegisterFormStatic(l_Net1);
			m_lForms.Add(l_Net1);

			// Net post: height 4.35 centred at 4.35 * 0.5 - 0.1 = 2.075, so it spans y -0.1 to
			// 4.25. Its top meets the cap's centre, which leaves the rounded cap as the surface
			// the ball hits at the top.
			CRectangle l_Net2 = new CRectangle();
			l_Net2.m_fHeight = l_fNetScreenY;
			l_Net2.m_fWidth = 0.2f;
            l_Net2.m_v2Position.X = l_fFieldCenterX;
            l_Net2.m_v2Position.Y = l_fNetScreenY * 0.5f - l_fNetHalfWidth;
			CYellowPages.GetServiceCollision().RegisterFormStatic(l_Net2);
			l_Net2.SetFormType((uint)EFormType.Wall);
			l_Net2.SetFormCollideWithType((uint)EFormType.Ball);
			m_lForms.Add(l_Net2);

			CRectangle l_Net3 = new CRectangle();
			// The heroes' net blocker is twice the net height, centred at 4.35, so it spans y 0 to
			// 8.7, well above the ball's net (cap and post), as in CMiniGameAim.
			l_Net3.m_fHeight = 2 * l_fNetScreenY;
			l_Net3.m_fWidth = 0.2f;
            l_Net3.m_v2Position.X = l_fFieldCenterX;
            l_Net3.m_v2Position.Y = l_fNetScreenY;
			CYellowPages.GetServiceCollision().RegisterFormStatic(l_Net3);
			l_Net3.SetFormType((uint)EFormType.Wall);
			l_Net3.SetFormCollideWithType((uint)EFormType.Hero);
			m_lForms.Add(l_Net3);
			
			// Heroes and ball
			int l_iNbHeroes = 4;
			// Mode index 0 creates 2 heroes. Every other index creates 4.
			if (CGame.m_GameMgr.GetGameConfig().GetModeIndex() == 0)
                l_iNbHeroes = 2;
			CGame.GetInstance().CreateHeros( l_iNbHeroes );
			CGame.m_GameMgr.GetGameStats().Initialize();
			// Set score manager game config
			m_ScoreMgr.SetGameConfig(CGame.m_GameMgr.GetGameConfig());

			// Create field
			CField l_Field = null;
			uint l_fSelectedFieldIndex = CGame.m_GameMgr.GetGameConfig().GetFieldIndex();
			// Field index 4 means a random pick, replaced by CRandom.GetRandomInt(4).
			if (l_fSelectedFieldIndex == 4)
				l_fSelectedFieldIndex = (uint)CRandom.GetRandomInt(4);
			// Only the values 0 to 3 assign a field. Any other index leaves l_Field null when
			// CreateField is called just below.
			switch (l_fSelectedFieldIndex)
			{
				case 0:
					l_Field = new CFieldBeach(); 
					break;
				case 1:
					l_Field = new CFieldJungle(); 
					break;
				case 2:
					l_Field = new CFieldSnow(); 
					break;
				case 3:
					l_Field = new CFieldCity();
					break;
			}
			// Stores the resolved index rather than 4, so GetFieldIndex reports the field actually
			// built.
			m_i32FieldIndex = (int)l_fSelectedFieldIndex;
			l_Field.CreateField(
				CGame.m_GraphicManager,
				CGame.m_FXManager,
				CGame.m_SceneTree,
				true);
            CGame.SetCurrentField(l_Field);

			// Create score text2D
			m_Text2DScorePointLeft = new CText2D();
            // The left score sits 0.16 left of centre and is right-aligned, so extra digits grow
            // outward away from the centre. The right score mirrors this.
            m_Text2DScorePointLeft.SetPosition(new Vector2(-SCORE_X_OFFSET,0.75f));
			m_Text2DScorePointLeft.SetSize(new Vector2(0.2f, 0.2f));
            m_Text2DScorePointLeft.SetColor(Color.DarkBlue);
            m_Text2DScorePointLeft.SetText("0");
            m_Text2DScorePointLeft.SetVisible(false);
            m_Text2DScorePointLeft.SetFontIndex((int)Font.Score);
            m_Text2DScorePointLeft.SetAlign(CText2D.ETextAlign.Right);
			CGame.m_Text2DManager.RegisterText2D(m_Text2DScorePointLeft);

            m_Text2DScorePointRight = new CText2D();
            m_Text2DScorePointRight.SetPosition(new Vector2(+SCORE_X_OFFSET, 0.75f));
            m_Text2DScorePointRight.SetSize(new Vector2(0.2f, 0.2f));
            m_Text2DScorePointRight.SetColor(Color.DarkBlue);
            m_Text2DScorePointRight.SetText("0");
            m_Text2DScorePointRight.SetVisible(false);
            m_Text2DScorePointRight.SetFontIndex((int)Font.Score);
            m_Text2DScorePointRight.SetAlign(CText2D.ETextAlign.Left);
            CGame.m_Text2DManager.RegisterText2D(m_Text2DScorePointRight);

            // The two banner lines, "ROUND" above and its number below, are animated by Update
            // while m_fNewSetTimer runs.
            m_Text2DNewRound = new CText2D();
            m_Text2DNewRound.SetPosition(new Vector2(0f, 0.25f));
            m_Text2DNewRound.SetSize(new Vector2(1f, 0.5f));
            m_Text2DNewRound.SetColor(Color.DarkBlue);
            m_Text2DNewRound.SetText("ROUND");
            m_Text2DNewRound.SetVisible(false);
            m_Text2DNewRound.SetFontIndex((int)Font.Score);
            m_Text2DNewRound.SetAlign(CText2D.ETextAlign.Center);
			CGame.m_Text2DManager.RegisterText2D(m_Text2DNewRound);

            m_Text2DNewRoundNb = new CText2D();
            m_Text2DNewRoundNb.SetPosition(new Vector2(0f, -0.25f));
            m_Text2DNewRoundNb.SetSize(new Vector2(1f, 0.5f));
            m_Text2DNewRoundNb.SetColor(Color.DarkBlue);
            m_Text2DNewRoundNb.SetText("0");
            m_Text2DNewRoundNb.SetVisible(false);
            m_Text2DNewRoundNb.SetFontIndex((int)Font.Score);
            m_Text2DNewRoundNb.SetAlign(CText2D.ETextAlign.Center);
            CGame.m_Text2DManager.RegisterText2D(m_Text2DNewRoundNb);
            
			// Create 2D quads for score
			CGraphicManager l_GMgr = CGraphicManager.GetInstance();

			var l_ScoreTexture = l_GMgr.GetContentManager().Load<Texture2D>("Sprites/Interface/score");
			Vector2 l_v2ScoreBackgroundSize = new Vector2(0.1f, 0.12f);

			// These positions are only initial. Update recomputes both the size and the position
			// of the score backgrounds every frame.
			m_ScoreBackgroundLeft = l_GMgr.Create2DQuad(new Vector2(-0.11f, 0.75f), l_v2ScoreBackgroundSize, l_ScoreTexture);
			m_ScoreBackgroundLeft.SetVisibility(false);
			m_ScoreBackgroundRight = l_GMgr.Create2DQuad(new Vector2(0.11f, 0.75f), l_v2ScoreBackgroundSize, l_ScoreTexture);
			m_ScoreBackgroundRight.SetVisibility(false);

            // Sets
            Vector2 l_v2SetSize = new Vector2(0.05f, 0.05f * CGame.GetScreenRatio());
            // Each set slot has an empty and a filled marker at the same spot. Update shows the
            // filled marker once a team has won that many sets.
            var l_SetEmptyTexture  = l_GMgr.GetContentManager().Load<Texture2D>("Sprites/Interface/setempty");
            var l_SetFilledTexture = l_GMgr.GetContentManager().Load<Texture2D>("Sprites/Interface/setfilled");
            for(int i = 0; i < m_iMaxNbSets; i++)
            {
                // Slot i on the left is at x -0.08 - 0.06i, which gives -0.08, -0.14 and -0.20.
                // The right slots mirror these at +0.08, +0.14 and +0.20.
                Vector2 l_v2SetPos = new Vector2(-0.08f - 0.06f * i, 0.92f);

                m_aSetsLeftEmpty[i] = l_GMgr.Create2DQuad(l_v2SetPos, l_v2SetSize, l_SetEmptyTexture);
                m_aSetsLeftEmpty[i].SetVisibility(false);
                // Empty markers use depth 0.5 and filled ones 0.4. This gives the two overlapping
                // quads at each slot a fixed draw order.
                m_aSetsLeftEmpty[i].SetLayerDepth(0.5f);
                m_aSetsLeftFilled[i] = l_GMgr.Create2DQuad(l_v2SetPos, l_v2SetSize, l_SetFilledTexture);
                m_aSetsLeftFilled[i].SetVisibility(false);
                m_aSetsLeftFilled[i].SetLayerDepth(0.4f);

                l_v2SetPos = new Vector2(0.08f + 0.06f * i, 0.92f);

                m_aSetsRightEmpty[i] = l_GMgr.Create2DQuad(l_v2SetPos, l_v2SetSize, l_SetEmptyTexture);
                m_aSetsRightEmpty[i].SetVisibility(false);
                m_aSetsRightEmpty[i].SetLayerDepth(0.5f);
                m_aSetsRightFilled[i] = l_GMgr.Create2DQuad(l_v2SetPos, l_v2SetSize, l_SetFilledTexture);
                m_aSetsRightFilled[i].SetVisibility(false);
                m_aSetsRightFilled[i].SetLayerDepth(0.4f);
            }

			// End of game
			m_2DQuadYouWin = l_GMgr.Create2DQuad(new Vector2(-0.5f, 0.2f), new Vector2(1.0f, 0.5f), "Sprites/Interface/youwin");
			// Default places with the win image on the left. Update moves both images to the
			// actual winner's and loser's side at game over.
			m_2DQuadYouWin.SetVisibility(false);
			m_2DQuadYouLose = l_GMgr.Create2DQuad(new Vector2(0.5f, -0.2f), new Vector2(1.0f, 0.5f), "Sprites/Interface/youlose");
			m_2DQuadYouLose.SetVisibility(false);
			
			// New round
            m_2DQuadNewSet = l_GMgr.Create2DQuad(new Vector2(0.0f, 0.0f), new Vector2(1.0f, 1.0f), "Sprites/Interface/textbck");
            // Background of the new-set banner. Update sets its size every frame while the banner
            // is animated.
            m_2DQuadNewSet.SetVisibility(false);

		}
        /// <summary>
        /// Resets per-match state and puts the actors in place. Must follow CreateGameMode and
        /// CGame.SetCurrentField, since it uses the current field, the heroes and the ball.
        /// </summary>
        public void Start()
        {
            m_bFinished = false;
			m_fEndOfMatchTimer = 0.0f;
            m_fNewSetTimer = 0.0f;
            m_bCanDisplayNewSet = false;

			// The two values are compared with the unsigned score as long. -1 never equals any
			// count, so the first Update always rewrites the left text. The right value of 1
			// differs from an opening score of 0.
			m_iPreviousScoreLeft = -1;
			m_iPreviousScoreRight = 1;
            // The first serve of a match goes to the left team.
            m_eServingTeam = Team.Team_Left;

            CGame.m_CurrentField.Start();

            // Slot per hero: the first left hero gets 0 and any later left hero 1. The first right
            // hero gets 2 and any later right hero 3. For example, with 4 heroes in list order L,
            // R, L, R, the slots are 0, 2, 1, 3.
            int[] l_aCount = new int[2];
            l_aCount[0] = 0;
            l_aCount[1] = 0;
            uint l_ui32Index = 0;
            foreach (CHero l_Hero in CGame.m_lHero)
            {
                if (l_Hero.GetTeam() == Team.Team_Left)
                {
                    l_aCount[0]++;
                    if (l_aCount[0] == 1)
                        l_ui32Index = 0;
                    else
                        l_ui32Index = 1;
                }
                else
                {
                    l_aCount[1]++;
                    if (l_aCount[1] == 1)
                        l_ui32Index = 2;
                    else
                        l_ui32Index = 3;
                }
                l_Hero.SetPosIndex(l_ui32Index);
                l_Hero.Start();
            }
			// Init ball
			CGame.m_aBall[0].Start();
            // Relies on m_eServingTeam having just been reset to the left team.
            InitBallPosition();

			// Init game score counter
			m_ScoreMgr.Initialize();

            // Tournament and story matches open with the banner: heroes stay locked until Update
            // counts m_fNewSetTimer down to zero and unlocks them.
            if (CGame.m_GameMgr.GetGameConfig().GetGameModeIndex() == EGameModeIndex.GAME_MODE_TOURNAMENT || CGame.m_GameMgr.GetGameConfig().GetGameModeIndex() == EGameModeIndex.GAME_MODE_STORY)
            {
                CGame.m_GameMgr.SetHeroLocked(true);
                m_fNewSetTimer = NEW_SET_DUR;
                string l_sRoundName;
                if (CGame.m_GameMgr.GetGameConfig().GetGameModeIndex() == EGameModeIndex.GAME_MODE_TOURNAMENT)
                {
                    uint l_ui32MatchIndex = CGame.m_GameMgr.GetTournamentManager().GetMatchIndex();
                    // Match index 0-3 gives a quarter-final, 4-5 a semi-final, and 6 or more a
                    // final.
                    if (l_ui32MatchIndex < 4)
                        l_sRoundName = CLocalization.GetLocText(ELocText.QuarterFinal);
                    else if (l_ui32MatchIndex < 6)
                        l_sRoundName = CLocalization.GetLocText(ELocText.SemiFinal);
                    else
                        l_sRoundName = CLocalization.GetLocText(ELocText.Final);
                    m_Text2DNewRoundNb.SetText(l_sRoundName);
                    // A smaller height factor for this line than the 0.5 used elsewhere. Update
                    // multiplies it by the animated scale.
                    m_fText2DNewRoundNbSize = 0.3f;
                    m_Text2DNewRound.SetText(CLocalization.GetLocText(ELocText.Match));
                }
                else
                {
                    uint l_ui32NbHeroToKill = CGame.m_GameMgr.GetStoryManager().GetNbHeroToKill();
                    uint l_ui32NbHeroTotal = 5;
                    // Shows how many of the 5 opponents are already beaten. For example, 3 left to
                    // beat gives "2 / 5".
                    l_sRoundName = string.Format("{0} / {1}", (l_ui32NbHeroTotal - l_ui32NbHeroToKill), l_ui32NbHeroTotal);
                    m_fText2DNewRoundNbSize = 0.5f;
                    m_Text2DNewRound.SetText(CLocalization.GetLocText(ELocText.Match));
                    m_Text2DNewRoundNb.SetText(l_sRoundName);
                }
            }
        }

        /// <summary>
        /// Puts the ball at the serve spot in the serving team's half: x -3.875 for the left team
        /// or +3.875 for the right team, at height 3.915.
        /// </summary>
        protected void InitBallPosition()
        {
			Vector2 p_pos = Vector2.Zero;
			if (m_eServingTeam == Team.Team_Left)
			{
				p_pos.X = -3.875f;
				p_pos.Y = 3.915f;
			}
			else
			{
				p_pos.X = 3.875f;
				p_pos.Y = 3.915f;
			}
			CGame.m_aBall[0].SetPosition(p_pos);
        }
		/// <summary>
		/// Reveals the score HUD. Only the first GetSetNb set slots show an empty marker, and the i
		/// &lt; count test also holds when the configured number exceeds the 3 slots. Banner texts
		/// are left to Update.
		/// </summary>
		public void ShowGame()
		{
			m_Text2DScorePointLeft.SetVisible(true);
			m_Text2DScorePointRight.SetVisible(true);
			m_ScoreBackgroundLeft.SetVisibility(true);
			m_ScoreBackgroundRight.SetVisibility(true);
            uint l_ui32NbSets = CGame.m_GameMgr.GetGameConfig().GetSetNb();
            for (int i = 0; i < m_iMaxNbSets; i++)
            {
                m_aSetsLeftEmpty[i].SetVisibility(i < l_ui32NbSets);
                m_aSetsLeftFilled[i].SetVisibility(false);

                m_aSetsRightEmpty[i].SetVisibility(i < l_ui32NbSets);
                m_aSetsRightFilled[i].SetVisibility(false);
            }
		}
		/// <summary>
		/// Hides every HUD element, including the banner and the end-of-match images.
		/// </summary>
		public void HideGame()
		{
			m_Text2DScorePointLeft.SetVisible(false);
			m_Text2DScorePointRight.SetVisible(false);
			m_ScoreBackgroundLeft.SetVisibility(false);
			m_ScoreBackgroundRight.SetVisibility(false);
			m_2DQuadYouWin.SetVisibility(false);
			m_2DQuadYouLose.SetVisibility(false);
            m_2DQuadNewSet.SetVisibility(false);
            m_Text2DNewRound.SetVisible(false);
            m_Text2DNewRoundNb.SetVisible(false);
            for (int i = 0; i < m_iMaxNbSets; i++)
            {
                m_aSetsLeftEmpty[i].SetVisibility(false);
                m_aSetsLeftFilled[i].SetVisibility(false);
                m_aSetsRightEmpty[i].SetVisibility(false);
                m_aSetsRightFilled[i].SetVisibility(false);
            }
		}

        /// <summary>
        /// Per-frame step: sync the HUD with the score manager, then run either the end-of-match
        /// countdown or the game-over check and the banner animation. Timers use real delta time.
        /// </summary>
        public void Update(CTimeManager a_Time)
        {
			// Cleared at the start of each Update. IsScoreChangedThisFrame therefore reports only
			// score setters called since this point.
			m_bScoreChangedThisFrame = false;

            uint l_ui32LeftSetNb = m_ScoreMgr.GetNbSets(Team.Team_Left);
            uint l_ui32RightSetNb = m_ScoreMgr.GetNbSets(Team.Team_Right);

            uint l_ui32LeftPointNb = m_ScoreMgr.GetNbPoints(Team.Team_Left);
            uint l_ui32RightPointNb = m_ScoreMgr.GetNbPoints(Team.Team_Right);
            // While the banner or the end-of-match countdown runs, the points of the last set are
            // shown instead of the current counts.
            if (m_fNewSetTimer > 0 || m_fEndOfMatchTimer > 0)
            {
                l_ui32LeftPointNb = m_ScoreMgr.GetNbPointsInLastSet(Team.Team_Left);
                l_ui32RightPointNb = m_ScoreMgr.GetNbPointsInLastSet(Team.Team_Right);
            }

			// Text is rebuilt only when the shown value changes.
			if (l_ui32LeftPointNb != m_iPreviousScoreLeft)
			{
				m_iPreviousScoreLeft = (int)l_ui32LeftPointNb;
				m_Text2DScorePointLeft.SetText(l_ui32LeftPointNb.ToString());
			}
			if (l_ui32RightPointNb != m_iPreviousScoreRight)
			{
				m_iPreviousScoreRight = (int)l_ui32RightPointNb;
				m_Text2DScorePointRight.SetText(l_ui32RightPointNb.ToString());
			}

            uint l_ui32NbSets = CGame.m_GameMgr.GetGameConfig().GetSetNb();
            // Loops up to the configured number of sets, which must not exceed m_iMaxNbSets or the
            // arrays overflow. Slot i is filled once that team has won more than i sets.
            for (int i = 0; i < l_ui32NbSets; i++)
            {
                m_aSetsLeftFilled[i].SetVisibility(i < l_ui32LeftSetNb);
                m_aSetsRightFilled[i].SetVisibility(i < l_ui32RightSetNb);
            }

			// Update score background
			Vector2 l_v2Size = m_Text2DScorePointLeft.GetRealTextSize();
			// Background size = (text width + 0.01, text height - 0.04) / 0.92. For example, a
			// text size of (0.05, 0.12) gives about (0.065, 0.087).
			l_v2Size.X = l_v2Size.X + 0.01f; // Extra margin
			l_v2Size.Y = l_v2Size.Y - 0.04f;
			l_v2Size = l_v2Size / 0.92f;
			m_ScoreBackgroundLeft.SetSize(l_v2Size);
			// Shifting by half the width moves the quad outward as its width grows. The right
			// background mirrors this at +0.055.
			Vector2 l_v2Position = new Vector2(-0.055f - 0.5f * l_v2Size.X,0.755f);
			m_ScoreBackgroundLeft.SetPosition(l_v2Position);

			l_v2Size = m_Text2DScorePointRight.GetRealTextSize();
			l_v2Size.X = l_v2Size.X + 0.01f; // Extra margin
			l_v2Size.Y = l_v2Size.Y - 0.04f;
			l_v2Size = l_v2Size / 0.92f;
			m_ScoreBackgroundRight.SetSize(l_v2Size);
			l_v2Position.X = 0.055f + 0.5f * l_v2Size.X;
			l_v2Position.Y = 0.755f;
			m_ScoreBackgroundRight.SetPosition(l_v2Position);

			// The serving side is read from the game manager, not from m_eServingTeam. Its
			// background turns gold and the other turns white.
			if (CGame.m_GameMgr.GetServingTeam() == Team.Team_Left)
			{
				m_ScoreBackgroundLeft.SetColor(Color.Gold);
				m_ScoreBackgroundRight.SetColor(Color.White);
			}
			else
			{
				m_ScoreBackgroundLeft.SetColor(Color.White);
				m_ScoreBackgroundRight.SetColor(Color.Gold);
			}

			// m_bFinished, and so IsGameOver, turns true only after this 3-second countdown ends,
			// not at the moment the score manager reports the end.
			if (m_fEndOfMatchTimer > 0.0f)
			{
				m_fEndOfMatchTimer -= a_Time.m_fRealDeltaTime;
				if (m_fEndOfMatchTimer <= 0.0f)
					m_bFinished = true;
			}
			else
			{
                // Check game over
                if (m_ScoreMgr.IsGameOver())
                {
					// Locks the heroes and starts the countdown. The win and lose images are shown
					// right away.
					CGame.m_GameMgr.SetHeroLocked(true); // Lock players
					m_fEndOfMatchTimer = END_OF_MATCH_DUR;
					Team l_eWinningTeam;
                    // The team with more sets wins. An equal count falls to the right team.
                    if (m_ScoreMgr.GetNbSets(Team.Team_Left) > m_ScoreMgr.GetNbSets(Team.Team_Right))
                    {
						// Left team won
						m_2DQuadYouWin.SetPosition(new Vector2(-0.5f, 0.2f));
						m_2DQuadYouLose.SetPosition(new Vector2(0.5f, -0.2f));
						l_eWinningTeam = Team.Team_Left;
					}
					else
					{
						m_2DQuadYouWin.SetPosition(new Vector2(0.5f, 0.2f));
						m_2DQuadYouLose.SetPosition(new Vector2(-0.5f, -0.2f));
						l_eWinningTeam = Team.Team_Right;
					}
					m_2DQuadYouWin.SetVisibility(true);
					m_2DQuadYouLose.SetVisibility(true);
                    foreach (CHero l_Hero in CGame.m_lHero)
                    {
						// Each hero's animation is chosen from GetRealTeam, not GetTeam.
						l_Hero.LaunchEndOfMatchAnimation(l_Hero.GetRealTeam() == l_eWinningTeam);
                    }
					CGame.m_GameMgr.PlayEndOfMatchSound(l_eWinningTeam);
				}
                else
                {
                    // Banner animation over NEW_SET_DUR. When the timer runs out, the heroes are
                    // unlocked and the banner is hidden.
                    if (m_fNewSetTimer > 0.0f)
                    {
                        m_fNewSetTimer -= a_Time.m_fRealDeltaTime;
                        if (m_fNewSetTimer <= 0.0f)
                        {
                            m_fNewSetTimer = 0.0f;
                            CGame.m_GameMgr.SetHeroLocked(false); //Unlock players
                            m_2DQuadNewSet.SetVisibility(false);
                            m_Text2DNewRound.SetVisible(false);
                            m_Text2DNewRoundNb.SetVisible(false);
                        }
                        else
                        {
                            float l_fCurrentValue;
                            // Scale by elapsed time t: it grows from 0.2 to 1.0 over t 0 to 0.75,
                            // holds 1.0 until t = 1.125, then shrinks to 0 at t = 1.5. For
                            // example, t = 0.375 gives 0.2 + 1.6 * 0.375 / 1.5 = 0.6.
                            float l_fTimelife = NEW_SET_DUR - m_fNewSetTimer;
                            if (l_fTimelife < 0.75f)
                                l_fCurrentValue = 0.2f + (1.6f * l_fTimelife / NEW_SET_DUR);
                            else if (l_fTimelife < (NEW_SET_DUR - 0.375f))
                                l_fCurrentValue = 1f;
                            else
                                l_fCurrentValue = (NEW_SET_DUR - l_fTimelife) / 0.375f;
                            // The background is square. The text heights are 0.5 and
                            // m_fText2DNewRoundNbSize times the scale, and their offsets of ±0.25
                            // also scale, so the texts stay within the background.
                            m_2DQuadNewSet.SetSize(new Vector2(l_fCurrentValue, l_fCurrentValue));
                            m_Text2DNewRound.SetSize(new Vector2(l_fCurrentValue, 0.5f * l_fCurrentValue));
                            m_Text2DNewRoundNb.SetSize(new Vector2(l_fCurrentValue, m_fText2DNewRoundNbSize * l_fCurrentValue));

                            m_Text2DNewRound.SetPosition(new Vector2(0f, 0.25f * l_fCurrentValue));
                            m_Text2DNewRoundNb.SetPosition(new Vector2(0f, -0.25f * l_fCurrentValue));
                            m_Text2DNewRound.SetVisible(true);
                            m_Text2DNewRoundNb.SetVisible(true);
                            m_2DQuadNewSet.SetVisibility(true);
                        }
                    }
                }
			}
        }
		/// <summary>
		/// Unregisters each static form added in CreateGameMode. HUD objects are released
		/// separately by Unload.
		/// </summary>
		public void Stop()
		{
            foreach (IForm l_Form in m_lForms)
            {
                CYellowPages.GetServiceCollision().UnregisterFormStatic(l_Form);
            }
		}
        /// <summary>
        /// Resets the actors between points and detects the start of a new set.
        /// </summary>
        public void ReInit()
        {
            if (!m_ScoreMgr.IsGameOver())
            {
                InitBallPosition();
            }
            else
            {
                // Once the match is decided, the ball is parked at (0, 50), high above the court,
                // instead of at a serve spot.
                Vector2 p_pos = Vector2.Zero;
                p_pos.Y = 50;
                CGame.m_aBall[0].SetPosition(p_pos);
            }
            foreach (CHero l_Hero in CGame.m_lHero)
            {
                l_Hero.ReInit();
            }
            CGame.m_aBall[0].ReInit();
            CGame.m_AIManager.Reinit();

            uint l_ui32LeftSetNb = m_ScoreMgr.GetNbSets(Team.Team_Left);
            uint l_ui32RightSetNb = m_ScoreMgr.GetNbSets(Team.Team_Right);

            uint l_ui32LeftPointNb = m_ScoreMgr.GetNbPoints(Team.Team_Left);
            uint l_ui32RightPointNb = m_ScoreMgr.GetNbPoints(Team.Team_Right);

            // A new set is detected when both point counts are back to 0 after at least one point
            // was scored since the last banner. The number is the sets played plus 1, so 1-0 in
            // sets shows "ROUND 2".
            if (m_bCanDisplayNewSet && !m_ScoreMgr.IsGameOver() && (l_ui32LeftPointNb + l_ui32RightPointNb == 0))
            {
                CGame.m_GameMgr.SetHeroLocked(true);
                m_fNewSetTimer = NEW_SET_DUR;
                string l_sRoundName = string.Format("{0}", l_ui32LeftSetNb + l_ui32RightSetNb + 1);
                m_Text2DNewRoundNb.SetText(l_sRoundName);
                m_fText2DNewRoundNbSize = 0.5f;
                m_Text2DNewRound.SetText("ROUND");
                m_bCanDisplayNewSet = false;
                
            }
            else if (l_ui32LeftPointNb + l_ui32RightPointNb > 0)
            {
                // Armed by any point scored. Because Start clears the flag, the first set of a
                // match gets no ROUND banner.
                m_bCanDisplayNewSet = true;
            }
        }

		/// <summary>
		/// Releases every text and quad created in CreateGameMode. Collision forms are not touched
		/// here.
		/// </summary>
		public void Unload()
		{
            m_Text2DScorePointLeft.Unload();
            m_Text2DScorePointRight.Unload();
            m_Text2DNewRound.Unload();
            m_Text2DNewRoundNb.Unload();
            m_ScoreBackgroundLeft.Unload();
			m_ScoreBackgroundRight.Unload();
            m_2DQuadYouWin.Unload();
			m_2DQuadYouLose.Unload();
            m_2DQuadNewSet.Unload();
            for(int i = 0; i < m_iMaxNbSets; i++)
            {
                m_aSetsLeftEmpty[i].Unload();
                m_aSetsLeftFilled[i].Unload();
                m_aSetsRightEmpty[i].Unload();
                m_aSetsRightFilled[i].Unload();
            }
		}

		/// <summary>
		/// Takes effect only at the next InitBallPosition, which ReInit runs while the match is not
		/// over.
		/// </summary>
		public void SetServingTeam(Team a_eTeam)
		{
			m_eServingTeam = a_eTeam;
		}
		public uint GetNbPoints(Team a_eTeam) { return m_ScoreMgr.GetNbPoints(a_eTeam); }
		public uint GetNbSets(Team a_eTeam) { return m_ScoreMgr.GetNbSets(a_eTeam); }

		/// <summary>
		/// Each score setter also raises m_bScoreChangedThisFrame until the next Update clears it.
		/// </summary>
		public void SetNbPoints(Team a_eTeam, uint a_ui32Value)
		{ 
			m_ScoreMgr.SetNbPoints(a_eTeam, a_ui32Value);
			m_bScoreChangedThisFrame = true;
		}
		public void SetNbSets(Team a_eTeam, uint a_ui32Value) 
		{  
			m_ScoreMgr.SetNbSets(a_eTeam, a_ui32Value); 
			m_bScoreChangedThisFrame = true;
		}
		public CScoreManager GetScoreManager() { return m_ScoreMgr; }
		public void AddPoint(Team a_eScoringTeam)
		{
			m_ScoreMgr.AddPoint(a_eScoringTeam);
			m_bScoreChangedThisFrame = true;
		}
		public bool IsScoreChangedThisFrame()
		{
			return m_bScoreChangedThisFrame;
		}
		/// <summary>
		/// Reports the finished flag set after the end-of-match countdown, not
		/// CScoreManager.IsGameOver.
		/// </summary>
		public bool IsGameOver()
		{
			return m_bFinished;
		}

		/// <summary>
		/// This mode always asks for the end-of-point fade.
		/// </summary>
		public bool NeedEndOfPointFade()
		{
			return true;
		}

		/// <summary>
		/// -1 until CreateGameMode has chosen a field.
		/// </summary>
		public int GetFieldIndex()
		{
			return m_i32FieldIndex;
		}

		/// <summary>
		/// Horizontal distance of each score text from the screen centre.
		/// </summary>
		protected const float SCORE_X_OFFSET = 0.16f;
		/// <summary>
		/// Durations in seconds of real time, counted down by Update.
		/// </summary>
		protected const float END_OF_MATCH_DUR = 3.0f;
        protected const float NEW_SET_DUR = 1.5f;
        /// <summary>
        /// Number of set slots per team. Sizes the four marker arrays and bounds every loop over
        /// them.
        /// </summary>
        protected const int m_iMaxNbSets = 3;

		protected float m_fTimer;
		protected int m_iPoints;
		protected bool m_bFinished;
		protected Team m_eServingTeam;
		
		/// <summary>
		/// Positive only while the end-of-match countdown runs.
		/// </summary>
		protected float m_fEndOfMatchTimer;
        protected float m_fNewSetTimer;
        /// <summary>
        /// Set by ReInit after any point and cleared when a ROUND banner is shown, so each new set
        /// triggers one banner.
        /// </summary>
        protected bool m_bCanDisplayNewSet;

        protected CText2D m_Text2DScorePointLeft;
		protected CText2D m_Text2DScorePointRight;
        protected CText2D m_Text2DNewRound;
        protected CText2D m_Text2DNewRoundNb;

        /// <summary>
        /// Every static collision form this mode registered, kept for Stop.
        /// </summary>
        protected List<IForm> m_lForms = new List<IForm>();

        protected CRenderable2DQuad m_ScoreBackgroundLeft, m_ScoreBackgroundRight;
        protected CRenderable2DQuad m_2DQuadYouWin, m_2DQuadYouLose, m_2DQuadNewSet;
        protected CRenderable2DQuad[] m_aSetsLeftEmpty = new CRenderable2DQuad[m_iMaxNbSets];
        protected CRenderable2DQuad[] m_aSetsLeftFilled = new CRenderable2DQuad[m_iMaxNbSets];
        protected CRenderable2DQuad[] m_aSetsRightEmpty = new CRenderable2DQuad[m_iMaxNbSets];
        protected CRenderable2DQuad[] m_aSetsRightFilled = new CRenderable2DQuad[m_iMaxNbSets];
        /// <summary>
        /// Height factor of the banner's number line relative to the animated scale.
        /// </summary>
        protected float m_fText2DNewRoundNbSize = 0.5f;

		protected bool m_bScoreChangedThisFrame;

        /// <summary>
        /// Last point values written to the score texts, used to skip rebuilding unchanged text.
        /// </summary>
        protected int m_iPreviousScoreLeft = -1;
		protected int m_iPreviousScoreRight = 1;

		protected CScoreManager m_ScoreMgr = new CScoreManager();

		/// <summary>
		/// Field actually built, after any random pick.
		/// </summary>
		protected int m_i32FieldIndex = -1;

	}
}
