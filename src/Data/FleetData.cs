/*
 * Tracks a named list of frigates, the current one, and how far unlocking has advanced by index.
 * UnlockFrigate only raises m_MaxUnlockedIndex by one, and UnlockedAllFleet is true once it equals
 * the last index, such as 4 for five frigates. ChooseFrigate ignores any index above the unlocked
 * one and keeps the current choice.
 */
using System;
using System.Collections.Generic;
using Game;
using Talsarex;
using UnityEngine;

namespace Data {
    [Serializable]
    public class FleetData {
        [SerializeField]
        private string m_FleetName;

        [SerializeField]
        private int m_CurrentFrigate;

        [SerializeField]
        private int m_MaxUnlockedIndex;

        [SerializeField]
        private List<FrigateData> m_Frigates;

        public FleetData() { }

        public string fleetName => m_FleetName;

        public int maxUnlockedIndex => m_MaxUnlockedIndex;

        public int currentFrigate => m_CurrentFrigate;

        public List<FrigateData> frigates => m_Frigates;

        public void UnlockFrigate() {
            m_MaxUnlockedIndex++;
        }

        public bool UnlockedAllFleet() {
            return (m_MaxUnlockedIndex == m_Frigates.Count - 1);
        }

        public void ChooseFrigate(int frigateIndex) {
            if(frigateIndex <= m_MaxUnlockedIndex) {
                m_CurrentFrigate = frigateIndex;
            }
        }
    }
}
