/*
 * Opens the Loader scene after setting the saved tutorial pref, then steps its stage arrows and
 * presses Fight. With the pref at -2, the selection wraps over all player stages and Fight loads
 * Game with the chosen stage. With a saved tutorial stage, the selection stays locked and Fight
 * starts that tutorial stage.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>The legacy stage selection; the arrows wrap over the player stages and Fight opens the battle.</summary>
    public class LegacyLoaderTests : GameTest
    {
        Loader OpenLoader(int savedTutorial)
        {
            // The pref is written before the scene loads, so the Loader sees the chosen value.
            PlayerPrefs.SetInt("tutorial", savedTutorial);
            SceneManager.LoadScene("Loader");
            Engine.RunFrames(2);
            Assert.Equal("Loader", SceneManager.GetActiveScene().name);
            return Find<Loader>();
        }

        static int Selected(Loader loader)
        {
            // The current choice is private and read by its field name.
            return Engine.GetField<int>(loader, "m_SelectedPlayerStage");
        }

        [Fact]
        public void TheArrowsWrapOverThePlayerStagesAndFightLoadsTheGameWithTheChosenOne()
        {
            Boot();
            BattleManager.tutorial = false;
            BattleManager.playerStage = 0;
            int stages = database.playerStages.Count;
            Loader loader = OpenLoader(-2);

            // Left from stage 0 wraps to the last stage, and right from there wraps back to 0.
            loader.SelectLeft();
            Assert.Equal(stages - 1, Selected(loader));
            loader.SelectRight();
            Assert.Equal(0, Selected(loader));
            loader.SelectLeft();
            loader.Fight();
            Engine.RunFrames(3);
            Assert.Equal(stages - 1, BattleManager.playerStage);
            Assert.False(BattleManager.tutorial);
            Assert.Equal("Game", SceneManager.GetActiveScene().name);

            // A saved tutorial stage locks the selection on it; Fight plays that tutorial stage.
            BattleManager.tutorialPlayerStage = 1;
            loader = OpenLoader(1);
            // With the pref at 1, right does not move the selection off stage 1.
            loader.SelectRight();
            Assert.Equal(1, Selected(loader));
            loader.Fight();
            Engine.RunFrames(3);
            Assert.True(BattleManager.tutorial);
            Assert.Equal(1, BattleManager.tutorialStage);
            Assert.Equal("Game", SceneManager.GetActiveScene().name);
        }
    }
}
