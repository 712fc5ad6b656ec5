/*
 * Handles the splash screen. Start hides the letterboxing object and shows the app version, and a
 * click on the splash image logs the skip and decides where to go. A player still in the first
 * tutorial battle is sent to the first campaign act, with a one-time A/B choice on first launch
 * about skipping the tutorial, recorded in PlayerPrefs. Everyone else gets the event menu.
 */
using System;
using Data;
using Game;
using UnityEngine;
using UnityEngine.UI;
using Metrics;

namespace Interface
{
	/// <summary>
	/// Responsible for showing the title, updating and making decisions about where to go when everything is loaded.
	/// </summary>
	public class SplashView : MonoBehaviour
	{
		[SerializeField]
		private Text m_LblVersion;
		
		[SerializeField]
		private float m_WaitTime;
		[SerializeField]
		private GameObject m_LetterBoxingSolver;
		
		bool m_Forced;

		float m_ElapsedTime;

		private void Start()
		{
			m_LetterBoxingSolver.SetActive( false );
			m_LblVersion.text = "version: " + Application.version;
			m_Forced = false;
		}
        
        public void SplashImageClicked()
        {
            m_Forced = true;
			
			AudioController.Play("soundbeep");
			
			Core.Singleton<MenuManager>.instance.CameraArtifact();
			
			Core.Singleton<AnalyticsHelper>.instance.LogEvent ("SplashView", "SplashImageSkipped", "ByClicked", 0);
			
			DetermineNextThingToDo();
        }

        /// <summary>
        /// When A/B testing is on, this skips with probability probNoTutorial: with 0.3, the skip
        /// happens when the random value is at least 0.7. Each branch writes the outcome to both
        /// PlayerManager and PlayerPrefs so the two agree.
        /// </summary>
        private bool SkipTutorial()
		{
			if (Game.DataManager.Instance.gameDatabase.tutorialABTesting)
			{
				var randVal = UnityEngine.Random.value;
				if (randVal >= 1.0f - Game.DataManager.Instance.gameDatabase.probNoTutorial)
				{
					Core.Singleton<AnalyticsHelper>.instance.LogEvent("TUTORIAL_AB_TESTING", "TUTORIAL_SKIPPED", string.Empty, 0);
					PlayerManager.Instance.skipTutorial = true;
					PlayerPrefs.SetInt("TutorialSkipped", 1);
					PlayerPrefs.Save();
					return true;
				}
				else
				{
					Core.Singleton<AnalyticsHelper>.instance.LogEvent("TUTORIAL_AB_TESTING", "TUTORIAL_NO_SKIPPED", string.Empty, 0);
					PlayerManager.Instance.skipTutorial = false;
					PlayerPrefs.SetInt("TutorialSkipped", 0);
					PlayerPrefs.Save();
					return false;
				}
			}
			else
			{
				PlayerManager.Instance.skipTutorial = false;
				PlayerPrefs.SetInt("TutorialSkipped", 0);
				PlayerPrefs.Save();
				return false;
			}
		}

		private void GoToFirstActMission()
        {
			// Player state is set before GoToBattle so the battle starts as an offline campaign at
			// act 0, mission 0.
			PlayerManager.Instance.SetActiveActMission(0, 0);
			
			PlayerManager.Instance.playingGameType = GameType.FakeOnLine;
			PlayerManager.Instance.playingCampaign = true;
			PlayerManager.Instance.friendBattle = false;
			PlayerManager.Instance.gameMode = GameMode.OfflineCampaign;
            MenuManager.instance.GoToBattle(false);
		}
		
        private void DetermineNextThingToDo()
        {
            if (PlayerManager.Instance.inTutorial && PlayerManager.Instance.tutorialBattle == 0)
            {
                // The ForcedTutorial key makes the A/B roll and the name reset happen only on the
                // first pass; later passes go straight to the mission.
                if (!PlayerPrefs.HasKey("ForcedTutorial"))
                {
                    PlayerPrefs.SetInt("ForcedTutorial", 1);
                    PlayerPrefs.DeleteKey("nameSet");
                    PlayerPrefs.Save();

                    if (SkipTutorial())
                    {
                        GoToFirstActMission();
                    }
                    else
                    {
                        // Only players who keep the tutorial get a random name; both paths then
                        // start the same mission.
                        PlayerManager.Instance.UpdatePlayerName(Utils.RandomPlayerName());
                        GoToFirstActMission();
                    }
                }
                else
                {
                    GoToFirstActMission();
                }
            }
            else
            {
                // Letterboxing is turned on only on the path to the event menu.
                m_LetterBoxingSolver.SetActive(true);
                MenuManager.instance.ShowEventMenu();
            }
        }
    }
}
