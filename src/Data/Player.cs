/*
 * One battle participant, made of a deck, a Human or Cpu type and a frigate. Each factory takes
 * the deck and frigate from a different source: stage tables, the player's selected cards, the
 * next event enemy, or a network stage. It assigns both and only then calls Init on the deck with
 * the new player. Update simply forwards to the deck.
 */
using UnityEngine;
using Game;
using System.Collections.Generic;

namespace Data
{
    [System.Serializable]
    public class Player 
    {
        [SerializeField] private Deck m_Deck;
        [SerializeField] private PlayerType m_PlayerType;
        [SerializeField] private FrigateData m_FrigateData;

        // C O N S T R U C T O R
        private Player() { }

        // P U B L I C   P R O P E R T I E S

        public Deck deck
        {
            get { return m_Deck; }
        }

        public PlayerType playerType
        {
            get { return m_PlayerType; }
        }

        public FrigateData frigateData
        {
            get { return m_FrigateData; }
        }

        /// <summary>
        /// level indexes the stage list directly, and tutorial mode swaps in the tutorial lists. A
        /// negative deck index draws a random deck, because Random.Range with int bounds gives 0 to
        /// Count-1. Example: with 3 decks and deck -1, the pick is 0, 1 or 2.
        /// </summary>
        public static Player Create(PlayerType type, int level, int deck = -1)
        {
            Player player = new Player();
            player.m_PlayerType = type;

            Database database = Core.PunSingleton<GameManager>.instance.database;

            List<Stage> playerStages = BattleManager.tutorial ? database.tutorialPlayerStages : database.playerStages;
            List<Stage> opponentStages = BattleManager.tutorial ? database.tutorialStages : database.stages;
            
            Stage stage = type == PlayerType.Human ? playerStages[level] : opponentStages[level];
            
            player.m_Deck = stage.decks[deck < 0 ? Random.Range(0, stage.decks.Count) : deck];            
            player.m_FrigateData = stage.frigateData;
            player.m_Deck.Init(player);
            return player;
        }

        public static Player CreateHumanPlayer()
        {
            Player player = new Player();
            player.m_PlayerType = PlayerType.Human;
            player.m_Deck = PlayerManager.Instance.GetDeckFromSelectedCards();
            player.m_FrigateData = PlayerManager.Instance.GetFrigateFromActiveDeck();
            player.m_Deck.Init(player);
            return player;
        }

        public static Player CreateHumanPlayer(Deck deck)
        {
            Player player = new Player();
            player.m_PlayerType = PlayerType.Human;
            player.m_Deck = deck;
            // Unlike the parameterless overload, this takes the frigate from
            // PlayerManager.selectedFrigate rather than from GetFrigateFromActiveDeck.
            player.m_FrigateData = PlayerManager.Instance.selectedFrigate;
            player.m_Deck.Init(player);
            return player;
        }

        public static Player CreateCPUPlayer()
        {
            Player player = new Player();
            player.m_PlayerType = PlayerType.Cpu;
            player.m_Deck = PlayerManager.Instance.GetDeckFromNextEnemy();
            player.m_FrigateData = PlayerManager.Instance.GetFrigateFromNextEnemy();
            player.m_Deck.Init(player);
            return player;
        }

        /// <summary>
        /// The network opponent is typed Cpu and takes its deck and frigate from the stored network
        /// stage.
        /// </summary>
        public static Player CreateNetworkOpponent()
        {
            Player player = new Player();
            player.m_PlayerType = PlayerType.Cpu;
            player.m_Deck = PlayerManager.Instance.networkStage.deck;
            player.m_FrigateData = PlayerManager.Instance.networkStage.frigateData;
            player.m_Deck.Init(player);
            return player;
        }

        /// <summary>
        /// Replaces the deck reference as given; this method does not call Init on the new deck.
        /// </summary>
        public void ModifyDeck(Deck newDeck)
        {
            m_Deck = newDeck;
        }

        public void Update()
        {
            m_Deck.Update();
        }
    }
}
