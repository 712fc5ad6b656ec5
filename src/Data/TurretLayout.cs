/*
 * Describes where turrets sit across lanes. TurretLayout holds one turret's lane position,
 * targeting range and turret id, and GetPositionIndex turns the fractional position into a slot
 * index where lanes and the gaps between them alternate. TurretSetLayout is a named set of such
 * layouts, and Create builds a set of five empty slots.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Data {

    [System.Serializable]
    public class TurretLayout {

        #region Attributes
        [Tooltip("1 = lane 1, 3.5 = 3.2 = 3.55465 = between lanes 3 and 4")]
        [SerializeField]
        private float m_Position;

        [Tooltip("Relative to its position, number of additional lanes (left and right) that the entity can target. Use negative numbers of EXCLUSIVE lanes (e.g. -1 = left and right but not current)")]
        [SerializeField]
        private int m_LaneRange;
        [SerializeField]
        private int m_TurretId;
        #endregion

        #region Properties
        public float position { get { return m_Position; } set { m_Position = value; } }
        public int laneRange { get { return m_LaneRange; } set { m_LaneRange = value; } }
        public int turretId { get { return m_TurretId; } set { m_TurretId = value; } }

        /// <summary>
        /// Whole positions map to odd indices and any fractional one to the even index after its
        /// lane: 1 gives 1, 3 gives 5, and 3.2 or 3.5 both give 6, the gap between lanes 3 and 4,
        /// because the cast truncates.
        /// </summary>
        public int GetPositionIndex() {
            float currentRealPosition = m_Position;
            int positionCasted = (int)currentRealPosition;

            if (currentRealPosition == positionCasted)
            {
                return (positionCasted * 2) - 1;
            }
            return positionCasted * 2;
        }
        #endregion

    }

    [System.Serializable]
    public class TurretSetLayout {
        #region Attributes and Properties
        [SerializeField]
        private string m_Name;
        [SerializeField]
        private int m_Id;

        [SerializeField]
        private List<TurretLayout> m_Turrets;

        public string name { get { return m_Name; } }
        public int id { get { return m_Id; } }
        public List<TurretLayout> turrets { get { return m_Turrets; } }

        #endregion

        #region Constructors
        private TurretSetLayout()
        {

        }

        #endregion

        public static TurretSetLayout Create()
        {
            TurretSetLayout turretSetLayout = new TurretSetLayout();
            // Each new slot gets laneRange 2 and turretId -1, while its position stays 0, for
            // which GetPositionIndex returns -1.
            turretSetLayout.m_Turrets = new List<TurretLayout>(5);

            for (int i = 0; i < 5; i++)
            {
                turretSetLayout.m_Turrets.Add(new TurretLayout());
                turretSetLayout.m_Turrets[i].laneRange = 2;
                turretSetLayout.m_Turrets[i].turretId = -1;
            }

            return turretSetLayout;
        }
    }
}
