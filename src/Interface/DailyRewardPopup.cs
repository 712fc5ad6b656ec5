using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Data;
using Game;

namespace Interface
{
    /// <summary>
    /// The seven-day reward calendar. Today's reward is the one at dailyRewardDay. It can be
    /// claimed once the daily timer has run out, or at once on a first start (day and weeks both
    /// 0, as the crates tab blink shows it). Claiming marks it, moves the calendar to the next day
    /// and restarts the timer, so it cannot be claimed twice.
    /// </summary>
    public class DailyRewardPopup : MonoBehaviour
    {
        [SerializeField] private Text[] m_LblRewards;
        [SerializeField] private GameObject[] m_ClaimedMasks;
        [SerializeField] private GameObject[] m_TodayFrames;
        [SerializeField] private GameObject m_BtnClaim;
        [SerializeField] private Text m_LblNextReward;

        public void InitDailyRewardPopUp()
        {
            List<DailyReward> rewards = PlayerManager.Instance.dailyRewards;
            int today = PlayerManager.Instance.dailyRewardDay;

            for (int i = 0; i < m_LblRewards.Length; i++)
            {
                m_LblRewards[i].text = RewardText(rewards[i]);
            }
            for (int i = 0; i < m_ClaimedMasks.Length; i++)
            {
                m_ClaimedMasks[i].SetActive(rewards[i].claimed);
            }
            for (int i = 0; i < m_TodayFrames.Length; i++)
            {
                m_TodayFrames[i].SetActive(i == today);
            }

            bool available = TodayRewardAvailable();
            m_BtnClaim.SetActive(available);
            if (available)
            {
                m_LblNextReward.text = string.Empty;
            }
            else
            {
                m_LblNextReward.text = Utils.FormatTimeString(DataManager.Instance.dailyRewardTime - UnbiasedTime.Instance.Now());
            }
        }

        private bool TodayRewardAvailable()
        {
            PlayerManager player = PlayerManager.Instance;
            if (player.dailyRewards[player.dailyRewardDay].claimed)
            {
                return false;
            }
            if (player.dailyRewardDay == 0 && player.consecutiveWeeks == 0)
            {
                return true;
            }
            return (DataManager.Instance.dailyRewardTime - UnbiasedTime.Instance.Now()).TotalSeconds <= 0;
        }

        private string RewardText(DailyReward reward)
        {
            switch (reward.type)
            {
                case DailyRewardType.Credits:
                case DailyRewardType.Gems:
                    return reward.amount.ToString();
                case DailyRewardType.Crate:
                    return Language.Get("CRATE_TYPE_" + reward.crateId);
                case DailyRewardType.Capsule:
                    return Language.Get("CAPSULE");
                case DailyRewardType.Container:
                    return Language.Get("CONTAINER");
                case DailyRewardType.Frigate:
                    return Language.Get("FRIGATE_" + reward.frigateId);
                default:
                    return string.Empty;
            }
        }

        public void ClaimBtnClicked()
        {
            MenuManager.instance.CameraArtifact();
            AudioController.Play("soundbeep");

            DailyReward reward = PlayerManager.Instance.dailyRewards[PlayerManager.Instance.dailyRewardDay];
            // The day moves on before the claim, whose save then holds both.
            PlayerManager.Instance.IncrementNextDailyReward();
            PlayerManager.Instance.ClaimDailyReward(reward.dailyRewardId);
            // After day 6 a new week starts, with the bonus of the new streak, as a load would do.
            if (PlayerManager.Instance.dailyRewardDay == 0)
            {
                PlayerManager.Instance.RegenerateDailyRewards();
            }
            DataManager.Instance.ResetDailyRewardTimer();
            DataManager.Instance.SetLocalNotificationForNextDay();

            GrantReward(reward);
        }

        public void CloseBtnClicked()
        {
            AudioController.Play("soundbeep");
            MenuManager.instance.HideDailyRewardPopUp();
        }

        /// <summary>
        /// Currencies and frigates are granted here and the calendar is shown again. Crates,
        /// capsules and containers close the calendar and open in the crate view.
        /// </summary>
        private void GrantReward(DailyReward reward)
        {
            switch (reward.type)
            {
                case DailyRewardType.Credits:
                    MenuManager.instance.CreditsAnimation(reward.amount);
                    InitDailyRewardPopUp();
                    break;
                case DailyRewardType.Gems:
                    MenuManager.instance.GemsAnimation(reward.amount);
                    InitDailyRewardPopUp();
                    break;
                case DailyRewardType.Frigate:
                    PlayerManager.Instance.UnlockGameFrigate(reward.frigateId);
                    SaveLoadManager.SaveFrigates();
                    InitDailyRewardPopUp();
                    break;
                case DailyRewardType.Crate:
                    MenuManager.instance.HideDailyRewardPopUp();
                    MenuManager.instance.ShowOpenCrate((CrateType)reward.crateId, false);
                    break;
                case DailyRewardType.Capsule:
                    MenuManager.instance.HideDailyRewardPopUp();
                    MenuManager.instance.ShowOpenFreeCrate(reward.capsuleId);
                    break;
                case DailyRewardType.Container:
                    MenuManager.instance.HideDailyRewardPopUp();
                    MenuManager.instance.ShowOpenContainer((CrateType)reward.containerId);
                    break;
            }
        }
    }
}
