/*
 * A three-step rating prompt. Step 0 asks whether the player enjoys the game: yes goes to step 1
 * and no goes to step 2. In steps 1 and 2, either button stores "showedRateApp" and closes the
 * popup. Closing passes a redirect code to MenuManager: 1 after yes in step 1, 2 after yes in step
 * 2, and 0 otherwise.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using Core;
using Metrics;

namespace Interface
{
    public class ReviewPopUp : MonoBehaviour
    {
        [SerializeField] private Text m_ReviewQuestion;
        [SerializeField] private Text m_BtnNegative;
        [SerializeField] private Text m_BtnAfirmative;

        /// <summary>
        /// The current step, 0 to 2, which chooses both the texts and what the buttons do.
        /// </summary>
        int m_ReviewState;
        /// <summary>
        /// The code passed to HideReviewPopUp. Only the yes button in steps 1 and 2 makes it
        /// non-zero.
        /// </summary>
        int m_Redirect;

        public void InitReviewPopUp()
        {
            m_ReviewState = 0;
            m_Redirect = 0;
            RenderConterReviewPopUp();
        }

        void RenderConterReviewPopUp()
        {
            // Values outside 0 to 2 leave the texts unchanged.
            switch( m_ReviewState )
            {
                case 0:
                    m_ReviewQuestion.text = Language.Get("REVIEW_MSSG_1");
                    m_BtnNegative.text = Language.Get("REVIEW_MSSG_1_BTN_NEGATIVE");
                    m_BtnAfirmative.text = Language.Get("REVIEW_MSSG_1_BTN_AFIRMATIVE");
                    break;
                case 1:
                    m_ReviewQuestion.text = Language.Get("REVIEW_MSSG_2");
                    m_BtnNegative.text = Language.Get("REVIEW_MSSG_2_BTN_NEGATIVE");
                    m_BtnAfirmative.text = Language.Get("REVIEW_MSSG_2_BTN_AFIRMATIVE");
                    break;
                case 2:
                    m_ReviewQuestion.text = Language.Get("REVIEW_MSSG_3");
                    m_BtnNegative.text = Language.Get("REVIEW_MSSG_3_BTN_NEGATIVE");
                    m_BtnAfirmative.text = Language.Get("REVIEW_MSSG_3_BTN_AFIRMATIVE");
                    break;
            }
        }

        public void BtnNegativeClicked()
        {
            AudioController.Play("errorBeep");
            MenuManager.instance.CameraArtifact();

            switch( m_ReviewState )
            {
                case 0:
                    Core.Singleton<AnalyticsHelper>.instance.LogEvent("ReviewPopup", "EnjoyingGame", "NotReally", 0);
                    m_ReviewState = 2;
                    RenderConterReviewPopUp();
                    break;
                case 1:
                    Core.Singleton<AnalyticsHelper>.instance.LogEvent("ReviewPopup", "RateApp", "NotReally", 0);
                    PlayerPrefs.SetInt("showedRateApp", 1);
                    // Saving right away writes the preference to storage instead of waiting for
                    // the app to exit.
                    PlayerPrefs.Save();

                    HideReviewPopUp();
                    break;
                case 2:
                    Core.Singleton<AnalyticsHelper>.instance.LogEvent("ReviewPopup", "Feedback", "NoThanks", 0);
                    PlayerPrefs.SetInt("showedRateApp", 1);
                    PlayerPrefs.Save();
                    HideReviewPopUp();
                    break;
            }
        }

        public void BtnAfirmativeClicked()
        {
            AudioController.Play("soundbeep");
            MenuManager.instance.CameraArtifact();

            switch( m_ReviewState )
            {
                case 0:
                    Core.Singleton<AnalyticsHelper>.instance.LogEvent("ReviewPopup", "EnjoyingGame", "Yes", 0);
                    m_ReviewState = 1;
                    RenderConterReviewPopUp();
                    break;
                case 1:
                    Core.Singleton<AnalyticsHelper>.instance.LogEvent("ReviewPopup", "RateApp", "OkSure", 0);
                    PlayerPrefs.SetInt("showedRateApp", 1);
                    PlayerPrefs.Save();
                    // The code is set before the popup is hidden so MenuManager receives it.
                    m_Redirect = 1;
                    HideReviewPopUp();
                    break;
                case 2:
                    Core.Singleton<AnalyticsHelper>.instance.LogEvent("ReviewPopup", "Feedback", "OkSure", 0);
                    PlayerPrefs.SetInt("showedRateApp", 1);
                    PlayerPrefs.Save();
                    m_Redirect = 2;
                    HideReviewPopUp();
                    break;
            }
        }

        /// <summary>
        /// Also called by the back key. In that case, the redirect keeps its current value and
        /// "showedRateApp" is not stored.
        /// </summary>
        public void HideReviewPopUp()
        {
            MenuManager.instance.HideReviewPopUp(m_Redirect);
        }


        #region android back button functionality


        void Update()
        {
            ProcessBackButtonAndroid();
        }

        void ProcessBackButtonAndroid()
        {
            // Checked every frame from Update. It fires on the frame the key is released.
            if( Input.GetKeyUp(KeyCode.Escape) )
            {
                HideReviewPopUp();
            }
        }

        #endregion

    }
}
