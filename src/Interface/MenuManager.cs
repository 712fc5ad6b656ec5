/*
 * Runs the main menu scene from one singleton component that holds references to every tab,
 * full-screen overlay and modal popup. Navigation funnels into SetNewMenuState, which records the
 * current MenuType, refreshes the status bar, clears spawned render objects, switches the matching
 * tab or overlay on and the others off, logs the screen and initializes the shown view. Public
 * Show and Open methods first set shared fields, such as which crate to open and from which path,
 * that the state switch then reads. Every popup fades in a dimmed background and a CanvasGroup and
 * raises a modal flag that makes the per-frame back-key handling stand down.
 */
namespace Interface {
    using UnityEngine;
    using System;
    using System.Collections.Generic;
    using Core;
    using Data;
    using Game;
    using Metrics;
    using Prime31.ZestKit;
    using UnityEngine.UI;

    /// <summary>
    /// Other code reaches this object through MenuManager.instance, which the Singleton base
    /// provides. Most scene references below are assigned in the Inspector and are used without
    /// null checks, so each one that a called path touches must be wired in the scene.
    /// </summary>
    public class MenuManager : Singleton<MenuManager> {

        #region POPUP Settings

        /// <summary>
        /// The In time and ease values fade each popup's CanvasGroup to alpha 1, and the Out values
        /// fade it back to 0. The Bg values drive ShowBg and HideBg, which tween the popup root's
        /// Image between 70% black and fully transparent.
        /// </summary>
        [Header("Popup Settings")]
        [SerializeField]
        private float m_PopupInTime;
        [SerializeField]
        private float m_PopupOutTime;
        [SerializeField]
        private EaseType m_PopupInEase;
        [SerializeField]
        private EaseType m_PopupOutEase;

        [SerializeField]
        private float m_PopupBgInTime;

        [SerializeField]
        private float m_PopupBgOutTime;
        [SerializeField]
        private EaseType m_PopupBgInEase;
        [SerializeField]
        private EaseType m_PopupBgOutEase;

        #endregion

        #region HUD GAME OBJECTS

        /// <summary>
        /// Used only by GoToBattle, which loads the "Game" scene through it after the menu has been
        /// torn down.
        /// </summary>
        [Header("Scene Loader")]
        [SerializeField]
        private SceneLoader m_SceneLoader;

        /// <summary>
        /// SetNewMenuState refreshes currencies and level on every transition, so values changed on
        /// one screen show up on the next screen without an extra call.
        /// </summary>
        [Header("Status bar")]
        [SerializeField]
        private StatusViewManager m_StatusBar;

        /// <summary>
        /// After a tab state only one of these five is active. Every overlay state deactivates all
        /// five through DisableTabs before it turns on its own overlay.
        /// </summary>
        [Header("Tabs")]
        [SerializeField]
        private GameModeView m_GameModesTab;
        [SerializeField]
        private CollectionViewManager m_CollectionTab;
        [SerializeField]
        private ShopViewManager m_ShopTab;
        [SerializeField]
        private CommunityViewManager m_CommunityTab;
        [SerializeField]
        private CratesSectionView m_CratesTab;

        /// <summary>
        /// ActiveTabBackground indexes this array by screen: 0 EventSelection, 1 Collection, 2
        /// Shop, 3 Community, 4 Crates. SetTitleColotBackground walks this array's length while it
        /// writes m_TabsTitle, so m_TabsTitle needs at least as many entries.
        /// </summary>
        [Header("Tab Backgrounds")]
        [SerializeField]
        private GameObject[] m_TabsBackgrounds;


        /// <summary>
        /// Each badge is refreshed by its own Refresh method, and RefreshAllBadges updates all five
        /// at once when the menu returns to a tab.
        /// </summary>
        [Header("Badges section")]
        [SerializeField]
        private BadgeView m_CollectionBadges;
        [SerializeField]
        private BadgeView m_EventBadges;
        [SerializeField]
        private BadgeView m_ShopBadges;
        [SerializeField]
        private BadgeView m_CommunityBadge;
        [SerializeField]
        private BadgeView m_CratesBadge;


        [Header("Navigation")]
        [SerializeField]
        private GameObject m_Navigation;


        /// <summary>
        /// DisableOverlays hides all fifteen of these views. Each overlay state in SetNewMenuState
        /// turns on at most one of them and sets the other fourteen to inactive explicitly.
        /// </summary>
        [Header("Overlays")]
        [SerializeField]
        private MissionViewManager m_PreviewBattleMenu;
        [SerializeField]
        private DetailViewManager m_CardDetailMenu;
        [SerializeField]
        private FrigateDetailViewManager m_FrigateDetailMenu;
        [SerializeField]
        private DetailedFieldCardOverview m_FieldCardOverview;
        [SerializeField]
        private DetailedFrigateOverview m_FrigrateOverview;
        [SerializeField]
        private CrateBoxView m_CrateView;
        [SerializeField]
        private SplashView m_Splash;
        [SerializeField]
        private BattleResultAndRewardView m_BattleResultView;
        [SerializeField]
        private UnlockUnitView m_UnlockUnitView;
        [SerializeField]
        private PlayerLvlUpView m_PlayerLvlUpView;
        [SerializeField]
        private PortraitViewManager m_PortraitsView;
        [SerializeField]
        private PlayerProfileView m_PlayerProfileView;
        [SerializeField]
        private MenuSettingsView m_SettingsMenuView;
        [SerializeField]
        private DetailArenaViewManager m_ArenasPreview;
		[SerializeField]
		private OnboardingView m_OnBoardingView;


        /// <summary>
        /// Each popup below pairs a view with a second object. ShowBg activates the view's
        /// GameObject and dims the Image on it, if there is one. The second object's CanvasGroup
        /// alpha is what fades in and out, so that object must carry a CanvasGroup.
        /// </summary>
        [Header("CrateDetailView Popup")]
        [SerializeField]
        private UnlockCrateDetailView m_CratePopup;
        [SerializeField]
        private GameObject m_CrateToAnim;


        [Header("Trainning Popup")]
        [SerializeField]
        private TrainningPopUpView m_TrainningPopUp;
        [SerializeField]
        private GameObject m_TrainningToAnim;


        [Header("NoEmpty space Popup")]
        [SerializeField]
        private NoEmptySpacePopup m_NoSpacePopUp;
        [SerializeField]
        private GameObject m_NoSpacePopUpToAnim;

        [Header("Save Cloud Popup")]
        [SerializeField]
        private SaveCloudPopUp m_SaveCloudPopUp;
        [SerializeField]
        private GameObject m_SaveCloudPopUpToAnim;


        [Header("Load Cloud Popup")]
        [SerializeField]
        private LoadCloudPopUp m_LoadCloudPopUp;
        [SerializeField]
        private GameObject m_LoadCloudPopUpToAnim;

        [Header("Review Popup")]
        [SerializeField] 
        private ReviewPopUp m_ReviewPopUp;
        [SerializeField]
        private GameObject m_ReviewPopUpToAnim;

        [Header("Reddit Popup")]
        [SerializeField]
        private RedditPopUpView m_RedditPopUp;
        [SerializeField]
        private GameObject m_RedditToAnim;


        [Header("Exit Popup")]
        [SerializeField]
        private ExitPopUpView m_ExitPopUp;
        [SerializeField]
        private GameObject m_ExitToAnim;


        [Header("Buy Card Popup")]
        [SerializeField]
        private BuyCardPopUp m_BuyCardPopUp;
        [SerializeField]
        private GameObject m_BuyCardPopUpToAnim;

        [Header("Daily Reward Popup")]
        [SerializeField]
        private DailyRewardPopup m_DRPopUp;
        [SerializeField]
        private GameObject m_DRPopUpToAnim;

        [Header("Unlocked Popup")]
        [SerializeField]
        private UnlockedPopUp m_UnlockedPopUp;
        [SerializeField]
        private GameObject m_UnlockedPopUpToAnim;

        [Header("Card Reduced info Popup")]
        [SerializeField]
        private CardReducedInfo m_CardReducedPopUp;
        [SerializeField]
        private GameObject m_CardReducedPopUpToAnim;

        [Header("Card Min info Popup")]
        [SerializeField]
        private CardMinInfo m_CardMinInfoPopUp;
        [SerializeField]
        private GameObject m_CardMinInfoPopUpToAnim;

        [Header("Credits Popup")]
        [SerializeField]
        private CreditsPopUp m_CreditsPopUp;
        [SerializeField]
        private GameObject m_CreditsPopUpToAnim;

        [Header("Frigate Reduced info Popup")]
        [SerializeField]
        private FrigateReducedInfo m_FrigateReducedPopUp;
        [SerializeField]
        private GameObject m_FrigateReducedPopUpToAnim;

        [Header("Spice Popup")]
        [SerializeField]
        private BuySpicePopUp m_BuySpicePopUp;
        [SerializeField]
        private GameObject m_BuySpicePopUpToAnim;

        [Header("Exchange Gems Popup")]
        [SerializeField]
        private ExchangeGemsPopUp m_ExchangePopUp;
        [SerializeField]
        private GameObject m_ExchangePopUpToAnim;

        [Header("Reset Popup")]
        [SerializeField]
        private ResetPopupView m_ResetPopUp;
        [SerializeField]
        private GameObject m_ResetPopUpToAnim;

        [Header("Rage Quit PopUp")]
        [SerializeField]
        private RageQuitPopUpView m_RagePopUp;
        [SerializeField]
        private GameObject m_RagePopUpToAnim;



        #endregion

        #region Menu

        [Header("Entry Menu")]
        [SerializeField]
        private MenuType m_DefaultEntryMenu;
        /// <summary>
        /// The state most recently passed to SetNewMenuState. The back-key handler reads it to
        /// decide where Escape leads.
        /// </summary>
        private MenuType m_CurrentMenu;

        /// <summary>
        /// Index into m_Database.playerStages, used by GetCurrentPlayerStage. It must stay within
        /// that list's range.
        /// </summary>
        [SerializeField]
        private int m_SelectedPlayer;

        /// <summary>
        /// Toggle and title order as TabClicked reads it: 0 Collection, 1 EventSelection, 2 Shop, 3
        /// Community, 4 Crates. For indices 0 and 1 this differs from the m_TabsBackgrounds order.
        /// </summary>
        [Header("Menu Navegation")]
        [SerializeField]
        private Toggle[] m_Tabs;
        [SerializeField]
        private Text[] m_TabsTitle;
        [SerializeField]
        private Color m_TabSelectedColor;
        [SerializeField]
        private Color m_TabDeselectedColor;


        #endregion

        #region Renders

        /// <summary>
        /// Parent object for spawned render objects. CleanRenders destroys all of its children on
        /// every state change and before a battle loads.
        /// </summary>
        [Header("Renders")]
        [SerializeField]
        private GameObject m_Renders;

        #endregion

        #region Floating

        /// <summary>
        /// Every ShowWarningMessage call goes through this floating text, including the locked-shop
        /// and locked-door notices.
        /// </summary>
        [Header("Floating backup")]
        [SerializeField]
        private FloatingText m_FloatingText;

        /// <summary>
        /// CameraArtifact triggers this distortion as visual feedback, usually paired with a beep
        /// sound on button presses.
        /// </summary>
        [Header("Noise effect")]
        [SerializeField]
        private CameraFilterArtifact m_CameraGlitch;

        /// <summary>
        /// ShowStatusBarTooltip addresses entries 0 to 7 and ShowDropChances addresses entry 8, so
        /// the array needs at least nine elements.
        /// </summary>
        [Header("ToolTip Layer")]
        [SerializeField]
        private ToolTipBoxDescription[] m_StatusBarToolTip;


        /// <summary>
        /// ShowInAppWarningPopUp and HideInAppWarningPopUp show and hide this box.
        /// </summary>
        [Header("Purchase Layer")]
        [SerializeField]
        private ToolTipBoxDescription m_WarningMessage;

        /// <summary>
        /// ShowWarningMessage hands this value to the floating text as the display duration of
        /// every message.
        /// </summary>
        [Header("Warning messages")]
        //Temporal popup fields
        [SerializeField]
        private float m_WarningMsgTime = 1.5f;

        private const string m_iOSAppID = "YOUR_IOS_APP_ID";
        /// <summary>
        /// DetermineStoreURL fills {0} with Application.identifier. It applies this template
        /// without any platform check.
        /// </summary>
        private const string AndroidRatingURI = "http://play.google.com/store/apps/details?id={0}";
        private const string iOSRatingURI = "itms://itunes.apple.com/us/app/apple-store/{0}?mt=8";
        /// <summary>
        /// StoreRedirect rebuilds this on each call through DetermineStoreURL before opening it.
        /// </summary>
        private string m_StoreUrl;

        #endregion

        #region Labels to forze refresh

        /// <summary>
        /// RefreshTabLabels rewrites these from the Language table so that already drawn labels
        /// pick up a new language.
        /// </summary>
        [Header("Labels to force Update")]
        [SerializeField]
        private Text m_Tab0;
        [SerializeField]
        private Text m_Tab1;
        [SerializeField]
        private Text m_Tab2;
        [SerializeField]
        private Text m_Tab3;
        [SerializeField]
        private Text m_Tab4;
        [SerializeField]
        private Text m_LblRankings;

        #endregion

        #region LetterBoxing Stuff

        [Header("LetterBoxing stuff")]
        [SerializeField]
        private GameObject m_LetterBoxingCamera;
        [SerializeField]
        private GameObject m_LetterBoxingCanvas;
        /// <summary>
        /// Active in every state except Splash. SetNewMenuState sets it on each transition, so it
        /// never stays stale from a previous screen.
        /// </summary>
        [SerializeField]
        private GameObject m_LetterBoxingSolver;

        #endregion


        #region PROPERTIES

        /// <summary>
        /// Index into m_StatusBarToolTip of the last box shown, or -1 for none.
        /// HideStatusBarTooltip hides only that box and leaves the index as it is.
        /// </summary>
        private int m_VisibleToolTip = -1;
        /// <summary>
        /// Picks the sub-screen when EventSelection is entered: 0 shows act missions, 1 shows arena
        /// selection, any other value shows game-mode selection. ShowPreviusGameMode and the back
        /// key set it. ShowEventMenu and TabClicked leave it unchanged, so the last value carries
        /// over into later entries.
        /// </summary>
        private int m_SpecificGameMode = -1;
        private int m_SelectedEventId;
        private int m_PhraseId;
        private FrigateData m_EnemyFrigateData;
        /// <summary>
        /// Set by callers through returningMenu before they open a detail view, and read by
        /// HideDetailView to pick the screen to go back to. Until a caller sets it, it holds
        /// default(MenuType).
        /// </summary>
        private MenuType m_ReturningMenu;
        /// <summary>
        /// Together with the three flags below, this tells the OpenFreeCrate state what to open and
        /// how. A crown shipment takes precedence over a campaign crate. When both flags are false,
        /// the regular crate view is built from type, store origin and sector.
        /// </summary>
        private CrateType m_CrateToOpen;
        /// <summary>
        /// -1 means no sector. ShowOpenContainer and OpenSlotCrate set it, and the tab-return
        /// methods reset it to -1. The other crate openers leave whatever value was last stored.
        /// </summary>
        private int m_CrateToOpenSector = -1;
        private bool m_OpenCrownShipment;
        private bool m_OpenedFromStore;
        private bool m_CampaignCrate;
        /// <summary>
        /// Other code sets this. The EventSelection state and HideResetPopUp read it, and
        /// ShowUnlockedPopUp clears it so the popup appears once per request.
        /// </summary>
        private bool m_ShowUnlockPopUp;
        public GameObject renders { get { return m_Renders; } }
        public MenuType currentMenu { get { return m_CurrentMenu; } }
        public MenuType returningMenu { set { m_ReturningMenu = value; } get { return m_ReturningMenu; } }
        public bool showUnlockPopUp { set { m_ShowUnlockPopUp = value; } get { return m_ShowUnlockPopUp; } }
        public int selectedEventId {  get { return m_SelectedEventId; } }

        public FrigateData enemyFrigateData
        {
            get { return m_EnemyFrigateData; }
            set { m_EnemyFrigateData = value; }
        }

        public int crateToOpenSector
        {
            get
            {
                return m_CrateToOpenSector;
            }
            set
            {
                m_CrateToOpenSector = value;
            }
        }

        /// <summary>
        /// True from a popup's Show call until its Hide call. It is a single flag, not a count, so
        /// the Hide that runs last decides its value. While it is set, the Escape handler does
        /// nothing.
        /// </summary>
        private bool m_ShowingModalPopUp;
        public bool showingModalPopUp { get { return m_ShowingModalPopUp; } }

        private GameEventData m_GameEvent;
        private Database m_Database;
        /// <summary>
        /// Set to true for the four tab screens Collection, EventSelection, Shop and Crates, and
        /// for Community. Every overlay state and the default case set it to false.
        /// </summary>
        private bool m_AllowSwipe;
        /// <summary>
        /// Set by BlockTabNavigation and cleared by EnableTabNavigation or Start. While it is true,
        /// TabClicked returns immediately.
        /// </summary>
        private bool m_BlockTabNav;
        /// <summary>
        /// ShowCardInfoFromBuyPopUp stores these, and ReturnToBuyCardPopUp reads them to reopen the
        /// buy popup with the same quantity and price.
        /// </summary>
        private int m_TempUnits;
        private int m_TempPrice;

        public bool blockTabNav { get { return m_BlockTabNav; } }
        #endregion


        #region MONOBEHAVIOUR METHODS

        /// <summary>
        /// Caches the database, applies saved audio settings, creates a GameEventData from the
        /// first event definition, builds the entry screen chosen by DataManager and starts menu
        /// music. gameEventDefinitions must be non-empty, because index 0 is read without a check.
        /// </summary>
        private void Start() {
            //Initialize Database
            m_Database = DataManager.Instance.gameDatabase;

            //Initialize audio settigs
            int musicProfile = 1;
            int fxProfile = 1;

            // A missing key keeps the default of 1. A stored 1 turns music on or sound unmuted,
            // and any other value, for example 0, turns it off.
            if (PlayerPrefs.HasKey("MusicProfile")) {
                musicProfile = PlayerPrefs.GetInt("MusicProfile");
            }
            if (PlayerPrefs.HasKey("FxProfile")) {
                fxProfile = PlayerPrefs.GetInt("FxProfile");
            }

            AudioController.Instance.musicEnabled = musicProfile == 1 ? true : false;
            AudioController.Instance.soundMuted = fxProfile == 1 ? false : true;

            //Initial game event
            m_GameEvent = GameEventData.Create(m_Database.gameEventDefinitions[0], -1);

            //Entry menu
            SetNewMenuState(DataManager.Instance.nextMenuToLoad);

            // Clears only the flag. Toggle interactivity is left as it is, unlike
            // EnableTabNavigation, which also makes every toggle interactable again.
            m_BlockTabNav = false;

            //Start Music

            AudioController.PlayMusic("menu");
        }

        /// <summary>
        /// Makes TabClicked ignore both user presses and calls from code, for example
        /// ShowCratesMenu, and greys out the toggles so they cannot be pressed.
        /// </summary>
        public void BlockTabNavigation() {
            m_BlockTabNav = true;

            for (int i = 0; i < m_Tabs.Length; i++) {
                m_Tabs[i].interactable = false;
            }
        }

        /// <summary>
        /// Reverses BlockTabNavigation: clears the flag and makes every tab toggle interactable
        /// again.
        /// </summary>
        public void EnableTabNavigation() {
            m_BlockTabNav = false;

            for (int i = 0; i < m_Tabs.Length; i++) {
                m_Tabs[i].interactable = true;
            }
        }

        /// <summary>
        /// Forwards to the game-mode view's hint so other code can advance the on-screen guidance
        /// without holding a reference to that view.
        /// </summary>
        public void ShowNextTip() {
            GameModeView.instance.ShowHandOverTheNextAction();
        }
        #endregion


        #region BACKGROUND METHODS

        /// <summary>
        /// Turns on only the background at tabId. For example, 2 shows only the Shop background. An
        /// id outside the array, such as -1, hides all of them.
        /// </summary>
        private void ActiveTabBackground(int tabId) {
            for (int j = 0; j < m_TabsBackgrounds.Length; j++) {

                if (j == tabId) {
                    m_TabsBackgrounds[j].SetActive(true);
                } else {
                    m_TabsBackgrounds[j].SetActive(false);
                }
            }
        }

        /// <summary>
        /// Colors the title at tabId with the selected color and all the others with the deselected
        /// color. Callers pass toggle order, for example 1 for EventSelection, not background
        /// order.
        /// </summary>
        private void SetTitleColotBackground(int tabId) {

            for (int j = 0; j < m_TabsBackgrounds.Length; j++) {

                if (j == tabId) {
                    m_TabsTitle[j].color = m_TabSelectedColor;
                } else {
                    m_TabsTitle[j].color = m_TabDeselectedColor;
                }
            }
        }

        #endregion

        #region MENU CONTROL METHODS

        /// <summary>
        /// Tab states call this last, after any popups they opened. Popups are not in this list, so
        /// they stay visible over the tab.
        /// </summary>
        private void DisableOverlays() {
            m_PreviewBattleMenu.gameObject.SetActive(false);
            m_CardDetailMenu.gameObject.SetActive(false);
            m_FrigateDetailMenu.gameObject.SetActive(false);
            m_FieldCardOverview.gameObject.SetActive(false);
            m_FrigrateOverview.gameObject.SetActive(false);
            m_CrateView.gameObject.SetActive(false);
            m_Splash.gameObject.SetActive(false);
            m_BattleResultView.gameObject.SetActive(false);
            m_UnlockUnitView.gameObject.SetActive(false);
            m_PlayerLvlUpView.gameObject.SetActive(false);
            m_PortraitsView.gameObject.SetActive(false);
            m_PlayerProfileView.gameObject.SetActive(false);
            m_SettingsMenuView.gameObject.SetActive(false);
            m_ArenasPreview.gameObject.SetActive(false);
            m_OnBoardingView.gameObject.SetActive(false);
        }

        /// <summary>
        /// Each overlay state calls this so that no tab content shows behind the overlay.
        /// </summary>
        private void DisableTabs() {
            m_GameModesTab.gameObject.SetActive(false);
            m_CollectionTab.gameObject.SetActive(false);
            m_ShopTab.gameObject.SetActive(false);
            m_CommunityTab.gameObject.SetActive(false);
            m_CratesTab.gameObject.SetActive(false);
        }

        /// <summary>
        /// Unity's Destroy takes effect at the end of the frame, so enumerating the transform while
        /// destroying children visits every child. The children vanish after the current frame.
        /// </summary>
        public void CleanRenders() {
            foreach (Transform child in m_Renders.transform) {
                Destroy(child.gameObject);
            }
        }

        /// <summary>
        /// Shows the purchase warning box with a fixed title key and body key.
        /// HideInAppWarningPopUp closes it.
        /// </summary>
        public void ShowInAppWarningPopUp() {
            m_WarningMessage.Show ("TOOLTIP_TITLE_IN_APP", "TOOLTIP_IN_APP");
        }

        public void HideInAppWarningPopUp() {
            m_WarningMessage.Hide ();
        }

        public void UpdatePlayerCurrencies() {
            m_StatusBar.UpdatePlayerCurrencies();
        }

        /// <summary>
        /// amount defaults to 0 and is passed straight to the status bar's level update.
        /// </summary>
        public void UpdatePlayerLvl(int amount=0) {
            m_StatusBar.UpdateLvlAttributes(amount);
        }


        /// <summary>
        /// Tap feedback used throughout, normally right after a beep sound plays.
        /// </summary>
        public void CameraArtifact() {
            m_CameraGlitch.ApplyDistortion ();
        }


        /// <summary>
        /// Central screen switch. It records the state, refreshes the status bar and letterboxing,
        /// then runs one case that logs analytics, destroys renders, sets which tab or overlay is
        /// active, initializes the view and sets the swipe flag. Detail and overview states are not
        /// initialized here, so their callers fill the view right after this returns.
        /// </summary>
        private void SetNewMenuState(MenuType newMenuState) {
            m_CurrentMenu = newMenuState;

            m_StatusBar.UpdatePlayerCurrencies();
            m_StatusBar.UpdateLvlAttributes();


            // Splash is the only state that turns the letterboxing solver off. Every other state
            // turns it back on.
            if(m_CurrentMenu != MenuType.Splash) {
                m_LetterBoxingSolver.SetActive(true);

            } else {
                m_LetterBoxingSolver.SetActive(false);
            }

            // Overlay cases set every overlay explicitly instead of calling DisableOverlays, so
            // the chosen overlay is switched on without first being switched off in the same call.
            switch (m_CurrentMenu) {
                // The preview overlay is initialized with PlayerManager.Instance.activeEvent, so
                // that event must be set before this state is entered.
                case MenuType.EventPreview:

                    AnalyticsHelper.instance.LogScreen("EventPreview");

                    CleanRenders();
                    DisableTabs();
                    m_PreviewBattleMenu.gameObject.SetActive(true);
                    m_CardDetailMenu.gameObject.SetActive(false);
                    m_FrigateDetailMenu.gameObject.SetActive(false);
                    m_FieldCardOverview.gameObject.SetActive(false);
                    m_FrigrateOverview.gameObject.SetActive(false);
                    m_CrateView.gameObject.SetActive(false);
                    m_Splash.gameObject.SetActive(false);
                    m_BattleResultView.gameObject.SetActive(false);
                    m_UnlockUnitView.gameObject.SetActive(false);
                    m_PlayerLvlUpView.gameObject.SetActive(false);
                    m_PortraitsView.gameObject.SetActive(false);
                    m_PlayerProfileView.gameObject.SetActive(false);
                    m_SettingsMenuView.gameObject.SetActive(false);
                    m_ArenasPreview.gameObject.SetActive(false);
                    m_OnBoardingView.gameObject.SetActive(false);

                    m_PreviewBattleMenu.InitEventView(PlayerManager.Instance.activeEvent);
                    m_AllowSwipe = false;
                    break;

                // The same preview overlay as EventPreview, initialized for an online versus
                // match. It takes no argument from this class.
                case MenuType.VsOnlinePreview:
                    AnalyticsHelper.instance.LogScreen("VsOnlinePreview");

                    CleanRenders();
                    DisableTabs();
                    m_PreviewBattleMenu.gameObject.SetActive(true);
                    m_CardDetailMenu.gameObject.SetActive(false);
                    m_FrigateDetailMenu.gameObject.SetActive(false);
                    m_FieldCardOverview.gameObject.SetActive(false);
                    m_FrigrateOverview.gameObject.SetActive(false);
                    m_CrateView.gameObject.SetActive(false);
                    m_Splash.gameObject.SetActive(false);
                    m_BattleResultView.gameObject.SetActive(false);
                    m_UnlockUnitView.gameObject.SetActive(false);
                    m_PlayerLvlUpView.gameObject.SetActive(false);
                    m_PortraitsView.gameObject.SetActive(false);
                    m_PlayerProfileView.gameObject.SetActive(false);
                    m_SettingsMenuView.gameObject.SetActive(false);
                    m_ArenasPreview.gameObject.SetActive(false);
                    m_OnBoardingView.gameObject.SetActive(false);

                    m_PreviewBattleMenu.InitVSOnlineBattlePreview();
                    m_AllowSwipe = false;
                    break;

				// The preview overlay set up for the weekly battle, logged under its own screen
				// name.
				case MenuType.WeeklyEventPreview:
					AnalyticsHelper.instance.LogScreen("WeeklyBattlePreview");

					CleanRenders();
					DisableTabs();
					m_PreviewBattleMenu.gameObject.SetActive(true);
					m_CardDetailMenu.gameObject.SetActive(false);
					m_FrigateDetailMenu.gameObject.SetActive(false);
					m_FieldCardOverview.gameObject.SetActive(false);
					m_FrigrateOverview.gameObject.SetActive(false);
					m_CrateView.gameObject.SetActive(false);
					m_Splash.gameObject.SetActive(false);
					m_BattleResultView.gameObject.SetActive(false);
					m_UnlockUnitView.gameObject.SetActive(false);
					m_PlayerLvlUpView.gameObject.SetActive(false);
					m_PortraitsView.gameObject.SetActive(false);
					m_PlayerProfileView.gameObject.SetActive(false);
					m_SettingsMenuView.gameObject.SetActive(false);
					m_ArenasPreview.gameObject.SetActive(false);
					m_OnBoardingView.gameObject.SetActive(false);

					m_PreviewBattleMenu.InitWeeklyBattlePreview();
					m_AllowSwipe = false;
					break;


                // The preview overlay set up with the training initializer.
                case MenuType.TrainingPreview:

                    AnalyticsHelper.instance.LogScreen("TrainningPreview");

                    CleanRenders();
                    DisableTabs();
                    m_PreviewBattleMenu.gameObject.SetActive(true);
                    m_CardDetailMenu.gameObject.SetActive(false);
                    m_FrigateDetailMenu.gameObject.SetActive(false);
                    m_FieldCardOverview.gameObject.SetActive(false);
                    m_FrigrateOverview.gameObject.SetActive(false);
                    m_CrateView.gameObject.SetActive(false);
                    m_Splash.gameObject.SetActive(false);
                    m_BattleResultView.gameObject.SetActive(false);
                    m_UnlockUnitView.gameObject.SetActive(false);
                    m_PlayerLvlUpView.gameObject.SetActive(false);
                    m_PortraitsView.gameObject.SetActive(false);
                    m_PlayerProfileView.gameObject.SetActive(false);
                    m_SettingsMenuView.gameObject.SetActive(false);
                    m_ArenasPreview.gameObject.SetActive(false);
                    m_OnBoardingView.gameObject.SetActive(false);

                    m_PreviewBattleMenu.InitTrainingBattlePreview();
                    m_AllowSwipe = false;
                    break;

                // Uses the same InitTrainingBattlePreview call as TrainingPreview and differs only
                // in the screen name it logs.
                case MenuType.OfflineCampaignPreview:
                    AnalyticsHelper.instance.LogScreen("OfflineCampaignPreview");

                    CleanRenders();
                    DisableTabs();
                    m_PreviewBattleMenu.gameObject.SetActive(true);
                    m_CardDetailMenu.gameObject.SetActive(false);
                    m_FrigateDetailMenu.gameObject.SetActive(false);
                    m_FieldCardOverview.gameObject.SetActive(false);
                    m_FrigrateOverview.gameObject.SetActive(false);
                    m_CrateView.gameObject.SetActive(false);
                    m_Splash.gameObject.SetActive(false);
                    m_BattleResultView.gameObject.SetActive(false);
                    m_UnlockUnitView.gameObject.SetActive(false);
                    m_PlayerLvlUpView.gameObject.SetActive(false);
                    m_PortraitsView.gameObject.SetActive(false);
                    m_PlayerProfileView.gameObject.SetActive(false);
                    m_SettingsMenuView.gameObject.SetActive(false);
                    m_ArenasPreview.gameObject.SetActive(false);
                    m_OnBoardingView.gameObject.SetActive(false);

                    m_PreviewBattleMenu.InitTrainingBattlePreview();
                    m_AllowSwipe = false;
                    break;

                // The preview overlay filled from campaign info. ReturnToCampaignPreview and
                // HideDetailView's default path refresh it later.
                case MenuType.CampaignPreview:
                    AnalyticsHelper.instance.LogScreen("CampaignPreview");

                    CleanRenders();
                    DisableTabs();
                    m_PreviewBattleMenu.gameObject.SetActive(true);
                    m_CardDetailMenu.gameObject.SetActive(false);
                    m_FrigateDetailMenu.gameObject.SetActive(false);
                    m_FieldCardOverview.gameObject.SetActive(false);
                    m_FrigrateOverview.gameObject.SetActive(false);
                    m_CrateView.gameObject.SetActive(false);
                    m_Splash.gameObject.SetActive(false);
                    m_BattleResultView.gameObject.SetActive(false);
                    m_UnlockUnitView.gameObject.SetActive(false);
                    m_PlayerLvlUpView.gameObject.SetActive(false);
                    m_PortraitsView.gameObject.SetActive(false);
                    m_PlayerProfileView.gameObject.SetActive(false);
                    m_SettingsMenuView.gameObject.SetActive(false);
                    m_ArenasPreview.gameObject.SetActive(false);
                    m_OnBoardingView.gameObject.SetActive(false);

                    m_PreviewBattleMenu.InitBattlePreviewWithCampaignInfo();
                    m_AllowSwipe = false;
                    break;

                // Shows the card detail overlay without filling it. ShowCardDetailView updates its
                // content right after this state switch.
                case MenuType.CardDetail:
                    AnalyticsHelper.instance.LogScreen("ReducedCardView");

                    CleanRenders();
                    DisableTabs();
                    m_PreviewBattleMenu.gameObject.SetActive(false);
                    m_CardDetailMenu.gameObject.SetActive(true);
                    m_FrigateDetailMenu.gameObject.SetActive(false);
                    m_FieldCardOverview.gameObject.SetActive(false);
                    m_FrigrateOverview.gameObject.SetActive(false);
                    m_CrateView.gameObject.SetActive(false);
                    m_Splash.gameObject.SetActive(false);
                    m_BattleResultView.gameObject.SetActive(false);
                    m_UnlockUnitView.gameObject.SetActive(false);
                    m_PlayerLvlUpView.gameObject.SetActive(false);
                    m_PortraitsView.gameObject.SetActive(false);
                    m_PlayerProfileView.gameObject.SetActive(false);
                    m_SettingsMenuView.gameObject.SetActive(false);
                    m_ArenasPreview.gameObject.SetActive(false);
                    m_OnBoardingView.gameObject.SetActive(false);
                    m_AllowSwipe = false;
                    break;

                // Shows the frigate detail overlay empty. ShowFrigateDetailView supplies the
                // frigate, level and selector afterwards.
                case MenuType.FrigateDetail:
                    AnalyticsHelper.instance.LogScreen("ReducedFrigateView");

                    CleanRenders();
                    DisableTabs();
                    m_PreviewBattleMenu.gameObject.SetActive(false);
                    m_CardDetailMenu.gameObject.SetActive(false);
                    m_FrigateDetailMenu.gameObject.SetActive(true);
                    m_FieldCardOverview.gameObject.SetActive(false);
                    m_FrigrateOverview.gameObject.SetActive(false);
                    m_CrateView.gameObject.SetActive(false);
                    m_Splash.gameObject.SetActive(false);
                    m_BattleResultView.gameObject.SetActive(false);
                    m_UnlockUnitView.gameObject.SetActive(false);
                    m_PlayerLvlUpView.gameObject.SetActive(false);
                    m_PortraitsView.gameObject.SetActive(false);
                    m_PlayerProfileView.gameObject.SetActive(false);
                    m_SettingsMenuView.gameObject.SetActive(false);
                    m_ArenasPreview.gameObject.SetActive(false);
                    m_OnBoardingView.gameObject.SetActive(false);
                    m_AllowSwipe = false;
                    break;

                // Shows the detailed card overview. ShowCardOverview, the next and previous
                // variants, and ShowCardInfoFromBuyPopUp each call a different initializer on it
                // afterwards.
                case MenuType.CardOverview:
                    AnalyticsHelper.instance.LogScreen("DetailedCardView");

                    CleanRenders();
                    DisableTabs();
                    m_PreviewBattleMenu.gameObject.SetActive(false);
                    m_CardDetailMenu.gameObject.SetActive(false);
                    m_FrigateDetailMenu.gameObject.SetActive(false);
                    m_FieldCardOverview.gameObject.SetActive(true);
                    m_FrigrateOverview.gameObject.SetActive(false);
                    m_CrateView.gameObject.SetActive(false);
                    m_Splash.gameObject.SetActive(false);
                    m_BattleResultView.gameObject.SetActive(false);
                    m_UnlockUnitView.gameObject.SetActive(false);
                    m_PlayerLvlUpView.gameObject.SetActive(false);
                    m_PortraitsView.gameObject.SetActive(false);
                    m_PlayerProfileView.gameObject.SetActive(false);
                    m_SettingsMenuView.gameObject.SetActive(false);
                    m_ArenasPreview.gameObject.SetActive(false);
                    m_OnBoardingView.gameObject.SetActive(false);
                    m_AllowSwipe = false;
                    break;

                // Shows the detailed frigate overview, which the frigate overview methods fill
                // after the switch.
                case MenuType.FrigateOverview:
                    AnalyticsHelper.instance.LogScreen("DetailedFrigateView");

                    CleanRenders();
                    DisableTabs();
                    m_PreviewBattleMenu.gameObject.SetActive(false);
                    m_CardDetailMenu.gameObject.SetActive(false);
                    m_FrigateDetailMenu.gameObject.SetActive(false);
                    m_FieldCardOverview.gameObject.SetActive(false);
                    m_FrigrateOverview.gameObject.SetActive(true);
                    m_CrateView.gameObject.SetActive(false);
                    m_Splash.gameObject.SetActive(false);
                    m_BattleResultView.gameObject.SetActive(false);
                    m_UnlockUnitView.gameObject.SetActive(false);
                    m_PlayerLvlUpView.gameObject.SetActive(false);
                    m_PortraitsView.gameObject.SetActive(false);
                    m_PlayerProfileView.gameObject.SetActive(false);
                    m_SettingsMenuView.gameObject.SetActive(false);
                    m_ArenasPreview.gameObject.SetActive(false);
                    m_OnBoardingView.gameObject.SetActive(false);
                    m_AllowSwipe = false;
                    break;

                // The only state that turns the letterboxing solver off, which the check above the
                // switch handles.
                case MenuType.Splash:
                    AnalyticsHelper.instance.LogScreen("Splash");

                    CleanRenders();
                    DisableTabs();
                    m_PreviewBattleMenu.gameObject.SetActive(false);
                    m_CardDetailMenu.gameObject.SetActive(false);
                    m_FrigateDetailMenu.gameObject.SetActive(false);
                    m_FieldCardOverview.gameObject.SetActive(false);
                    m_FrigrateOverview.gameObject.SetActive(false);
                    m_CrateView.gameObject.SetActive(false);
                    m_Splash.gameObject.SetActive(true);
                    m_BattleResultView.gameObject.SetActive(false);
                    m_UnlockUnitView.gameObject.SetActive(false);
                    m_PlayerLvlUpView.gameObject.SetActive(false);
                    m_PortraitsView.gameObject.SetActive(false);
                    m_PlayerProfileView.gameObject.SetActive(false);
                    m_SettingsMenuView.gameObject.SetActive(false);
                    m_ArenasPreview.gameObject.SetActive(false);
                    m_OnBoardingView.gameObject.SetActive(false);
                    m_AllowSwipe = false;
                    break;


                // Each of the four result states activates the result overlay and derives its
                // window mode from the game mode the player just played. Only the result type
                // passed at the end differs.
                case MenuType.BattleResultWin: {
                        AnalyticsHelper.instance.LogScreen("BattleResultWin");

                        CleanRenders();
                        DisableTabs();
                        m_PreviewBattleMenu.gameObject.SetActive(false);
                        m_CardDetailMenu.gameObject.SetActive(false);
                        m_FrigateDetailMenu.gameObject.SetActive(false);
                        m_FieldCardOverview.gameObject.SetActive(false);
                        m_FrigrateOverview.gameObject.SetActive(false);
                        m_CrateView.gameObject.SetActive(false);
                        m_Splash.gameObject.SetActive(false);
                        m_BattleResultView.gameObject.SetActive(true);
                        m_UnlockUnitView.gameObject.SetActive(false);
                        m_PlayerLvlUpView.gameObject.SetActive(false);
                        m_PortraitsView.gameObject.SetActive(false);
                        m_PlayerProfileView.gameObject.SetActive(false);
                        m_SettingsMenuView.gameObject.SetActive(false);

                        m_ArenasPreview.gameObject.SetActive(false);
                        m_OnBoardingView.gameObject.SetActive(false);

                        BattleResultWindowState windowType;
                        // Training and Versus show no reward. OfflineCampaign, OnlineCampaign and
                        // WeeklyEvent show the campaign result. Any other mode falls to the event
                        // result. For example, a WeeklyEvent win becomes ShowingCampaignResult
                        // with Win.
                        switch (PlayerManager.Instance.gameMode) {

                            case GameMode.Training:
                            case GameMode.Versus: {
                                    windowType = BattleResultWindowState.ShowingNoReward;

                                    break;
                                }

                            case GameMode.OfflineCampaign:
                            case GameMode.OnlineCampaign:
                            case GameMode.WeeklyEvent: {
                                    windowType = BattleResultWindowState.ShowingCampaignResult;

                                    break;
                                }

                            default: {
                                    windowType = BattleResultWindowState.ShowingEventResult;

                                    break;
                                }
                        }

                        m_BattleResultView.InitBattleResultView(windowType, BattleResultType.Win);
                        m_AllowSwipe = false;
                        break;
                    }

                // Same mode-to-window mapping as the win case, with a Lose result.
                case MenuType.BattleResultDefeat: {
                        AnalyticsHelper.instance.LogScreen("BattleResultDefeat");

                        CleanRenders();
                        DisableTabs();
                        m_PreviewBattleMenu.gameObject.SetActive(false);
                        m_CardDetailMenu.gameObject.SetActive(false);
                        m_FrigateDetailMenu.gameObject.SetActive(false);
                        m_FieldCardOverview.gameObject.SetActive(false);
                        m_FrigrateOverview.gameObject.SetActive(false);
                        m_CrateView.gameObject.SetActive(false);
                        m_Splash.gameObject.SetActive(false);
                        m_BattleResultView.gameObject.SetActive(true);
                        m_UnlockUnitView.gameObject.SetActive(false);
                        m_PlayerLvlUpView.gameObject.SetActive(false);
                        m_PortraitsView.gameObject.SetActive(false);
                        m_PlayerProfileView.gameObject.SetActive(false);
                        m_SettingsMenuView.gameObject.SetActive(false);
                        m_ArenasPreview.gameObject.SetActive(false);
                        m_OnBoardingView.gameObject.SetActive(false);

                        BattleResultWindowState windowType;
                        switch (PlayerManager.Instance.gameMode) {

                            case GameMode.Training:
                            case GameMode.Versus: {
                                    windowType = BattleResultWindowState.ShowingNoReward;
                                    break;
                                }

                            case GameMode.OfflineCampaign:
                            case GameMode.OnlineCampaign:
                            case GameMode.WeeklyEvent: {
                                    windowType = BattleResultWindowState.ShowingCampaignResult;
                                    break;
                                }

                            default: {
                                    windowType = BattleResultWindowState.ShowingEventResult;
                                    break;
                                }
                        }

                        m_BattleResultView.InitBattleResultView(windowType, BattleResultType.Lose);
                        m_AllowSwipe = false;
                        break;
                    }

                // Same mapping, with a Draw result.
                case MenuType.BattleResultDraw: {
                        AnalyticsHelper.instance.LogScreen("BattleResultDraw");

                        CleanRenders();
                        DisableTabs();
                        m_PreviewBattleMenu.gameObject.SetActive(false);
                        m_CardDetailMenu.gameObject.SetActive(false);
                        m_FrigateDetailMenu.gameObject.SetActive(false);
                        m_FieldCardOverview.gameObject.SetActive(false);
                        m_FrigrateOverview.gameObject.SetActive(false);
                        m_CrateView.gameObject.SetActive(false);
                        m_Splash.gameObject.SetActive(false);
                        m_BattleResultView.gameObject.SetActive(true);
                        m_UnlockUnitView.gameObject.SetActive(false);
                        m_PlayerLvlUpView.gameObject.SetActive(false);
                        m_PortraitsView.gameObject.SetActive(false);
                        m_PlayerProfileView.gameObject.SetActive(false);
                        m_SettingsMenuView.gameObject.SetActive(false);
                        m_ArenasPreview.gameObject.SetActive(false);
                        m_OnBoardingView.gameObject.SetActive(false);

                        BattleResultWindowState windowType;
                        switch (PlayerManager.Instance.gameMode) {

                            case GameMode.Training:
                            case GameMode.Versus: {
                                    windowType = BattleResultWindowState.ShowingNoReward;

                                    break;
                                }

                            case GameMode.OfflineCampaign:
                            case GameMode.OnlineCampaign:
                            case GameMode.WeeklyEvent: {
                                    windowType = BattleResultWindowState.ShowingCampaignResult;

                                    break;
                                }

                            default: {
                                    windowType = BattleResultWindowState.ShowingEventResult;

                                    break;
                                }
                        }

                        m_BattleResultView.InitBattleResultView(windowType, BattleResultType.Draw);
                        m_AllowSwipe = false;
                        break;
                    }

                // Same mapping, with a Surrender result.
                case MenuType.BattleResultSurrender: {
                        AnalyticsHelper.instance.LogScreen("BattleResultSurrender");

                        CleanRenders();
                        DisableTabs();
                        m_PreviewBattleMenu.gameObject.SetActive(false);
                        m_CardDetailMenu.gameObject.SetActive(false);
                        m_FrigateDetailMenu.gameObject.SetActive(false);
                        m_FieldCardOverview.gameObject.SetActive(false);
                        m_FrigrateOverview.gameObject.SetActive(false);
                        m_CrateView.gameObject.SetActive(false);
                        m_Splash.gameObject.SetActive(false);
                        m_BattleResultView.gameObject.SetActive(true);
                        m_UnlockUnitView.gameObject.SetActive(false);
                        m_PlayerLvlUpView.gameObject.SetActive(false);
                        m_PortraitsView.gameObject.SetActive(false);
                        m_PlayerProfileView.gameObject.SetActive(false);
                        m_SettingsMenuView.gameObject.SetActive(false);
                        m_ArenasPreview.gameObject.SetActive(false);
                        m_OnBoardingView.gameObject.SetActive(false);

                        BattleResultWindowState windowType;
                        switch (PlayerManager.Instance.gameMode) {

                            case GameMode.Training:
                            case GameMode.Versus: {
                                    windowType = BattleResultWindowState.ShowingNoReward;

                                    break;
                                }

                            case GameMode.OfflineCampaign:
                            case GameMode.OnlineCampaign:
                            case GameMode.WeeklyEvent: {
                                    windowType = BattleResultWindowState.ShowingCampaignResult;

                                    break;
                                }

                            default: {
                                    windowType = BattleResultWindowState.ShowingEventResult;

                                    break;
                                }
                        }

                        m_BattleResultView.InitBattleResultView(windowType, BattleResultType.Surrender);
                        m_AllowSwipe = false;
                        break;
                    }

                // Crate opening reuses the battle result overlay. Its initializer runs while that
                // overlay is already active and before the remaining overlays are switched off.
                case MenuType.OpenFreeCrate:
                    AnalyticsHelper.instance.LogScreen("OpenFreeCrate");

                    CleanRenders();
                    DisableTabs();
                    m_PreviewBattleMenu.gameObject.SetActive(false);
                    m_CardDetailMenu.gameObject.SetActive(false);
                    m_FrigateDetailMenu.gameObject.SetActive(false);
                    m_FieldCardOverview.gameObject.SetActive(false);
                    m_FrigrateOverview.gameObject.SetActive(false);
                    m_CrateView.gameObject.SetActive(false);
                    m_Splash.gameObject.SetActive(false);
                    m_BattleResultView.gameObject.SetActive(true);
                    m_UnlockUnitView.gameObject.SetActive(false);

                    // Checked in this order: crown shipment first, then campaign crate, then the
                    // regular crate. A regular crate uses the stored type, store origin and
                    // sector, for example Capsule2, not from store, sector -1.
                    if (m_OpenCrownShipment) {
                        m_BattleResultView.InitContainerView(m_CrateToOpen, m_OpenedFromStore, m_CrateToOpenSector);
                    } else if (m_CampaignCrate) {
                        m_BattleResultView.InitCampaignCrateView(m_CrateToOpen);
                    } else {
                        m_BattleResultView.InitCrateView(m_CrateToOpen, m_OpenedFromStore, m_CrateToOpenSector);
                    }

                    m_PlayerLvlUpView.gameObject.SetActive(false);
                    m_PortraitsView.gameObject.SetActive(false);
                    m_PlayerProfileView.gameObject.SetActive(false);
                    m_SettingsMenuView.gameObject.SetActive(false);
                    m_ArenasPreview.gameObject.SetActive(false);
                    m_OnBoardingView.gameObject.SetActive(false);
                    m_AllowSwipe = false;
                    break;

                // This case activates the crate view.
                case MenuType.OpenCrate:
                    // Unlike most states, this one logs no analytics screen. The crate box view is
                    // initialized only after it has been activated.
                    CleanRenders();
                    DisableTabs();
                    m_PreviewBattleMenu.gameObject.SetActive(false);
                    m_CardDetailMenu.gameObject.SetActive(false);
                    m_FrigateDetailMenu.gameObject.SetActive(false);
                    m_FieldCardOverview.gameObject.SetActive(false);
                    m_FrigrateOverview.gameObject.SetActive(false);
                    m_CrateView.gameObject.SetActive(true);
                    m_Splash.gameObject.SetActive(false);
                    m_BattleResultView.gameObject.SetActive(false);
                    m_UnlockUnitView.gameObject.SetActive(false);
                    m_PlayerLvlUpView.gameObject.SetActive(false);
                    m_PortraitsView.gameObject.SetActive(false);
                    m_PlayerProfileView.gameObject.SetActive(false);
                    m_SettingsMenuView.gameObject.SetActive(false);
                    m_ArenasPreview.gameObject.SetActive(false);
                    m_OnBoardingView.gameObject.SetActive(false);
                    m_AllowSwipe = false;

                    // Show the crates
                    m_CrateView.InitCrateBoxView();
                    break;

                // Logs no screen and shows the unlock view empty. ShowUnlockedUnit passes the card
                // right after this switch.
                case MenuType.UnlockUnit:
                    CleanRenders();
                    DisableTabs();
                    m_PreviewBattleMenu.gameObject.SetActive(false);
                    m_CardDetailMenu.gameObject.SetActive(false);
                    m_FrigateDetailMenu.gameObject.SetActive(false);
                    m_FieldCardOverview.gameObject.SetActive(false);
                    m_FrigrateOverview.gameObject.SetActive(false);
                    m_CrateView.gameObject.SetActive(false);
                    m_Splash.gameObject.SetActive(false);
                    m_BattleResultView.gameObject.SetActive(false);
                    m_UnlockUnitView.gameObject.SetActive(true);
                    m_PlayerLvlUpView.gameObject.SetActive(false);
                    m_PortraitsView.gameObject.SetActive(false);
                    m_PlayerProfileView.gameObject.SetActive(false);
                    m_SettingsMenuView.gameObject.SetActive(false);
                    m_ArenasPreview.gameObject.SetActive(false);
                    m_OnBoardingView.gameObject.SetActive(false);
                    m_AllowSwipe = false;

                    break;

                // The level-up view is filled afterwards by ShowPlayerLvlUp, which supplies the
                // selectable frigates.
                case MenuType.PlayerLvlUpView:
                    AnalyticsHelper.instance.LogScreen("PlayerLvlUpView");

                    CleanRenders();
                    DisableTabs();
                    m_PreviewBattleMenu.gameObject.SetActive(false);
                    m_CardDetailMenu.gameObject.SetActive(false);
                    m_FrigateDetailMenu.gameObject.SetActive(false);
                    m_FieldCardOverview.gameObject.SetActive(false);
                    m_FrigrateOverview.gameObject.SetActive(false);
                    m_CrateView.gameObject.SetActive(false);
                    m_Splash.gameObject.SetActive(false);
                    m_BattleResultView.gameObject.SetActive(false);
                    m_UnlockUnitView.gameObject.SetActive(false);
                    m_PlayerLvlUpView.gameObject.SetActive(true);
                    m_PortraitsView.gameObject.SetActive(false);
                    m_PlayerProfileView.gameObject.SetActive(false);
                    m_SettingsMenuView.gameObject.SetActive(false);
                    m_ArenasPreview.gameObject.SetActive(false);
                    m_OnBoardingView.gameObject.SetActive(false);
                    m_AllowSwipe = false;

                    break;

                // Activates the portrait view. ShowPortraitSelectionMenu initializes it after the
                // switch.
                case MenuType.PortraitSelection:
                    AnalyticsHelper.instance.LogScreen("PortraitSelection");

                    CleanRenders();
                    DisableTabs();
                    m_PreviewBattleMenu.gameObject.SetActive(false);
                    m_CardDetailMenu.gameObject.SetActive(false);
                    m_FrigateDetailMenu.gameObject.SetActive(false);
                    m_FieldCardOverview.gameObject.SetActive(false);
                    m_FrigrateOverview.gameObject.SetActive(false);
                    m_CrateView.gameObject.SetActive(false);
                    m_Splash.gameObject.SetActive(false);
                    m_BattleResultView.gameObject.SetActive(false);
                    m_UnlockUnitView.gameObject.SetActive(false);
                    m_PlayerLvlUpView.gameObject.SetActive(false);
                    m_PlayerProfileView.gameObject.SetActive(false);
                    m_PortraitsView.gameObject.SetActive(true);
                    m_SettingsMenuView.gameObject.SetActive(false);
                    m_ArenasPreview.gameObject.SetActive(false);
                    m_OnBoardingView.gameObject.SetActive(false);
                    m_AllowSwipe = false;

                    break;

                // The only overlay state among the profile and portrait pair that initializes its
                // view inside the switch.
                case MenuType.PlayerProfile:
                    AnalyticsHelper.instance.LogScreen("PortraitSelection");

                    CleanRenders();
                    DisableTabs();
                    m_PreviewBattleMenu.gameObject.SetActive(false);
                    m_CardDetailMenu.gameObject.SetActive(false);
                    m_FrigateDetailMenu.gameObject.SetActive(false);
                    m_FieldCardOverview.gameObject.SetActive(false);
                    m_FrigrateOverview.gameObject.SetActive(false);
                    m_CrateView.gameObject.SetActive(false);
                    m_Splash.gameObject.SetActive(false);
                    m_BattleResultView.gameObject.SetActive(false);
                    m_UnlockUnitView.gameObject.SetActive(false);
                    m_PlayerLvlUpView.gameObject.SetActive(false);
                    m_PortraitsView.gameObject.SetActive(false);
                    m_PlayerProfileView.gameObject.SetActive(true);
                    m_SettingsMenuView.gameObject.SetActive(false);
                    m_ArenasPreview.gameObject.SetActive(false);
                    m_OnBoardingView.gameObject.SetActive(false);
                    m_PlayerProfileView.InitPlayerProfileview();
                    m_AllowSwipe = false;

                    break;

                // The settings view is activated last in the list and then initialized, so its
                // initializer runs on an active object.
                case MenuType.MenuSettings:
                    AnalyticsHelper.instance.LogScreen("MenuSettings");

                    CleanRenders();
                    DisableTabs();
                    m_PreviewBattleMenu.gameObject.SetActive(false);
                    m_CardDetailMenu.gameObject.SetActive(false);
                    m_FrigateDetailMenu.gameObject.SetActive(false);
                    m_FieldCardOverview.gameObject.SetActive(false);
                    m_FrigrateOverview.gameObject.SetActive(false);
                    m_CrateView.gameObject.SetActive(false);
                    m_Splash.gameObject.SetActive(false);
                    m_BattleResultView.gameObject.SetActive(false);
                    m_UnlockUnitView.gameObject.SetActive(false);
                    m_PlayerLvlUpView.gameObject.SetActive(false);
                    m_PortraitsView.gameObject.SetActive(false);
                    m_PlayerProfileView.gameObject.SetActive(false);
                    m_ArenasPreview.gameObject.SetActive(false);
                    m_OnBoardingView.gameObject.SetActive(false);
                    m_SettingsMenuView.gameObject.SetActive(true);
                    m_SettingsMenuView.InitMenuSettingsView();
                    m_AllowSwipe = false;

                    break;

                // Shows and initializes the arenas preview. Escape from here returns to
                // EventSelection with the arena sub-screen.
                case MenuType.ArenasView:
                    AnalyticsHelper.instance.LogScreen("MenuSettings");

                    CleanRenders();
                    DisableTabs();
                    m_PreviewBattleMenu.gameObject.SetActive(false);
                    m_CardDetailMenu.gameObject.SetActive(false);
                    m_FrigateDetailMenu.gameObject.SetActive(false);
                    m_FieldCardOverview.gameObject.SetActive(false);
                    m_FrigrateOverview.gameObject.SetActive(false);
                    m_CrateView.gameObject.SetActive(false);
                    m_Splash.gameObject.SetActive(false);
                    m_BattleResultView.gameObject.SetActive(false);
                    m_UnlockUnitView.gameObject.SetActive(false);
                    m_PlayerLvlUpView.gameObject.SetActive(false);
                    m_PortraitsView.gameObject.SetActive(false);
                    m_PlayerProfileView.gameObject.SetActive(false);
                    m_SettingsMenuView.gameObject.SetActive(false);
                    m_OnBoardingView.gameObject.SetActive(false);
                    m_ArenasPreview.gameObject.SetActive(true);
                    m_ArenasPreview.InitArenasView();
                    m_AllowSwipe = false;

                    break;

				// Onboarding has no back destination. Escape opens the exit popup instead.
				case MenuType.Onboarding:
					AnalyticsHelper.instance.LogScreen ("OnBoarding");

					CleanRenders ();
					DisableTabs ();
					m_PreviewBattleMenu.gameObject.SetActive (false);
					m_CardDetailMenu.gameObject.SetActive (false);
					m_FrigateDetailMenu.gameObject.SetActive (false);
					m_FieldCardOverview.gameObject.SetActive (false);
					m_FrigrateOverview.gameObject.SetActive (false);
					m_CrateView.gameObject.SetActive (false);
					m_Splash.gameObject.SetActive (false);
					m_BattleResultView.gameObject.SetActive (false);
					m_UnlockUnitView.gameObject.SetActive (false);
					m_PlayerLvlUpView.gameObject.SetActive (false);
					m_PortraitsView.gameObject.SetActive (false);
					m_PlayerProfileView.gameObject.SetActive (false);
					m_SettingsMenuView.gameObject.SetActive (false);
					m_OnBoardingView.gameObject.SetActive (true);
					m_ArenasPreview.gameObject.SetActive (false);
					m_OnBoardingView.InitOnBoarding ();
					m_AllowSwipe = false;

					break;


                // The game-modes tab. It shows a sub-screen picked by m_SpecificGameMode and then
                // may open several popups in order: reset or unlocked, review, cloud load warning,
                // rage quit. All of them share the single modal flag, and DisableOverlays runs
                // last.
                case MenuType.EventSelection:

                    AnalyticsHelper.instance.LogScreen("EventSelection");

                    CleanRenders();
                    ActiveTabBackground(0);
                    m_GameModesTab.gameObject.SetActive(true);
                    m_CollectionTab.gameObject.SetActive(false);
                    m_ShopTab.gameObject.SetActive(false);
                    m_CommunityTab.gameObject.SetActive(false);
                    m_CratesTab.gameObject.SetActive(false);
                    switch (m_SpecificGameMode) {

                    case 0:
                        GameModeView.instance.ShowActMissions (PlayerManager.Instance.maxUnlockedAct );
                        break;

                    case 1: 
                        GameModeView.instance.InitGameModeView(GameModeScreenType.ArenaSelection);
                        break;

                    default: 
                        GameModeView.instance.InitGameModeView(GameModeScreenType.GameModeSelection);
                        break;

                    }

					// The reset popup takes priority. The unlock popup opens here only when the
					// reset popup is not due. HideResetPopUp shows the unlock popup later if it is
					// still pending.
					if (!PlayerManager.Instance.resetPopUpShowed && PlayerManager.Instance.oldPlayer) {
						ShowResetPopUp();
					}
					else if (m_ShowUnlockPopUp) {		
						ShowUnlockedPopUp(PlayerManager.Instance.maxUnlockedAct,PlayerManager.Instance.maxUnlockedMission);
					}

                    // Offered only before the player has rated and after the first crate exists,
                    // and only when the won-battle count is a positive multiple of six. For
                    // example, 6 or 12 wins qualify, while 0 or 7 do not.
                    if (!PlayerPrefs.HasKey("showedRateApp") && PlayerManager.Instance.firstCrate) {

                        int battles = PlayerManager.Instance.GetWonBattles();

                        if (battles>0 && (battles%6==0)) {

                            AnalyticsHelper.instance.LogScreen("RateAppPopUp");
                            ShowReviewPopUp();

                        }
                    }
                    // Applies only to a tutorial player with a detected earlier game. userAdviced
                    // is saved whether or not the cloud check passes, so this block runs at most
                    // once while that key remains in PlayerPrefs.
                    if (PlayerManager.Instance.detectedPreviousGame && PlayerManager.Instance.inTutorial && !PlayerPrefs.HasKey("userAdviced")) {

                        if (CloudOnce.CloudVariables.shipsUnlocked != 0) {
                            ShowLoadCloudPopUp(true);
                        }
                        PlayerPrefs.SetInt("userAdviced", 1);
                        PlayerPrefs.Save();

                    }

                    // Random.value lies in [0, 1], so about half the time the rage-quit popup
                    // shows, and otherwise the PvP opponent is refreshed silently. Both branches
                    // clear the flag, so the outcome is decided once per rage quit.
                    if (PlayerManager.Instance.rageQuit) {

                        float rnd = UnityEngine.Random.value;

                        if (rnd <= 0.5f) {
                            AnalyticsHelper.instance.LogScreen("RageQuitPopUp");

                            PlayerManager.Instance.rageQuit = false;
                            ShowRageQuitPopUp();
                        } else {
                            PlayerManager.Instance.UpdatePvpOpponent();
                            PlayerManager.Instance.rageQuit = false;
                        }
                    }

                    // Runs after the popups above have opened. Popups are not overlays, so they
                    // remain on screen.
                    DisableOverlays();
                    m_AllowSwipe = true;
                    break;

                // The collection tab uses background 1 but toggle 0. The view initializes its
                // content only after it has been activated.
                case MenuType.Collection:

                    AnalyticsHelper.instance.LogScreen("Collection");


                    CleanRenders();
                    ActiveTabBackground(1);
                    m_GameModesTab.gameObject.SetActive(false);
                    m_CollectionTab.gameObject.SetActive(true);
                    m_CollectionTab.InitContentAccordingToggle();
                    m_ShopTab.gameObject.SetActive(false);
                    m_CommunityTab.gameObject.SetActive(false);
                    m_CratesTab.gameObject.SetActive(false);
                    DisableOverlays();
                    m_AllowSwipe = true;
                    break;

                // The Shop tab's view is initialized after activation. The buy and currency
                // buttons scroll it afterwards.
                case MenuType.Shop:
                    AnalyticsHelper.instance.LogScreen("Shop");

                    CleanRenders();
                    ActiveTabBackground(2);
                    m_GameModesTab.gameObject.SetActive(false);
                    m_CollectionTab.gameObject.SetActive(false);
                    m_ShopTab.gameObject.SetActive(true);
                    m_CommunityTab.gameObject.SetActive(false);
                    m_CratesTab.gameObject.SetActive(false);
                    m_ShopTab.InitShopView();
                    DisableOverlays();
                    m_AllowSwipe = true;
                    break;

                // Crates uses index 4 for both background and toggle, and the crates view is
                // rebuilt on every entry.
                case MenuType.Crates:
                    AnalyticsHelper.instance.LogScreen("Crates");

                    CleanRenders();
                    ActiveTabBackground(4);
                    m_GameModesTab.gameObject.SetActive(false);
                    m_CollectionTab.gameObject.SetActive(false);
                    m_ShopTab.gameObject.SetActive(false);
                    m_CommunityTab.gameObject.SetActive(false);
                    m_CratesTab.gameObject.SetActive(true);
                    m_CratesTab.InitCratesView();
                    DisableOverlays();
                    m_AllowSwipe = true;
                    break;

                // The Community tab is shown without a view initializer.
                case MenuType.Community:
                    AnalyticsHelper.instance.LogScreen("Community");

                    CleanRenders();
                    ActiveTabBackground(3);
                    m_GameModesTab.gameObject.SetActive(false);
                    m_CollectionTab.gameObject.SetActive(false);
                    m_ShopTab.gameObject.SetActive(false);
                    m_CommunityTab.gameObject.SetActive(true);
                    m_CratesTab.gameObject.SetActive(false);
                    DisableOverlays();
                    m_AllowSwipe = true;
                    break;

                // Reached for any state without its own case. It shows the game-modes tab without
                // changing the backgrounds or calling a view initializer, and disables swiping.
                default:
                    CleanRenders();
                    m_GameModesTab.gameObject.SetActive(true);
                    m_CollectionTab.gameObject.SetActive(false);
                    m_ShopTab.gameObject.SetActive(false);
                    m_CommunityTab.gameObject.SetActive(false);
                    m_CratesTab.gameObject.SetActive(false);
                    DisableOverlays();
                    m_AllowSwipe = false;
                    break;
            }
        }

        public void RefreshCampaignInfo() {
        }

        public void ReturnToCollection() {
            SetNewMenuState(MenuType.Collection);
        }

        public void ShowEventPreview(GameEventData eventSelected) {
            SetNewMenuState(MenuType.EventPreview);
        }

        public void ShowCampaignPreview() {
            SetNewMenuState(MenuType.CampaignPreview);
        }

        public void ShowOnBoarding() {
			SetNewMenuState(MenuType.Onboarding);
        }

        public void ShowVSPreview() {
            SetNewMenuState(MenuType.VsOnlinePreview);
        }

		public void ShowWeeklyEventPreview() {
			SetNewMenuState(MenuType.WeeklyEventPreview);
		}

        public void ShowTrainingPreview() {
            SetNewMenuState(MenuType.TrainingPreview);
        }

        public void ShowOfflineCampaign() {
            SetNewMenuState(MenuType.OfflineCampaignPreview);
        }

        public void ShowArenasPreview() {
            SetNewMenuState(MenuType.ArenasView);
        }

        /// <summary>
        /// Switches to the Shop state first so the reopened buy popup sits over the shop. It then
        /// reuses the units and price that ShowCardInfoFromBuyPopUp saved, so it must follow that
        /// call.
        /// </summary>
        public void ReturnToBuyCardPopUp(Card m_Card) {
            SetNewMenuState(MenuType.Shop);

            MenuManager.instance.ShowBuyCardPopUp(m_Card, m_TempUnits, m_TempPrice);
        }

        public void ShowPlayerProfile() {
            SetNewMenuState(MenuType.PlayerProfile);
        }

        public void ShowMenuSettings() {
            SetNewMenuState(MenuType.MenuSettings);
        }

        /// <summary>
        /// The state switch runs first, and its CleanRenders runs before InitUnlockView, so renders
        /// that the view creates during init are not destroyed.
        /// </summary>
        public void ShowUnlockedUnit(Card card) {
            SetNewMenuState(MenuType.UnlockUnit);
            m_UnlockUnitView.InitUnlockView(card);
        }

        /// <summary>
        /// Index 0 opens Capsule1, 1 opens Capsule2, and any other value, for example 2, 5 or -1,
        /// opens Capsule3. The three flags are cleared so the regular crate path runs. The sector
        /// keeps its last value.
        /// </summary>
        public void ShowOpenFreeCrate(int index) {
            switch (index) {
                case 0:
                    Debug.Log("ShowOpenFreeCrate - 1");
                    m_CrateToOpen = CrateType.Capsule1;
                    break;
                case 1:
                    Debug.Log("ShowOpenFreeCrate - 2");
                    m_CrateToOpen = CrateType.Capsule2;
                    break;

                case 2:
                default:
                    Debug.Log("ShowOpenFreeCrate - 3");
                    m_CrateToOpen = CrateType.Capsule3;
                    break;
            }
            m_OpenedFromStore = false;
            m_OpenCrownShipment = false;
            m_CampaignCrate = false;
            SetNewMenuState(MenuType.OpenFreeCrate);
        }

        /// <summary>
        /// Always opens a Capsule1 through the campaign path, which InitCampaignCrateView handles
        /// without store or sector data.
        /// </summary>
        public void OpenCampaignCrate() {

            m_CrateToOpen = CrateType.Capsule1;
            m_OpenedFromStore = false;
            m_CampaignCrate = true;
            m_OpenCrownShipment = false;
            SetNewMenuState(MenuType.OpenFreeCrate);
        }

        /// <summary>
        /// The regular crate path with a caller-chosen type. fromStore is passed to the result
        /// view, and the sector keeps its current value.
        /// </summary>
        public void ShowOpenCrate(CrateType type, bool fromStore) {
            m_CrateToOpen = type;
            m_OpenedFromStore = fromStore;
            m_CampaignCrate = false;
            m_OpenCrownShipment = false;
            SetNewMenuState(MenuType.OpenFreeCrate);
        }

        /// <summary>
        /// Takes the crown path with the player's current campaign sector. For example, sector 3
        /// reaches InitContainerView as type, false, 3.
        /// </summary>
        public void ShowOpenContainer(CrateType type) {
            m_CrateToOpen = type;
            m_OpenedFromStore = false;
            m_CampaignCrate = false;
            m_OpenCrownShipment = true;
            m_CrateToOpenSector = PlayerManager.Instance.campaignSector;
            SetNewMenuState(MenuType.OpenFreeCrate);
        }

        /// <summary>
        /// Crown path with a Rare crate. Unlike ShowOpenContainer, it does not set the sector, so
        /// the last stored value, -1 after a tab return, is used.
        /// </summary>
        public void OpenCrownShipment() {
            m_CrateToOpen = CrateType.Rare;
            m_OpenedFromStore = false;
            m_OpenCrownShipment = true;
            m_CampaignCrate = false;
            SetNewMenuState(MenuType.OpenFreeCrate);
        }

        /// <summary>
        /// Copies type and sector from the slot, casting the stored int to CrateType. It frees the
        /// slot and refreshes the crate badge before switching, so the badge count already excludes
        /// this crate.
        /// </summary>
        public void OpenSlotCrate(CrateBasicInfo aCrate) {

            m_CrateToOpen = (CrateType)aCrate.crateType;
            m_CrateToOpenSector = aCrate.crateSector;
            m_OpenedFromStore = false;
            m_OpenCrownShipment = false;
            m_CampaignCrate = false;
            PlayerManager.Instance.FreeSlot(aCrate.crateSlot);
            RefreshCrateBadges();
            SetNewMenuState(MenuType.OpenFreeCrate);
        }

        /// <summary>
        /// Switches to CardDetail and fills it. For the player's own card it enables troop
        /// selection and loads the cards of the same type into the selector, but only when the
        /// filter returned at least one. Enemy units get the detail view without a selector.
        /// </summary>
        public void ShowCardDetailView(Card card, int type, bool isEnemyUnit = false) {
            SetNewMenuState(MenuType.CardDetail);
            m_CardDetailMenu.UpdateDetailInfo(card, isEnemyUnit);

            if (!isEnemyUnit) {
                m_CardDetailMenu.EnableTroopSelection();

                List<Card> listCard = new List<Card>();
                int totalCount = PlayerManager.Instance.fieldCards.FilterCardsByType(listCard, type);
                if (totalCount > 0) m_CardDetailMenu.InitFilteredView(listCard);

            } else {
                m_CardDetailMenu.DisableTroopSelection();
            }
        }

        /// <summary>
        /// Initializes the portrait view after the state switch has activated it and cleared
        /// renders.
        /// </summary>
        public void ShowPortraitSelectionMenu() {
            SetNewMenuState(MenuType.PortraitSelection);
            m_PortraitsView.InitView();

        }

        /// <summary>
        /// unlockedPos defaults to -1. The next and previous methods pass the real list position so
        /// that arrow navigation continues from there.
        /// </summary>
        public void ShowCardOverview(Card card, int unlockedPos = -1) {
            SetNewMenuState(MenuType.CardOverview);

            m_FieldCardOverview.InitCardSelectionView(card, unlockedPos);
        }

        /// <summary>
        /// Opens the same overview through the initializer that leaves out upgrade info. It is used
        /// when arriving from the arena view.
        /// </summary>
        public void ShowCardFromArenaView(Card card, int unlockedPos = -1) {
            SetNewMenuState(MenuType.CardOverview);

            m_FieldCardOverview.InitCardDetailedWithoutUpgradeInfo(card, unlockedPos);
        }

        /// <summary>
        /// Wraps forward through the filtered list. With 5 cards, id 4 gives (4+1)%5 = 0. The list
        /// must be non-empty, since a count of zero makes the modulo throw.
        /// </summary>
        public void ShowNextCardOverview(int id) {
            int total = DataManager.Instance.filteredCards.Count;
            int actual = (id + 1) % total;

            SetNewMenuState(MenuType.CardOverview);
            m_FieldCardOverview.InitCardSelectionView(DataManager.Instance.filteredCards[actual], actual);
        }

        /// <summary>
        /// Wraps backward. id 0 gives -1, which becomes Count-1, for example 4 with five cards. The
        /// chosen position is passed on so the next step continues from it.
        /// </summary>
        public void ShowPreviousCardOverview(int id) {
            int actual = id - 1;
            if (actual < 0) actual = DataManager.Instance.filteredCards.Count - 1;

            SetNewMenuState(MenuType.CardOverview);
            m_FieldCardOverview.InitCardSelectionView(DataManager.Instance.filteredCards[actual], actual);
        }

        /// <summary>
        /// unlockedPos defaults to -1. The next and previous methods pass the list position
        /// instead.
        /// </summary>
        public void ShowFrigateOverview(FrigateData frigate, int unlockedPos = -1) {
            SetNewMenuState(MenuType.FrigateOverview);

            m_FrigrateOverview.InitFrigateSelectionView(frigate, unlockedPos);
        }

        /// <summary>
        /// Same wrap as cards over filteredFrigates. With 3 frigates, id 2 goes to 0. An empty list
        /// makes the modulo throw.
        /// </summary>
        public void ShowNextFrigateOverview(int id) {
            int total = DataManager.Instance.filteredFrigates.Count;
            int actual = (id + 1) % total;

            SetNewMenuState(MenuType.FrigateOverview);
            m_FrigrateOverview.InitFrigateSelectionView(DataManager.Instance.filteredFrigates[actual], actual);
        }

        /// <summary>
        /// Backward wrap over filteredFrigates. id 0 goes to Count-1.
        /// </summary>
        public void ShowPreviusFrigateOverview(int id) {
            int actual = id - 1;
            if (actual < 0) actual = DataManager.Instance.filteredFrigates.Count - 1;

            SetNewMenuState(MenuType.FrigateOverview);
            m_FrigrateOverview.InitFrigateSelectionView(DataManager.Instance.filteredFrigates[actual], actual);
        }


        /// <summary>
        /// The level-up view receives the card to return to, the frigates the player can select,
        /// and whether it was opened from the detailed view.
        /// </summary>
        public void ShowPlayerLvlUp(Card returningCard, bool fromDetailedview) {
            SetNewMenuState(MenuType.PlayerLvlUpView);

            List<FrigateData> frigates = PlayerManager.Instance.GetSelectableGameFrigates();

            m_PlayerLvlUpView.InitPlayerLvlSelectionView(returningCard, frigates, fromDetailedview);
        }

        /// <summary>
        /// Updates the level-up view in place without any state change, so renders and active views
        /// stay as they are.
        /// </summary>
        public void ShowSelectedFrigateStats(FrigateData frigate) {

            m_PlayerLvlUpView.ShowFrigateInfo(frigate);

        }

        /// <summary>
        /// Fills frigate detail at a given level. For the player's own frigate it enables selection
        /// and loads the selectable frigates when there are any. Enemy frigates are shown without a
        /// selector.
        /// </summary>
        public void ShowFrigateDetailView(FrigateData frigate, int frigateLvl, bool isEnemyUnit = false) {
            SetNewMenuState(MenuType.FrigateDetail);
            m_FrigateDetailMenu.UpdateDetailInfo(frigate, frigateLvl, isEnemyUnit);

            if (!isEnemyUnit) {
                m_FrigateDetailMenu.EnableTroopSelection();

                List<FrigateData> listFrigates = PlayerManager.Instance.GetSelectableGameFrigates();
                int count = listFrigates.Count;
                if (count > 0) {
                    m_FrigateDetailMenu.InitFrigateSelectorView(listFrigates);
                }

            } else {
                m_FrigateDetailMenu.DisableTroopSelection();
            }
        }

        /// <summary>
        /// Refreshes frigate detail in place as a non-enemy unit, without switching state or
        /// rebuilding the selector.
        /// </summary>
        public void UpdateFrigateDetailView(FrigateData frigate, int frigateLvl) {
            m_FrigateDetailMenu.UpdateDetailInfo(frigate, frigateLvl, false);
        }

        /// <summary>
        /// Refreshes the card detail in place as the player's own card, without switching state.
        /// </summary>
        public void RefreshDetailView(Card card) {
            m_CardDetailMenu.UpdateDetailInfo(card, false);
        }

        /// <summary>
        /// For the player's units it refilters by type, passing true as the extra filter argument,
        /// and shows the first match. If nothing matches, the view keeps its old content. For enemy
        /// units it shows the given card and disables selection.
        /// </summary>
        public void RefreshDetailViewAndSelector(Card card, int type, bool enemyUnit) {

            if (!enemyUnit) {

                m_CardDetailMenu.EnableTroopSelection();

                List<Card> listCard = new List<Card>();
                int totalCount = PlayerManager.Instance.fieldCards.FilterCardsByType(listCard, type, true);
                if (totalCount > 0) {
                    m_CardDetailMenu.InitFilteredView(listCard);
                    m_CardDetailMenu.UpdateDetailInfo(listCard[0], enemyUnit);
                }
            } else {
                m_CardDetailMenu.UpdateDetailInfo(card, enemyUnit);
                m_CardDetailMenu.DisableTroopSelection();
            }
        }

        /// <summary>
        /// Goes back to m_ReturningMenu. EventPreview then refreshes the event view, Collection
        /// needs nothing more, and every other returning state refreshes the campaign view.
        /// </summary>
        public void HideDetailView() {

            SetNewMenuState(m_ReturningMenu);
            switch (m_ReturningMenu) {
                case MenuType.EventPreview:
                    m_PreviewBattleMenu.RefreshEventView();
                    break;
                case MenuType.Collection:
                    break;
                default:
                    m_PreviewBattleMenu.RefreshCampaignView();
                    break;
            }
        }

        /// <summary>
        /// Re-enters the campaign preview and refreshes it, so changes made in a detail view show
        /// up.
        /// </summary>
        public void ReturnToCampaignPreview() {
            SetNewMenuState(MenuType.CampaignPreview);
            m_PreviewBattleMenu.RefreshCampaignView();
        }

        /// <summary>
        /// Re-enters the event preview and refreshes it.
        /// </summary>
        public void ReturnToEventPreview() {
            SetNewMenuState(MenuType.EventPreview);
            m_PreviewBattleMenu.RefreshEventView();
        }

        public void CloseEventPreview() {
            SetNewMenuState(MenuType.EventSelection);
        }

        /// <summary>
        /// The definition lookups below scan their database list linearly and return the first
        /// entry whose id matches, or null when none does. Callers must handle the null result.
        /// </summary>
        public CardDefinition GetCardDefinition(int id) {

            List<CardDefinition> cards = m_Database.cardDefinitions;
            for (int i = 0; i < cards.Count; ++i) {

                CardDefinition card = m_Database.cardDefinitions[i];

                if (card.id == id) {
                    return card;
                }
            }

            return null;
        }

        /// <summary>
        /// Same linear first-match lookup over game stages. It returns null when the id is absent.
        /// </summary>
        public StageDefinition GetStageDefinition(int id) {

            List<StageDefinition> stages = m_Database.gameStages;
            for (int i = 0; i < stages.Count; ++i) {

                StageDefinition stage = m_Database.gameStages[i];

                if (stage.id == id) {

                    return stage;
                }
            }

            return null;
        }

        /// <summary>
        /// Linear first-match lookup over frigate definitions, returning null for an unknown id.
        /// </summary>
        public FrigateDefinition GetFrigateDefinition(int id) {
            List<FrigateDefinition> frigates = m_Database.frigateDefinitions;
            for (int i = 0; i < frigates.Count; ++i) {

                FrigateDefinition frigate = m_Database.frigateDefinitions[i];

                if (frigate.id == id) {
                    return frigate;
                }
            }

            return null;
        }

        /// <summary>
        /// Linear first-match lookup over turret set layouts, returning null when the id is absent.
        /// </summary>
        public TurretSetLayout GetTurretSetLayout(int id) {
            List<TurretSetLayout> turretSetLayout = m_Database.turretSetLayouts;
            for (int i = 0; i < turretSetLayout.Count; ++i) {

                TurretSetLayout layout = m_Database.turretSetLayouts[i];

                if (layout.id == id) {
                    return layout;
                }
            }

            return null;
        }

        /// <summary>
        /// Linear first-match lookup over turret definitions, returning null for an unknown id.
        /// </summary>
        public TurretDefinition GetTurretDefinition(int id) {

            List<TurretDefinition> turrets = m_Database.turretDefinitions;
            for (int i = 0; i < turrets.Count; ++i) {

                TurretDefinition def = m_Database.turretDefinitions[i];

                if (def.id == id) {
                    return def;
                }
            }

            return null;
        }

        public GameCards GetGameCards() {
            return m_Database.gameCards;
        }

        /// <summary>
        /// Indexes playerStages by m_SelectedPlayer without a range check.
        /// </summary>
        public Stage GetCurrentPlayerStage() {
            return m_Database.playerStages[m_SelectedPlayer];
        }

        /// <summary>
        /// Builds a new Card for each field-card id in order and attaches its definition through
        /// GetCardDefinition. An id with no definition gets a null definition instead of being
        /// skipped.
        /// </summary>
        public List<Card> GetCardCollection() {

            int count = m_Database.gameCards.fieldCardsIds.Count;
            List<Card> fieldCards = new List<Card>();

            for (int i = 0; i < count; ++i) {
                Card card = Card.CreateACard(m_Database.gameCards.fieldCardsIds[i]);
                card.AssignDefinition(GetCardDefinition(card.id));

                fieldCards.Add(card);
            }

            return fieldCards;
        }


        /// <summary>
        /// Enters the OpenCrate state, which shows the crate box view, not the Crates tab.
        /// </summary>
        public void ShowCrateMenu() {
            SetNewMenuState(MenuType.OpenCrate);
        }

        public void ShowCollectionMenu() {
            SetNewMenuState(MenuType.Collection);
        }

        /// <summary>
        /// Clears battle flags, the game type, the cooldown boost and the crate fields, refreshes
        /// badges, then enters EventSelection. m_SpecificGameMode is not reset, so the last
        /// sub-screen choice applies.
        /// </summary>
        public void ShowEventMenu() {
            PlayerManager.Instance.onlineBattle = false;
            PlayerManager.Instance.trainingBattle = false;
            m_CrateToOpenSector = -1;
            m_OpenCrownShipment = false;
            m_CampaignCrate = false;
            PlayerManager.Instance.playingGameType = GameType.Undefined;
            PlayerManager.Instance.ResetCooldownBoost();
            RefreshAllBadges();
            SetTitleColotBackground(1);
            SetNewMenuState(MenuType.EventSelection);
        }

        /// <summary>
        /// Same reset as ShowEventMenu, but it sets the sub-screen first. specificMode 0 shows act
        /// missions, 1 arena selection, and -1 or any other value game-mode selection.
        /// </summary>
        public void ShowPreviusGameMode(int specificMode = -1) {
            PlayerManager.Instance.onlineBattle = false;
            PlayerManager.Instance.trainingBattle = false;
            m_CrateToOpenSector = -1;
            m_OpenCrownShipment = false;
            m_CampaignCrate = false;
            PlayerManager.Instance.playingGameType = GameType.Undefined;
            PlayerManager.Instance.ResetCooldownBoost();
            RefreshAllBadges();
            m_SpecificGameMode = specificMode;
            SetTitleColotBackground(1);
            SetNewMenuState(MenuType.EventSelection);
        }

        /// <summary>
        /// Same reset, then sets tab 4 on and calls TabClicked(4), which enters Crates unless tab
        /// navigation is blocked. The final call enters Crates in either case.
        /// </summary>
        public void ShowCratesMenu() {
            PlayerManager.Instance.onlineBattle = false;
            PlayerManager.Instance.trainingBattle = false;
            m_CrateToOpenSector = -1;
            m_OpenCrownShipment = false;
            m_CampaignCrate = false;
            PlayerManager.Instance.playingGameType = GameType.Undefined;
            PlayerManager.Instance.ResetCooldownBoost();
            RefreshAllBadges();
            ActiveTab(4);
            TabClicked(4);
            SetNewMenuState(MenuType.Crates);
        }

        /// <summary>
        /// TabClicked(1) and the state switch both enter EventSelection. The final call then
        /// overrides whichever sub-screen was picked with arena selection.
        /// </summary>
        public void ReturnToOnlineCampaign() {
            RefreshAllBadges();
            TabClicked(1);
            SetNewMenuState(MenuType.EventSelection);
            GameModeView.instance.InitGameModeView(GameModeScreenType.ArenaSelection);
        }

        public void RefreshAllBadges() {
            RefreshCommunityBadges();
            RefreshEventBadges();
            RefreshShopBadges();
            RefreshCollectionBadges();
            RefreshCrateBadges();
        }


        /// <summary>
        /// Same reset, then marks tab 2 and enters Shop directly. TabClicked is bypassed, so the
        /// first-visit store unlock it performs does not run here.
        /// </summary>
        public void ShowShopMenu() {
            PlayerManager.Instance.onlineBattle = false;
            PlayerManager.Instance.trainingBattle = false;
            m_CrateToOpenSector = -1;
            m_OpenCrownShipment = false;
            m_CampaignCrate = false;
            PlayerManager.Instance.playingGameType = GameType.Undefined;
            PlayerManager.Instance.ResetCooldownBoost();
            RefreshAllBadges();
            ActiveTab(2);
            SetNewMenuState(MenuType.Shop);
        }


        /// <summary>
        /// Resets the unlocked flags on the database's own frigate list, either all true or only
        /// the initial set, and returns that same list object. Changes made by callers affect the
        /// shared data.
        /// </summary>
        public List<FrigateData> GetGameFrigates() {

            if (m_Database.unlockAllFrigates) {
                UnlockAllFrigates();

            } else {
                UnlockInitialFrigateSet();
            }

            return m_Database.frigates;
        }

        /// <summary>
        /// Marks every frigate in the database list as unlocked.
        /// </summary>
        private void UnlockAllFrigates() {
            for (int i = 0; i < m_Database.frigates.Count; ++i) {
                m_Database.frigates[i].unlocked = true;
            }
        }

        /// <summary>
        /// First locks every frigate, then unlocks each one whose id appears in
        /// initialUnlockedFrigates. An id listed twice does no harm, and an id with no matching
        /// frigate unlocks nothing.
        /// </summary>
        private void UnlockInitialFrigateSet() {

            for (int i = 0; i < m_Database.frigates.Count; ++i) {
                m_Database.frigates[i].unlocked = false;
            }

            FrigateData frigate;
            for (int i = 0; i < m_Database.frigates.Count; ++i) {
                frigate = m_Database.frigates[i];
                for (int j = 0; j < m_Database.initialUnlockedFrigates.Length; ++j) {
                    if(frigate.frigateId == m_Database.initialUnlockedFrigates[j]) {
                        frigate.unlocked = true;
                    }
                }
                
            }
        }

        /// <summary>
        /// Handler for the tab toggles. It does nothing while navigation is blocked. Otherwise it
        /// plays feedback and switches only when the toggle at selectorId is on, so a call for a
        /// toggle turning off changes nothing. An id above 4 matches no case.
        /// </summary>
        public void TabClicked(int selectorId) {

            if (m_BlockTabNav)
                return;

            AudioController.Play("soundbeep");

            MenuManager.instance.CameraArtifact();
            if (m_Tabs[selectorId].isOn) {
                switch (selectorId) {

                    case 0:
                        // Collection, Shop and Crates unlock on their first visit outside the
                        // tutorial and refresh their badge before the state change.
                        if (!PlayerManager.Instance.inTutorial && !PlayerManager.Instance.unlockedFleetTab) {
                            PlayerManager.Instance.UnlockFleetTab();
                            RefreshCollectionBadges();
                        }
                        SetNewMenuState(MenuType.Collection);
                        SetTitleColotBackground(0);
                        break;

                    case 1:
                        SetNewMenuState(MenuType.EventSelection);
                        SetTitleColotBackground(1);
                        break;

                    case 2:
                        if (!PlayerManager.Instance.inTutorial && !PlayerManager.Instance.unlockedStoreTab) {
                            PlayerManager.Instance.UnlockStoreTab();
                            RefreshShopBadges();
                        }
                        SetNewMenuState(MenuType.Shop);
                        SetTitleColotBackground(2);
                        break;

                    case 3:
                        SetNewMenuState(MenuType.Community);
                        SetTitleColotBackground(3);
                        break;

                    case 4:
                        if (!PlayerManager.Instance.inTutorial && !PlayerManager.Instance.unlockedCratesTab) {
                            PlayerManager.Instance.UnlockCratesTab();
                            RefreshCrateBadges();
                        }
                        SetNewMenuState(MenuType.Crates);
                        SetTitleColotBackground(4);
                        break;

                }
            }
        }

        /// <summary>
        /// Sets every toggle's isOn and title color, so exactly one index is selected. An index
        /// outside the range deselects all of them.
        /// </summary>
        public void ActiveTab(int selectorId) {
            for (int j = 0; j < m_Tabs.Length; j++) {
                if (j == selectorId) {
                    m_Tabs[j].isOn = true;
                    m_TabsTitle[j].color = m_TabSelectedColor;
                } else {
                    m_Tabs[j].isOn = false;
                    m_TabsTitle[j].color = m_TabDeselectedColor;
                }
            }
        }

        #endregion

        #region LOAD LEVEL

        /// <summary>
        /// Destroys renders, fades the music out over 0.5 and loads the "Game" scene. For networked
        /// play it first pauses Photon's message queue and records the level, so network messages
        /// are not handled while the scene changes.
        /// </summary>
        public void GoToBattle(bool networked = false) {

            CleanRenders();

            AudioController.StopMusic(0.5f);

            if (networked) {
                PhotonNetwork.networkingPeer.SetLevelInPropsIfSynced("Game", false);
                PhotonNetwork.isMessageQueueRunning = false;
                PhotonNetwork.networkingPeer.loadingLevelAndPausedNetwork = true;

            }

            m_SceneLoader.LoadLevel("Game");

        }

        #endregion

        /// <summary>
        /// Checks the back key once per frame.
        /// </summary>
        private void Update() {
            ProcessBackButtonAndroid();
        }

        /// <summary>
        /// In the tutorial the shop is locked, so it plays an error and shows a warning. Otherwise
        /// it opens the shop and scrolls to the bottom, after ShowShopMenu has initialized the
        /// shop.
        /// </summary>
        public void BtnAddMoreCreditsClicked() {
            if (PlayerManager.Instance.inTutorial) {

                AudioController.Play("errorBeep");
                MenuManager.instance.CameraArtifact();
                ShowWarningMessage("YOU NEED TO UNLOCK THE SHOP");
            } else {
                AudioController.Play("soundbeep");
                MenuManager.instance.CameraArtifact();
                ShowShopMenu();
                m_ShopTab.ScrollToBottom();
            }
        }

        /// <summary>
        /// Same gate and flow as the credits button: a warning during the tutorial, otherwise the
        /// shop opened and scrolled to the bottom.
        /// </summary>
        public void BtnAddMoreGemsClicked() {
            if (PlayerManager.Instance.inTutorial) {

                AudioController.Play("errorBeep");
                MenuManager.instance.CameraArtifact();
                ShowWarningMessage("YOU NEED TO UNLOCK THE SHOP");
            } else {
                AudioController.Play("soundbeep");
                MenuManager.instance.CameraArtifact();
                ShowShopMenu();
                m_ShopTab.ScrollToBottom();
            }
        }

        /// <summary>
        /// The displayed duration is always m_WarningMsgTime.
        /// </summary>
        public void ShowWarningMessage(string message,float time = 0) {
            m_FloatingText.ShowFloatingText(message, m_WarningMsgTime);
        }

        /// <summary>
        /// Drop chances go in tooltip slot 8 with a title key and the caller's text, and the slot
        /// is recorded so HideStatusBarTooltip can close it.
        /// </summary>
        public void ShowDropChances(string dropChances) {
            AudioController.Play("soundbeep");
            m_VisibleToolTip = 8;
            m_StatusBarToolTip[8].Show("DROP_CHANCES_INFO", dropChances, true);
        }

        /// <summary>
        /// Maps tooltip ids to boxes: 0 to 2 use boxes 0 to 2, ids 3 and 4 share box 3, id 5 uses
        /// box 4, id 6 box 5, ids 7 to 9 share box 6, and id 10 uses box 7. Any other id shows
        /// nothing and records -1.
        /// </summary>
        public void ShowStatusBarTooltip(int id) {
            AudioController.Play("soundbeep");
            switch (id) {
                case 0:
                    m_VisibleToolTip = 0;
                    m_StatusBarToolTip[0].Show("CREDITS", "TOOLTIP_CREDITS");
                    break;

                case 1:
                    m_VisibleToolTip = 1;
                    m_StatusBarToolTip[1].Show("GEMS", "TOOLTIP_GEMS");
                    break;

                case 2:
                    m_VisibleToolTip = 2;
                    m_StatusBarToolTip[2].Show("TOOLTIP_TITLE_PLAYER_LEVEL", "TOOLTIP_LVL");
                    break;

                case 3:
                    m_VisibleToolTip = 3;
                    m_StatusBarToolTip[3].Show("TOOLTIP_TITLE_SHIPMENT", "TOOLTIP_SHIPMENT");
                    break;
                case 4:
                    m_VisibleToolTip = 3;
                    m_StatusBarToolTip[3].Show("TOOLTIP_TITLE_SECTOR", "TOOLTIP_SECTOR");
                    break;
                case 5:
                    m_VisibleToolTip = 4;
                    m_StatusBarToolTip[4].Show("TOOLTIP_TITLE_XP", "TOOLTIP_XP");
                    break;
                case 6:
                    m_VisibleToolTip = 5;
                    m_StatusBarToolTip[5].Show("TOOLTIP_TITLE_SPINNER", "TOOLTIP_SPINNER");
                    break;
                case 7:
                    m_VisibleToolTip = 6;
                    m_StatusBarToolTip[6].Show("TOOLTIP_TITLE_ORBEX", "TOOLTIP_ORBEX");
                    break;
                case 8:
                    m_VisibleToolTip = 6;
                    m_StatusBarToolTip[6].Show("TOOLTIP_TITLE_NETWORK", "TOOLTIP_NETWORK");
                    break;
                case 9:
                    m_VisibleToolTip = 6;
                    m_StatusBarToolTip[6].Show("TOOLTIP_TITLE_INTERNET", "TOOLTIP_INTERNET");
                    break;
				case 10:
					m_VisibleToolTip = 7;
					m_StatusBarToolTip[7].Show("TOOLTIP_TITLE_TROPHIES", "TOOLTIP_TROPHIES");
					break;
                default:
                    m_VisibleToolTip = -1;
                    break;
            }

        }

        /// <summary>
        /// Hides only the most recently recorded box. If no box has been recorded yet, -1 skips the
        /// call.
        /// </summary>
        public void HideStatusBarTooltip() {
            if (m_VisibleToolTip != -1) {
                m_StatusBarToolTip[m_VisibleToolTip].Hide();
            }
        }

        /// <summary>
        /// Adds 20 gems and redraws the currencies. The next two methods do the same for elixir and
        /// chips.
        /// </summary>
        public void BtnCheetosGem() {
            PlayerManager.Instance.UpdatePlayerGems(20);
            m_StatusBar.UpdatePlayerCurrencies();
        }

        public void BtnCheetosElixir() {
            PlayerManager.Instance.UpdatePlayerElixir(20);
            m_StatusBar.UpdatePlayerCurrencies();
        }

        public void BtnCheetosChips() {
            PlayerManager.Instance.UpdatePlayerChips(20);
            m_StatusBar.UpdatePlayerCurrencies();
        }

        /// <summary>
        /// Deletes all saved data and two event timer keys. The menu and status bar are not
        /// refreshed afterwards.
        /// </summary>
        public void BtnCheetosDeleteFile() {
            SaveLoadManager.DeleteAll();
            PlayerPrefs.DeleteKey("event0Timer");
            PlayerPrefs.DeleteKey("event1Timer");        
        }

        /// <summary>
        /// Escape, which Unity also reports for the Android back button, is ignored while a modal
        /// popup is open. Detail views go to EventPreview, overviews to Collection, and several
        /// states to tab 1. Onboarding and the other four tabs open the exit popup. Any other
        /// state, including EventSelection, does nothing.
        /// </summary>
        private void ProcessBackButtonAndroid() {
            if (Input.GetKeyUp(KeyCode.Escape)) {
                if (m_ShowingModalPopUp == false) {
                    switch (m_CurrentMenu) {

                        case MenuType.CardDetail:
                        case MenuType.FrigateDetail:
                            SetNewMenuState(MenuType.EventPreview);
                            break;

                        case MenuType.EventPreview:
                            SetNewMenuState(MenuType.EventSelection);
                            break;

                        case MenuType.CardOverview:
                        case MenuType.FrigateOverview:
                            SetNewMenuState(MenuType.Collection);
                            break;

                        case MenuType.PlayerProfile:
                            m_SpecificGameMode  = -1;
                            TabClicked(1);
                            break;

                        case MenuType.VsOnlinePreview:
                            TabClicked(1);
                            break;

                        case MenuType.PortraitSelection:
                            SetNewMenuState(MenuType.PlayerProfile);
                            break;

                        case MenuType.MenuSettings:
                            TabClicked(1);
                            break;

                        case MenuType.ArenasView:
                            m_SpecificGameMode  = 1;
                            SetNewMenuState(MenuType.EventSelection);
                            break;

						case MenuType.Onboarding:
							ShowExitPopUp ();
							break;
                        case MenuType.Shop:
                        case MenuType.Crates:
                        case MenuType.Community:
                        case MenuType.Collection:
                            ShowExitPopUp();
                            break;
                    }
                }

            }
        }
        #region BADGES

        /// <summary>
        /// Redraws currencies and the crates view after a slot changes.
        /// </summary>
        public void RefreshSlotCrates() {
            m_StatusBar.UpdatePlayerCurrencies();
            m_CratesTab.RefreshCratesView();
        }

        /// <summary>
        /// Shows 0 during the tutorial, and 0 with the extra flag set while the fleet tab is still
        /// locked. Otherwise it shows the number of units that can be upgraded.
        /// </summary>
        public void RefreshCollectionBadges() {
            int numUnits = 0;
            if (PlayerManager.Instance.inTutorial) {
                numUnits = 0;
                m_CollectionBadges.InitBadge(numUnits);
            } else if (!PlayerManager.Instance.unlockedFleetTab) {
                m_CollectionBadges.InitBadge(numUnits, true);
            } else {
                numUnits = PlayerManager.Instance.GetUpgradeableUnits();
                m_CollectionBadges.InitBadge(numUnits);
            }
        }

        /// <summary>
        /// The event badge is always set to 0.
        /// </summary>
        public void RefreshEventBadges() {
            m_EventBadges.InitBadge(0);
        }

        /// <summary>
        /// The shop badge count is always 0. The extra flag is passed as true only outside the
        /// tutorial while the store tab is still locked.
        /// </summary>
        public void RefreshShopBadges() {
            int numUnits = 0;
            m_ShopBadges.InitBadge(numUnits);
            if (!PlayerManager.Instance.inTutorial) {
                if (!PlayerManager.Instance.unlockedStoreTab) {
                    m_ShopBadges.InitBadge(0, true);
                } else {
                    m_ShopBadges.InitBadge(0);
                }
            } else {
                m_ShopBadges.InitBadge(0);
            }

        }

        /// <summary>
        /// Adds accumulated crates, counted only when the store is unlocked, to the crates pending
        /// opening and pending collection. For example, 2 + 1 + 1 gives 4. Before the first crate
        /// the badge shows 0, and it shows the extra flag while the crates tab is locked.
        /// </summary>
        public void RefreshCrateBadges() {
            int numUnits = 0;
            numUnits = PlayerManager.Instance.accumulatedCrates;
			if(PlayerManager.Instance.storeUnlocked)
			{
				numUnits = PlayerManager.Instance.accumulatedCrates;
			}
			else
			{
				numUnits = 0;
			}

            numUnits += PlayerManager.Instance.GetPendingCratesToOpen();

            numUnits += PlayerManager.Instance.GetPendingCratesToCollect();

            if (PlayerManager.Instance.firstCrate) {
                if (!PlayerManager.Instance.unlockedCratesTab) {
                    m_CratesBadge.InitBadge(numUnits, true);
                } else {
                    m_CratesBadge.InitBadge(numUnits);
                }
            } else {
                m_CratesBadge.InitBadge(0);
            }

        }

        /// <summary>
        /// The community badge is always set to 0.
        /// </summary>
        public void RefreshCommunityBadges() {
            int numUnits = 0;
            m_CommunityBadge.InitBadge(0);
        }

        #endregion
        #region PopUp

        /// <summary>
        /// Hands the pending purchase to the Purchaser singleton. No popup state here is changed.
        /// </summary>
        public void ContinueWithThePurchase() {
            Purchaser.Instance.ProceedWithThePurchase();
        }

        #region Background Control Popup

        /// <summary>
        /// Activates the popup root, then makes its Image catch raycasts so taps behind it are
        /// blocked, and fades it to black at 0.7 alpha. Without an Image, the root is only
        /// activated.
        /// </summary>
        private void ShowBg(GameObject go) {
            go.SetActive(true);
            Image bgImage = go.GetComponent<Image>();
            if (bgImage == null) return;
            bgImage.raycastTarget = true;
            Color col = Color.black;
            col.a = 0.7f;
            bgImage.ZKcolorTo(col, m_PopupBgInTime).setEaseType(m_PopupBgInEase).start();

        }

        /// <summary>
        /// Stops raycasts at once so taps pass through during the fade-out, and deactivates the
        /// root only when the fade completes. Without an Image, the root is deactivated
        /// immediately.
        /// </summary>
        private void HideBg(GameObject go) {
            Image bgImage = go.GetComponent<Image>();
            if (bgImage == null) {
                go.SetActive(false);
                return;
            }
            bgImage.raycastTarget = false;
            Color col = Color.black;
            col.a = 0f;
            bgImage.ZKcolorTo(col, m_PopupBgOutTime).setEaseType(m_PopupBgOutEase).setCompletionHandler((t) => {
                go.SetActive(false);
            }).start();
        }
        #endregion

        #region Crate Detail Popup
        /// <summary>
        /// Every Show popup method follows this order: set the modal flag, activate and dim the
        /// root, initialize content, then fade the CanvasGroup to 1. The matching Hide method
        /// clears the flag, fades the CanvasGroup to 0 and fades out the background.
        /// </summary>
        public void ShowCrateDetailPopUp(CrateBasicInfo aCrate)
        {
            m_ShowingModalPopUp = true;
            ShowBg(m_CratePopup.gameObject);
            m_CratePopup.InitCrateDetailedView(aCrate);
            CanvasGroup aCanvas = m_CrateToAnim.GetComponent<CanvasGroup>();
            aCanvas.ZKalphaTo(1f, m_PopupInTime).setEaseType(m_PopupInEase).start();
        }

        /// <summary>
        /// Same popup as the slot crate, filled for a store crate of the given type and sector.
        /// </summary>
        public void ShowStoreCrateDetailPopUp(CrateType type, int sector)
        {
            m_ShowingModalPopUp = true;
            ShowBg(m_CratePopup.gameObject);
            m_CratePopup.InitStoreCrateDetailedView(type, sector);
            CanvasGroup aCanvas = m_CrateToAnim.GetComponent<CanvasGroup>();
            aCanvas.ZKalphaTo(1f, m_PopupInTime).setEaseType(m_PopupInEase).start();
        }

        /// <summary>
        /// Clears the modal flag and starts both fade-outs. The popup root stays active until the
        /// background fade finishes.
        /// </summary>
        public void HideCrateDetailPopUp()
        {
            Debug.Log("HideCrateDetailPopUp");
            m_ShowingModalPopUp = false;
            CanvasGroup aCanvas = m_CrateToAnim.GetComponent<CanvasGroup>();
            aCanvas.ZKalphaTo(0f, m_PopupOutTime).setEaseType(m_PopupOutEase).start();
            HideBg(m_CratePopup.gameObject);
        }
        #endregion

        #region Trainning Popup

        /// <summary>
        /// Opens the training popup with feedback. This popup has no initializer call.
        /// </summary>
        public void ShowTrainningPopUp()
        {
            AudioController.Play("soundbeep");
            MenuManager.instance.CameraArtifact();
            m_ShowingModalPopUp = true;
            ShowBg(m_TrainningPopUp.gameObject);
            CanvasGroup aCanvas = m_TrainningToAnim.GetComponent<CanvasGroup>();
            aCanvas.ZKalphaTo(1f, m_PopupInTime).setEaseType(m_PopupInEase).start();
        }

        public void HideTrainningPopUp()
        {
            m_ShowingModalPopUp = false;
            CanvasGroup aCanvas = m_TrainningToAnim.GetComponent<CanvasGroup>();
            aCanvas.ZKalphaTo(0f, m_PopupOutTime).setEaseType(m_PopupOutEase).start();
            HideBg(m_TrainningPopUp.gameObject);
        }

        #endregion
        #region NoEmpty space Popup

        /// <summary>
        /// onlineBattle is passed to the popup so it can tell which battle type found no free slot.
        /// </summary>
        public void ShowNoEmptySpacePopUp(bool onlineBattle=false) {
            AudioController.Play("soundbeep");
            MenuManager.instance.CameraArtifact();
            m_ShowingModalPopUp = true;
            ShowBg(m_NoSpacePopUp.gameObject);
            m_NoSpacePopUp.InitNoEmptySpacePopUp(onlineBattle);
            CanvasGroup aCanvas = m_NoSpacePopUpToAnim.GetComponent<CanvasGroup>();
            aCanvas.ZKalphaTo(1f, m_PopupInTime).setEaseType(m_PopupInEase).start();
        }

        public void HideNoEmptySpacePopUp() {
            m_ShowingModalPopUp = false;
            CanvasGroup aCanvas = m_NoSpacePopUpToAnim.GetComponent<CanvasGroup>();
            aCanvas.ZKalphaTo(0f, m_PopupOutTime).setEaseType(m_PopupOutEase).start();
            HideBg(m_NoSpacePopUp.gameObject);
        }

        #endregion

        #region Save Cloud Popup
        public void ShowSaveCloudPopUp() {
            m_ShowingModalPopUp = true;
            ShowBg(m_SaveCloudPopUp.gameObject);
            m_SaveCloudPopUp.InitSaveCloudPopUp();
            CanvasGroup aCanvas = m_SaveCloudPopUpToAnim.GetComponent<CanvasGroup>();
            aCanvas.ZKalphaTo(1f, m_PopupInTime).setEaseType(m_PopupInEase).start();
        }

        public void HideSaveCloudPopUp() {
            m_ShowingModalPopUp = false;
            CanvasGroup aCanvas = m_SaveCloudPopUpToAnim.GetComponent<CanvasGroup>();
            aCanvas.ZKalphaTo(0f, m_PopupOutTime).setEaseType(m_PopupOutEase).start();
            HideBg(m_SaveCloudPopUp.gameObject);
        }
        #endregion

        #region Load Cloud Popup

        /// <summary>
        /// warning selects the popup's warning initializer, which the EventSelection state uses
        /// when an earlier game is detected. Otherwise the normal load initializer runs.
        /// </summary>
        public void ShowLoadCloudPopUp(bool warning = false) {
            m_ShowingModalPopUp = true;
            ShowBg(m_LoadCloudPopUp.gameObject);
            if (warning) {
                m_LoadCloudPopUp.InitLoadCloudPopUpAsWarning();
            } else {
                m_LoadCloudPopUp.InitLoadCloudPopUp();
            }
            CanvasGroup aCanvas = m_LoadCloudPopUpToAnim.GetComponent<CanvasGroup>();
            aCanvas.ZKalphaTo(1f, m_PopupInTime).setEaseType(m_PopupInEase).start();
        }

        public void HideLoadCloudPopUp() {
            m_ShowingModalPopUp = false;
            CanvasGroup aCanvas = m_LoadCloudPopUpToAnim.GetComponent<CanvasGroup>();
            aCanvas.ZKalphaTo(0f, m_PopupOutTime).setEaseType(m_PopupOutEase).start();
            HideBg(m_LoadCloudPopUp.gameObject);
        }

        #endregion

        #region Review PopUp
        /// <summary>
        /// Opened from EventSelection at every sixth won battle. Its content comes from
        /// InitReviewPopUp.
        /// </summary>
        public void ShowReviewPopUp() {
            m_ShowingModalPopUp = true;
            ShowBg(m_ReviewPopUp.gameObject);
            m_ReviewPopUp.InitReviewPopUp();
            CanvasGroup aCanvas = m_ReviewPopUpToAnim.GetComponent<CanvasGroup>();
            aCanvas.ZKalphaTo(1f, m_PopupInTime).setEaseType(m_PopupInEase).start();
        }

        /// <summary>
        /// Closes the popup, then acts on redirect: 1 opens the store page, 2 opens a fixed
        /// external web page, and 0 or any other value only closes.
        /// </summary>
        public void HideReviewPopUp(int redirect=0) {
            m_ShowingModalPopUp = false;
            CanvasGroup aCanvas = m_ReviewPopUpToAnim.GetComponent<CanvasGroup>();
            aCanvas.ZKalphaTo(0f, m_PopupOutTime).setEaseType(m_PopupOutEase).start();
            HideBg(m_ReviewPopUp.gameObject);
            switch (redirect) {
                case 1:
                    StoreRedirect();
                    break;
                case 2:
                    Application.OpenURL("https://www.reddit.com/r/twinshooter/");
                    break;
            }
        }

        /// <summary>
        /// Builds the store link from the Android template and the running app's identifier,
        /// whatever the platform.
        /// </summary>
        private void DetermineStoreURL() {

            m_StoreUrl = string.Format(AndroidRatingURI, Application.identifier);

        }

        /// <summary>
        /// Rebuilds the URL on each call and opens it.
        /// </summary>
        private void StoreRedirect() {

            DetermineStoreURL();

            if (!string.IsNullOrEmpty(m_StoreUrl)) {
                Application.OpenURL(m_StoreUrl);
            } else {

                Debug.LogWarning("Unable to open URL, invalid OS");
            }
        }
        #endregion

        #region Buy Spice Popup

        /// <summary>
        /// Shows the spice purchase popup with quantity, price and pack id, with beep and glitch
        /// feedback.
        /// </summary>
        public void ShowBuySpicePopUp(int units, int price, int packId) {
            AudioController.Play("soundbeep");
            MenuManager.instance.CameraArtifact();
            m_ShowingModalPopUp = true;
            ShowBg(m_BuySpicePopUp.gameObject);
            m_BuySpicePopUp.InitBuySpicePopUp(units, price, packId);
            CanvasGroup aCanvas = m_BuySpicePopUpToAnim.GetComponent<CanvasGroup>();
            aCanvas.ZKalphaTo(1f, m_PopupInTime).setEaseType(m_PopupInEase).start();
        }

        public void HideBuySpicePopUp() {
            m_ShowingModalPopUp = false;
            CanvasGroup aCanvas = m_BuySpicePopUpToAnim.GetComponent<CanvasGroup>();
            aCanvas.ZKalphaTo(0f, m_PopupOutTime).setEaseType(m_PopupOutEase).start();
            HideBg(m_BuySpicePopUp.gameObject);
        }
        #endregion

        #region Exchange Gems Popup

        /// <summary>
        /// Shows the exchange popup with quantity, price and pack id, with feedback like the spice
        /// popup.
        /// </summary>
        public void ShowExchangeGemsForCreditsPopUp(int units, int price, int packId) {
            AudioController.Play("soundbeep");
            MenuManager.instance.CameraArtifact();
            m_ShowingModalPopUp = true;
            ShowBg(m_ExchangePopUp.gameObject);
            m_ExchangePopUp.InitExchangePopUp(units, price, packId);
            CanvasGroup aCanvas = m_ExchangePopUpToAnim.GetComponent<CanvasGroup>();
            aCanvas.ZKalphaTo(1f, m_PopupInTime).setEaseType(m_PopupInEase).start();
        }

        public void HideExchangeGemsForCreditsPopUp() {
            m_ShowingModalPopUp = false;
            CanvasGroup aCanvas = m_ExchangePopUpToAnim.GetComponent<CanvasGroup>();
            aCanvas.ZKalphaTo(0f, m_PopupOutTime).setEaseType(m_PopupOutEase).start();
            HideBg(m_ExchangePopUp.gameObject);
        }
        #endregion

        #region Daily Reward Popup

        /// <summary>
        /// Opens the daily reward popup and runs its initializer before the fade-in starts.
        /// </summary>
        public void ShowDailyRewardPopUp() {
            m_ShowingModalPopUp = true;
            ShowBg(m_DRPopUp.gameObject);
            m_DRPopUp.InitDailyRewardPopUp();
            CanvasGroup aCanvas = m_DRPopUpToAnim.GetComponent<CanvasGroup>();
            aCanvas.ZKalphaTo(1f, m_PopupInTime).setEaseType(m_PopupInEase).start();
        }

        public void HideDailyRewardPopUp() {
            m_ShowingModalPopUp = false;
            CanvasGroup aCanvas = m_DRPopUpToAnim.GetComponent<CanvasGroup>();
            aCanvas.ZKalphaTo(0f, m_PopupOutTime).setEaseType(m_PopupOutEase).start();
            HideBg(m_DRPopUp.gameObject);
        }

        #endregion
        #region BuyCardPopUp

        /// <summary>
        /// Shows the card purchase popup with quantity and price. ReturnToBuyCardPopUp calls this
        /// again with saved values.
        /// </summary>
        public void ShowBuyCardPopUp(Card aCard, int units, int price)
        {
            AudioController.Play("soundbeep");        
            MenuManager.instance.CameraArtifact();
            m_ShowingModalPopUp = true;
            ShowBg(m_BuyCardPopUp.gameObject);
            m_BuyCardPopUp.InitBuyCardPopUp(aCard, units, price);
            CanvasGroup aCanvas = m_BuyCardPopUpToAnim.GetComponent<CanvasGroup>();
            aCanvas.ZKalphaTo(1f, m_PopupInTime).setEaseType(m_PopupInEase).start();
        }

        /// <summary>
        /// Refreshes the card store first so the list behind the popup is current while it fades
        /// out.
        /// </summary>
        public void HideBuyCardPopUp() {
            m_ShowingModalPopUp = false;
            m_ShopTab.RefreshCardStore();
            CanvasGroup aCanvas = m_BuyCardPopUpToAnim.GetComponent<CanvasGroup>();
            aCanvas.ZKalphaTo(0f, m_PopupOutTime).setEaseType(m_PopupOutEase).start();
            HideBg(m_BuyCardPopUp.gameObject);
        }

        /// <summary>
        /// Saves units and cost for ReturnToBuyCardPopUp, then shows the card overview without
        /// navigation arrows. unlockedPos defaults to 1 here, unlike the other overview methods.
        /// </summary>
        public void ShowCardInfoFromBuyPopUp(Card card, int units, int cost,int unlockedPos = 1 ) {
            m_TempPrice = cost;
            m_TempUnits = units;
                        
            SetNewMenuState(MenuType.CardOverview);
            m_FieldCardOverview.InitCardDetailedViewWithoutArrows(card, unlockedPos);
            
        }

        /// <summary>
        /// Both offer methods forward to the shop tab so it can update its offers after a purchase.
        /// </summary>
        public void DisableWelcomeOffer() {
            m_ShopTab.WelcomeOfferConsumed();
        }

        public void DisableLimitedCrateOffer() {
            m_ShopTab.LimitedArenaCratePurchased();
        }

        #endregion

        #region Unlocked Popup
        /// <summary>
        /// Clears the pending flag first so the popup is not queued again, then opens it. The act
        /// and mission arguments are not passed on.
        /// </summary>
        public void ShowUnlockedPopUp(int actId, int missionId)
        {
            m_ShowUnlockPopUp = false;
            AudioController.Play("soundbeep");
            MenuManager.instance.CameraArtifact();
            m_ShowingModalPopUp = true;
            ShowBg(m_UnlockedPopUp.gameObject);
            m_UnlockedPopUp.InitUnlockedPopUp();
            CanvasGroup aCanvas = m_UnlockedPopUpToAnim.GetComponent<CanvasGroup>();
            aCanvas.ZKalphaTo(1f, m_PopupInTime).setEaseType(m_PopupInEase).start();
        }

        /// <summary>
        /// Chooses the screen that follows: openCrate opens the campaign crate and advances the
        /// on-screen hint, otherwise the game-modes tab with act missions or, when mainMenu is
        /// true, game-mode selection. The modal flag is cleared after that navigation.
        /// </summary>
        public void HideUnlockedPopUp(bool mainMenu=false,bool openCrate = false)
        {
            if (openCrate) {
                OpenCampaignCrate();
                GameModeView.instance.ShowHandOverTheNextAction();
            } else if (!mainMenu) {
                ShowPreviusGameMode(0);
            } else {
                ShowPreviusGameMode(-1);
            }           
            m_ShowingModalPopUp = false;

            CanvasGroup aCanvas = m_UnlockedPopUpToAnim.GetComponent<CanvasGroup>();
            aCanvas.ZKalphaTo(0f, m_PopupOutTime).setEaseType(m_PopupOutEase).start();
            HideBg(m_UnlockedPopUp.gameObject);
        }
        #endregion

        #region CardReducedInfo
        /// <summary>
        /// Unlike most popups, the CanvasGroup alpha is first set to 0, so every open fades in from
        /// transparent even if an earlier fade-out was cut short.
        /// </summary>
        public void ShowCardReducedInfoPopUp(Card aCard, bool inDeck = false) {
            AudioController.Play("soundbeep");
            MenuManager.instance.CameraArtifact();
            m_ShowingModalPopUp = true;
            ShowBg(m_CardReducedPopUp.gameObject);
            m_CardReducedPopUp.InitBuyCardPopUp(aCard, inDeck);
            CanvasGroup aCanvas = m_CardReducedPopUpToAnim.GetComponent<CanvasGroup>();
            aCanvas.alpha = 0;
            aCanvas.ZKalphaTo(1f, m_PopupInTime).setEaseType(m_PopupInEase).start();
        }

        /// <summary>
        /// With use set, the card replaces the deck entry of its "type" property and the deck view
        /// is redrawn. Otherwise the card overview opens at position 0. Both paths close the popup.
        /// </summary>
        public void HideCardReducedInfoPopUp(Card aCard, bool use=false)
        {
            if (use) {
                PlayerManager.Instance.RefreshCurrentDeck(aCard.definition.GetProperty("type").intValue, aCard.id);
                m_CollectionTab.RefreshDeckView();
            } else {
                MenuManager.instance.ShowCardOverview(aCard, 0);
            }
            m_ShowingModalPopUp = false;
            CanvasGroup aCanvas = m_CardReducedPopUpToAnim.GetComponent<CanvasGroup>();
            aCanvas.ZKalphaTo(0f, m_PopupOutTime).setEaseType(m_PopupOutEase).start();
            HideBg(m_CardReducedPopUp.gameObject);
        }

        /// <summary>
        /// Closes the popup with no deck change and no navigation.
        /// </summary>
        public void HideCardReducedInfoPopUp() {
            m_ShowingModalPopUp = false;
            CanvasGroup aCanvas = m_CardReducedPopUpToAnim.GetComponent<CanvasGroup>();
            aCanvas.ZKalphaTo(0f, m_PopupOutTime).setEaseType(m_PopupOutEase).start();
            HideBg(m_CardReducedPopUp.gameObject);
        }
        #endregion

        #region CardMin Info
        /// <summary>
        /// Also resets alpha to 0 before fading in, then fills the popup with the card's minimal
        /// info.
        /// </summary>
        public void ShowCardMinInfoPopUp(Card aCard) {
            m_ShowingModalPopUp = true;
            ShowBg(m_CardMinInfoPopUp.gameObject);
            m_CardMinInfoPopUp.InitCardMinInfo(aCard);
            CanvasGroup aCanvas = m_CardMinInfoPopUpToAnim.GetComponent<CanvasGroup>();
            aCanvas.alpha = 0;
            aCanvas.ZKalphaTo(1f, m_PopupInTime).setEaseType(m_PopupInEase).start();
        }

        public void HideCardMinInfoPopUp() {
            m_ShowingModalPopUp = false;
            CanvasGroup aCanvas = m_CardMinInfoPopUpToAnim.GetComponent<CanvasGroup>();
            aCanvas.ZKalphaTo(0f, m_PopupOutTime).setEaseType(m_PopupOutEase).start();
            HideBg(m_CardMinInfoPopUp.gameObject);
        }
        #endregion

        #region Credits Info
        /// <summary>
        /// Alpha is reset to 0 before the credits popup fades in.
        /// </summary>
        public void ShowCreditsPopUp()
        {
            m_ShowingModalPopUp = true;
            ShowBg(m_CreditsPopUp.gameObject);
            m_CreditsPopUp.InitCreditsPopUp();
            CanvasGroup aCanvas = m_CreditsPopUpToAnim.GetComponent<CanvasGroup>();
            aCanvas.alpha = 0;
            aCanvas.ZKalphaTo(1f, m_PopupInTime).setEaseType(m_PopupInEase).start();
        }

        public void HideCreditsPopUp() {
            m_ShowingModalPopUp = false;
            CanvasGroup aCanvas = m_CreditsPopUpToAnim.GetComponent<CanvasGroup>();
            aCanvas.ZKalphaTo(0f, m_PopupOutTime).setEaseType(m_PopupOutEase).start();
            HideBg(m_CreditsPopUp.gameObject);
        }
        #endregion

        #region FrigateReducedInfo
        /// <summary>
        /// Shows the frigate info popup. inDeck tells it whether the frigate is already in the
        /// deck.
        /// </summary>
        public void ShowFrigateReducedInfoPopUp(FrigateData aFrigate, bool inDeck = false) {
            AudioController.Play("soundbeep");
            MenuManager.instance.CameraArtifact();
            m_ShowingModalPopUp = true;
            ShowBg(m_FrigateReducedPopUp.gameObject);
            m_FrigateReducedPopUp.InitFrigatePopUp(aFrigate, inDeck);
            CanvasGroup aCanvas = m_FrigateReducedPopUpToAnim.GetComponent<CanvasGroup>();
            aCanvas.ZKalphaTo(1f, m_PopupInTime).setEaseType(m_PopupInEase).start();
        }

        /// <summary>
        /// With use set, the frigate goes into the current deck and the deck view redraws.
        /// Otherwise the frigate overview opens at the default position.
        /// </summary>
        public void HideFrigateReducedInfoPopUp(FrigateData aFrigate, bool use = false) {
            if (use) {
                PlayerManager.Instance.RefreshFrigateCurrentDeck(aFrigate.frigateId);
                m_CollectionTab.RefreshDeckView();
            } else {
                MenuManager.instance.ShowFrigateOverview(aFrigate);
            }

            m_ShowingModalPopUp = false;
            CanvasGroup aCanvas = m_FrigateReducedPopUpToAnim.GetComponent<CanvasGroup>();
            aCanvas.ZKalphaTo(0f, m_PopupOutTime).setEaseType(m_PopupOutEase).start();
            HideBg(m_FrigateReducedPopUp.gameObject);
        }

        /// <summary>
        /// Closes the frigate popup without changing the deck or navigating.
        /// </summary>
        public void HideFrigateReducedInfoPopUp() {
            m_ShowingModalPopUp = false;
            CanvasGroup aCanvas = m_FrigateReducedPopUpToAnim.GetComponent<CanvasGroup>();
            aCanvas.ZKalphaTo(0f, m_PopupOutTime).setEaseType(m_PopupOutEase).start();
            HideBg(m_FrigateReducedPopUp.gameObject);
        }
        #endregion

        #region Reset PopUp
        /// <summary>
        /// Opened from EventSelection for players who have not yet seen it. The popup has no
        /// initializer call.
        /// </summary>
        public void ShowResetPopUp() {
            MenuManager.instance.CameraArtifact();
            m_ShowingModalPopUp = true;
            ShowBg(m_ResetPopUp.gameObject);
            CanvasGroup aCanvas = m_ResetPopUpToAnim.GetComponent<CanvasGroup>();
            aCanvas.ZKalphaTo(1f, m_PopupInTime).setEaseType(m_PopupInEase).start();
        
        }

        /// <summary>
        /// Both animations delegate to the status bar's incremental counters.
        /// </summary>
        public void GemsAnimation(int amount) {
            m_StatusBar.IncrementGems(amount);
        }

        public void CreditsAnimation(int amount) {
            m_StatusBar.IncrementCredits(amount);
        }

        /// <summary>
        /// Marks the popup as seen and animates the reward gems. If an unlock popup is pending it
        /// opens at once and keeps the modal flag set. Otherwise the flag is cleared. The reset
        /// popup fades out either way.
        /// </summary>
        public void HideResetPopUp()
        {
			PlayerManager.Instance.resetPopUpShowed = true;
			int amount = PlayerManager.Instance.DetermineRewardForOldPlayers();
			m_StatusBar.IncrementGems(amount);
			if (m_ShowUnlockPopUp) {		
				ShowUnlockedPopUp(PlayerManager.Instance.maxUnlockedAct,PlayerManager.Instance.maxUnlockedMission);


			}else {
				m_ShowingModalPopUp = false;

			}
			CanvasGroup aCanvas = m_ResetPopUpToAnim.GetComponent<CanvasGroup>();
			aCanvas.ZKalphaTo(0f, m_PopupOutTime).setEaseType(m_PopupOutEase).start();
			HideBg(m_ResetPopUp.gameObject);
        }

        #endregion

        #region Rage Quit PopUp

        /// <summary>
        /// Opened from EventSelection about half the time after a rage quit.
        /// </summary>
        public void ShowRageQuitPopUp() {
            m_ShowingModalPopUp = true;
            ShowBg(m_RagePopUp.gameObject);
            CanvasGroup aCanvas = m_RagePopUpToAnim.GetComponent<CanvasGroup>();
            aCanvas.ZKalphaTo(1f, m_PopupInTime).setEaseType(m_PopupInEase).start();
        }

        public void HideRageQuitPopUp()
        {
            m_ShowingModalPopUp = false;
            CanvasGroup aCanvas = m_RagePopUpToAnim.GetComponent<CanvasGroup>();
            aCanvas.ZKalphaTo(0f, m_PopupOutTime).setEaseType(m_PopupOutEase).start();
            HideBg(m_RagePopUp.gameObject);
        }

        #endregion

        #region Reddit Popup

        /// <summary>
        /// Shows this popup with beep and glitch feedback. There is no initializer call.
        /// </summary>
        public void ShowRedditPopUp()  {
            AudioController.Play("soundbeep");
            MenuManager.instance.CameraArtifact();
            m_ShowingModalPopUp = true;
            ShowBg(m_RedditPopUp.gameObject);
            CanvasGroup aCanvas = m_RedditToAnim.GetComponent<CanvasGroup>();
            aCanvas.ZKalphaTo(1f, m_PopupInTime).setEaseType(m_PopupInEase).start();
        }

        public void HideRedditPopUp() {
            m_ShowingModalPopUp = false;
            CanvasGroup aCanvas = m_RedditToAnim.GetComponent<CanvasGroup>();
            aCanvas.ZKalphaTo(0f, m_PopupOutTime).setEaseType(m_PopupOutEase).start();
            HideBg(m_RedditPopUp.gameObject);
        }

        #endregion

        #region Exit Popup

        /// <summary>
        /// Opened by the back key from the tab screens and from onboarding.
        /// </summary>
        public void ShowExitPopUp()  {
            AudioController.Play("soundbeep");
            MenuManager.instance.CameraArtifact();
            m_ShowingModalPopUp = true;
            ShowBg(m_ExitPopUp.gameObject);
            CanvasGroup aCanvas = m_ExitToAnim.GetComponent<CanvasGroup>();
            aCanvas.ZKalphaTo(1f, m_PopupInTime).setEaseType(m_PopupInEase).start();
        }

        public void HideExitPopUp()  {
            m_ShowingModalPopUp = false;
            CanvasGroup aCanvas = m_ExitToAnim.GetComponent<CanvasGroup>();
            aCanvas.ZKalphaTo(0f, m_PopupOutTime).setEaseType(m_PopupOutEase).start();
            HideBg(m_ExitPopUp.gameObject);
        }

        #endregion
        #endregion

        #region LockedDoors
        /// <summary>
        /// Both locked-door handlers play an error sound, glitch the camera and show a floating
        /// warning.
        /// </summary>
        public void LockedDoorPressed() {
            AudioController.Play("errorBeep");
            MenuManager.instance.CameraArtifact();
            ShowWarningMessage("YOU NEED TO UNLOCK ONLINE PVP");
        }
        public void CratesSectionLockedDoorPressed() {
            AudioController.Play("errorBeep");
            MenuManager.instance.CameraArtifact();
            ShowWarningMessage("YOU NEED TO WIN YOUR FIRST CRATE");
        }
        #endregion

        #region Languages
        /// <summary>
        /// Public entry that redraws the tab labels after a language change.
        /// </summary>
        public void ForceLabelRefresh() {
            RefreshTabLabels();
        }

        /// <summary>
        /// Reads every label from the Language table each time, so calling it again after switching
        /// language updates the texts already on screen.
        /// </summary>
        private void RefreshTabLabels() {
            m_Tab0.text = Language.Get("STORE");
            m_Tab1.text = Language.Get("COLLECTION");
            m_Tab2.text = Language.Get("EVENTS");
            m_Tab3.text = Language.Get("CRATES");
            m_Tab4.text = Language.Get("COMMUNITY");
            m_LblRankings.text = Language.Get("RANKINGS");
        }
        #endregion

		/// <summary>
		/// On pause it schedules the next-day notification and, depending on crate state, reminders
		/// for unprocessed crates, unopened capsules, a ready shipment and a crate being processed.
		/// On resume it cancels all local notifications.
		/// </summary>
		private void OnApplicationPause(bool paused) {
            
			if (paused) {
                DataManager.Instance.SetLocalNotificationForNextDay();
                if (PlayerManager.Instance.GetPendingCratesToOpen() > 0) {
                    DataManager.Instance.SetLocalNotificationForNotProcessingACrate();
                }
                if (PlayerManager.Instance.firstCrate && PlayerManager.Instance.accumulatedCrates >0)
                {
                    DataManager.Instance.SetLocalNotificationForgotOpenCapsule();
                }
                if (PlayerManager.Instance.IsCrownCrateReady())
                {
                    DataManager.Instance.SetLocalNotificationForgotOpenPvPShipment();
                }
                if (PlayerManager.Instance.GetPendingCratesProcessing() > 0)
                {
                    int type = PlayerManager.Instance.GetTypeOfProcessingCrate();
                    // Time left until the processing slot finishes. The cast truncates it, so 90.7
                    // seconds becomes 90, and a time already passed gives a negative value.
                    TimeSpan time = DataManager.Instance.slotCrateTime - UnbiasedTime.Instance.Now();
                    DataManager.Instance.SetLocalNotificationsOpenCrate(type, (int)time.TotalSeconds);
                }
            } else {               
                UniLocalNotification.CancelAll();
            }
		}
	}
}
