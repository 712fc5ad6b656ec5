/*
 * Fills the frigate collection screen from the player's selectable frigates, sorted by
 * FrigateData's own ordering. Unlocked frigates go into consecutive slots of m_FrigateCollection
 * and locked ones into m_BlockedFrigates, each card initialised with its position in the sorted
 * list as its render index. The unlocked list is then stored on DataManager as the filtered
 * frigates, and the title and locked-section header are updated.
 */
namespace Interface
{
    using Core;
    using Data;
    using Game;
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;

    public class FrigateCardsCollectionView : MonoBehaviour
    {

        [SerializeField] private Text m_CollectionType;
        [SerializeField] private Text m_CollectionDescription;
        [SerializeField] private Image m_CollectionIcon;

        [SerializeField] private FrigateCardView[] m_FrigateCollection;
        [SerializeField] private FrigateCardView[] m_BlockedFrigates;

        [SerializeField] private GameObject m_BlockedHeader;

        private int m_UnlockedIndex;
        private int m_LockedIndex;

        void Start()
        {
            m_CollectionDescription.text = Language.Get("DEFINITION_FRIGATES");
            m_CollectionIcon.sprite = BattlePreviewManager.instance.GetMorphologySprite(4);
        }

        public void InitFrigateCollection()
        {
            List<FrigateData> frigateList = PlayerManager.Instance.GetSelectableGameFrigates();
            int collectionCount = frigateList.Count;

            frigateList.Sort();
            List<FrigateData> filteredCollectionFrigates = new List<FrigateData>();

            // Counters reset so repeated calls refill slots from the start; inside the loop their
            // sum always equals the current list index.
            m_UnlockedIndex = m_LockedIndex = 0;

            if (collectionCount > 0)
            {
                //Hide every SelectableCard
                for (int i = 0; i < m_FrigateCollection.Length; i++)
                {
                    // Both arrays are indexed by i, so m_BlockedFrigates must be at least as long
                    // as m_FrigateCollection, and each must have a slot for every frigate of its
                    // kind.
                    m_FrigateCollection[i].gameObject.SetActive(false);
                    m_BlockedFrigates[i].gameObject.SetActive(false);
                }

                //Show active frigates
                for (int index = 0, len = frigateList.Count; index < len; index++)
                {
                    if (frigateList[index].unlocked)
                    {
                        m_FrigateCollection[m_UnlockedIndex].gameObject.SetActive(true);
                        // Passes the list index as filteredIndex: with frigates [unlocked, locked,
                        // unlocked] the second unlocked card gets render index 2 and unlocked
                        // index 1.
                        m_FrigateCollection[m_UnlockedIndex].Init(frigateList[index], PlayerManager.Instance.playerLvl, Data.PlayerType.Human, m_UnlockedIndex + m_LockedIndex, m_UnlockedIndex);
                        filteredCollectionFrigates.Add(frigateList[index]);
                        m_UnlockedIndex++;
                    }
                    else
                    {
                        //Show Blocked Cards
                        m_BlockedFrigates[m_LockedIndex].gameObject.SetActive(true);
                        m_BlockedFrigates[m_LockedIndex].Init(frigateList[index], PlayerManager.Instance.playerLvl, PlayerType.Human, m_UnlockedIndex + m_LockedIndex);
                        m_LockedIndex++;
                    }
                }
            }

            // With an empty list no cards are hidden or set up, the title reads (0/0) and the
            // header is hidden, since 0 equals the count.
            Game.DataManager.Instance.filteredFrigates = filteredCollectionFrigates;
            // For example, 3 unlocked and 2 locked frigates give the title suffix " (3/5)".
            m_CollectionType.text = Language.Get("FRIGATES") + " (" + m_UnlockedIndex + "/" + (m_UnlockedIndex + m_LockedIndex) + ")";

            if (m_UnlockedIndex == collectionCount)
            {
                m_BlockedHeader.SetActive(false);
            }
            else
            {
                m_BlockedHeader.SetActive(true);
            }
        }
    }
}
