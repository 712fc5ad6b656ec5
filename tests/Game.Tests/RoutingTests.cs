/*
 * Checks where the splash screen sends a player. The seed passed to Boot decides the tutorial draw
 * in these tests: seed 5 yields a played tutorial and seed 2 a skipped one. TapSplash boots,
 * clicks the splash and runs a frame. AssertFirstMissionLoaded holds the checks shared by every
 * path that starts the first story mission.
 */
using Data;
using Interface;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>The splash sends a first-run player to the first story mission and one past the tutorial to the event menu.</summary>
    public class RoutingTests : GameTest
    {
        void TapSplash(int seed)
        {
            Boot(seed);
            Assert.Equal(MenuType.Splash, MenuManager.instance.currentMenu);
            Find<SplashView>().SplashImageClicked();
            // One frame is run after the click so callers check the scene and menu as they stand
            // on the next frame.
            Engine.RunFrames(1);
        }

        static void AssertFirstMissionLoaded()
        {
            Assert.Equal("Game", SceneManager.GetActiveScene().name);
            Assert.Equal(0, player.activeActMission.actId);
            Assert.Equal(0, player.activeActMission.missionId);
            Assert.Equal(GameMode.OfflineCampaign, player.gameMode);
            Assert.Equal(GameType.FakeOnLine, player.playingGameType);
        }

        [Fact]
        public void FirstRunDrawsTheTutorialTestOnceAndStartsTheFirstMission()
        {
            TapSplash(5);
            AssertFirstMissionLoaded();
            // ForcedTutorial marks that the draw took place. The saved PlayerName must match the
            // player object and must not be the ENTER_NAME placeholder.
            Assert.Equal(1, PlayerPrefs.GetInt("ForcedTutorial"));
            Assert.Equal(0, PlayerPrefs.GetInt("TutorialSkipped"));
            string name = PlayerPrefs.GetString("PlayerName");
            Assert.Equal(name, player.playerName);
            Assert.NotEqual("ENTER_NAME", name);

            // The next launch, still before the first battle, goes straight to the mission: no second draw, same name.
            TapSplash(1);
            AssertFirstMissionLoaded();
            // The second launch must not log the tutorial draw again.
            Assert.DoesNotContain(Engine.log, line => line.Contains("TUTORIAL_AB_TESTING"));
            Assert.Equal(0, PlayerPrefs.GetInt("TutorialSkipped"));
            Assert.Equal(name, player.playerName);
        }

        [Fact]
        public void ASkippedTutorialKeepsTheDefaultNameAndStartsTheSameMission()
        {
            TapSplash(2);
            AssertFirstMissionLoaded();
            Assert.True(player.skipTutorial);
            Assert.Equal(1, PlayerPrefs.GetInt("TutorialSkipped"));
            // A skipped tutorial writes no PlayerName key, so the player keeps the default name.
            Assert.False(PlayerPrefs.HasKey("PlayerName"));
        }

        [Fact]
        public void APlayerPastTheTutorialGoesToTheEventMenu()
        {
            Boot();
            // TapSplash boots again, so this route relies on the finished-tutorial state surviving
            // a Boot.
            FinishTutorial();
            TapSplash(1);
            Assert.False(player.inTutorial);
            Assert.Equal("Menu", SceneManager.GetActiveScene().name);
            Assert.Equal(MenuType.EventSelection, MenuManager.instance.currentMenu);
            Assert.False(PlayerPrefs.HasKey("ForcedTutorial"));
        }
    }
}
