using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using SoulEngine.Game;
using Xunit;

namespace MadVolley.Tests
{
    /// <summary>
    /// A local match, from the Params screen through VS and the match to Game over, and
    /// the rules it is scored by. The menus are chained as the program chains them; a rally is
    /// ended through CBVGameManager.SetTeamLosePoint, the call the ball makes when it lands, and
    /// the end-of-point delay runs out frame by frame.
    /// </summary>
    public class LocalMatchTests
    {
        private static readonly System.TimeSpan Timeout = System.TimeSpan.FromSeconds(30);

        private static CState Current()
        {
            return CGame.m_StateMachine.GetStateCurrent();
        }

        private static void GoTo(EMenuIndex a_eIndex)
        {
            CGame.m_StateMachine.SetStateCurrentIndex((int)a_eIndex);
        }

        /// <summary>
        /// Local game's Quick entry, then Params (singles; a_iPointsButton 0, 1 or 2 picks 5, 10 or
        /// 15 points and a_iSetsButton 0, 1 or 2 picks 1, 2 or 3 sets, as the host's sync does;
        /// the choices outlive the screen, so each test makes its own), Hero selection and VS,
        /// which makes the CNormalMode and goes on to the match by itself. a_ChooseHero, when
        /// given, plays Hero selection by keys up to VS instead.
        /// </summary>
        private static CNormalMode StartQuickMatch(int a_iPointsButton, int a_iSetsButton, System.Action a_ChooseHero = null)
        {
            CGame.m_GameMgr.GetGameConfig().SetGameModeIndex(EGameModeIndex.GAME_MODE_QUICK);
            GoTo(EMenuIndex.MENU_PARAMS);
            CMenuStateParams Params = (CMenuStateParams)Current();
            Params.SetButtonValue(0, 0);
            Params.SetButtonValue(1, a_iPointsButton);
            Params.SetButtonValue(3, a_iSetsButton);
            GoTo(EMenuIndex.MENU_HERO_SELECTION);
            if (a_ChooseHero != null)
            {
                a_ChooseHero();
            }
            else
            {
                GoTo(EMenuIndex.MENU_VERSUS);
            }

            Assert.True(GameHarness.RunUntil(() => Current() is CMenuStateGame, Timeout), "VS never led to the match");
            return Assert.IsType<CNormalMode>(CGame.m_CurrentGameMode);
        }

        /// <summary>
        /// Leaves the match as Pause's Quit does, so the next test makes a new one.
        /// </summary>
        private static void LeaveMatch()
        {
            GoTo(EMenuIndex.MENU_START);
            if (CGame.m_CurrentGameMode != null)
            {
                CGame.ResetGame();
            }
        }

        /// <summary>
        /// The ball lands on a_eLoser's side; the frames run until the next serve is placed.
        /// </summary>
        private static void LoseRally(Team a_eLoser)
        {
            CGame.m_GameMgr.SetTeamLosePoint(CGame.m_aBall[0], a_eLoser);
            Assert.True(CGame.m_GameMgr.IsEndOfPoint());
            Assert.True(GameHarness.RunUntil(() => !CGame.m_GameMgr.IsEndOfPoint(), Timeout), "the end of point never ended");
        }

        private static CHero HeroOf(Team a_eTeam)
        {
            return CGame.m_lHero.Find(Hero => Hero.GetRealTeam() == a_eTeam);
        }

        [Fact]
        public void QuickMatchLostFiveNilEndsOnGameOverWithTheRightSideWinningAndADefeatSaved()
        {
            GameHarness.OnGame(() =>
            {
                CSaveManager Save = CSaveManager.GetInstance();
                uint ui32Games = Save.m_ui32GameNb, ui32Victories = Save.m_ui32VictoryNb, ui32Defeats = Save.m_ui32DefeatNb;
                try
                {
                    // Trial: 5 points, 1 set.
                    CNormalMode Mode = StartQuickMatch(0, 0);
                    Assert.Equal(5u, CGame.m_GameMgr.GetGameConfig().GetPointNb());
                    Assert.Equal(1u, CGame.m_GameMgr.GetGameConfig().GetSetNb());

                    // The lone human on the left, an AI hero on the right.
                    Assert.Equal(2, CGame.m_lHero.Count);
                    Assert.False(HeroOf(Team.Team_Left).GetIsAI());
                    Assert.True(HeroOf(Team.Team_Right).GetIsAI());

                    // The left serves first and loses its serve, then loses five rallies on the
                    // right's serve.
                    for (int i = 0; i < 6; ++i)
                    {
                        Assert.False(Mode.IsGameOver());
                        LoseRally(Team.Team_Left);
                    }

                    Assert.True(GameHarness.RunUntil(() => Current() is CMenuStateGameOver, Timeout), "the match never reached Game over");
                    Assert.Equal(1u, Mode.GetNbSets(Team.Team_Right));
                    Assert.Equal(0u, Mode.GetNbSets(Team.Team_Left));
                    Assert.Equal(5u, Mode.GetScoreManager().GetNbPointsInLastSet(Team.Team_Right));
                    Assert.Equal(0u, Mode.GetScoreManager().GetNbPointsInLastSet(Team.Team_Left));

                    // The human's career: one more game, lost.
                    Assert.Equal(ui32Games + 1, Save.m_ui32GameNb);
                    Assert.Equal(ui32Defeats + 1, Save.m_ui32DefeatNb);
                    Assert.Equal(ui32Victories, Save.m_ui32VictoryNb);
                }
                finally
                {
                    LeaveMatch();
                }
            });
        }

        [Fact]
        public void ARallyWonByTheReceiverOnlyMovesTheServe()
        {
            GameHarness.OnGame(() =>
            {
                try
                {
                    CNormalMode Mode = StartQuickMatch(0, 0);
                    Assert.Equal(Team.Team_Left, CGame.m_GameMgr.GetServingTeam());

                    // The server wins: a point for it, and it serves again.
                    LoseRally(Team.Team_Right);
                    Assert.Equal(1u, Mode.GetNbPoints(Team.Team_Left));
                    Assert.Equal(Team.Team_Left, CGame.m_GameMgr.GetServingTeam());

                    // The receiver wins: no point, the serve changes side.
                    LoseRally(Team.Team_Left);
                    Assert.Equal(1u, Mode.GetNbPoints(Team.Team_Left));
                    Assert.Equal(0u, Mode.GetNbPoints(Team.Team_Right));
                    Assert.Equal(Team.Team_Right, CGame.m_GameMgr.GetServingTeam());

                    // Now serving, the right scores when it wins.
                    LoseRally(Team.Team_Left);
                    Assert.Equal(1u, Mode.GetNbPoints(Team.Team_Right));
                    Assert.Equal(Team.Team_Right, CGame.m_GameMgr.GetServingTeam());
                }
                finally
                {
                    LeaveMatch();
                }
            });
        }

        [Fact]
        public void A15PointSetNeedsATwoPointLeadAndTheMatchEndsAtTheChosenSets()
        {
            GameHarness.OnGame(() =>
            {
                Guide.IsTrialMode = false;
                try
                {
                    // Paid version: 15 points, 2 sets to win.
                    CNormalMode Mode = StartQuickMatch(2, 1);
                    Assert.Equal(15u, CGame.m_GameMgr.GetGameConfig().GetPointNb());
                    Assert.Equal(2u, CGame.m_GameMgr.GetGameConfig().GetSetNb());
                    CScoreManager Score = Mode.GetScoreManager();

                    for (uint ui32Set = 1; ui32Set <= 2; ++ui32Set)
                    {
                        Mode.SetNbPoints(Team.Team_Left, 14);
                        Mode.SetNbPoints(Team.Team_Right, 14);
                        Assert.Equal(Team.Team_Left, CGame.m_GameMgr.GetServingTeam());

                        // 15-14 is no set yet.
                        LoseRally(Team.Team_Right);
                        Assert.Equal(15u, Mode.GetNbPoints(Team.Team_Left));
                        Assert.Equal(ui32Set - 1, Mode.GetNbSets(Team.Team_Left));

                        // 16-14 is.
                        LoseRally(Team.Team_Right);
                        Assert.Equal(ui32Set, Mode.GetNbSets(Team.Team_Left));
                        Assert.Equal(0u, Mode.GetNbPoints(Team.Team_Left));
                        Assert.Equal(0u, Mode.GetNbPoints(Team.Team_Right));
                        Assert.Equal(16u, Score.GetNbPointsInLastSet(Team.Team_Left));
                        Assert.Equal(14u, Score.GetNbPointsInLastSet(Team.Team_Right));

                        // One set of two is not the match; the second is.
                        Assert.Equal(ui32Set == 2, Score.IsGameOver());
                    }
                }
                finally
                {
                    Guide.IsTrialMode = true;
                    LeaveMatch();
                }
            });
        }

        [Fact]
        public void TheFourthTouchInARowLosesTheRallyForThatSide()
        {
            GameHarness.OnGame(() =>
            {
                try
                {
                    StartQuickMatch(0, 0);
                    CHero Left = HeroOf(Team.Team_Left);
                    CHero Right = HeroOf(Team.Team_Right);

                    // Three touches, then one by the other side: the count starts again.
                    for (int i = 0; i < 3; ++i)
                    {
                        CGame.m_GameMgr.InformBallCollision(Left);
                    }
                    CGame.m_GameMgr.InformBallCollision(Right);
                    for (int i = 0; i < 3; ++i)
                    {
                        CGame.m_GameMgr.InformBallCollision(Left);
                    }
                    Assert.False(CGame.m_GameMgr.IsEndOfPoint());
                    Assert.Equal(3, CGame.m_GameMgr.GetTeamBallTouch());

                    // The fourth in a row ends the rally against the left.
                    CGame.m_GameMgr.InformBallCollision(Left);
                    Assert.True(CGame.m_GameMgr.IsEndOfPoint());
                    Assert.Equal(Team.Team_Left, CGame.m_GameMgr.GetLosingTeam());
                }
                finally
                {
                    LeaveMatch();
                }
            });
        }

        [Fact]
        public void TheCanonsCannonballLaunchesItsServe()
        {
            GameHarness.OnGame(() =>
            {
                Guide.IsTrialMode = false;
                try
                {
                    // The Canon chosen by keys as a player does (the cursor starts on the last
                    // hero chosen: Blobby, as at the first start).
                    CGame.m_aeHeroIndex[0] = EHero.HERO_BLOBBY;
                    StartQuickMatch(0, 0, () =>
                    {
                        for (int i = 0; i < 3; ++i)
                        {
                            GameHarness.PressKey(Keys.Right);
                        }
                        GameHarness.PressKey(Keys.Enter);
                    });

                    Assert.IsType<CHeroCanon>(HeroOf(Team.Team_Left));
                    Assert.Equal(Team.Team_Left, CGame.m_GameMgr.GetServingTeam());
                    CBall Ball = CGame.m_aBall[0];
                    Assert.False(Ball.GetLaunched());
                    Vector2 v2ServeSpot = Ball.GetPosition();

                    // The jump input, held as a player holds it (a jump reads a held key), fires a
                    // cannonball up into the serve ball, which flies off.
                    GameHarness.HoldKeys(Keys.Enter);
                    Assert.True(GameHarness.RunUntil(() => Ball.GetLaunched(), Timeout), "the cannonball never launched the serve");
                    GameHarness.RunFrames(10);
                    Assert.NotEqual(v2ServeSpot, Ball.GetPosition());
                }
                finally
                {
                    GameHarness.HoldKeys();
                    Guide.IsTrialMode = true;
                    LeaveMatch();
                }
            });
        }

        [Fact]
        public void AnAIUnregisteredBeforeItsSpyStartsLeavesTheAIManager()
        {
            GameHarness.EnsureStarted();
            GameHarness.Invoke(() =>
            {
                // A Spy made for the right side, as CreateHeros makes an AI hero: its real team is
                // only taken when it starts, so until then it differs from its team.
                CAIPlayer AI = new CAIPlayer();
                AI.SetHero(CGame.GetInstance().CreateHero(EHero.HERO_SPY, 1, Team.Team_Right, true));
                CAIManager Manager = new CAIManager();
                Manager.RegisterAI(AI);
                Manager.UnregisterAI(AI);
                Assert.Empty(Manager.m_lAILeft);
                Assert.Empty(Manager.m_lAIRight);
            });
        }
    }
}
