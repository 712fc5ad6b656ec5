/*
 * Two button handlers for the community popup. One logs the click, hides the popup and opens the
 * community page in the browser. The other beeps, calls CameraArtifact and hides the popup.
 */
using UnityEngine;
using UnityEngine.UI;


using Game;

using Core;
using Metrics;

namespace Interface
{
    public class RedditPopUpView : MonoBehaviour
    {
        // reddit direct link
        // https://www.reddit.com/r/twinshooter/
		public void GoToReddit()
        {
			AnalyticsHelper.instance.LogEvent("CommunityView", "ReeditBtnClicked", string.Empty, 0);

			// The popup is hidden before the page opens, so it is already closed when the app
			// returns.
			MenuManager.instance.HideRedditPopUp();
            Application.OpenURL("https://www.reddit.com/r/twinshooter/");
        }

		public void DisableRedditPopUp()
        {
            AudioController.Play("errorBeep");
            MenuManager.instance.CameraArtifact();

			MenuManager.instance.HideRedditPopUp();
        }
    }
}
