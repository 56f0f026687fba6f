using System;
using System.Collections.Generic;
using System.Reflection;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using SoulEngine.Game;
using SoulEngine.Services;
using Xunit;

namespace MadVolley.Tests
{
    /// <summary>
    /// The five mini-games, each started with the keys from the Start menu through
    /// Mini-games, its loading screen and VS to the match screen, played to the Mini-game score
    /// screen, and the high-score tables. In the match the test puts the ball where a player would
    /// send it (onto the target, a block, the hero's head, the basket, the sand); the game's own
    /// collisions and rules do the counting.
    /// </summary>
    public class MiniGameTests
    {
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(30);

        private static CState Current()
        {
            return CGame.m_StateMachine.GetStateCurrent();
        }

        private static void GoTo(EMenuIndex a_eIndex)
        {
            CGame.m_StateMachine.SetStateCurrentIndex((int)a_eIndex);
        }

        /// <summary>
        /// From the Start menu: Mini-games, the a_iEntry-th entry, its loading screen, then VS,
        /// which must keep the mode the Mini-games menu made, and the match screen.
        /// </summary>
        private static T StartMiniGame<T>(int a_iEntry) where T : CMiniGame
        {
            // Local game, Xbox Live, Mini-games.
            GameHarness.PressKey(Keys.Down);
            GameHarness.PressKey(Keys.Down);
            GameHarness.PressKey(Keys.Enter);
            Assert.True(GameHarness.RunUntilMenu(EMenuIndex.MENU_MINI_GAMES, Timeout), "Start led to " + (EMenuIndex)GameHarness.GetMenuIndex());

            for (int i = 0; i < a_iEntry; ++i)
            {
                GameHarness.PressKey(Keys.Down);
            }
            GameHarness.PressKey(Keys.Enter);
            T Mode = Assert.IsType<T>(CGame.m_CurrentGameMode);

            bool bLoading = false, bVersus = false;
            Assert.True(GameHarness.RunUntil(() =>
            {
                bLoading |= Current() is CMenuStateMiniGamesLoading;
                bVersus |= Current() is CMenuStateVS;
                return Current() is CMenuStateGame;
            }, TimeSpan.FromSeconds(90)), "the mini-game never reached the match screen; current " + (EMenuIndex)GameHarness.GetMenuIndex());
            Assert.True(bLoading && bVersus, "the match was not reached through the loading screen and VS");
            Assert.Same(Mode, CGame.m_CurrentGameMode);
            Assert.False(Mode.IsGameOver());
            Assert.Equal(0, Mode.GetScore());
            return Mode;
        }

        /// <summary>
        /// Puts the ball there at rest, as the game puts a new ball (CBall.ReInit), so that its
        /// next move starts from there.
        /// </summary>
        private static void PutBall(CBall a_Ball, Vector2 a_v2Position)
        {
            a_Ball.SetPosition(a_v2Position);
            a_Ball.ReInit();
        }

        /// <summary>
        /// Puts the ball on the sand's edge, away from the hero, falling.
        /// </summary>
        private static void DropBall(CBall a_Ball)
        {
            PutBall(a_Ball, new Vector2(-6.5f, 1.2f));
            a_Ball.SetVelocity(new Vector2(0.0f, -5.0f));
            a_Ball.SetLaunched(true);
        }

        /// <summary>
        /// A lost ball: the ball in play lands, and the frames run through the end of the point.
        /// </summary>
        private static void LoseBall()
        {
            DropBall(CGame.m_aBall[0]);
            Assert.True(GameHarness.RunUntil(() => CGame.m_GameMgr.IsEndOfPoint(), Timeout), "the dropped ball never landed");
            Assert.True(GameHarness.RunUntil(() => !CGame.m_GameMgr.IsEndOfPoint(), Timeout), "the end of point never ended");
        }

        /// <summary>
        /// Puts the ball on the hero's head, a little to the net's side, so the hero sends it up
        /// and over: one touch.
        /// </summary>
        private static void TouchBall(CBall a_Ball)
        {
            PutBall(a_Ball, CGame.m_lHero[0].GetPosition() + new Vector2(0.5f, 0.9f));
        }

        private static void AssertScoreScreen(CMiniGame a_Mode, int a_iScore)
        {
            Assert.True(GameHarness.RunUntilMenu(EMenuIndex.MENU_MINI_GAMES_SCORES, Timeout),
                        "the ended mini-game did not lead to its score screen; current " + (EMenuIndex)GameHarness.GetMenuIndex());
            Assert.True(a_Mode.IsGameOver());
            Assert.Same(a_Mode, CGame.m_CurrentGameMode);
            Assert.Equal(a_iScore, a_Mode.GetScore());
        }

        /// <summary>
        /// Leaves the mini-game as the score screen's Quit does, so the next test makes a new one.
        /// </summary>
        private static void LeaveToStart()
        {
            GoTo(EMenuIndex.MENU_START);
            if (CGame.m_CurrentGameMode != null)
            {
                CGame.ResetGame();
            }
        }

        /// <summary>
        /// The high-score tables as they are, so a test that changes them can put them back.
        /// </summary>
        private static object[] KeepTables()
        {
            CSaveManager Save = CSaveManager.GetInstance();
            return new object[] { Save.m_aaui32MiniGameScore.Clone(), Save.m_aaui32MiniGameName.Clone() };
        }

        private static void PutBackTables(object[] a_aTables)
        {
            CSaveManager Save = CSaveManager.GetInstance();
            Array.Copy((uint[,])a_aTables[0], Save.m_aaui32MiniGameScore, Save.m_aaui32MiniGameScore.Length);
            Array.Copy((string[,])a_aTables[1], Save.m_aaui32MiniGameName, Save.m_aaui32MiniGameName.Length);
            Save.SaveHighScore();
        }

        /// <summary>
        /// Waits for the throw to the player, then for it to cross to the player's side, where
        /// Accuracy starts to accept a hit, and sends the ball onto the target.
        /// </summary>
        private static void HitTargetFromPlayersSide(CMiniGameAim a_Aim, CBall a_Ball, CRound a_Target)
        {
            int iScore = a_Aim.GetScore();
            Assert.True(GameHarness.RunUntil(() => a_Ball.GetLaunched() && a_Ball.GetPosition().X < a_Ball.GetRadius() && a_Target.IsAwake(), Timeout),
                        "the thrown ball never reached the player's side");
            // One frame for Accuracy to see the ball on the player's side.
            GameHarness.RunFrames(1);
            a_Ball.SetPosition(a_Target.m_v2Position);
            Assert.True(GameHarness.RunUntil(() => a_Aim.GetScore() != iScore, Timeout), "the hit on the target did not score");
        }

        private static void WaitForThrow(CBall a_Ball)
        {
            Assert.True(GameHarness.RunUntil(() => a_Ball.GetLaunched() && !CGame.m_GameMgr.IsEndOfPoint(), Timeout), "no ball was thrown");
        }

        [Fact]
        public void AccuracyScoresTheStreakOfHitsFromThePlayersSideEndsAfterFiveBallsAndRestartsFromScoreAndPause()
        {
            GameHarness.OnGame(() =>
            {
                try
                {
                    // Trial: Accuracy is the mini-game open to it.
                    CMiniGameAim Aim = StartMiniGame<CMiniGameAim>(0);
                    CBall Ball = CGame.m_aBall[0];
                    CRound Target = GameHarness.GetField<CRound>(Aim, "m_Round");

                    // The throw put on the target before it has reached the player's side is no
                    // hit; it goes on over the net.
                    WaitForThrow(Ball);
                    Ball.SetPosition(Target.m_v2Position);
                    Ball.SetVelocity(new Vector2(-8.0f, 14.0f));
                    GameHarness.RunFrames(2);
                    Assert.Equal(0, Aim.GetScore());

                    // Hits in a row score 1, then 2.
                    HitTargetFromPlayersSide(Aim, Ball, Target);
                    Assert.Equal(1, Aim.GetScore());
                    HitTargetFromPlayersSide(Aim, Ball, Target);
                    Assert.Equal(3, Aim.GetScore());

                    // A lost ball ends the streak: the next hit scores 1.
                    WaitForThrow(Ball);
                    LoseBall();
                    HitTargetFromPlayersSide(Aim, Ball, Target);
                    Assert.Equal(4, Aim.GetScore());

                    // Five balls: the game goes on after the fourth lost, the fifth ends it.
                    for (int i = 2; i <= 5; ++i)
                    {
                        Assert.IsType<CMenuStateGame>(Current());
                        WaitForThrow(Ball);
                        LoseBall();
                    }
                    AssertScoreScreen(Aim, 4);

                    // Restart (the focused button) plays a new Accuracy.
                    GameHarness.PressKey(Keys.Enter);
                    Assert.True(GameHarness.RunUntilMenu(EMenuIndex.MENU_GAME, Timeout), "Restart led to " + (EMenuIndex)GameHarness.GetMenuIndex());
                    CMiniGameAim Restarted = Assert.IsType<CMiniGameAim>(CGame.m_CurrentGameMode);
                    Assert.NotSame(Aim, Restarted);
                    Assert.Equal(0, Restarted.GetScore());

                    // Pause offers Restart in a mini-game: Back, Options, How to play, Restart.
                    GameHarness.PressKey(Keys.P);
                    Assert.True(GameHarness.RunUntilMenu(EMenuIndex.MENU_PAUSE, Timeout), "P led to " + (EMenuIndex)GameHarness.GetMenuIndex());
                    for (int i = 0; i < 3; ++i)
                    {
                        GameHarness.PressKey(Keys.Down);
                    }
                    GameHarness.PressKey(Keys.Enter);
                    Assert.True(GameHarness.RunUntilMenu(EMenuIndex.MENU_GAME, Timeout), "Pause's Restart led to " + (EMenuIndex)GameHarness.GetMenuIndex());
                    Assert.IsType<CMiniGameAim>(CGame.m_CurrentGameMode);
                    Assert.NotSame(Restarted, CGame.m_CurrentGameMode);

                    // Quit, after Restart, goes back to the Start menu.
                    GameHarness.PressKey(Keys.P);
                    Assert.True(GameHarness.RunUntilMenu(EMenuIndex.MENU_PAUSE, Timeout), "P led to " + (EMenuIndex)GameHarness.GetMenuIndex());
                    for (int i = 0; i < 4; ++i)
                    {
                        GameHarness.PressKey(Keys.Down);
                    }
                    GameHarness.PressKey(Keys.Enter);
                    Assert.True(GameHarness.RunUntilMenu(EMenuIndex.MENU_START, Timeout), "Pause's Quit led to " + (EMenuIndex)GameHarness.GetMenuIndex());
                    Assert.Null(CGame.m_CurrentGameMode);
                }
                finally
                {
                    LeaveToStart();
                }
            });
        }

        [Fact]
        public void JuggleScoresEachTouchAndFiveAStarHasMissilesBurstOnTheBallAndEndsAfterThreeBalls()
        {
            GameHarness.OnGame(() =>
            {
                Guide.IsTrialMode = false;
                try
                {
                    CMiniGameJuggle Juggle = StartMiniGame<CMiniGameJuggle>(1);
                    CBall Ball = CGame.m_aBall[0];
                    List<CMissile> lMissile = GameHarness.GetField<List<CMissile>>(Juggle, "m_lMissiles");
                    CMissile Star = GameHarness.GetField<CMissile>(Juggle, "m_MissileBonus");
                    CHero Hero = CGame.m_lHero[0];

                    // The hero sends the ball up, and again each time it has come back down,
                    // until a missile and then the star fall. The first missile is put on the
                    // ball: it bursts there. The later ones are let out of the way, so that none
                    // meets the ball by the hero's head.
                    int iTouchNb = 0;
                    bool bMissileMet = false;
                    Assert.True(GameHarness.RunUntil(() =>
                    {
                        foreach (CMissile Missile in lMissile)
                        {
                            if (Missile.IsAlive() && !bMissileMet)
                            {
                                // Met on the ball's way down, away from the last touch.
                                if (Ball.GetLaunched() && Ball.GetVelocity().Y < 0.0f)
                                {
                                    Ball.SetPosition(new Vector2(0.0f, 5.0f));
                                    Ball.SetVelocity(Vector2.Zero);
                                    Missile.SetPosition(new Vector2(0.0f, 5.5f));
                                    GameHarness.RunFrames(1);
                                    Assert.False(Missile.IsAlive(), "the missile went through the ball");
                                    bMissileMet = true;
                                }
                            }
                            else if (Missile.IsAlive())
                            {
                                Missile.KillMissile(false);
                            }
                        }
                        if (Star.IsAlive())
                        {
                            return true;
                        }
                        if (!CGame.m_GameMgr.IsEndOfPoint() && (!Ball.GetLaunched() || Ball.GetVelocity().Y < 0.0f))
                        {
                            TouchBall(Ball);
                            ++iTouchNb;
                        }
                        return false;
                    }, TimeSpan.FromSeconds(90)), "no star fell while the ball was kept up");
                    Assert.True(bMissileMet, "no missile fell while the ball was kept up");
                    Assert.False(CGame.m_GameMgr.IsEndOfPoint());
                    GameHarness.RunFrames(1);
                    Assert.Equal(iTouchNb, Juggle.GetScore());

                    // The star caught by the hero is worth 5.
                    Star.SetPosition(Hero.GetPosition() + new Vector2(0.0f, 0.3f));
                    Assert.True(GameHarness.RunUntil(() => !Star.IsAlive(), Timeout), "the star on the hero was not caught");
                    Assert.Equal(iTouchNb + 5, Juggle.GetScore());

                    // Three balls.
                    LoseBall();
                    LoseBall();
                    Assert.IsType<CMenuStateGame>(Current());
                    LoseBall();
                    AssertScoreScreen(Juggle, iTouchNb + 5);
                }
                finally
                {
                    Guide.IsTrialMode = true;
                    LeaveToStart();
                }
            });
        }

        [Fact]
        public void StaminaScoresOnlyTheDarkHerosReturnsOfTouchedBallsAndEndsAtTheFirstLostBall()
        {
            GameHarness.OnGame(() =>
            {
                Guide.IsTrialMode = false;
                try
                {
                    CMiniGameStamina Stamina = StartMiniGame<CMiniGameStamina>(2);
                    CBall Ball = CGame.m_aBall[0];

                    // A ball sent over the net untouched: the dark hero returns it for nothing.
                    Ball.SetPosition(new Vector2(1.0f, 6.0f));
                    Ball.SetVelocity(new Vector2(1.0f, 0.0f));
                    Ball.SetLaunched(true);
                    Assert.True(GameHarness.RunUntil(() => Ball.GetVelocity().X < 0.0f, Timeout), "the dark hero did not return the ball");
                    Assert.Equal(0, Stamina.GetScore());

                    // Back on the player's side the hero touches it; the dark hero's return scores.
                    Assert.True(GameHarness.RunUntil(() => Ball.GetPosition().X < -1.0f, Timeout), "the returned ball did not come back");
                    Assert.False(CGame.m_GameMgr.IsEndOfPoint());
                    TouchBall(Ball);
                    Assert.True(GameHarness.RunUntil(() => Stamina.GetScore() != 0 || CGame.m_GameMgr.IsEndOfPoint(), Timeout), "the touched ball was not returned");
                    Assert.Equal(1, Stamina.GetScore());

                    // The first lost ball ends it.
                    LoseBall();
                    AssertScoreScreen(Stamina, 1);
                }
                finally
                {
                    Guide.IsTrialMode = true;
                    LeaveToStart();
                }
            });
        }

        [Fact]
        public void WallBreakerScoresBlocksTenForBothRowsAndFiveAStarEntersItsTableAndEndsAfterFiveBalls()
        {
            GameHarness.OnGame(() =>
            {
                Guide.IsTrialMode = false;
                object[] aTables = KeepTables();
                try
                {
                    CMiniGameArkanoid Arkanoid = StartMiniGame<CMiniGameArkanoid>(3);
                    CBall Ball = CGame.m_aBall[0];
                    CBloc[,] aBloc = GameHarness.GetField<CBloc[,]>(Arkanoid, "m_aBlocs");
                    CMissile Star = GameHarness.GetField<CMissile>(Arkanoid, "m_MissileBonus");
                    CHero Hero = CGame.m_lHero[0];

                    // The hero waits on the right, away from the stars that fall from the blocks.
                    Hero.SetPosition(new Vector2(6.5f, Hero.GetPosition().Y));

                    // The ball hits each block from below, and a star that a block drops is put on
                    // the hero. The last block is hit from the side by a ball going away, which
                    // falls and is lost, so that it does not meet the rows that come back.
                    int iStarNb = 0;
                    for (int iBloc = 0; iBloc < 16; ++iBloc)
                    {
                        // The lower row left to right, then the upper row right to left.
                        int iRow = (iBloc < 8) ? 1 : 0;
                        int iColumn = (iBloc < 8) ? iBloc : 15 - iBloc;
                        CBloc Bloc = aBloc[iRow, iColumn];
                        Assert.True(Bloc.IsAlive());
                        Vector3 v3Bloc = Bloc.GetSceneNode().GetPosition();
                        if (iBloc < 15)
                        {
                            PutBall(Ball, new Vector2(v3Bloc.X, v3Bloc.Y - 0.7f));
                        }
                        else
                        {
                            PutBall(Ball, new Vector2(v3Bloc.X - 0.7f, v3Bloc.Y));
                            Ball.SetVelocity(new Vector2(-3.0f, 1.0f));
                            Ball.SetLaunched(true);
                        }
                        // The last block's row comes back at once: its hit is seen in the score,
                        // one for the block and ten for the two rows.
                        int iScoreBefore = iBloc + 5 * iStarNb;
                        Assert.True(GameHarness.RunUntil(() => (iBloc < 15) ? !Bloc.IsAlive() : Arkanoid.GetScore() == iScoreBefore + 11, Timeout),
                                    "the ball did not break the block " + iRow + "," + iColumn + "; score " + Arkanoid.GetScore());
                        if (Star.IsAlive())
                        {
                            Star.SetPosition(Hero.GetPosition() + new Vector2(0.0f, 0.3f));
                            Assert.True(GameHarness.RunUntil(() => !Star.IsAlive(), Timeout), "the star on the hero was not caught");
                            ++iStarNb;
                        }
                    }

                    int iScore = 16 + 10 + 5 * iStarNb;
                    Assert.Equal(iScore, Arkanoid.GetScore());
                    // Both rows come back.
                    foreach (CBloc Bloc in aBloc)
                    {
                        Assert.True(Bloc.IsAlive());
                    }

                    // The ball that broke the last block is the first of five lost.
                    Assert.True(GameHarness.RunUntil(() => CGame.m_GameMgr.IsEndOfPoint(), Timeout), "the last ball never landed");
                    Assert.True(GameHarness.RunUntil(() => !CGame.m_GameMgr.IsEndOfPoint(), Timeout), "the end of point never ended");
                    for (int i = 2; i <= 5; ++i)
                    {
                        Assert.IsType<CMenuStateGame>(Current());
                        LoseBall();
                    }
                    AssertScoreScreen(Arkanoid, iScore);

                    // 26 or more is in Wall breaker's table (140, 95, 58, 33, 15), under the
                    // player's name, and the table stays in order.
                    CSaveManager Save = CSaveManager.GetInstance();
                    int iPlace;
                    for (iPlace = 0; iPlace < 5; ++iPlace)
                    {
                        if (Save.m_aaui32MiniGameScore[3, iPlace] == (uint)iScore)
                        {
                            break;
                        }
                    }
                    Assert.True(iPlace < 5, "the score is not in Wall breaker's table");
                    Assert.Equal(CProfileManager.GetPlayerName(0), Save.m_aaui32MiniGameName[3, iPlace]);
                    for (int i = 1; i < 5; ++i)
                    {
                        Assert.True(Save.m_aaui32MiniGameScore[3, i - 1] >= Save.m_aaui32MiniGameScore[3, i]);
                    }
                }
                finally
                {
                    Guide.IsTrialMode = true;
                    LeaveToStart();
                    PutBackTables(aTables);
                }
            });
        }

        [Fact]
        public void AWallBreakerBlockOfTwoLivesLosesOneAtOneTouchOfTheBall()
        {
            GameHarness.OnGame(() =>
            {
                Guide.IsTrialMode = false;
                try
                {
                    CMiniGameArkanoid Arkanoid = StartMiniGame<CMiniGameArkanoid>(3);
                    CBall Ball = CGame.m_aBall[0];
                    CBloc Bloc = GameHarness.GetField<CBloc[,]>(Arkanoid, "m_aBlocs")[1, 0];

                    // Two lives, as a refill may give; the ball hits it once from below.
                    Bloc.SetLife(2);
                    Vector3 v3Bloc = Bloc.GetSceneNode().GetPosition();
                    PutBall(Ball, new Vector2(v3Bloc.X, v3Bloc.Y - 0.7f));
                    Assert.True(GameHarness.RunUntil(() => GameHarness.GetField<int>(Bloc, "m_iCurrentLife") < 2, Timeout), "the ball never hit the block");
                    GameHarness.RunFrames(10);
                    Assert.True(Bloc.IsAlive());
                    Assert.Equal(1, GameHarness.GetField<int>(Bloc, "m_iCurrentLife"));
                    Assert.Equal(0, Arkanoid.GetScore());
                }
                finally
                {
                    Guide.IsTrialMode = true;
                    LeaveToStart();
                }
            });
        }

        [Fact]
        public void BasketScoresBallsDroppingThroughTheRimAndEndsWhenTheTenthIsLostAndNoneIsInTheAir()
        {
            GameHarness.OnGame(() =>
            {
                Guide.IsTrialMode = false;
                try
                {
                    CMiniGameBasket Basket = StartMiniGame<CMiniGameBasket>(4);

                    // Each thrown ball is sent once: the first two through the rim, the next nine
                    // onto the sand, the one after that held up in the air while the next is lost,
                    // and then it too goes through the rim.
                    bool[] abSent = new bool[3];
                    int iSentNb = 0;
                    int iHeld = -1;
                    bool bTenthLost = false;
                    Assert.True(GameHarness.RunUntil(() =>
                    {
                        if (Current() is CMenuStateMiniGameScore)
                        {
                            return true;
                        }
                        for (int i = 0; i < 3; ++i)
                        {
                            CBall Ball = CGame.m_aBall[i];
                            if (!Ball.GetLaunched())
                            {
                                abSent[i] = false;
                            }
                            else if (i == iHeld)
                            {
                                if (bTenthLost)
                                {
                                    // The tenth ball lost with this one up is no end.
                                    Assert.False(Basket.IsGameOver());
                                    Ball.SetPosition(new Vector2(5.65f, 5.5f));
                                    Ball.SetVelocity(new Vector2(0.0f, -3.0f));
                                    iHeld = -2;
                                }
                                else
                                {
                                    Ball.SetPosition(new Vector2(-2.0f, 7.0f));
                                    Ball.SetVelocity(Vector2.Zero);
                                }
                            }
                            else if (!abSent[i])
                            {
                                // Every ball in the air was thrown from the left.
                                Assert.True(Ball.GetPosition().X < 0.0f, "ball " + i + " is in the air at " + Ball.GetPosition() + " unthrown");
                                abSent[i] = true;
                                ++iSentNb;
                                if (iSentNb <= 2)
                                {
                                    Ball.SetPosition(new Vector2(5.65f, 5.5f));
                                    Ball.SetVelocity(new Vector2(0.0f, -3.0f));
                                }
                                else if (iSentNb == 12)
                                {
                                    iHeld = i;
                                }
                                else
                                {
                                    DropBall(Ball);
                                }
                            }
                        }
                        if (iHeld >= 0 && iSentNb == 13 && !bTenthLost && GameHarness.GetField<int>(Basket, "m_iNbBallLost") == 10)
                        {
                            bTenthLost = true;
                            GameHarness.RunFrames(5);
                            Assert.IsType<CMenuStateGame>(Current());
                        }
                        return false;
                    }, TimeSpan.FromSeconds(180)), "the basket game did not end; " + iSentNb + " balls thrown, " + GameHarness.GetField<int>(Basket, "m_iNbBallLost") + " lost");

                    Assert.Equal(13, iSentNb);
                    AssertScoreScreen(Basket, 3);
                }
                finally
                {
                    Guide.IsTrialMode = true;
                    LeaveToStart();
                }
            });
        }

        /// <summary>
        /// Stamina with a score already made, for the score screen.
        /// </summary>
        private class CStaminaPlayed : CMiniGameStamina
        {
            public CStaminaPlayed(int a_iPoints)
            {
                m_iPoints = a_iPoints;
            }
        }

        [Fact]
        public void AScoreEntersItsTableBelowTheScoresItDoesNotBeatAndIsReadBackFromTheSave()
        {
            GameHarness.OnGame(() =>
            {
                CSaveManager Save = CSaveManager.GetInstance();
                object[] aTables = KeepTables();
                try
                {
                    string strPlayer = CProfileManager.GetPlayerName(0);

                    // Stamina's table as CSaveManager makes it.
                    Assert.Equal(new uint[] { 46, 31, 22, 13, 8 }, StaminaScores(Save));
                    Assert.Equal(new string[] { "Mungo", "Tazz", "Quib", "Zorbo", "Plix" }, StaminaNames(Save));

                    // A tie goes under the old score; the best score goes on top; a score under
                    // the five changes nothing.
                    ShowScore(22);
                    Assert.Equal(new uint[] { 46, 31, 22, 22, 13 }, StaminaScores(Save));
                    Assert.Equal(new string[] { "Mungo", "Tazz", "Quib", strPlayer, "Zorbo" }, StaminaNames(Save));
                    ShowScore(50);
                    ShowScore(5);
                    uint[] aui32Scores = new uint[] { 50, 46, 31, 22, 22 };
                    string[] astrNames = new string[] { strPlayer, "Mungo", "Tazz", "Quib", strPlayer };
                    Assert.Equal(aui32Scores, StaminaScores(Save));
                    Assert.Equal(astrNames, StaminaNames(Save));

                    // The score screen saved the table: the game's start-up load reads it back.
                    for (int i = 0; i < 5; ++i)
                    {
                        Save.m_aaui32MiniGameScore[2, i] = 0;
                        Save.m_aaui32MiniGameName[2, i] = "";
                    }
                    Save.LoadHighScore();
                    Assert.Equal(aui32Scores, StaminaScores(Save));
                    Assert.Equal(astrNames, StaminaNames(Save));
                }
                finally
                {
                    CGame.SetCurrentGameMode(null);
                    GoTo(EMenuIndex.MENU_START);
                    PutBackTables(aTables);
                }
            });
        }

        /// <summary>
        /// The score screen of a Stamina played to a_iScore, left for the Start menu.
        /// </summary>
        private static void ShowScore(int a_iScore)
        {
            // Leaving the Start menu chooses the storage device, as it does for a player.
            GoTo(EMenuIndex.MENU_START);
            CGame.SetCurrentGameMode(new CStaminaPlayed(a_iScore));
            GoTo(EMenuIndex.MENU_MINI_GAMES_SCORES);
            CGame.SetCurrentGameMode(null);
        }

        private static uint[] StaminaScores(CSaveManager a_Save)
        {
            uint[] aui32Scores = new uint[5];
            for (int i = 0; i < 5; ++i)
            {
                aui32Scores[i] = a_Save.m_aaui32MiniGameScore[(int)CSaveManager.EMiniGame.Stamina, i];
            }
            return aui32Scores;
        }

        private static string[] StaminaNames(CSaveManager a_Save)
        {
            string[] astrNames = new string[5];
            for (int i = 0; i < 5; ++i)
            {
                astrNames[i] = a_Save.m_aaui32MiniGameName[(int)CSaveManager.EMiniGame.Stamina, i];
            }
            return astrNames;
        }
    }
}
