/*
 * Serializable snapshot of the active campaign's opponent: its portrait, frigate, and the ids and
 * levels of the first four cards in its stage deck, read from PlayerManager.
 */
using System;
using Game;

[Serializable]
public class SavedCampaignData
{
	public int m_PortraitId;
	public int m_FrigateId;
	public int[] enemyUnitsIds;
	public int[] enemyUnitsLvls;

	public SavedCampaignData()
	{
		m_PortraitId = PlayerManager.Instance.activeCampaign.portraitId;
		m_FrigateId = PlayerManager.Instance.activeCampaign.stageToBattle.frigateData.frigateId;
		enemyUnitsIds = new int[4];
		enemyUnitsLvls = new int[4];
		for (int i = 0; i < 4; ++i)
		{
			enemyUnitsIds[i] = PlayerManager.Instance.activeCampaign.stageToBattle.deck.cards[i].id;
			enemyUnitsLvls[i] = PlayerManager.Instance.activeCampaign.stageToBattle.deck.cards[i].level;
		}
	}
}
