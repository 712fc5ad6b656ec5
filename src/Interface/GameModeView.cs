/*
 * Single screen controller that switches between four child views: mode selection, acts, act
 * missions and online arena. Each switch refreshes the player profile header, records the mode in
 * m_CurrentMode, activates one child and deactivates the rest. The back button, whether the Escape
 * key or a UI button, uses the stored mode to walk back: missions to acts, acts or arena to mode
 * selection, and mode selection to the exit pop-up.
 */
using UnityEngine;
using UnityEngine.UI;
using Data;
using Core;

namespace Interface
{
    public class GameModeView : Singleton<GameModeView>
    {
        [Header("Modes")]
        [SerializeField] private ModeSelectionView m_ModesView;
        [SerializeField] private ActsViewManager m_ActsView;
        [SerializeField] private ActMissionsView m_ActsMissionView;
        [SerializeField] private OnlineArenaView m_OnlineArenaView;

        [Header("Player Profile")]
        [SerializeField] private GameObject m_NameHint;
        [SerializeField] private Text m_PlayerPoints;
        [SerializeField] private Text m_CommanderName;
        
        private GameModeScreenType m_CurrentMode;

        protected override void Awake()
        {
            // Base Singleton setup has to run, so the override keeps the call.
            base.Awake();
        }

        // Use this for initialization
        void Start()
        {
            // Opens whatever mode m_CurrentMode holds. If nothing set it before Start, that is the
            // enum's default value.
            InitGameModeView(m_CurrentMode);
        }

        private void RenderPlayerProfile()
        {
            // The name hint stays visible until a "nameSet" preference key exists.
            m_NameHint.SetActive(!PlayerPrefs.HasKey("nameSet"));
            if (Game.PlayerManager.Instance.SavedPlayerName())
            {
                m_CommanderName.text = PlayerPrefs.GetString("PlayerName");
            }
            else
            {
                m_CommanderName.text = Language.Get("ENTER_NAME");
            }
            // Concatenating with the empty string turns the numeric points into text.
            m_PlayerPoints.text = string.Empty + Game.PlayerManager.Instance.campaignPoints;
        }

        public void InitGameModeView(GameModeScreenType newScreen)
        {
            RenderPlayerProfile();

            m_CurrentMode = newScreen;
            // Modes not listed here change m_CurrentMode but leave the active views as they are.
            switch (m_CurrentMode)
            {
                case GameModeScreenType.GameModeSelection:
                    EnableGameModeSelection();
                    break;
                case GameModeScreenType.ActSelection:
                    EnableActSelection();
                    break;
                case GameModeScreenType.ArenaSelection:
                    EnableArenaSelection();
                    break;
                case GameModeScreenType.ActMissionSelection:
                    EnableActMissionSelection();
                    break;
            }
        }

        public void ShowHandOverTheNextAction()
        {

        }

        public void ShowActMissions(int currentAct)
        {
            // Differs from EnableActMissionSelection by initialising the mission view with the
            // chosen act.
            RenderPlayerProfile();

            m_CurrentMode = GameModeScreenType.ActMissionSelection;

            m_ModesView.gameObject.SetActive(false);
            m_ActsView.gameObject.SetActive(false);
            m_ActsMissionView.gameObject.SetActive(true);
            m_OnlineArenaView.gameObject.SetActive(false);

            m_ActsMissionView.InitActMissionView(currentAct);
        }

        private void EnableGameModeSelection()
        {
            m_ModesView.gameObject.SetActive(true);
            m_ActsView.gameObject.SetActive(false);
            m_ActsMissionView.gameObject.SetActive(false);
            m_OnlineArenaView.gameObject.SetActive(false);

            m_ModesView.InitModeSelectionView();
        }

        private void EnableActSelection()
        {
            m_ModesView.gameObject.SetActive(false);
            m_ActsView.gameObject.SetActive(true);
            m_ActsMissionView.gameObject.SetActive(false);
            m_OnlineArenaView.gameObject.SetActive(false);

            m_ActsView.InitActsView();
        }

        private void EnableArenaSelection()
        {
            m_ModesView.gameObject.SetActive(false);
            m_ActsView.gameObject.SetActive(false);
            m_ActsMissionView.gameObject.SetActive(false);
            m_OnlineArenaView.gameObject.SetActive(true);

            m_OnlineArenaView.InitArenaView();
        }

        private void EnableActMissionSelection()
        {
            m_ModesView.gameObject.SetActive(false);
            m_ActsView.gameObject.SetActive(false);
            m_ActsMissionView.gameObject.SetActive(true);
            // Only toggles visibility. The mission view keeps whatever act it was last initialised
            // with.
            m_OnlineArenaView.gameObject.SetActive(false);
        }

        // Update is called once per frame
        void Update()
        {
            ProcessBackButtonAndroid();
        }

        private void ProcessBackButtonAndroid()
        {
            // On Android, Unity reports the hardware back button as KeyCode.Escape.
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                ProcessBackButton();
            }
        }


        public void ProcessBackButton()
        {
            AudioController.Play("soundbeep");
            MenuManager.instance.CameraArtifact();

            // Each non-root screen logs a back click under its own view name and then goes up one
            // level.
            switch (m_CurrentMode)
            {
                case GameModeScreenType.GameModeSelection:
                    MenuManager.instance.ShowExitPopUp();
                    break;
                case GameModeScreenType.ActSelection:
                    Metrics.AnalyticsHelper.instance.LogEvent("ActsViewManager", "BtnBackClicked", string.Empty, 0L);
                    InitGameModeView(GameModeScreenType.GameModeSelection);
                    break;
                case GameModeScreenType.ArenaSelection:
                    Metrics.AnalyticsHelper.instance.LogEvent("OnlineArenaView", "BtnBackClicked", string.Empty, 0L);
                    InitGameModeView(GameModeScreenType.GameModeSelection);
                    break;
                case GameModeScreenType.ActMissionSelection:
                    Metrics.AnalyticsHelper.instance.LogEvent("ActMissionsView", "BtnBackClicked", string.Empty, 0L);
                    InitGameModeView(GameModeScreenType.ActSelection);
                    break;
            }
        }
    }
}
