/*
 * Button handlers for the community screen: each plays a click sound, triggers the menu camera
 * effect and logs an analytics event, then opens its destination, which is an external page, a
 * social overlay or the native share sheet.
 */
namespace Interface{
	using UnityEngine;
	public class CommunityViewManager : MonoBehaviour {

		public void BtnFeedbackClicked()
		{
			AudioController.Play("soundbeep");
			MenuManager.instance.CameraArtifact();
			Metrics.AnalyticsHelper.instance.LogEvent("CommunityView", "ReeditBtnClicked", string.Empty, 0);
			// Opens the page in the system's default handler.
			Application.OpenURL("https://www.reddit.com/r/twinshooter/");
		}

		public void BtnGoToDiscord()
		{
			AudioController.Play("soundbeep");
			MenuManager.instance.CameraArtifact();
			Metrics.AnalyticsHelper.instance.LogEvent("CommunityView", "DiscordBtnClicked", string.Empty, 0);
			Application.OpenURL("https://discord.gg/4jbqrrH");
		}

		public void BtnGoToKTPlay()
		{
			AudioController.Play("soundbeep");
			MenuManager.instance.CameraArtifact();
			Metrics.AnalyticsHelper.instance.LogEvent("CommunityView", "KTPlayBtnClicked", string.Empty, 0);
			KTPlay.Show();
		}

		public void BtnInviteFriends() {
			AudioController.Play("soundbeep");
			MenuManager.instance.CameraArtifact();
			Metrics.AnalyticsHelper.instance.LogEvent("CommunityView", "InviteFriendsBtnClicked", string.Empty, 0);
			// The share sheet uses localized title and message strings for its subject and body.
			new NativeShare().SetSubject(Language.Get("LBL_SHARE_TITLE")).SetText(Language.Get("LBL_SHARE_MESSAGE")).Share();
		}
	//---------------------------------------------------------------------------------

	}
}
