/*
 * Serializable record of one frigate's ids, selectable flag and unlock cost, plus an unlocked flag
 * that can change at runtime. Sorting looks each frigate up in the game database and orders by the
 * rarity of its definition, then by frigateId.
 */
using UnityEngine;
using Game;

namespace Data
{
    [System.Serializable]
    public class FrigateData : System.IComparable
    {
        [SerializeField] private int m_FrigateId;
        [SerializeField] private int m_TurretLayoutId;
        [SerializeField] private bool m_Selectable;
        [SerializeField] private int m_UnlockCost;

        /// <summary>
        /// This field is not serialized, so every new instance starts unlocked until the flag is
        /// set.
        /// </summary>
        private bool m_Unlocked = true;
        // C O N S T R U C T O R
        public FrigateData(){}
        // P U B L I C   M E T H O D S

        public int frigateId
        {
            get { return m_FrigateId; }
        }

        public int turretLayoutId
        {
            get { return m_TurretLayoutId; }
        }

        public bool selectable
        {
            get { return m_Selectable; }
        }

        public bool unlocked
        {
            get { return m_Unlocked; }
            set { m_Unlocked = value; }
        }

        public int unlockCost
        {
            get { return m_UnlockCost; }
        }

        /// <summary>
        /// Example: two frigates of equal rarity with ids 3 and 7 compare as -1, so id 3 sorts
        /// first. A null argument returns -1, which places this instance before it. Both ids must
        /// have definitions in the database.
        /// </summary>
        public int CompareTo(object that)
        {
            if (that == null) return -1;

            FrigateData other = that as FrigateData;
            PropertyProvider thisFrigatePP = DataManager.Instance.gameDatabase.GetFrigateDefinition(frigateId);
            PropertyProvider otherFrigatePP = DataManager.Instance.gameDatabase.GetFrigateDefinition(other.frigateId);
            int cmpRarity = ((int)thisFrigatePP.rarity).CompareTo((int)otherFrigatePP.rarity);
            return cmpRarity == 0 ? m_FrigateId.CompareTo(other.m_FrigateId) : cmpRarity;
        }
    }
}
