using UnityEngine;

namespace Data
{
    /// <summary>
    /// CPU tuning: a deploy try every rate seconds (rateAt2X during boosts) that succeeds with
    /// chance; a big move with bigMoveChance once every card is within bigMoveTimeThreshold of
    /// ready. A value type, so a reader's changes stay on its copy.
    /// </summary>
    [System.Serializable]
    public struct BehaviourData
    {
        [SerializeField] private float m_Rate;
        [SerializeField] private float m_RateAt2X;
        [SerializeField] private float m_Chance;
        [SerializeField] private float m_BigMoveChance;
        [SerializeField] private float m_BigMoveTimeThreshold;

        public float rate { get { return m_Rate; } }
        public float rateAt2X { get { return m_RateAt2X; } }
        public float chance { get { return m_Chance; } set { m_Chance = value; } }
        public float bigMoveChance { get { return m_BigMoveChance; } set { m_BigMoveChance = value; } }
        public float bigMoveTimeThreshold { get { return m_BigMoveTimeThreshold; } }
    }
}
