using System;

using Microsoft.Xna.Framework.Input;
using SoulEngine.Services;
using Xunit;

namespace MadVolley.Tests
{
    public class GameStartTests
    {
        [Fact]
        public void TheGameReachesTheStartMenuWhoseKeysOpenHelpAndOptionsAndComeBack()
        {
            GameHarness.EnsureStarted();

            // The Logo screen lasts 6.5 s and then waits for the menu content loaded on the
            // background thread.
            Assert.True(GameHarness.RunUntilMenu(EMenuIndex.MENU_START, TimeSpan.FromSeconds(60)),
                        "Start menu not reached; current menu " + (EMenuIndex)GameHarness.GetMenuIndex());

            // A looping sound playing on the Start menu: Help & Options pauses all sound while
            // it is open.
            CSoundInstance wind = GameHarness.Invoke(() => new CSoundInstance(new CSound("Audio/wind", true), null));
            GameHarness.Invoke(() => wind.Play());
            Assert.True(GameHarness.Invoke(() => wind.IsPlaying()), "the looping sound did not start");

            // The focus starts on Local game. Down goes Local game, Xbox Live, Mini-games,
            // Stats, Help & Options (the same four steps with or without the trial's Buy entry).
            for (int i = 0; i < 4; ++i)
            {
                GameHarness.PressKey(Keys.Down);
            }
            GameHarness.PressKey(Keys.Enter);
            Assert.True(GameHarness.RunUntilMenu(EMenuIndex.MENU_HELP_OPTIONS, TimeSpan.FromSeconds(5)),
                        "Enter on the fifth Start entry led to " + (EMenuIndex)GameHarness.GetMenuIndex());

            GameHarness.PressKey(Keys.Escape);
            Assert.True(GameHarness.RunUntilMenu(EMenuIndex.MENU_START, TimeSpan.FromSeconds(5)),
                        "Escape on Help & Options led to " + (EMenuIndex)GameHarness.GetMenuIndex());
            Assert.True(GameHarness.Invoke(() => wind.IsPlaying()), "the sound stayed paused after Help & Options");
            GameHarness.Invoke(() => wind.Unload());
        }
    }
}
