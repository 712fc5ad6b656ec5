/*
 * Frigate counterpart of the field card detail view: shows the selected frigate's details at a
 * given level and fills a row of slots with the unlocked frigates, with the selector and its
 * header toggled together.
 */
namespace Interface {
	using UnityEngine;
	using System.Collections.Generic;
	using UnityEngine.UI;
	using Data;

	public class FrigateDetailViewManager : MonoBehaviour {
	
		[Header("Current Selection")]
		[SerializeField]
		private FrigateSelectionView m_CurrentSelection;
		[SerializeField]
		private FrigateCardView[] m_Frigates;
		[SerializeField]
		private GameObject m_SelectHeader;
		[SerializeField]
		private GameObject m_Selector;

	//---------------------------------------------------------------------------------

		public void UpdateDetailInfo(FrigateData frigate, int frigateLvl, bool isEnemyUnit = false){
			m_CurrentSelection.InitFrigateSelectionView(frigate, frigateLvl, isEnemyUnit);
		}
	//---------------------------------------------------------------------------------

		public void InitFrigateSelectorView(List<FrigateData> frigates){
			// Hides every slot first; the list must not exceed the slot count, and Sort below
			// reorders the caller's list in place.
			for(int i = 0; i < m_Frigates.Length; i++){
				m_Frigates[i].gameObject.SetActive(false);
			}
			int length = frigates.Count;
			frigates.Sort();

			for (int i = 0; i < length; i++) {
				m_Frigates[i].gameObject.SetActive(true);
				// Unlocked frigates are initialised at the player's current level as human-owned;
				// locked ones keep their slot hidden.
				if(frigates[i].unlocked){
					m_Frigates[i].Init(frigates[i], Game.PlayerManager.Instance.playerLvl, PlayerType.Human, i, -1);
				} else {
					m_Frigates[i].gameObject.SetActive(false);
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
