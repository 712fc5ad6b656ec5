/*
 * Read-only record of one division loaded through Unity serialization: its id and DivisionType,
 * the pointsToWin and pointsToLose values, a minimum and maximum level, a float level distribution
 * and a frigate level. Nothing in the class changes these values after loading.
 */
using UnityEngine;

namespace Data
{
    [System.Serializable]
    public class DivisionDefinition
    {
        [SerializeField]
        private int m_DivisionId;

        [SerializeField]
        private DivisionType m_Type;

        [SerializeField]
        private int m_PointsToWin;

        [SerializeField]
        private int m_PointsToLose;

        [SerializeField]
        private int m_MinLevel;

        [SerializeField]
        private int m_MaxLevel;

        [SerializeField]
        private float m_LevelDistribution;
        
        [SerializeField]
        private int m_FrigateLvl;

        public DivisionDefinition() { }
        
        public int divisionId => m_DivisionId;
        public DivisionType type => m_Type;
        public int pointsToWin => m_PointsToWin;
        public int pointsToLose => m_PointsToLose;
        public int minLevel => m_MinLevel;
        public int maxLevel => m_MaxLevel;
        public float levelDistribution => m_LevelDistribution;
        public int frigateLvl => m_FrigateLvl;
    }
}
