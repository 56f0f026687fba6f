using System;
using System.Collections.Generic;
using System.Reflection;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using SoulEngine.Game;
using Xunit;

namespace MadVolley.Tests
{
    /// <summary>
    /// The tournament (full version only), played with the keys through its screens:
    /// Local game, Tournament params (a name through the Guide's keyboard), Hero selection,
    /// Tournament team in doubles, Tournament tree, VS, the match, Game over, and at the end
    /// Tournament ended and Start. A match is decided by the game's own scoring
    /// (CNormalMode.AddPoint), so a test does not wait for the AI to play fifteen points.
    /// </summary>
    public class TournamentTests
    {
        private static readonly TimeSpan MENU_TIMEOUT = TimeSpan.FromSeconds(10);
        private static readonly TimeSpan MATCH_TIMEOUT = TimeSpan.FromSeconds(60);

        [Fact]
        public void ASingleTournamentWonByThePlayerEndsWithHisNameAndOneMoreTournamentSaved()
        {
            RunPaid(() =>
            {
                EnterTournamentParams();
                ChooseMode(true);
                EHero eHero = AddPlayer("Christopher");
                Assert.True(GameHarness.RunUntilMenu(EMenuIndex.MENU_TOURNAMENT_PARAMS, MENU_TIMEOUT),
                            "the chosen hero led to " + (EMenuIndex)GameHarness.GetMenuIndex());
                PressOk();

                uint ui32TournamentNb = GameHarness.Invoke(() => CSaveManager.GetInstance().m_ui32TournamentNb);
                uint ui32Human = GameHarness.Invoke(() =>
                {
                    CGameConfig Config = CGame.m_GameMgr.GetGameConfig();
                    Assert.Equal(1u, Config.GetSetNb());
                    Assert.Equal(15u, Config.GetPointNb());
                    Assert.Equal(0u, Config.GetModeIndex());

                    // Eight entrants: the player, with his hero, in one slot; AI heroes, none twice,
                    // in the others.
                    CTournamentManager Manager = CGame.m_GameMgr.GetTournamentManager();
                    List<uint> lHuman = new List<uint>();
                    List<EHero> lHero = new List<EHero>();
                    for (uint i = 0; i < 8; ++i)
                    {
                        CTournamentHero Hero = Manager.GetTournamentHero(i);
                        Assert.True(Hero.m_bQualified);
                        Assert.True(Hero.m_eHero < EHero.NUMBER_OF_HERO, "entrant " + i + " is " + Hero.m_eHero);
                        if (Hero.m_bAI)
                        {
                            Assert.DoesNotContain(Hero.m_eHero, lHero);
                            lHero.Add(Hero.m_eHero);
                        }
                        else
                        {
                            lHuman.Add(i);
                        }
                    }
                    Assert.Single(lHuman);
                    Assert.Equal(eHero, Manager.GetTournamentHero(lHuman[0]).m_eHero);
                    Assert.Equal("Christophe.", TreeLabel(lHuman[0]).GetText());
                    return lHuman[0];
                });

                // Quarter finals 2m v 2m+1, semi finals between their winners, then the final. The
                // player wins his matches; of two AI heroes the one on the right goes through.
                uint[] aui32Winner = new uint[7];
                for (uint ui32Match = 0; ui32Match < 7; ++ui32Match)
                {
                    uint ui32Left = (ui32Match < 4) ? 2 * ui32Match : aui32Winner[2 * (ui32Match - 4)];
                    uint ui32Right = (ui32Match < 4) ? 2 * ui32Match + 1 : aui32Winner[2 * (ui32Match - 4) + 1];
                    bool bLeftWins = (ui32Left == ui32Human);

                    PlaySingleMatch(ui32Match, ui32Left, ui32Right, ui32Human, bLeftWins ? Team.Team_Left : Team.Team_Right);
                    aui32Winner[ui32Match] = bLeftWins ? ui32Left : ui32Right;
                    uint ui32Loser = bLeftWins ? ui32Right : ui32Left;

                    LeaveGameOver(ui32Match);

                    GameHarness.Invoke(() =>
                    {
                        CTournamentManager Manager = CGame.m_GameMgr.GetTournamentManager();
                        Assert.Equal(ui32Match + 1, Manager.GetMatchIndex());
                        Assert.False(Manager.GetTournamentHero(ui32Loser).m_bQualified, "the loser of match " + ui32Match + " is still in");
                        Assert.True(Manager.GetTournamentHero(aui32Winner[ui32Match]).m_bQualified, "the winner of match " + ui32Match + " is out");
                        if (ui32Match < 6)
                        {
                            // The tree shows the knocked out entrant at half size.
                            Assert.True(TreeLabel(ui32Loser).GetSize().X < TreeLabel(aui32Winner[ui32Match]).GetSize().X);
                        }
                    });
                }

                GameHarness.Invoke(() =>
                {
                    CTournamentManager Manager = CGame.m_GameMgr.GetTournamentManager();
                    Assert.Equal(ui32Human, Manager.GetWinnerIndex());
                    Assert.Equal("Christophe.", GameHarness.GetField<CUILabel>(CMenuStateMachine.m_aStates[(int)EMenuIndex.MENU_TOURNAMENT_ENDED], "m_LabelName").GetText());

                    // Saved: read back from the save file the way the game loads it at start-up.
                    CSaveManager SaveManager = CSaveManager.GetInstance();
                    SaveManager.LoadforPlayer(true);
                    Assert.Equal(ui32TournamentNb + 1, SaveManager.m_ui32TournamentNb);
                });

                GameHarness.PressKey(Keys.Enter);
                Assert.True(GameHarness.RunUntilMenu(EMenuIndex.MENU_START, MENU_TIMEOUT), "Tournament ended did not lead to Start");
            });
        }

        [Fact]
        public void TournamentParamsRollsBackAnEmptyNameAndRefusesOkWithNoPlayerOrASecondPlayerWithoutPadTwo()
        {
            RunPaid(() =>
            {
                EnterTournamentParams();

                // An empty name: the count raised for it is rolled back, no label, no hero selection.
                GameHarness.Invoke(() => Guide.KeyboardInputAnswer = "");
                GameHarness.PressKey(Keys.Enter);
                GameHarness.RunFrames(10);
                GameHarness.Invoke(() =>
                {
                    Assert.True(GameHarness.IsMenuSettled(EMenuIndex.MENU_TOURNAMENT_PARAMS), "an empty name led to " + (EMenuIndex)GameHarness.GetMenuIndex());
                    Assert.Equal(0u, CGame.m_ui32NbPlayers);
                    Assert.Empty(GameHarness.GetField<List<CUILabel>>(CMenuStateMachine.m_aStates[(int)EMenuIndex.MENU_TOURNAMENT_PARAMS], "m_lPlayerNames"));
                });

                // OK with no player.
                GameHarness.PressKey(Keys.Down);
                GameHarness.PressKey(Keys.Down);
                GameHarness.PressKey(Keys.Enter);
                GameHarness.RunFrames(10);
                AssertError(CLocalization.GetLocText(ELocText.MessageMinPlayerReachedMsg));

                // A name: hero selection, then back with one player.
                GameHarness.PressKey(Keys.Down);
                AddPlayer("Ann");
                Assert.True(GameHarness.RunUntilMenu(EMenuIndex.MENU_TOURNAMENT_PARAMS, MENU_TIMEOUT),
                            "the chosen hero led to " + (EMenuIndex)GameHarness.GetMenuIndex());
                Assert.Equal(1u, GameHarness.Invoke(() => CGame.m_ui32NbPlayers));

                // A second player needs the second pad, which this machine does not have.
                GameHarness.Invoke(() => Guide.KeyboardInputAnswer = "Bob");
                GameHarness.PressKey(Keys.Enter);
                GameHarness.RunFrames(10);
                AssertError(CLocalization.GetLocText(ELocText.MessageConnectSecondPadMsg) + " 2");
                GameHarness.Invoke(() =>
                {
                    Assert.True(GameHarness.IsMenuSettled(EMenuIndex.MENU_TOURNAMENT_PARAMS));
                    Assert.Equal(1u, CGame.m_ui32NbPlayers);
                    Assert.Equal(new List<string> { "Ann" }, GameHarness.GetField<List<CUILabel>>(CMenuStateMachine.m_aStates[(int)EMenuIndex.MENU_TOURNAMENT_PARAMS], "m_lPlayerNames").ConvertAll(Label => Label.GetText()));
                });

                GameHarness.PressKey(Keys.Escape);
                Assert.True(GameHarness.RunUntilMenu(EMenuIndex.MENU_LOCAL_GAME, MENU_TIMEOUT), "Escape on Tournament params did not lead to Local game");
                GameHarness.PressKey(Keys.Escape);
                Assert.True(GameHarness.RunUntilMenu(EMenuIndex.MENU_START, MENU_TIMEOUT), "Escape on Local game did not lead to Start");
            });
        }

        [Fact]
        public void InDoublesALostMatchKnocksOutBothTeammatesAndTheWinningTeamsMeetUpToAnAIWin()
        {
            RunPaid(() =>
            {
                EnterTournamentParams();
                ChooseMode(false);

                EHero eHero = AddPlayer("Ann");
                Assert.True(GameHarness.RunUntilMenu(EMenuIndex.MENU_TOURNAMENT_TEAM, MENU_TIMEOUT),
                            "the chosen hero led to " + (EMenuIndex)GameHarness.GetMenuIndex());
                // Team 2.
                GameHarness.PressKey(Keys.Right);
                GameHarness.PressKey(Keys.Enter);
                Assert.True(GameHarness.RunUntilMenu(EMenuIndex.MENU_TOURNAMENT_PARAMS, MENU_TIMEOUT),
                            "the team led to " + (EMenuIndex)GameHarness.GetMenuIndex());
                Assert.Equal(1, GameHarness.Invoke(() => CGame.m_ai32TournamentTeam[0]));
                PressOk();

                uint ui32TournamentNb = GameHarness.Invoke(() => CSaveManager.GetInstance().m_ui32TournamentNb);
                uint ui32Human = GameHarness.Invoke(() =>
                {
                    Assert.Equal(1u, CGame.m_GameMgr.GetGameConfig().GetModeIndex());
                    CTournamentManager Manager = CGame.m_GameMgr.GetTournamentManager();
                    List<uint> lHuman = new List<uint>();
                    for (uint i = 0; i < 16; ++i)
                    {
                        if (!Manager.GetTournamentHero(i).m_bAI)
                        {
                            lHuman.Add(i);
                        }
                    }
                    Assert.Single(lHuman);
                    Assert.Equal(eHero, Manager.GetTournamentHero(lHuman[0]).m_eHero);
                    Assert.Equal("Ann", TreeLabel(lHuman[0]).GetText());
                    return lHuman[0];
                });
                // Teams are the pairs (2t, 2t+1): the player's team is the one holding his slot.
                uint ui32HumanTeam = ui32Human / 2;

                // Quarter finals: teams 2m and 2m+1; then the winning teams meet as in singles.
                // The player's team loses; of two AI teams the one on the left goes through.
                uint[] aui32Winner = new uint[7];
                for (uint ui32Match = 0; ui32Match < 7; ++ui32Match)
                {
                    uint ui32Left = (ui32Match < 4) ? 2 * ui32Match : aui32Winner[2 * (ui32Match - 4)];
                    uint ui32Right = (ui32Match < 4) ? 2 * ui32Match + 1 : aui32Winner[2 * (ui32Match - 4) + 1];
                    bool bLeftWins = (ui32Left != ui32HumanTeam);

                    GameHarness.PressKey(Keys.Enter);
                    Assert.True(GameHarness.RunUntilMenu(EMenuIndex.MENU_GAME, MATCH_TIMEOUT),
                                "match " + ui32Match + " not reached; current menu " + (EMenuIndex)GameHarness.GetMenuIndex());
                    GameHarness.Invoke(() =>
                    {
                        CTournamentManager Manager = CGame.m_GameMgr.GetTournamentManager();
                        Assert.Equal(2 * ui32Left, Manager.GetFirstHeroLeftIndex());
                        Assert.Equal(2 * ui32Right, Manager.GetFirstHeroRightIndex());

                        // Both teammates on their side, in slot order, each an AI or not as its entry.
                        uint[] aui32Slot = new uint[] { 2 * ui32Left, 2 * ui32Left + 1, 2 * ui32Right, 2 * ui32Right + 1 };
                        Assert.Equal(4, CGame.m_lHero.Count);
                        for (int i = 0; i < 4; ++i)
                        {
                            CTournamentHero Entry = Manager.GetTournamentHero(aui32Slot[i]);
                            Assert.Equal(Entry.m_eHero, CGame.GetHeroType((uint)i));
                            Assert.Equal(Entry.m_bAI, CGame.m_lHero[i].GetIsAI());
                            Assert.Equal((i < 2) ? Team.Team_Left : Team.Team_Right, CGame.m_lHero[i].GetRealTeam());
                        }
                    });
                    FinishMatch(bLeftWins ? Team.Team_Left : Team.Team_Right);

                    aui32Winner[ui32Match] = bLeftWins ? ui32Left : ui32Right;
                    uint ui32Loser = bLeftWins ? ui32Right : ui32Left;

                    LeaveGameOver(ui32Match);

                    GameHarness.Invoke(() =>
                    {
                        CTournamentManager Manager = CGame.m_GameMgr.GetTournamentManager();
                        Assert.False(Manager.GetTournamentHero(2 * ui32Loser).m_bQualified || Manager.GetTournamentHero(2 * ui32Loser + 1).m_bQualified,
                                     "a loser of match " + ui32Match + " is still in");
                        Assert.True(Manager.GetTournamentHero(2 * aui32Winner[ui32Match]).m_bQualified && Manager.GetTournamentHero(2 * aui32Winner[ui32Match] + 1).m_bQualified,
                                    "a winner of match " + ui32Match + " is out");
                    });
                }

                GameHarness.Invoke(() =>
                {
                    // The winner is the second of the last team, his partner the first.
                    CTournamentManager Manager = CGame.m_GameMgr.GetTournamentManager();
                    uint ui32WinnerTeam = aui32Winner[6];
                    Assert.Equal(2 * ui32WinnerTeam + 1, Manager.GetWinnerIndex());
                    string strName = CHero.g_aszHeroNames[(int)Manager.GetTournamentHero(2 * ui32WinnerTeam + 1).m_eHero]
                                   + " & " + CHero.g_aszHeroNames[(int)Manager.GetTournamentHero(2 * ui32WinnerTeam).m_eHero];
                    Assert.Equal(strName, GameHarness.GetField<CUILabel>(CMenuStateMachine.m_aStates[(int)EMenuIndex.MENU_TOURNAMENT_ENDED], "m_LabelName").GetText());
                    Assert.Equal(ui32TournamentNb, CSaveManager.GetInstance().m_ui32TournamentNb);
                });

                GameHarness.PressKey(Keys.Enter);
                Assert.True(GameHarness.RunUntilMenu(EMenuIndex.MENU_START, MENU_TIMEOUT), "Tournament ended did not lead to Start");
            });
        }

        /// <summary>
        /// In doubles, two teams of two players each, registered in turn as Tournament params' OK
        /// does: every draw seats all four, each beside his teammate.
        /// </summary>
        [Fact]
        public void InDoublesEveryDrawSeatsBothTeamsOfTwoWithEachPlayerBesideHisTeammate()
        {
            GameHarness.OnGame(() =>
            {
                CTournamentManager Manager = CGame.m_GameMgr.GetTournamentManager();
                bool bModeSimple = Manager.IsModeSimple();
                try
                {
                    Manager.SetModeSimple(false);
                    int[] aiTeam = { 0, 1, 0, 1 };
                    for (int iDraw = 0; iDraw < 200; ++iDraw)
                    {
                        Manager.InitializeTournament();
                        for (int i = 0; i < aiTeam.Length; ++i)
                        {
                            Manager.RegisterPlayer(EHero.HERO_BLOBBY, i, aiTeam[i]);
                        }

                        List<int> lSeated = new List<int>();
                        for (uint i = 0; i < 16; i += 2)
                        {
                            CTournamentHero First = Manager.GetTournamentHero(i);
                            CTournamentHero Second = Manager.GetTournamentHero(i + 1);
                            if (!First.m_bAI || !Second.m_bAI)
                            {
                                Assert.False(First.m_bAI || Second.m_bAI, "a player was seated beside an AI");
                                Assert.Equal(First.m_iTeamIndex, Second.m_iTeamIndex);
                                lSeated.Add(First.m_iGamerIndex);
                                lSeated.Add(Second.m_iGamerIndex);
                            }
                        }
                        lSeated.Sort();
                        Assert.Equal(new int[] { 0, 1, 2, 3 }, lSeated);
                    }
                }
                finally
                {
                    Manager.SetModeSimple(bModeSimple);
                    Manager.InitializeTournament();
                }
            });
        }

        /// <summary>
        /// Two players who meet in a match play it each with his own pad: the one entered first
        /// with pad One, the other with pad Two.
        /// </summary>
        [Fact]
        public void TwoPlayersMeetingInAMatchEachPlayWithTheirOwnPad()
        {
            RunPaid(() =>
            {
                GameHarness.Invoke(() =>
                {
                    CGame.m_GameMgr.GetGameConfig().SetGameModeIndex(EGameModeIndex.GAME_MODE_TOURNAMENT);
                    CGame.m_lPlayerName.Clear();
                    CGame.m_lPlayerName.Add("Ann");
                    CGame.m_lPlayerName.Add("Bob");

                    // As Tournament params' OK does, until the draw puts the two in the first match.
                    CTournamentManager Manager = CGame.m_GameMgr.GetTournamentManager();
                    Manager.SetModeSimple(true);
                    int iDraw = 0;
                    do
                    {
                        Manager.InitializeTournament();
                        Manager.InitializeGame();
                        Manager.RegisterPlayer(EHero.HERO_BLOBBY, 0, -1);
                        Manager.RegisterPlayer(EHero.HERO_BAR, 1, -1);
                    }
                    while (++iDraw < 10000 && (Manager.GetTournamentHero(0).m_bAI || Manager.GetTournamentHero(1).m_bAI));
                    Assert.False(Manager.GetTournamentHero(0).m_bAI || Manager.GetTournamentHero(1).m_bAI, "the draw never put the two players in the first match");

                    CGame.m_StateMachine.SetStateCurrentIndex((int)EMenuIndex.MENU_TOURNAMENT_TREE);
                });
                GameHarness.PressKey(Keys.Enter);
                Assert.True(GameHarness.RunUntilMenu(EMenuIndex.MENU_GAME, MATCH_TIMEOUT),
                            "the match not reached; current menu " + (EMenuIndex)GameHarness.GetMenuIndex());

                GameHarness.Invoke(() =>
                {
                    CTournamentManager Manager = CGame.m_GameMgr.GetTournamentManager();
                    FieldInfo PlayerIndexField = typeof(CHeroController).GetField("m_ePlayerIndex", BindingFlags.NonPublic | BindingFlags.Instance);
                    Assert.Equal(2, CGame.m_lHero.Count);
                    for (int i = 0; i < 2; ++i)
                    {
                        CHero Hero = CGame.m_lHero[i];
                        Assert.False(Hero.GetIsAI());
                        int iGamer = Manager.GetTournamentHero((uint)i).m_iGamerIndex;
                        Assert.Equal((PlayerIndex)iGamer, (PlayerIndex)PlayerIndexField.GetValue(Hero.GetHeroController()));
                    }
                    Assert.NotEqual(Manager.GetTournamentHero(0).m_iGamerIndex, Manager.GetTournamentHero(1).m_iGamerIndex);
                });
            });
        }

        /// <summary>
        /// Runs a_Body in the full version, from the Start menu, and leaves the game on Start in
        /// the trial version whatever happens.
        /// </summary>
        private static void RunPaid(Action a_Body)
        {
            GameHarness.EnsureStarted();
            Assert.True(GameHarness.RunUntilMenu(EMenuIndex.MENU_START, MATCH_TIMEOUT), "Start menu not reached");

            GameHarness.Invoke(() => Guide.IsTrialMode = false);
            try
            {
                a_Body();
            }
            finally
            {
                GameHarness.LeaveAtStart();
                GameHarness.Invoke(() =>
                {
                    Guide.KeyboardInputAnswer = null;
                    Guide.IsTrialMode = true;
                });
            }
        }

        /// <summary>
        /// From Start: Local game, then its fourth entry, Tournament.
        /// </summary>
        private static void EnterTournamentParams()
        {
            GameHarness.PressKey(Keys.Enter);
            Assert.True(GameHarness.RunUntilMenu(EMenuIndex.MENU_LOCAL_GAME, MENU_TIMEOUT), "Local game not reached");
            GameHarness.PressKey(Keys.Down);
            GameHarness.PressKey(Keys.Down);
            GameHarness.PressKey(Keys.Down);
            GameHarness.PressKey(Keys.Enter);
            Assert.True(GameHarness.RunUntilMenu(EMenuIndex.MENU_TOURNAMENT_PARAMS, MENU_TIMEOUT),
                        "Tournament on Local game led to " + (EMenuIndex)GameHarness.GetMenuIndex());
        }

        /// <summary>
        /// On Tournament params, Enter on Mode if it does not show the wanted one (the choice
        /// outlives the screen), then back up to Add player.
        /// </summary>
        private static void ChooseMode(bool a_bSimple)
        {
            if (GameHarness.Invoke(() => CGame.m_GameMgr.GetTournamentManager().IsModeSimple()) != a_bSimple)
            {
                GameHarness.PressKey(Keys.Down);
                GameHarness.PressKey(Keys.Enter);
                GameHarness.PressKey(Keys.Up);
            }
            Assert.Equal(a_bSimple, GameHarness.Invoke(() => CGame.m_GameMgr.GetTournamentManager().IsModeSimple()));
        }

        /// <summary>
        /// Enter on Add player, the name typed in the Guide's keyboard, then on Hero selection a
        /// hero of the lower row (which the trial version refuses) is chosen and returned.
        /// </summary>
        private static EHero AddPlayer(string a_strName)
        {
            GameHarness.Invoke(() => Guide.KeyboardInputAnswer = a_strName);
            GameHarness.PressKey(Keys.Enter);
            Assert.True(GameHarness.RunUntilMenu(EMenuIndex.MENU_HERO_SELECTION, MENU_TIMEOUT),
                        "the name " + a_strName + " led to " + (EMenuIndex)GameHarness.GetMenuIndex());

            int iSlot = GameHarness.Invoke(() => (int)CGame.m_ui32NbPlayers - 1);
            if (GameHarness.Invoke(() => CGame.m_aeHeroIndex[iSlot]) < EHero.HERO_SPY)
            {
                GameHarness.PressKey(Keys.Down);
            }
            EHero eHero = GameHarness.Invoke(() => CGame.m_aeHeroIndex[iSlot]);
            GameHarness.PressKey(Keys.Enter);
            return eHero;
        }

        /// <summary>
        /// From Add player on Tournament params: down to OK, Enter, and on to the tree.
        /// </summary>
        private static void PressOk()
        {
            GameHarness.PressKey(Keys.Down);
            GameHarness.PressKey(Keys.Down);
            GameHarness.PressKey(Keys.Enter);
            Assert.True(GameHarness.RunUntilMenu(EMenuIndex.MENU_TOURNAMENT_TREE, MENU_TIMEOUT),
                        "OK on Tournament params led to " + (EMenuIndex)GameHarness.GetMenuIndex());
        }

        /// <summary>
        /// From the tree, match a_ui32Match of a single tournament between the entrants a_ui32Left
        /// and a_ui32Right, each as a hero of its type on its side, an AI unless it is the
        /// player, who plays with his pad; a_eWinner wins it.
        /// </summary>
        private static void PlaySingleMatch(uint a_ui32Match, uint a_ui32Left, uint a_ui32Right, uint a_ui32Human, Team a_eWinner)
        {
            GameHarness.PressKey(Keys.Enter);
            Assert.True(GameHarness.RunUntilMenu(EMenuIndex.MENU_GAME, MATCH_TIMEOUT),
                        "match " + a_ui32Match + " not reached; current menu " + (EMenuIndex)GameHarness.GetMenuIndex());
            GameHarness.Invoke(() =>
            {
                CTournamentManager Manager = CGame.m_GameMgr.GetTournamentManager();
                Assert.Equal(a_ui32Match, Manager.GetMatchIndex());
                Assert.Equal(a_ui32Left, Manager.GetNextHeroLeftIndex());
                Assert.Equal(a_ui32Right, Manager.GetNextHeroRightIndex());

                uint[] aui32Slot = new uint[] { a_ui32Left, a_ui32Right };
                Assert.Equal(2, CGame.m_lHero.Count);
                for (int i = 0; i < 2; ++i)
                {
                    Assert.Equal(Manager.GetTournamentHero(aui32Slot[i]).m_eHero, CGame.GetHeroType((uint)i));
                    Assert.Equal(aui32Slot[i] != a_ui32Human, CGame.m_lHero[i].GetIsAI());
                    Assert.Equal((i == 0) ? Team.Team_Left : Team.Team_Right, CGame.m_lHero[i].GetRealTeam());
                }
            });
            FinishMatch(a_eWinner);
        }

        /// <summary>
        /// Gives a_eWinner the points of the one set, then waits for Game over.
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

        /// <summary>
        /// Enter on Game over after match a_ui32Match: the tree, or Tournament ended after the
        /// final (the seventh match).
        /// </summary>
        private static void LeaveGameOver(uint a_ui32Match)
        {
            GameHarness.PressKey(Keys.Enter);
            EMenuIndex eNext = (a_ui32Match < 6) ? EMenuIndex.MENU_TOURNAMENT_TREE : EMenuIndex.MENU_TOURNAMENT_ENDED;
            Assert.True(GameHarness.RunUntilMenu(eNext, MENU_TIMEOUT),
                        "Enter after match " + a_ui32Match + " led to " + (EMenuIndex)GameHarness.GetMenuIndex());
        }

        private static void AssertError(string a_strMessage)
        {
            GameHarness.Invoke(() =>
            {
                Assert.Equal(a_strMessage, GameHarness.GetField<CUILabel>(CMenuStateMachine.m_aStates[(int)EMenuIndex.MENU_TOURNAMENT_PARAMS], "m_LabelError").GetText());
                Assert.True(GameHarness.GetField<float>(CMenuStateMachine.m_aStates[(int)EMenuIndex.MENU_TOURNAMENT_PARAMS], "m_fErrorTimer") > 0.0f, "the message is not shown");
            });
        }

        private static CUILabel TreeLabel(uint a_ui32Index)
        {
            return GameHarness.GetField<CUILabel[]>(CMenuStateMachine.m_aStates[(int)EMenuIndex.MENU_TOURNAMENT_TREE], "m_LabelTree")[a_ui32Index];
        }

    }
}
