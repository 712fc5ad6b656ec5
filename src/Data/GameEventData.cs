/*
 * Tracks one game event's progress: wins toward the big box, open and completed flags, a shuffled
 * stage order, and the next enemy's stage, faction, portrait, name and taunt ids. Create binds a
 * definition and then either resets the event or rolls a random enemy. UpdateNextBattle advances
 * after each battle, and IncrementWinsToCrate counts wins until the event completes. The
 * database's randomBattles flag decides, in every battle lookup, between a random stage and the
 * shuffled stage list.
 */
using UnityEngine;
using Game;
using System.Collections.Generic;
using System.Linq;
using System;

namespace Data
{
	[System.Serializable]
	public class GameEventData
	{
		[SerializeField] private int m_GameEventId;
		private GameEventDefinition m_Definition;
		[SerializeField] private int m_Wins;
		private StageDefinition m_StageToBattle;
		private int m_NextBattleId;
		private int m_StagesPerEvent;
		/// <summary>
		/// Holds stage ids in play order; UpdateNextBattle reshuffles it each time every stage has
		/// been played.
		/// </summary>
		private int[] m_StagesOrder;
		private bool m_EventClose;
		private bool m_EventCompleted;
		private int m_TauntMessageId;
		private int m_PortraitId;
		private int m_FactionId;
		private int m_NameId;
		private int m_EnemyFrigateLvl;
		private int m_ConsecutiveWins;

		// C O N S T R U C T O R
		private GameEventData(){}

		// P U B L I C   M E T H O D S

		public int gameEventId{
			get { return m_GameEventId;}
		}

		public int nextBattleId{
			get { return m_NextBattleId;}
		}

		public bool eventClose{
			get { return m_EventClose;}
		}

		public bool eventCompleted{
			get { return m_EventCompleted;}
			set { m_EventCompleted = value;}
		}
        public int enemyFrigateLvl{
            get { return m_EnemyFrigateLvl;}
            set { m_EnemyFrigateLvl = value;}
        }

		public int wins{
			get { return m_Wins;}
		}

		public int consecutiveWins{
			get { return m_ConsecutiveWins;}
			set { m_ConsecutiveWins = value;}
		}

		public GameEventDefinition definition{
			get { return m_Definition; }
		}

		public StageDefinition stageToBattle
		{
			get { return m_StageToBattle; }
		}

		public int tauntMessageId{
			get { return m_TauntMessageId;}
		}

		public int portraitId{
			get { return m_PortraitId; }
		}

		public int factionId{
			get { return m_FactionId; }
		}

		public int nameId{
			get { return m_NameId; }
		}

        /// <summary>
        /// The default frigateId of -1 resets the event; any other value rolls an enemy around that
        /// frigate. The stage count is stored first because ResetGameEvent sizes the order array
        /// from it.
        /// </summary>
        public static GameEventData Create(GameEventDefinition anEvent, int frigateId = -1)
        {
            GameEventData gameEvent = new GameEventData();
            gameEvent.m_Definition = anEvent;
            gameEvent.m_GameEventId = anEvent.eventId;
            gameEvent.m_StagesPerEvent = anEvent.stagesIds.Count;                        
            if(frigateId == -1)
                gameEvent.ResetGameEvent();            
            else
                gameEvent.GenerateANewEnemy(frigateId);
            return gameEvent;
        }

		/// <summary>
		/// Leaves the event closed with no wins, shuffles a copy of the definition's stage ids and
		/// picks the first enemy stage. It then refreshes the enemy identity from that stage's
		/// frigate. In random mode the second stage argument is true only when the event id is 1.
		/// </summary>
		public void ResetGameEvent()
		{
			m_Wins = 0;
			m_NextBattleId = 0;
			m_EventCompleted = false;
			m_EventClose = true;            
            m_StagesOrder = new int[m_StagesPerEvent];
			m_Definition.stagesIds.CopyTo(m_StagesOrder);
			Utils.Shuffle(m_StagesOrder);
            Database database = DataManager.Instance.gameDatabase;
            if(DataManager.Instance.gameDatabase.randomBattles)
            {                                            
                m_StageToBattle =  StageDefinition.CreateRandomStage(-1, gameEventId == 1);
                m_EnemyFrigateLvl = DataManager.Instance.gameDatabase.GetEnemyFrigateLvl();                              
            }
            else
            {                
				m_StageToBattle = database.gameStages [m_StagesOrder [m_NextBattleId]];
			}

			UpdateEnemyInfo ();
		}

		public void OpenEvent()
		{
			if(m_EventClose)
				m_EventClose = false;
		}

		/// <summary>
		/// The enemy stage must already exist, because the saved enemy deck is applied to it. A
		/// null savedInfo clears wins and flags but keeps the current stage and enemy.
		/// </summary>
		public void InitGameEvent(BattleEventData savedInfo)
		{			
			if(savedInfo != null)
			{				
				m_Wins = savedInfo.m_Wins;				
				m_EventClose = savedInfo.m_EventClose;
				m_EventCompleted = savedInfo.m_EventCompleted;				
				// Faction is not restored here, so the name and taunt ids are built from whatever
				// faction is already set.
				AssignEnemy(savedInfo.m_PortraitId);
				m_StageToBattle.ModifyDeck (Deck.Create(savedInfo.enemyUnitsIds, savedInfo.enemyUnitsLvls));
			}else
			{				
				m_Wins = 0;
				m_EventCompleted = false;
				m_EventClose = true;
			}
		}

		public void GenerateANewEnemy(int frigateId = -1)
		{			            
            m_StageToBattle = StageDefinition.CreateRandomStage(frigateId, false);
            m_EnemyFrigateLvl = DataManager.Instance.gameDatabase.GetEnemyFrigateLvl();                  
			m_FactionId = DataManager.Instance.gameDatabase.GetFrigateDefinition(m_StageToBattle.frigateData.frigateId).factionId;
			// Portraits run from 0 to 7 within a faction, and the combined id is faction*8 +
			// portrait. Example: faction 2 with portrait 7 gives 23. If 23 is a final boss or the
			// player's own character, the portrait wraps to 0 and 16 is tried next.
			int portaitId = UnityEngine.Random.Range(0, 8);
			int posibleNewBusterId = (m_FactionId*8) + portaitId;
			while(DataManager.Instance.gameDatabase.IsAFinalBoss(posibleNewBusterId) || PlayerManager.Instance.SameCharacterAsPlayer(posibleNewBusterId))
			{
				portaitId = (portaitId +1)%8;
				posibleNewBusterId = (m_FactionId*8) + portaitId;
			}
			AssignEnemy(portaitId);
		}

		/// <summary>
		/// The portrait is stored first because GenerateTauntMessage reads it. Both the name and
		/// the taunt id come out as faction*8 + portrait.
		/// </summary>
		public void AssignEnemy(int portraidId)
		{			
			m_PortraitId = portraidId;
			m_TauntMessageId = GenerateTauntMessage();
			m_NameId = m_PortraitId + (m_FactionId * 8);
		}

		private void UpdateEnemyInfo()
		{			
			m_FactionId = DataManager.Instance.gameDatabase.GetFrigateDefinition(m_StageToBattle.frigateData.frigateId).factionId;
			// Random.Range with int bounds excludes the upper bound, so this draws a value from 0
			// to 6.
			m_PortraitId = UnityEngine.Random.Range(0, 7);
			m_TauntMessageId = GenerateTauntMessage();
			m_NameId = m_PortraitId + (factionId * 8);
		}

		public int GetMaxCoins()
		{			
			return m_Definition.totalEventCoins;
		}

		public float GetBoxBarProgression()
		{
			// Example: 3 wins with winsToBigBox set to 5 gives 0.6.
			return (float)(m_Wins*1f/(m_Definition.winsToBigBox * 1f));
		}

		public float GetBoxIncrementCoef()
		{            
			return 1f/(m_Definition.winsToBigBox * 1f);            
		}

		public string GetEventBoxProgress()
		{			
			return string.Empty+ m_Wins + "/" + m_Definition.winsToBigBox;
		}

		public int GetMaxWins()
		{
			return m_Definition.winsToBigBox;
		}

		/// <summary>
		/// With fixed stages the index wraps to 0 and the order is reshuffled once every stage has
		/// been played. Example: with 3 stages, index 2 advances to 3, wraps to 0, and a new order
		/// is used.
		/// </summary>
		public void UpdateNextBattle()
		{
            if(DataManager.Instance.gameDatabase.randomBattles)
            {                
                m_StageToBattle =  StageDefinition.CreateRandomStage(-1, gameEventId == 1);
                m_EnemyFrigateLvl = DataManager.Instance.gameDatabase.GetEnemyFrigateLvl();
            }
            else
            {
                m_NextBattleId++;
                if(m_NextBattleId >= m_StagesPerEvent){
                    m_NextBattleId = 0;
                    Utils.Shuffle(m_StagesOrder);
                }
                m_StageToBattle = DataManager.Instance.gameDatabase.GetStageDefinition(m_StagesOrder[m_NextBattleId]);
            }
            UpdateEnemyInfo();
		}

		/// <summary>
		/// In random mode this returns the stage picked by the last reset or advance; otherwise it
		/// looks up the stage at the current index of the shuffled order.
		/// </summary>
		public StageDefinition GetNextBattle()
		{				
            if (DataManager.Instance.gameDatabase.randomBattles)
				return m_StageToBattle;            
            return DataManager.Instance.gameDatabase.GetStageDefinition(m_StagesOrder[nextBattleId]);
		}

		public FrigateData GetFrigateOpponent()
		{			
        if (DataManager.Instance.gameDatabase.randomBattles)
				return m_StageToBattle.frigateData;
            return DataManager.Instance.gameDatabase.GetStageDefinition(m_StagesOrder[nextBattleId]).frigateData;
		}

		public Deck GetDeckOpponent()
		{			
        if (DataManager.Instance.gameDatabase.randomBattles)
				return m_StageToBattle.deck;
            return DataManager.Instance.gameDatabase.GetStageDefinition(m_StagesOrder[nextBattleId]).deck;
		}

		public bool EventStillOpen()
		{
			return true;
		}

        /// <summary>
        /// Returns true only on the win that reaches winsToBigBox, and that win also marks the
        /// event completed; after that, calls add nothing. Example: with winsToBigBox 5, going from
        /// 4 wins to 5 returns true.
        /// </summary>
        public bool IncrementWinsToCrate()
        {            
            if(!m_EventCompleted){
                m_Wins++;                
                m_Wins = Mathf.Clamp(m_Wins, 0, m_Definition.winsToBigBox);
                if(m_Wins == m_Definition.winsToBigBox){
                    m_EventCompleted = true;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True when the event is exactly one win short of the big box.
        /// </summary>
        public bool ContainerReward()
        {
            if (m_Wins == (m_Definition.winsToBigBox -1))
            {
                return true;
            }
            return false;
        }

		public bool EventFinished()
		{
			if(m_Wins < m_Definition.winsToBigBox)			
				return false;			
			return true;
		}

		public BattleEventData GetInfoToSave()
		{
			BattleEventData eventInfo = new BattleEventData (this);
			return eventInfo;
		}

		private int GenerateTauntMessage(){
			int nameTaunSum = m_FactionId * 8;
			return nameTaunSum + m_PortraitId;
		}
	}
}
