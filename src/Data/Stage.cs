/*
 * Serializable, read-only stage record grouping a name, an id, the frigate to fight, a list of
 * decks and behaviour data. Unlike StageDefinition it holds several decks, and nothing here
 * chooses between them.
 */
using Game;
using System.Collections.Generic;
using UnityEngine;

namespace Data
{
    [System.Serializable]
    public class Stage
    {
        #region Attributes
        [SerializeField]
        private string m_Name;
        [SerializeField]
        private int m_Id;
        [SerializeField]
        private FrigateData m_FrigateData;
        [SerializeField]
        private List<Deck> m_Decks;
        [SerializeField]
        private BehaviourData m_BehaviourData;



        #endregion

        #region Properties
        public string name { get { return m_Name; } }
        public int id { get { return m_Id; } }
        public FrigateData frigateData { get { return m_FrigateData; } }
        public List<Deck> decks { get { return m_Decks; } }
        public BehaviourData behaviourData { get { return m_BehaviourData; } }
        #endregion
    }
}
