/*
 * Stores one crate type's reward settings in serialized fields read through properties. The spice
 * range, spice distribution, card count and new-card chance also have setters. Because this is a
 * class, a change made through one reference shows to every holder of the same instance.
 */
using UnityEngine;

namespace Data
{
    /// <summary>
    /// What a crate gives: credits and gems in ranges, spice with a chance, and numberOfCards
    /// card units, either the fixed rewardCards with their cardsUnits or random cards drawn by
    /// cardsRarity with minCardsOfType guaranteed per rarity (arrays indexed by RarityType).
    /// </summary>
    [System.Serializable]
    public class CrateDefinition
    {
        [SerializeField] private string m_CrateName;
        [SerializeField] private int m_MinCredits;
        [SerializeField] private int m_MaxCredits;
        [SerializeField] private int m_MinGems;
        [SerializeField] private int m_MaxGems;
        [SerializeField] private int m_MinSpice;
        [SerializeField] private int m_MaxSpice;
        [SerializeField] private float m_SpiceDistribution;
        [SerializeField] private int m_NumberOfCards;
        [SerializeField] private float m_ProbNewCard;
        /// <summary>
        /// Both rarity arrays start with four entries, one per rarity, though the asset may store
        /// other lengths.
        /// </summary>
        [SerializeField] private float[] m_CardsRarity = new float[4];
        [SerializeField] private int[] m_MinCardsOfType = new int[4];
        [SerializeField] private bool m_FixedCards;
        /// <summary>
        /// These start empty. cardsUnits is read alongside rewardCards, giving the units for the
        /// card at the same index.
        /// </summary>
        [SerializeField] private int[] m_RewardCards = new int[0];
        [SerializeField] private int[] m_CardsUnits = new int[0];

        public string crateName { get { return m_CrateName; } }
        public int minCredits { get { return m_MinCredits; } }
        public int maxCredits { get { return m_MaxCredits; } }
        public int minGems { get { return m_MinGems; } }
        public int maxGems { get { return m_MaxGems; } }
        public int minSpice { get { return m_MinSpice; } set { m_MinSpice = value; } }
        public int maxSpice { get { return m_MaxSpice; } set { m_MaxSpice = value; } }
        public float spiceDistribution { get { return m_SpiceDistribution; } set { m_SpiceDistribution = value; } }
        public int numberOfCards { get { return m_NumberOfCards; } set { m_NumberOfCards = value; } }
        public float probNewCard { get { return m_ProbNewCard; } set { m_ProbNewCard = value; } }
        public float[] cardsRarity { get { return m_CardsRarity; } }
        public int[] minCardsOfType { get { return m_MinCardsOfType; } }
        public bool fixedCards { get { return m_FixedCards; } }
        public int[] rewardCards { get { return m_RewardCards; } }
        public int[] cardsUnits { get { return m_CardsUnits; } }
    }
}
