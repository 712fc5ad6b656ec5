/*
 * Serialized minimum and maximum level, exposed read-only as minLvl and maxLvl.
 */
using UnityEngine;

namespace Data
{
    [System.Serializable]
    public class EnemyUnitDifficulty
    {
        [SerializeField]
        private int m_MinLvl;

        [SerializeField]
        private int m_MaxLvl;
        
        public EnemyUnitDifficulty() {}
        
        public int minLvl => m_MinLvl;
        public int maxLvl => m_MaxLvl;
    }
}
