/*
 * Read-only configuration for one game event, filled by Unity serialization. It holds coin
 * amounts, per-battle rewards, the wins needed for the big box and the stage ids that battles are
 * drawn from.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Data
{
	[System.Serializable]
	public class GameEventDefinition
	{
		// F I E L D S
		[SerializeField] private int m_EventId;
		[SerializeField] private int m_CoinsWhenOpen;
		[SerializeField] private int m_CoinsForFirstWin;
		[SerializeField] private int m_TotalEventCoins;
		[SerializeField] private int m_BaseRewardPerWinBattle;
		[SerializeField] private int m_BaseRewardPerLoseBattle;
		/// <summary>
		/// GameEventData completes the event when its win count reaches this value, and divides by
		/// it for the progress bar.
		/// </summary>
		[SerializeField] private int m_WinsToBigBox;
		[SerializeField] private int m_CoinsForCrown;
		/// <summary>
		/// GameEventData copies these ids into a shuffled play order, so their count sets how many
		/// stages one cycle holds.
		/// </summary>
		[SerializeField] private List<int> m_StagesIds;

		// P R O P E R T I E S

		public int eventId{
			get { return m_EventId; }
		}

		public int coinsForFirstWin{
			get { return m_CoinsForFirstWin; }
		}

		public int coinsWhenOpen{
			get { return m_CoinsWhenOpen; }
		}

		public int totalEventCoins{
			get { return m_TotalEventCoins; }
		}

		public int baseRewardPerWinBattle{
			get { return m_BaseRewardPerWinBattle; }
		}

		public int baseRewardPerLoseBattle{
			get { return m_BaseRewardPerLoseBattle; }
		}

		public int winsToBigBox{
			get { return m_WinsToBigBox; }
		}

		public int coinsForCrown{
			get { return m_CoinsForCrown; }
		}

		public List<int> stagesIds{
			get { return m_StagesIds; }
		}
	}
}
