/*
 * Runs the pop-up that compares the player's progress on this device with the progress stored in
 * the cloud, and lets the player adopt the cloud copy. InitLoadCloudPopUp starts a cloud load and
 * shows a loading panel. CloudLoadComplete then shows side-by-side values with a Load button on
 * success, or a Retry state on failure. InitLoadCloudPopUpAsWarning skips loading and shows both
 * columns at once from the current cloud variables. While a load is pending,
 * m_LoadingDataFromCloud blocks the Escape key.
 */
using UnityEngine;
using UnityEngine.UI;
using CloudOnce;
using Game;
using Core;

namespace Interface
{
    public class LoadCloudPopUp : MonoBehaviour
    {
        [SerializeField] Text m_LblTitle;
        [SerializeField] Text m_LblMessage;

        [HeaderAttribute("Cloud Objects")]
        [SerializeField] GameObject m_CloudLoading;
        [SerializeField] GameObject m_CloudValues;

        [HeaderAttribute("Device Values")]
        [SerializeField] Text m_LblDeviceTrophies;
        [SerializeField] Text m_LblDeviceCredits;
        [SerializeField] Text m_LblDeviceGems;
        [SerializeField] Text m_LblDeviceShips;

        [HeaderAttribute("Cloud Values")]
        [SerializeField] Text m_LblCloudTrophies;
        [SerializeField] Text m_LblCloudCredits;
        [SerializeField] Text m_LblCloudGems;
        [SerializeField] Text m_LblCloudShips;
        [SerializeField] Text m_LblInitialMessage;

        [HeaderAttribute("Buttons")]
        [SerializeField] GameObject m_BtnLoad;
        [SerializeField] GameObject m_BtnClose;
        [SerializeField] GameObject m_BtnRetry;

        /// <summary>
        /// Set after Cloud.Storage.Load is started and cleared by the completion callback; it gates
        /// only the back-button handling.
        /// </summary>
        bool m_LoadingDataFromCloud;

        public void InitLoadCloudPopUp()
        {
            m_LoadingDataFromCloud = false;
            // The handler is subscribed before the load starts. Because the handler unsubscribes
            // itself, every new load, such as the one in RetryButtonClicked, must subscribe again.
            Cloud.OnCloudLoadComplete += CloudLoadComplete;
            m_LblTitle.text = Language.Get("LOAD_CLOUD_TITLE");
            m_LblMessage.text = Language.Get("LOAD_CLOUD_MESSAGE");

            m_BtnLoad.SetActive(false);
            m_BtnClose.SetActive(false);
            m_BtnRetry.SetActive(false);

            m_CloudLoading.SetActive(true);
            m_CloudValues.SetActive(false);

            RefreshDeviceValues();
            m_LblInitialMessage.text = Language.Get("LOADING");
            

            Cloud.Storage.Load();
            m_LoadingDataFromCloud = true;
        }

        public void InitLoadCloudPopUpAsWarning()
        {
            // Warning mode neither subscribes nor loads; it shows whatever CloudVariables
            // currently hold.
            m_LoadingDataFromCloud = false;
            m_LblTitle.text = Language.Get("LOAD_CLOUD_TITLE_WARNING");
            m_LblMessage.text = Language.Get("LOAD_CLOUD_MESSAGE_WARNING");

            m_BtnLoad.SetActive(true);
            m_BtnClose.SetActive(true);
            m_BtnRetry.SetActive(false);

            m_CloudLoading.SetActive(false);
            m_CloudValues.SetActive(true);

            RefreshDeviceValues();
            RefreshCloudValues();
        }

        void RefreshDeviceValues()
        {
            m_LblDeviceTrophies.text = PlayerManager.Instance.campaignPoints.ToString();
            m_LblDeviceCredits.text = PlayerManager.Instance.playerCoins.ToString();
            m_LblDeviceGems.text = PlayerManager.Instance.playerGems.ToString();
            // The ships value is whatever GetUnlockedCards returns, turned into text.
            m_LblDeviceShips.text = PlayerManager.Instance.fieldCards.GetUnlockedCards().ToString();
        }

        void RefreshCloudValues()
        {
            m_LblCloudTrophies.text = CloudVariables.trophies.ToString();
            m_LblCloudCredits.text = CloudVariables.playerCredits.ToString();
            m_LblCloudGems.text = CloudVariables.playerGems.ToString();
            m_LblCloudShips.text = CloudVariables.shipsUnlocked.ToString();
        }

        /// <summary>
        /// On success, both value columns appear with Load and Close. On failure, the loading panel
        /// stays, Close and Retry appear, and the loading text becomes the NOT AVAILABLE string.
        /// </summary>
        void RefreshLoadCloudPopUp(bool loaded)
        {
            if(loaded)
            {
                m_BtnLoad.SetActive(true);
                m_BtnClose.SetActive(true);
                m_BtnRetry.SetActive(false);

                m_CloudLoading.SetActive(false);
                m_CloudValues.SetActive(true);

                RefreshCloudValues();
            }
            else
            {
                m_BtnLoad.SetActive(false);
                m_BtnClose.SetActive(true);
                m_BtnRetry.SetActive(true);

                m_CloudLoading.SetActive(true);
                m_CloudValues.SetActive(false);

                m_LblInitialMessage.text = Language.Get("NOT AVAILABLE");
            }
        }

        /// <summary>
        /// Clears the loading flag and unsubscribes before refreshing, so Escape works again and
        /// each load request causes only one refresh.
        /// </summary>
        void CloudLoadComplete(bool arg0)
        {
            m_LoadingDataFromCloud = false;
            Cloud.OnCloudLoadComplete -= CloudLoadComplete;
            if(arg0)
            {
                RefreshLoadCloudPopUp(arg0);
            }
            else
            {
                RefreshLoadCloudPopUp(arg0);
            }
        }

        /// <summary>
        /// Hides all three buttons while the new load runs; only the completion callback brings
        /// them back.
        /// </summary>
        public void RetryButtonClicked()
        {
            AudioController.Play("soundbeep");
            Singleton<MenuManager>.instance.CameraArtifact();
            m_BtnLoad.SetActive(false);
            m_BtnClose.SetActive(false);
            m_BtnRetry.SetActive(false);

            Cloud.OnCloudLoadComplete += CloudLoadComplete;
            m_CloudLoading.SetActive(true);
            m_CloudValues.SetActive(false);
            m_LblInitialMessage.text = Language.Get("LOADING");
            Cloud.Storage.Load();
            m_LoadingDataFromCloud = true;
        }

        public void CancelButtonClicked()
        {
            AudioController.Play("errorBeep");
            Singleton<MenuManager>.instance.CameraArtifact();
            HideLoadPopUp();
        }

        public void LoadButtonClicked()
        {
            AudioController.Play("soundbeep");
            Singleton<MenuManager>.instance.CameraArtifact();
            // Applies the cloud data to the player before the pop-up closes; the pop-up itself
            // only hides.
            PlayerManager.Instance.LoadFromCloud();
            HideLoadPopUp();
        }

        private void Update()
        {
            ProcessBackButtonAndroid();
        }                

        public void HideLoadPopUp()
        {
            Singleton<MenuManager>.instance.HideLoadCloudPopUp();
        }

        private void ProcessBackButtonAndroid()
        {
            // Escape, which is Android's back button, closes the pop-up only when no load is
            // pending. GetKeyUp fires once per release.
            if (Input.GetKeyUp(KeyCode.Escape) && !m_LoadingDataFromCloud)
            {
                HideLoadPopUp();
            }
        }

    }
}
