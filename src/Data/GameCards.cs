/*
 * Serialized id lists for the field cards, the initial deck and the initial frigates. Each getter
 * returns the stored list itself, so a caller that modifies it modifies this object.
 */
using UnityEngine;
using Game;
using System.Collections.Generic;

namespace Data
{
    [System.Serializable]
    public class GameCards
    {
        [SerializeField] private List<int> m_FieldCardsIds;
        [SerializeField] private List<int> m_InitialDeckIds;
        [SerializeField] private List<int> m_InitialFrigateIds;

        public List<int> fieldCardsIds {
            get { return m_FieldCardsIds; }
        }

        public List<int> initialDeckIds {
            get { return m_InitialDeckIds; }
        }

        public List<int> initialFrigateIds {
            get { return m_InitialFrigateIds; }
        }
    }
}
