namespace Data
{
    /// <summary>
    /// States of a slot crate, kept as int in CrateBasicInfo.crateState and the save; 0 is a crate
    /// waiting to be opened.
    /// </summary>
    public enum CrateState
    {
        Processing = 1,
        ReadyToCollect = 2,
    }

    /// <summary>
    /// A crate waiting in a slot: its CrateType as int, the sector it was won in, its slot and state.
    /// </summary>
    [System.Serializable]
    public class CrateBasicInfo
    {
        private int m_CrateType;
        private int m_CrateSector;
        private int m_CrateSlot;
        private int m_CrateState;

        private CrateBasicInfo() { }

        public int crateType { get { return m_CrateType; } }
        public int crateSector { get { return m_CrateSector; } }
        public int crateSlot { get { return m_CrateSlot; } }
        public int crateState { get { return m_CrateState; } set { m_CrateState = value; } }

        public static CrateBasicInfo Create(CrateType type, int sector, int slot)
        {
            return new CrateBasicInfo() { m_CrateType = (int)type, m_CrateSector = sector, m_CrateSlot = slot };
        }

        public static CrateBasicInfo Create(CratesData saved)
        {
            return new CrateBasicInfo() { m_CrateType = saved.m_CrateType, m_CrateSector = saved.m_CrateArena, m_CrateSlot = saved.m_CrateSlot, m_CrateState = saved.m_CrateState };
        }
    }
}
