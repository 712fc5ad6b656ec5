/*
 * Closes the reset popup with a beep and a camera effect.
 */
using UnityEngine;
using UnityEngine.UI;


using Game;

using Core;
using Metrics;

namespace Interface
{
    public class ResetPopupView : MonoBehaviour {

		public void CloseResetPopUp()
        {
            AudioController.Play("soundbeep");
            MenuManager.instance.CameraArtifact();
            MenuManager.instance.HideResetPopUp();
		}
    }
}
