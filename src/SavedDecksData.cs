/*
 * Serializable save of the player's decks. The wrapper takes the current decks and the selected
 * deck index from PlayerManager, and each DeckData holds one deck's card array and frigate id.
 */
using System;
using Game;

    [Serializable]
	public class SavedDecksData
	{
		public DeckData[] m_Decks;
		public int m_SelectedDeck;

		public SavedDecksData()
		{
			m_Decks = PlayerManager.Instance.GetCurrentDecks();
			m_SelectedDeck = PlayerManager.Instance.currentDeck;
		}

	}

	[Serializable]
    public class DeckData
    {
		public int[] m_DeckCards;
		public int m_FrigateId;

		public DeckData(Data.DeckBasicInfo aDeck)
		{
			m_DeckCards = aDeck.playerDeck;
			m_FrigateId = aDeck.frigateId;
		}
	}
