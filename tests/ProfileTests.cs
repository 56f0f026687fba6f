/*
 * Drives the running game through GameHarness (key presses, waits on the current menu, and code
 * run on the game thread through Invoke) and checks that the profile comes back from its file
 * through CSaveManager.LoadforPlayer. Each test waits for Start, takes a Snapshot of the profile
 * file and of the values in memory, and in a finally block calls LeaveAtStart and then
 * Snapshot.Restore. The first two tests change options or counters through the menus or a match,
 * then reload the profile from the file; the first overwrites the live options first. The third
 * writes a profile file by hand with one bad line.
 */
using System;
using System.IO;
using System.Reflection;

using Microsoft.Xna.Framework.Input;
using SoulEngine.Game;
using Xunit;

namespace MadVolley.Tests
{
    /// <summary>
    /// The profile (options, career counters, language) is saved to its file in the
    /// Storage stand-in's container and read back through CSaveManager.LoadforPlayer, the load the
    /// game runs when Start is left or the player signs in again. Each test puts back the profile
    /// file, the counters, the options and the language it found.
    /// </summary>
    public class ProfileTests
    {
        private static readonly TimeSpan MENU_TIMEOUT = TimeSpan.FromSeconds(10);
        /// <summary>
        /// Used for the waits inside and around a match, which get three times MENU_TIMEOUT.
        /// </summary>
        private static readonly TimeSpan MATCH_TIMEOUT = TimeSpan.FromSeconds(30);

        [Fact]
        public void OptionsAppliedInTheOptionsScreenAreFoundAgainWhenTheProfileIsLoadedAnewFromItsFile()
        {
            // The first wait allows 60 seconds rather than MENU_TIMEOUT, and the Snapshot is taken
            // only once Start is reached, through Invoke on the game thread.
            Assert.True(GameHarness.RunUntilMenu(EMenuIndex.MENU_START, TimeSpan.FromSeconds(60)), "Start menu not reached");
            // Taken before anything changes, so the finally block can put back the file and values
            // even when an assertion fails halfway.
            Snapshot Saved = GameHarness.Invoke(() => new Snapshot());
            try
            {
                // Start, Help & Options (fifth entry), Options (its first).
                for (int i = 0; i < 4; ++i)
                {
                    GameHarness.PressKey(Keys.Down);
                }
                GameHarness.PressKey(Keys.Enter);
                Assert.True(GameHarness.RunUntilMenu(EMenuIndex.MENU_HELP_OPTIONS, MENU_TIMEOUT), "Help & Options not reached");
                GameHarness.PressKey(Keys.Enter);
                Assert.True(GameHarness.RunUntilMenu(EMenuIndex.MENU_OPTIONS, MENU_TIMEOUT), "Options not reached");

                // What Options shows on entering, and what Left makes of it on each row: the
                // other language, ten less music, ten less effects (not below 0), the other
                // vibration.
                ELocLanguage eLanguage = (ELocLanguage)(1 - (int)GameHarness.Invoke(() => CGame.m_eLanguage));
                // Volumes are compared in tenths, the float times 10 cast to uint, so a volume of
                // 0.5 gives 5.
                uint ui32Music = GameHarness.Invoke(() => (uint)(CGame.m_GameMgr.GetGameOptions().GetVolumeMusic() * 10));
                uint ui32Effect = GameHarness.Invoke(() => (uint)(CGame.m_GameMgr.GetGameOptions().GetVolumeEffect() * 10));
                bool bVibration = !GameHarness.Invoke(() => CGame.m_GameMgr.GetGameOptions().IsVibration());
                // Max before subtracting keeps 0 at 0 instead of wrapping the uint to its maximum;
                // 7 gives 6.
                ui32Music = Math.Max(ui32Music, 1u) - 1;
                ui32Effect = Math.Max(ui32Effect, 1u) - 1;

                // Each pass presses Left on the current row and then moves down, so after four
                // passes the focus is past the vibration row, where Enter is expected to apply and
                // return to Help & Options.
                for (int iRow = 0; iRow < 4; ++iRow)
                {
                    GameHarness.PressKey(Keys.Left);
                    GameHarness.PressKey(Keys.Down);
                }
                GameHarness.PressKey(Keys.Enter);
                Assert.True(GameHarness.RunUntilMenu(EMenuIndex.MENU_HELP_OPTIONS, MENU_TIMEOUT),
                            "Apply led to " + (EMenuIndex)GameHarness.GetMenuIndex());

                // The overwrite and the reload run in one Invoke, so no game frame runs between
                // them.
                GameHarness.Invoke(() =>
                {
                    // Other values in the game, then the profile loaded anew for the player.
                    CGameOptions Options = CGame.m_GameMgr.GetGameOptions();
                    // The live values are set away from the expected ones, so each assertion after
                    // the reload can pass only if the value came from the file.
                    Options.SetVolumeMusic(1.0f);
                    Options.SetVolumeEffect(1.0f);
                    Options.SetVibration(!bVibration);
                    CGame.m_eLanguage = (ELocLanguage)(1 - (int)eLanguage);
                    // Menu texts are refreshed in the wrong language here, so the Back prompt
                    // check below passes only if the load refreshed them again.
                    CGame.m_StateMachine.NotifyLanguageChanged();
                    CSaveManager.GetInstance().LoadforPlayer(true);

                    Assert.True(CSaveManager.GetInstance().m_bProfileLoaded);
                    Assert.Equal(eLanguage, CGame.m_eLanguage);
                    Assert.Equal(ui32Music, (uint)(Options.GetVolumeMusic() * 10));
                    Assert.Equal(ui32Effect, (uint)(Options.GetVolumeEffect() * 10));
                    Assert.Equal(bVibration, Options.IsVibration());
                    // The prompts shown under every menu read the loaded language too.
                    Assert.Equal(CLocalization.GetLocText(ELocText.Back), CMenuStateMachine.m_TextBack.GetText());
                });

                GameHarness.PressKey(Keys.Escape);
                Assert.True(GameHarness.RunUntilMenu(EMenuIndex.MENU_START, MENU_TIMEOUT), "Escape on Help & Options did not lead to Start");
            }
            finally
            {
                // Brings the game back to Start from wherever a failed assertion left it, before
                // Restore rewrites the file and the values in memory.
                GameHarness.LeaveAtStart();
                GameHarness.Invoke(() => Saved.Restore());
            }
        }

        [Fact]
        public void AWonMatchShowsItsGameVictoryAndPointsInStatsAfterTheProfileIsLoadedAnew()
        {
            Assert.True(GameHarness.RunUntilMenu(EMenuIndex.MENU_START, TimeSpan.FromSeconds(60)), "Start menu not reached");
            Snapshot Saved = GameHarness.Invoke(() => new Snapshot());
            try
            {
                // The save manager is fetched once on the game thread, and this reference is used
                // again inside the later Invoke lambdas.
                CSaveManager SaveManager = GameHarness.Invoke(() => CSaveManager.GetInstance());
                // These locals are assigned inside the Invoke lambda and read after it returns, to
                // build the expected Stats lines.
                uint ui32Games = 0, ui32Victories = 0, ui32Defeats = 0, ui32Points = 0;
                GameHarness.Invoke(() =>
                {
                    // The quick match, 5 points and 1 set, as Local game, Params, Hero selection
                    // and VS chain it (leaving Start binds the player's storage device).
                    CGame.m_GameMgr.GetGameConfig().SetGameModeIndex(EGameModeIndex.GAME_MODE_QUICK);
                    // The menus are switched directly by index instead of by keys, in the order
                    // the comment above gives.
                    CGame.m_StateMachine.SetStateCurrentIndex((int)EMenuIndex.MENU_PARAMS);
                    CMenuStateParams Params = (CMenuStateParams)CGame.m_StateMachine.GetStateCurrent();
                    Params.SetButtonValue(0, 0);
                    Params.SetButtonValue(1, 0);
                    Params.SetButtonValue(3, 0);
                    CGame.m_StateMachine.SetStateCurrentIndex((int)EMenuIndex.MENU_HERO_SELECTION);
                    CGame.m_StateMachine.SetStateCurrentIndex((int)EMenuIndex.MENU_VERSUS);
                    Assert.True(GameHarness.RunUntil(() => CGame.m_StateMachine.GetStateCurrent() is CMenuStateGame, MATCH_TIMEOUT),
                                "VS never led to the match");
                    // Read once the match is the current state and before any rally, so the
                    // expected +1 games, +1 victories and +5 points count only this match.
                    ui32Games = SaveManager.m_ui32GameNb;
                    ui32Victories = SaveManager.m_ui32VictoryNb;
                    ui32Defeats = SaveManager.m_ui32DefeatNb;
                    ui32Points = SaveManager.m_ui32PointWonNb;

                    // The human on the left serves and wins five rallies, hitting the ball last.
                    CHero Left = CGame.m_lHero.Find(Hero => Hero.GetRealTeam() == Team.Team_Left);
                    for (int i = 0; i < 5; ++i)
                    {
                        // The collision makes the left hero the last to touch the ball, and ball 0
                        // then ends the point with the right team as the loser.
                        CGame.m_GameMgr.InformBallCollision(Left);
                        CGame.m_GameMgr.SetTeamLosePoint(CGame.m_aBall[0], Team.Team_Right);
                        // The next point is scored only once the end-of-point phase of this one is
                        // over.
                        Assert.True(GameHarness.RunUntil(() => !CGame.m_GameMgr.IsEndOfPoint(), MATCH_TIMEOUT), "the end of point never ended");
                    }
                    // With the match set to 5 points and 1 set, five won rallies are expected to
                    // end it.
                    Assert.True(GameHarness.RunUntil(() => CGame.m_StateMachine.GetStateCurrent() is CMenuStateGameOver, MATCH_TIMEOUT),
                                "the match never reached Game over");

                    // Out of the match as Pause's Quit leaves it, then the profile loaded anew.
                    CGame.m_StateMachine.SetStateCurrentIndex((int)EMenuIndex.MENU_START);
                    CGame.ResetGame();
                    // Reloads the counters from the profile file, so the Stats checks below
                    // reflect what was saved.
                    SaveManager.LoadforPlayer(true);
                });
                Assert.True(GameHarness.RunUntilMenu(EMenuIndex.MENU_START, MENU_TIMEOUT), "Start not reached after the match");

                // Start, Stats (fourth entry).
                for (int i = 0; i < 3; ++i)
                {
                    GameHarness.PressKey(Keys.Down);
                }
                GameHarness.PressKey(Keys.Enter);
                Assert.True(GameHarness.RunUntilMenu(EMenuIndex.MENU_STATS, MENU_TIMEOUT),
                            "Enter on the fourth Start entry led to " + (EMenuIndex)GameHarness.GetMenuIndex());
                GameHarness.Invoke(() =>
                {
                    // Stats keeps its text in a private label, which is read through reflection.
                    object Stats = CMenuStateMachine.m_aStates[(int)EMenuIndex.MENU_STATS];
                    string strText = ((CUILabel)Stats.GetType().GetField("m_LabelStats", BindingFlags.NonPublic | BindingFlags.Instance)
                                                      .GetValue(Stats)).GetText();
                    // Each line is expected as label, " : ", the value and a newline. With 3 games
                    // before the match, the line must read "… : 4\n", and the newline keeps 4 from
                    // matching the start of 40.
                    Assert.Contains(CLocalization.GetLocText(ELocText.Games) + " : " + (ui32Games + 1) + "\n", strText);
                    Assert.Contains(CLocalization.GetLocText(ELocText.GamesWon) + " : " + (ui32Victories + 1) + "\n", strText);
                    Assert.Contains(CLocalization.GetLocText(ELocText.GamesLost) + " : " + ui32Defeats + "\n", strText);
                    Assert.Contains(CLocalization.GetLocText(ELocText.PointsWon) + " : " + (ui32Points + 5) + "\n", strText);
                });
                GameHarness.PressKey(Keys.Escape);
                Assert.True(GameHarness.RunUntilMenu(EMenuIndex.MENU_START, MENU_TIMEOUT), "Escape on Stats did not lead to Start");
            }
            finally
            {
                GameHarness.LeaveAtStart();
                GameHarness.Invoke(() => Saved.Restore());
            }
        }

        [Fact]
        public void AProfileFileWithABadLineKeepsTheLinesBeforeItAndDefaultsAfterIt()
        {
            // Unlike the other tests, everything after the wait runs in one Invoke, including
            // building the Snapshot and restoring it.
            Assert.True(GameHarness.RunUntilMenu(EMenuIndex.MENU_START, TimeSpan.FromSeconds(60)), "Start menu not reached");
            GameHarness.Invoke(() =>
            {
                Snapshot Saved = new Snapshot();
                try
                {
                    ELocLanguage eLanguage = CGame.m_eLanguage;
                    CGameOptions Options = CGame.m_GameMgr.GetGameOptions();
                    // Vibration is turned on first, so that reading it as off shows the third line
                    // of the file was read.
                    Options.SetVibration(true);

                    // Music 5, effects 3, vibration off, then games is no number: the victories,
                    // the stories and the language after it are never read.
                    Directory.CreateDirectory(Path.GetDirectoryName(Saved.m_strFile));
                    // In order: music, effects, vibration, then the games count "x12", which is
                    // not a number. The last line is the other language, so reading past the bad
                    // line would change the language.
                    File.WriteAllLines(Saved.m_strFile, new string[] { "5", "3", "False", "x12", "7", "1", "40", "2", "1",
                                                                       "True", "True", "False", "False", "False", "False", "False", "False",
                                                                       (1 - (int)eLanguage).ToString() });
                    CSaveManager SaveManager = CSaveManager.GetInstance();
                    SaveManager.LoadforPlayer(true);

                    Assert.True(SaveManager.m_bProfileLoaded);
                    // The file line "5" is expected back as a volume that gives 5 in tenths.
                    Assert.Equal(5u, (uint)(Options.GetVolumeMusic() * 10));
                    Assert.Equal(3u, (uint)(Options.GetVolumeEffect() * 10));
                    Assert.False(Options.IsVibration());
                    // These counters are expected at 0 even though the file holds 7 after the bad
                    // line and true story flags, since nothing after the bad line is read.
                    Assert.Equal(0u, SaveManager.m_ui32GameNb);
                    Assert.Equal(0u, SaveManager.m_ui32VictoryNb);
                    Assert.Equal(0u, SaveManager.m_ui32StoryNb);
                    Assert.Equal(0, SaveManager.GetNbStoryFinished());
                    Assert.Equal(eLanguage, CGame.m_eLanguage);
                }
                finally
                {
                    Saved.Restore();
                }
            });
        }

        /// <summary>
        /// The profile file of the player (container "PowaVolley" under the save root), the
        /// profile in memory, the options and the language, taken on the game thread and put back
        /// by Restore.
        /// </summary>
        private class Snapshot
        {
            /// <summary>
            /// Public because the bad-line test writes its own content to this path.
            /// </summary>
            public readonly string m_strFile;
            private readonly string[] m_astrLines;
            private readonly uint[] m_aui32Counters;
            private readonly bool[] m_abStoryFinished;
            private readonly float m_fMusic, m_fEffect;
            private readonly bool m_bVibration;
            private readonly ELocLanguage m_eLanguage;

            public Snapshot()
            {
                CSaveManager SaveManager = CSaveManager.GetInstance();
                // The file is named after player 0 and sits in the "PowaVolley" container under
                // the harness save root.
                m_strFile = Path.Combine(GameHarness.SaveRoot, "PowaVolley", "PowaVolleyProfile" + CProfileManager.GetPlayerName(0));
                // Null records that there was no file, and Restore then deletes any file the test
                // created.
                m_astrLines = File.Exists(m_strFile) ? File.ReadAllLines(m_strFile) : null;
                // The position of each counter in this array is the index Restore reads it back
                // from.
                m_aui32Counters = new uint[] { SaveManager.m_ui32GameNb, SaveManager.m_ui32VictoryNb, SaveManager.m_ui32DefeatNb,
                                               SaveManager.m_ui32PointWonNb, SaveManager.m_ui32StoryNb, SaveManager.m_ui32TournamentNb };
                // A clone, so later changes to the save manager's array leave the snapshot as it
                // was taken.
                m_abStoryFinished = (bool[])SaveManager.m_abStoryFinished.Clone();
                CGameOptions Options = CGame.m_GameMgr.GetGameOptions();
                m_fMusic = Options.GetVolumeMusic();
                m_fEffect = Options.GetVolumeEffect();
                m_bVibration = Options.IsVibration();
                m_eLanguage = CGame.m_eLanguage;
            }

            public void Restore()
            {
                if (m_astrLines != null)
                {
                    File.WriteAllLines(m_strFile, m_astrLines);
                }
                else if (File.Exists(m_strFile))
                {
                    File.Delete(m_strFile);
                }
                CSaveManager SaveManager = CSaveManager.GetInstance();
                SaveManager.m_ui32GameNb = m_aui32Counters[0];
                SaveManager.m_ui32VictoryNb = m_aui32Counters[1];
                SaveManager.m_ui32DefeatNb = m_aui32Counters[2];
                SaveManager.m_ui32PointWonNb = m_aui32Counters[3];
                SaveManager.m_ui32StoryNb = m_aui32Counters[4];
                SaveManager.m_ui32TournamentNb = m_aui32Counters[5];
                // Copied into the save manager's own array rather than replacing it, so the array
                // it holds stays the same object.
                m_abStoryFinished.CopyTo(SaveManager.m_abStoryFinished, 0);
                CGameOptions Options = CGame.m_GameMgr.GetGameOptions();
                Options.SetVolumeMusic(m_fMusic);
                Options.SetVolumeEffect(m_fEffect);
                Options.SetVibration(m_bVibration);
                // The save manager keeps its own volume and vibration fields besides the options,
                // so both are put back.
                SaveManager.m_fVolumeMusic = m_fMusic;
                SaveManager.m_fVolumeEffect = m_fEffect;
                SaveManager.m_bVibration = m_bVibration;
                CGame.m_eLanguage = m_eLanguage;
                // Refreshes the menu texts in the restored language, as the test does after it
                // changes the language.
                CGame.m_StateMachine.NotifyLanguageChanged();
            }
        }
    }
}
