/*
 * Drives the settings menu: music, sound-effect and notification toggles, language selection, and
 * buttons that open the cloud save, cloud restore and credits pop-ups. InitMenuSettingsView must
 * run first. It reads the music and effects choices from PlayerPrefs, defaulting to on, and
 * applies them to AudioController. It reads notification state from PlayerManager and fills every
 * localized label. Each toggle flips a 0/1 field, applies it, repaints its pair of buttons and,
 * for music and effects, writes PlayerPrefs. Notification state is not written here; PlayerManager
 * holds it.
 */
namespace Interface
{
	using Core;
	using Loader;
	using Metrics;
	using UnityEngine;
	using UnityEngine.UI;
	using Game;

	public class MenuSettingsView : MonoBehaviour
	{		   
		#region attr
		[Header("Sound/Music")]
		[SerializeField] UnityEngine.UI.Image[] m_MusicBtns;
		[SerializeField] UnityEngine.UI.Image[] m_FxBtns;
		[SerializeField] UnityEngine.UI.Image[] m_NotificationBtns;

		[SerializeField] UnityEngine.UI.Text[] m_MusicBtnsLbls;
		[SerializeField] UnityEngine.UI.Text[] m_FxBtnsLbls;
		[SerializeField] UnityEngine.UI.Text[] m_NotificationBtnsLbls;

		/// <summary>
		/// Index 0 is the sprite or colour for an unselected option and index 1 for the selected
		/// one.
		/// </summary>
		[SerializeField] UnityEngine.Sprite[] m_BtnsImages;
		[SerializeField] UnityEngine.Color[] m_TextColors;

		[Header("Language section")]
		[SerializeField] UnityEngine.UI.Text m_LblTitle;
		[SerializeField] UnityEngine.UI.Text m_LblSubtitle;
		[SerializeField] UnityEngine.UI.Text m_LblMusic;
		[SerializeField] UnityEngine.UI.Text m_LblLanguage;
		[SerializeField] UnityEngine.UI.Text m_LblData;

		[SerializeField] UnityEngine.UI.Text m_SoundOpt1;
		[SerializeField] UnityEngine.UI.Text m_SoundOpt2;

		[SerializeField] UnityEngine.UI.Text m_LblDataOpt;
		[SerializeField] UnityEngine.UI.Text m_LblBtn;

		[SerializeField] UnityEngine.UI.Text m_LblCurrentLanguage;
		
		// version control
		[Header("Version control")]
		[SerializeField] UnityEngine.UI.Text m_LblVersion;

		#endregion
		#region private attr

		/// <summary>
		/// 1 means enabled and 0 disabled; the value is also the index of the button drawn as
		/// selected.
		/// </summary>
		int m_MusicEnable;
		int m_FxEnable;
		int m_NotificationsEnable;
		
		#endregion

		public void InitMenuSettingsView()
		{
			ReadMusicAndFxProfile();
			ReadNotificationsProfile();
			
			m_LblCurrentLanguage.text = Language.Get("LANGUAGE_" + PlayerManager.Instance.languageProfile).ToUpper();
			m_LblVersion.text = "version: " + Application.version;
			UpdateVisibleLbls();
		}
		
		public void ChangeMusicProfile()
		{
			AudioController.Play("soundbeep");

			MenuManager.instance.CameraArtifact();
			// (x + 1) % 2 flips between the two states, for example 1 becomes 0 and 0 becomes 1.
			m_MusicEnable = (m_MusicEnable + 1) % 2;
			AudioController.Instance.musicEnabled = (m_MusicEnable == 1) ? true : false;
			// The menu track is restarted only when music is switched on.
			if ( AudioController.Instance.musicEnabled == true )
				AudioController.PlayMusic("menu");
			RefreshMusicBtnVisualState();
			SaveMusicProfile();
		}

		private void RefreshMusicBtnVisualState()
		{
			// Button i is highlighted when i equals the state, so with music on (1) button 1 gets
			// sprite and colour 1 and button 0 gets index 0.
			for(int i = 0; i < 2; ++i)
			{
				if(i == m_MusicEnable)
				{
					m_MusicBtns[i].sprite = m_BtnsImages[1];
					m_MusicBtnsLbls[i].color = m_TextColors[1];
				}
				else
				{
					m_MusicBtns[i].sprite = m_BtnsImages[0];
					m_MusicBtnsLbls[i].color = m_TextColors[0];
				}
			}
		}
		
		public void ChangeSoundFxProfile()
		{
			AudioController.Play("soundbeep");

			MenuManager.instance.CameraArtifact();
			m_FxEnable = (m_FxEnable + 1) % 2;
			// The effects flag is inverted for AudioController: soundMuted is true when m_FxEnable
			// is 0.
			AudioController.Instance.soundMuted = (m_FxEnable == 1) ? false : true;
			RefreshFxBtnVisualState();
			SaveFxProfile();
		}

		public void ChangeNotificationsProfile()
		{
			AudioController.Play("soundbeep");
			
			MenuManager.instance.CameraArtifact();
			// The current state comes from PlayerManager rather than the local field, so the
			// toggle follows what is actually stored there.
			if(PlayerManager.Instance.AreEventNotificationsEnabled())
			{
				PlayerManager.Instance.RemoveEventNotifications();
				m_NotificationsEnable = 0;
			}
			else
			{
				// The first time notifications are enabled, status-bar tooltip 7 is shown; the
				// flag is set first so the tooltip appears only once.
				if (PlayerManager.Instance.showedOrbExPopUp == false)
				{
					PlayerManager.Instance.showedOrbExPopUp = true;
					MenuManager.instance.ShowStatusBarTooltip(7);
				}

				PlayerManager.Instance.EnableEventNotifications();
				m_NotificationsEnable = 1;
			}
			
			// No PlayerPrefs write here, unlike music and effects.
			RefresNotificationBtnVisualState();
		}

		private void RefreshFxBtnVisualState()
		{
			for(int i = 0; i < 2; ++i)
			{
				if(i == m_FxEnable)
				{
					m_FxBtns[i].sprite = m_BtnsImages[1];
					m_FxBtnsLbls[i].color = m_TextColors[1];
				}
				else
				{
					m_FxBtns[i].sprite = m_BtnsImages[0];
					m_FxBtnsLbls[i].color = m_TextColors[0];
				}
			}
		}

		private void RefresNotificationBtnVisualState()
		{
			for(int i = 0; i < 2; ++i)
			{
				if(i == m_NotificationsEnable)
				{
					m_NotificationBtns[i].sprite = m_BtnsImages[1];
					m_NotificationBtnsLbls[i].color = m_TextColors[1];
				}
				else
				{
					m_NotificationBtns[i].sprite = m_BtnsImages[0];
					m_NotificationBtnsLbls[i].color = m_TextColors[0];
				}
			}
		}

		private void ReadNotificationsProfile()
		{
			if(PlayerManager.Instance.AreEventNotificationsEnabled())
			{
				m_NotificationsEnable = 1;
			}
			else
			{
				m_NotificationsEnable = 0;
			}
			
			RefresNotificationBtnVisualState();
		}

		private void ReadMusicAndFxProfile()
		{
			// A missing key defaults to 1 (on) and is saved at once, so later reads find the key.
			if(PlayerPrefs.HasKey("MusicProfile"))
			{
				m_MusicEnable = PlayerPrefs.GetInt("MusicProfile");
			}
			else
			{
				m_MusicEnable = 1;
				SaveMusicProfile();
			}

			if(PlayerPrefs.HasKey("FxProfile"))
			{
				m_FxEnable = PlayerPrefs.GetInt("FxProfile");
			}
			else
			{
				m_FxEnable = 1;
				SaveFxProfile();
			}
			
			// Pushes the loaded values into AudioController so the audio matches the buttons when
			// the menu opens.
			AudioController.Instance.musicEnabled = (m_MusicEnable == 1) ? true : false;
			AudioController.Instance.soundMuted = (m_FxEnable == 1) ? false : true;

			RefreshMusicBtnVisualState();
			RefreshFxBtnVisualState();
		}

		private void SaveMusicProfile()
		{
			PlayerPrefs.SetInt("MusicProfile", m_MusicEnable);
            // Save flushes the preference to disk immediately rather than waiting for application
            // exit.
            PlayerPrefs.Save();
		}

		private void SaveFxProfile()
		{
			PlayerPrefs.SetInt("FxProfile", m_FxEnable);
            PlayerPrefs.Save();
		}

		#region labels functions

		/// <summary>
		/// Re-reads every localized string, so after a language change all labels switch without
		/// reopening the menu; MenuManager is then asked to refresh its own labels.
		/// </summary>
		private void UpdateVisibleLbls()
		{
			m_LblCurrentLanguage.text = Language.Get("LANGUAGE_" + PlayerManager.Instance.languageProfile).ToUpper();

			m_LblTitle.text = Language.Get("SETTINGS_TITLE");
			m_LblSubtitle.text = Language.Get("SETTINGS_SUB");
			m_LblMusic.text = Language.Get("SOUND_LBL");
			m_SoundOpt1.text = Language.Get("MUSIC_LBL");
			m_SoundOpt2.text = Language.Get("FX_LBL");
			m_LblLanguage.text = Language.Get("LANGUAGE_LBL");
			m_LblData.text = Language.Get("NOTIFICATIONS_LBL");
			m_LblDataOpt.text = Language.Get("NOTIFICATIONS");

			for( int i = 0; i < 2; ++i)
			{
				// The same "OPTION_LBL_0" and "OPTION_LBL_1" captions are shared by all three
				// toggle pairs.
				m_MusicBtnsLbls[i].text = Language.Get("OPTION_LBL_" + i);
				m_FxBtnsLbls[i].text = Language.Get("OPTION_LBL_" + i);
				m_NotificationBtnsLbls[i].text = Language.Get("OPTION_LBL_" + i);
			}
				
			m_LblBtn.text = Language.Get("BTN_CLOSE");

			MenuManager.instance.ForceLabelRefresh();
		}
		#endregion
		#region interaction

		/// <summary>
		/// Left arrow clicked on language section
		/// </summary>
		public void LeftArrowClicked()
		{
			AudioController.Play("soundbeep");
			// Steps the language profile one entry back; the labels are rebuilt right after so the
			// new language shows at once.
			PlayerManager.Instance.UpdateLanguageProfile(-1);
			UpdateVisibleLbls();
		}

		/// <summary>
		/// Right arrow clicked on language section
		/// </summary>
		public void RightArrowClicked()
		{
			AudioController.Play("soundbeep");
			PlayerManager.Instance.UpdateLanguageProfile(1);
			UpdateVisibleLbls();
		}
		
		/// <summary>
		/// DELETE ALL PROGRESS clicked
		/// </summary>
		public void DeleteAllProgressClicked()
		{
			AudioController.Play("soundbeep");
		}

		/// <summary>
		/// Back to Select menu clicked
		/// </summary>
		public void BtnCloseClicked()
		{
			AudioController.Play("soundbeep");
			MenuManager.instance.CameraArtifact();
			MenuManager.instance.ShowEventMenu();
		}

		public void SaveProgress()
		{
			AudioController.Play("soundbeep");
			MenuManager.instance.CameraArtifact();
			// The analytics event is logged before the pop-up opens, so the click is counted even
			// if the pop-up is dismissed.
			Core.Singleton<AnalyticsHelper>.instance.LogEvent("Settings","SaveProgressClicked");
			MenuManager.instance.ShowSaveCloudPopUp();
		}

		 
		public void RestoreProgress()
		{
			AudioController.Play("soundbeep");
			MenuManager.instance.CameraArtifact();
			Core.Singleton<AnalyticsHelper>.instance.LogEvent("Settings","RestoreProgressClicked");

			MenuManager.instance.ShowLoadCloudPopUp();
		}  
		
		
		public void CreditsBtnClicked()
		{
			AudioController.Play("soundbeep");
			MenuManager.instance.CameraArtifact();	
			Core.Singleton<AnalyticsHelper>.instance.LogEvent("Settings","BtnCreditsClicked");

            MenuManager.instance.ShowCreditsPopUp();
		}

		#endregion
	}
}
