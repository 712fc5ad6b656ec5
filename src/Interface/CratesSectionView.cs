/*
 * Drives the crates panel of a menu: four pending-crate slots, a free-crate counter capped at 2
 * that refills on a timer, a crown shipment that unlocks after enough crown victories and then
 * cools down, a three-part tutorial, and a daily-reward blink. InitCratesView builds the whole
 * panel, and RefreshCratesView rebuilds it without the gate and the tutorial. Update then polls
 * the timers each frame, granting free crates, ending the shipment cooldown, advancing the
 * tutorial and toggling the blink. Player counts and timers are read from the PlayerManager and
 * DataManager singletons and written back through them, with UnbiasedTime.Instance.Now() as the
 * clock for every countdown. The free crates and the shipment are each shown by instantiating a 3D
 * render prefab that draws into a RenderTexture shown on a RawImage.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Game;
using Data;
using Metrics;

namespace Interface
{
    /// <summary>
    /// A MonoBehaviour whose serialized references are wired in the editor; every method assumes
    /// they are set and that m_CrateSlots has at least four entries.
    /// </summary>
    public class CratesSectionView : MonoBehaviour
    {
        [Header("Crate Slots")]
        [SerializeField] private SlotCrateView[] m_CrateSlots;

        [Header("Free Crates")]
        [SerializeField] private RawImage m_CrateRender;
        [SerializeField] private Text m_LblColletTimer;
        [SerializeField] private Text m_LblFreeCrates;
        [SerializeField] private Text m_LblCapsuleHeader;
        [SerializeField] private Color m_ColorNotReady;
        [SerializeField] private Color m_ColorReady;
        [SerializeField] private GameObject m_ClockSprite;
        [SerializeField] private Text m_LblCollect;
        [SerializeField] private GameObject m_FreeCratesReady;

        [Header("Shipment crates")]
        [SerializeField] private Text m_LblCrowns;
        [SerializeField] private GameObject m_TextBck;
        [SerializeField] private Image m_CrownsBar;
        [SerializeField] private RawImage m_CargoRender;
        [SerializeField] private GameObject m_LblReady;
        [SerializeField] private GameObject m_IconClock;
        [SerializeField] private Text m_LblCrownsTime;
        [SerializeField] private GameObject m_ShipmentReady;

        [Header("Blocked")]
        [SerializeField] private GameObject m_Gate;

        [Header("Commander Leo")]
        [SerializeField] private CratesTutorial m_CratesTutorial;

        [Header("Blink DR")]
        [SerializeField] private GameObject m_DailyRewardBlink;

        private Material m_CrateMaterial;
        private Material m_CrateRenderMaterial;
        /// <summary>
        /// The live instance of the free-crate render prefab. It is destroyed and recreated on each
        /// RenderFreeCrates call, so only one exists at a time.
        /// </summary>
        private CrateRenderer m_CratesRenderers;
        /// <summary>
        /// Time left until the free-crate target. It goes negative once the target has passed,
        /// which is what triggers a grant.
        /// </summary>
        private TimeSpan m_FreeCrateTime;
        /// <summary>
        /// Keeps its last formatted value once the countdown expires, so the timer label shows the
        /// last positive time until a new countdown starts.
        /// </summary>
        private string m_EventTimeFormatted;

        private Material m_CargoMaterial;
        private Material m_CargoRenderMaterial;
        /// <summary>
        /// The live instance of the shipment render prefab, replaced on every RenderCargoCrate
        /// call.
        /// </summary>
        private CardRenderer m_CargoRenderers;
        private TimeSpan m_CargoTime;
        private string m_CargoTimeFormatted;

        #region Tutorial
        /// <summary>
        /// One flag per tutorial text: three substeps with three texts each. Index is text id plus
        /// 0, 3 or 6 for substeps 0, 1 and 2, so each text's analytics event is sent once.
        /// </summary>
        bool[] m_TutorialText = new bool[9];

        /// <summary>
        /// Which group of three tutorial texts is showing. It selects both the texts and the
        /// per-frame handler.
        /// </summary>
        int m_TutorialCrateSubStep = 0;
        /// <summary>
        /// True while the player still owes the crates tutorial. Together with m_ShowingTutorial it
        /// gates the tutorial processing in Update.
        /// </summary>
        bool m_ShowCrateTutorial;
        bool m_ShowingTutorial;
        /// <summary>
        /// Each marker flag makes the matching Show/Hide marker call run once, even though the
        /// substep handlers run every frame.
        /// </summary>
        bool m_ShowingCrateMarker;
        bool m_ShowingCratesMarker;
        bool m_ShowingFreeCratesMarker;
        bool m_ShowingShipmentMarker;
        /// <summary>
        /// Cached each frame by ProcessDailyReward. A positive value means the next daily reward is
        /// still in the future.
        /// </summary>
        TimeSpan m_DRTimeRemaining;
        /// <summary>
        /// Result of DetermineVisibilityClaimedMask for the current frame.
        /// </summary>
        bool m_State;
        #endregion

        /// <summary>
        /// Runs before any render call, so the grayscale change in RenderFreeCrates goes to this
        /// view's own material copy.
        /// </summary>
        private void Awake()
        {
            // Instantiate makes a copy of the material and assigns it back, so SetFloat on it
            // changes only this RawImage and not the material asset other graphics may share.
            m_CrateRenderMaterial = Instantiate(m_CrateRender.material);
            m_CrateRender.material = m_CrateRenderMaterial;
            m_CargoRenderMaterial = Instantiate(m_CargoRender.material);
            m_CargoRender.material = m_CargoRenderMaterial;
        }

        #region General
        /// <summary>
        /// Full panel build: slots, free-crate catch-up and render, shipment state, gate and
        /// tutorial. Only this path touches the gate and the tutorial; RefreshCratesView repeats
        /// the rest.
        /// </summary>
        public void InitCratesView()
        {
            // We empty the crate views
            for (int i = 0; i < 4; ++i)
            {
                // Clearing all four slots first leaves slots with no pending crate empty, instead
                // of showing a crate from a previous build.
                m_CrateSlots[i].InitSlotView(null);
            }

            //Init every Crate already in the pending slots
            if (PlayerManager.Instance.pendingCrates != null)
            {
                var pendingCratesCount = PlayerManager.Instance.pendingCrates.Count;
                for (int i = 0; i < pendingCratesCount; ++i)
                {
                    var crate = PlayerManager.Instance.pendingCrates[i];
                    // Slots are filled by the crate's own slot index, not by list order, so a
                    // crate stored in slot 3 lands in slot 3 even when it is first in the list.
                    m_CrateSlots[crate.crateSlot].InitSlotView(crate);
                }
            }

            // We retrieve the time remaining for the next free crate
            DateTime target = DataManager.Instance.GetFreeCrateTimer();

            // When the stored timer has already passed, grant the crates that came due while the
            // menu was closed. The first overdue period adds one crate while below 2. Each further full
            // period adds one more, but only while the count is below the cap of 2. For example,
            // with freeCratesTime 4 h and the timer 5 h past at 0 crates, the first crate is
            // granted and the target becomes 1 h past. The loop then grants a second crate and
            // stops at 2, leaving the target 3 h ahead.
            m_FreeCrateTime = target - UnbiasedTime.Instance.Now();
            // The catch-up runs only when below the cap. At 2 crates an expired timer is left as
            // is, because Update stops ticking the free-crate timer at the cap.
            if (m_FreeCrateTime.TotalSeconds < 0 && PlayerManager.Instance.accumulatedCrates < 2)
            {
                DataManager.Instance.ResetFreeCrateTimer();
                PlayerManager.Instance.UpdateAccumulatedCrates(1);
                target = target.AddHours(DataManager.Instance.gameDatabase.freeCratesTime);
                m_FreeCrateTime = target - UnbiasedTime.Instance.Now();
                // m_FreeCrateTime ends as the time to the locally advanced target, so the label
                // shows time to the next period on the original schedule.
                while (m_FreeCrateTime.TotalSeconds < 0 && PlayerManager.Instance.accumulatedCrates < 2)
                {
                    target = target.AddHours(DataManager.Instance.gameDatabase.freeCratesTime);
                    PlayerManager.Instance.UpdateAccumulatedCrates(1);
                    m_FreeCrateTime = target - UnbiasedTime.Instance.Now();
                }

            }

            // We show that remaining time for the next crate
            UpdateFreeCrateComponents();

            // We now Render all Free Crates available
            RenderFreeCrates();

            // We now check the data for the shipment
            SetCrownCratesState();

            // Gate logic
            if (PlayerManager.Instance.firstCrate)
            {
                //GATE OPEN
                m_Gate.SetActive(false);
            }
            else
            {
                //GATE CLOSE
                m_Gate.SetActive(true);
            }

            // Tutorial logic
            ResetTutorialVars();
            // The tutorial is checked only after the first crate has opened the gate, and after
            // ResetTutorialVars has cleared any earlier tutorial state.
            if (PlayerManager.Instance.firstCrate)
            {
                CheckIfWeMustShowCrateTutorial();
            }
        }

        /// <summary>
        /// Chooses one of three shipment displays. During cooldown it shows the wait timer. Below
        /// winsToShipment it shows crown progress. Otherwise it shows the ready label and mask. The
        /// ready mask is hidden first so only the ready branch turns it back on.
        /// </summary>
        private void SetCrownCratesState()
        {
            // Hide the ready label
            m_ShipmentReady.SetActive(false);

            // Cooldown takes priority over the victory count, so a player with enough victories
            // still sees the timer while cooling down.
            if (PlayerManager.Instance.crownCoolDown)
            {
                // Hide the crownCounters
                SetCargoProgressionState(false);
                //Show the wait time
                SetCargoWaitTimeState(true);
                // Hide shipment label
                m_LblReady.SetActive(false);
                // Start updateing cargo timer
                UpdateCargoTimerState();
            }
            else if (PlayerManager.Instance.crownVictories < DataManager.Instance.gameDatabase.winsToShipment)
            {
                // Show the crown progression
                SetCargoProgressionState(true);
                // Hide wait Time 
                SetCargoWaitTimeState(false);
                // Hide shipment label
                m_LblReady.SetActive(false);
                // Show the crown progression
                RenderShipmentProgression();
            }
            else
            {
                // Hide the crownCounters
                SetCargoProgressionState(false);
                // Hide the wait time
                SetCargoWaitTimeState(false);
                // Show the cargo ready text
                m_LblReady.SetActive(true);
                // Show the actual ready mask
                m_ShipmentReady.SetActive(true);
            }
            // Refresh cargo visual regardless of the shipment data states
            RenderCargoCrate();
        }

        /// <summary>
        /// Fills the crown label from GetCrownVictories and the bar from CrownCoefficient.
        /// fillAmount is a 0 to 1 fraction on a UI Image.
        /// </summary>
        private void RenderShipmentProgression()
        {
            m_LblCrowns.text = PlayerManager.Instance.GetCrownVictories();
            m_CrownsBar.fillAmount = PlayerManager.Instance.CrownCoefficient();
        }

        /// <summary>
        /// Rebuilds the free-crate render from scratch. It destroys the old instance, loads prefab
        /// 0, places it, parents it under the menu's render root, removes grayscale, shows one
        /// model per accumulated crate, and draws it into the shop RenderTexture.
        /// </summary>
        private void RenderFreeCrates()
        {
            // Default select the free crate
            int crateId = 0;

            // Destroy is deferred to the end of the frame, and the field is overwritten right
            // away, so the old and new instances briefly coexist.
            if (m_CratesRenderers != null)
                Destroy(m_CratesRenderers.gameObject);

            // We load the RenderTexture and assign it to the RawImage
            RenderTexture texture = BattlePreviewManager.instance.GetFreeCrateShop(crateId);
            m_CrateRender.texture = texture;

            // We load the Entity and save it in the instatiated GameObject
            m_CratesRenderers = Instantiate(LoadFreeCapsulesRender(crateId));

            // Place the rendered entity
            m_CratesRenderers.transform.position = Vector3.right * 20 + new Vector3(0, ((crateId + 1) * 1000), 200);
            // Parent it to renders
            m_CratesRenderers.transform.parent = MenuManager.instance.renders.transform;

            // Set the GrayScale to 0
            m_CrateRenderMaterial.SetFloat("_GrayscaleAmount", 0);

            // Models 0 and 1 stand for the two possible free crates. For example, with 1
            // accumulated crate, model 0 is enabled and model 1 disabled.
            for (int i = 0; i < 2; ++i)
            {
                if (i < PlayerManager.Instance.accumulatedCrates)
                    m_CratesRenderers.EnableCrate(i);
                else
                    m_CratesRenderers.DisableCrate(i);
            }

            // Render in the RenderTexture the entity
            m_CratesRenderers.UpdateRenderer(texture);
        }

        /// <summary>
        /// Shows or hides the crown label, bar and text background together. It also refreshes
        /// their values either way, so they are current whenever they are shown again.
        /// </summary>
        private void SetCargoProgressionState(bool visible)
        {
            m_LblCrowns.gameObject.SetActive(visible);
            m_CrownsBar.gameObject.SetActive(visible);
            m_TextBck.SetActive(visible);
            RenderShipmentProgression();
        }

        private void SetCargoWaitTimeState(bool visible)
        {
            m_IconClock.SetActive(visible);
            m_LblCrownsTime.gameObject.SetActive(visible);
        }

        /// <summary>
        /// Called every frame during the shipment cooldown. While time remains it writes the
        /// formatted remainder. Once the time has passed it resets the crown victories, deletes the
        /// stored timer and switches the display to progress.
        /// </summary>
        private void UpdateCargoTimerState()
        {
            m_CargoTime = DataManager.Instance.crownCrateTime - UnbiasedTime.Instance.Now();
            // crownCrateTime is an absolute target, so a positive difference means the cooldown is
            // still running.
            if (m_CargoTime.TotalSeconds > 0)
            {
                m_CargoTimeFormatted = Utils.FormatTimeString(m_CargoTime);
                m_LblCrownsTime.text = m_CargoTimeFormatted;
            }
            else
            {
                // The reset and timer deletion happen here inside the view, so the cooldown ends
                // the next time Update sees it expired while this panel is active.
                PlayerManager.Instance.ResetCrownVictories();
                DataManager.Instance.DeleteCrownCrateTimer();
                SetCargoProgressionState(true);
                SetCargoWaitTimeState(false);
                m_LblReady.SetActive(false);
            }
        }

        /// <summary>
        /// Loads the free-crate render prefab named by its id under Resources. Resources.Load
        /// returns null when no asset matches, and Instantiate then throws in RenderFreeCrates.
        /// </summary>
        public CrateRenderer LoadFreeCapsulesRender(int id)
        {
            var entity = Resources.Load<CrateRenderer>("Entities/Capsules/FreeRenders/" + id);

            return entity;
        }

        /// <summary>
        /// Same lookup as LoadFreeCapsulesRender, but for shipment container renders, typed as
        /// CardRenderer.
        /// </summary>
        private CardRenderer LoadContainerRender(int id)
        {
            CardRenderer entity = Resources.Load<CardRenderer>("Entities/Containers/Renders/" + id);

            return entity;
        }

        /// <summary>
        /// Mirrors RenderFreeCrates for the shipment. The texture is assigned before the old
        /// instance is destroyed. The new instance is placed at x 200, y 1000, z 200, while the
        /// free-crate one sits at x 20, y 1000, z 200 for id 0.
        /// </summary>
        private void RenderCargoCrate()
        {
            // Default select the Cargo Crate
            int cargoId = 0;

            // We load the RenderTexture and assign it to the RawImage
            RenderTexture texture = BattlePreviewManager.instance.GetEventCrateRender(cargoId);
            m_CargoRender.texture = texture;

            // We destroy any previously instantiated GameObject containing the render
            if (m_CargoRenderers != null)
                Destroy(m_CargoRenderers.gameObject);

            // We load the Entity and save it in the instatiated GameObject
            m_CargoRenderers = Instantiate(LoadContainerRender(cargoId));

            // Place the rendered entity
            m_CargoRenderers.transform.position = Vector3.right * 200 + new Vector3(0, 1000, 200);
            // Parent it to renders
            m_CargoRenderers.transform.parent = MenuManager.instance.renders.transform;

            // Render in the RenderTexture the entity
            m_CargoRenderers.UpdateRenderer(texture);
        }
        #endregion

        /// <summary>
        /// Per-frame polling for as long as this component is enabled. Each block runs
        /// independently, so the free-crate timer, the shipment cooldown, the tutorial and the
        /// daily-reward blink can all update in the same frame.
        /// </summary>
        private void Update()
        {
            // At the cap of 2 the free-crate timer is not read or advanced, and the labels keep
            // their last state.
            if (PlayerManager.Instance.accumulatedCrates < 2)
            {
                ProcessFreeCrateStuff();
            }

            // Only during cooldown. Once UpdateCargoTimerState ends it, this stops only if
            // crownCoolDown becomes false.
            if (PlayerManager.Instance.crownCoolDown)
            {
                UpdateCargoTimerState();
            }

            // Both flags are needed. m_ShowCrateTutorial says the tutorial is owed, and
            // m_ShowingTutorial says its popup is up. CrateTutorialCompleted clears both to stop
            // processing.
            if (m_ShowCrateTutorial && m_ShowingTutorial)
            {
                ProcessCrateTutorial();
            }

            // The daily-reward blink is driven only after the first crate, the same condition that
            // opens the gate.
            if (PlayerManager.Instance.firstCrate)
            {
                ProcessDailyReward();
            }
        }

        /// <summary>
        /// Returns true (claimed) when the next reward is still in the future. On a first start,
        /// where both the daily reward day and the consecutive weeks are 0, it returns false.
        /// </summary>
        private bool DetermineVisibilityClaimedMask(double totalseconds)
        {
            // Don't show claimed mask if it is first start of the game (dailyreward day/week are zero)
            if (PlayerManager.Instance.dailyRewardDay == 0 && PlayerManager.Instance.consecutiveWeeks == 0)
                return false;
            // A positive remaining time means the reward was already taken and the next one is
            // pending.
            if (totalseconds > 0)
                return true; //claimed
            return false; //unclaimed
        }

        /// <summary>
        /// Sets the blink from the daily-reward target. On a first start it is forced on. Otherwise
        /// it is on only while the target has passed by no more than dailyRewardDayDuration, which
        /// is compared against TotalSeconds and so is taken in seconds. For example, with 86400, a
        /// remaining time of -100 turns it on and -90000 turns it off.
        /// </summary>
        private void ProcessDailyReward()
        {
            m_DRTimeRemaining = DataManager.Instance.dailyRewardTime - UnbiasedTime.Instance.Now();
            // m_State is computed before the first-start check, so it is refreshed even on frames
            // that return early.
            m_State = DetermineVisibilityClaimedMask(m_DRTimeRemaining.TotalSeconds);
            // Show blink if it is first start of the game (dailyreward day/week are zero)
            if (PlayerManager.Instance.dailyRewardDay == 0 && PlayerManager.Instance.consecutiveWeeks == 0)
            {
                m_DailyRewardBlink.SetActive(true);
                return;
            }
            else
                m_DailyRewardBlink.SetActive(!m_State);
            // This chain runs after the SetActive(!m_State) above and overrides it in every case,
            // so the final blink state depends only on the remaining time.
            if (m_DRTimeRemaining.TotalSeconds > 0)
                m_DailyRewardBlink.SetActive(false);
            else if (m_DRTimeRemaining.TotalSeconds >= -DataManager.Instance.gameDatabase.dailyRewardDayDuration)
            {
                m_DailyRewardBlink.SetActive(true);
            }
            else
                m_DailyRewardBlink.SetActive(false);
        }

        /// <summary>
        /// Ticks the free-crate countdown. While time remains it formats the remainder. Once the
        /// time has passed it resets the stored timer, grants one crate, updates the models and
        /// badges, and saves. Unlike the catch-up loops it grants at most one crate per call.
        /// </summary>
        private void ProcessFreeCrateStuff()
        {
            // The target is re-read every frame, so a timer reset through DataManager elsewhere is
            // picked up on the next frame.
            m_FreeCrateTime = DataManager.Instance.GetFreeCrateTimer() - UnbiasedTime.Instance.Now();
            if (m_FreeCrateTime.TotalSeconds > 0)
            {
                // Only formatted while positive. On the expiry frame the label keeps the previous
                // frame's text.
                m_EventTimeFormatted = Utils.FormatTimeString(m_FreeCrateTime);
            }
            else
            {
                // The reset comes before the grant, so the next frame reads the new target instead
                // of granting again.
                DataManager.Instance.ResetFreeCrateTimer();

                PlayerManager.Instance.UpdateAccumulatedCrates(1);
                UpdateCratesVisualState();
                // This "x" text is replaced in the same call by UpdateFreeCrateComponents, which
                // writes the count over 2 form.
                m_LblFreeCrates.text = "x" + PlayerManager.Instance.accumulatedCrates.ToString();
                MenuManager.instance.RefreshShopBadges();

                SaveLoadManager.SaveAll();
            }

            // We always update the timer, even after the capsule is ready
            m_LblColletTimer.text = m_EventTimeFormatted;
            // Runs on every tick, not just on grants, so the counter color and the collect/clock
            // visibility follow the count each frame below the cap.
            UpdateFreeCrateComponents();
        }

        /// <summary>
        /// Same model toggle as the loop in RenderFreeCrates. It needs m_CratesRenderers to exist,
        /// so RenderFreeCrates must have run first.
        /// </summary>
        private void UpdateCratesVisualState()
        {
            for (int i = 0; i < 2; ++i)
            {
                if (i < PlayerManager.Instance.accumulatedCrates)
                    m_CratesRenderers.EnableCrate(i);
                else
                    m_CratesRenderers.DisableCrate(i);
            }
        }

        /// <summary>
        /// Sets the free-crate counter to the "n/2" form, green-or-not by color, and swaps between
        /// the collect prompt (count above 0) and the clock with timer (count 0).
        /// </summary>
        private void UpdateFreeCrateComponents()
        {
            int cratesReady = PlayerManager.Instance.accumulatedCrates;
            bool cratesAvailable = cratesReady > 0;

            m_LblFreeCrates.color = (cratesAvailable) ? m_ColorReady : m_ColorNotReady;
            // For example, 1 accumulated crate shows "1/2" in m_ColorReady, and 0 shows "0/2" in
            // m_ColorNotReady.
            m_LblFreeCrates.text = cratesReady + "/2";

            // Hide the clock and collect txt
            m_LblCollect.gameObject.SetActive(cratesAvailable);
            // The clock and timer show only at zero crates. With 1 crate the countdown keeps
            // running in Update but its label is hidden.
            m_ClockSprite.SetActive(!cratesAvailable);
            m_LblColletTimer.gameObject.SetActive(!cratesAvailable);

            if (cratesAvailable)
            {
                m_FreeCratesReady.SetActive(true);
            }
            else
            {
                m_FreeCratesReady.SetActive(false);
            }
        }

        #region UI Callbacks
        /// <summary>
        /// Button handler for the shipment. When IsCrownCrateReady is true it collects the reward
        /// and opens the shipment screen. Otherwise it plays an error and explains why.
        /// </summary>
        public void CrownCrateClicked()
        {
            // Readiness is decided by PlayerManager, not by the display state chosen in
            // SetCrownCratesState.
            if (PlayerManager.Instance.IsCrownCrateReady())
            {
                //SFX
                AudioController.Play("soundbeep");
                MenuManager.instance.CameraArtifact();

                //ANALYTIKS
                AnalyticsHelper.instance.LogEvent(GetType().Name, "OpenCrate", "CargoShipment", 0);

                // We reward the user for the crown victories
                PlayerManager.Instance.CrownRewardCollected();
                MenuManager.instance.OpenCrownShipment();
            }
            else
            {
                AudioController.Play("errorBeep");
                MenuManager.instance.CameraArtifact();

                // Picks the error text: one message while the cooldown runs, another when
                // victories are still short.
                if (PlayerManager.Instance.crownCoolDown)
                {
                    MenuManager.instance.ShowWarningMessage(Language.Get("SHIPMENT_ERROR_1"), 2);
                }
                else
                {
                    MenuManager.instance.ShowWarningMessage(Language.Get("SHIPMENT_ERROR_2"), 2);
                }
            }
        }

        /// <summary>
        /// Button handler for a free crate. It spends one accumulated crate and opens the crate
        /// screen, or shows an error at zero.
        /// </summary>
        public void OpenFreeCrate()
        {
            // The check keeps the count from going below zero through this path.
            if (PlayerManager.Instance.accumulatedCrates > 0)
            {
                AudioController.Play("soundbeep");
                MenuManager.instance.CameraArtifact();

                //ANALYTIKS
                AnalyticsHelper.instance.LogEvent(GetType().Name, "OpenCrate", "FreeCrate", 0);

                // Substract this pending crates
                PlayerManager.Instance.UpdateAccumulatedCrates(-1);
                // Models update right away. The "x" label set next is replaced by the "n/2" form
                // on the next Update tick, since the count is now below the cap.
                UpdateCratesVisualState();
                m_LblFreeCrates.text = "x" + PlayerManager.Instance.accumulatedCrates.ToString();
                // Equal to 1 only when opening from the full count of 2. At the cap the timer was
                // not ticking, so it is restarted here. Going from 1 to 0 leaves the running
                // countdown alone.
                if (PlayerManager.Instance.accumulatedCrates == 1)
                {
                    //Reset the crate Time once we start to disminish the amount of free crate
                    DataManager.Instance.ResetFreeCrateTimer();
                    DataManager.Instance.SetLocalNotificationForCrates();
                }
                // The free crate always opens as CrateType.Capsule3.
                MenuManager.instance.ShowOpenCrate(CrateType.Capsule3, false);
            }
            else
            {
                AudioController.Play("errorBeep");
                MenuManager.instance.CameraArtifact();
                MenuManager.instance.ShowWarningMessage(Language.Get("FREE_CAPSULE_ERROR"), 2);
            }
        }
        #endregion

        #region Refresh Crates
        /// <summary>
        /// Same slot fill, catch-up, free-crate render and shipment state as InitCratesView,
        /// without the gate toggle and tutorial reset. It suits refreshes where tutorial progress
        /// must be kept.
        /// </summary>
        public void RefreshCratesView()
        {
            // We empty the crate views
            for (int i = 0; i < 4; ++i)
            {
                m_CrateSlots[i].InitSlotView(null);
            }

            //Init every Crate already in the pending slots
            if (PlayerManager.Instance.pendingCrates != null)
            {
                var pendingCratesCount = PlayerManager.Instance.pendingCrates.Count;
                for (int i = 0; i < pendingCratesCount; ++i)
                {
                    var crate = PlayerManager.Instance.pendingCrates[i];
                    m_CrateSlots[crate.crateSlot].InitSlotView(crate);
                }
            }

            // We retrieve the time remaining for the next free crate
            DateTime target = DataManager.Instance.GetFreeCrateTimer();
            // Same rules as the catch-up in InitCratesView. Catching up here as well means crates
            // that came due while the panel was not updating are credited on refresh.
            m_FreeCrateTime = target - UnbiasedTime.Instance.Now();
            // Same catch-up as in InitCratesView: the first overdue period adds one crate while below 2, and
            // further periods add one each while below 2.
            if (m_FreeCrateTime.TotalSeconds < 0 && PlayerManager.Instance.accumulatedCrates < 2)
            {
                DataManager.Instance.ResetFreeCrateTimer();
                PlayerManager.Instance.UpdateAccumulatedCrates(1);
                target = target.AddHours(DataManager.Instance.gameDatabase.freeCratesTime);
                m_FreeCrateTime = target - UnbiasedTime.Instance.Now();
                while (m_FreeCrateTime.TotalSeconds < 0 && PlayerManager.Instance.accumulatedCrates < 2)
                {
                    target = target.AddHours(DataManager.Instance.gameDatabase.freeCratesTime);
                    PlayerManager.Instance.UpdateAccumulatedCrates(1);
                    m_FreeCrateTime = target - UnbiasedTime.Instance.Now();
                }

            }

            // We show that remaining time for the next crate
            UpdateFreeCrateComponents();

            // We now Render all Free Crates available
            RenderFreeCrates();

            // We now check the data for the shipment
            SetCrownCratesState();
        }
        #endregion

        #region Tutorial
        /// <summary>
        /// Clears every tutorial flag, the substep and the per-text metric flags, and hides the
        /// tutorial popup. It does not re-enable tab navigation.
        /// </summary>
        private void ResetTutorialVars()
        {
            m_ShowCrateTutorial = false;
            m_ShowingTutorial = false;
            m_ShowingCrateMarker = false;
            m_ShowingCratesMarker = false;
            m_ShowingFreeCratesMarker = false;
            m_ShowingShipmentMarker = false;
            m_TutorialCrateSubStep = 0;
            m_CratesTutorial.gameObject.SetActive(false);
            // Clearing these lets each tutorial text log its analytics event again in a new run.
            for (int i = 0; i < m_TutorialText.Length; i++)
            {
                m_TutorialText[i] = false;
            }
        }

        /// <summary>
        /// Returns three localized texts for the current substep. Substep 2 and any higher value
        /// share the last set.
        /// </summary>
        private string[] GetCratesTutorialTexts()
        {
            switch (m_TutorialCrateSubStep)
            {
                case 0:
                    return new string[] { Language.Get("TUT_CRA_0"), Language.Get("TUT_CRA_1"), Language.Get("TUT_CRA_2") };
                case 1:
                    return new string[] { Language.Get("TUT_CRA_3"), Language.Get("TUT_CRA_4"), Language.Get("TUT_CRA_5") };
                case 2:
                default:
                    return new string[] { Language.Get("TUT_CRA_6"), Language.Get("TUT_CRA_7"), Language.Get("TUT_CRA_8") };
            }
        }

        /// <summary>
        /// Starts the tutorial only when PlayerManager has not recorded it as completed.
        /// </summary>
        private void CheckIfWeMustShowCrateTutorial()
        {
            m_ShowCrateTutorial = !PlayerManager.Instance.completedCratesTutorial;
            if (m_ShowCrateTutorial)
                InitCrateTutorial();
        }

        /// <summary>
        /// Guarded by m_ShowingTutorial, so repeated calls do not reopen the popup or block
        /// navigation again.
        /// </summary>
        void InitCrateTutorial()
        {
            if (!m_ShowingTutorial)
            {
                m_CratesTutorial.gameObject.SetActive(true);
                m_CratesTutorial.Show(0, 1, GetCratesTutorialTexts(), Language.Get("INSTRUCTOR"));
                m_ShowingTutorial = true;
                // Tab navigation stays blocked until CrateTutorialCompleted re-enables it.
                MenuManager.instance.BlockTabNavigation();
            }
        }

        /// <summary>
        /// Advances to the next substep and reopens the popup with that substep's texts. The popup
        /// is deactivated and reactivated around the Show call.
        /// </summary>
        void NextSubStep()
        {

            m_ShowingTutorial = false;
            m_CratesTutorial.gameObject.SetActive(false);
            if (!m_ShowingTutorial)
            {
                // Incremented before GetCratesTutorialTexts, so the new texts match the new
                // substep.
                m_TutorialCrateSubStep++;
                m_CratesTutorial.gameObject.SetActive(true);
                m_CratesTutorial.Show(0, 1, GetCratesTutorialTexts(), Language.Get("INSTRUCTOR"));
                m_ShowingTutorial = true;
            }
        }

        /// <summary>
        /// Logs each tutorial text once per run. The flag index is text id plus the substep offset.
        /// For example, substep 1 at text 2 uses index 5 and logs "CRATES_SUBSTEP_1" with "TEXT_3".
        /// </summary>
        private void SendTutorialMetrics(int tutorialSubStep, int offset)
        {
            if (!m_TutorialText[tutorialSubStep + offset])
            {
                m_TutorialText[tutorialSubStep + offset] = true;
                // The event names use the current substep and a 1-based text number, independent
                // of the offset.
                AnalyticsHelper.instance.LogEvent("TUTORIAL", "CRATES_SUBSTEP_" + m_TutorialCrateSubStep, "TEXT_" + (tutorialSubStep + 1), 0);
            }
        }

        /// <summary>
        /// Ends the tutorial. Clearing both flags stops Update from processing it, navigation is
        /// re-enabled, and PlayerManager records completion so CheckIfWeMustShowCrateTutorial will
        /// skip it later.
        /// </summary>
        void CrateTutorialCompleted()
        {
            m_ShowingTutorial = false;
            m_ShowCrateTutorial = false;
            m_CratesTutorial.gameObject.SetActive(false);
            MenuManager.instance.EnableTabNavigation();
            PlayerManager.Instance.CratesTutorialCompleted();
        }

        #region Tutorial SubSteps
        /// <summary>
        /// Substep 0, driven each frame by the popup's currentTextId. Text 0 points at the crates,
        /// text 1 swaps to a single crate marker, and text 2 waits for the popup to start hiding
        /// before moving to substep 1.
        /// </summary>
        private void TutorialCrate0()
        {
            int tutorialCurrentStep = m_CratesTutorial.currentTextId;
            switch (tutorialCurrentStep)
            {
                case 0:
                    SendTutorialMetrics(tutorialCurrentStep, 0);
                    // The marker flag keeps ShowCratesMarker from being called on every frame this
                    // text stays up.
                    if (!m_ShowingCratesMarker)
                    {
                        m_ShowingCratesMarker = true;
                        m_CratesTutorial.ShowCratesMarker();
                    }
                    break;
                case 1:
                    SendTutorialMetrics(tutorialCurrentStep, 0);
                    if (!m_ShowingCrateMarker)
                    {
                        m_ShowingCrateMarker = true;
                        m_CratesTutorial.HideCratesMarker();
                        m_CratesTutorial.ShowCrateMarker();
                    }
                    break;
                case 2:
                default:
                    SendTutorialMetrics(tutorialCurrentStep, 0);
                    // Advancing only when hiding is set lets the player read the last text before
                    // the substep changes.
                    if (m_CratesTutorial.hiding)
                    {
                        m_CratesTutorial.HideCrateMarker();
                        NextSubStep();
                    }
                    break;
            }
        }

        /// <summary>
        /// Substep 1, with metric offset 3. Text 0 marks the free crates, text 1 swaps to the
        /// shipment marker, and at text 2 the popup hiding ends the tutorial.
        /// </summary>
        private void TutorialCrate1()
        {
            int tutorialCurrentStep = m_CratesTutorial.currentTextId;
            switch (tutorialCurrentStep)
            {
                case 0:
                    SendTutorialMetrics(tutorialCurrentStep, 3);
                    if (!m_ShowingFreeCratesMarker)
                    {
                        m_ShowingFreeCratesMarker = true;
                        m_CratesTutorial.ShowFreeCratesMarker();
                    }
                    break;
                case 1:
                    SendTutorialMetrics(tutorialCurrentStep, 3);
                    if (!m_ShowingShipmentMarker)
                    {
                        m_ShowingShipmentMarker = true;
                        m_CratesTutorial.HideFreeCratesMarker();
                        m_CratesTutorial.ShowShipmentMarker();
                    }
                    break;
                case 2:
                    SendTutorialMetrics(tutorialCurrentStep, 3);
                    // This substep finishes the tutorial directly, without calling NextSubStep.
                    if (m_CratesTutorial.hiding)
                    {
                        m_CratesTutorial.HideShipmentMarker();
                        CrateTutorialCompleted();
                    }
                    break;
            }
        }

        /// <summary>
        /// Substep 2 and above, with metric offset 6. It only logs texts and completes the tutorial
        /// once the popup hides on text 2; no markers are shown.
        /// </summary>
        private void TutorialCrate2()
        {
            int tutorialCurrentStep = m_CratesTutorial.currentTextId;
            switch (tutorialCurrentStep)
            {
                case 0:
                    SendTutorialMetrics(tutorialCurrentStep, 6);
                    break;
                case 1:
                    SendTutorialMetrics(tutorialCurrentStep, 6);
                    break;
                case 2:
                    SendTutorialMetrics(tutorialCurrentStep, 6);
                    if (m_CratesTutorial.hiding)
                        CrateTutorialCompleted();
                    break;
            }
        }
        #endregion

        /// <summary>
        /// Dispatches the per-frame tutorial handler for the current substep. Values above 2 fall
        /// through to the substep 2 handler, matching GetCratesTutorialTexts.
        /// </summary>
        private void ProcessCrateTutorial()
        {
            switch (m_TutorialCrateSubStep)
            {
                case 0:
                    TutorialCrate0();
                    break;
                case 1:
                    TutorialCrate1();
                    break;
                case 2:
                default:
                    TutorialCrate2();
                    break;
            }
        }

        #endregion

        /// <summary>
        /// Button handler that plays a sound, logs the click and opens the daily-reward popup.
        /// </summary>
        public void BtnDailyRewardPressed()
        {
            AudioController.Play("soundbeep"); //sound
            MenuManager.instance.CameraArtifact();
            AnalyticsHelper.instance.LogEvent(GetType().Name, "DailyReward", "BtnClicked", 0);
            MenuManager.instance.ShowDailyRewardPopUp();
        }
    }	// Class
}
