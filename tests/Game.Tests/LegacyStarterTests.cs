/*
 * Loads the Starter scene three times and checks how New, Continue and Skip set the tutorial pref
 * and BattleManager's tutorial fields. New stores stage 0 and moves to Loader, Continue resumes
 * the saved stage, and Skip stores -2 and turns the tutorial off.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>The legacy starter screen, New / Continue / Skip.</summary>
    public class LegacyStarterTests : GameTest
    {
        Loader OpenStarter()
        {
            SceneManager.LoadScene("Starter");
            Engine.RunFrames(2);
            // The Starter scene's buttons live on a Loader component, found the same way as in the
            // Loader scene.
            return Find<Loader>();
        }

        [Fact]
        public void NewContinueAndSkipKeepTheTutorialPrefAndStages()
        {
            Boot();
            OpenStarter().New();
            Engine.RunFrames(2);
            Assert.Equal(0, PlayerPrefs.GetInt("tutorial", -1));
            Assert.True(BattleManager.tutorial);
            Assert.Equal(0, BattleManager.tutorialStage);
            Assert.Equal("Loader", SceneManager.GetActiveScene().name);

            // Stage 3 is saved so that Continue must copy it into both tutorial stage fields.
            PlayerPrefs.SetInt("tutorial", 3);
            OpenStarter().Continue();
            Assert.True(BattleManager.tutorial);
            Assert.Equal(3, BattleManager.tutorialStage);
            Assert.Equal(3, BattleManager.tutorialPlayerStage);

            OpenStarter().Skip();
            Assert.Equal(-2, PlayerPrefs.GetInt("tutorial", -1));
            Assert.False(BattleManager.tutorial);
            Assert.Equal(0, BattleManager.tutorialStage);
        }
    }
}
