/*
 * Button handlers for the training popup. Accepting logs the click, hides the popup, sets active
 * event 0 and opens the training preview. Declining beeps, calls CameraArtifact and hides the
 * popup.
 */
using Core;
using Metrics;
using UnityEngine;
using UnityEngine.UI;

namespace Interface
{
	public class TrainningPopUpView : MonoBehaviour
	{
		public void GoToTrainningMode()
		{
			Singleton<AnalyticsHelper>.instance.LogEvent("TrainningPopup", "TrainningModeClicked", "", 0L);
			Singleton<MenuManager>.instance.HideTrainningPopUp();
			Game.PlayerManager.Instance.SetActiveEvent(0);
			Singleton<MenuManager>.instance.ShowTrainingPreview();
		}

		public void DisableTrainningPopUp()
		{
			AudioController.Play("errorBeep");
			Singleton<MenuManager>.instance.CameraArtifact();
			Singleton<MenuManager>.instance.HideTrainningPopUp();
		}
	}
}
