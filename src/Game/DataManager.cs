/*
 * Keeps one DataManager alive across scenes behind Instance. It serves the Database, the menu to
 * return to and state carried between battles. Each timer is stored in PlayerPrefs as
 * DateTime.ToBinary text under a fixed key. A Reset writes UnbiasedTime's now plus a delay and a
 * Delete removes the key. Reading falls back to now, so a missing timer reads as due. Notification
 * helpers schedule localized messages; the crate ones fire only when the player has crate
 * notifications enabled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Data;

namespace Game
{
	/// <summary>
	/// App-lifetime holder of the Database, the menu to open when scene 0 loads, the battle-to-battle
	/// state and every timer. A timer is an end time kept in PlayerPrefs and read against
	/// UnbiasedTime; a timer never set reads as due now.
	/// </summary>
	public class DataManager : MonoBehaviour
	{
		#region Attributes
		[SerializeField] Database m_Database;
		/// <summary>
		/// Read by GetCommanderPortrait at index faction * 8 + portrait; m_BlankPortrait covers any
		/// gap.
		/// </summary>
		[SerializeField] Sprite[] m_CommanderPortraits;
		[SerializeField] Sprite m_BlankPortrait;

		/// <summary>
		/// Stays Splash until SetReturningMenu changes it.
		/// </summary>
		MenuType m_NextMenuToLoad = MenuType.Splash;
		int m_ConsecutiveWins;
		Deck m_EnemyDeck;
		List<Card> m_FilteredCards;
		List<FrigateData> m_FilteredFrigates;

		/// <summary>
		/// These are PlayerPrefs key names. Renaming one leaves the stored end time unread, so that
		/// timer reads as due.
		/// </summary>
		const string k_SlotCrateKey = "slottimer";
		const string k_FreeCrateKey = "freeCrateTimer";
		const string k_CrownCrateKey = "crownCrateTimer";
		const string k_CardRefreshKey = "refreshCardsTimer";
		const string k_DailyRewardKey = "dailyRewardTimer";
		const string k_WelcomePackKey = "welcomeOfferTime";
		const string k_ArenaCrateKey = "crateOfferTime";
		const string k_WeeklyEventKey = "weeklyEventTimer";
		const string k_FreeSpinKey = "timeToNextSpin";

		/// <summary>
		/// Delays are in seconds, for example k_ShipmentDelay = 8 * 3600 = 28800.
		/// </summary>
		const int k_Hour = 3600;
		const int k_NextDayDelay = 24 * k_Hour;
		const int k_PendingCrateDelay = 4 * k_Hour;
		const int k_CapsuleDelay = 6 * k_Hour;
		const int k_ShipmentDelay = 8 * k_Hour;
		#endregion

		#region Properties
		static DataManager s_Instance;
		public static DataManager Instance {
			get {
				// Before Awake has run, Instance finds the object in the scene; with none present
				// it returns null.
				if (s_Instance == null)
					s_Instance = FindObjectOfType<DataManager>();
				return s_Instance;
			}
		}

		public Database gameDatabase { get { return m_Database; } }
		public MenuType nextMenuToLoad { get { return m_NextMenuToLoad; } }
		public Deck enemyDeck { get { return m_EnemyDeck; } set { m_EnemyDeck = value; } }
		public List<Card> filteredCards { get { return m_FilteredCards; } set { m_FilteredCards = value; } }
		public List<FrigateData> filteredFrigates { get { return m_FilteredFrigates; } set { m_FilteredFrigates = value; } }

		public DateTime slotCrateTime { get { return GetTimer(k_SlotCrateKey); } }
		public DateTime crownCrateTime { get { return GetTimer(k_CrownCrateKey); } }
		public DateTime refreshCardsTime { get { return GetTimer(k_CardRefreshKey); } }
		public DateTime dailyRewardTime { get { return GetTimer(k_DailyRewardKey); } }
		public DateTime welcomePackTime { get { return GetTimer(k_WelcomePackKey); } }
		public DateTime arenaCrateTime { get { return GetTimer(k_ArenaCrateKey); } }
		public DateTime weeklyEventTime { get { return GetTimer(k_WeeklyEventKey); } }
		public DateTime freeSpinTime { get { return GetTimer(k_FreeSpinKey); } }
		#endregion

		#region MonoBehaviour
		/// <summary>
		/// The first instance survives scene loads; a later copy destroys its own GameObject.
		/// </summary>
		void Awake()
		{
			// The check for this covers an Instance already set by FindObjectOfType before this
			// Awake ran.
			if (s_Instance == null || s_Instance == this) {
				s_Instance = this;
				DontDestroyOnLoad(this);
			} else {
				// The whole duplicate GameObject goes, with any other components on it.
				Destroy(gameObject);
			}
		}

		/// <summary>
		/// Looks in the cloud for a game saved on another install; the menu offers it to a player still in the tutorial.
		/// </summary>
		void Start()
		{
			// Subscribing before Load makes sure the completion callback is caught.
			CloudOnce.Cloud.OnCloudLoadComplete += CloudLoadComplete;
			CloudOnce.Cloud.Storage.Load();
		}

		void CloudLoadComplete(bool loaded)
		{
			// Unsubscribes on the first completion, so the flag is set once per start.
			CloudOnce.Cloud.OnCloudLoadComplete -= CloudLoadComplete;
			PlayerManager.Instance.detectedPreviousGame = loaded;
		}
		#endregion

		#region Menu, battle state and portraits
		public void SetReturningMenu(MenuType menu)
		{
			m_NextMenuToLoad = menu;
		}

		public int GetConsecutiveWins() { return m_ConsecutiveWins; }
		public void IncrementConsecutiveWins() { m_ConsecutiveWins++; }
		public void ResetConsecutiveWins() { m_ConsecutiveWins = 0; }

		/// <summary>
		/// Portraits are laid out eight per faction: index faction * 8 + portrait.
		/// </summary>
		public Sprite GetCommanderPortrait(int factionId, int portraitId)
		{
			// For example, faction 2 and portrait 3 give index 19. A missing array, an index out
			// of range or a null sprite all fall back to the blank portrait.
			int index = factionId * 8 + portraitId;
			if (m_CommanderPortraits != null && index >= 0 && index < m_CommanderPortraits.Length && m_CommanderPortraits[index] != null)
				return m_CommanderPortraits[index];
			return m_BlankPortrait;
		}
		#endregion

		#region Timers
		DateTime GetTimer(string key)
		{
			long binary;
			// An empty or unparsable value fails TryParse and returns now, which is what makes an
			// unset timer due.
			if (long.TryParse(PlayerPrefs.GetString(key), out binary))
				return DateTime.FromBinary(binary);
			return UnbiasedTime.Instance.Now();
		}

		void SetTimer(string key, DateTime endTime)
		{
			// Saves at once, so a new end time is stored even if the app quits soon after.
			PlayerPrefs.SetString(key, endTime.ToBinary().ToString());
			PlayerPrefs.Save();
		}

		void SetTimerFromNow(string key, double seconds)
		{
			// The delay is counted from UnbiasedTime's now, not the device clock.
			SetTimer(key, UnbiasedTime.Instance.Now().AddSeconds(seconds));
		}

		void DeleteTimer(string key)
		{
			PlayerPrefs.DeleteKey(key);
			PlayerPrefs.Save();
		}

		public void ResetCrateSlotTimer(float openingTime) { SetTimerFromNow(k_SlotCrateKey, openingTime); }
		public void DeleteCrateSlotTimer() { DeleteTimer(k_SlotCrateKey); }

		public DateTime GetFreeCrateTimer() { return GetTimer(k_FreeCrateKey); }
		/// <summary>
		/// freeCratesTime is in hours, so a value of 4 gives 14400 seconds.
		/// </summary>
		public void ResetFreeCrateTimer() { SetTimerFromNow(k_FreeCrateKey, m_Database.freeCratesTime * k_Hour); }

		public void ResetCrownCrateTime(float waitToNext) { SetTimerFromNow(k_CrownCrateKey, waitToNext); }
		public void DeleteCrownCrateTimer() { DeleteTimer(k_CrownCrateKey); }

		/// <summary>
		/// storeRefreshRate is likewise in hours and converted to seconds.
		/// </summary>
		public void ResetCardRefreshTimer() { SetTimerFromNow(k_CardRefreshKey, m_Database.storeRefreshRate * k_Hour); }

		/// <summary>
		/// dailyRewardDayDuration is used as seconds with no hour factor.
		/// </summary>
		public void ResetDailyRewardTimer() { SetTimerFromNow(k_DailyRewardKey, m_Database.dailyRewardDayDuration); }

		public void ResetWelcomeTimeOffer(float duration) { SetTimerFromNow(k_WelcomePackKey, duration); }

		public void ResetArenaCrateTimeOffer(float duration) { SetTimerFromNow(k_ArenaCrateKey, duration); }

		/// <summary>
		/// One week: 7 * 24 * 3600 = 604800 seconds.
		/// </summary>
		public void ResetWeeklyEventTime() { SetTimerFromNow(k_WeeklyEventKey, 7 * 24 * k_Hour); }

		public void ResetFreeSpinTimer(float gap) { SetTimerFromNow(k_FreeSpinKey, gap); }
		public void DeleteFreeSpinTimer() { DeleteTimer(k_FreeSpinKey); }

		/// <summary>
		/// Event 0 lasts defaultEventResetTime hours, the others hardEventResetTime. A reset moves the
		/// end one period past the stored end (or now, when none is stored), so callers can step an
		/// overdue timer forward period by period.
		/// </summary>
		public DateTime GetEventTimer(int index) { return GetTimer(EventKey(index)); }

		public void ResetEventTimer(int index)
		{
			string key = EventKey(index);
			int hours = index == 0 ? m_Database.defaultEventResetTime : m_Database.hardEventResetTime;
			// For example, a 24-hour period whose stored end passed 2 hours ago gets a new end 22
			// hours from now.
			SetTimer(key, GetTimer(key).AddHours(hours));
		}

		/// <summary>
		/// For example, index 3 gives the key "event3Timer".
		/// </summary>
		static string EventKey(int index) { return "event" + index + "Timer"; }
		#endregion

		#region Local notifications
		void Notify(int seconds, string messageKey)
		{
			// Zero or negative delays register nothing, so an overdue timer schedules no
			// notification.
			if (seconds > 0)
				UniLocalNotification.Register(seconds, Language.Get(messageKey), Language.Get("NOTIFICATION_TITLE"));
		}

		/// <summary>
		/// Read afresh on every call, so a change in the player's setting takes effect at once.
		/// </summary>
		bool cratesNotifications { get { return PlayerManager.Instance.AreCratesNotificationsEnabled(); } }

		public void SetLocalNotificationForNextDay()
		{
			// 86400 seconds, and sent whatever the crate notification setting.
			Notify(k_NextDayDelay, "NOTIFICATION_NEXT_DAY");
		}

		public void SetLocalNotificationForNotProcessingACrate()
		{
			if (cratesNotifications)
				Notify(k_PendingCrateDelay, "NOTIFICATION_CRATE_WAITING");
		}

		public void SetLocalNotificationForgotOpenCapsule()
		{
			if (cratesNotifications)
				Notify(k_CapsuleDelay, "NOTIFICATION_CAPSULE_WAITING");
		}

		public void SetLocalNotificationForgotOpenPvPShipment()
		{
			if (cratesNotifications)
				Notify(k_ShipmentDelay, "NOTIFICATION_SHIPMENT_WAITING");
		}

		public void SetLocalNotificationsOpenCrate(int crateType, int seconds)
		{
			if (cratesNotifications)
				Notify(seconds, "NOTIFICATION_CRATE_READY_" + crateType);
		}

		public void SetLocalNotificationForCrates()
		{
			// Seconds until the free crate timer ends, truncated. If the timer is overdue or unset
			// the value is at most about zero and Notify skips it.
			SetLocalNotificationForCrates((int)(GetFreeCrateTimer() - UnbiasedTime.Instance.Now()).TotalSeconds);
		}

		public void SetLocalNotificationForCrates(int seconds)
		{
			if (cratesNotifications)
				Notify(seconds, "NOTIFICATION_FREE_CRATE");
		}

		public void SetLocalNotificationForEvents(int index, int seconds)
		{
			// Event notifications ignore the crate notification setting.
			Notify(seconds, "NOTIFICATION_EVENT_" + index);
		}
		#endregion
	}
}
