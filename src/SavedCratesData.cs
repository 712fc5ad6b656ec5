/*
 * Serializable save records for crates. The wrapper takes PlayerManager's pending crates when
 * constructed, and each CratesData stores one crate's state, type, sector and slot as ints.
 */
using System;
using Game;

    [Serializable]
    public class SavedCratesData
    {
		public CratesData[] crates;

        public SavedCratesData()
		{
			crates = PlayerManager.Instance.GetPendingCrates();
        }

	}

    [Serializable]
    public class CratesData
    {
		public int m_CrateState;
		public int m_CrateType;
		public int m_CrateArena;
		public int m_CrateSlot;
		
		public CratesData(Data.CrateBasicInfo aCrate)
		{
			m_CrateState = aCrate.crateState;
			m_CrateType = aCrate.crateType;
			m_CrateArena = aCrate.crateSector;
			m_CrateSlot = aCrate.crateSlot;
		}

	}
