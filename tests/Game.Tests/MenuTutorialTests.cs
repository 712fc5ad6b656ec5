using Interface;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>J28: onboarding (name, avatar, first battle) and the fleet and crates menu tutorials.</summary>
    public class MenuTutorialTests : GameTest
    {
        /// <summary>A player past the first four story missions, so out of the main tutorial.</summary>
        void BootPastTheTutorial()
        {
            Boot();
            for (int mission = 0; mission < 4; mission++)
            {
                PlayerManager.Instance.SetActiveActMission(0, mission);
                PlayerManager.Instance.CompleteStoryMission();
            }
            SaveLoadManager.SaveAll();
            Boot();
        }

        static void ClickThrough(System.Action tap, System.Func<bool> done)
        {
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
            Assert.True(PlayerPrefs.HasKey("PlayerName"));

            Engine.GetField<InputField>(onboarding, "m_PlayerName").text = "Al";
            onboarding.UpdatePlayerName();
            Assert.True(Engine.GetField<GameObject>(onboarding, "m_BtnSubmitMask").activeSelf);
            Engine.GetField<InputField>(onboarding, "m_PlayerName").text = "Rookie";
            onboarding.UpdatePlayerName();
            Assert.False(Engine.GetField<GameObject>(onboarding, "m_BtnSubmitMask").activeSelf);
            onboarding.SubmitNameClicked();
            Engine.RunFrames(2);

            Engine.GetField<PortraitView[]>(onboarding, "m_Portraits")[3].OnPointerClick(null);
            onboarding.SubmitAvatar();
            Engine.RunFrames(2);
            onboarding.BattleBtnClicked();
            Engine.RunSeconds(3);

            Assert.Equal("Rookie", PlayerManager.Instance.playerName);
            Assert.Equal(1, PlayerPrefs.GetInt("nameSet"));
            Assert.Equal(5, PlayerManager.Instance.factionId);
            Assert.Equal(1, PlayerManager.Instance.portraitId);
            Assert.Equal(Data.GameMode.OfflineCampaign, PlayerManager.Instance.gameMode);
            Assert.Equal("Game", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void TheFleetTutorialRunsOnTheFirstCollectionVisitAfterTheMainTutorial()
        {
            BootPastTheTutorial();
            Assert.False(PlayerManager.Instance.completedFleetTutorial);
            MenuManager.instance.ShowCollectionMenu();
            Engine.RunSeconds(2);
            CollectionTutorial tutorial = Find<CollectionTutorial>();
            Assert.NotNull(tutorial);

            ClickThrough(tutorial.FinishCurrentSheet, () => PlayerManager.Instance.completedFleetTutorial);
            Assert.True(PlayerManager.Instance.completedFleetTutorial);
            Assert.True(PlayerPrefsX.GetBool("completedFleetTutorial"));
            Assert.Contains("[GA] LogEvent TUTORIAL COLLECTION TEXT_11 0", Engine.log);
            Assert.Null(Find<CollectionTutorial>());
        }

        [Fact]
        public void TheCratesTutorialRunsOnceTheFirstCrateIsOwned()
        {
            BootPastTheTutorial();
            PlayerManager.Instance.FirstPvPCrate();
            MenuManager.instance.ShowCratesMenu();
            Engine.RunSeconds(2);
            CratesTutorial tutorial = Find<CratesTutorial>();
            Assert.NotNull(tutorial);

            ClickThrough(tutorial.FinishCurrentSheet, () => PlayerManager.Instance.completedCratesTutorial);
            Assert.True(PlayerManager.Instance.completedCratesTutorial);
            Assert.Contains("[GA] LogEvent TUTORIAL CRATES_SUBSTEP_1 TEXT_3 0", Engine.log);
            Assert.Null(Find<CratesTutorial>());
        }
    }
}
