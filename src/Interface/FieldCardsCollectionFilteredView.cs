using Game;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Interface
{
    /// <summary>
    /// Lists the cards of one type, split into unlocked tiles and locked tiles, and sets a header
    /// with the unlocked count.
    /// </summary>
    public class FieldCardsCollectionFilteredView : MonoBehaviour
    {
        #region VARIABLES
        #region SERIALIZED

        [SerializeField] private Text m_CollectionType;         //Type of cards (Tactica, Tecnica...)
        [SerializeField] private Text m_CollectionDescription;  //Short description of the type
        [SerializeField] private Image m_CollectionIcon;        //Morphology Icon.

        [Header("Unlocked Cards")]
        [SerializeField] private FieldCardView[] m_CardCollection;   //List of all unlocked cards.

        [Header("Locked Cards")]
        [SerializeField] private FieldCardView[] m_LockedCards;   //List of locked cards

        [SerializeField] private GameObject m_BlockedHeader;    //Blocked header that houses the label for locked cards

        #endregion
        #region COMPONENTS
        #endregion

        #region OTHER

        private int m_NCards;
        private int m_UnlockedIndex;        //Index of buttons to layout in List
        private int m_LockedIndex;          //Index of buttons to layout in List
        #endregion
        #endregion

        #region BASIC_METHODS
        // Use this for initialization
        void Start()
        {
            
        }

        #endregion

        #region GETTERS_SETTERS
        #endregion

        #region OTHER_METHODS
        #region PRIVATE

        /// <summary>
        /// Sorts null tiles or tiles with no card last. Other tiles go by unlock sector, then
        /// rarity, then name.
        /// </summary>
        private static int CompareForLocked(FieldCardView c1, FieldCardView c2)
        {
            if (c1 == null || c1.card == null) return 1;
            if (c2 == null || c2.card == null) return -1;

            // Compare by min sector unlock.
            int i1 = (int)c1.card.definition.minNeededSector;
            int i2 = (int)c2.card.definition.minNeededSector;
            int cmp = i1.CompareTo(i2);

            if (cmp != 0)
            {
                return cmp;
            }

            // Compare by rarity.
            int i1_r = (int)c1.card.definition.rarity;
            int i2_r = (int)c2.card.definition.rarity;

            int cmp_r = i1_r.CompareTo(i2_r);

            if (cmp_r != 0)
            {
                return cmp_r;
            }
            // If equal, compare by name.
            return c1.card.definition.name.CompareTo(c2.card.definition.name);
        }

        /// <summary>
        /// Same as the locked order but without the sector step: rarity, then name. Null entries go
        /// last.
        /// </summary>
        private static int CompareForUnlocked(FieldCardView c1, FieldCardView c2)
        {
            if (c1 == null || c1.card == null) return 1;
            if (c2 == null || c2.card == null) return -1;

            // Compare by rarity.
            int i1_r = (int)c1.card.definition.rarity;
            int i2_r = (int)c2.card.definition.rarity;

            int cmp_r = i1_r.CompareTo(i2_r);

            if (cmp_r != 0)
            {
                return cmp_r;
            }
            // If equal, compare by name.
            return c1.card.definition.name.CompareTo(c2.card.definition.name);
        }
        #endregion

        #region PUBLIC
        /// <summary>
        /// Both tile arrays are indexed with the same i when clearing, so m_LockedCards must be at
        /// least as long as m_CardCollection. Each array must also hold as many tiles as there are
        /// cards of its kind.
        /// </summary>
        public void InitFilteredCardCollection(List<Data.Card> filteredCards, int type)
        {
            List<Data.Card> unlockedCards = new List<Data.Card>();
            //Set up header
            m_CollectionDescription.text = Language.Get("DEFINITION_TYPE_" + type);
            m_CollectionIcon.sprite = Core.Singleton<BattlePreviewManager>.instance.GetMorphologySprite(IndexConversion(type));
            //Clear previous buttons.
            for (int i = 0; i < m_CardCollection.Length; i++)
            {
                m_CardCollection[i].gameObject.SetActive(false);
                m_LockedCards[i].gameObject.SetActive(false);
            }

            // This sorts the caller's list in place, using Card's own ordering.
            filteredCards.Sort();

            m_NCards = filteredCards.Count;
            m_LockedIndex = m_UnlockedIndex = 0;
            //If cards are unlocked.
            for (int i = 0; i < m_NCards; i++)
            {
                if (filteredCards[i].unlocked)
                {
                    m_CardCollection[m_UnlockedIndex].gameObject.SetActive(true);

                    //Keep the index and the position inside the unlocked array.
                    m_CardCollection[m_UnlockedIndex].Init(filteredCards[i], m_UnlockedIndex + m_LockedIndex, m_UnlockedIndex);

                    unlockedCards.Add(filteredCards[i]);
                    m_UnlockedIndex++;
                }
                else
                {
                    m_LockedCards[m_LockedIndex].gameObject.SetActive(true);

                    //Keep the index and the position inside the unlocked array.
                    m_LockedCards[m_LockedIndex].Init(filteredCards[i], m_LockedIndex + m_UnlockedIndex, -1);
                    m_LockedIndex++;
                }
            }
            // Only the unlocked cards are published to DataManager.
            DataManager.Instance.filteredCards = unlockedCards;
            // With 3 of 5 cards unlocked, the count reads "(3/5)".
            m_CollectionType.text = Language.Get("TYPES_" + type) + " (" + m_UnlockedIndex.ToString() + 
                "/" + (m_UnlockedIndex + m_LockedIndex) + ")";
            //Disable the header for locked cards as it is not needed.

            if (m_UnlockedIndex == m_NCards)
            {
                // The locked-cards header is shown only when at least one card is locked.
                m_BlockedHeader.SetActive(false);
            }
            else
            {
                m_BlockedHeader.SetActive(true);
            }
        }

        /// <summary>
        /// Uses the same type remapping as FieldCardView.GetRenderTextureIndex.
        /// </summary>
        private int IndexConversion(int selectorId)
        {
            switch (selectorId)
            {
                case 0:
                    return 1;
                case 1:
                    return 0;
                case 2:
                    return 3;
                case 3:
                    return 2;
                default:
                    return -1;
            }
        }
        #endregion
        #endregion
    }
}
