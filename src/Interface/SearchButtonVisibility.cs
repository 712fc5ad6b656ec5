/*
 * When this object is enabled, shows the search button if the current game mode is OnlineCampaign
 * or Versus, and hides it for every other mode.
 */
using UnityEngine;
using Game;
using Data;

namespace Interface
{
	public class SearchButtonVisibility : MonoBehaviour {

		[SerializeField]
		private GameObject m_SearchBtn;

		void OnEnable()
		{
			// show the search button only in online modes
			switch(Game.PlayerManager.Instance.gameMode)
			{
				case GameMode.OnlineCampaign:
					m_SearchBtn.SetActive(true);
					break;

				case GameMode.Versus:
					m_SearchBtn.SetActive(true);
					break;

				default:
					m_SearchBtn.SetActive(false);
					break;
			}
		}
	}
}
