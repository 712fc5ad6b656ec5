/*
 * Closing this popup takes away 30 sector influence, updates the PvP opponent, saves player data
 * and then hides the popup.
 */
using UnityEngine;
using UnityEngine.UI;


using Game;

using Core;
using Metrics;

namespace Interface
{
    public class RageQuitPopUpView : MonoBehaviour
    {

		public void CloseRageQuitPopUp()
        {
            AudioController.Play("soundbeep");
            MenuManager.instance.CameraArtifact();
			// pun it
            PlayerManager.Instance.ModifySectorInfluence(-30);
            // update pvp opponent
            PlayerManager.Instance.UpdatePvpOpponent();
            //save it
            SaveLoadManager.SavePlayerData();
            //exit this shit up
            MenuManager.instance.HideRageQuitPopUp();
        }
    }
}
