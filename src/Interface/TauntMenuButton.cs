/*
 * Decides once, at Start, whether the taunt button shows, based on PlayerManager's current game
 * mode.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Interface
{
	public class TauntMenuButton : MonoBehaviour {
		
		[SerializeField] private GameObject m_TauntBtn;

		void Start() {

			switch (Game.PlayerManager.Instance.gameMode) {
				case Data.GameMode.Training: 
					m_TauntBtn.SetActive(false); 
					break;
				case Data.GameMode.OfflineCampaign: 
					m_TauntBtn.SetActive(false); 
					break;
				// Only OnlineCampaign and Versus show the button; a mode not listed leaves its
				// active state unchanged.
				case Data.GameMode.OnlineCampaign: 
					m_TauntBtn.SetActive(true); 
					break;
				case Data.GameMode.WeeklyEvent: 
					m_TauntBtn.SetActive(false); 
					break;
				case Data.GameMode.Versus: 
					m_TauntBtn.SetActive(true); 
					break;
				default: 
					break;
			}
			
		}
		
	}
}
