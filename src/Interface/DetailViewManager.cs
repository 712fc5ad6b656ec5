/*
 * Shows the selected field card's details and fills a set of slots with the unlocked cards of a
 * list, highlighting the slot whose card matches the current selection. The troop selector and its
 * header are switched on or off together.
 */
namespace Interface {
	using UnityEngine;
	using System.Collections.Generic;
	using UnityEngine.UI;
	using Data;
	public class DetailViewManager : MonoBehaviour	{

	
		[Header("Current Selection")]
		[SerializeField]
		private CardSelectionView m_CurrentSelection;
		[SerializeField]
		private FieldCardView[] m_FilteredSet;
		[SerializeField]
		private GameObject m_SelectHeader;
		[SerializeField]
		private GameObject m_Selector;


		// Use this for initialization
		void Start ()
		{
			
		}
	//---------------------------------------------------------------------------------

		public void UpdateDetailInfo(Card card, bool enemy){
			m_CurrentSelection.InitCardSelectionView(card, enemy);
		}
	//---------------------------------------------------------------------------------

		public void InitFilteredView(List<Card> filteredCards){
			// All slots are hidden first so slots past the new list stay hidden; the list must not
			// hold more cards than there are slots.
			for(int i = 0; i < m_FilteredSet.Length; i++){
				m_FilteredSet[i].gameObject.SetActive(false);
			}
			// Sorts the caller's list in place, so slot order follows Card's ordering.
			filteredCards.Sort();
			int length = filteredCards.Count;
			for (int i = 0; i < length; i++) {
				m_FilteredSet[i].gameObject.SetActive(true);
				// A locked card leaves its slot hidden, so gaps can appear among the visible
				// slots.
				if(filteredCards[i].unlocked){
					m_FilteredSet[i].Init(filteredCards[i], i, -1);
					if(m_CurrentSelection.GetCardId() == filteredCards[i].id){
						m_FilteredSet[i].ToggleState(true);
					} else {
						m_FilteredSet[i].ToggleState(false);
					}
				} else {
					m_FilteredSet[i].gameObject.SetActive(false);
				}
			}
		}
	//---------------------------------------------------------------------------------

		public void DisableTroopSelection()
		{
			m_Selector.SetActive(false);
			m_SelectHeader.SetActive(false);
		}
	//---------------------------------------------------------------------------------

		public void EnableTroopSelection()
		{
			m_Selector.SetActive(true);
			m_SelectHeader.SetActive(true);
		}
	//---------------------------------------------------------------------------------

	}
}
