/*
 * Runs one battle scene from intro to exit. Awake loads the Database asset and seeds the countdown
 * and the card-fade tweens. Start applies the audio preferences, builds the camera tweens and
 * launches Loop. Loop runs five coroutines strictly in order: RoundStarting (opponent intro,
 * network start sync, camera move, greeting taunts); RoundInProgress (per-frame clock, boost and
 * sudden-death timing, tutorial narration steps) until IsGameOver; BattleEndSequence;
 * ShowBattleResult; and RoundEnding, which picks the result menu and starts a pixelate transition.
 * Star counts, m_SecondsLeft, m_ForcedGameEnd and the interaction and drag flags are shared by
 * these phases and by public methods such as IncrementStars and PauseGame.
 */
namespace Game {
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.SceneManagement;
    using UnityEngine.UI;
    using Prime31.ZestKit;
    using Core;
    using Data;
    using Metrics;
    using Interface;

    /// <summary>
    /// Other scripts reach this object through the base singleton's instance, as
    /// Core.PunSingleton&lt;GameManager&gt;.instance in BtnYesClickedRetryWarning shows. It also
    /// receives the Photon room-property callback overridden further down.
    /// </summary>
    public class GameManager : PunSingleton<GameManager> {

        #region Editor

        /// <summary>
        /// The game and background cameras are always handled as a pair. Both are placed at
        /// m_CameraStart, tweened to m_CameraEnd with the same ease and delay, and given the same
        /// field-of-view zoom when the battle ends.
        /// </summary>
        [SerializeField]
        private Camera m_GameCamera  = null;

        [SerializeField]
        private Camera m_BackgroundCamera = null;

        [SerializeField]
        private Vector3 m_CameraStart = Vector3.zero;

        [SerializeField]
        private Vector3 m_CameraEnd = Vector3.zero;

        [SerializeField]
        private EaseType m_CameraEaseIn = EaseType.Linear;

        /// <summary>
        /// RoundStarting overwrites this with 3 seconds in both of its branches, so the value set
        /// in the inspector never reaches the camera tweens.
        /// </summary>
        [SerializeField]
        private float m_CameraDelay = 0f;

        /// <summary>
        /// Base length of the intro camera move. RoundStarting adds m_NetworkDelay to it, so online
        /// clients can end up with a shorter or longer move than this.
        /// </summary>
        [SerializeField]
        private float m_CameraTime = 0f;

        [SerializeField]
        private Message m_MessagePrinter = null;

        [Header("Intro Stuff")]

        [SerializeField]
        private ComplexMessage m_AvatarPrinter = null;

        [SerializeField]
        private Text m_HumanName = null;

        [SerializeField]
        private Text m_CpuName = null;

        [SerializeField]
        private Image m_HumanPortrait = null;

        [SerializeField]
        private Image m_CpuPortrait = null;

        /// <summary>
        /// During the intro the human group slides along Vector3.back and the CPU group along
        /// Vector3.forward, each by m_IntroMoveDistance. Both slides use the same delay, time and
        /// ease.
        /// </summary>
        [SerializeField]
        private RectTransform m_HumanGroup = null;

        [SerializeField]
        private RectTransform m_CpuGroup = null;

        [SerializeField]
        private float m_IntroTime = 0f;

        [SerializeField]
        private float m_IntroMoveDelay = 0f;

        [SerializeField]
        private float m_IntroMoveTime = 0f;

        [SerializeField]
        private float m_IntroMoveDistance = 0f;

        [SerializeField]
        private EaseType m_IntroMoveEase = EaseType.Linear;
        
        [Header("Battle Result")]

        [SerializeField]
        private ComplexMessage m_BRResults = null;

        [SerializeField]
        private GameObject m_BREnemyWinner = null;

        [SerializeField]
        private GameObject m_BRPlayerWinner = null;

        [SerializeField]
        private Text m_BRHumanName = null;

        [SerializeField]
        private Text m_BRCpuName = null;

        [SerializeField]
        private Image m_BRHumanPortrait = null;

        [SerializeField]
        private Image m_BRCpuPortrait = null;

        [SerializeField]
        private StarFxController m_BRHumanStars = null;

        [SerializeField]
        private StarFxController m_BRCpuStars = null;

        /// <summary>
        /// Passed to Resources.Load in Awake, so the asset must be loadable by this name from a
        /// Resources folder, or Awake logs an error.
        /// </summary>
        [SerializeField]
        private string m_DatabaseName = "";

        [SerializeField]
        private GameObject m_GameOver = null;

        [SerializeField]
        private Text m_GameOverTitle = null;

        [SerializeField]
        private Text m_GameOverButtonText = null;

        /// <summary>
        /// Mirrors the opponent name in the HUD. RoundStarting sets it in the non-tutorial branch
        /// only.
        /// </summary>
        [SerializeField]
        private Text m_CpuHudGame = null;
        
        [Header("Pause Menu")]

        [SerializeField]
        private GameObject m_PauseMenu = null;
        
        [SerializeField]
        private GameObject m_PauseToAnim = null;

        [Header("Warning PopUp")]

        [SerializeField]
        private GameObject m_WarningPopUp = null;

        [SerializeField]
        private GameObject m_WarningToAnim = null;

        [Header("Internet Popup")]

        [SerializeField]
        private GameObject m_InternetPopup = null;

        [SerializeField]
        private GameObject m_InternetToAnim = null;

        [Header("Battle Result")]

        [SerializeField]
        private BattleResultManager m_BattleResult = null;

        [SerializeField]
        private GameObject m_RetryWarning = null;
        
        [Header("Shared")]

        [SerializeField, Range(0f, 1f)]
        private float m_GrayscaleAmount = 0.5f;

        [Header("Police")]

        [SerializeField]
        private float m_PoliceWarningTime = 0f;

        /// <summary>
        /// Card definition id looked up by SpawnPolice each time a police unit is deployed.
        /// </summary>
        [SerializeField]
        private int m_PoliceId = 0;

        [Header("Boost")]

        [SerializeField]
        private float m_BoostWarningTime = 0f;

        [Header("End Sequence")]

        [SerializeField]
        private int m_EndBigExplosionCount = 0;

        /// <summary>
        /// Seconds between removals in the end-sequence despawns, unless count times rate exceeds
        /// m_EndDestroyThreshold. In that case the whole batch is spread over the threshold instead
        /// (see BattleEndSequence).
        /// </summary>
        [SerializeField]
        private float m_EndDestroyRate = 0f;

        [SerializeField]
        private float m_EndDestroyThreshold = 0f;

        [Header("Result Panels")]

        [SerializeField]
        private GameObject m_ResultPopUps = null;

        [SerializeField]
        private GameObject m_VictoryPopUp = null;

        [SerializeField]
        private GameObject m_LosePopUp = null;

        [Header("Narrative PopUp")]

        [SerializeField]
        private NarrativeMessage m_Narrative = null;

        [SerializeField]
        private Image m_NarrativeAvatar = null;

        /// <summary>
        /// Its raycastTarget is switched off while the player must press and hold a card, and
        /// switched back on once the hold is detected.
        /// </summary>
        [SerializeField]
        private Image m_BlockingMask = null;

        [SerializeField]
        private Text m_NarrativeAvartarName = null;

        [SerializeField]
        private Text m_NarrativeText = null;

        [SerializeField]
        private float m_TutorialWarningTextTime = 0f;

        [Header("Tutorial Arrows")]

        [SerializeField]
        private HandAnimator m_HandAnim = null;

        [Header("Cards group")]

        [SerializeField]
        private CanvasGroup m_CardGroup = null;

        [SerializeField]
        private float m_EaseInCardsTime = 0f;

        [SerializeField]
        private float m_EaseInCardsDelay = 0f;

        [SerializeField]
        private EaseType m_EaseInCards = EaseType.Linear;

        [Header("Enemy Panel")]

        [SerializeField]
        private CanvasGroup m_EnemyPanelGroup = null;

        [SerializeField]
        private float m_EaseInEnemyPanelTime = 0f;

        [SerializeField]
        private float m_EaseInEnemyPanelDelay = 0f;

        [SerializeField]
        private EaseType m_EaseInEnemyPanel = EaseType.Linear;
        
        [Header("Stars Animations")]

        [SerializeField]
        private HullStarsAnimator m_PlayerStars = null;

        [SerializeField]
        private HullStarsAnimator m_EnemyStars = null;
        
        [SerializeField]
        private StarsPanel m_PlayerStarPanel = null;

        [SerializeField]
        private StarsPanel m_EnemyStarPanel = null;

        /// <summary>
        /// Rewritten by IncrementStars with the new count after each increment.
        /// </summary>
        [SerializeField]
        private Text m_LblPlayerStars = null;

        [SerializeField]
        private Text m_LblEnemyStars = null;

        /// <summary>
        /// Sampled with normalized time from 0 to 1 by both FOV coroutines, and scaled by their
        /// increment argument.
        /// </summary>
        [SerializeField]
        private AnimationCurve m_Ac = null;

        #endregion

        #region Variables

        /// <summary>
        /// Per-battle star counts. Awake zeroes them and IncrementStars raises them. They decide
        /// the win, draw or defeat outcome in ShowBattleResult and RoundEnding. NextBattle and the
        /// Escape debug key also set them to 3 directly.
        /// </summary>
        int m_CurrentGamePlayerStars;
        int m_CurrentGameEnemyStars;

        /// <summary>
        /// A single tween is reused for both fading the player cards in and fading them out. Awake
        /// builds it with recycling off, so prepareForReuse can restart it after it has completed.
        /// </summary>
        ITween<float> m_TweenIn;

        ITween<float> m_TweenEnemyPanel;

        /// <summary>
        /// Guards the deck fade-in so it starts once instead of every frame. RoundInProgress and
        /// the tutorial steps set it after showing the cards. ProcessTurretTutorial clears it again
        /// during its first five texts.
        /// </summary>
        bool m_ShowingDeck = false;

        /// <summary>
        /// Latches the final tutorial step, so the drag hint, the hand animation and the
        /// DESTROY_FRIGATE message are triggered only once after the narrative hides.
        /// </summary>
        bool m_ShowingLanerDrag = false;

        // Tutorial tick counter..
        int m_TutorialDeploys = 0;

        int m_Tutorial1Block = 0;

        /// <summary>
        /// One-shot guards for the five analytics events in ProcessTutorial1FirstBlock. They are
        /// exposed read-only through the tutorial1SubstepN properties.
        /// </summary>
        bool m_Tutorial1Substep1 = false;

        bool m_Tutorial1Substep2 = false;

        bool m_Tutorial1Substep3 = false;

        bool m_Tutorial1Substep4 = false;

        bool m_Tutorial1Substep5 = false;

        /// <summary>
        /// Latch the hand hint in ProcessTutorial1FirstBlock, so m_HandAnim.Show is called once per
        /// step and not on every frame the sheet stays finished.
        /// </summary>
        bool m_PressHoldCard1 = false;

        bool m_PressHoldCard2 = false;

        /// <summary>
        /// One slot per card position, 0 to 3. PressAndHold writes 1 into a slot; HoldAndPressed
        /// consumes the slots and ViewAtLeast counts them.
        /// </summary>
        int[] m_ViewedPopUp = new int[4];

        /// <summary>
        /// Picks which of the two narrative blocks missions 2 and 3 are in: 0 for the first block,
        /// 1 for the second. The intermission steps set it to 1 and the final drag steps set it
        /// back to 0.
        /// </summary>
        int m_ActualTutorialSubStep = 0;

        /// <summary>
        /// Sized 18 for narrative text ids 0 to 17 in ProcessNewTutorial; each slot makes that
        /// text's analytics event fire once.
        /// </summary>
        bool[] m_TutorialSubStep = new bool[18];

        /// <summary>
        /// Six one-shot analytics guards for text ids 0 to 5 in ProcessTurretTutorial.
        /// </summary>
        bool[] m_Tutorial2Step = new bool[6];

        /// <summary>
        /// Four latches, one per press-and-hold step in ProcessNewTutorial, so each hand hint is
        /// started once.
        /// </summary>
        bool[] m_PressHoldCard = new bool[4];

        /// <summary>
        /// Each array's length matches the texts its mission shows. There are 8 texts for mission
        /// 0. Mission 1 has 5. Mission 2 has 3 in its first block plus 6 in its second, for 9.
        /// Mission 3 has 5 plus 7, for 12. The second-block handlers offset their index by the
        /// first block's length.
        /// </summary>
        bool[] m_TutorialMission1 = new bool[8];

        bool[] m_TutorialMission2 = new bool[5];

        bool[] m_TutorialMission3 = new bool[9];

        bool[] m_TutorialMission4 = new bool[12];

        Database m_Database;

        /// <summary>
        /// Countdown in seconds. RoundInProgress lowers it only while m_UserInteraction is true.
        /// Refills are added with +=, so any overshoot below zero is carried into the next period.
        /// </summary>
        float m_SecondsLeft;

        float m_AuxTime;

        float m_WarningMessageTime;

        float m_OutlineTime;

        /// <summary>
        /// When false, ProcessTutorial opens the next narrative block on its next call. The
        /// intermission steps clear it to move from the first block to the second.
        /// </summary>
        bool m_ShowingNarrative = false;

        bool m_ShowingOutline = false;

        /// <summary>
        /// Index into m_Database.policeTimes. It is raised and clamped to the last entry on each
        /// police arrival.
        /// </summary>
        int m_PoliceIndex;

        bool m_PoliceWarned;

        /// <summary>
        /// Makes RoundEnding treat the battle as lost whatever the star counts are; RoundEnding
        /// clears it. Only the Escape debug key sets it.
        /// </summary>
        bool m_ForceDefeat = false;

        /// <summary>
        /// Ends RoundInProgress through IsGameOver. BattleEndSequence then skips the despawns and
        /// frigate explosions and just waits 3 seconds.
        /// </summary>
        bool m_ForcedGameEnd = false;

        /// <summary>
        /// Set once the last boost period runs out on a tie. From then on, the next star awarded in
        /// IncrementStars ends the game.
        /// </summary>
        bool m_SuddenDeath = false;

        /// <summary>
        /// Read once in Awake from PlayerManager; selects the ambush timer values in Awake and the
        /// winner rule in BattleEndSequence.
        /// </summary>
        bool m_AmbushMode = false;

        bool m_JumpWarned = false;

        /// <summary>
        /// Ambush countdown value at which PREPARING_JUMP is shown once; loaded in Awake from
        /// m_Database.ambushWarningTime.
        /// </summary>
        float m_JumpWarningTime = 0f;
        
        /// <summary>
        /// Index into m_Database.onLineBoostTimes for the current period. It starts at 0, and
        /// InBoostTime reports true from index 1 on.
        /// </summary>
        int m_BoostIndex;

        bool m_BoostWarned;

        /// <summary>
        /// Created in Start and configured and started in RoundStarting. OnDestroy stops only the
        /// main camera tween.
        /// </summary>
        ITween<Vector3> m_CameraTween = null;

        ITween<Vector3> m_CameraBackgroundTween = null;

        /// <summary>
        /// Counts police arrivals in OfflineModeRound. RoundStarting resets it, and other scripts
        /// read it through policeCall.
        /// </summary>
        int m_PoliceCall = 0;

        #endregion

        #region Readonly

        /// <summary>
        /// Null when Awake could not load the asset.
        /// </summary>
        public Database database {
            get { return m_Database; }
        }

        /// <summary>
        /// Writable from other scripts; a new value moves the point at which OnlineModeRound next
        /// refills the timer or ends the game.
        /// </summary>
        public float secondsLeft {
            get { return m_SecondsLeft; }
            set { m_SecondsLeft = value; }
        }

        public float grayscaleAmount {
            get { return m_GrayscaleAmount; }
        }

        public int endBigExplosionCount {
            get { return m_EndBigExplosionCount; }
        }

        public float endDestroyRate {
            get { return m_EndDestroyRate; }
        }

        public float endDestroyThreshold {
            get { return m_EndDestroyThreshold; }
        }

        public int policeCall {
            get { return m_PoliceCall; }
        }

        /// <summary>
        /// Seconds of play counted only while m_UserInteraction is true. BtnYesClickedRetryWarning
        /// logs it as timing after truncating it to a long.
        /// </summary>
        public float totalTime {
            get { return m_TotalTime; }
        }

        /// <summary>
        /// True once the player may act. RoundInProgress and the tutorial steps set it, and
        /// BattleEndSequence and RoundEnding clear it.
        /// </summary>
        public bool userInteraction {
            get { return m_UserInteraction; }
        }

        public NarrativeMessage narrative {
            get { return m_Narrative; }
        }

        public int tutorialDeploys {
            get { return m_TutorialDeploys; }
        }

        public bool tutorial1Substep1 {
            get { return m_Tutorial1Substep1; }
        }

        public bool tutorial1Substep2 {
            get { return m_Tutorial1Substep2; }
        }

        public bool tutorial1Substep3 {
            get { return m_Tutorial1Substep3; }
        }

        public bool tutorial1Substep4 {
            get { return m_Tutorial1Substep4; }
        }

        public bool tutorial1Substep5 {
            get { return m_Tutorial1Substep5; }
        }

        public Image humanPortrait {
            get { return m_HumanPortrait; }
        }

        public Image cpuPortrait {
            get { return m_CpuPortrait; }
        }
        /// <summary>
        /// True only when RoundStarting queued a greeting taunt for a FakeOnLine opponent; Awake
        /// resets it.
        /// </summary>
        public bool cpuGreeting
        {
            get { return m_CpuGreeting; }
        }

        #endregion

        #region Monobehaviours

        /// <summary>
        /// Runs before Start, so the database, the mode flags, the first countdown value and the
        /// two fade tweens are ready before Loop begins.
        /// </summary>
        protected override void Awake() {
            base.Awake();
            ZestKit.enableBabysitter = true;
            ZestKit.removeAllTweensOnLevelLoad = true;
            ZestKit instance = ZestKit.instance;
			// Check database..
			m_Database = Resources.Load<Database> (m_DatabaseName);
			// A missing asset is only reported to the console; Awake carries on to the mode setup
			// below, which reads timing values from m_Database.
			if (!m_Database) {
				Debug.LogError ("Database asset `" + m_DatabaseName + "` not found!");
			}

            // Reset condiitons..
            m_ForceDefeat = false;

            m_SuddenDeath = false;
			m_CpuGreeting = false;

            // The ambush flag is fixed for the whole battle here; nothing later in this class
            // changes it.
            m_AmbushMode = PlayerManager.Instance.PlayingHardEvent();

			// Both counts start at zero, which ShowStarPanel relies on when it shows the next star
			// as count plus one.
			m_CurrentGameEnemyStars = m_CurrentGamePlayerStars = 0;

            // In ambush mode the countdown is the ambush time. Otherwise it is the first boost
            // period, read at index 0 because m_BoostIndex is still at its default on a new scene.
            // For example, boost times {120, 60, 60} start the round with 120 seconds.
            if (m_AmbushMode) {

                m_SecondsLeft = m_Database.ambushTime;

                m_JumpWarningTime = m_Database.ambushWarningTime;

            } else {

                m_ForcedGameEnd = false;

                m_SecondsLeft = m_Database.onLineBoostTimes[m_BoostIndex];
            
            }
            // Starts both groups invisible, so the tweens created next fade from 0. The tweens are
            // not started here; ShowCards and ShowEnemyPanel start them later.
            ResetCardGroupAlpha();
            m_TweenIn = m_CardGroup.ZKalphaTo(1, m_EaseInCardsTime).setRecycleTween(false);
            m_TweenEnemyPanel = m_EnemyPanelGroup.ZKalphaTo(1, m_EaseInEnemyPanelTime).setRecycleTween(false);

            m_ShowingDeck = false;
        }

        /// <summary>
        /// Called only from Awake; the later fades always start from whatever alpha the groups have
        /// at that moment.
        /// </summary>
        void ResetCardGroupAlpha() {
            m_CardGroup.alpha = 0;
            m_EnemyPanelGroup.alpha = 0;
        }

        /// <summary>
        /// Fades the player's cards to full alpha over time seconds after delay. The fade starts
        /// from the current alpha, so an interrupted fade continues without a jump; at alpha 0.4 it
        /// runs from 0.4 to 1 over the full time. When cardToShow is not -1, that card's marker is
        /// switched on once the fade completes.
        /// </summary>
        public void ShowCards(float time, float delay, int cardToShow = -1) {
            if (m_TweenIn != null) {
                // Stops the running fade first, so the reused tween can be set up again without
                // two runs competing.
                m_TweenIn.stop(true, false);
            }
            m_TweenIn.prepareForReuse(m_CardGroup.alpha, 1, time);
            m_TweenIn.setDelay(delay);
            m_TweenIn.setEaseType(m_EaseInCards);

            // Set the completion handler..
            m_TweenIn.setCompletionHandler((t)=>{
                // The default of -1 means no marker. The tutorial steps pass 0 to 3 to point at
                // the card they are explaining.
                if (cardToShow != -1) {
                    m_Narrative.SetCardMarker(cardToShow, true);
                }
            });

            m_TweenIn.start();
        }

        /// <summary>
        /// Reuses m_TweenIn with a target of 0. No completion handler is set here, so any handler
        /// attached by the last ShowCards call stays on the reused tween.
        /// </summary>
        public void HidePlayerPanel(float time, float delay) {
            if (m_TweenIn != null) {
                m_TweenIn.stop(true, false);
            }
            m_TweenIn.prepareForReuse(m_CardGroup.alpha, 0, time);
            m_TweenIn.setDelay(delay);
            m_TweenIn.setEaseType(m_EaseInCards);
            m_TweenIn.start();
        }

        /// <summary>
        /// Same pattern as ShowCards for the enemy panel, with no completion handler.
        /// HideEnemyPanel is the same again with a target of 0.
        /// </summary>
        public void ShowEnemyPanel(float time, float delay) {
            if (m_TweenEnemyPanel != null) {
                m_TweenEnemyPanel.stop(true, false);
            }
            m_TweenEnemyPanel.prepareForReuse(m_EnemyPanelGroup.alpha, 1, time);
            m_TweenEnemyPanel.setDelay(delay);
            m_TweenEnemyPanel.setEaseType(m_EaseInEnemyPanel);
            m_TweenEnemyPanel.start();
        }

        public void HideEnemyPanel(float time, float delay) {
            if (m_TweenEnemyPanel != null) {
                m_TweenEnemyPanel.stop(true, false);
            }
            m_TweenEnemyPanel.prepareForReuse(m_EnemyPanelGroup.alpha, 0, time);
            m_TweenEnemyPanel.setDelay(delay);
            m_TweenEnemyPanel.setEaseType(m_EaseInEnemyPanel);
            m_TweenEnemyPanel.start();
        }

        /// <summary>
        /// True once at least one boost refill has happened in OnlineModeRound, that is, when
        /// m_BoostIndex is 1 or more.
        /// </summary>
        public bool InBoostTime() {
            
            if (m_BoostIndex >= 1) return true;

            return false;
        }

		/// <summary>
		/// Stops the main camera tween before the base teardown; the background camera tween is
		/// left as it is.
		/// </summary>
		protected override void OnDestroy () {
            if (m_CameraTween != null) {
                m_CameraTween.stop(true, false);
            }
			base.OnDestroy ();
		}

        /// <summary>
        /// Reads the audio profiles, prepares the camera tweens and explosion prefabs, and then
        /// starts Loop, which must come last because the round coroutines use all of these.
        /// </summary>
        public void Start() {
            int profileMusic, profileFx;
            // Both profiles default to 1 when the key is missing, which means music on and sound
            // not muted. Any other stored value flips them; for example, MusicProfile 0 turns
            // music off.
            profileMusic = profileFx = 1;
            if (PlayerPrefs.HasKey("MusicProfile")) profileMusic = PlayerPrefs.GetInt("MusicProfile");
            if (PlayerPrefs.HasKey("FxProfile")) profileFx = PlayerPrefs.GetInt("FxProfile");
            AudioController.Instance.musicEnabled = (profileMusic==1)?true:false;
            AudioController.Instance.soundMuted = (profileFx==1)?false:true;
            // Both tweens target m_CameraEnd and are only created here. RoundStarting places the
            // cameras at the start position, reconfigures the tweens with prepareForReuse and
            // starts them.
            m_CameraTween = m_GameCamera.transform.ZKpositionTo(m_CameraEnd, m_CameraTime);
            m_CameraBackgroundTween = m_BackgroundCamera.transform.ZKpositionTo(m_CameraEnd, m_CameraTime);
            // Saves the current tutorial stage under the "tutorial" preference key whenever a
            // tutorial battle begins.
            if (BattleManager.tutorial) {
                PlayerPrefs.SetInt("tutorial", BattleManager.tutorialStage);
            }
            // The scene starts with the versus intro visible and the instructor narrative hidden;
            // ProcessTutorial swaps the two when tutorial narration begins.
            m_Narrative.gameObject.SetActive(false);
            m_AvatarPrinter.gameObject.SetActive(true);

            // Load explosions prefabs..
            m_Explosions = Resources.LoadAll<GameObject>("Explosions/Frigate");
            // The explosion prefabs loaded just above are indexed by position. The last two
            // entries are the finale pieces in BattleEndSequence; the random small explosions are
            // drawn from the others.
            ResetTutorialVars();
            StartCoroutine(Loop());
        }
        /// <summary>
        /// Clears only the four per-mission analytics arrays and the block selector.
        /// m_TutorialSubStep, m_Tutorial2Step and m_PressHoldCard keep their field initial values,
        /// which a fresh scene load provides.
        /// </summary>
        void ResetTutorialVars() {
            m_ActualTutorialSubStep = 0;
            for (int i = 0; i < m_TutorialMission1.Length; ++i) m_TutorialMission1[i] = false;
            for (int i = 0; i < m_TutorialMission2.Length; ++i) m_TutorialMission2[i] = false;
            for (int i = 0; i < m_TutorialMission3.Length; ++i) m_TutorialMission3[i] = false;
            for (int i = 0; i < m_TutorialMission4.Length; ++i) m_TutorialMission4[i] = false;
        }
        /// <summary>
        /// Plays a random small explosion at the given player's frigate, sometimes queues an
        /// opponent taunt in FakeOnLine campaign games, and then animates star starId on the
        /// matching hull-star display.
        /// </summary>
        public void ShowStarAnimation(Data.PlayerType player, int starId) {
            var start = GameArea.instance.GetFrigate(player).transform.position;
            // Each burst lands up to 3 units left or right of the frigate and 2 units above it.
            var offset = new Vector3(Random.Range(-3f, 3f), 2f, 0f);
            // The integer Random.Range excludes its upper bound, so the last two prefabs are never
            // picked. With 10 prefabs the pick falls on 0 to 7, leaving 8 and 9 for the finale.
            var prefab = m_Explosions[Random.Range(0, m_Explosions.Length - 2)];
            Instantiate(prefab, start + offset, Quaternion.identity);
            AudioController.Play("explosion");
            switch (player) {
                case Data.PlayerType.Cpu:
                    if (PlayerManager.Instance.gameMode == Data.GameMode.OnlineCampaign) {
                        if (PlayerManager.Instance.playingGameType == Data.GameType.FakeOnLine) {
                            // Half the time a taunt is queued. Taunt 5 is used when the second
                            // roll is above 0.75, otherwise taunt 4; both are passed 0.25 and 1.25
                            // as their timing arguments.
                            if (Random.value <= 0.5f) {
                                int tauntStarRandom = 4;
                                float randomTaunt = Random.value;
                                if (randomTaunt > 0.75f) tauntStarRandom = 5;
                                GameArea.instance.FakeOnlineTaunt(tauntStarRandom, 0.25f, 1.25f);
                            }                                
                        }
                    }
                    
                    m_EnemyStars.Show(starId);
                break;
                case Data.PlayerType.Human:
                    if (PlayerManager.Instance.gameMode == Data.GameMode.OnlineCampaign) {
                        if (PlayerManager.Instance.playingGameType == Data.GameType.FakeOnLine) {
                            // Half the time a taunt is queued. A roll up to 0.33 picks taunt 2, a
                            // roll above 0.33 up to 0.66 picks 3, and a higher roll picks 6. For
                            // example, 0.5 gives 3.
                            if (Random.value <= 0.5f) {
                                int tauntStarRandom = 2;
                                float randomTaunt = Random.value;
                                if (randomTaunt > 0.33f && randomTaunt <= 0.66f) tauntStarRandom = 3;
                                else if (randomTaunt > 0.66f && randomTaunt <= 1f) tauntStarRandom = 6;
                                else tauntStarRandom = 2;
                                GameArea.instance.FakeOnlineTaunt(tauntStarRandom, 0.25f, 1.25f);
                            }
                        }
                    }
                    m_PlayerStars.Show(starId);                    
                break;
            }
        }

        /// <summary>
        /// Shows the star that is about to be earned, that is, the current count plus one. With 1
        /// enemy star, the enemy panel is asked to show 2.
        /// </summary>
        public void ShowStarPanel(Data.PlayerType player) {
            switch (player) {
                case Data.PlayerType.Cpu:
                    m_EnemyStarPanel.Show(m_CurrentGameEnemyStars+1, false);
                break;
                case Data.PlayerType.Human:
                    m_PlayerStarPanel.Show(m_CurrentGamePlayerStars + 1, false);
                break;
            }
        }

        /// <summary>
        /// Adds a star to one side and refreshes its label. In sudden death any new star sets
        /// m_ForcedGameEnd, so IsGameOver ends the round on the next RoundInProgress frame.
        /// </summary>
        public void IncrementStars(Data.PlayerType player) {
            switch (player) {
                case Data.PlayerType.Cpu:
                    m_CurrentGameEnemyStars++;
                    m_LblEnemyStars.text = m_CurrentGameEnemyStars.ToString();
                break;
                case Data.PlayerType.Human:
                    m_CurrentGamePlayerStars++;
                    m_LblPlayerStars.text = m_CurrentGamePlayerStars.ToString();
                break;
            }
            if (m_SuddenDeath) {
                m_ForcedGameEnd=true;
            }
        }

		/// <summary>
		/// Restores timeScale to 1 before reloading the Game scene, because this can be reached
		/// from the paused state that PauseGame sets. It also resets the analytics start time.
		/// </summary>
		public void RestartGame() {
            AnalyticsHelper.instance.initTime = Time.time;
			Time.timeScale = 1;
			SceneManager.LoadScene("Game");
		}

        /// <summary>
        /// Outside the tutorial dragging is always allowed. Inside it, dragging follows
        /// m_PlayerCanDrag, which the tutorial steps open only at their final drag step.
        /// </summary>
        public bool PlayerCanDragCard() {
            if (PlayerManager.Instance.inTutorial) {
                return m_PlayerCanDrag;
            }
            return true;
        }

        /// <summary>
        /// Marks card position type as viewed. Only indices 0 to 3 fit m_ViewedPopUp; any other
        /// value throws.
        /// </summary>
        public void PressAndHold(int type) {
            m_ViewedPopUp[type] = 1;
        }

        /// <summary>
        /// Counts the viewed slots without clearing them, so successive checks accumulate. For
        /// example, after presses on positions 0 and 2, ViewAtLeast(2) is true.
        /// </summary>
        public bool ViewAtLeast(int nDifferents) {
            int v = 0;
            for (int i = 0; i < 4; i++) {
                if (m_ViewedPopUp[i] == 1) {
                    v++;
                }
            }
            if (v>=nDifferents) return true;
            return false;
        }

        /// <summary>
        /// Succeeds only if that exact position was pressed, and on success clears all four slots.
        /// One press therefore satisfies a single check and cannot carry into the next step.
        /// </summary>
        public bool HoldAndPressed(int cardAtPosition) {
            if (m_ViewedPopUp[cardAtPosition] == 1) {
                for (int i = 0; i < 4; i++ ) m_ViewedPopUp[i] = 0;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Counts the player's tutorial deploys and stops the hand hint. On the first deploy of
        /// tutorial battle 0, the CPU answers in another lane after 3 seconds. On the second
        /// deploy, DESTROY_FRIGATE is shown.
        /// </summary>
        public void IncrementTutorialDeploy(float lastLane) {
            m_TutorialDeploys++;
            m_HandAnim.ForceStop();
            // If the player is deploying at first tutorial, then another lane..
            if (PlayerManager.Instance.tutorialBattle == 0 && m_TutorialDeploys == 1) {
                // Maps lane 1 to 3, lane 2 to 1 and lane 3 to 2. For lane 2: (2 + 1) % 3 = 0, and
                // 0 + 1 = 1. The CPU lane therefore always differs from the player's for lanes 1
                // to 3.
                var randomLane = ((lastLane + 1f ) % 3f) + 1f;
                StartCoroutine(AfterDelayInLane(3f, randomLane));
            }
            if (m_TutorialDeploys == 2) { 
                ShowMessage(Language.Get("DESTROY_FRIGATE"), 1f, 0f);
            }
        }

        /// <summary>
        /// Waits, then has the CPU controller deploy at the given lane; IncrementTutorialDeploy
        /// runs it as a coroutine.
        /// </summary>
        IEnumerator AfterDelayInLane(float delay, float lane) {
            yield return new WaitForSeconds(delay);
            AI.CpuController.instance.DeployAtLane(lane);
        }

        /// <summary>
        /// Chronometer for the round; reset in RoundStarting and advanced in RoundInProgress only
        /// while the player can act.
        /// </summary>
        private float m_TotalTime;

        /// <summary>
        /// Loaded in Start from Explosions/Frigate. ShowStarAnimation and BattleEndSequence both
        /// depend on it holding at least three prefabs, because of the Length minus 2 indexing.
        /// </summary>
        GameObject[] m_Explosions;

        /// <summary>
        /// Releases the online wait in RoundStarting. Once any update carries the "time" key,
        /// m_NetworkStart is set and the start timestamp stored in this field is kept.
        /// </summary>
        public override void OnPhotonCustomRoomPropertiesChanged (ExitGames.Client.Photon.Hashtable propertiesThatChanged){
            if(propertiesThatChanged.ContainsKey("time")){
                m_NetworkStart = true;
                // The value is the Photon server timestamp in milliseconds that the master client
                // wrote in RoundStarting.
                m_NetworkTimestamp =(int)propertiesThatChanged["time"];
            }
        }
        /// <summary>
        /// Shows a text sequence with the instructor name and yields each frame until the narrative
        /// reports that it is hiding.
        /// </summary>
        IEnumerator ProcessNarrative(string[] texts) {
            m_Narrative.Show(0f, 1f, texts, Language.Get("INSTRUCTOR"), null);
            while (!m_Narrative.hiding) {
                yield return null;
            }
        }

        /// <summary>
        /// Debug shortcuts that work only in the editor; builds return at once.
        /// </summary>
        void Update() {
            if (!Application.isEditor) return;
            // Return marks every card in the human deck as ready.
            if (Input.GetKeyDown(KeyCode.Return)) {
                var player = BattleManager.instance.GetPlayer(PlayerType.Human);
                foreach (var card in player.deck.cards) {
                    card.MarkReady();
                }
            }
            if(Input.GetKeyDown (KeyCode.Tab)){
                NextBattle ();
            }
            // Escape forces a defeat: the enemy is given 3 stars and the human frigate is killed.
            // m_ForceDefeat then makes RoundEnding report a loss.
            if (Input.GetKeyDown(KeyCode.Escape)) {
				var frigate = GameArea.instance.GetFrigate(PlayerType.Human);
				if (frigate) {
					m_ForceDefeat = true;
					m_CurrentGameEnemyStars = 3;
					Events.Kill(frigate.target.entity);
				}
                
            }
			// Key 0 restarts the scene as tutorial stage 0, with the player's tutorial stage also
			// reset to 0.
			if (Input.GetKeyDown ("0")) {
				BattleManager.tutorial = true;
				BattleManager.tutorialStage = 0;
				BattleManager.tutorialPlayerStage = 0;
				RestartGame ();
			}
			// Keys 1 to 9 jump to the first nine player stages. A stage with id 0 is bound to key
			// "1", and the match restarts outside the tutorial.
			for (int i = 0; i < Mathf.Min (database.playerStages.Count, 9); ++i) {
				var id = database.playerStages [i].id;
				if (Input.GetKeyDown ((id + 1).ToString ())) {
					BattleManager.tutorial = false;
					BattleManager.playerStage = id;
					RestartGame ();
				}
			}
        }

        #endregion

        #region Public

        /// <summary>
        /// Debug skip used by the Tab key. It awards the player 3 stars, credits crown victories in
        /// the online campaign, sets the returning menu to a win and leaves through a half-second
        /// pixelate transition.
        /// </summary>
        public void NextBattle(){
            AnalyticsHelper.instance.initTime = Time.time;
            Time.timeScale = 1;
			m_CurrentGamePlayerStars = 3;
			if (PlayerManager.Instance.gameMode == Data.GameMode.OnlineCampaign) {
				PlayerManager.Instance.IncrementCrownVictories (m_CurrentGamePlayerStars);
			}
            DataManager.Instance.SetReturningMenu(Data.MenuType.BattleResultWin);
            // Picks one PixelateFinalScaleEffect value uniformly at random; the integer
            // Random.Range excludes enumValues.Length, so every index is valid.
            var enumValues = System.Enum.GetValues(typeof(TKit.PixelateTransition.PixelateFinalScaleEffect));
            var randomScaleEffect = (TKit.PixelateTransition.PixelateFinalScaleEffect)enumValues.GetValue(Random.Range(0, enumValues.Length));
            // nextScene 0 loads build index 0. GoToMainMenu and RoundEnding use the same
            // transition but with a 1-second duration.
            var pixelater = new TKit.PixelateTransition() { nextScene = 0, finalScaleEffect = randomScaleEffect, duration = 0.5f };
            TKit.TransitionKit.instance.transitionWithDelegate(pixelater);
        }

        /// <summary>
        /// Leaves the battle from the pause or warning popups. It disconnects from Photon, restores
        /// the time scale, hides both popups and records the exit as a surrender before
        /// transitioning to scene 0.
        /// </summary>
        public void GoToMainMenu() {
            AudioController.Play("soundbeep");
            PhotonNetwork.Disconnect();
            PlayerManager.Instance.onlineBattle = false;
            Time.timeScale = 1;
            m_PauseMenu.SetActive (false);
            m_WarningPopUp.SetActive (false);

            DataManager.Instance.SetReturningMenu(Data.MenuType.BattleResultSurrender);
            var enumValues = System.Enum.GetValues(typeof(TKit.PixelateTransition.PixelateFinalScaleEffect));
            var randomScaleEffect = (TKit.PixelateTransition.PixelateFinalScaleEffect)enumValues.GetValue(Random.Range(0, enumValues.Length));
            var pixelater = new TKit.PixelateTransition() { nextScene = 0, finalScaleEffect = randomScaleEffect, duration = 1f };
            TKit.TransitionKit.instance.transitionWithDelegate(pixelater);
        }

        public void ShowRetryWarning(){
            m_RetryWarning.SetActive (true);
        }

        public void BtnNoClickedRetryWarning(){
            m_RetryWarning.SetActive (false);
        }

        /// <summary>
        /// Logs an early-retry event and its timing for the current stage and player stage, then
        /// hides the popup and restarts the scene.
        /// </summary>
        public void BtnYesClickedRetryWarning(){
            Core.Singleton<Metrics.AnalyticsHelper>.instance.LogEvent ("Map", "Early retry", "Stage " + BattleManager.stage + " with " + BattleManager.playerStage, Core.Singleton<BattleManager>.instance.DetermineAwards(true));
            Core.Singleton<Metrics.AnalyticsHelper>.instance.LogTiming ("Map", (long)Core.PunSingleton<GameManager>.instance.totalTime, "Early retry", "Stage " + BattleManager.stage + " with " + BattleManager.playerStage);
            m_RetryWarning.SetActive (false);
            RestartGame ();
        }

        /// <summary>
        /// The result popups scale up with a 0.75-second delay and ignore the time scale, so they
        /// animate even while Time.timeScale is 0. ShowLosePopUp is the same for the losing panel.
        /// </summary>
        public void ShowVictoryPopUp() {
            m_ResultPopUps.SetActive (true);
            m_VictoryPopUp.transform.ZKlocalScaleTo(Vector3.one, 1f)
                                    .setDelay(0.75f)
                                    .setIsTimeScaleIndependent()
                                    .setEaseType(EaseType.ElasticInOut)
                                    .start();
            
        }
        public void ShowLosePopUp() {
            m_ResultPopUps.SetActive (true);
            m_LosePopUp.transform.ZKlocalScaleTo(Vector3.one, 1f)
                                    .setDelay(0.75f)
                                    .setIsTimeScaleIndependent()
                                    .setEaseType(EaseType.ElasticInOut)
                                    .start();
        }

        /// <summary>
        /// The warning popup is activated first so its scale tween is visible. The tween is
        /// time-scale independent because the game may be paused.
        /// </summary>
        public void ShowWarningMessage () {
            AudioController.Play("soundbeep");
            m_WarningPopUp.SetActive (true);
            m_WarningToAnim.transform.ZKlocalScaleTo(Vector3.one, 0.5f)
                                    .setIsTimeScaleIndependent()
                                    .setEaseType(EaseType.ElasticIn).start();
        }

        /// <summary>
        /// Deactivation waits for the completion handler, so the popup stays active until it has
        /// scaled down to zero.
        /// </summary>
        public void HideWarningMessage () {
            AudioController.Play("soundbeep");
            m_WarningToAnim.transform.ZKlocalScaleTo(Vector3.zero, 0.5f)
                                    .setIsTimeScaleIndependent()
                                    .setCompletionHandler((tw) => {
                                    m_WarningPopUp.SetActive(false);
                                })
                                .setEaseType(EaseType.ElasticOut).start();
        }

        /// <summary>
        /// Same show and hide pattern as the warning popup, for the no-internet popup and without
        /// the beep.
        /// </summary>
        public void ShowNoInternetMessage() {
            m_InternetPopup.SetActive (true);
            m_InternetToAnim.transform.ZKlocalScaleTo(Vector3.one, 0.5f)
                                    .setIsTimeScaleIndependent()
                                    .setEaseType(EaseType.ElasticIn).start();
        }

        public void HideNoInternetMessage() {
            m_InternetToAnim.transform.ZKlocalScaleTo(Vector3.zero, 0.5f)
                                    .setIsTimeScaleIndependent()
                                    .setCompletionHandler((tw) => {
                                    m_InternetPopup.SetActive(false);
                                })
                                    .setEaseType(EaseType.ElasticOut).start();
        }

        /// <summary>
        /// The time scale is set to 0 after the popup tween has started; the tween keeps running
        /// because it is time-scale independent. Audio is paused with 0.5 as its argument.
        /// </summary>
        public void PauseGame () {
            AudioController.Play("soundbeep");
            m_PauseMenu.SetActive (true);
            m_PauseToAnim.transform.ZKlocalScaleTo(Vector3.one, 0.5f)
                                    .setIsTimeScaleIndependent()
                                    .setEaseType(EaseType.ElasticIn).start();
            AudioController.PauseAll(0.5f);
            // Stops gameplay time, so the RoundInProgress clock stops too, because Time.deltaTime
            // becomes 0.
            Time.timeScale = 0;
        }

        /// <summary>
        /// Forwards to the message printer; the tutorial and round logic use it for their timed
        /// prompts.
        /// </summary>
        public void ShowMessage(string message, float visibleTime, float delay = 0f) {
            m_MessagePrinter.Show(message, visibleTime, delay);
        }

        /// <summary>
        /// Resumes audio and time before hiding the menu. The menu object is deactivated only when
        /// its scale-down completes.
        /// </summary>
        public void ContinueGame () {
            AudioController.Play("soundbeep");
            AudioController.UnpauseAll(0.5f);
            Time.timeScale = 1;
            m_PauseToAnim.transform.ZKlocalScaleTo(Vector3.zero, 0.5f)
                            .setIsTimeScaleIndependent()
                            .setCompletionHandler((tw) => {
                            m_PauseMenu.SetActive(false);
                            })
                            .setEaseType(EaseType.ElasticOut)
                            .start();
        }

        #endregion

        #region Private

        /// <summary>
        /// Each phase is yielded in turn, so a phase starts only after the previous one has
        /// finished; RoundInProgress finishes only once IsGameOver is true.
        /// </summary>
        IEnumerator Loop() {
            yield return RoundStarting();
            yield return RoundInProgress();
            yield return BattleEndSequence();
            yield return ShowBattleResult();
            yield return RoundEnding();
        }
      
        
        /// <summary>
        /// Online start handshake state. m_NetworkStart and m_NetworkTimestamp are written by the
        /// room-property callback, and m_NetworkDelay is the start offset in seconds that
        /// RoundStarting adds to the camera move.
        /// </summary>
        bool m_NetworkStart = false;
        int m_NetworkTimestamp;
        bool m_UserInteraction = false;
        bool m_PlayerCanDrag = false;
        double m_NetworkDelay = 0f;
        bool m_CpuGreeting = false;

        /// <summary>
        /// Resets the per-round counters. It syncs the start across online clients, fills in both
        /// commanders' names and portraits for the chosen mode, starts the intro slides and the
        /// camera move, and queues opening taunts. It then waits for the main camera tween to
        /// finish.
        /// </summary>
        IEnumerator RoundStarting() {

            m_TotalTime = 0f;
            m_PoliceCall = 0;
            m_WarningMessageTime = 0f;

            m_UserInteraction = false;

            m_ShowingOutline = false;
            // Only the master client writes the shared start time. Every client, the master
            // included, waits for that property in the online branch below.
            if (PhotonNetwork.isMasterClient) {
                // Setup the room properties..
                var initialProperties = new ExitGames.Client.Photon.Hashtable();
                initialProperties.Add("time", PhotonNetwork.ServerTimestamp);
                PhotonNetwork.room.SetCustomProperties(initialProperties);
            }
            m_NetworkDelay = 0f;
            if (PlayerManager.Instance.onlineBattle) {
                // Online battles block here, one frame at a time, until
                // OnPhotonCustomRoomPropertiesChanged has seen the "time" key.
                while (!m_NetworkStart) {
                    yield return null;
                }
                // Start time minus the current server time, converted from milliseconds to
                // seconds. A start written 500 ms ago gives -0.5, so with m_CameraTime 4 the
                // camera move lasts 3.5 seconds and ends closer to the other client's.
                m_NetworkDelay = ((int)PhotonNetwork.room.CustomProperties["time"]-PhotonNetwork.ServerTimestamp)/1000f;
            }

            m_GameCamera.transform.position = m_CameraStart;
            m_BackgroundCamera.transform.position = m_CameraStart;
            // The tutorial branch always uses the active act mission's commander for the CPU side
            // and does not update m_CpuHudGame.
            if (PlayerManager.Instance.inTutorial) {
                m_CameraDelay = 3f;
                m_HumanPortrait.sprite = DataManager.Instance.GetCommanderPortrait(PlayerManager.Instance.factionId, PlayerManager.Instance.portraitId);
                m_HumanName.text = PlayerManager.Instance.playerName;
                m_CpuPortrait.sprite = DataManager.Instance.GetCommanderPortrait(
                    PlayerManager.Instance.activeActMission.factionId,
                    PlayerManager.Instance.activeActMission.portraitId);
                // The enemy name comes from the localization key ENEMY_NAME_ followed by the
                // mission's nameId, in upper case.
                m_CpuName.text = Language.Get("ENEMY_NAME_"+PlayerManager.Instance.activeActMission.nameId).ToUpper();
                m_AvatarPrinter.Show(m_IntroTime, 0f, false);
                m_HumanGroup.ZKpositionTo(m_HumanGroup.position + (Vector3.back * m_IntroMoveDistance), m_IntroMoveTime)
                            .setEaseType (m_IntroMoveEase)
                            .setDelay (m_IntroMoveDelay)
                            .start ();
                m_CpuGroup.ZKpositionTo(m_CpuGroup.position + (Vector3.forward * m_IntroMoveDistance), m_IntroMoveTime)
                    .setEaseType (m_IntroMoveEase)
                    .setDelay (m_IntroMoveDelay)
                    .start ();
            } else {
                m_CameraDelay = 3f;
                m_HumanPortrait.sprite = DataManager.Instance.GetCommanderPortrait(PlayerManager.Instance.factionId, PlayerManager.Instance.portraitId);
                m_HumanName.text = PlayerManager.Instance.playerName;
                if (PlayerManager.Instance.onlineBattle) {
                    // Online opponents are read from the first entry of the other-players list,
                    // using its "factionId" and "portrairId" custom properties and its nickname.
                    m_CpuPortrait.sprite = DataManager.Instance.GetCommanderPortrait((int)PhotonNetwork.otherPlayers[0].customProperties["factionId"], (int)PhotonNetwork.otherPlayers[0].customProperties["portrairId"]);
                    m_CpuName.text = PhotonNetwork.otherPlayers[0].NickName;
                    m_CpuHudGame.text = m_CpuName.text;
                } else {
                    switch (PlayerManager.Instance.gameMode){
                        case Data.GameMode.WeeklyEvent:
                            m_CpuPortrait.sprite = DataManager.Instance.GetCommanderPortrait(PlayerManager.Instance.weeklyEvent.ActiveWeeklyEventBattle().factionId, PlayerManager.Instance.weeklyEvent.ActiveWeeklyEventBattle().portraitId);
                            m_CpuName.text = Language.Get("ENEMY_NAME_"+PlayerManager.Instance.weeklyEvent.ActiveWeeklyEventBattle().nameId).ToUpper();
                        break;
                        case Data.GameMode.OfflineCampaign:
                            m_CpuPortrait.sprite = DataManager.Instance.GetCommanderPortrait(PlayerManager.Instance.activeActMission.factionId, PlayerManager.Instance.activeActMission.portraitId);
                            m_CpuName.text = Language.Get("ENEMY_NAME_"+PlayerManager.Instance.activeActMission.nameId).ToUpper();
                        break;
                        case Data.GameMode.OnlineCampaign:
                            // A fake opponent gets a name from the campaign sector's name list,
                            // and its portrait is derived from the same index.
                            var randomNameIndex = Utils.RandomNameIndex(PlayerManager.Instance.campaignSector);
                            m_CpuName.text = Utils.GetFakePlayerName(randomNameIndex, PlayerManager.Instance.campaignSector);
                            // Each block of 8 name indices maps to one faction, and the position
                            // in the block maps to a portrait. Index 19 gives faction 2, portrait
                            // 3.
                            var factionIndex = randomNameIndex / 8;
                            var portraitIndex = randomNameIndex % 8;
                            m_CpuPortrait.sprite = DataManager.Instance.GetCommanderPortrait(factionIndex, portraitIndex);
                        break;
                        default:
                            m_CpuPortrait.sprite = DataManager.Instance.GetCommanderPortrait(PlayerManager.Instance.activeEvent.factionId, PlayerManager.Instance.activeEvent.portraitId);
                            m_CpuName.text = Language.Get("ENEMY_NAME_"+PlayerManager.Instance.activeEvent.nameId).ToUpper();
                        break;
                    }
                    m_CpuHudGame.text = m_CpuName.text;
                }
                m_AvatarPrinter.Show(m_IntroTime, 0f, false);
                m_HumanGroup.ZKpositionTo(m_HumanGroup.position + (Vector3.back * m_IntroMoveDistance), m_IntroMoveTime)
                            .setEaseType(m_IntroMoveEase)
                            .setDelay (m_IntroMoveDelay)
                            .start ();
                m_CpuGroup.ZKpositionTo(m_CpuGroup.position + (Vector3.forward * m_IntroMoveDistance), m_IntroMoveTime)
                    .setEaseType (m_IntroMoveEase)
                    .setDelay (m_IntroMoveDelay)
                    .start ();
            }
            // The star panels take the names finalized above, so this runs after both branches.
            m_PlayerStarPanel.SetName(m_HumanName.text);
            m_EnemyStarPanel.SetName(m_CpuName.text);

            // Both camera tweens are reset to run from start to end over the base time plus the
            // network offset, with the same ease and delay, so the two cameras move in lockstep.
            m_CameraTween.prepareForReuse(m_CameraStart, m_CameraEnd, m_CameraTime + (float)m_NetworkDelay);
            m_CameraTween.setEaseType(m_CameraEaseIn);
            m_CameraTween.setDelay(m_CameraDelay);
            m_CameraTween.start();

            m_CameraBackgroundTween.prepareForReuse(m_CameraStart, m_CameraEnd, m_CameraTime + (float)m_NetworkDelay);
            m_CameraBackgroundTween.setEaseType(m_CameraEaseIn);
            m_CameraBackgroundTween.setDelay(m_CameraDelay);
            m_CameraBackgroundTween.start();

            // Queues the opening taunt for offline modes and records in preferences whether an
            // online-style campaign game is in progress. The key is set to 1 for OnLine and
            // FakeOnLine games and deleted otherwise.
            switch (PlayerManager.Instance.gameMode){
                case Data.GameMode.WeeklyEvent:
                    GameArea.instance.OfflineModeTaunt(PlayerManager.Instance.weeklyEvent.ActiveWeeklyEventBattle().tauntMessageId);
                break;
                case Data.GameMode.OfflineCampaign:
                    if(!PlayerManager.Instance.inTutorial){
                    GameArea.instance.OfflineModeTaunt(PlayerManager.Instance.activeActMission.tauntMessageId);
                    }
                    break;
                case Data.GameMode.OnlineCampaign:
                    switch (PlayerManager.Instance.playingGameType) {
                       case Data.GameType.FakeOnLine:
                        case Data.GameType.OnLine:
                            if (PlayerManager.Instance.playingGameType == Data.GameType.FakeOnLine) {
                                // A greeting is queued in a quarter of FakeOnLine games. Taunt 1
                                // is picked 75% of the time. Otherwise the integer Random.Range(3,
                                // 7) gives 3 to 6, so the clamp to 1 to 6 leaves the value
                                // unchanged.
                                if (Random.value < 0.25f) {
                                    int tauntGreeting;
                                    if (UnityEngine.Random.value < 0.75f) {
                                        tauntGreeting = 1;
                                    } else {
                                        tauntGreeting = UnityEngine.Random.Range(3, 7);
                                    }
                                    
                                    tauntGreeting = Mathf.Clamp(tauntGreeting, 1, 6);
									// The greeting waits 6 to 8 seconds. cpuGreeting reports that
									// one was queued.
									float delay = 6f + UnityEngine.Random.Range(0f, 2f);
                                    Core.PunSingleton<GameArea>.instance.FakeOnlineTaunt(tauntGreeting, delay, 2f);

                                    m_CpuGreeting = true;
                                }

                                
                            }
                            PlayerPrefs.SetInt("PlayingOnlineGame", 1);
                            PlayerPrefs.Save();
                            break;
                        default:
                            PlayerPrefs.DeleteKey("PlayingOnlineGame");
                            PlayerPrefs.Save();
                            break;
                    } break;
                default:
                        PlayerPrefs.DeleteKey("PlayingOnlineGame");
                        PlayerPrefs.Save();
                    break;
            }

			// The round proper begins only when the main camera move completes; the background
			// camera tween is not waited on.
			yield return StartCoroutine(m_CameraTween.waitForCompletion());
        }

		/// <summary>
		/// Ambush timing: PREPARING_JUMP is shown once when the countdown reaches
		/// m_JumpWarningTime. JUM_READY is shown on each call while the countdown is at or below
		/// zero, because no flag is set for it.
		/// </summary>
		void AmbushModeRound() {
            if (!m_JumpWarned && m_SecondsLeft <= m_JumpWarningTime) {
                           
                m_MessagePrinter.Show(Language.Get("PREPARING_JUMP"), 2f);
                m_JumpWarned = true;
            }
            if (m_SecondsLeft <= 0f) {

                m_MessagePrinter.Show(Language.Get("JUM_READY"), 2f,0f);
            }
		}
        /// <summary>
        /// Drives the boost periods. When a period runs out, either the next period's time is added
        /// and the cooldown boost applied, or, after the last period, the game is ended or put into
        /// sudden death on a tie. RoundInProgress calls this every frame in every mode.
        /// </summary>
        void OnlineModeRound() {

            // Show online boost message..
            if (!m_BoostWarned && m_SecondsLeft <= m_BoostWarningTime && m_BoostIndex==0) {
                // Shown only in the first period (m_BoostIndex 0), and only once, because
                // m_BoostWarned stays true until a boost arrives.
                m_MessagePrinter.Show(Language.Get("BOOST_INCOMING"), 2f);
                m_BoostWarned = true;
            }

            if (m_SecondsLeft <= 0f) {

                // After the last period: a tie gets one 60-second sudden-death extension, and a
                // second expiry, or any non-tied expiry, forces the end. With boost times {120,
                // 60} and stars 1 to 1, the round runs 120 s, then 60 s, then 60 s of sudden
                // death.
                if (m_BoostIndex == (m_Database.onLineBoostTimes.Length - 1)) {
                    if (m_CurrentGamePlayerStars == m_CurrentGameEnemyStars) {
                        if (!m_SuddenDeath) {
                            m_SuddenDeath = true;
                            // Add more time for sudden death..
                            m_SecondsLeft += 60f;
                            m_MessagePrinter.Show(Language.Get("SUDDEN_DEATH"), 2f);
                        } else {
                            m_SecondsLeft = 0;
                            m_ForcedGameEnd = true;
                        }
                    } else {
                        m_SecondsLeft = 0;
                        m_ForcedGameEnd = true;
                    }
                } else {
                    // The compound += raises m_BoostIndex before Mathf.Min reads it, and the
                    // result is clamped to the last index, so the index rises by one per expiry
                    // and never passes the end of the array.
                    m_BoostIndex = Mathf.Min(m_BoostIndex+=1, m_Database.onLineBoostTimes.Length - 1);
                    // Adding rather than assigning carries the overshoot: a countdown at -0.02
                    // with a 60-second period becomes 59.98.
                    m_SecondsLeft += m_Database.onLineBoostTimes[m_BoostIndex];
                    // BOOST_ARRIVED is shown only if BOOST_INCOMING was shown first. Clearing the
                    // flag means later periods never warn again, because the warning also requires
                    // index 0.
                    if (m_BoostWarned) {
                        m_BoostWarned = false;
                        m_MessagePrinter.Show(Language.Get("BOOST_ARRIVED"), 2f);
                    }
                    // Each boost arrival applies the database's timerBoost through
                    // PlayerManager.ModifyCooldownBoost.
                    PlayerManager.Instance.ModifyCooldownBoost(m_Database.timerBoost);
                }
			}
        }

        /// <summary>
        /// Police timing: a warning once per period at m_PoliceWarningTime, then on expiry a refill
        /// from the next police period, an arrival message, police units and an analytics record.
        /// </summary>
        void OfflineModeRound() {
            if (!m_PoliceWarned && m_SecondsLeft <= m_PoliceWarningTime) {
				m_MessagePrinter.Show (Language.Get ("POLICE_INCOMING"), 2f);
				m_PoliceWarned = true;
			}

            if (m_SecondsLeft <= 0f) {
				// The index rises before it is read, so the first arrival refills with
				// policeTimes[1], and once the last entry is reached it keeps being reused.
				m_PoliceIndex = Mathf.Min (m_PoliceIndex += 1, m_Database.policeTimes.Length - 1);
				m_SecondsLeft += m_Database.policeTimes [m_PoliceIndex];
				m_PoliceWarned = false;
				m_MessagePrinter.Show (Language.Get ("POLICE_ARRIVED"), 2f);
                // With at least one unlocked act, police come in lanes 1 and 3; before that, in
                // lane 2 only.
                if (PlayerManager.Instance.maxUnlockedAct >= 1) {
                    SpawnPolice (1f);
                    SpawnPolice(3f);
                } else {
                    SpawnPolice(2f);
                }

                // The analytics call is told whether this is the first police arrival of the
                // round, because m_PoliceCall is still 0 only then.
                Metrics.AnalyticsHelper.instance.LogPolice(m_PoliceCall==0);

				m_PoliceCall++;
			}
        }




        /// <summary>
        /// Returns the localized instructor texts for a tutorial mission. Missions 2 and 3 have two
        /// blocks each, chosen by tutorialSubstep: 0 for the first block, and any other value,
        /// including the default -1, for the second. Any step other than 0, 1 or 2 falls through to
        /// mission 3's texts.
        /// </summary>
        string[] GetNarrativeForTutorialStep(int tutorialStep, int tutorialSubstep = -1) {
            switch (tutorialStep) {
                case 0:
                    // Basic tutorial
                    return new string[]{
                        Language.Get ("TUTV2_0_0"),
                        Language.Get ("TUTV2_0_1"),
                        Language.Get ("TUTV2_0_2"),
                        Language.Get ("TUTV2_0_3"),
                        Language.Get ("TUTV2_0_4"),
                        Language.Get ("TUTV2_0_5"),
                        Language.Get ("TUTV2_0_6"),
                        Language.Get ("TUTV2_0_7")
                    };
                case 1:
                return new string[]{
                    Language.Get ("TUTV2_1_0"),
                    Language.Get ("TUTV2_1_1"),
                    Language.Get ("TUTV2_1_2"),
                    Language.Get ("TUTV2_1_3"),
                    Language.Get ("TUTV2_1_4")
                };

                case 2:
                switch (tutorialSubstep) {
                    case 0:
                    return new string[]{
                        Language.Get("TUTV2_2_0"),
                        Language.Get("TUTV2_2_1"),
                        Language.Get("TUTV2_2_2")
                    };

                    default:
                    return new string[]{
                        Language.Get("TUTV2_2_3"),
                        Language.Get("TUTV2_2_4"),
                        Language.Get("TUTV2_2_5"),
                        Language.Get("TUTV2_2_6"),
                        Language.Get("TUTV2_2_7"),
                        Language.Get("TUTV2_2_8")
                    };
                }

                case 3:
                default:
                switch (tutorialSubstep) {
                    case 0:
                    return new string[]{
                        Language.Get("TUTV2_3_0"),
                        Language.Get("TUTV2_3_1"),
                        Language.Get("TUTV2_3_2"),
                        Language.Get("TUTV2_3_3"),
                        Language.Get("TUTV2_3_4")
                    };
                    default:
                    return new string[]{
                        Language.Get("TUTV2_3_5"),
                        Language.Get("TUTV2_3_6"),
                        Language.Get("TUTV2_3_7"),
                        Language.Get("TUTV2_3_8"),
                        Language.Get("TUTV2_3_9"),
                        Language.Get("TUTV2_3_10"),
                        Language.Get("TUTV2_3_11")
                    };
                }
            }


        }
        /// <summary>
        /// The narrative's current text index is the substep that all the tutorial handlers switch
        /// on.
        /// </summary>
        public int GetTutorialSubstep() {
            return m_Narrative.currentTextId;
        }

        /// <summary>
        /// Chooses which of the four card slots are shown per mission. Mission 0 shows only slot 3,
        /// and each later mission adds one more, until mission 3 shows all four.
        /// </summary>
        void SetCardsMission0() {
            
            BattleManager.instance.SetCardViewState(0, false);
            BattleManager.instance.SetCardViewState(1, false);
            BattleManager.instance.SetCardViewState(2, false);
            BattleManager.instance.SetCardViewState(3, true);
        }
        void SetCardsMission1() {
            BattleManager.instance.SetCardViewState(0, true);
            BattleManager.instance.SetCardViewState(1, false);
            BattleManager.instance.SetCardViewState(2, false);
            BattleManager.instance.SetCardViewState(3, true);
        }
        void SetCardsMission2() {
            BattleManager.instance.SetCardViewState(0, true);
            BattleManager.instance.SetCardViewState(1, true);
            BattleManager.instance.SetCardViewState(2, false);
            BattleManager.instance.SetCardViewState(3, true);
        }
        void SetCardsMission3() {
            BattleManager.instance.SetCardViewState(0, true);
            BattleManager.instance.SetCardViewState(1, true);
            BattleManager.instance.SetCardViewState(2, true);
            BattleManager.instance.SetCardViewState(3, true);
        }
        /// <summary>
        /// Tutorial mission 0, polled every frame by ProcessTutorial. Each case logs its analytics
        /// event once, guarded by m_TutorialMission1, and sets up the markers or lanes for that
        /// text. Case 5 reveals the deck and case 7 hands control to the player.
        /// </summary>
        void TutorialMission0() {
            var subStep = m_Narrative.currentTextId;
            switch (subStep) {
                case 0:
                    
                    if (!m_TutorialMission1[subStep]) {
                        m_TutorialMission1[subStep] = true;
                        AnalyticsHelper.instance.LogEvent("TUTORIAL", "MISSION_1", "TEXT_" + (subStep+1), 0);
                    }
                break;
                case 1:
                    if (!m_TutorialMission1[subStep]) {
                        m_TutorialMission1[subStep] = true;
                        AnalyticsHelper.instance.LogEvent("TUTORIAL", "MISSION_1", "SHOW_ENEMY_CRUISER", 0);
                        m_Narrative.SetMarkerDefend(false);
                        m_Narrative.SetMarkerDestroy(true);
                    }
                    // Input stays locked while the narrative explains the cruisers and lanes.
                    m_UserInteraction = false;
                    m_PlayerCanDrag = false;
                break;
                case 2:   
                     if (!m_TutorialMission1[subStep]) {
                        m_TutorialMission1[subStep] = true;
                        AnalyticsHelper.instance.LogEvent("TUTORIAL", "MISSION_1", "SHOW_PLAYER_CRUISER", 0);
                        m_Narrative.SetMarkerDefend(true);
                        m_Narrative.SetMarkerDestroy(false);
                    }
                    m_UserInteraction = false;
                    m_PlayerCanDrag = false;
                break;
                case 3:                   
                    if (!m_TutorialMission1[subStep]) {
                        m_TutorialMission1[subStep] = true;
                        AnalyticsHelper.instance.LogEvent("TUTORIAL", "MISSION_1", "SHOWING_LANES", 0);
                        m_Narrative.SetMarkerDefend(false);
                        m_Narrative.SetMarkerDestroy(false);
                        m_Narrative.ShowBattlefieldLanes();
                    }
                    m_UserInteraction = false;
                    m_PlayerCanDrag = false;
                break;
                case 4:
                    if (!m_TutorialMission1[subStep]) {
                        m_TutorialMission1[subStep] = true;
                        AnalyticsHelper.instance.LogEvent("TUTORIAL", "MISSION_1", "TEXT_"+(subStep+1), 0);
                    }

                break;
                case 5:
                    if (!m_TutorialMission1[subStep]) {
                        m_TutorialMission1[subStep] = true;
                        AnalyticsHelper.instance.LogEvent("TUTORIAL", "MISSION_1", "SHOWING_GAME_DECK", 0);
                    }
                    // The deck appears once, with card 3's marker lit after the fade, because
                    // SetCardsMission0 leaves only slot 3 visible.
                    if (!m_ShowingDeck) {
                        m_Narrative.HideBattefieldLanes ();
                        SetCardsMission0 ();
                        ShowCards (1f, 1f, 3);
                        ShowEnemyPanel (1f, 1f);
                        m_ShowingDeck = true;
                    }
                    m_UserInteraction = false;
                    m_PlayerCanDrag = false;
                break;
                case 6:
                    if (!m_TutorialMission1[subStep]) {
                        m_TutorialMission1[subStep] = true;
                        AnalyticsHelper.instance.LogEvent("TUTORIAL", "MISSION_1", "TEXT_"+(subStep+1), 0);
                    }
                break;
                case 7:
                    if (!m_TutorialMission1[subStep]) {
                        m_TutorialMission1[subStep] = true;
                        AnalyticsHelper.instance.LogEvent("TUTORIAL", "MISSION_1", "DRAG_TITAN", 0);
                    }
                    // Runs once after the last text has hidden. It clears the marker, unlocks
                    // interaction and dragging, closes the narrative, shows the drag hand for slot
                    // 3 and delays the DESTROY_FRIGATE prompt by 3 seconds.
                    if (m_Narrative.hiding && !m_ShowingLanerDrag) {
                        m_Narrative.SetCardMarker(3, false);
                        m_UserInteraction = true;
                        m_ShowingLanerDrag = true;
                        m_PlayerCanDrag = true;
                        m_Narrative.gameObject.SetActive(false);
                        m_HandAnim.Show(3, false);
                        ShowMessage(Language.Get("DESTROY_FRIGATE"), 1f, 3f);
                    }
                break;
            }
        }

        /// <summary>
        /// Tutorial mission 1, which has five texts. The deck with card 0 marked appears on the
        /// first text, the morphology markers come and go in between, and the last text hands over
        /// control as in mission 0.
        /// </summary>
        void TutorialMission1() {
            var subStep = m_Narrative.currentTextId;
            switch (subStep) {
                case 0:
                    if (!m_TutorialMission2[subStep]) {
                        m_TutorialMission2[subStep] = true;
                        AnalyticsHelper.instance.LogEvent("TUTORIAL", "MISSION_2", "TEXT_" + (subStep + 1), 0);
                    }
                    if (!m_ShowingDeck) {
                        AnalyticsHelper.instance.LogEvent("TUTORIAL", "MISSION_2", "SHOWING_GAME_DECK", 0);
                        SetCardsMission1();
                        ShowCards(1f, 1f, 0);
                        ShowEnemyPanel(1f, 1f);
                        m_Narrative.SetCardMarker(0, true);
                        m_ShowingDeck = true;
                    }
                    m_UserInteraction = false;
                    m_PlayerCanDrag = false;
                break;
                case 1:
                    if (!m_TutorialMission2[subStep]) {
                        m_TutorialMission2[subStep] = true;
                        AnalyticsHelper.instance.LogEvent("TUTORIAL", "MISSION_2", "TEXT_" + (subStep + 1), 0);
                    }
                break;
                case 2:
                    if (!m_TutorialMission2[subStep]) {
                        m_Narrative.SetCardMarker(0, false);
                        m_TutorialMission2[subStep] = true;
                        m_Narrative.ShowMorphologyMarkers();
                        AnalyticsHelper.instance.LogEvent("TUTORIAL", "MISSION_2", "TEXT_" + (subStep + 1), 0);
                    }
                    
                break;
                case 3:
                    if (!m_TutorialMission2[subStep]) {
                        m_TutorialMission2[subStep] = true;
                        AnalyticsHelper.instance.LogEvent("TUTORIAL", "MISSION_2", "TEXT_" + (subStep + 1), 0);
                    }
                    
                break;
                case 4:
                    if (!m_TutorialMission2[subStep]) {
                        // Before the final hand-over, clicks are blocked again and any hand hint
                        // is stopped.
                        m_BlockingMask.raycastTarget = true;
                            m_HandAnim.ForceStop();
                        m_TutorialMission2[subStep] = true;
                        m_Narrative.DisabelMorphologyMarkers();
                        AnalyticsHelper.instance.LogEvent("TUTORIAL", "MISSION_2", "DRAG_TITAN", 0);
                    }
                    if (m_Narrative.hiding && !m_ShowingLanerDrag) {
                        
                        m_UserInteraction = true;
                        m_ShowingLanerDrag = true;
                        m_PlayerCanDrag = true;
                        m_Narrative.gameObject.SetActive(false);
                        m_HandAnim.Show(3, false);
                        ShowMessage(Language.Get("DESTROY_FRIGATE"), 1f, 3f);
                    }
                break;
            }
        }

        /// <summary>
        /// First block of tutorial mission 2 (texts 0 to 2). The deck with card 1 marked appears on
        /// the first text. When the third text hides, the block switches to the second narrative
        /// block.
        /// </summary>
        void TutorialMission2SubStep0() {
            var subStep = m_Narrative.currentTextId;
            switch (subStep) {
                case 0:
                    if (!m_TutorialMission3[subStep]) {
                        m_TutorialMission3[subStep] = true;
                        AnalyticsHelper.instance.LogEvent("TUTORIAL", "MISSION_3_SUBSTEP_0", "TEXT_" + (subStep + 1), 0);
                    }
                    if (!m_ShowingDeck) {
                        AnalyticsHelper.instance.LogEvent("TUTORIAL", "MISSION_3_SUBSTEP_0", "SHOWING_GAME_DECK", 0);
                        SetCardsMission2();
                        ShowCards(1f, 1f, 1);
                        ShowEnemyPanel(1f, 1f);
                        m_ShowingDeck = true;
                    }
                    m_UserInteraction = false;
                    m_PlayerCanDrag = false;
                    break;
                case 1:
                    if (!m_TutorialMission3[subStep]) {
                        m_TutorialMission3[subStep] = true;
                        AnalyticsHelper.instance.LogEvent("TUTORIAL", "MISSION_3_SUBSTEP_0", "TEXT_" + (subStep + 1), 0);
                    }
                    break;
                case 2:
                    if (!m_TutorialMission3[subStep]) {
                        m_TutorialMission3[subStep] = true;
                        AnalyticsHelper.instance.LogEvent("TUTORIAL", "MISSION_3_SUBSTEP_0", "INTERMISSION", 0);
                    }
                    // Setting the substep to 1 and clearing m_ShowingNarrative makes
                    // ProcessTutorial open the block 1 texts on its next call and route to
                    // TutorialMission2SubStep1.
                    if (m_Narrative.hiding) {
                        m_ActualTutorialSubStep = 1;
                        m_ShowingNarrative = false;
                        m_Narrative.SetCardMarker(1, false);
                    }
                    break;
            }
        }
        
        /// <summary>
        /// Second block of mission 2. Its text ids 0 to 5 use slots 3 to 8 of m_TutorialMission3,
        /// after the first block's three. The shield marker is shown on the first text and hidden
        /// on the last, and the hand-over sets the substep back to 0.
        /// </summary>
        void TutorialMission2SubStep1() {
            var subStep = m_Narrative.currentTextId;
            switch (subStep) {
                case 0:
                    if (!m_TutorialMission3[subStep+3]) {
                        m_Narrative.ShowShieldMarker();
                        m_TutorialMission3[subStep+3] = true;
                        AnalyticsHelper.instance.LogEvent("TUTORIAL", "MISSION_3_SUBSTEP_1", "TEXT_" + (subStep + 1), 0);
                    }
                    break;
                case 1:
                    if (!m_TutorialMission3[subStep + 3]) {
                        m_TutorialMission3[subStep+3] = true;
                        AnalyticsHelper.instance.LogEvent("TUTORIAL", "MISSION_3_SUBSTEP_1", "TEXT_" + (subStep + 1), 0);
                    }
                    break;
                case 2:
                    if (!m_TutorialMission3[subStep + 3]) {
                        m_TutorialMission3[subStep+3] = true;
                        AnalyticsHelper.instance.LogEvent("TUTORIAL", "MISSION_3_SUBSTEP_1", "TEXT_" + (subStep + 1), 0);
                    }
                    break;
                case 3:
                    if (!m_TutorialMission3[subStep + 3]) {
                        m_TutorialMission3[subStep+3] = true;
                        AnalyticsHelper.instance.LogEvent("TUTORIAL", "MISSION_3_SUBSTEP_1", "TEXT_" + (subStep + 1), 0);
                    }
                    break;
                case 4:
                    if (!m_TutorialMission3[subStep + 3]) {
                        m_TutorialMission3[subStep+3] = true;
                        AnalyticsHelper.instance.LogEvent("TUTORIAL", "MISSION_3_SUBSTEP_1", "TEXT_" + (subStep + 1), 0);
                    }
                    
                    break;
                case 5:
                    if (!m_TutorialMission3[subStep + 3]) {
                        m_Narrative.HideShieldMarker();
                        m_TutorialMission3[subStep+3] = true;
                        AnalyticsHelper.instance.LogEvent("TUTORIAL", "MISSION_3_SUBSTEP_1", "DRAG_TITAN", 0);
                    }
                    if (m_Narrative.hiding && !m_ShowingLanerDrag) {
                        m_ActualTutorialSubStep = 0;
                        m_UserInteraction = true;
                        m_ShowingLanerDrag = true;
                        m_PlayerCanDrag = true;
                        m_Narrative.gameObject.SetActive(false);
                        m_HandAnim.Show(3, false);
                        ShowMessage(Language.Get("DESTROY_FRIGATE"), 1f, 3f);
                    }
                    break;
            }
        }

        /// <summary>
        /// First block of tutorial mission 3 (texts 0 to 4). The full deck with card 2 marked
        /// appears first, and the fifth text switches to the second block once it hides.
        /// </summary>
        void TutorialMission3SubStep0() {
            var subStep = m_Narrative.currentTextId;
            switch (subStep) {
                case 0:
                    if (!m_TutorialMission4[subStep]) {
                        m_Narrative.SetCardMarker(2, true);
                        m_TutorialMission4[subStep] = true;
                        AnalyticsHelper.instance.LogEvent("TUTORIAL", "MISSION_4_SUBSTEP_0", "TEXT_" + (subStep + 1), 0);
                    }
                    if (!m_ShowingDeck) {
                        AnalyticsHelper.instance.LogEvent("TUTORIAL", "MISSION_4_SUBSTEP_0", "SHOWING_GAME_DECK", 0);
                        SetCardsMission3();
                        ShowCards(1f, 1f, 2);
                        ShowEnemyPanel(1f, 1f);
                        m_ShowingDeck = true;
                    }
                    m_UserInteraction = false;
                    m_PlayerCanDrag = false;

                    break;
                case 1:
                    if (!m_TutorialMission4[subStep]) {
                        m_TutorialMission4[subStep] = true;
                        AnalyticsHelper.instance.LogEvent("TUTORIAL", "MISSION_4_SUBSTEP_0", "TEXT_" + (subStep + 1), 0);
                    }
                    break;
                case 2:
                    if (!m_TutorialMission4[subStep]) {
                        m_TutorialMission4[subStep] = true;
                        AnalyticsHelper.instance.LogEvent("TUTORIAL", "MISSION_4_SUBSTEP_0", "TEXT_" + (subStep + 1), 0);
                    }
                    break;
                case 3:
                    if (!m_TutorialMission4[subStep]) {
                        m_TutorialMission4[subStep] = true;
                        AnalyticsHelper.instance.LogEvent("TUTORIAL", "MISSION_4_SUBSTEP_0", "TEXT_" + (subStep + 1), 0);
                    }
                    break;
                case 4:
                    if (!m_TutorialMission4[subStep]) {
                        m_TutorialMission4[subStep] = true;
                        AnalyticsHelper.instance.LogEvent("TUTORIAL", "MISSION_4_SUBSTEP_0", "INTERMISSION", 0);
                    }
                    if (m_Narrative.hiding) {
                        m_ActualTutorialSubStep = 1;
                        m_ShowingNarrative = false;
                        m_Narrative.SetCardMarker(2, false);
                    }
                    break;
            }
        }

        /// <summary>
        /// Second block of mission 3. Text ids 0 to 6 use slots 5 to 11 of m_TutorialMission4.
        /// Turret markers come on at text 1 and the mid lane is enabled at text 2; both are undone
        /// before the player gets control.
        /// </summary>
        void TutorialMission3SubStep1() {
            var subStep = m_Narrative.currentTextId;
            switch (subStep) {
                case 0:
                    if (!m_TutorialMission4[subStep+5]) {
                        m_TutorialMission4[subStep+5] = true;
                        AnalyticsHelper.instance.LogEvent("TUTORIAL", "MISSION_4_SUBSTEP_1", "TEXT_" + (subStep + 1), 0);
                    }
                    break;
                case 1:
                    if (!m_TutorialMission4[subStep + 5]) {
                        m_Narrative.SetTurretMarkers(true);
                        m_TutorialMission4[subStep+5] = true;
                        AnalyticsHelper.instance.LogEvent("TUTORIAL", "MISSION_4_SUBSTEP_1", "TEXT_" + (subStep + 1), 0);
                    }
                    break;
                case 2:
                    if (!m_TutorialMission4[subStep+5]) {
                        m_TutorialMission4[subStep+5] = true;
                        m_Narrative.EnableMidLane();
                        AnalyticsHelper.instance.LogEvent("TUTORIAL", "MISSION_4_SUBSTEP_1", "TEXT_" + (subStep + 1), 0);
                    }
                    
                    break;
                case 3:
                    if (!m_TutorialMission4[subStep+5]) {
                        m_TutorialMission4[subStep+5] = true;
                        AnalyticsHelper.instance.LogEvent("TUTORIAL", "MISSION_4_SUBSTEP_1", "TEXT_" + (subStep + 1), 0);
                    }
                    break;
                case 4:
                    if (!m_TutorialMission4[subStep+5]) {
                        m_TutorialMission4[subStep+5] = true;
                        AnalyticsHelper.instance.LogEvent("TUTORIAL", "MISSION_4_SUBSTEP_1", "TEXT_" + (subStep + 1), 0);
                    }
                    break;
                case 5:
                    if (!m_TutorialMission4[subStep + 5]) {
                        m_TutorialMission4[subStep+5] = true;
                        AnalyticsHelper.instance.LogEvent("TUTORIAL", "MISSION_4_SUBSTEP_1", "TEXT_" + (subStep + 1), 0);
                    }
                    break;
                case 6:
                    if (!m_TutorialMission4[subStep + 5]) {
                        m_Narrative.DisableMidLane();
                        m_TutorialMission4[subStep+5] = true;
                        AnalyticsHelper.instance.LogEvent("TUTORIAL", "MISSION_4_SUBSTEP_1", "DRAG_TITAN", 0);
                    }
                    if (m_Narrative.hiding && !m_ShowingLanerDrag) {
                        m_Narrative.SetTurretMarkers(false);
                        m_ActualTutorialSubStep = 0;
                        m_UserInteraction = true;
                        m_ShowingLanerDrag = true;
                        m_PlayerCanDrag = true;
                        m_Narrative.gameObject.SetActive(false);
                        m_HandAnim.Show(3, false);
                        ShowMessage(Language.Get("DESTROY_FRIGATE"), 1f, 3f);
                    }
                    break;
            }
        }

        /// <summary>
        /// Narration handler for a turret lesson with six texts. During texts 0 to 4, input is
        /// locked and m_ShowingDeck is cleared. Text 5 shows the deck, closes the narrative and
        /// unlocks dragging, all in the same frame.
        /// </summary>
        void ProcessTurretTutorial() {
            var subStep = m_Narrative.currentTextId;
            switch (subStep) {
                case 0:
                case 1:
                case 2:
                case 3:
                case 4:
                    m_ShowingDeck = false;
                    if (!m_Tutorial2Step[subStep]) {
                        m_Tutorial2Step[subStep] = true;
                        AnalyticsHelper.instance.LogEvent("TUTORIAL", "SECOND_MISSION", "TEXT_" + (subStep + 1), 0);
                    }
                    m_UserInteraction = false;
                    m_PlayerCanDrag = false;
                break;
                case 5:
                    if (!m_Tutorial2Step[subStep]) {
                        m_Tutorial2Step[subStep] = true;
                        AnalyticsHelper.instance.LogEvent("TUTORIAL", "SECOND_MISSION", "TEXT_" + (subStep + 1), 0);
                    }
                    if (!m_ShowingDeck) {
                        AnalyticsHelper.instance.LogEvent("TUTORIAL", "SECOND_MISSION", "SHOWING_DECK", 0);

                        ShowCards(1f, 0.5f, -1);
                        ShowEnemyPanel(1f, 0.5f);
                        m_ShowingDeck = true;
                        m_Narrative.gameObject.SetActive(false);
                        m_UserInteraction = true;
                        m_PlayerCanDrag = true;
                    }
                break;
            }
        }

        /// <summary>
        /// Narration handler for an 18-text first lesson. Most texts only log and lock input. Texts
        /// 5, 7, 10 and 13 show a morphology icon, texts 6, 9, 12 and 16 wait for a press and hold
        /// on a specific card, and text 17 hands over control.
        /// </summary>
        void ProcessNewTutorial() {
            var subStep = m_Narrative.currentTextId;
            switch (subStep) {
                case 0:
                case 1:
                case 3:
                case 4:
                case 8:
                case 11:
                case 14:
                case 15:
                    if (!m_TutorialSubStep[subStep]) {
                        m_TutorialSubStep[subStep] = true;
                        AnalyticsHelper.instance.LogEvent("TUTORIAL", "FIRST_MISSION", "TEXT_" + (subStep + 1), 0);
                    }
                    m_UserInteraction = false;
                    m_PlayerCanDrag = false;
                    break;
                case 17:
                    if (!m_TutorialSubStep[subStep]) {
                        m_TutorialSubStep[subStep] = true;
                        AnalyticsHelper.instance.LogEvent("TUTORIAL", "FIRST_MISSION", "TEXT_" + (subStep + 1), 0);
                    }
                    if (m_Narrative.hiding && !m_ShowingLanerDrag) {
                        AnalyticsHelper.instance.LogEvent("TUTORIAL", "FIRST_MISSION", "SHOWING_HOW_TO_DRAG", 0);
                        m_UserInteraction = true;
                        m_ShowingLanerDrag = true;
                        m_PlayerCanDrag = true;
                        m_Narrative.gameObject.SetActive(false);
                        m_HandAnim.Show(0, false);
                        ShowMessage(Language.Get("DESTROY_FRIGATE"), 1f, 3f);
                    }
                    break;
                case 2:
                    if (!m_TutorialSubStep[subStep]) {
                        m_TutorialSubStep[subStep] = true;
                        AnalyticsHelper.instance.LogEvent("TUTORIAL", "FIRST_MISSION", "TEXT_" + (subStep + 1), 0);
                    }
                    if (!m_ShowingDeck) {
                        AnalyticsHelper.instance.LogEvent("TUTORIAL", "FIRST_MISSION", "SHOWING_DECK", 0);
                        ShowCards(1f, 1f, -1);
                        ShowEnemyPanel(1f, 1f);
                        m_ShowingDeck = true;
                    }
                    m_UserInteraction = false;
                    m_PlayerCanDrag = false;
                    break;
                case 5:
                    if (!m_TutorialSubStep[subStep]) {
                        m_TutorialSubStep[subStep] = true;
                        AnalyticsHelper.instance.LogEvent("TUTORIAL", "FIRST_MISSION", "TEXT_" + (subStep + 1), 0);
                        m_Narrative.ShowMorphologyIcon(0);
                    }

                    break;
                case 7:
                    if (!m_TutorialSubStep[subStep]) {
                        m_TutorialSubStep[subStep] = true;
                        AnalyticsHelper.instance.LogEvent("TUTORIAL", "FIRST_MISSION", "TEXT_" + (subStep + 1), 0);
                        m_Narrative.ShowMorphologyIcon(1);
                    }

                    break;
                case 6:
                    if (!m_TutorialSubStep[subStep]) {
                        m_TutorialSubStep[subStep] = true;
                        AnalyticsHelper.instance.LogEvent("TUTORIAL", "FIRST_MISSION", "TEXT_" + (subStep + 1), 0);
                    }
                    // Only once the current text has finished printing are clicks let through the
                    // blocking mask and the hand hint shown, and the hint only once, through the
                    // m_PressHoldCard latch.
                    if (m_Narrative.CurrentSheetFinished()) {
                        m_UserInteraction = false;
                        m_BlockingMask.raycastTarget = false;
                        if (!m_PressHoldCard[0]) {
                            m_PressHoldCard[0] = true;
                            m_HandAnim.Show(0, true);
                        }
                    }
                    // The narrative advances only when position 1 was pressed and held;
                    // HoldAndPressed then clears all positions for the next wait.
                    if (HoldAndPressed(1)) {
                        AnalyticsHelper.instance.LogEvent("TUTORIAL", "FIRST_MISSION", "PRESS_HOLD_FIRST_CARD", 0);
                        m_Narrative.UpdateTextToShow ();
                        m_BlockingMask.raycastTarget = true;
                        m_Narrative.HideMorphologyIcon();
                        m_HandAnim.ForceStop();
                    }
                    m_UserInteraction = false;
                    m_PlayerCanDrag = false;
                    break;
                case 9:
                    if (!m_TutorialSubStep[subStep]) {
                        m_TutorialSubStep[subStep] = true;
                        AnalyticsHelper.instance.LogEvent("TUTORIAL", "FIRST_MISSION", "TEXT_" + (subStep + 1), 0);
                    }
                    if (m_Narrative.CurrentSheetFinished()) {
                        m_UserInteraction = false;
                        m_BlockingMask.raycastTarget = false;
                        if (!m_PressHoldCard[1]) {
                            m_PressHoldCard[1] = true;
                            m_HandAnim.Show(1, true);
                        }
                    }
                    if (HoldAndPressed(0)) {
                        AnalyticsHelper.instance.LogEvent("TUTORIAL", "FIRST_MISSION", "PRESS_HOLD_SECOND_CARD", 0);
                        m_Narrative.UpdateTextToShow ();
                        m_BlockingMask.raycastTarget = true;
                        m_Narrative.HideMorphologyIcon();
                        m_HandAnim.ForceStop();
                    }
                    m_UserInteraction = false;
                    m_PlayerCanDrag = false;
                    break;
                case 10:
                    if (!m_TutorialSubStep[subStep]) {
                        m_TutorialSubStep[subStep] = true;
                        AnalyticsHelper.instance.LogEvent("TUTORIAL", "FIRST_MISSION", "TEXT_" + (subStep + 1), 0);
                        m_Narrative.ShowMorphologyIcon(2);
                    }
                    break;
                case 12:
                    if (!m_TutorialSubStep[subStep]) {
                        m_TutorialSubStep[subStep] = true;
                        AnalyticsHelper.instance.LogEvent("TUTORIAL", "FIRST_MISSION", "TEXT_" + (subStep + 1), 0);
                    }
                    if (m_Narrative.CurrentSheetFinished()) {
                        m_UserInteraction = false;
                        m_BlockingMask.raycastTarget = false;
                        if (!m_PressHoldCard[2]) {
                            m_PressHoldCard[2] = true;
                            m_HandAnim.Show(2, true);
                        }
                    }
                    if (HoldAndPressed(3)) {
                        AnalyticsHelper.instance.LogEvent("TUTORIAL", "FIRST_MISSION", "PRESS_HOLD_THIRD_CARD", 0);
                        m_Narrative.UpdateTextToShow ();
                        m_BlockingMask.raycastTarget = true;
                        m_Narrative.HideMorphologyIcon();
                        m_HandAnim.ForceStop();
                    }
                    m_UserInteraction = false;
                    m_PlayerCanDrag = false;
                    break;
                case 13:
                    if (!m_TutorialSubStep[subStep]) {
                        m_TutorialSubStep[subStep] = true;
                        AnalyticsHelper.instance.LogEvent("TUTORIAL", "FIRST_MISSION", "TEXT_" + (subStep + 1), 0);
                        m_Narrative.ShowMorphologyIcon(3);
                    }
                    break;
                case 16:
                    if (!m_TutorialSubStep[subStep]) {
                        m_TutorialSubStep[subStep] = true;
                        AnalyticsHelper.instance.LogEvent("TUTORIAL", "FIRST_MISSION", "TEXT_" + (subStep + 1), 0);
                    }
                    if (m_Narrative.CurrentSheetFinished()) {
                        m_UserInteraction = false;
                        m_BlockingMask.raycastTarget = false;
                        if (!m_PressHoldCard[3]) {
                            m_PressHoldCard[3] = true;
                            m_HandAnim.Show(3, true);
                        }
                    }
                    if (HoldAndPressed(2)) {
                        AnalyticsHelper.instance.LogEvent("TUTORIAL", "FIRST_MISSION", "PRESS_HOLD_FOURTH_CARD", 0);
                        m_Narrative.UpdateTextToShow ();
                        m_BlockingMask.raycastTarget = true;
                        m_Narrative.HideMorphologyIcon();
                        m_HandAnim.ForceStop();
                    }
                    m_UserInteraction = false;
                    m_PlayerCanDrag = false;
                    break;
                }
        }

        /// <summary>
        /// Narration handler for a five-text first lesson that counts presses with ViewAtLeast
        /// instead of by position. Any one card advances text 2, a second distinct card advances
        /// text 3, and text 4 or above hands over control.
        /// </summary>
        void ProcessTutorial1FirstBlock() {
            switch (m_Narrative.currentTextId) {
                case 0:
                if (!m_Tutorial1Substep1) {
                    m_Tutorial1Substep1 = true;
                    AnalyticsHelper.instance.LogEvent("TUTORIAL", "FIRST_MISSION", "TEXT_1", 0);
                }
                m_UserInteraction = false;
                break;

                case 1:
                if (!m_Tutorial1Substep2) {
                    m_Tutorial1Substep2 = true;
                    AnalyticsHelper.instance.LogEvent("TUTORIAL", "FIRST_MISSION", "TEXT_2", 0);
                }
                m_UserInteraction = false;
                break;

                case 2:
                if (!m_Tutorial1Substep3) {
                    m_Tutorial1Substep3 = true;
                    AnalyticsHelper.instance.LogEvent("TUTORIAL", "FIRST_MISSION", "TEXT_3", 0);
                }
                if (!m_ShowingDeck) {
                    AnalyticsHelper.instance.LogEvent("TUTORIAL", "FIRST_MISSION", "SHOWING_DECK", 0);

                    ShowCards(1f, 0.5f, -1);
                    ShowEnemyPanel(1f, 0.5f);
                    m_ShowingDeck = true;
                }
                if (m_Narrative.CurrentSheetFinished()) {
                    m_UserInteraction = false;
                    m_BlockingMask.raycastTarget = false;
                    if (!m_PressHoldCard1) {
                        m_PressHoldCard1 = true;
                        m_HandAnim.Show(0, true);
                    }
                }
                // ViewAtLeast never clears the slots, so the card viewed here still counts toward
                // the two needed at text 3.
                if (ViewAtLeast(1)) {
                    AnalyticsHelper.instance.LogEvent("TUTORIAL", "FIRST_MISSION", "PRESS_HOLD_FIRST_CARD", 0);
                    m_Narrative.UpdateTextToShow ();
                    m_BlockingMask.raycastTarget = true;
                    m_HandAnim.ForceStop();
                }
                break;

                case 3:
                if (!m_Tutorial1Substep4) {
                    m_Tutorial1Substep4 = true;
                    AnalyticsHelper.instance.LogEvent("TUTORIAL", "FIRST_MISSION", "TEXT_4", 0);
                }
                if (m_Narrative.CurrentSheetFinished()) {
                    m_UserInteraction = false;
                    m_BlockingMask.raycastTarget = false;
                    if (!m_PressHoldCard2) {
                        m_PressHoldCard2 = true;
                        m_HandAnim.Show(2, true);
                    }
                }
                if (ViewAtLeast(2)) {
                    AnalyticsHelper.instance.LogEvent("TUTORIAL", "FIRST_MISSION", "PRESS_HOLD_SECOND_CARD", 0);
                    m_Narrative.UpdateTextToShow ();
                    m_BlockingMask.raycastTarget = true;
                    m_HandAnim.ForceStop();
                }
                break;

                case 4:
                default:
                if (!m_Tutorial1Substep5) {
                    m_Tutorial1Substep5 = true;
                    AnalyticsHelper.instance.LogEvent("TUTORIAL", "FIRST_MISSION", "TEXT_5", 0);
                }
                // This hand-over unlocks interaction but leaves m_PlayerCanDrag as it was.
                if (m_Narrative.hiding && !m_ShowingLanerDrag) {
                    AnalyticsHelper.instance.LogEvent("TUTORIAL", "FIRST_MISSION", "SHOWING_HOW_TO_DRAG", 0);
                    m_UserInteraction = true;
                    m_ShowingLanerDrag = true;
                    m_Narrative.gameObject.SetActive(false);
                    m_HandAnim.Show(0, false);
                    ShowMessage(Language.Get("DESTROY_FRIGATE"), 1f, 3f);
                }
                break;
            }
        }

        /// <summary>
        /// Lets other scripts stop the tutorial hand animation.
        /// </summary>
        public void HideHands() {
            m_HandAnim.ForceStop();
        }

        /// <summary>
        /// Called every frame from RoundInProgress during an unskipped tutorial. When no narrative
        /// block is open, it opens the one for the current mission and block; it then runs that
        /// mission's step handler. Missions above 3 skip narration and simply grant control.
        /// </summary>
        void ProcessTutorial() {
            var tutorial = PlayerManager.Instance.tutorialBattle;
            if (!m_ShowingNarrative) {
                m_Narrative.gameObject.SetActive(true);
                m_AvatarPrinter.gameObject.SetActive(false);
                switch (tutorial) {
                    case 0:
                    // Mission 0 gets its eight texts and mission 1 its five. The extra int arrays
                    // passed here are forwarded to the narrative unchanged.
                    m_Narrative.Show(0f, 1f, GetNarrativeForTutorialStep(tutorial), Language.Get("INSTRUCTOR"), new int[] { 8 });
                    m_ShowingNarrative = true;
                    break;
                    case 1:
                    m_Narrative.Show(0f, 1f, GetNarrativeForTutorialStep(tutorial), Language.Get("INSTRUCTOR"), new int[]{4});
                    m_ShowingNarrative = true;
                    break;
                    case 2:
                    // Missions 2 and 3 show the block chosen by m_ActualTutorialSubStep; the
                    // intermission steps move it to 1 so the second block opens next.
                    switch(m_ActualTutorialSubStep){
                        case 0:
                        m_Narrative.Show(0f, 1f, GetNarrativeForTutorialStep(tutorial, 0), Language.Get("INSTRUCTOR"), null);
                        break;
                        case 1:
                        m_Narrative.Show(0f, 1f, GetNarrativeForTutorialStep(tutorial, 1), Language.Get("INSTRUCTOR"), null);
                        break;
                    }
                    m_ShowingNarrative = true;
                    break;
                    case 3:
                    switch(m_ActualTutorialSubStep){
                        case 0:
                        m_Narrative.Show(0f, 1f, GetNarrativeForTutorialStep(tutorial, 0), Language.Get("INSTRUCTOR"), null);
                        break;
                        case 1:
                        m_Narrative.Show(0f, 1f, GetNarrativeForTutorialStep(tutorial, 1), Language.Get("INSTRUCTOR"), null);
                        break;
                    }
                    m_ShowingNarrative = true;
                    break;
                    default:
                    // Missions above 3 show no narration: the deck is shown and the flag is set so
                    // that control is granted below.
                    m_Narrative.gameObject.SetActive(false);
                    ShowCards(1f, 0.25f, -1);
                    ShowEnemyPanel(1f, 0.25f);
                    m_ShowingDeck = true;
                    m_ShowingNarrative = true;
                    break;
                }
            }
            // The step handlers read m_Narrative.currentTextId, so they must run after a block has
            // been shown; the flag ensures that, even in the same frame the block opened.
            if (m_ShowingNarrative) {
                switch (tutorial) {
                    case 0:
                    TutorialMission0();
                    break;
                    case 1:
                    TutorialMission1();
                    break;
                    case 2:
                    switch(m_ActualTutorialSubStep){
                        case 0:
                        TutorialMission2SubStep0();
                        break;
                        case 1:
                        TutorialMission2SubStep1();
                        break;
                    }
                    break;
                    case 3:
                    switch(m_ActualTutorialSubStep){
                        case 0:
                        TutorialMission3SubStep0();
                        break;
                        case 1:
                        TutorialMission3SubStep1();
                        break;
                    }
                    break;
                    default:
                        m_UserInteraction = true;
                        m_PlayerCanDrag = true;
                        break;
                }
            }
			
		}

        /// <summary>
        /// Polls once per frame until IsGameOver is true. The clock advances only while the player
        /// may act, the deck is revealed once where needed, and OnlineModeRound runs in every mode
        /// for the boost and sudden-death timing.
        /// </summary>
        IEnumerator RoundInProgress() {

            while (!IsGameOver()) {
                
                // Gating on m_UserInteraction keeps the countdown and m_TotalTime frozen during
                // tutorial narration. Outside the tutorial, the flag is set in the switch below,
                // so the clock starts counting from the following frame.
                if (m_UserInteraction) {
                    m_SecondsLeft -= Time.deltaTime;
                    m_TotalTime += Time.deltaTime; // Chronometer..
                }
            
                switch (PlayerManager.Instance.gameMode) {
                    case Data.GameMode.OnlineCampaign:
                    case Data.GameMode.Versus:
                        if (!m_ShowingDeck) {
                            ShowCards(1f, 0.25f, -1);
                            ShowEnemyPanel(1f, 0.25f);
                            m_ShowingDeck = true;
                        }
                        m_UserInteraction = true;
                        m_PlayerCanDrag = true;
                        OnlineModeRound();
                        break;
                    case Data.GameMode.OfflineCampaign:
                        // An unskipped tutorial hands interaction to ProcessTutorial. A skipped
                        // one reveals the deck and unlocks input directly; both still run the
                        // boost timer.
                        if (PlayerManager.Instance.inTutorial) {
                            if (!PlayerManager.Instance.skipTutorial) {
                                ProcessTutorial();
                            } else {
                                if (!m_ShowingDeck) {
                                    ShowCards(1f, 0.25f, -1);
                                    ShowEnemyPanel(1f, 0.25f);
                                    m_ShowingDeck = true;
                                }
                                m_UserInteraction = true;
                                m_PlayerCanDrag = true;
                            }                            
                            OnlineModeRound();
                        }
                        else {
                            if (!m_ShowingDeck) {
                                ShowCards(1f, 0.25f, -1);
                                ShowEnemyPanel(1f, 0.25f);
                                m_ShowingDeck = true;
                            }
                            m_UserInteraction = true;
                            m_PlayerCanDrag = true;
							OnlineModeRound ();
                        }
                        break;
                    default:
                        if (!m_ShowingDeck) {
                            ShowCards(1f, 0.25f, -1);
                            ShowEnemyPanel(1f, 0.25f);
                            m_ShowingDeck = true;
                        }
                        m_UserInteraction = true;
                        m_PlayerCanDrag = true;
						OnlineModeRound ();
                        break;
                }

                // Yielding null gives one check per frame, and lets IsGameOver see frigate deaths
                // and m_ForcedGameEnd set elsewhere.
                yield return null;
            }
        }
     
        /// <summary>
        /// Removes the given ships one by one, waiting rate seconds before each removal. Ships
        /// whose lane is 0 or below are skipped without waiting.
        /// </summary>
        IEnumerator Despawn (List<Target> ships, float rate) {
			for (int i = 0; i < ships.Count; ++i) {
				var e = ships [i].entity;
				if (e.lane <= 0f) {
					continue;
				}
				yield return new WaitForSeconds (rate);
				Events.Despawn (e);
				Events.Kill (e);
				// Stepping i back makes the next pass read the same slot again, so the loop relies
				// on each kill taking that entry out of ships.
				--i;
			}
        }

        

		/// <summary>
		/// Deploys one police card for the CPU at the top of the given lane, at half the CPU
		/// frigate's level.
		/// </summary>
		void SpawnPolice(float lane) {
            var data = database.GetCardDefinition(m_PoliceId);
			var position = GameArea.instance.GetWorldLaneStart (lane, FieldOrigin.Top);
			position = GameArea.instance.GetPositionInField (position, FieldConstraint.None);
            var level = GameArea.instance.GetFrigate(PlayerType.Cpu).target.entity.level / 2;
			GameArea.instance.Deploy (data, level, PlayerType.Cpu, position, 0f);
        }

        /// <summary>
        /// Decides the winner and loser, hides the HUD, zooms both cameras, queues FakeOnLine end
        /// taunts and disconnects from Photon. Unless the game was force-ended, it then clears the
        /// winner's ships and stages the loser's frigate explosion.
        /// </summary>
        IEnumerator BattleEndSequence() {
            m_UserInteraction = false;
			var tid = -1;
			bool draw = false;
			// In an ambush outside the campaign the winner follows only whether the human frigate
			// died: id 0 if it did, otherwise 1. Other modes ask BattleManager, and -1 from there
			// is treated as a draw.
			if (m_AmbushMode && !PlayerManager.Instance.playingCampaign) {
				if (GameArea.instance.GetFrigate (PlayerType.Human).target.dead) {
					tid = 0;
				} else {
					tid = 1;
				}
			} else {
				tid = BattleManager.instance.DetermineWinner ();
				if (tid == -1) {
					Debug.LogError ("Game is over but cannot get the winner team id!");
					draw = true;
				}
			}
			GameArea.instance.HideHUD ();
            // Both zooms run in parallel with the rest of this sequence, over 3 seconds from a
            // 60-degree field of view.
            StartCoroutine(MainCameraFOVAnimation(3f, 60f, 30f));
            StartCoroutine(BackgroundFOVAnimation(3f, 60f, 30f));

            ShowMessage(Language.Get("MATCH_OVER"), 1f);
            Data.PlayerType winner, losser;
			if (!draw) {
				// The id is cast straight to PlayerType, and the loser is the other of ids 0 and
				// 1: id 0 gives loser 1, and id 1 gives loser 0.
				winner = (Data.PlayerType)tid;
				losser = (Data.PlayerType)((tid + 1) % 2);
			} else {
				losser = winner = (Data.PlayerType)(-1);
			}
           
            if (PlayerManager.Instance.gameMode == Data.GameMode.OnlineCampaign) {
                if (PlayerManager.Instance.playingGameType == Data.GameType.FakeOnLine) {
                    // When the winner's value is 0, a taunt of 2, 3 or 6 is chosen by the same
                    // thresholds as in ShowStarAnimation. Otherwise taunt 5 is queued only when
                    // the roll is above 0.65.
                    if ((int)winner == 0) {
                        int tauntFinalRandom = 2;
                        float randomTaunt = Random.value;
                        if (randomTaunt > 0.33f && randomTaunt <= 0.66f) tauntFinalRandom = 3;
                        else if (randomTaunt > 0.66f && randomTaunt <= 1f) tauntFinalRandom = 6;
                        else tauntFinalRandom = 2;
                        GameArea.instance.FakeOnlineTaunt(tauntFinalRandom,0.25f,1.25f);
                    } else {
                        if (Random.value > 0.65f){
                            // Play loser taunt..
                            GameArea.instance.FakeOnlineTaunt(5, 0.25f, 1.25f);
                        }
                    }
                }
            }
            PhotonNetwork.Disconnect ();
            // The loser frigate's position is read now, so the finale explosions appear where the
            // frigate stood even if it changes afterwards.
            var frigatePos = GameArea.instance.GetFrigate(losser).transform.position;

            // Despawn winning player's forces..
			if (!m_ForcedGameEnd && !draw) {
				var ships = GameArea.instance.GetTargets (winner);
				// If removing every ship at the normal rate would take longer than the threshold,
				// the threshold is split evenly across them. With a rate of 0.2 and a threshold of
				// 2, 20 ships get 0.1 s each (2 s total), while 5 ships keep 0.2 s.
				float rate = ships.Count * m_EndDestroyRate > m_EndDestroyThreshold ? m_EndDestroyThreshold / (float)ships.Count : m_EndDestroyRate;
				// Started without yield, so the winner's ships disappear while the loser's side is
				// being destroyed below.
				StartCoroutine (Despawn (ships, rate));
			}

            if (!m_ForcedGameEnd) {
                // Show loser's ship explosion..
				if (!draw && ShowFrigateExplosion (losser)) {
					// The loser's ships are killed inside this coroutine at the same capped rate,
					// and the finale waits for this to finish.
					var ships = GameArea.instance.GetTargets (losser);
					float rate = ships.Count * m_EndDestroyRate > m_EndDestroyThreshold ? m_EndDestroyThreshold / (float)ships.Count : m_EndDestroyRate;
					// As in Despawn, the index is stepped back after each kill, so the loop
					// advances only as entries leave ships.
					for (int i = 0; i < ships.Count; ++i) {
						yield return new WaitForSeconds (rate);
						var e = ships [i].entity;
						Events.Kill (e);
						--i;
					}

					// Eight small explosions at random offsets around the frigate, 0.05 to 0.3
					// seconds apart.
					for (int i = 0; i < 8; ++i) {
                        var offset = new Vector3(Random.Range(-3f, 3f), 2f, 0f);
                        var prefab = m_Explosions[Random.Range(0, m_Explosions.Length - 2)];
                        Instantiate(prefab, frigatePos + offset, Quaternion.identity);
                        AudioController.Play("explosion");
                        yield return new WaitForSeconds(Random.Range(0.05f, 0.3f));
                    }
                    // The last prefab fires first, rotated -90 degrees on X; half a second later
                    // the second-to-last fires, rotated 90 degrees on Y. A final 1-second wait
                    // lets them play out.
                    Instantiate(m_Explosions[m_Explosions.Length - 1], frigatePos, Quaternion.Euler(-90, 0, 0));
                    AudioController.Play("explosion");
                    yield return new WaitForSeconds(0.5f);
                    Instantiate(m_Explosions[m_Explosions.Length - 2], frigatePos, Quaternion.Euler(0, 90, 0));
                    AudioController.Play("explosion");
                    yield return new WaitForSeconds(1f);
				}
            } else {
                // A forced end skips all destruction and only pauses 3 seconds before the result
                // screen.
                yield return new WaitForSeconds(3f);
            }
        }

        /// <summary>
        /// Hides the star panels and player panels, fills the result screen from the intro's names
        /// and portraits, and reveals both star counts. About 2 seconds later it marks the side
        /// with more stars as winner, and shows neither banner on a tie. About 4 seconds pass in
        /// total.
        /// </summary>
        IEnumerator ShowBattleResult () {
            m_PlayerStarPanel.Hide();
            m_EnemyStarPanel.Hide();
            m_BRCpuName.text = m_CpuName.text;
            m_BRHumanName.text = m_HumanName.text;
            m_BRCpuPortrait.sprite = m_CpuPortrait.sprite;
            m_BRHumanPortrait.sprite = m_HumanPortrait.sprite;

            // Both panels fade out over 1 second with no delay, reusing the fade tweens from
            // Awake.
            HidePlayerPanel(1f, 0f);
            HideEnemyPanel(1f, 0f);
            m_BRResults.Show(true);
            yield return new WaitForSeconds (1f);
            
            m_BRHumanStars.SetNumberOfStars(m_CurrentGamePlayerStars);
            m_BRCpuStars.SetNumberOfStars(m_CurrentGameEnemyStars);
            m_BRCpuStars.PlayFX();
            m_BRHumanStars.PlayFX();
            yield return new WaitForSeconds(2f);
            
            if (m_CurrentGamePlayerStars > m_CurrentGameEnemyStars) {
                m_BRPlayerWinner.SetActive(true);
                m_BREnemyWinner.SetActive(false);
            } else if (m_CurrentGameEnemyStars > m_CurrentGamePlayerStars) {
                m_BREnemyWinner.SetActive(true);
                m_BRPlayerWinner.SetActive(false);
            } else {
                m_BREnemyWinner.SetActive(false);
                m_BRPlayerWinner.SetActive(false);
            }

            yield return new WaitForSeconds(1f);
        }
        /// <summary>
        /// Sets the field of view to initialFOV + increment × curve(elapsed / time) each frame.
        /// With 60 and 30 and a curve that ends at 1, the view widens from 60 to 90 degrees over
        /// the 3 seconds.
        /// </summary>
        IEnumerator MainCameraFOVAnimation (float time, float initialFOV, float increment) {
            var animationTime = 0f;
            m_GameCamera.fieldOfView = initialFOV;
            while (animationTime < time) {
                animationTime += Time.deltaTime;
                m_GameCamera.fieldOfView = initialFOV + increment * m_Ac.Evaluate (animationTime / time);
                yield return null;
            }
        }
        IEnumerator BackgroundFOVAnimation(float time, float initialFOV, float increment) {
            var animationTime = 0f;
            m_BackgroundCamera.fieldOfView = initialFOV;
            while (animationTime < time) {
                animationTime += Time.deltaTime;
                m_BackgroundCamera.fieldOfView = initialFOV + increment * m_Ac.Evaluate(animationTime / time);
                yield return null;
            }
        }

        /// <summary>
        /// Outside ambush mode the loser's frigate always explodes. In ambush mode it does only
        /// when the human lost or the CPU frigate is dead.
        /// </summary>
        bool ShowFrigateExplosion (PlayerType losser) {
            if (!m_AmbushMode) return true;
            if (losser == PlayerType.Human) return true;
            var cpuFrigate = GameArea.instance.GetFrigate (PlayerType.Cpu);
            if (cpuFrigate.target.dead) return true;
            return false;
        }

        /// <summary>
        /// Works out win, draw or defeat, credits crown victories in the online campaign, and after
        /// a quarter second records the matching result menu and transitions to scene 0.
        /// </summary>
        IEnumerator RoundEnding () {
            m_UserInteraction = false;
			bool win;
			// A forced defeat overrides the star comparison and is cleared here. If the stars are
			// also equal, the branch below still records a draw.
			if (m_ForceDefeat) {
				win = false;
				m_ForceDefeat = false;
			} else {
				win = m_CurrentGamePlayerStars > m_CurrentGameEnemyStars;
			}
            // If player playing online campaign..
            if (PlayerManager.Instance.gameMode == Data.GameMode.OnlineCampaign) {
				// In the online campaign, crowns are credited with the player's star count
				// whatever the outcome.
				PlayerManager.Instance.IncrementCrownVictories (m_CurrentGamePlayerStars);
            }
            yield return new WaitForSeconds(0.25f);
			if (win) {
				DataManager.Instance.SetReturningMenu (Data.MenuType.BattleResultWin);
			}else if(m_CurrentGamePlayerStars == m_CurrentGameEnemyStars){
				DataManager.Instance.SetReturningMenu(Data.MenuType.BattleResultDraw);
			}else{
				DataManager.Instance.SetReturningMenu(Data.MenuType.BattleResultDefeat);
			}

            var enumValues = System.Enum.GetValues(typeof(TKit.PixelateTransition.PixelateFinalScaleEffect));
            var randomScaleEffect = (TKit.PixelateTransition.PixelateFinalScaleEffect)enumValues.GetValue(Random.Range(0, enumValues.Length));
            var pixelater = new TKit.PixelateTransition() { nextScene = 0, finalScaleEffect = randomScaleEffect, duration = 1f };
            TKit.TransitionKit.instance.transitionWithDelegate(pixelater);
        }

        #endregion

        #region Helpers

        /// <summary>
        /// The game is over once BattleManager reports a destroyed frigate (any value of 0 or more)
        /// or m_ForcedGameEnd has been set by OnlineModeRound or IncrementStars.
        /// </summary>
        public bool IsGameOver() {
            return BattleManager.instance.FrigateDestroyed() >= 0 || m_ForcedGameEnd;
        }

        /// <summary>
        /// Linear search through the database's card definitions. It returns the first entry with a
        /// matching id, or null when none matches.
        /// </summary>
        public CardDefinition GetCardDefinition(int id) {
            var definitions = m_Database.cardDefinitions;
            for (int i = 0; i < definitions.Count; ++i) {
                var item = m_Database.cardDefinitions[i];
                if (item.id == id) {
                    return item;
                }
            }
            return null;
        }

        #endregion
    }
}
