using System;
using System.Collections.Generic;
using System.Reflection;

using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using SoulEngine.Game;
using SoulEngine.Graphic;
using Xunit;

namespace MadVolley.Tests
{
    /// <summary>
    /// Story mode (full version only) played with the keys through the menus: Local game, Story,
    /// Hero selection, VS, a match against each opponent, Game over, and at the end Story ended
    /// and Credits. A match is decided by the game's own scoring (CNormalMode.AddPoint), so a test
    /// does not wait for the AI to play fifteen points.
    /// </summary>
    public class StoryTests
    {
        private static readonly TimeSpan MENU_TIMEOUT = TimeSpan.FromSeconds(10);
        private static readonly TimeSpan MATCH_TIMEOUT = TimeSpan.FromSeconds(60);

        [Fact]
        public void WinningEveryMatchEndsTheStorySavesTheHeroAndUnlocksStarAndTurbo()
        {
            GameHarness.EnsureStarted();
            Assert.True(GameHarness.RunUntilMenu(EMenuIndex.MENU_START, MATCH_TIMEOUT), "Start menu not reached");

            GameHarness.Invoke(() => Guide.IsTrialMode = false);
            try
            {
                EHero eHero = EnterStoryAndChooseHero();
                uint ui32StoryNb = GameHarness.Invoke(() => CSaveManager.GetInstance().m_ui32StoryNb);
                List<EHero> lOpponent = new List<EHero>();

                for (uint ui32Match = 1; ui32Match <= CStoryManager.NB_HERO_TO_KILL; ++ui32Match)
                {
                    EHero eOpponent = StartMatch(ui32Match);
                    Assert.NotEqual(eHero, eOpponent);
                    Assert.DoesNotContain(eOpponent, lOpponent);
                    lOpponent.Add(eOpponent);

                    FinishMatch(Team.Team_Left);
                    GameHarness.PressKey(Keys.Enter);

                    EMenuIndex eNext = (ui32Match < CStoryManager.NB_HERO_TO_KILL) ? EMenuIndex.MENU_VERSUS : EMenuIndex.MENU_STORY_ENDED;
                    Assert.True(GameHarness.RunUntilMenu(eNext, MENU_TIMEOUT),
                                "Enter after won match " + ui32Match + " led to " + (EMenuIndex)GameHarness.GetMenuIndex());
                }

                // Saved: read back from the save file the way the game loads it at start-up.
                GameHarness.Invoke(() =>
                {
                    CSaveManager SaveManager = CSaveManager.GetInstance();
                    SaveManager.LoadforPlayer(true);

                    Assert.True(SaveManager.GetStoryFinished(eHero), "the story of " + eHero + " is not saved as finished");
                    Assert.Equal(ui32StoryNb + 1, SaveManager.m_ui32StoryNb);
                });

                GameHarness.PressKey(Keys.Enter);
                Assert.True(GameHarness.RunUntilMenu(EMenuIndex.MENU_CREDITS, MENU_TIMEOUT), "Story ended did not lead to the credits");
                GameHarness.PressKey(Keys.Escape);
                Assert.True(GameHarness.RunUntilMenu(EMenuIndex.MENU_START, MENU_TIMEOUT), "Credits did not lead to Start");

                // The star on the hero in Hero selection.
                EnterStory();
                Assert.True(GameHarness.Invoke(() => GameHarness.GetField<CRenderable2DQuad[]>(CMenuStateMachine.m_aStates[(int)EMenuIndex.MENU_HERO_SELECTION], "m_aMiniQuadStar")[(int)eHero].IsVisible()),
                            "no star on " + eHero + " in Hero selection");
                GameHarness.PressKey(Keys.Escape);
                Assert.True(GameHarness.RunUntilMenu(EMenuIndex.MENU_LOCAL_GAME, MENU_TIMEOUT), "Escape on Hero selection did not lead to Local game");

                // Turbo in Params (Enter on Quick game, where Local game puts the focus).
                GameHarness.PressKey(Keys.Enter);
                Assert.True(GameHarness.RunUntilMenu(EMenuIndex.MENU_PARAMS, MENU_TIMEOUT), "Quick game did not lead to Params");
                Assert.False(GameHarness.Invoke(() => GameHarness.GetField<CUIButtonDynamic>(CMenuStateMachine.m_aStates[(int)EMenuIndex.MENU_PARAMS], "m_ButtonTurbo").GetDisabled()),
                             "Turbo is still locked after a finished story");
                GameHarness.PressKey(Keys.Escape);
                Assert.True(GameHarness.RunUntilMenu(EMenuIndex.MENU_LOCAL_GAME, MENU_TIMEOUT), "Escape on Params did not lead to Local game");
                GameHarness.PressKey(Keys.Escape);
                Assert.True(GameHarness.RunUntilMenu(EMenuIndex.MENU_START, MENU_TIMEOUT), "Escape on Local game did not lead to Start");
            }
            finally
            {
                GameHarness.LeaveAtStart();
                GameHarness.Invoke(() => Guide.IsTrialMode = true);
            }
        }

        [Fact]
        public void RestartAfterALossMeetsTheSameOpponentAsTheSameMatchAndQuitLeadsToStart()
        {
            GameHarness.EnsureStarted();
            Assert.True(GameHarness.RunUntilMenu(EMenuIndex.MENU_START, MATCH_TIMEOUT), "Start menu not reached");

            GameHarness.Invoke(() => Guide.IsTrialMode = false);
            try
            {
                EnterStoryAndChooseHero();

                EHero eOpponent = StartMatch(1);
                FinishMatch(Team.Team_Right);

                // Restart is the highlighted button.
                GameHarness.PressKey(Keys.Enter);
                Assert.True(GameHarness.RunUntilMenu(EMenuIndex.MENU_VERSUS, MENU_TIMEOUT),
                            "Restart after a loss led to " + (EMenuIndex)GameHarness.GetMenuIndex());
                Assert.Equal(eOpponent, StartMatch(1));
                FinishMatch(Team.Team_Right);

                GameHarness.PressKey(Keys.Right);
                GameHarness.PressKey(Keys.Enter);
                Assert.True(GameHarness.RunUntilMenu(EMenuIndex.MENU_START, MENU_TIMEOUT),
                            "Quit after a loss led to " + (EMenuIndex)GameHarness.GetMenuIndex());
            }
            finally
            {
                GameHarness.LeaveAtStart();
                GameHarness.Invoke(() => Guide.IsTrialMode = true);
            }
        }

        /// <summary>
        /// From Start: Local game, then its third entry, Story.
        /// </summary>
        private static void EnterStory()
        {
            GameHarness.PressKey(Keys.Enter);
            Assert.True(GameHarness.RunUntilMenu(EMenuIndex.MENU_LOCAL_GAME, MENU_TIMEOUT), "Local game not reached");
            GameHarness.PressKey(Keys.Down);
            GameHarness.PressKey(Keys.Down);
            GameHarness.PressKey(Keys.Enter);
            Assert.True(GameHarness.RunUntilMenu(EMenuIndex.MENU_HERO_SELECTION, MENU_TIMEOUT),
                        "Story on Local game led to " + (EMenuIndex)GameHarness.GetMenuIndex());
        }

        /// <summary>
        /// Chooses a hero of the lower row, which the trial version refuses, and goes to VS.
        /// </summary>
        private static EHero EnterStoryAndChooseHero()
        {
            EnterStory();
            if (GameHarness.Invoke(() => CGame.m_aeHeroIndex[0]) < EHero.HERO_SPY)
            {
                GameHarness.PressKey(Keys.Down);
            }
            EHero eHero = GameHarness.Invoke(() => CGame.m_aeHeroIndex[0]);
            GameHarness.PressKey(Keys.Enter);
            Assert.True(GameHarness.RunUntilMenu(EMenuIndex.MENU_VERSUS, MENU_TIMEOUT),
                        "Enter on " + eHero + " led to " + (EMenuIndex)GameHarness.GetMenuIndex());
            return eHero;
        }

        /// <summary>
        /// Waits from VS for match a_ui32Match of the story and returns its opponent, after
        /// checking the opponent is an AI hero, the banner shows "match / 5" and the count of
        /// opponents left that sets the AI level.
        /// </summary>
        private static EHero StartMatch(uint a_ui32Match)
        {
            Assert.True(GameHarness.RunUntilMenu(EMenuIndex.MENU_GAME, MATCH_TIMEOUT),
                        "match " + a_ui32Match + " not reached; current menu " + (EMenuIndex)GameHarness.GetMenuIndex());

            return GameHarness.Invoke(() =>
            {
                Assert.Equal(2, CGame.m_lHero.Count);
                Assert.False(CGame.m_lHero[0].GetIsAI());
                Assert.True(CGame.m_lHero[1].GetIsAI());
                Assert.Equal(CStoryManager.NB_HERO_TO_KILL - a_ui32Match, CGame.m_GameMgr.GetStoryManager().GetNbHeroToKill());

                CText2D Banner = (CText2D)typeof(CNormalMode).GetField("m_Text2DNewRoundNb", BindingFlags.NonPublic | BindingFlags.Instance)
                                                             .GetValue(CGame.m_CurrentGameMode);
                Assert.Equal(string.Format("{0} / {1}", a_ui32Match, CStoryManager.NB_HERO_TO_KILL), Banner.GetText());

                EHero eOpponent = CGame.GetHeroType(1);
                Assert.True(eOpponent < EHero.NUMBER_OF_HERO, "opponent " + eOpponent);
                return eOpponent;
            });
        }

        /// <summary>
        /// Gives a_eWinner the points of the set (the story plays one), then waits for Game over.
        /// </summary>
        private static void FinishMatch(Team a_eWinner)
        {
            GameHarness.Invoke(() =>
            {
                CNormalMode NormalMode = (CNormalMode)CGame.m_CurrentGameMode;
                while (NormalMode.GetNbSets(a_eWinner) == 0)
                {
                    NormalMode.AddPoint(a_eWinner);
                }
            });
            Assert.True(GameHarness.RunUntilMenu(EMenuIndex.MENU_GAME_OVER, MATCH_TIMEOUT),
                        "Game over not reached; current menu " + (EMenuIndex)GameHarness.GetMenuIndex());
        }

    }
}
