/*
 * Compact serializable snapshot of a card's id, level, units and unlocked flag. Instances are
 * built only through Create, which copies them from a Card.
 */
using UnityEngine;
using Game;

namespace Data
{
    [System.Serializable]
    public class MinCardInfo
    {
        [SerializeField] private int m_CardId;
        [SerializeField] private int m_CardLevel;
        [SerializeField] private int m_CardUnits;
        [SerializeField] private bool m_CardUnlocked;

        // C O N S T R U C T O R
        private MinCardInfo(){ }

        // P U B L I C   M E T H O D S

        public int cardId
        {
            get { return m_CardId; }            
        }

        public int cardLevel
        {
            get { return m_CardLevel; }            
        }

        public int cardUnits
        {
            get { return m_CardUnits; }            
        }

        public bool cardUnlocked
        {
            get { return m_CardUnlocked; }            
        }

        /// <summary>
        /// A null card still yields an instance, after the problem is logged. That instance keeps
        /// the defaults: id 0, level 0, 0 units, and locked.
        /// </summary>
        public static MinCardInfo Create(Card aCard)
        {
            MinCardInfo newInfo = new MinCardInfo();
            if (aCard != null)
            {
                newInfo.m_CardId = aCard.id;
                newInfo.m_CardLevel = aCard.level;
                // The stored unit count is the card's unitsForLvlUp value, not a separate field.
                newInfo.m_CardUnits = aCard.unitsForLvlUp;
                newInfo.m_CardUnlocked = aCard.unlocked;
            }
            else
                Debug.Log("MinCardInfo - Card passed as argument is NULL");
            return newInfo;
        }
    }
}
