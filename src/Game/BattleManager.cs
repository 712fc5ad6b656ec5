/*
 * Sets up a battle between a human player and an opponent, and scores how it ended. Awake builds
 * the human player first and the opponent second. It fills the serialized card views from the
 * human deck, adjusts the opponent deck by game mode, and stores the ratio of the two average deck
 * levels in PlayerManager. Stage and tutorial progress live in static fields, so they outlast this
 * instance, and the loader screens write them before a battle scene starts. Update forwards each
 * frame to both players, and the scoring methods read the two frigates from GameArea on demand.
 */
using System.Collections.Generic;
using Data;
using UnityEngine;
using UnityEngine.UI;

using Core;

namespace Game
{
    public class BattleManager : Core.Singleton<BattleManager>
    {
        /// <summary>
        /// These are static, so they keep their last values across scene loads and change only
        /// through explicit writes, such as UpdateToNextStage or the loader scenes.
        /// </summary>
        private static int s_Stage = 0;
        private static int s_PlayerStage = 0;
        private static int s_TutorialStage = 0;
        private static int s_TutorialPlayerStage = 0;
        private static bool s_Tutorial = false;
        private static bool s_FirstDeploy = false;
        private static bool s_FirstHullHit = false;
        
        public static int playerStage
        {
            get { return s_PlayerStage; }
            set { s_PlayerStage = value; }
        }

        public static int stage
        {
            get { return s_Stage; }
            set { s_Stage = value; }
        }

        public static int tutorialPlayerStage
        {
            get { return s_TutorialPlayerStage; }
            set { s_TutorialPlayerStage = value; }
        }

        public static int tutorialStage
        {
            get { return s_TutorialStage; }
            set { s_TutorialStage = value; }
        }

        public static bool tutorial
        {
            get { return s_Tutorial; }
            set { s_Tutorial = value; }
        }

        public static bool firstDeploy
        {
            get { return s_FirstDeploy; }
            set { s_FirstDeploy = value; }
        }

        public static bool firstHullHit
        {
            get { return s_FirstHullHit; }
            set { s_FirstHullHit = value; }
        }

        //  PRIVATE MEMBERS
        [SerializeField] List<Interface.CardView> m_CardViews;
        /// <summary>
        /// Index 0 always holds the human player and index 1 the opponent, because Awake adds them
        /// in that order, and GetPlayer depends on it.
        /// </summary>
        private List<Player> m_Players = new List<Player>();

        //  PUBLIC METHODS
        public List<Interface.CardView> cardViews { get { return m_CardViews; } }

        /// <summary>
        /// The human deck's average level is read before the opponent exists, so it serves as the
        /// baseline for difficultCoef.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            Player player = Player.CreateHumanPlayer();

            m_Players.Add(player);

            float oldLvl = player.deck.GetAvgDeckLvl();
            // Only as many views as both lists allow receive a card. With 6 views and a 4-card
            // deck, views 0-3 are filled and shown, and views 4-5 are hidden.
            int count = Mathf.Min(m_CardViews.Count, player.deck.cards.Count);

            for (int i = 0; i < m_CardViews.Count; i++)
            {
                if (i < count)
                {
                    m_CardViews[i].Init(player.deck.cards[i]);
                    m_CardViews[i].gameObject.SetActive(true);
                }
                else
                {
                    m_CardViews[i].gameObject.SetActive(false);
                }
            }

            Player cpu;
            // Online games get a network opponent with no deck level change. Other games build a
            // CPU player whose deck level depends on the mode.
            if (PlayerManager.Instance.playingGameType == GameType.OnLine)
            {
                cpu = Player.CreateNetworkOpponent();
            }
            else
            {
                cpu = Player.CreateCPUPlayer();

                switch (PlayerManager.Instance.gameMode)
                {
                    case GameMode.WeeklyEvent:
                        break;
                    case GameMode.OnlineCampaign:
                        // Sets the CPU deck to the human average rounded up, so an average of 2.3
                        // becomes level 3.
                        cpu.deck.ForceDeckLvlFakeOnline(Mathf.CeilToInt(oldLvl));
                        break;
                    default:
                        // Outside the weekly event and the online campaign, the tutorial forces
                        // the CPU deck to level 0; otherwise the deck stays as created.
                        if (PlayerManager.Instance.inTutorial)
                        {
                            cpu.deck.ForceDeckLvl(0);
                        }
                        break;
                }
            }

            // This runs for every opponent, network ones included. The database cooldown modifier
            // applies only in a weekly event after exactly two wins, and every other case applies
            // a modifier of 1.
            if (PlayerManager.Instance.gameMode == GameMode.WeeklyEvent && PlayerManager.Instance.weeklyEvent.wins == 2)
            {
                cpu.deck.ApplyWeeklyModifier(DataManager.Instance.gameDatabase.cooldownModifierInUnits);
            }
            else
            {
                cpu.deck.ApplyWeeklyModifier(1);
            }

            float newLvl = cpu.deck.GetAvgDeckLvl();

            // Ratio of the opponent's to the human's average deck level after all adjustments; for
            // example, 3 over 2.5 gives 1.2.
            PlayerManager.Instance.difficultCoef = newLvl / oldLvl;


            m_Players.Add(cpu);
        }

        private void HideAllMorphologyInfoTutorial()
        {
            // Touches the first four card views, so m_CardViews needs at least four entries.
            for (int i = 0; i < 4; i++)
            {
                m_CardViews[i].HideMorphologyType();
            }
        }

        public void SetCardViewState(int bayId, bool enable)
        {
            m_CardViews[bayId].gameObject.SetActive(enable);
        }

        private void Update()
        {
            foreach (Player player in m_Players)
            {
                player.Update();
            }
        }

        public Player GetPlayer(PlayerType type)
        {
            // Any type other than Human maps to the opponent at index 1.
            return type == PlayerType.Human ? m_Players[0] : m_Players[1];
        }

        public void UpdateToNextStage()
        {
            Database database = GameManager.instance.database;
            // Only the counters for the active mode advance, and s_PlayerStage is never changed
            // here.
            if (s_Tutorial)
            {
                s_TutorialStage++;
                s_TutorialPlayerStage++;
            }
            else
            {
                s_Stage++;
            }
        }

        /// <summary>
        /// Returns 1 when the human wins, 0 when the opponent wins and -1 on a draw. The opponent
        /// frigate's absence is checked first, so if both frigates are gone the result is 1.
        /// </summary>
        public int DetermineWinner()
        {
            Frigate playerFrigate = GameArea.instance.GetFrigate(PlayerType.Human);
            Frigate enemyFrigate = GameArea.instance.GetFrigate(PlayerType.Cpu);

            if (!enemyFrigate)
            {
                return 1;
            }

            if (!playerFrigate)
            {
                return 0;
            }

            float playerHp = playerFrigate.target.hp;
            float playerMaxHp = playerFrigate.target.baseHp;
            float enemyHp = enemyFrigate.target.hp;
            float enemyMaxHp = enemyFrigate.target.baseHp;
            // Health is bucketed into a 0-3 hull strength: 50/100 gives ceil(1.5) = 2, 34/100
            // gives ceil(1.02) = 2, and 33/100 gives ceil(0.99) = 1. Health gaps inside one bucket
            // therefore end in a draw.
            int playerHullStrength = Mathf.CeilToInt((playerHp / playerMaxHp) * 3.0f);
            int enemyHullStrength = Mathf.CeilToInt((enemyHp / enemyMaxHp) * 3.0f);

            if (playerHullStrength == enemyHullStrength)
            {
                return -1;
            }

            return playerHullStrength > enemyHullStrength ? 1 : 0;
        }

        /// <summary>
        /// Returns 0 when the opponent frigate is missing or dead, 1 when the human frigate is, and
        /// -1 while both stand. The opponent is checked first, so if both are down the result is 0.
        /// This encoding is the reverse of DetermineWinner, where 0 marks an opponent win.
        /// </summary>
        public int FrigateDestroyed()
        {
            Frigate playerFrigate = GameArea.instance.GetFrigate(PlayerType.Human);
            Frigate enemyFrigate = GameArea.instance.GetFrigate(PlayerType.Cpu);

            if (!enemyFrigate)
            {
                return 0;
            }
            if (enemyFrigate.target.dead)
            {
                return 0;
            }

            if (!playerFrigate)
            {
                return 1;
            }

            if (playerFrigate.target.dead)
            {
                return 1;
            }

            return -1;
        }

        /// <summary>
        /// Awards are cumulative, up to three. The first is for a win, meaning the human has health
        /// and the opponent has none, or forcedCondition1 is set. A second follows if the win left
        /// at least half health, and a third if health is exactly full. A win at 60/100 gives 2,
        /// and at 100/100 gives 3.
        /// </summary>
        public int DetermineAwards(bool forcedCondition1 = false)
        {
            Frigate playerFrigate = GameArea.instance.GetFrigate(PlayerType.Human);
            Frigate enemyFrigate = GameArea.instance.GetFrigate(PlayerType.Cpu);

            int awards = 0;

            bool condition1;
            bool condition2;
            bool condition3;

            float playerHp;
            float playerMaxHp;
            // A missing frigate counts as 0 health out of 1, which keeps the later division
            // defined and makes the ratio 0.
            if (!playerFrigate)
            {
                playerHp = 0;
                playerMaxHp = 1;
            }
            else
            {
                playerHp = playerFrigate.target.hp;
                playerMaxHp = playerFrigate.target.baseHp;
            }

            float enemyHp;
            float enemyMaxHp;
            if (!enemyFrigate)
            {
                enemyHp = 0;
                enemyMaxHp = 1;
            }
            else
            {
                enemyHp = enemyFrigate.target.hp;
                enemyMaxHp = enemyFrigate.target.baseHp;
            }

            //  Conditions
            if (forcedCondition1)
                condition1 = true;
            else
                condition1 = playerHp > 0.0f && enemyHp <= 0.0f;

            // Both extra awards require condition1. With forcedCondition1 and a missing human
            // frigate, the ratio is 0 and 0 does not equal 1, so the result is 1.
            condition3 = playerHp == playerMaxHp && condition1;
            condition2 = condition1 && (playerHp / playerMaxHp >= 0.5f);

            if (condition1)
            {
                awards += 1;
            }
            if (condition2)
            {
                awards += 1;
            }
            if (condition3)
            {
                awards += 1;
            }

            return awards;
        }
    }
}
