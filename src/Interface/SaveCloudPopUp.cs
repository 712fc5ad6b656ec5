/*
 * Drives a popup that compares the player's local progress with values stored in the cloud and
 * lets the player overwrite the cloud copy. InitSaveCloudPopUp shows the device values, subscribes
 * to the cloud load and save completion events, and starts a load. CloudLoadComplete then shows
 * one of two states: the cloud values with Yes/No, or a failure state with Retry/No. BtnAccept
 * starts PlayerManager.SaveToCloud and sets m_Saving, which stays set until the next
 * InitSaveCloudPopUp and blocks closing through No or Escape. CloudSaveComplete then leaves only
 * OK and a result message. Each completion handler detaches itself, and OnDisable detaches both.
 */
using Prime31.ZestKit;
using UnityEngine.EventSystems;

using UnityEngine;
using UnityEngine.UI;

using Game;
using Data;

namespace Interface
{   
	public class SaveCloudPopUp : MonoBehaviour
    {
        [SerializeField]
        private Text m_Message;

        [Header(("Cloud Objects"))]
        [SerializeField]
        private GameObject m_CloudLoading;

        [SerializeField]
        private GameObject m_CloudValues;

        [Header(("Device Values"))]
        [SerializeField]
        private Text m_LblDeviceTrophies;

        [SerializeField]
        private Text m_LblDeviceCredits;

        [SerializeField]
        private Text m_LblDeviceGems;

        [SerializeField]
        private Text m_LblDeviceShips;

        [Header(("Cloud Values"))]
        [SerializeField]
        private Text m_LblCloudTrophies;

        [SerializeField]
        private Text m_LblCloudCredits;

        [SerializeField]
        private Text m_LblCloudGems;

        [SerializeField]
        private Text m_LblCloudShips;

        [SerializeField]
        private Text m_LblInitialMessage;

         [Header("Buttons")]
        [SerializeField]
        private GameObject m_BtnNo;

        [SerializeField]
        private GameObject m_BtnYes;

        [SerializeField]
        private GameObject m_BtnOK;

        [SerializeField]
        private GameObject m_BtnRetry;

        /// <summary>
        /// Set once an upload starts; while true, BtnDecline, the Escape key and a second BtnAccept
        /// do nothing. Only InitSaveCloudPopUp clears it.
        /// </summary>
        private bool m_Saving;

        /// <summary>
        /// True between a Load call and the matching CloudLoadComplete.
        /// </summary>
        private bool m_LoadingDataFromCloud;

        /// <summary>
        /// Called each time the popup is shown; it resets both flags and hides all four buttons
        /// until a load result arrives.
        /// </summary>
        public void InitSaveCloudPopUp()
        {
            m_Saving = false;
            m_LoadingDataFromCloud = false;

            m_BtnNo.SetActive(false);
            m_BtnYes.SetActive(false);
            m_BtnOK.SetActive(false);
            m_BtnRetry.SetActive(false);

            m_Message.text = Language.Get("RETRIEVING DATA FROM CLOUD");

            RefreshDeviceValues();

            // Handlers are attached before Load is called, so a completion raised during that call
            // still reaches them.
            CloudOnce.Cloud.OnCloudLoadComplete += CloudLoadComplete;
            CloudOnce.Cloud.OnCloudSaveComplete += CloudSaveComplete;

            CloudOnce.Cloud.Storage.Load();

            m_LoadingDataFromCloud = true;
        }

        /// <summary>
        /// Detaches both handlers so a hidden popup no longer reacts to cloud events; removing a
        /// handler that is not attached has no effect in C#.
        /// </summary>
        void OnDisable()
        {
            CloudOnce.Cloud.OnCloudLoadComplete -= CloudLoadComplete;
            CloudOnce.Cloud.OnCloudSaveComplete -= CloudSaveComplete;
        }

        /// <summary>
        /// Detaches itself after one result, so the re-subscription in BtnRetryClicked does not
        /// make it run twice; both branches pass the flag on unchanged.
        /// </summary>
        void CloudLoadComplete(bool arg0)
        {
            m_LoadingDataFromCloud = false;
            CloudOnce.Cloud.OnCloudLoadComplete -= CloudLoadComplete;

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
        /// Local values come from PlayerManager; the ships label shows GetUnlockedCards converted
        /// with ToString.
        /// </summary>
        private void RefreshDeviceValues()
        {
            m_LblDeviceTrophies.text = Game.PlayerManager.Instance.campaignPoints.ToString ();
            m_LblDeviceCredits.text = Game.PlayerManager.Instance.playerCoins.ToString ();
            m_LblDeviceGems.text = Game.PlayerManager.Instance.playerGems.ToString ();
            m_LblDeviceShips.text = Game.PlayerManager.Instance.fieldCards.GetUnlockedCards ().ToString();
        }

        private void RefreshCloudValues()
        {
            m_Message.text = Language.Get("SAVE_CLOUD_MESSAGE");

            m_LblCloudTrophies.text = CloudOnce.CloudVariables.trophies.ToString();
            m_LblCloudCredits.text = CloudOnce.CloudVariables.playerCredits.ToString();
            m_LblCloudGems.text = CloudOnce.CloudVariables.playerGems.ToString();
            m_LblCloudShips.text = CloudOnce.CloudVariables.shipsUnlocked.ToString();
        }

        /// <summary>
        /// On success, cloud and device values are shown side by side with Yes/No. On failure, the
        /// loading object stays visible, the values are hidden, and Retry or No are offered.
        /// </summary>
        private void RefreshLoadCloudPopUp(bool loaded)
        {
            if(loaded)
            {
                //SUCCESSFULLY LOADED DATA FROM CLOUD
                m_BtnNo.SetActive(true);
                m_BtnYes.SetActive(true);
                m_BtnOK.SetActive(false);
                m_BtnRetry.SetActive(false);

                m_CloudLoading.SetActive(false);
                m_CloudValues.SetActive(true);

                RefreshCloudValues();
                RefreshDeviceValues();
            }
            else
            {
                //FAILED TO LOAD DATA FROM CLOUD
                m_BtnNo.SetActive(true);
                m_BtnYes.SetActive(false);
                m_BtnOK.SetActive(false);
                m_BtnRetry.SetActive(true);
				m_CloudLoading.SetActive(true);
                m_CloudValues.SetActive(false);
                m_LblInitialMessage.text = Language.Get("NOT AVAILABLE");
            }
        }

        /// <summary>
        /// End state of an upload: only OK remains, and the message reports success or failure.
        /// </summary>
        private void RefreshSaveCloudPopUp(bool saved)
        {
            m_BtnNo.SetActive(false);
            m_BtnYes.SetActive(false);
            m_BtnOK.SetActive(true);
            m_BtnRetry.SetActive(false);

            if(saved)            
                m_Message.text = Language.Get("SAVE_CLOUD_COMPLETED");  
            else            
                m_Message.text = Language.Get("SAVE_CLOUD_ERROR");        
        }

        /// <summary>
        /// No closes the popup only when no upload is running; the sound and camera effect play
        /// either way.
        /// </summary>
        public void BtnDecline()
        {
            AudioController.Play("errorBeep");
            Core.Singleton<MenuManager>.instance.CameraArtifact();  

            if(!m_Saving)
                HideSavePopUp();
        }

        /// <summary>
        /// All buttons are hidden while uploading, so the only way out is the OK button that
        /// CloudSaveComplete later shows.
        /// </summary>
        public void BtnAccept()
        {
            AudioController.Play("soundbeep");
            Core.Singleton<MenuManager>.instance.CameraArtifact();    
            if(!m_Saving)
            { 
                m_Saving = true;
                m_BtnNo.SetActive(false);
                m_BtnYes.SetActive(false);
                m_BtnOK.SetActive(false);
                m_BtnRetry.SetActive(false);
                m_Message.text = Language.Get("SAVE_CLOUD_UPLOADING");

                Game.PlayerManager.Instance.SaveToCloud();
            }
        }

        public void BtnOkClicked()
        {
            AudioController.Play("soundbeep");
            Core.Singleton<MenuManager>.instance.CameraArtifact();  

            HideSavePopUp();
        }

        //only called when there isnt a retrieved data from the cloud
        public void BtnRetryClicked()
        {
            AudioController.Play("soundbeep");
            Core.Singleton<MenuManager>.instance.CameraArtifact();  

             m_BtnNo.SetActive(false);
            m_BtnYes.SetActive(false);
            m_BtnOK.SetActive(false);
            m_BtnRetry.SetActive(false);

            m_Message.text = Language.Get("RETRIEVING DATA FROM CLOUD");

            // Only the load handler is reattached, because CloudLoadComplete removed itself; the
            // save handler from InitSaveCloudPopUp is still attached.
            CloudOnce.Cloud.OnCloudLoadComplete += CloudLoadComplete;
            CloudOnce.Cloud.Storage.Load();

            m_LoadingDataFromCloud = true;
        }

        /// <summary>
        /// Runs once per subscription: it detaches itself and then shows the upload result.
        /// </summary>
        void CloudSaveComplete(bool arg0)
        {
            CloudOnce.Cloud.OnCloudSaveComplete -= CloudSaveComplete;

            if(arg0)
            {
                RefreshSaveCloudPopUp(arg0);
            }
            else
            {
                RefreshSaveCloudPopUp(arg0);
            }
        }

        public void HideSavePopUp()
        {
            Core.Singleton<MenuManager>.instance.HideSaveCloudPopUp();
        }

        void Update()
        {
            ProcessBackButtonAndroid();
        }

        /// <summary>
        /// Unity maps the Android back button to KeyCode.Escape; it closes the popup unless an
        /// upload is running.
        /// </summary>
        private void ProcessBackButtonAndroid()
        {
            if( Input.GetKeyUp( KeyCode.Escape ) && !m_Saving)
            {
                HideSavePopUp();
            }
        }
    }
}
