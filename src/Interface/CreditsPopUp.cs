/*
 * Credits pop-up that is closed either by its close button or by the Escape key, which Unity also
 * reports for the Android back button; only the close button plays the beep and the camera effect.
 */
using UnityEngine;

namespace Interface
{
    public class CreditsPopUp : MonoBehaviour
    {
        public CreditsPopUp()
        {
        }

        void Start()
        {
        }

        public void InitCreditsPopUp()
        {
        }

        public void BtnCloseClicked()
        {
            AudioController.Play("soundbeep");
            Core.Singleton<MenuManager>.instance.CameraArtifact();
            Core.Singleton<MenuManager>.instance.HideCreditsPopUp();
        }

        private void Update()
        {
            ProcessBackButtonAndroid();
        }

        private void ProcessBackButtonAndroid()
        {
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                Core.Singleton<MenuManager>.instance.HideCreditsPopUp();
            }
        }
    }
}
