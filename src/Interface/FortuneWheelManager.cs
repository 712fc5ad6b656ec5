/*
 * Runs a prize wheel where a spin is free while no free-spin countdown is stored, and otherwise
 * costs a rewarded video; TurnWheel picks between these routes. PerformSpin draws a weighted
 * sector and sets a target angle, then Update eases the wheel toward it over four seconds and
 * calls GiveAwardByAngle, which maps the resting angle to coins, gems or a crate. After the award,
 * a free spin restarts the countdown, and a video spin advances a ten-step bar whose count is
 * saved in PlayerPrefs and pays extra gems when full. While the spin is not free, Update polls the
 * countdown each frame until it runs out.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using Data;
using Game;
using Core;
using Metrics;

namespace Interface
{
    public class FortuneWheelManager : MonoBehaviour
    {
        [SerializeField]
        private Button m_RoultetteBtn;
        [SerializeField]
        private GameObject m_Roulette;        
        [SerializeField]
        private GameObject m_BtnMask;               // Mask used when roulette is spinning
        [SerializeField]
        private GameObject m_FreeTextSpin;
        [SerializeField]
        private GameObject m_NotFreeTextSpin;
        [SerializeField]
        private GameObject m_SpinForVideo;
        [SerializeField]
        private GameObject m_SpinAccumulated;
        [Header("Time to free Spin")]
        [SerializeField]
        private GameObject m_TimeToNextFreeSpin;
        [SerializeField]
        private GameObject m_LowerText;
        [SerializeField]
        private Text m_LblTime4FreeSpin;
        [SerializeField]
        private Text m_LblSpinCost;
        [SerializeField]
        private Image m_SpinBar;
        [SerializeField]
        private Text m_LblSpinWithVideos;
        [SerializeField]
        private Text m_LblExtraGems;
        [SerializeField]
        int m_TurnCost;
        [SerializeField]
        int m_ExtraGems;

        /// <summary>
        /// Stop angle for each of the twelve 30-degree sectors; index i pairs with weight i in
        /// m_SectorAnglesProbabilities, so both arrays must keep the same length and order.
        /// </summary>
        float[] m_SectorsAngles = { 30, 60, 90, 120, 150, 180, 210, 240, 270, 300, 330, 360 };
        /// <summary>
        /// Weights read by DetermineAngleSlot; they add up to 1.00, so a roll below 1 lands on some
        /// sector. Changing one weight without balancing another shifts every later cumulative
        /// bound.
        /// </summary>
        float[] m_SectorAnglesProbabilities = { 0.16f, 0.02f, 0.02f, 0.17f, 0.08f, 0.02f, 0.16f, 0.04f, 0.05f, 0.16f, 0.11f, 0.01f };

        private bool _isStarted;            // Flag for know if roulette is spining
        private float _finalAngle;          // Upon this angle rotation will stop
        /// <summary>
        /// Also holds the resting angle of the previous spin (final angle % 360), which
        /// GiveAwardByAngle reads to choose the prize and the next spin starts from.
        /// </summary>
        private float _startAngle;			// Value used from where we begin to rotate
        private float _currentLerpRotationTime;     // The flag who will hold the delta time

        /// <summary>
        /// True while a free spin is available; only UpdateComponentState assigns it.
        /// </summary>
        private bool m_FreeSpin;    
        /// <summary>
        /// Recomputed every frame by UpdateFreeSpinTime while the spin is not free.
        /// </summary>
        private TimeSpan m_FreeSpinTime;

        private string m_PlacementId = "rewardedVideo";
        private bool m_AdAvailable;
        /// <summary>
        /// Keeps ShowAd from opening a second video before HandleShowResult clears it.
        /// </summary>
        private bool m_ShowingAds;

        /// <summary>
        /// Set when a finished video triggers a spin, so GiveAwardByAngle knows to advance the
        /// video bar after the award.
        /// </summary>
        private bool m_SpinWithAd;
        /// <summary>
        /// Videos counted toward the ten-step bonus, kept between 0 and 9 after each award and
        /// saved under the "VideoSpins" key.
        /// </summary>
        private int m_VideoSpins;
        
        void Start()
        {
            if (PlayerPrefs.HasKey("VideoSpins"))
            {
                m_VideoSpins = PlayerPrefs.GetInt("VideoSpins");
            }
            else
            {
                m_VideoSpins = 0;
            }

            // The stored timer key decides the starting state: when it is present a countdown is
            // running and the spin is not free.
            if (PlayerPrefs.HasKey("timeToNextSpin"))
            {
                UpdateComponentState(false);
            }
            else
            {
                UpdateComponentState(true);
            }

            // Cost is looked up by campaign sector, so rouletteSpinCost needs an entry for every
            // sector index the player can be in.
            m_TurnCost = Game.DataManager.Instance.gameDatabase.rouletteSpinCost[Game.PlayerManager.Instance.campaignSector];
            m_LblSpinCost.text = m_TurnCost.ToString();
        }

        void UpdateComponentState(bool newState)
        {
            m_FreeSpin = newState;
            
            m_LowerText.SetActive(m_FreeSpin);
            m_FreeTextSpin.SetActive(m_FreeSpin);
            
            // Ad readiness is read here and, while the spin is not free, again every frame in
            // SetStateButtonVideoAds.
            m_AdAvailable = Advertisement.IsReady(m_PlacementId);
            
            if (!m_FreeSpin)
            {                
                m_SpinForVideo.SetActive(true);
                m_TimeToNextFreeSpin.SetActive(true);
                m_NotFreeTextSpin.SetActive(false);
                m_SpinAccumulated.SetActive(true);

                m_LblExtraGems.text = m_ExtraGems.ToString();
                m_LblSpinWithVideos.text = m_VideoSpins.ToString() + " / 10";
                // Each watched video fills a tenth of the bar, e.g. 7 videos give 0.7.
                m_SpinBar.fillAmount = (m_VideoSpins * 0.1f);
            }
            else
            {
                m_SpinForVideo.SetActive(false);
                m_TimeToNextFreeSpin.SetActive(false);
                m_NotFreeTextSpin.SetActive(false);
                m_SpinAccumulated.SetActive(false);
            }
        }

        public void UpdateSpinWithVideo()
        {
            // The bar animates from the current fill to one tenth more; the counter itself only
            // rises after the animation ends.
            float baseValue = m_VideoSpins * 0.1f;
            float increment = 0.1f;

            StartCoroutine(VideoBarAnimation(1f, baseValue, increment));
        }

        IEnumerator VideoBarAnimation(float time, float baseValue, float increment)
        {
            m_SpinBar.fillAmount = baseValue;
            // The bar waits half a second before it starts to grow.
            yield return new WaitForSeconds(0.5f);

            float animationTime = 0f;
            while (animationTime < time)
            {
                animationTime += Time.deltaTime;
                // Linear fill over the given seconds, e.g. base 0.3 and increment 0.1 give 0.35
                // halfway through.
                m_SpinBar.fillAmount = baseValue + (increment * (animationTime / time));
                yield return null;
            }

            m_VideoSpins++;
            m_LblSpinWithVideos.text = m_VideoSpins.ToString() + " / 10";
            
            // The tenth video pays m_ExtraGems and restarts the bar from zero, so the saved count
            // is never 10.
            if (m_VideoSpins == 10)
            {
                RewardGems(m_ExtraGems);
                m_VideoSpins = 0;
                m_SpinBar.fillAmount = 0f;
                m_LblSpinWithVideos.text = m_VideoSpins.ToString() + " / 10";
            }
            PlayerPrefs.SetInt("VideoSpins", m_VideoSpins);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Cumulative-weight draw: the first index whose running sum exceeds a random value in
        /// [0,1] is chosen and mapped to CrateType i+1. If the roll is not below the total of all
        /// weights, no index matches and Common is returned.
        /// </summary>
        CrateType DetermineCrateTypeAccordingSector(float[] probabilities)
        {
            CrateType crateType = CrateType.Common;
            float probability = UnityEngine.Random.value;
            float cumulatedProbability = 0f;
            for(int i = 0; i < probabilities.Length; i++)
            {
                cumulatedProbability += probabilities[i];
                if (probability < cumulatedProbability)
                {
                    crateType = (CrateType)(i+1);
                    break;
                }
            }
            return crateType;
        }

        /// <summary>
        /// Same cumulative draw, returning the sector index. Example: a roll of 0.30 passes the
        /// bounds 0.16, 0.18 and 0.20 and stops at 0.37, giving index 3 (120 degrees). A roll not
        /// below the total falls back to index 0.
        /// </summary>
        int DetermineAngleSlot(float[] probabilities)
        {
            int angleIndex = 0;
            float probability = UnityEngine.Random.value;
            float cumulatedProbability = 0f;
            for (int i = 0; i < probabilities.Length; i++)
            {
                cumulatedProbability += probabilities[i];
                if (probability < cumulatedProbability)
                {
                    angleIndex = i;
                    break;
                }
            }
            return angleIndex;
        }

        private void UpdateFreeSpinTime()
        {
            // Remaining time is the stored free-spin moment minus UnbiasedTime's current time.
            this.m_FreeSpinTime = DataManager.Instance.freeSpinTime - UnbiasedTime.Instance.Now();

            if (this.m_FreeSpinTime.TotalSeconds > 0.0)
            {                
                this.m_LblTime4FreeSpin.text = Utils.TimeCostAsString((float)m_FreeSpinTime.TotalSeconds);
            }
            else
            {
                // Once the countdown reaches zero the wheel becomes free and the stored timer is
                // deleted.
                UpdateComponentState(true);
                DataManager.Instance.DeleteFreeSpinTimer();
            }        
        }

        /// <summary>
        /// Picks the route in priority order: a free spin first, then a rewarded video if one is
        /// ready, otherwise a warning and no spin.
        /// </summary>
        public void TurnWheel()
        {
            
            if (m_FreeSpin)
            {
                AnalyticsHelper.instance.LogEvent("Lootmatic", "FreeSpin", string.Empty, 0);
                MenuManager.instance.CameraArtifact();
                AudioController.Play("soundbeep");

                
                PerformSpin();

            }
            else if (m_AdAvailable)
            {
                AnalyticsHelper.instance.LogEvent("Lootmatic", "SpinWithVideo", string.Empty, 0);
                // The spin for a video happens later in HandleShowResult, and only if the video
                // finishes.
                ShowAd();
            }
            else
            {
                MenuManager.instance.CameraArtifact();
                AudioController.Play("errorBeep");
                MenuManager.instance.ShowWarningMessage(Language.Get("NOT_ENOUGH_GEMS_TO_REFRESH"), 0f);
            }
        }

        void PerformSpin()
        {
            _currentLerpRotationTime = 0f;
            // Random.Range with ints excludes the upper bound, so the wheel makes 4 to 9 full
            // turns before the sector offset.
            var rnd = UnityEngine.Random.Range(4, 10);
            int angleSlot; 

            // The first spin of the game always lands on the crate sector
            if (!PlayerPrefs.HasKey("firstSpin"))
            {
                angleSlot = 5;
            }                
            else
            {
                angleSlot = DetermineAngleSlot(m_SectorAnglesProbabilities);
            }

            float angle = m_SectorsAngles[angleSlot];
            // Negative, so the wheel turns one way; e.g. 6 turns and slot 5 give -(2160 + 180) =
            // -2340, and -2340 % 360 = -180 selects the crate case.
            _finalAngle = -(rnd * 360 + angle);
            // Setting this hands control to Update, which animates the wheel and then grants the
            // award.
            _isStarted = true;
        }

        public void ShowAd()
        {
            if (!m_ShowingAds)
            {
                m_ShowingAds = true;
                // Callback method for RewardedVideo
                ShowOptions options = new ShowOptions();
                options.resultCallback = HandleShowResult;

                Advertisement.Show(m_PlacementId, options);
            }
        }

        void SetStateButtonVideoAds()
        {
            m_AdAvailable = Advertisement.IsReady(m_PlacementId);
            m_SpinForVideo.SetActive(m_AdAvailable);
        }

        /// <summary>
        /// Only a finished video grants the spin; a skipped or failed result just clears the guard
        /// so another video can be requested.
        /// </summary>
        void HandleShowResult(ShowResult result)
        {
            m_ShowingAds = false;

            if (result == ShowResult.Finished)
            {
                Debug.Log("Video completed - Offer a reward to the player");

                MenuManager.instance.CameraArtifact();
                AudioController.Play("soundbeep");

                m_SpinWithAd = true;

                PerformSpin();
                
            }
            else if (result == ShowResult.Skipped)
            {
                Debug.LogWarning("Video was skipped - Do NOT reward the player");

            }
            else if (result == ShowResult.Failed)
            {
                Debug.LogError("Video failed to show");
            }
        }
       

        /// <summary>
        /// The prize comes from _startAngle, the resting angle after % 360. Because C# % keeps the
        /// sign of the dividend, the value is 0 or a negative multiple of 30 down to -330, matching
        /// the cases. Slot 11 (360 degrees) ends at -0, which casts to case 0.
        /// </summary>
        void GiveAwardByAngle()
        {
            int index = (int)_startAngle;

            switch (index)
            {
                case 0:     // 5.000 Gold Coins                    
                    RewardCoins(5000);
                    break;
                case -330:  // 100 Gold Coins
                    RewardCoins(100);
                    break;
                case -300:  // 50 Gold Coins
                    RewardCoins(50);
                    break;
                case -270: // 5 Gems
                    RewardGems(5);
                    break;
                case -240: // 500 Gold Coins
                    RewardCoins(500);
                    break;
                case -210:
                    break;
                case -180: // Crate
                    {
                        CrateType crateType;
                        if (!PlayerPrefs.HasKey("firstSpin")) // First spin gives a Rare or an Epic crate
                        {
                            // A roll up to 0.9 gives Rare, so about nine in ten first crates are
                            // Rare.
                            float probability = UnityEngine.Random.value;
                            if (probability <= 0.9f)
                                crateType = CrateType.Rare;
                            else
                                crateType = CrateType.Epic;

                            // Writing firstSpin also ends the forced crate sector in PerformSpin,
                            // so both first-spin rules switch off together.
                            PlayerPrefs.SetInt("firstSpin", 1);
                            PlayerPrefs.Save();
                        }
                        else
                        {
                            // Later crates use the weights of the current campaign sector.
                            crateType = DetermineCrateTypeAccordingSector(DataManager.Instance.gameDatabase.sectors[PlayerManager.Instance.campaignSector].cratesProbability);
                        }

                        MenuManager.instance.ShowOpenCrate(crateType, true);
                        break;
                    }
                case -150: // 200 Gold Coins
                    RewardCoins(200);
                    break;
                case -120: // 75 Gold Coins
                    RewardCoins(75);
                    break;
                case -90: // 30 Gems
                    RewardGems(30);
                    break;
                case -60: // 1.000 Gold Coins
                    RewardCoins(1000);
                    break;
                case -30:
                    break;
                default: // 300 Gold Coins
                    RewardCoins(300);
                    break;
            }

            // A free spin restarts the countdown and switches to the paid state, after which
            // Update polls the timer again.
            if (m_FreeSpin)
            {                
                DataManager.Instance.ResetFreeSpinTimer(DataManager.Instance.gameDatabase.freeSpinTimeGap);
                UpdateComponentState(false);
            }
            // The flag is cleared before the bar animation starts, so the next award does not
            // count the same video again.
            if (m_SpinWithAd)
            {
                m_SpinWithAd = false;
                UpdateSpinWithVideo();
            }
        }

        void Update()
        {
            // The spin button and its mask follow _isStarted every frame, so no second spin can
            // begin while the wheel turns.
            if (_isStarted)
            {           
                m_BtnMask.SetActive(true);
                m_RoultetteBtn.interactable = false;
            }
            else
            {               
                m_BtnMask.SetActive(false);
                m_RoultetteBtn.interactable = true;
            }

            // While the spin is not free, ad readiness and the countdown refresh every frame, and
            // UpdateFreeSpinTime can switch the wheel back to free.
            if (!m_FreeSpin)
            {
                SetStateButtonVideoAds();
                UpdateFreeSpinTime();
            }

            if (!_isStarted)
                return;

            var maxRotationTime = 4f;

            _currentLerpRotationTime += Time.deltaTime;
            // Once four seconds pass, time is clamped to the end and _startAngle takes the resting
            // angle before the award; the lerp below then runs with t = 1 and places the wheel
            // exactly on _finalAngle.
            if (_currentLerpRotationTime > maxRotationTime || m_Roulette.transform.eulerAngles.y == _finalAngle)
            {
                _currentLerpRotationTime = maxRotationTime;
                _isStarted = false;

                _startAngle = _finalAngle % 360;
                GiveAwardByAngle();
            }

            // Normalized time is shaped by 6t^5 - 15t^4 + 10t^3, which starts and ends with zero
            // slope; e.g. t = 0.25 becomes about 0.10 and t = 0.5 stays 0.5.
            var t = _currentLerpRotationTime / maxRotationTime;

            // "Ease in" function
            t = t * t * t * (t * (6f * t - 15f) + 10f);

            // Interpolates from the previous resting angle, so each spin continues from where the
            // wheel last stopped.
            var currentAngle = Mathf.Lerp(_startAngle, _finalAngle, t);
            m_Roulette.transform.eulerAngles = new Vector3(0, 0, currentAngle);
        }

        /// <summary>
        /// Gems and coins are handed to MenuManager's animations; this class keeps no balance of
        /// its own.
        /// </summary>
        void RewardGems(int awardGems)
        {
            MenuManager.instance.GemsAnimation(awardGems);
        }
        
        void RewardCoins(int awardCoins)
        {
            MenuManager.instance.CreditsAnimation(awardCoins);
        }
    }
}
