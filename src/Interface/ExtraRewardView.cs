/*
 * Shows one extra reward. InitExtraReward stores the coin amount and fills the title, keyed by the
 * serialized reward type, along with the amount label. ChangeLblTitle can later replace the title
 * with any localized key.
 */
using UnityEngine;
using UnityEngine.UI;
using Core;
using Data;
using Game;

namespace Interface
{
    public class ExtraRewardView : MonoBehaviour
    {

        [SerializeField]
        private Text m_RewardTitle;
        [SerializeField]
        private Text m_RewardAmount;
        [SerializeField]
        private Data.ExtraRewardType m_Type;
        private int m_CoinsReward;

        private void Start()
        {
        }

        public void InitExtraReward(int coins)
        {
            m_CoinsReward = coins;
            RefreshRewardInfo();
        }

        private void RefreshRewardInfo()
        {
            // The title key is EXTRA_REWARD_ followed by the enum's integer value, for example
            // EXTRA_REWARD_2.
            m_RewardTitle.text = Language.Get("EXTRA_REWARD_" + (int)m_Type);
            m_RewardAmount.text = m_CoinsReward.ToString();
        }

        public void ChangeLblTitle(string newLabel)
        {
            m_RewardTitle.text = Language.Get(newLabel);
        }
    }
}
