/*
 * Frigate definition that adds a faction id to PropertyProvider and points its resources at the
 * "Frigates" folder.
 */
using UnityEngine;
using Game;

namespace Data
{
    [System.Serializable]
    public class FrigateDefinition : PropertyProvider
    {
        [SerializeField] private int m_FactionId;
        
        public int factionId {
            get { return m_FactionId; }
        }

        public override string GetEntityResourcesPath()
        {
            return "Frigates";
        }
    }
}
