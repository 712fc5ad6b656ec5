/*
 * Serialized named list of turret ids; turretsIds returns the list itself, so callers can change
 * its contents.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Data {
    [System.Serializable]
    public class FactionTurretData {
        [SerializeField]
        private string m_Name;

        [SerializeField]
        List<int> m_TurretsIds;

        public FactionTurretData() { }

        public string name => m_Name;
        public List<int> turretsIds => m_TurretsIds;
    }
}
