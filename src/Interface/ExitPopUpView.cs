/*
 * Button handlers for the exit confirmation pop-up. Confirming logs the current menu to analytics,
 * hides the pop-up and quits the application, while dismissing only hides it.
 */
using UnityEngine;
using Core;

namespace Interface
{
    public class ExitPopUpView : MonoBehaviour
    {
        public void ExitApp()
        {
            AudioController.Play("soundbeep");
            MenuManager.instance.CameraArtifact();
            Core.Singleton<Metrics.AnalyticsHelper>.instance.LogEvent("ExitPopUpView", "ExitBtnConfirmed", MenuManager.instance.currentMenu.ToString(), 0);
            MenuManager.instance.HideExitPopUp();

            Application.Quit();
        }

        public void DisableExitPopUp()
        {
            AudioController.Play("soundbeep");
            MenuManager.instance.CameraArtifact();
            MenuManager.instance.HideExitPopUp();
        }
    }
}
