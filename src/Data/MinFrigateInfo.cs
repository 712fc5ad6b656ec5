using UnityEngine;
using Game;

namespace Data
{
    /// <summary>
    /// Compact record of a frigate's id and unlocked flag.
    /// </summary>
    [System.Serializable]
    public class MinFrigateInfo
    {
        [SerializeField] private int m_FrigateId;
        [SerializeField] private bool m_Unlocked;

        // C O N S T R U C T O R
        private MinFrigateInfo() { }

        // P U B L I C   M E T H O D S

        public int frigateId
        {
            get { return m_FrigateId; }
        }

        public bool unlocked
        {
            get { return m_Unlocked; }
        }

        public static MinFrigateInfo Create(FrigateBasicInfo frigateInfo)
        {   
            MinFrigateInfo newInfo = new MinFrigateInfo();
            // A null argument is logged and gives id 0 and locked, never null.
            if (frigateInfo != null)
            {
                newInfo.m_FrigateId = frigateInfo.frigateId;
                newInfo.m_Unlocked = frigateInfo.unlocked;
            }
            else
                Debug.Log("MinFrigateInfo - The frigate info passed as argument is NULL");
            return newInfo;
        }
    }
}
