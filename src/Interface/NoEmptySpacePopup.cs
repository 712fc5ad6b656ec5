using Core;
using Data;
using Game;
using Metrics;
using UnityEngine;
using UnityEngine.UI;
using Network;

namespace Interface
{
    /// <summary>
    /// This View controls the pop up that offers to go to a campaign battle.
    /// </summary>
    /// 
    public class NoEmptySpacePopup : MonoBehaviour
    {
        private bool m_OnlineCampaign;

        #region Public Methods
        /// <summary>
        /// This function init the pop up content.
        /// </summary>
        /// <param name="online">If online</param>
        public void InitNoEmptySpacePopUp(bool online)
        {
            // Must be set before GoToBattle. Until then it is false, which leads to the offline
            // route.
            m_OnlineCampaign = online;
        }

        /// <summary>
        /// this function is called by the button and go to the correct battle
        /// </summary>
        /// 
        public void GoToBattle()
        {
            AnalyticsHelper.instance.LogEvent("NoEmptySpacePopup", "GoToBattle", "", 0);
            AudioController.Play("soundbeep");
            MenuManager.instance.CameraArtifact();
            // The popup is hidden before routing, so it is gone no matter which route is taken.
            MenuManager.instance.HideNoEmptySpacePopUp();
            
            if (m_OnlineCampaign)
                GoToOnlineCampaign();
            else
                GoToOfflineCampaign();
        }

        public void HideNoEmptySpacePopUp()
        {
            AnalyticsHelper.instance.LogEvent("NoEmptySpacePopup", "SkipBattle", "", 0);
            AudioController.Play("errorBeep");
            MenuManager.instance.CameraArtifact();
            MenuManager.instance.HideNoEmptySpacePopUp();
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Method for go to online campagin.
        /// </summary>
        private void GoToOnlineCampaign()
        {
            // The online route only sets the mode and starts matchmaking through Search. The
            // offline route opens the battle directly as FakeOnLine.
            PlayerManager.Instance.playingGameType = GameType.OnLine;
            PlayerManager.Instance.playingCampaign = true;
            PlayerManager.Instance.friendBattle = false;
            PlayerManager.Instance.gameMode = GameMode.OnlineCampaign;

            NetworkManager.instance.Search();
        }

        /// <summary>
        /// Method for go to offline campagin.
        /// </summary>
        private void GoToOfflineCampaign()
        {
            PlayerManager.Instance.playingGameType = GameType.FakeOnLine;
            PlayerManager.Instance.playingCampaign = true;
            PlayerManager.Instance.friendBattle = false;
            PlayerManager.Instance.gameMode = GameMode.OfflineCampaign;

            MenuManager.instance.GoToBattle(false);
        }
        #endregion
    }
}
