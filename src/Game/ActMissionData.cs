using System.Collections.Generic;
using UnityEngine;
using Data;

namespace Game
{
	/// <summary>
	/// Opponent of a story mission. The mission's story avatar is the enemy commander; act n is
	/// fought at sector n (the last sector past it): a frigate of the commander's faction open
	/// there, four cards levelled for the sector and the sector's AI; a tutorial battle takes its training AI.
	/// </summary>
	public class ActMissionData
	{
		int m_ActId;
		int m_MissionId;
		int m_FactionId;
		int m_PortraitId;
		int m_NameId;
		int m_TauntMessageId;
		int m_EnemyFrigateLvl;
		Deck m_Deck;
		FrigateData m_FrigateData;
		BehaviourData m_CpuIA;

		public ActMissionData(int actId, int missionId)
		{
			m_ActId = actId;
			m_MissionId = missionId;

			Database database = DataManager.Instance.gameDatabase;
			ActMissionDefinition mission = database.GetMissionDefinition(actId, missionId);
			int sector = Mathf.Clamp(actId, 0, database.sectors.Count - 1);

			m_FactionId = mission.storyAvatarFaction;
			m_PortraitId = mission.storyAvatarId;
			m_NameId = m_FactionId * 8 + m_PortraitId;
			m_TauntMessageId = m_NameId;

			List<FrigateData> frigates = new List<FrigateData>();
			database.FilterFrigatesByMaxSector(frigates, (SectorType)sector);
			List<FrigateData> ofFaction = frigates.FindAll(f => database.GetFrigateDefinition(f.frigateId).factionId == m_FactionId);
			if (ofFaction.Count > 0)
				frigates = ofFaction;
			else if (frigates.Count == 0)
				frigates = database.frigates;
			m_FrigateData = frigates[Random.Range(0, frigates.Count)];

			float progress = missionId / (float)database.GetActDefinition(actId).actMissions.Count;
			m_Deck = Deck.Create(database.GetARandomDeck(sector));
			foreach (Card card in m_Deck.cards)
				card.ForceLevel(database.GetLvlAccordingSector(sector, card.definition.rarity, progress));
			m_EnemyFrigateLvl = Mathf.Max(0, database.GetLvlFrigateAccordingSector(sector, RarityType.Common));
			m_CpuIA = PlayerManager.Instance.inTutorial && missionId < database.trainingIA.Count ? database.trainingIA[missionId] : database.sectors[sector].behaviourData;
		}

		public int actId { get { return m_ActId; } }
		public int missionId { get { return m_MissionId; } }
		public int factionId { get { return m_FactionId; } }
		public int portraitId { get { return m_PortraitId; } }
		public int nameId { get { return m_NameId; } }
		public int tauntMessageId { get { return m_TauntMessageId; } }
		public int enemyFrigateLvl { get { return m_EnemyFrigateLvl; } }
		public BehaviourData cpuIA { get { return m_CpuIA; } }

		public Deck GetDeckOpponent()
		{
			return m_Deck;
		}

		public FrigateData GetFrigateOpponent()
		{
			return m_FrigateData;
		}
	}
}
