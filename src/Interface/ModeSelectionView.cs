/*
 * Drives the game-mode selection screen. InitModeSelectionView reads player progress from
 * PlayerManager and DataManager and uses it to toggle the blocked masks and shine effects, fill
 * the act and arena labels and progress bars, and set up the weekly event portraits and markers.
 * It then chooses one state for the redirect panel. That is either a button showing a rendered
 * reward model or default text with rotating tips, driven by the TipsLoop and WaitNextTip
 * coroutine pair. m_RedirectState records the choice so RedirectBtnPressed can route a tap, and
 * Update refreshes the weekly event countdown every frame.
 */
namespace Interface
{
    using Core;
    using Data;
    using Game;
    using Metrics;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;

    public class ModeSelectionView : MonoBehaviour
    {
        [Header("OFFLINE CAMPAIGN")]
        [SerializeField] private Text m_LblCurrentAct;
        [Header("ONLINE CAMPAIGN")]
        [SerializeField] private Text m_LblCurrentArena;
        [Header("Shines")]
        [SerializeField] private GameObject m_OnlineShine;
        [SerializeField] private GameObject m_VsShine;
        [SerializeField] private GameObject m_WeeklyEventShine;

        [Header("MODE MASKS")]
        [SerializeField] private GameObject m_OnlineModeBlocked;
        [SerializeField] private GameObject m_FriendModeBlocked;
        [SerializeField] private GameObject m_WeeklyEventBlocked;

        [Header("Mode Labels")]
        [SerializeField] private Text m_LblOfflineWord1;
        [SerializeField] private Text m_LblOfflineWord2;
        [SerializeField] private Text m_LblOnlineWord1;
        [SerializeField] private Text m_LblOnlineWord2;
        [SerializeField] private Text m_LblVsWord1;
        [SerializeField] private Text m_LblVsWord2;


        [Header("Specia Button")]
        [SerializeField] private GameObject m_DefaultInfo;
        [SerializeField] private Text m_DefaultTextNoButton;
        [SerializeField] private GameObject m_RedirectBtn;
        [SerializeField] private Text m_RedirectBtnSmallText;
        [SerializeField] private Text m_RedirectBtnBigText;
        [SerializeField] private RawImage m_RewardRender;
        [Header("Tips")]
        [SerializeField] private Text m_TipText;
        /// <summary>
        /// When true, SelectTheNextTip picks a random index and nudges it forward one step if it
        /// repeats the current tip; when false, tips cycle in list order.
        /// </summary>
        [SerializeField] private bool m_RandomTips;
        /// <summary>
        /// Chooses scaled or unscaled frame time for the tip fades; with false, fades keep running
        /// while Time.timeScale is zero.
        /// </summary>
        [SerializeField] private bool m_UseTimeScale;
        /// <summary>
        /// Entries are localization keys passed through Language.Get, not the displayed text.
        /// </summary>
        [SerializeField] private List<string> m_CacheTips;

        [Header("Ranked progress")]
        [SerializeField] private GameObject m_RankedProgressInfo;
        [SerializeField] private Text m_LblMinArena;
        [SerializeField] private Text m_LblMaxArena;
        [SerializeField] private Image m_ImgArenaBar;

        [Header("Campaign progess")]
        [SerializeField] private Text m_LblMission;
        [SerializeField] private Image m_ImgActBar;

        [Header("WeeklyEvent Stuff")]
        [SerializeField] private GameObject[] m_ImageMasks;
        [SerializeField] private GameObject[] m_NextBattleMarkers;
        [SerializeField] private GameObject[] m_DefeatedObjects;
        [SerializeField] private Image[] m_WeeklyEventEnemies;
        [SerializeField] private Text m_LblEventTime;


        /// <summary>
        /// Seconds a tip stays fully visible between its fade-in and fade-out.
        /// </summary>
        [SerializeField, Range(1, 60)] private float m_TimePerTip = 3;
        /// <summary>
        /// Alpha change per second during a fade: at 2, a full fade takes about half a second.
        /// </summary>
        [SerializeField, Range(0.5f, 5f)] private float m_FadeTipsSpeed = 2;
        /// <summary>
        /// Flipped by WaitNextTip before each TipsLoop pass. True means the next pass fades in;
        /// false means it fades out and swaps the tip. StopAllCoroutines does not reset it, so a
        /// restarted chain continues from the current phase.
        /// </summary>
        private bool m_IsTipFadeOut = false;
        private int m_CurrentTip;
        /// <summary>
        /// -1 means no direct action. 0 opens the crown shipment, 1 the cached ready crate and 2 a
        /// free capsule; any other value falls through to the crates menu.
        /// </summary>
        private int m_RedirectState = -1;
        /// <summary>
        /// Per-view copy of the reward image material, so setting _GrayscaleAmount does not touch
        /// other images using the original.
        /// </summary>
        private Material m_RenderMaterial;
        /// <summary>
        /// Only one reward model and its render texture exist at a time; each Render method
        /// destroys the previous pair before creating new ones.
        /// </summary>
        private CardRenderer m_CardRenderer;
        private RenderTexture m_RenderTexture;
        /// <summary>
        /// Cached only when the redirect state becomes 1. It keeps its old value otherwise and is
        /// read by OpenReadyCrate.
        /// </summary>
        private CrateBasicInfo m_CrateReady;
        private TimeSpan m_FreeCrateTime;
        private TimeSpan m_WeeklyEventRemaining;
        private string m_EventTimeFormatted;

        public bool useTimeScale { get { return m_UseTimeScale; } }
        public bool randomTips { get { return m_RandomTips; } }
        public float timePerTip { get { return m_TimePerTip; } }
        public float fadeTipsSpeed { get { return m_FadeTipsSpeed; } }

        /// <summary>
        /// Copies the material once at startup so all later material edits in this view stay local
        /// to m_RewardRender.
        /// </summary>
        void Awake()
        {
            m_RenderMaterial = Instantiate(m_RewardRender.material);
            m_RewardRender.material = m_RenderMaterial;
        }

        /// <summary>
        /// Each pass fades the tip in one direction, then starts WaitNextTip, which starts the next
        /// TipsLoop. The alternating chain runs until StopAllCoroutines. For example, at speed 2
        /// and 60 fps each frame moves alpha by about 0.033, so a fade takes about 30 frames.
        /// </summary>
        IEnumerator TipsLoop()
        {
            // With no text component the chain ends here and is never rescheduled.
            if (m_TipText == null)
                yield break;
            // Color is a struct, so the modified copy must be assigned back to the text every
            // frame for the fade to show.
            Color alpha = m_TipText.color;
            if (m_IsTipFadeOut)
            {
                while (alpha.a < 1)
                {
                    alpha.a += DeltaTime * m_FadeTipsSpeed;
                    m_TipText.color = alpha;
                    yield return null;
                }
                // Fully visible now; hold for m_TimePerTip seconds, then WaitNextTip flips the
                // phase so the next pass fades out.
                StartCoroutine(WaitNextTip(m_TimePerTip));
            }
            else
            {
                while (alpha.a > 0)
                {
                    alpha.a -= DeltaTime * m_FadeTipsSpeed;
                    m_TipText.color = alpha;
                    yield return null;
                }
                // The text is swapped while invisible, then a short 0.1 s pause precedes the
                // fade-in.
                SelectTheNextTip();
                StartCoroutine(WaitNextTip(0.1f));
            }
        }

        /// <summary>
        /// Shows the point range of the player's current sector. For sectors with points [100, 300,
        /// 600, 1000], sector 0 shows 0 to 100 and sector 2 shows 300 to 600. The last sector
        /// (index 3 here) has no next threshold, so the panel is hidden.
        /// </summary>
        private void RenderRankedProgess()
        {                       
            if (PlayerManager.Instance.campaignSector < DataManager.Instance.gameDatabase.sectors.Count - 1)
            {
                m_RankedProgressInfo.SetActive(true);
                int min, max;
                if (PlayerManager.Instance.campaignSector == 0)
                {
                    min = 0;
                    max = DataManager.Instance.gameDatabase.sectors[0].points;
                }
                else
                {
                    min = DataManager.Instance.gameDatabase.sectors[PlayerManager.Instance.campaignSector - 1].points;
                    max = DataManager.Instance.gameDatabase.sectors[PlayerManager.Instance.campaignSector].points;
                }

                m_LblMinArena.text = min.ToString();
                m_LblMaxArena.text = max.ToString();

                // Unity clamps fillAmount to 0..1, so the influence value is shown within that
                // range.
                m_ImgArenaBar.fillAmount = PlayerManager.Instance.GetSectorInfluence(false);               
            }
            else
            {
                m_RankedProgressInfo.SetActive(false);
            }
        }
        
        /// <summary>
        /// The bar fills in tenths of the unlocked mission index plus one. For example, mission 4
        /// gives 0.5 and mission 9 gives a full bar; higher values are clamped by fillAmount.
        /// </summary>
        private void RenderCampaignProgress()
        {
            m_LblMission.text = PlayerManager.Instance.maxUnlockedMission.ToString();
            m_ImgActBar.fillAmount = ((PlayerManager.Instance.maxUnlockedMission + 1) * 1f) * 0.1f;
        }

        /// <summary>
        /// Random example with 5 tips: current 3 and a roll of 3 becomes 4; current 4 and a roll of
        /// 4 wraps to 0. In order mode m_CurrentTip starts at 0, so the first tip shown is index 1.
        /// </summary>
        void SelectTheNextTip()
        {
            if (m_RandomTips)
            {
                int tmp = m_CurrentTip;
                m_CurrentTip = UnityEngine.Random.Range(0, m_CacheTips.Count);
                if (m_CurrentTip == tmp)
                    m_CurrentTip = (m_CurrentTip + 1) % m_CacheTips.Count;
                m_TipText.text = Language.Get(m_CacheTips[m_CurrentTip]);
            }
            else
            {
                m_CurrentTip = (m_CurrentTip + 1) % m_CacheTips.Count;
                m_TipText.text = Language.Get(m_CacheTips[m_CurrentTip]);
            }
        }

        /// <summary>
        /// Flips the phase before waiting so the TipsLoop started afterwards runs the opposite
        /// fade.
        /// </summary>
        IEnumerator WaitNextTip(float t)
        {
            m_IsTipFadeOut = !m_IsTipFadeOut;
            yield return new WaitForSeconds(t);
            StartCoroutine(TipsLoop());
        }

        /// <summary>
        /// Frame time used by the fades, switched by useTimeScale.
        /// </summary>
        float DeltaTime { get { return useTimeScale ? Time.deltaTime : Time.unscaledDeltaTime; } }

        /// <summary>
        /// Lights only the marker whose index equals the win count. Wins of 0 to 2 light one
        /// marker; 3 or more lights none. The marker array must hold at least three entries.
        /// </summary>
        private void SetStateNextBattleMarkers()
        {
            DisableBattleMarkers();
            for (int i = 0; i < 3; i++)
            {
                if (i == PlayerManager.Instance.weeklyEvent.wins)
                {
                    m_NextBattleMarkers[i].SetActive(true);
                }
                else
                {
                    m_NextBattleMarkers[i].SetActive(false);
                }
            }
        }

        private void DisableBattleMarkers()
        {
            for (int i = 0; i < 3; i++)
            {
                m_NextBattleMarkers[i].SetActive(false);
            }
        }

        /// <summary>
        /// Lights the first wins defeated markers. For example, wins 2 shows markers 0 and 1 and
        /// hides marker 2.
        /// </summary>
        private void SetStateDefeatMarkers()
        {
            DisableDefeatedMarkers();
            for (int i = 0; i < 3; i++)
            {
                if (i < PlayerManager.Instance.weeklyEvent.wins)
                {
                    m_DefeatedObjects[i].SetActive(true);
                }
                else
                {
                    m_DefeatedObjects[i].SetActive(false);
                }
            }
        }

        private void DisableDefeatedMarkers()
        {
            for (int i = 0; i < 3; i++)
            {
               m_DefeatedObjects[i].SetActive(false);
            }
        }


        /// <summary>
        /// Public entry point that rebuilds the whole screen from current player data.
        /// StopAllCoroutines runs just before UpdateStateRedirectButton, so any earlier tip chain
        /// is stopped before the redirect panel may start a new one. Swapping these two calls would
        /// kill the new chain.
        /// </summary>
        public void InitModeSelectionView()
        {
            m_OnlineModeBlocked.SetActive(CampaignOnlineBlocked());
            m_FriendModeBlocked.SetActive(FriendBattleBlocked());
            m_WeeklyEventBlocked.SetActive(WeeklyEventBlocked());

            m_OnlineShine.SetActive(!PlayerManager.Instance.inTutorial);
            m_VsShine.SetActive(!FriendBattleBlocked());
            m_WeeklyEventShine.SetActive(PlayerManager.Instance.WeeklyEventUnlocked());

            // Zero-padded display numbers: act index 0 shows "01" and index 11 shows "12"; the
            // arena label uses the same +1 offset.
            m_LblCurrentAct.text = (PlayerManager.Instance.maxUnlockedAct + 1).ToString("00");
            m_LblCurrentArena.text = (PlayerManager.Instance.campaignSector + 1).ToString("00");

            RenderRankedProgess();

            RenderCampaignProgress();

            // Weekly event portraits and masks are refreshed only when the event is unlocked;
            // otherwise only the markers are hidden.
            if (PlayerManager.Instance.WeeklyEventUnlocked())
            {
                RenderWeeklyEvent();
                SetStateNextBattleMarkers();
                SetStateDefeatMarkers();
            }
            else
            {
                DisableBattleMarkers();
                DisableDefeatedMarkers();
            }

            StopAllCoroutines();

            UpdateStateRedirectButton();
        }

        /// <summary>
        /// Expects weeklyEvent to be set and to hold at least three battles. Battles up to and
        /// including the current one (index &lt;= wins) are unmasked. For example, wins 1 reveals
        /// portraits 0 and 1 and masks portrait 2.
        /// </summary>
        private void RenderWeeklyEvent()
        {
             WeeklyEvent weeklyEvent = PlayerManager.Instance.weeklyEvent;
        
             for (int i = 0; i < 3; i++)
             {
                 WeeklyEventBattle battle = weeklyEvent.battles[i];
                 m_WeeklyEventEnemies[i].sprite = DataManager.Instance.GetCommanderPortrait(battle.factionId, battle.portraitId);
        
                 if (i <= weeklyEvent.wins)
                     m_ImageMasks[i].SetActive(false);
                 else
                     m_ImageMasks[i].SetActive(true);
             }
        }

        /// <summary>
        /// Chooses the redirect panel content by priority. Tutorial or no first crate shows default
        /// text with tips. Otherwise the checks run in this order: crown crate, ready crate,
        /// accumulated free crates, crate in progress, pending crate, then default tips. Only the
        /// first three set m_RedirectState, so taps in the last two cases open the crates menu.
        /// </summary>
        private void UpdateStateRedirectButton()
        {
            // Cleared first so a state from an earlier call is never reused when no collectable
            // branch matches.
            m_RedirectState = -1;

            if (PlayerManager.Instance.inTutorial)
            {
                m_DefaultInfo.SetActive(true);
                m_RedirectBtn.SetActive(false);
                m_DefaultTextNoButton.text = Language.Get("REDIRECT_BTN_DEFAULT1");
                // Emptied so the first fade-out pass shows nothing before the first tip is chosen.
                m_TipText.text = string.Empty;
                StartCoroutine(TipsLoop());
                return;
            }
            if (PlayerManager.Instance.firstCrate)
            {
                m_DefaultInfo.SetActive(false);
                m_RedirectBtn.SetActive(true);
                DateTime nextFreeCrate = DataManager.Instance.GetFreeCrateTimer();
                // Negative once the stored free crate time has passed.
                m_FreeCrateTime = nextFreeCrate - UnbiasedTime.Instance.Now();

                //Simulate the free crate each time the player back from battle
                if (m_FreeCrateTime.TotalSeconds < 0d && PlayerManager.Instance.accumulatedCrates < 2)
                {
                    // This first grant happens when the timer has run out below the cap, and
                    // restarts the stored timer so the crates view does not grant it again.
                    DataManager.Instance.ResetFreeCrateTimer();
                    // Grants one crate per elapsed free-crate period up to a cap of 2. For
                    // example, with a 4-hour period, 0 crates and a timer 9 hours overdue: the
                    // first grant makes 1 and leaves the next time 5 hours overdue. The loop
                    // grants again to 2 and stops at the cap.
                    PlayerManager.Instance.UpdateAccumulatedCrates(1);
                    nextFreeCrate = nextFreeCrate.AddHours(DataManager.Instance.gameDatabase.freeCratesTime);
                    m_FreeCrateTime = nextFreeCrate - UnbiasedTime.Instance.Now();
                    // Catches up further periods that also passed while the player was away,
                    // stopping as soon as the next time is in the future or the count reaches 2.
                    while (m_FreeCrateTime.TotalSeconds < 0d && PlayerManager.Instance.accumulatedCrates < 2)
                    {
                        nextFreeCrate = nextFreeCrate.AddHours(DataManager.Instance.gameDatabase.freeCratesTime);
                        PlayerManager.Instance.UpdateAccumulatedCrates(1);
                        m_FreeCrateTime = nextFreeCrate - UnbiasedTime.Instance.Now();
                    }
                }

                // A ready crown crate takes priority over every other reward.
                if (PlayerManager.Instance.IsCrownCrateReady())
                {
                    RenderContainer(0);
                    m_RedirectBtnSmallText.text = Language.Get("REDIRECT_BTN_DEFAULT_SMALL_TEXT5");
                    m_RedirectBtnBigText.text = Language.Get("REDIRECT_BTN_DEFAULT_BIG_TEXT4");
                    m_RedirectState = 0;
                }
                else if (PlayerManager.Instance.GetPendingCratesToCollect() > 0)
                {
                    // The crate type picks the model to render; the crate info is cached so a tap
                    // can open exactly this crate.
                    int crateReady = PlayerManager.Instance.GetTypeOfCrateReady();
                    m_CrateReady = PlayerManager.Instance.GetCrateReadyToBeOpen();
                    RenderCrate(crateReady);
                    m_RedirectBtnSmallText.text = Language.Get("REDIRECT_BTN_DEFAULT_SMALL_TEXT3");
                    m_RedirectBtnBigText.text = Language.Get("REDIRECT_BTN_DEFAULT_BIG_TEXT2");
                    m_RedirectState = 1;
                }
                else if (PlayerManager.Instance.accumulatedCrates > 0)
                {
                    // Capsule model 2 represents the accumulated free crates.
                    RenderCapsule(2);
                    m_RedirectBtnSmallText.text = Language.Get("REDIRECT_BTN_DEFAULT_SMALL_TEXT2");
                    m_RedirectBtnBigText.text = Language.Get("REDIRECT_BTN_DEFAULT_BIG_TEXT2");
                    m_RedirectState = 2;
                }
                else if (PlayerManager.Instance.GetPendingCratesProcessing() > 0)
                {
                    // No redirect state is set, so a tap here opens the crates menu.
                    int lastCrateOnProgress = PlayerManager.Instance.GetTypeOfProcessingCrate();
                    RenderCrate(lastCrateOnProgress);
                    m_RedirectBtnSmallText.text = Language.Get("REDIRECT_BTN_DEFAULT_SMALL_TEXT1");
                    m_RedirectBtnBigText.text = Language.Get("REDIRECT_BTN_DEFAULT_BIG_TEXT1");
                }
                else if (PlayerManager.Instance.GetPendingCratesToOpen() > 0)
                {
                    // Also leaves m_RedirectState at -1, so the button just opens the crates menu.
                    int lastCrateUnlocked = PlayerManager.Instance.GetTypeOfFirstPendingCrate();
        
                    RenderCrate(lastCrateUnlocked);
                    m_RedirectBtnSmallText.text = Language.Get("REDIRECT_BTN_DEFAULT_SMALL_TEXT4");
                    m_RedirectBtnBigText.text = Language.Get("REDIRECT_BTN_DEFAULT_BIG_TEXT3");
                }
                else
                {
                    // Nothing to collect or track: show default text and start the tip rotation.
                    m_DefaultInfo.SetActive(true);
                    m_RedirectBtn.SetActive(false);
                    m_DefaultTextNoButton.text = Language.Get("REDIRECT_BTN_DEFAULT4");
                    m_TipText.text = string.Empty;
                    StartCoroutine(TipsLoop());
                }
            }
            else
            {
                // Player without a first crate gets a different default message plus tips.
                m_DefaultInfo.SetActive(true);
                m_RedirectBtn.SetActive(false);                
                m_DefaultTextNoButton.text = Language.Get("REDIRECT_BTN_DEFAULT2");
                m_TipText.text = string.Empty;
                StartCoroutine(TipsLoop());
            }
        }

        /// <summary>
        /// Replaces the current reward model with a capsule rendered into a fresh 35×36 ARGB32
        /// texture with a 16-bit depth buffer. Point filtering keeps it pixelated when scaled. The
        /// model sits far from the menu at x base -7500, z = 100 × (id + 1). For example, capsule 2
        /// lands at (-7460, 5000, 300). The x bases differ between capsules, containers and crates,
        /// so their models stay apart.
        /// </summary>
        private void RenderCapsule(int capsuleId)
        {
            if (m_CardRenderer)
            {
                Destroy(m_CardRenderer.gameObject);
            }
        
            if (m_RenderTexture)
                Destroy(m_RenderTexture);
            RenderTexture rt = new RenderTexture(35, 36, 16,RenderTextureFormat.ARGB32);
            m_RenderTexture = rt;
            rt.Create();
            rt.filterMode = FilterMode.Point;
            m_RewardRender.texture = rt;

            m_CardRenderer = Instantiate(Utils.LoadCapsuleRender(capsuleId));
            m_CardRenderer.transform.position = Vector3.right * 20f * capsuleId + new Vector3(-7500f, 5000f, 100 * (capsuleId+1));
            // Parented under the shared renders object so models from the various views are
            // grouped there.
            m_CardRenderer.transform.parent = MenuManager.instance.renders.transform;
            m_CardRenderer.UpdateRenderer(rt);
            m_CardRenderer.ModifyCameraFOV(30.0f);
            // Sets grayscale to 0 on the view's own material copy, so the reward appears in full
            // colour.
            m_RenderMaterial.SetFloat("_GrayscaleAmount", 0f);
            m_CardRenderer.UpdateRenderer(rt);
        }
        
        /// <summary>
        /// Same teardown and render-texture setup as RenderCapsule, loading the non-animated
        /// container model at x base -5000 without changing the camera FOV.
        /// </summary>
        private void RenderContainer(int containerId)
        {
            if (m_CardRenderer)
            {
                Destroy(m_CardRenderer.gameObject);
            }
        
            if (m_RenderTexture)
                Destroy(m_RenderTexture);
            RenderTexture rt = new RenderTexture(35, 36, 16, RenderTextureFormat.ARGB32);
            m_RenderTexture = rt;
            rt.Create();
            rt.filterMode = FilterMode.Point;
            m_RewardRender.texture = rt;
        
            m_CardRenderer = Instantiate(Utils.LoadNoAnimContainerRender(containerId));
            m_CardRenderer.transform.position = Vector3.right * 20f * containerId + new Vector3(-5000f, 5000f, 100 * (containerId + 1));
            m_CardRenderer.transform.parent = MenuManager.instance.renders.transform;
            m_CardRenderer.UpdateRenderer(rt);
            m_RenderMaterial.SetFloat("_GrayscaleAmount", 0f);
            m_CardRenderer.UpdateRenderer(rt);
        }

        /// <summary>
        /// Same pattern for crates at x base -2500. For example, crate 1 is placed at (-2480, 5000,
        /// 200).
        /// </summary>
        private void RenderCrate(int crateId)
        {
            if (m_CardRenderer)
            {
                Destroy(m_CardRenderer.gameObject);
            }
        
            if (m_RenderTexture)
                Destroy(m_RenderTexture);
            RenderTexture rt = new RenderTexture(35, 36, 16, RenderTextureFormat.ARGB32);
            m_RenderTexture = rt;
            rt.Create();
            rt.filterMode = FilterMode.Point;
            m_RewardRender.texture = rt;
        
            m_CardRenderer = Instantiate(Utils.LoadNoAnimCratesRender(crateId));
            m_CardRenderer.transform.position = Vector3.right * 20f * crateId + new Vector3(-2500f, 5000f, 100 * (crateId + 1));
            m_CardRenderer.transform.parent = MenuManager.instance.renders.transform;
            m_CardRenderer.UpdateRenderer(rt);
            m_RenderMaterial.SetFloat("_GrayscaleAmount", 0f);
            m_CardRenderer.UpdateRenderer(rt);
        }


        /// <summary>
        /// Online campaign is locked only during the tutorial.
        /// </summary>
        private bool CampaignOnlineBlocked()
        {
            return PlayerManager.Instance.inTutorial;
        }

        /// <summary>
        /// Friend battles unlock from act 1 onward, or within act 0 once the unlocked mission index
        /// exceeds 6. For example, act 0 mission 6 stays blocked and mission 7 unlocks.
        /// </summary>
        private bool FriendBattleBlocked()
        {
            if (PlayerManager.Instance.maxUnlockedAct >= 1)
                return false;
            if (PlayerManager.Instance.maxUnlockedAct == 0 && PlayerManager.Instance.maxUnlockedMission > 6)
                return false;

            return true;
        }

        /// <summary>
        /// The mask shows when the event is locked, when no event data is loaded, or when the
        /// current event is completed.
        /// </summary>
        private bool WeeklyEventBlocked()
        {
            bool unlocked = PlayerManager.Instance.WeeklyEventUnlocked();
            if (unlocked)
            {
                if (PlayerManager.Instance.weeklyEvent != null)
                {
                    return PlayerManager.Instance.weeklyEvent.eventCompleted;
                }
                else
                {
                    Debug.Log("Weekly event null");
                    return true;
                }
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Button handlers share one pattern: a sound, the camera effect and an analytics event,
        /// then navigation to the chosen screen.
        /// </summary>
        public void CampaignBtnClicked()
        {
            AudioController.Play("soundbeep");
            MenuManager.instance.CameraArtifact();
            AnalyticsHelper.instance.LogEvent("ModeSelectionView", "CampaignBtnClicked", string.Empty, 0);
            GameModeView.instance.InitGameModeView(GameModeScreenType.ActSelection);
        }

        public void OnlineBtnClicked()
        {
            AudioController.Play("soundbeep");
            MenuManager.instance.CameraArtifact();
            AnalyticsHelper.instance.LogEvent("ModeSelectionView", "OnlineBtnClicked", string.Empty, 0);
            GameModeView.instance.InitGameModeView(GameModeScreenType.ArenaSelection);
        }

        public void FriendBtnClicked()
        {
            AudioController.Play("soundbeep");
            MenuManager.instance.CameraArtifact();
            AnalyticsHelper.instance.LogEvent("ModeSelectionView", "FriendBtnClicked", string.Empty, 0);
            MenuManager.instance.ShowVSPreview();
        }

        /// <summary>
        /// Blocked variants play the error sound and show a localized warning with a duration
        /// argument of 2 instead of navigating.
        /// </summary>
        public void OnlineBlockedBtnClicked()
        {
            AudioController.Play("errorBeep");
            MenuManager.instance.CameraArtifact();
            AnalyticsHelper.instance.LogEvent("ModeSelectionView", "OnlineBlockedBtnClicked", string.Empty, 0);
            MenuManager.instance.ShowWarningMessage(Language.Get("BLOCKED_MODE_ONLINE"), 2);
        }
        public void FriendBlockedBtnClicked()
        {
            AudioController.Play("errorBeep");
            MenuManager.instance.CameraArtifact();
            AnalyticsHelper.instance.LogEvent("ModeSelectionView", "FriendBlockedBtnClicked", string.Empty, 0);
            MenuManager.instance.ShowWarningMessage(Language.Get("BLOCKED_MODE_VS"), 2);
        }
        
        /// <summary>
        /// Routes the tap using the state chosen by the last UpdateStateRedirectButton; any
        /// unmatched state opens the crates menu.
        /// </summary>
        public void RedirectBtnPressed()
        {            
            AudioController.Play("soundbeep");
            MenuManager.instance.CameraArtifact();
            AnalyticsHelper.instance.LogEvent("ModeSelectionView", "RedirectBtnClicked", string.Empty, 0);
            switch (m_RedirectState)
            {
                case 0:
                    OpenPvpShipment();
                    break;
                case 1:
                    OpenReadyCrate();
                    break;
                case 2:
                    OpenFreeCapsule();
                    break;
                default:
                    MenuManager.instance.ShowCratesMenu();
                    break;
            }
        }

        /// <summary>
        /// Opens the crate cached when the state became 1 and logs its sector and type; a null
        /// cache only writes a debug log.
        /// </summary>
        private void OpenReadyCrate()
        {
            if (m_CrateReady != null)
            {
                AnalyticsHelper.instance.LogEvent("ModeSelectionView", "RedirectBtn", "PvPCrate" +"_" + m_CrateReady.crateSector +"_"+ m_CrateReady.crateType, 0);
                MenuManager.instance.OpenSlotCrate(m_CrateReady);
            }
            else
            {
                Debug.Log("Crate to be open is NULL");
            }
        }
        
        /// <summary>
        /// Takes one crate from the accumulated count before checking it.
        /// </summary>
        private void OpenFreeCapsule()
        {
            AnalyticsHelper.instance.LogEvent("ModeSelectionView", "RedirectBtn", "FreeCrate", 0);
            PlayerManager.Instance.UpdateAccumulatedCrates(-1);
            //Has the user reached his maximum amount of capsules? Then set the timer back and set a new remainder
            if (PlayerManager.Instance.accumulatedCrates == 1)
            {
                DataManager.Instance.ResetFreeCrateTimer();
                DataManager.Instance.SetLocalNotificationForCrates();
            }
            MenuManager.instance.ShowOpenCrate(CrateType.Capsule3, false);
        }
        
        /// <summary>
        /// Marks the crown reward as collected before opening the shipment view.
        /// </summary>
        private void OpenPvpShipment()
        {
            AnalyticsHelper.instance.LogEvent("ModeSelectionView", "RedirectBtn", "CargoShipment", 0);
            PlayerManager.Instance.CrownRewardCollected();
            MenuManager.instance.OpenCrownShipment();
        }

        /// <summary>
        /// One mask covers two cases, so the unlock check decides the message. Locked players see
        /// the arena requirement; for example, minArenaNeeded 4 builds a key ending in 5. All other
        /// cases show the completed message.
        /// </summary>
        public void WeeklyEventClosedBtnClicked()
        {
            AudioController.Play("errorBeep");
            MenuManager.instance.CameraArtifact();

            if (!PlayerManager.Instance.WeeklyEventUnlocked())
            {
                AnalyticsHelper.instance.LogEvent("ModeSelectionView", "WeeklyEventClosedBtnClicked", "WeeklyEventNotUnlocked", 0);
                MenuManager.instance.ShowWarningMessage(Language.Get("YOU MUST REACH ARENA " + (DataManager.Instance.gameDatabase.minArenaNeeded + 1)), 2.0f);
            }
            else
            {
                AnalyticsHelper.instance.LogEvent("ModeSelectionView", "WeeklyEventClosedBtnClicked", "WeeklyEventCompleted", 0);
                MenuManager.instance.ShowWarningMessage(Language.Get("WEEKLY EVENT COMPLETED. PLEASE WAIT UNTIL THE NEXT UNLOCK"), 2.0f);
            }
        }

        /// <summary>
        /// Opens the weekly event preview; reachable only while the event mask is hidden.
        /// </summary>
        public void WeeklyEventBtnClicked()
        {
            AudioController.Play("soundbeep");
            MenuManager.instance.CameraArtifact();
            AnalyticsHelper.instance.LogEvent("ModeSelectionView", "WeeklyEventBtnClicked", string.Empty, 0);
            MenuManager.instance.ShowWeeklyEventPreview();
        }


        /// <summary>
        /// Recomputes the remaining event time. While positive it reformats the label text. At zero
        /// or below it calls ResetWeeklyEvent on each such frame, and the label keeps the last
        /// formatted string.
        /// </summary>
        private void RefreshWeeklyEventTimer()
        {
            m_WeeklyEventRemaining = DataManager.Instance.weeklyEventTime - UnbiasedTime.Instance.Now();

            if (m_WeeklyEventRemaining.TotalSeconds > 0d)
            {
                m_EventTimeFormatted = Utils.FormatTimeString(m_WeeklyEventRemaining);
            }
            else
            {
                PlayerManager.Instance.ResetWeeklyEvent();
            }
        
            m_LblEventTime.text = m_EventTimeFormatted;
        }
        
        /// <summary>
        /// Runs every frame, so the weekly event countdown stays live even when nothing else on the
        /// screen changes.
        /// </summary>
        private void Update()
        {
            RefreshWeeklyEventTimer();
        }
    }
}
