/*
 * Wraps a GoogleAnalyticsV4 component behind one persistent instance that every logging call goes
 * through. Awake starts the analytics session once, and later copies destroy themselves. A
 * per-stage retry counter is kept for callers. The gameplay helpers build fixed category, action
 * and label strings from Game.BattleManager state and send an event, often with a timing. The
 * first-deploy and first-hull-hit helpers then set shared BattleManager flags that callers can
 * check.
 */
using UnityEngine;

namespace Metrics
{
	public class AnalyticsHelper : Core.Singleton< AnalyticsHelper >
	{
		[SerializeField]
		private GoogleAnalyticsV4 m_GoogleAnalytics;

		private float m_InitTime;
		public float initTime 
		{ 
			get { return m_InitTime; }
			set { m_InitTime = value; }
		}

		private bool m_FirstTimeCredits;
		public bool firstTimeCredits 
		{ 
			get { return m_FirstTimeCredits; }
			set { m_FirstTimeCredits = value; }
		}

		private int m_Retries;

		public enum EventCategories { TUTORIAL }

		protected override void Awake()
		{
			// Any copy that wakes while another instance exists is destroyed; if it is already the
			// instance, Awake does nothing more.
			if (instance != null)
			{
				if (this != instance)
				{
					Destroy (gameObject);
					return;
				}
			}
			else
			{
				// Only the first copy reaches here, so the session start, init time and credits
				// flag are set once per run and survive scene loads.
				base.Awake();

				m_GoogleAnalytics.StartSession();

				m_InitTime = Time.time;
				m_FirstTimeCredits = true;

				DontDestroyOnLoad(this);
			}
		}


		/// <summary>
		/// Plain counter with no bounds; it starts at 0 and only ResetRetries lowers it.
		/// </summary>
		public void IncrementRetriesOfStage()
		{
			m_Retries += 1;
		}

		public void ResetRetries()
		{
			m_Retries = 0;
		}

		public int GetRetriesOfStage()
		{
			return m_Retries;
		}


		// LOG

		#region Log - Screen

		public void LogScreen(string screenName)
		{
			m_GoogleAnalytics.LogScreen (screenName);
		}

		#endregion

		#region Log - Event

		/// <summary>
		/// Label defaults to empty and value to 0, so callers may send just a category and action.
		/// </summary>
		public void LogEvent(string eventCategory, string eventAction, string eventLabel = "", long value = 0)
		{
			m_GoogleAnalytics.LogEvent (eventCategory, eventAction, eventLabel, value);
		}

		#endregion

		#region Log - Timing

		/// <summary>
		/// The interval is taken as whole seconds and sent in milliseconds, e.g. Time.time 12.8
		/// cast to 12 by the caller becomes 12000.
		/// </summary>
		public void LogTiming(string timingCategory, long timingInterval, string timingName, string timingLabel)
		{
			// Miliseconds
			m_GoogleAnalytics.LogTiming (timingCategory, timingInterval * 1000, timingName, timingLabel);
		}
		#endregion

		#region Log Game - Police
		public void LogPolice(bool firstime)
		{
			// Only the first sighting also sends a timing, measured from application start via
			// Time.time; later sightings send the event alone.
			if (firstime) {
				LogEvent ("Gameplay Insights", "Police", "First vs " + Game.BattleManager.stage, Game.BattleManager.playerStage);
				LogTiming ("Gameplay Insights", (long) Time.time, "Police", "First appearance");
			} else {
				LogEvent("Gameplay Insights", "Police", "Subsequent times vs " + Game.BattleManager.stage, Game.BattleManager.playerStage);
			}
		}
		#endregion

		#region Log Game - Deploy
		public void LogFirstDeploy(int playerId, int cardId)
		{
			// Player id 0 is logged as the player; any other id is logged as the CPU.
			if (playerId == 0) {
				LogEvent ("Gameplay Insights", "Player deploy", "First vs " + Game.BattleManager.stage, cardId);
				LogTiming ("Gameplay Insights", (long) Core.PunSingleton<Game.GameManager>.instance.totalTime, "Player deploy", "First vs " + Game.BattleManager.stage);
			} else {
				Debug.Log ("Gameplay Insights - CPU deploy");
				LogEvent ("Gameplay Insights", "Cpu deploy", "First with " + Game.BattleManager.stage, cardId);
				LogTiming ("Gameplay Insights", (long) Core.PunSingleton<Game.GameManager>.instance.totalTime, "Cpu deploy", "First vs " + Game.BattleManager.stage);
			}

			// Set after logging, so a caller that passes this flag to LogDeploy gets the first
			// deploy logged and later ones skipped.
			Game.BattleManager.firstDeploy = true;
		}

		public void LogDeploy(int playerId, int cardId, bool firstDeploy)
		{
			// Logs only while the passed flag is false.
			if (!firstDeploy)
				LogFirstDeploy (playerId, cardId);
		}
		#endregion

		#region Log Game - Fight
		public void LogFirstHullHit(int playerId, int playerStage, int enemyStage)
		{
			if (playerId == 0) {
				LogEvent ("Gameplay Insights", "Player hits mothership hull", "First hit on stage " + enemyStage, playerStage);
				LogTiming ("Gameplay Insights", (long) Core.PunSingleton<Game.GameManager>.instance.totalTime, "Player hits mothership hull", "First hit on stage " + enemyStage);
			} else {
				LogEvent ("Gameplay Insights", "Cpu hits mothership hull", "First hit on stage " + enemyStage, playerStage);
				LogTiming ("Gameplay Insights", (long) Core.PunSingleton<Game.GameManager>.instance.totalTime, "Cpu hits mothership hull", "First hit on stage " + enemyStage);
			}

			// Shared flag raised after the first hull hit is logged, mirroring firstDeploy.
			Game.BattleManager.firstHullHit = true;
		}
		#endregion
	}
}
