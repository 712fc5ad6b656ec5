/*
 * Drives the starter, loader and end screens, chosen by the m_StarterScreen and m_EndScreen flags,
 * and passes stage choices to the game scene. Tutorial progress persists in the PlayerPrefs key
 * "tutorial": -1 is the default when unset and sends any loader screen to the Starter scene, -2 is
 * written by Skip, and 0 or more is the tutorial stage to resume. Button handlers write
 * BattleManager's static stage fields before a scene load, so the battle reads them on arrival. On
 * the loader screen, Start and the Select methods rebuild preview models of the human and CPU
 * stages from the Database.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Data;
using Core;
using Metrics;


namespace Game
{
    /// <summary>
    /// Stage loader controller
    /// </summary>
    public class Loader : MonoBehaviour
    {
        /// <summary>
        /// Used only for the Game scene; the Loader and Starter scenes are loaded through
        /// SceneManager directly.
        /// </summary>
        [SerializeField] private SceneLoader m_SceneLoader;
        /// <summary>
        /// Deactivated, along with the faction buttons, just before the Game scene loads.
        /// </summary>
        [SerializeField] private GameObject[] m_Models;
        [SerializeField] private string m_Music;
        /// <summary>
        /// On an end screen, Awake does nothing and Start only resets BattleManager.stage.
        /// </summary>
        [SerializeField] private bool m_EndScreen;

        [Header("Starter screen only")]
        [SerializeField] private bool m_StarterScreen;
        [SerializeField] private Button m_New;
        [SerializeField] private Button m_Continue;
        [SerializeField] private Button m_Skip;

        [Header("Loader screen only")]
        [SerializeField] private Database m_Database;
        [SerializeField] private GameObject[] m_FactionButtons;
        [SerializeField] private Button m_Left;
        [SerializeField] private Button m_Right;
        [SerializeField] private Button m_Tutorial;

        /// <summary>
        /// Parents for the spawned preview models, with one each for the laner, threelaner, titan
        /// and frigate on each side.
        /// </summary>
        [SerializeField] private Transform m_HumanLanerPivot;
        [SerializeField] private Transform m_HumanThreelanerPivot;
        [SerializeField] private Transform m_HumanTitanPivot;
        [SerializeField] private Transform m_HumanFrigatePivot;

        /// <summary>
        /// Each icon is shown only when the stage deck holds a card for its slot.
        /// </summary>
        [SerializeField] private Transform m_HumanLanerIcon;
        [SerializeField] private Transform m_HumanThreelanerIcon;
        [SerializeField] private Transform m_HumanTitanIcon;

        [SerializeField] private Transform m_CpuLanerPivot;
        [SerializeField] private Transform m_CpuThreelanerPivot;
        [SerializeField] private Transform m_CpuTitanPivot;
        [SerializeField] private Transform m_CpuFrigatePivot;

        [SerializeField] private Transform m_CpuLanerIcon;
        [SerializeField] private Transform m_CpuThreelanerIcon;
        [SerializeField] private Transform m_CpuTitanIcon;

        [SerializeField] private Text m_Stage;

        [Header("Gradient Colors")]
        [SerializeField] Gradient[] m_GradientColorTrails;

        /// <summary>
        /// Current preview instances, kept so that the next ReloadModels for that side can destroy
        /// them first.
        /// </summary>
        private Model m_HumanLaner;
        private Model m_HumanThreelaner;
        private Model m_HumanTitan;
        private Model m_HumanFrigate;

        private Model m_CpuLaner;
        private Model m_CpuThreelaner;
        private Model m_CpuTitan;
        private Model m_CpuFrigate;

        /// <summary>
        /// Loaded in Start on the loader screen. ReloadModels instantiates it for every trail
        /// pivot, so it must be set before the first reload.
        /// </summary>
        private GameObject m_TrailPrefab;

        /// <summary>
        /// Index into the human stage list shown on the loader screen; in tutorial mode it mirrors
        /// tutorialPlayerStage.
        /// </summary>
        private int m_SelectedPlayerStage;

        /// <summary>
        /// Restarts the tutorial. Both tutorial counters go to 0 and 0 is saved, so the next Loader
        /// scene stays in tutorial mode instead of redirecting to Starter.
        /// </summary>
        public void New()
        {
            // The saved stage is read only to tag the analytics event with prior progress.
            int tutorialStage = PlayerPrefs.GetInt("tutorial", -1);
            if (tutorialStage >= 0)
                AnalyticsHelper.instance.LogEvent("Starter Map", "Play starter stages from beginning", "Had progress", tutorialStage);
            else
                AnalyticsHelper.instance.LogEvent("Starter Map", "Play starter stages from beginning", "Had no progress", 0);

            BattleManager.tutorial = true;
            BattleManager.tutorialStage = 0;
            BattleManager.tutorialPlayerStage = 0;
            PlayerPrefs.SetInt("tutorial", 0);
            PlayerPrefs.Save();
            LoadLoader();
        }

        /// <summary>
        /// Resumes from the saved stage when it is 0 or more, using it for both the player and
        /// enemy tutorial counters. Otherwise it reloads the Loader scene with the static fields
        /// unchanged, and a saved -1 then sends the Loader back to Starter.
        /// </summary>
        public void Continue()
        {
            int tutorialStage = PlayerPrefs.GetInt("tutorial", -1);
            if (tutorialStage >= 0)
                AnalyticsHelper.instance.LogEvent("Starter Map", "Continue starter stages", "Had progress", tutorialStage);

            if (tutorialStage >= 0)
            {
                BattleManager.tutorial = true;
                BattleManager.tutorialStage = tutorialStage;
                BattleManager.tutorialPlayerStage = tutorialStage;
            }
            LoadLoader();
        }

        public void Skip()
        {
            int tutorialStage = PlayerPrefs.GetInt("tutorial", -1);
            if (tutorialStage >= 0)
                AnalyticsHelper.instance.LogEvent("Starter Map", "Skip starter stages", "Had progress", tutorialStage);
            else
                AnalyticsHelper.instance.LogEvent("Starter Map", "Skip starter stages", "Had no progress", 0);

            // -2 marks the tutorial as skipped. It is not -1, so the Loader no longer redirects,
            // and it fails the > 0 test in Start, so tutorial mode stays off.
            PlayerPrefs.SetInt("tutorial", -2);
            PlayerPrefs.Save();
            BattleManager.tutorial = false;
            BattleManager.tutorialStage = 0;
            BattleManager.tutorialPlayerStage = 0;
            LoadLoader();
        }

        private void Awake()
        {
            if (m_EndScreen)
                return;

            // The redirect runs only on non-starter screens, so the Starter scene cannot redirect
            // to itself.
            if (!m_StarterScreen)
            {
                // Load starter if no progress
                if (PlayerPrefs.GetInt("tutorial", -1) == -1)
                {
                    LoadStarter();
                }
            }
        }

        private void Start()
        {
            if (m_EndScreen)
            {
                // Resets the enemy stage counter, so the next non-tutorial stage lookup uses index
                // 0.
                BattleManager.stage = 0;
                return;
            }

            int tutorialStage = PlayerPrefs.GetInt("tutorial", -1);
            // Only a saved stage above 0 turns tutorial mode on here; at 0, the mode comes from
            // whatever New or Continue already set.
            if (tutorialStage > 0)
                BattleManager.tutorial = true;

            if (m_StarterScreen)
            {
                // Continue is usable only with saved progress of 0 or more, which both -1 and -2
                // fail.
                m_Continue.interactable = tutorialStage >= 0;
            }
            else
            {
                m_TrailPrefab = Resources.Load<GameObject>("Trail v2");

                // Stage browsing and the tutorial button are hidden during the tutorial, matching
                // the early returns in SelectLeft and SelectRight.
                m_Left.gameObject.SetActive(!BattleManager.tutorial);
                m_Right.gameObject.SetActive(!BattleManager.tutorial);
                m_Tutorial.gameObject.SetActive(!BattleManager.tutorial);

                if (BattleManager.tutorial)
                    m_SelectedPlayerStage = BattleManager.tutorialPlayerStage;
                else
                    m_SelectedPlayerStage = BattleManager.playerStage;

                // Builds both sides here. Later only the human side is rebuilt, because the
                // selection never changes the CPU stage.
                ReloadModels(Data.PlayerType.Human);
                ReloadModels(Data.PlayerType.Cpu);

                AudioController.PlayMusic(m_Music);

                if (BattleManager.tutorial)
                {
                    int stage = BattleManager.tutorialStage;
                    // Keys are 1-based. Tutorial stage 0 looks up TUTORIAL_MISSION_1, and normal
                    // stage 0 shows the MISSION text plus " 1" above the MISSION_1 text.
                    string missionTitle = "TUTORIAL_MISSION_" + (stage + 1);
                    m_Stage.text = Language.Get("TUTORIAL_MISSION") + "\n" + Language.Get(missionTitle);
                }
                else
                {
                    int stage = BattleManager.stage;
                    string missionTitle = "MISSION_" + (stage + 1);
                    m_Stage.text = Language.Get("MISSION") + " " + (stage + 1) + "\n" + Language.Get(missionTitle);
                }
            }
        }

        /// <summary>
        /// Sets the player and enemy tutorial counters to the same stage, hides the preview models
        /// and faction buttons, stops the music with 0.5, and starts the Game scene.
        /// </summary>
        public void LoadGameWithTutorialStageData(int stage)
        {
            BattleManager.tutorial = true;
            BattleManager.tutorialStage = stage;
            BattleManager.tutorialPlayerStage = stage;

            for (int i = 0; i < m_Models.Length; i++)
            {
                if (m_Models[i])
                    m_Models[i].SetActive(false);
            }

            for (int i = 0; i < m_FactionButtons.Length; i++)
            {
                if (m_FactionButtons[i])
                    m_FactionButtons[i].SetActive(false);
            }

            AudioController.StopMusic(0.5f);

            m_SceneLoader.LoadLevel("Game");
        }

        /// <summary>
        /// Changes only the player's stage; the enemy stage stays at BattleManager.stage, which
        /// UpdateToNextStage advances.
        /// </summary>
        public void LoadGameWithStageData(int stage)
        {
            BattleManager.tutorial = false;
            BattleManager.playerStage = stage;

            // Null entries are skipped, so unassigned or destroyed slots are passed over.
            for (int i = 0; i < m_Models.Length; i++)
            {
                if (m_Models[i])
                    m_Models[i].SetActive(false);
            }

            for (int i = 0; i < m_FactionButtons.Length; i++)
            {
                if (m_FactionButtons[i])
                    m_FactionButtons[i].SetActive(false);
            }

            AudioController.StopMusic(0.5f);

            m_SceneLoader.LoadLevel("Game");
        }

        public void LoadLoader()
        {
            AudioController.StopMusic(0.5f);

            SceneManager.LoadScene("Loader");
        }

        public void LoadStarter()
        {
            AudioController.StopMusic(0.5f);
            // Writes -1 so that the Starter scene's Continue button starts disabled.
            PlayerPrefs.SetInt("tutorial", -1);
            SceneManager.LoadScene("Starter");
        }

        /// <summary>
        /// In tutorial mode, Start set m_SelectedPlayerStage from tutorialPlayerStage and the
        /// Select methods cannot change it, so the tutorial path receives that same stage.
        /// </summary>
        public void Fight()
        {
            if (BattleManager.tutorial)
                LoadGameWithTutorialStageData(m_SelectedPlayerStage);
            else
                LoadGameWithStageData(m_SelectedPlayerStage);
        }

        public void SelectLeft()
        {
            if (BattleManager.tutorial)
                return;

            // Wraps around the stage list. The C# remainder keeps the sign, so stepping left from
            // 0 with 5 stages gives -1 % 5 = -1, which the next line corrects to 4.
            m_SelectedPlayerStage = (m_SelectedPlayerStage -= 1) % m_Database.playerStages.Count;
            if (m_SelectedPlayerStage < 0)
                m_SelectedPlayerStage += m_Database.playerStages.Count;

            ReloadModels(Data.PlayerType.Human);
        }

        public void SelectRight()
        {
            if (BattleManager.tutorial)
                return;

            // Stepping right from 4 with 5 stages gives 5 % 5 = 0. An empty playerStages list
            // makes either modulo throw DivideByZeroException.
            m_SelectedPlayerStage = (m_SelectedPlayerStage += 1) % m_Database.playerStages.Count;

            ReloadModels(Data.PlayerType.Human);
        }

        /// <summary>
        /// Replaces one side's preview. It destroys that side's previous instances, picks its
        /// stage, and spawns the frigate with its turrets. It then spawns the first laner,
        /// threelaner and titan card models from the stage's first deck with colored trails, and
        /// stores the new instances back into that side's fields.
        /// </summary>
        private void ReloadModels(PlayerType player)
        {

            UnityEngine.ParticleSystem particleSystem2;
            UnityEngine.ParticleSystem.ColorOverLifetimeModule colorOverLifetime2;

            Transform modelLanerPivot = null;
            Transform modelThreelanerPivot = null;
            Transform modelTitanPivot = null;
            Transform modelFrigatePivot = null;

            Model model = null;
            Model model2 = null;
            Model model3 = null;
            Model frigateModel = null;

            if (player == Data.PlayerType.Human)
            {
                modelLanerPivot = m_HumanLanerPivot;
                modelThreelanerPivot = m_HumanThreelanerPivot;
                modelTitanPivot = m_HumanTitanPivot;
                modelFrigatePivot = m_HumanFrigatePivot;

                model = m_HumanLaner;
                model2 = m_HumanThreelaner;
                model3 = m_HumanTitan;
                frigateModel = m_HumanFrigate;
            }
            else
            {
                modelLanerPivot = m_CpuLanerPivot;
                modelThreelanerPivot = m_CpuThreelanerPivot;
                modelTitanPivot = m_CpuTitanPivot;
                modelFrigatePivot = m_CpuFrigatePivot;

                model = m_CpuLaner;
                model2 = m_CpuThreelaner;
                model3 = m_CpuTitan;
                frigateModel = m_CpuFrigate;
            }

            // Unity's Destroy takes effect after the current update, not immediately.
            if (model)
                Destroy(model.gameObject);
            if (model2)
                Destroy(model2.gameObject);
            if (model3)
                Destroy(model3.gameObject);
            if (frigateModel)
                Destroy(frigateModel.gameObject);

            Stage stage = null;
            if (player == Data.PlayerType.Human)
            {
                // The human tutorial stage comes from BattleManager.tutorialPlayerStage rather
                // than m_SelectedPlayerStage; the two are equal in tutorial mode after Start.
                if (BattleManager.tutorial)
                    stage = m_Database.tutorialPlayerStages[BattleManager.tutorialPlayerStage];
                else
                    stage = m_Database.playerStages[m_SelectedPlayerStage];
            }
            else
            {
                // The CPU side never depends on the selection; it uses tutorialStage or stage.
                if (BattleManager.tutorial)
                    stage = m_Database.tutorialStages[BattleManager.tutorialStage];
                else
                    stage = m_Database.stages[BattleManager.stage];
            }

            //	Spawn frigate 
            FrigateDefinition frigateDef = m_Database.GetFrigateDefinition(stage.frigateData.frigateId);
            frigateModel = Instantiate<Model>(frigateDef.LoadModel());
            // SetParent with worldPositionStays false keeps the prefab's local offsets relative to
            // the pivot.
            frigateModel.transform.SetParent(modelFrigatePivot, false);

            //	Spawn turrets
            TurretSetLayout turretsLayout = m_Database.GetTurretSetLayout(stage.frigateData.turretLayoutId);
            foreach (TurretLayout layout in turretsLayout.turrets)
            {
                TurretDefinition turretDef = m_Database.GetTurretDefinition(layout.turretId);

                // Each turret layout names a position index into the frigate model's turretPivots.
                // Every turret is turned 90 degrees about the up axis after parenting.
                Transform pivot = frigateModel.turretPivots[layout.GetPositionIndex()];
                Model turretModel = Instantiate<Model>(turretDef.LoadModel());
                turretModel.transform.SetParent(pivot, false);
                turretModel.transform.Rotate(Vector3.up * 90.0f);
            }

            List<CardDefinition> cards = new List<CardDefinition>();
            foreach (Card card in stage.decks[0].cards)
            {
                cards.Add(m_Database.GetCardDefinition(card.id));
            }

            // Each slot takes the first card whose "type" property matches the given value, or -1
            // when none does.
            int laner = FindCardByType(cards, 1);
            int threelaner = FindCardByType(cards, 0);
            int titan = FindCardByType(cards, 2);

            if (laner != -1)
            {
                CardDefinition cardDef = m_Database.GetCardDefinition(cards[laner].id);
                model = Instantiate<Model>(cardDef.LoadModel());
                model.transform.SetParent(modelLanerPivot, false);

                foreach (Transform trailPivot in model.trailPivots)
                {
                    GameObject trail = Instantiate(m_TrailPrefab);
                    particleSystem2 = trail.GetComponent<ParticleSystem>();
                    // colorOverLifetime is a struct handle into the particle system, so assigning
                    // its color through the copy still changes the trail.
                    colorOverLifetime2 = particleSystem2.colorOverLifetime;
                    colorOverLifetime2.color = m_GradientColorTrails[(int)player];
                    trail.transform.SetParent(trailPivot, false);
                }
            }

            if (threelaner != -1)
            {
                CardDefinition cardDef = m_Database.GetCardDefinition(cards[threelaner].id);
                model2 = Instantiate<Model>(cardDef.LoadModel());
                model2.transform.SetParent(modelThreelanerPivot, false);

                foreach (Transform trailPivot in model2.trailPivots)
                {
                    GameObject trail = Instantiate(m_TrailPrefab);
                    particleSystem2 = trail.GetComponent<ParticleSystem>();
                    colorOverLifetime2 = particleSystem2.colorOverLifetime;
                    colorOverLifetime2.color = m_GradientColorTrails[(int)player];
                    trail.transform.SetParent(trailPivot, false);
                }
            }

            if (titan != -1)
            {
                CardDefinition cardDef = m_Database.GetCardDefinition(cards[titan].id);
                model3 = Instantiate<Model>(cardDef.LoadModel());
                model3.transform.SetParent(modelTitanPivot, false);

                foreach (Transform trailPivot in model3.trailPivots)
                {
                    GameObject trail = Instantiate(m_TrailPrefab);
                    particleSystem2 = trail.GetComponent<ParticleSystem>();
                    colorOverLifetime2 = particleSystem2.colorOverLifetime;
                    colorOverLifetime2.color = m_GradientColorTrails[(int)player];
                    trail.transform.SetParent(trailPivot, false);
                }
            }

            // Stores the new instances so that the next reload of this side destroys them, and
            // shows each icon only when its slot found a card.
            if (player == Data.PlayerType.Human)
            {
                m_HumanFrigate = frigateModel;
                m_HumanLaner = model;
                m_HumanThreelaner = model2;
                m_HumanTitan = model3;

                m_HumanLanerIcon.gameObject.SetActive(laner != -1);
                m_HumanThreelanerIcon.gameObject.SetActive(threelaner != -1);
                m_HumanTitanIcon.gameObject.SetActive(titan != -1);
            }
            else
            {
                m_CpuFrigate = frigateModel;
                m_CpuLaner = model;
                m_CpuThreelaner = model2;
                m_CpuTitan = model3;

                m_CpuLanerIcon.gameObject.SetActive(laner != -1);
                m_CpuThreelanerIcon.gameObject.SetActive(threelaner != -1);
                m_CpuTitanIcon.gameObject.SetActive(titan != -1);
            }
        }

        /// <summary>
        /// A linear scan that returns the index of the first card whose "type" property has the
        /// given int value. Cards without that property are skipped, and -1 means no match.
        /// </summary>
        private int FindCardByType(List<CardDefinition> cards, int type)
        {
            for (int i = 0; i < cards.Count; i++)
            {
                var property = cards[i].GetProperty("type");
                if (property != null)
                {
                    if (property.intValue == type)
                    {
                        return i;
                    }
                }
            }
            return -1;
        }
    }
}
