/*
 * Serializable, inspector-edited settings for one campaign sector: point totals and per-battle
 * gains and losses, crate rewards and their probabilities, enemy troop levels, the final boss
 * frigate and cards, and a booster for new cards. SectorDefinition is read-only from code because
 * every field has only a getter, and the private constructor leaves instances to Unity's
 * serializer. SectorDifficulty wraps a single enemy troop difficulty value in the same read-only
 * way.
 */
using Game;
using System.Collections.Generic;
using UnityEngine;

namespace Data {

    [System.Serializable]
    public class SectorDefinition
    {
        #region Attributes
        [SerializeField]
        private int m_SectorId;
        
        [SerializeField]
        private int m_Points;

        [SerializeField]
        private int m_PointsPerWin;

        [SerializeField]
        private int m_PointsPerLose;

        [SerializeField]
        private int[] m_CreditsCrates;

        [SerializeField]
        private EnemyUnitDifficulty m_EnemyTroopsLvl;

        [SerializeField]
        private CrateType m_RewardCrate;
        [SerializeField]
        private List<CrateDefinition> m_Crates;

        [SerializeField]
        private List<EnemyUnitDifficulty> m_EnemyLvlPerRarity;

        [SerializeField]
        private float[] m_CratesProbability;

        [SerializeField]
        private BehaviourData m_BehaviourData;

        /// <summary>
        /// The Header attributes only group these fields in the Unity inspector; they do not change
        /// how the values are stored or read.
        /// </summary>
        [Header("Sector Final Boss - Frigate Info")]
        [SerializeField]
        private int m_BossFrigate;

        [SerializeField]
        private int m_BossFrigateLvl;


        [Header("Sector Final Boss - Cards Info")]
        [SerializeField]
        private int[] m_BossUnits;

        [SerializeField]
        private int[] m_BossUnitsLvl;

        [Header("Sector Final Boss")]
        [SerializeField]
        private int m_BossPortrait;

        [SerializeField]
        private int m_BossFaction;


        [Header("New card booster")]
        [SerializeField]
        private int m_CardsToApplyBoost;

        [SerializeField]
        private float m_NewCardBooster;



        #endregion

        #region Constructors
        private SectorDefinition()
        {

        }
        #endregion

        #region Properties

        public int sectorId { get { return m_SectorId; } }
        public int points { get {return m_Points; } }
        public EnemyUnitDifficulty enemyTroopsLvl { get { return m_EnemyTroopsLvl; } }
        public int pointsPerWin { get {return m_PointsPerWin; } }
        public int pointsPerLose { get {return m_PointsPerLose; } }
        /// <summary>
        /// The array and list getters hand out the serialized objects themselves, not copies, so a
        /// caller that edits an element edits the sector definition for every other reader.
        /// </summary>
        public int[] creditsCrates { get {return m_CreditsCrates; } }
        public CrateType rewardCrate { get {return m_RewardCrate; } }
        public List<CrateDefinition> crates { get { return m_Crates; } }
        public List<EnemyUnitDifficulty> enemyLvlPerRarity { get { return m_EnemyLvlPerRarity; } }
        public float[] cratesProbability { get { return m_CratesProbability; } }
        public BehaviourData behaviourData { get { return m_BehaviourData; } }
        public int cardsToApplyBoost { get {return  m_CardsToApplyBoost; } }
        public float newCardBooster { get { return m_NewCardBooster; } }

        public int bossFrigate { get { return m_BossFrigate; } }
        public int bossPortrait { get { return m_BossPortrait; } }

        public int bossFaction { get { return m_BossFaction; } }

        public int bossFrigateLvl { get { return m_BossFrigateLvl; } }

        public int[] bossUnits { get { return m_BossUnits; } }

        public int[] bossUnitsLvl { get { return m_BossUnitsLvl; } }

        #endregion

    }

    [System.Serializable]
    public class SectorDifficulty
    {
        #region Attributes
        [SerializeField]
        private EnemyUnitDifficulty m_TroopsDifficulty;

        #endregion

        #region Constructors
        /// <summary>
        /// SectorDifficulty, unlike SectorDefinition, has a public constructor, so code can create
        /// one, though its only value is then the default of the enum type and has no setter.
        /// </summary>
        public SectorDifficulty()
        {

        }
        #endregion

        #region Properties

        public EnemyUnitDifficulty troopsDifficulty { get { return m_TroopsDifficulty; } }

        #endregion
    }


}
