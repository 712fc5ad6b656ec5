/*
 * Drives the main menu's event and profile panel. On Start it fills the portrait, the name fields
 * and one view per event definition from the player and database singletons. After that, it
 * recomputes every event's countdown each frame and passes the formatted text to that event's
 * view. When a countdown runs out, the timer is re-armed until it lies in the future, the player's
 * event is reset, badges are refreshed and all data is saved. Click handlers play a beep and hand
 * off to MenuManager; clicking a closed event opens it, saves events and reschedules the local
 * notification.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Interface
{
    public class GameEventViewManager : Core.Singleton<GameEventViewManager>
    {
        [SerializeField]
        private CampaignView m_Campaign;

        [SerializeField]
        private OnlineCampaignView m_OnlineCampaign;

        /// <summary>
        /// One view per event; index i here matches gameEvents[i] in PlayerManager and timer i in
        /// DataManager.
        /// </summary>
        [SerializeField]
        private GameEventView[] m_GameEvents;

        [Header("PROFILE")]
        [SerializeField]
        private PortraitView m_PlayerPhoto;

        [SerializeField]
        private InputField m_PlayerName;

        [Header("REDUCED PROFILE")]
        [SerializeField]
        private Text m_CommanderName;

        [Header("Local Notifications")]
        [SerializeField]
        private GameObject m_CheckBox;

        private List<Data.GameEventData> m_GameEventDefs;
        private Data.Database m_Db;
        /// <summary>
        /// Scratch value reused by RefreshEventTimers for each event in turn, so after a frame it
        /// holds only the last event's remaining time.
        /// </summary>
        private TimeSpan m_EventRemainig;
        private string eventTimeFormatted;
        /// <summary>
        /// Count of event definitions in the database, set in Start; it bounds every loop over
        /// events, so m_GameEvents and PlayerManager.gameEvents need at least this many entries.
        /// </summary>
        private int m_EventsNumber;
        private bool m_LocalsPermitted;

        #region Initialize

        void Start()
        {
            m_Db = Game.DataManager.Instance.gameDatabase;
            m_GameEventDefs = new List<Data.GameEventData>();

            // Without a saved portrait, the view falls back to the fixed ids 3 and 7, the same
            // pair UpdatePortrait uses.
            if (Game.PlayerManager.Instance.SavedPortraitInfo())
            {
                m_PlayerPhoto.InitPortraitView(Game.PlayerManager.Instance.factionId, Game.PlayerManager.Instance.portraitId);
            }
            else
            {
                m_PlayerPhoto.InitPortraitView(3, 7);
            }

            if (Game.PlayerManager.Instance.SavedPlayerName())
            {
                // The editable field and the reduced profile label read the same PlayerPrefs key;
                // without a saved name both show the localized ENTER_NAME text.
                m_PlayerName.text = PlayerPrefs.GetString("PlayerName");
                m_CommanderName.text = PlayerPrefs.GetString("PlayerName");
            }
            else
            {
                m_PlayerName.text = Language.Get("ENTER_NAME");
                m_CommanderName.text = Language.Get("ENTER_NAME");
            }

            m_EventsNumber = m_Db.gameEventDefinitions.Count;

            for (int i = 0; i < m_EventsNumber; i++)
            {
                // Each view is bound by index to the player's event state.
                m_GameEvents[i].InitEventView(Game.PlayerManager.Instance.gameEvents[i]);
            }

            // Checkbox visibility mirrors the stored notification preference; AskUserPermission
            // flips both together.
            m_CheckBox.SetActive((Game.PlayerManager.Instance.AreEventNotificationsEnabled()));
            MenuManager.instance.RefreshEventBadges();
        }

        /// <summary>
        /// Repeats Start's portrait logic so it can be called again after the player changes
        /// faction or portrait.
        /// </summary>
        public void UpdatePortrait()
        {
            if (Game.PlayerManager.Instance.SavedPortraitInfo())
            {
                m_PlayerPhoto.InitPortraitView(Game.PlayerManager.Instance.factionId, Game.PlayerManager.Instance.portraitId);
            }
            else
            {
                m_PlayerPhoto.InitPortraitView(3, 7);
            }
        }

        public void UpdatePlayerName()
        {
            // Hands the input field's current text to PlayerManager as is; nothing here checks for
            // an empty name.
            Game.PlayerManager.Instance.UpdatePlayerName(m_PlayerName.text);
        }

        public void RefreshCampaignInfo()
        {
            // Unlike Start, the label reads PlayerManager.playerName rather than PlayerPrefs.
            m_CommanderName.text = Game.PlayerManager.Instance.playerName;

            // Either campaign view may be unassigned, so each refresh is guarded on its own.
            if (m_Campaign != null)
            {
                m_Campaign.RefreshCampaingInfo();
            }
            if (m_OnlineCampaign != null)
            {
                m_OnlineCampaign.RefreshOnlineCampaingInfo();
            }

            for (int i = 0; i < m_EventsNumber; i++)
            {
                m_GameEvents[i].InitEventView(Game.PlayerManager.Instance.gameEvents[i]);
            }

            MenuManager.instance.RefreshEventBadges();
        }

        #endregion

        /// <summary>
        /// Runs every frame, so each event view re-renders and gets a rebuilt countdown string once
        /// per frame.
        /// </summary>
        void Update()
        {
            RefreshEventTimers();
        }

        /// <summary>
        /// Debug keys: 1 removes and 2 adds a point of sector influence, then refreshes the
        /// campaign view.
        /// </summary>
        void ProcessKey()
        {
            // TEST: Remove 1 point from campaign sector
            if (Input.GetKeyUp(KeyCode.Alpha1))
            {
                int points = Game.DataManager.Instance.gameDatabase.GetMaxPointsOfSector((Data.SectorType)Game.PlayerManager.Instance.campaignSector);

                // The check runs before the decrement: with a sector maximum of 10 and 9 points,
                // the battle flag is cleared and influence then drops to 8.
                if (Game.PlayerManager.Instance.campaignPoints == points - 1)
                {
                    Game.PlayerManager.Instance.UpdateCampaignBattle(false);
                }
                    
                Game.PlayerManager.Instance.ModifySectorInfluence(-1);

                if (m_Campaign != null)
                {
                    m_Campaign.RefreshCampaingInfo();
                }
            }

            // TEST: Add 1 point to campaign sector
            if (Input.GetKeyUp(KeyCode.Alpha2))
            {
                Game.PlayerManager.Instance.ModifySectorInfluence(1);                

                int points = Game.DataManager.Instance.gameDatabase.GetMaxPointsOfSector((Data.SectorType)Game.PlayerManager.Instance.campaignSector);

                bool encounter;

                // The check runs after the increment: with a maximum of 10, going from 8 to 9
                // makes encounter true; any other value clears the battle and deactivates the boss
                // encounter.
                if (Game.PlayerManager.Instance.campaignPoints == points - 1)
                {
                    encounter = true;
                }    
                else
                {
                    encounter = false;
                }

                Game.PlayerManager.Instance.UpdateCampaignBattle(encounter);

                if (!encounter)
                {
                    Game.PlayerManager.Instance.DeActivateBossEncounter();
                }

                if (m_Campaign != null)
                {
                    m_Campaign.RefreshCampaingInfo();
                }
            }
        }

        private void RefreshEventTimers()
        {
            for (int i = 0; i < m_EventsNumber; i++)
            {
                m_GameEvents[i].RenderEventInfo();
                // Remaining time is the stored deadline minus UnbiasedTime's current time.
                m_EventRemainig = Game.DataManager.Instance.GetEventTimer(i) - UnbiasedTime.Instance.Now();

                if (m_EventRemainig.TotalSeconds > 0)
                {
                    // Uses the Hours component, not TotalHours, so 1 day 2 h 5 min 3 s renders as
                    // "2:05:03".
                    eventTimeFormatted = string.Format("{0}:{1:D2}:{2:D2}", 
                        m_EventRemainig.Hours, 
                        m_EventRemainig.Minutes, 
                        m_EventRemainig.Seconds);
                }
                else
                {
                    // In the frame a timer expires, the view receives "END" rather than the new
                    // countdown.
                    eventTimeFormatted = "END";
                    Game.DataManager.Instance.ResetEventTimer(i);

                    m_EventRemainig = Game.DataManager.Instance.GetEventTimer(i) - UnbiasedTime.Instance.Now();

                    // One reset may still leave the deadline in the past, for example after the
                    // app was closed for several periods, so resets repeat until the remaining
                    // time is positive.
                    while (m_EventRemainig.TotalSeconds <= 0)
                    {
                        Game.DataManager.Instance.ResetEventTimer(i);
                        m_EventRemainig = Game.DataManager.Instance.GetEventTimer(i) - UnbiasedTime.Instance.Now();
                    }

                    // The player's event reset, badge refresh and full save happen once per
                    // expiry, however many timer resets were needed.
                    Game.PlayerManager.Instance.ResetGameEvent(i);

                    MenuManager.instance.RefreshEventBadges();

                    SaveLoadManager.SaveAll();
                }

                m_GameEvents[i].RefreshEventTime(eventTimeFormatted);
            }
        }

        /// <summary>
        /// Método que se invoca cuando pulsa en el círculo de notificaciones locales
        /// </summary>
        public void AskUserPermission()
        {
            AudioController.Play("soundbeep");

            // Toggles the preference: enabled removes notifications and hides the check, disabled
            // enables them and shows it.
            if (Game.PlayerManager.Instance.AreEventNotificationsEnabled())
            {
                Game.PlayerManager.Instance.RemoveEventNotifications();
                m_CheckBox.SetActive(false);
            }
            else
            {
                // Si es la primera vez que las activa, hacemos aparecer la tooltip correspondiente
                if (!Game.PlayerManager.Instance.showedOrbExPopUp)
                {
                    // The flag is set before the tooltip is shown, so the tooltip appears only the
                    // first time notifications are switched on.
                    Game.PlayerManager.Instance.showedOrbExPopUp = true;
                    MenuManager.instance.ShowStatusBarTooltip(7);
                }

                Game.PlayerManager.Instance.EnableEventNotifications();
                m_CheckBox.SetActive(true);
            }
        }

        /// <summary>
        /// Método que se invoca cuando se clica cualquiera de los eventos del juego
        /// </summary>
        public void GameEventClicked(int index)
        {
            AudioController.Play("soundbeep");

            MenuManager.instance.CameraArtifact();

            // A closed event is opened, saved and rescheduled before the free crate is shown;
            // completed and other events both just become the active event and show the preview.
            if (Game.PlayerManager.Instance.gameEvents[index].eventClose)
            {                
                Game.PlayerManager.Instance.gameEvents[index].OpenEvent();
                SaveLoadManager.SaveEvents();

                MenuManager.instance.RefreshEventBadges();

                // Called after OpenEvent, so the eventClose checks inside see this event as
                // already open.
                SetNotifications();

                MenuManager.instance.ShowOpenFreeCrate(index);
            }
            else if (Game.PlayerManager.Instance.gameEvents[index].eventCompleted)
            {
                Game.PlayerManager.Instance.SetActiveEvent(index);
                MenuManager.instance.ShowEventPreview(null);
            }
            else
            {
                Game.PlayerManager.Instance.SetActiveEvent(index);
                MenuManager.instance.ShowEventPreview(null);
            }
        }

        /// <summary>
        /// Método para establecer las notificaciones locales
        /// </summary>
        public void SetNotifications()
        {
            // Requires both the player's preference and the platform's notification permission;
            // otherwise nothing is scheduled.
            if (Game.PlayerManager.Instance.AreEventNotificationsEnabled() && UniLocalNotification.IsLocalNotificationPermitted())
            {
                // Tiempo restante del temporizador 0
                TimeSpan timeOne = Game.DataManager.Instance.GetEventTimer(0) - UnbiasedTime.Instance.Now();
                // Tiempo restante del temporizador 1
                TimeSpan timeTwo = Game.DataManager.Instance.GetEventTimer(1) - UnbiasedTime.Instance.Now();

                // Schedules one notification for whichever of timers 0 and 1 ends sooner, if that
                // event is not closed, and otherwise falls back to the other. With timeOne 3600 s
                // and timeTwo 1200 s, event 1 gets 1200 if open, else event 0 gets 3600.
                if (timeOne.TotalSeconds > timeTwo.TotalSeconds)
                {
                    if (!Game.PlayerManager.Instance.gameEvents[1].eventClose)
                    {
                        // The cast to int drops fractional seconds.
                        Game.DataManager.Instance.SetLocalNotificationForEvents(1, (int)timeTwo.TotalSeconds);
                    }
                    else if (!Game.PlayerManager.Instance.gameEvents[0].eventClose)
                    {
                        Game.DataManager.Instance.SetLocalNotificationForEvents(0, (int)timeOne.TotalSeconds);
                    }
                }
                else
                {
                    if (!Game.PlayerManager.Instance.gameEvents[0].eventClose)
                    {
                        Game.DataManager.Instance.SetLocalNotificationForEvents(0, (int)timeOne.TotalSeconds);
                    }
                    else if (!Game.PlayerManager.Instance.gameEvents[1].eventClose)
                    {
                        Game.DataManager.Instance.SetLocalNotificationForEvents(1, (int)timeTwo.TotalSeconds);
                    }
                }
            }
        }

        /// <summary>
        /// Método que se invoca cuando pulsa en el elemente de la campaña
        /// </summary>
        public void CampaignClicked()
        {
            AudioController.Play("soundbeep");

            // Campaign progress is saved before the preview opens.
            SaveLoadManager.SaveCampaign();
            MenuManager.instance.ShowCampaignPreview();
            MenuManager.instance.CameraArtifact();
        }

        public void VsBattle()
        {
            // Plays the beep and opens the versus preview.
            AudioController.Play("soundbeep");

            MenuManager.instance.ShowVSPreview();

            MenuManager.instance.CameraArtifact();
        }

        public void PlayerNameClicked()
        {
            // Opens the player profile panel.
            AudioController.Play("soundbeep");

            MenuManager.instance.CameraArtifact();
            MenuManager.instance.ShowPlayerProfile();
        }

        public void SettingsBtnClicked()
        {
            // Opens the settings menu.
            AudioController.Play("soundbeep");

            MenuManager.instance.CameraArtifact();
            MenuManager.instance.ShowMenuSettings();
        }
    }
}
