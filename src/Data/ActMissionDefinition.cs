/*
 * Holds one story mission's settings in serialized fields behind read-only properties. A faction
 * and id pair picks the story avatar, another pair the reward avatar, and a frigate id the reward
 * frigate.
 */
using UnityEngine;

namespace Data
{
    /// <summary>
    /// A story-mode mission: the enemy commander shown in the story and the reward for winning it.
    /// </summary>
    [System.Serializable]
    public class ActMissionDefinition
    {
        [SerializeField] private int m_StoryAvatarFaction;
        [SerializeField] private int m_StoryAvatarId;
        /// <summary>
        /// Starts as NoReward until the asset sets another type.
        /// </summary>
        [SerializeField] private StoryModeRewardType m_RewardType = StoryModeRewardType.NoReward;
        [SerializeField] private int m_RewardAvatarFaction;
        [SerializeField] private int m_RewardAvatarId;
        [SerializeField] private int m_RewardFrigateId;

        public int storyAvatarFaction { get { return m_StoryAvatarFaction; } }
        public int storyAvatarId { get { return m_StoryAvatarId; } }
        public StoryModeRewardType rewardType { get { return m_RewardType; } }
        public int rewardAvatarFaction { get { return m_RewardAvatarFaction; } }
        public int rewardAvatarId { get { return m_RewardAvatarId; } }
        public int rewardFrigateId { get { return m_RewardFrigateId; } }
    }
}
