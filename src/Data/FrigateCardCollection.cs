/*
 * Holds a player's frigates and the id of the selected one, stored in private fields that Unity
 * serializes. Instances come only from Create, which fills the list through the same duplicate
 * check used by later adds. Lookup and unlocking then scan the list in order by frigateId.
 */
using UnityEngine;
using Game;
using System.Collections.Generic;

namespace Data
{
    [System.Serializable]
    public class FrigateCardCollection
    {
        [SerializeField] private int m_SelectedFrigateId;
        [SerializeField] private List<FrigateData> m_Frigates = new List<FrigateData>();

        // C O N S T R U C T O R
        private FrigateCardCollection(){ }

        // P U B L I C   M E T H O D S

        public int selectedFrigateId
        {
            get { return m_SelectedFrigateId; }            
        }

        public List<FrigateData> frigates
        {
            get { return m_Frigates; }            
        }

        /// <summary>
        /// Builds a collection from the given list, keeping each duplicate entry only once. A null
        /// list throws when the loop iterates it.
        /// </summary>
        public static FrigateCardCollection Create(List<FrigateData> frigates)
        {
            FrigateCardCollection newFrigateCardCollection = new FrigateCardCollection();
            newFrigateCardCollection.m_Frigates.Clear();
            newFrigateCardCollection.AddCardsToCollection(frigates);

            return newFrigateCardCollection;
        }

        /// <summary>
        /// List.Contains uses Equals, and FrigateData does not override it, so this check compares
        /// references. Two different objects with the same frigateId are both kept.
        /// </summary>
        public void AddFrigateToCollection(FrigateData aFrigate)
        {
            if (!m_Frigates.Contains(aFrigate))
                m_Frigates.Add(aFrigate);
        }

        public void AddCardsToCollection(List<FrigateData> frigates)
        {
            foreach (FrigateData frigate in frigates)
            {
                if (!m_Frigates.Contains(frigate))
                    m_Frigates.Add(frigate);
            }
        }

        /// <summary>
        /// Returns the first frigate whose id matches the selected id. Returns null when none
        /// matches or the list is empty.
        /// </summary>
        public FrigateData GetSelectedFrigate()
        {
            List<FrigateData> frigates = m_Frigates;
            for (int i = 0; i < frigates.Count; i++)
            {
                FrigateData frigateData = m_Frigates[i];
                if (frigateData.frigateId == m_SelectedFrigateId)
                    return frigateData;
            }

            return null;
        }

        /// <summary>
        /// Marks every frigate with a matching id as unlocked; an id that is not in the list
        /// changes nothing.
        /// </summary>
        public void UnlockFrigate(int frigateIdToUnlock)
        {
            List<FrigateData> frigates = m_Frigates;
            for (int i = 0; i < frigates.Count; i++)
            {
                FrigateData frigate = m_Frigates[i];
                if (frigate.frigateId == frigateIdToUnlock)
                    frigate.unlocked = true;
            }
        }
    }
}
