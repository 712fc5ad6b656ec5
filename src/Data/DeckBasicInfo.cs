/*
 * Pairs a frigate id with an int array of deck card ids, built from raw values or from a
 * DeckData's m_FrigateId and m_DeckCards. Both Create overloads store the array reference as
 * given, so later changes to that array show through playerDeck.
 */
using Game;
using Talsarex;
using UnityEngine;

namespace Data {
    [System.Serializable]
    public class DeckBasicInfo {
        private int m_FrigateId;
        private int[] m_PlayerDeck;

        private DeckBasicInfo() {}

        public int frigateId {
            get => m_FrigateId;
            set => m_FrigateId = value;
        }

        public int[] playerDeck => m_PlayerDeck;

        public static DeckBasicInfo Create(int[] initialDeck, int frigateId) {
            DeckBasicInfo aDeckInfo = new DeckBasicInfo {
                m_FrigateId = frigateId,
                m_PlayerDeck = initialDeck
            };
            return aDeckInfo;
        }

        public static DeckBasicInfo Create(DeckData aDeck) {
            DeckBasicInfo aDeckInfo = new DeckBasicInfo {
                m_FrigateId = aDeck.m_FrigateId,
                m_PlayerDeck = aDeck.m_DeckCards
            };

            return aDeckInfo;
        }
    }
}
