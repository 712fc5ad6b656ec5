using UnityEngine;
using Data;

namespace Game
{
	/// <summary>
	/// Opponent of the online campaign (arena): a random stage at the player's sector, or the
	/// sector's boss. The name and taunt ids are faction * 8 + portrait, as in the events.
	/// </summary>
	public class CampaignData
	{
		StageDefinition m_StageToBattle;
		int m_EnemyFrigateLvl;
		int m_FactionId;
		int m_PortraitId;
		int m_NameId;
		int m_TauntMessageId;

		/// <summary>
		/// frigateId -1 picks a random frigate open at the player's sector.
		/// </summary>
		public CampaignData(int frigateId)
		{
			GenerateEnemy(frigateId);
		}

		public StageDefinition stageToBattle { get { return m_StageToBattle; } }
		public int enemyFrigateLvl { get { return m_EnemyFrigateLvl; } }
		public int factionId { get { return m_FactionId; } }
		public int portraitId { get { return m_PortraitId; } }
		public int nameId { get { return m_NameId; } }
		public int tauntMessageId { get { return m_TauntMessageId; } }

		public void GenerateANewEnemy()
		{
			GenerateEnemy(-1);
		}

		/// <summary>
		/// Random stage with its four cards levelled for the sector; the portrait is drawn within the
		/// frigate's faction, stepping past sector bosses and the player's own character.
		/// </summary>
		void GenerateEnemy(int frigateId)
		{
			Database database = DataManager.Instance.gameDatabase;
			m_StageToBattle = StageDefinition.CreateRandomStage(frigateId, false);
			m_EnemyFrigateLvl = database.GetEnemyFrigateLvl();
			m_FactionId = database.GetFrigateDefinition(m_StageToBattle.frigateData.frigateId).factionId;
			int portrait = Random.Range(0, 8);
			for (int i = 0; i < 8 && (database.IsAFinalBoss(m_FactionId * 8 + portrait) || PlayerManager.Instance.SameCharacterAsPlayer(m_FactionId * 8 + portrait)); i++)
				portrait = (portrait + 1) % 8;
			AssignEnemy(portrait);
		}

		public void GenerateASectorBoss()
		{
			SectorDefinition sector = DataManager.Instance.gameDatabase.sectors[PlayerManager.Instance.campaignSector];
			m_StageToBattle = StageDefinition.CreateNetworkStage(sector.bossFrigate, sector.bossFrigateLvl, sector.bossUnits, sector.bossUnitsLvl);
			m_EnemyFrigateLvl = sector.bossFrigateLvl;
			m_FactionId = sector.bossFaction;
			AssignEnemy(sector.bossPortrait);
		}

		/// <summary>
		/// Expects the faction already set; portraitId is the offset 0..7 within it.
		/// </summary>
		public void AssignEnemy(int portraitId)
		{
			m_PortraitId = portraitId;
			m_NameId = m_FactionId * 8 + portraitId;
			m_TauntMessageId = m_NameId;
		}

		public Deck GetDeckOpponent()
		{
			return m_StageToBattle.deck;
		}

		public FrigateData GetFrigateOpponent()
		{
			return m_StageToBattle.frigateData;
		}
	}
}
