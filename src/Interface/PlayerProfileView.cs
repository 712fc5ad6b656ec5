/*
 * Shows the player's profile: level, portrait, editable name and battle statistics, all read from
 * PlayerManager when InitPlayerProfileview is called. UpdatePlayerName checks the typed name
 * before saving it. The buttons play a sound and open the portrait menu, focus the name field, or
 * return to the event menu.
 */
using UnityEngine;
using UnityEngine.UI;


using Game;

using Core;
using Metrics;

namespace Interface
{
    public class PlayerProfileView : MonoBehaviour {

		#region components

        [Header("Profile Info")]
        [SerializeField] private PortraitView m_PlayerPhoto;
        [SerializeField] private InputField m_PlayerName;
		[SerializeField] private Text m_PlayerLvl;

		[Header("Commander Stats")]
		[SerializeField] private Text m_WonGames;
		[SerializeField] private Text m_LostGames;
		[SerializeField] private Text m_TiedGames;
		[SerializeField] private Text m_CardsFound;
		[SerializeField] private Text m_MaxTrophies;
		[SerializeField] private Text m_CommanderLvl;
		[SerializeField] private Text m_WinRatio;

		#endregion

		#region member_funcs

		void Start () {
		}
		
		#endregion 

		#region interface

		public void InitPlayerProfileview()
        {
			// The stored level is zero-based, so 4 displays as "05".
			m_PlayerLvl.text = (PlayerManager.Instance.playerLvl + 1).ToString("00");
			UpdatePortrait();

			m_PlayerName.text = PlayerManager.Instance.playerName;
			RenderCommanderStats();
		}

		void RenderCommanderStats()
		{
			m_WonGames.text = PlayerManager.Instance.totalWonBattles.ToString();
			m_LostGames.text = PlayerManager.Instance.totalLostBattles.ToString();
			m_TiedGames.text = PlayerManager.Instance.totalTiedBattles.ToString();
			// Shown as unlocked over total, for example "12/40".
			m_CardsFound.text = PlayerManager.Instance.fieldCards.GetUnlockedCards().ToString() + "/" + PlayerManager.Instance.fieldCards.GetTotalCollectionSize().ToString();
			m_MaxTrophies.text = PlayerManager.Instance.maxTrophies.ToString();
			m_CommanderLvl.text = (PlayerManager.Instance.playerLvl + 1).ToString();
			m_WinRatio.text = PlayerManager.Instance.GetWinRatio();
		}

		public void UpdatePortrait()
        {
			// When no portrait choice has been saved, it falls back to faction 3, portrait 7.
			if (PlayerManager.Instance.SavedPortraitInfo())
				m_PlayerPhoto.InitPortraitView(PlayerManager.Instance.factionId, PlayerManager.Instance.portraitId);
			else
				m_PlayerPhoto.InitPortraitView(3, 7);
        }

		public void UpdatePlayerName()
		{
			// An empty name is rejected with a warning and an analytics event, and nothing is
			// saved.
			if (string.IsNullOrEmpty(m_PlayerName.text))
			{
				AnalyticsHelper.instance.LogEvent("PlayerProfile", "EmptyName", string.Empty, 0);
				MenuManager.instance.ShowWarningMessage(Language.Get("NAME_CANNOT_BE_EMPTY"), 0f);
				return; 
			}

			// The length must be 3 to 10 characters inclusive. For example, "Al" is rejected and
			// "Alice" is accepted.
			if (m_PlayerName.text.Length < 3 || m_PlayerName.text.Length > 10)
			{
				AnalyticsHelper.instance.LogEvent("PlayerProfile", "InvalidNameSize", string.Empty, 0);
				MenuManager.instance.ShowWarningMessage(Language.Get("NAME_INVALID_SIZE"), 0f);
				return;
			}

			// The "nameSet" preference is set only after both checks pass, right before the name
			// is stored.
			PlayerPrefs.SetInt("nameSet", 1);

			PlayerManager.Instance.UpdatePlayerName(m_PlayerName.text);
		}
		#endregion

		#region UI_callbacks

		public void BtnPhotoClicked()
        {
            AudioController.Play("soundbeep");
            MenuManager.instance.ShowPortraitSelectionMenu();
            MenuManager.instance.CameraArtifact();
        }

        public void BtnNameClciked()
        {
            AudioController.Play("soundbeep");
            m_PlayerName.Select();
            // Select followed by ActivateInputField gives the name field focus and opens it for
            // typing.
            m_PlayerName.ActivateInputField();
            MenuManager.instance.CameraArtifact();
        }
        
        public void BtnCloseClicked()
        {
            AudioController.Play("soundbeep");

            MenuManager.instance.CameraArtifact();
            MenuManager.instance.ShowEventMenu();
        }

		#endregion

		
	}
}
