/*
 * Copies a game event into plain serializable fields: its id, win count, open and completed flags,
 * portrait and frigate ids, plus the id and level of the first four cards in the stage's enemy
 * deck.
 */
using System;

    [Serializable]
    public class BattleEventData
    {
		public int m_EventId;
		public int m_Wins;
		public int m_PortraitId;
		public int m_FrigateId;
		public bool m_EventClose;
		public bool m_EventCompleted;
		public int[] enemyUnitsIds;
		public int[] enemyUnitsLvls;

		public BattleEventData(Data.GameEventData anEvent)
		{

			m_EventId = anEvent.gameEventId;
			m_Wins = anEvent.wins;
			m_EventClose = anEvent.eventClose;
			m_EventCompleted = anEvent.eventCompleted;
			m_FrigateId = anEvent.stageToBattle.frigateData.frigateId;
			m_PortraitId = anEvent.portraitId;
			enemyUnitsIds = new int[4];
			enemyUnitsLvls = new int[4];
			for (int i = 0; i < 4; ++i)
			{
				enemyUnitsIds[i] = anEvent.stageToBattle.deck.cards[i].id;
				enemyUnitsLvls[i] = anEvent.stageToBattle.deck.cards[i].level;
			}

		}
	}
