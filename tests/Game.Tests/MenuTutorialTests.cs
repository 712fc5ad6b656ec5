/*
 * Drives onboarding step by step (name check, avatar pick, first battle) and then the two menu
 * tutorials, which are tested on a player whose tutorial battles are all won. Each tutorial is
 * tapped sheet by sheet until its completion flag is set. The test then checks the analytics line
 * logged and that the tutorial object is gone; for the fleet tutorial it also checks the saved
 * pref.
 */
using Interface;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>Onboarding (name, avatar, first battle) and the fleet and crates menu tutorials.</summary>
    public class MenuTutorialTests : GameTest
    {
        void BootPastTheTutorial()
        {
            // Finishing and saving before the second boot makes the player load as one already
            // past the tutorial.
            Boot();
            FinishTutorial();
            SaveLoadManager.SaveAll();
            Boot();
        }

        static void ClickThrough(System.Action tap, System.Func<bool> done)
        {
            // Taps until done returns true, at most 200 times, with two frames after each tap for
            // the next sheet to appear; the asserts that follow catch a tutorial that never
            // finishes.
            for (int i = 0; i < 200 && !done(); i++)
            {
                tap();
                Engine.RunFrames(2);
            }
        }

        [Fact]
        public void OnboardingNamesThePlayerPicksAnAvatarAndStartsTheFirstMission()
        {
            Boot();
            MenuManager.instance.ShowOnBoarding();
            OnboardingView onboarding = Find<OnboardingView>();
            // The name key already exists on a fresh boot before any name is entered.
            Assert.True(PlayerPrefs.HasKey("PlayerName"));

            // A two-letter name leaves the submit mask active, while "Rookie" clears it.
            Engine.GetField<InputField>(onboarding, "m_PlayerName").text = "Al";
            onboarding.UpdatePlayerName();
            Assert.True(Engine.GetField<GameObject>(onboarding, "m_BtnSubmitMask").activeSelf);
            Engine.GetField<InputField>(onboarding, "m_PlayerName").text = "Rookie";
            onboarding.UpdatePlayerName();
            Assert.False(Engine.GetField<GameObject>(onboarding, "m_BtnSubmitMask").activeSelf);
            onboarding.SubmitNameClicked();
            Engine.RunFrames(2);

            // Clicking the fourth portrait with no event data selects it; the faction and portrait
            // ids asserted below come from that choice.
            Engine.GetField<PortraitView[]>(onboarding, "m_Portraits")[3].OnPointerClick(null);
            onboarding.SubmitAvatar();
            Engine.RunFrames(2);
            onboarding.BattleBtnClicked();
            // Three seconds give the switch to the Game scene time to finish.
            Engine.RunSeconds(3);

            Assert.Equal("Rookie", player.playerName);
            Assert.Equal(1, PlayerPrefs.GetInt("nameSet"));
            Assert.Equal(5, player.factionId);
            Assert.Equal(1, player.portraitId);
            Assert.Equal(Data.GameMode.OfflineCampaign, player.gameMode);
            Assert.Equal("Game", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void TheFleetTutorialRunsOnTheFirstCollectionVisitAfterTheMainTutorial()
        {
            BootPastTheTutorial();
            Assert.False(player.completedFleetTutorial);
            MenuManager.instance.ShowCollectionMenu();
            Engine.RunSeconds(2);
            CollectionTutorial tutorial = Find<CollectionTutorial>();
            Assert.NotNull(tutorial);

            // The method group keeps tapping the same tutorial instance until its flag is set.
            ClickThrough(tutorial.FinishCurrentSheet, () => player.completedFleetTutorial);
            Assert.True(player.completedFleetTutorial);
            Assert.True(PlayerPrefsX.GetBool("completedFleetTutorial"));
            Assert.Contains("[GA] LogEvent TUTORIAL COLLECTION TEXT_11 0", Engine.log);
            Assert.Null(Find<CollectionTutorial>());
        }

        [Fact]
        public void TheCratesTutorialRunsOnceTheFirstCrateIsOwned()
        {
            BootPastTheTutorial();
            // Granting the first PvP crate is what lets the crates tutorial start on the next
            // crates visit.
            player.FirstPvPCrate();
            MenuManager.instance.ShowCratesMenu();
            Engine.RunSeconds(2);
            CratesTutorial tutorial = Find<CratesTutorial>();
            Assert.NotNull(tutorial);

            ClickThrough(tutorial.FinishCurrentSheet, () => player.completedCratesTutorial);
            Assert.True(player.completedCratesTutorial);
            Assert.Contains("[GA] LogEvent TUTORIAL CRATES_SUBSTEP_1 TEXT_3 0", Engine.log);
            Assert.Null(Find<CratesTutorial>());
        }
    }
}
