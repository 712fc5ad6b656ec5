using System.Collections.Generic;
using UnityEngine;

namespace Data
{
    /// <summary>
    /// A story-mode act: its missions in play order.
    /// </summary>
    [System.Serializable]
    public class ActDefinition
    {
        [SerializeField] private List<ActMissionDefinition> m_ActMissions = new List<ActMissionDefinition>();

        public List<ActMissionDefinition> actMissions { get { return m_ActMissions; } }
    }
}
