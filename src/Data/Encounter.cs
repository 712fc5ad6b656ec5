/*
 * Read-only encounter record filled by Unity serialization: an id, a DifficultyType exposed
 * through the property spelled diffuculty, frigate data, a list of decks, a reward and behaviour
 * data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Data {
    [Serializable]
    public class Encounter {
        [SerializeField]
        private int m_Id;

        [SerializeField]
        private DifficultyType m_Difficulty;

        [SerializeField]
        private FrigateData m_FrigateData;

        [SerializeField]
        private List<Deck> m_Decks;

        [SerializeField]
        private Reward m_Reward;

        [SerializeField]
        private BehaviourData m_BehaviourData;

        public Encounter() { }

        public int id => m_Id;

        public DifficultyType diffuculty => m_Difficulty;

        public FrigateData frigateData => m_FrigateData;

        public List<Deck> decks => m_Decks;

        public Reward reward => m_Reward;

        public BehaviourData behaviourData => m_BehaviourData;
    }
}
