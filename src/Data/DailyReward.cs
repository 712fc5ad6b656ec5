/*
 * Holds one day's reward of the calendar: a type, plus either an amount (credits, gems) or an item
 * id (capsule, crate, container, frigate), and whether it was claimed. An instance comes from a
 * static factory or from Create. Each factory sets the type and only the one field that type
 * reads. Create copies every saved field. Afterwards only claimed can be set, and
 * RecicleToContainer rewrites the reward in place.
 */
namespace Data
{
    /// <summary>
    /// One day's reward: credits or gems (amount), or a capsule, crate, container or frigate by id.
    /// </summary>
    [System.Serializable]
    public class DailyReward
    {
        /// <summary>
        /// The id the popup passes to PlayerManager.ClaimDailyReward when this reward is claimed.
        /// </summary>
        private int m_DailyRewardId;
        private DailyRewardType m_Type;
        /// <summary>
        /// A factory fills only the field its type uses and leaves the rest at 0, so a credits
        /// reward reads crateId 0.
        /// </summary>
        private int m_Amount;
        private bool m_Claimed;
        private int m_FrigateId;
        private int m_CrateId;
        private int m_ContainerId;
        private int m_CapsuleId;

        /// <summary>
        /// Private, so rewards are built only inside the class, by the factories and Create, whose
        /// initializers set the private fields.
        /// </summary>
        private DailyReward() { }

        public int dailyRewardId { get { return m_DailyRewardId; } }
        public DailyRewardType type { get { return m_Type; } }
        public int amount { get { return m_Amount; } }
        public bool claimed { get { return m_Claimed; } set { m_Claimed = value; } }
        public int frigateId { get { return m_FrigateId; } }
        public int crateId { get { return m_CrateId; } }
        public int containerId { get { return m_ContainerId; } }
        public int capsuleId { get { return m_CapsuleId; } }

        /// <summary>
        /// A frigate reward that can no longer be given becomes container 0.
        /// </summary>
        public void RecicleToContainer()
        {
            // Only the type and container id change; the frigate id and amount keep their values.
            // On claim the popup then opens ShowOpenContainer with (CrateType)0.
            m_Type = DailyRewardType.Container;
            m_ContainerId = 0;
        }

        public static DailyReward CreateDailyRewardAsCreditsPack(int id, int amount, bool claimed)
        {
            // For credits and gems the amount is both the calendar label and what GrantReward
            // animates.
            return new DailyReward() { m_DailyRewardId = id, m_Type = DailyRewardType.Credits, m_Amount = amount, m_Claimed = claimed };
        }

        public static DailyReward CreateDailyRewardAsGemsPack(int id, int amount, bool claimed)
        {
            return new DailyReward() { m_DailyRewardId = id, m_Type = DailyRewardType.Gems, m_Amount = amount, m_Claimed = claimed };
        }

        public static DailyReward CreateDailyRewardAsCapsule(int id, int capsuleId, bool claimed)
        {
            return new DailyReward() { m_DailyRewardId = id, m_Type = DailyRewardType.Capsule, m_CapsuleId = capsuleId, m_Claimed = claimed };
        }

        public static DailyReward CreateDailyRewardAsCrate(int id, int crateId, bool claimed)
        {
            return new DailyReward() { m_DailyRewardId = id, m_Type = DailyRewardType.Crate, m_CrateId = crateId, m_Claimed = claimed };
        }

        public static DailyReward CreateDailyRewardAsContainer(int id, int containerId, bool claimed)
        {
            return new DailyReward() { m_DailyRewardId = id, m_Type = DailyRewardType.Container, m_ContainerId = containerId, m_Claimed = claimed };
        }

        public static DailyReward CreateDailyRewardAsFrigate(int id, int frigateId, bool claimed)
        {
            return new DailyReward() { m_DailyRewardId = id, m_Type = DailyRewardType.Frigate, m_FrigateId = frigateId, m_Claimed = claimed };
        }

        /// <summary>
        /// Unlike the factories, this copies every id and the amount whatever the type. The saved
        /// m_Collected becomes claimed, and the saved type number is cast straight to
        /// DailyRewardType.
        /// </summary>
        public static DailyReward Create(DailyRewardSavedData saved)
        {
            return new DailyReward() {
                m_DailyRewardId = saved.m_DailyRewardId, m_Type = (DailyRewardType)saved.m_Type, m_Amount = saved.m_Amount,
                m_Claimed = saved.m_Collected, m_FrigateId = saved.m_FrigateId, m_CrateId = saved.m_CrateId,
                m_ContainerId = saved.m_ContainerId, m_CapsuleId = saved.m_CapsuleId
            };
        }
    }
}
