using UnityEngine;
using System.Collections.Generic;

namespace Data
{
    /// <summary>
    /// A mission: id, name and its list of encounters. All fields come from serialized data.
    /// </summary>
    [System.Serializable]
    public class MissionDefinition
    {
        [SerializeField] private int m_Id;
        [SerializeField] private string m_Name;
        [SerializeField] private List<Encounter> m_Encounters;

        // P U B L I C   M E T H O D S

        public int id
        {
            get { return m_Id; }
        }

        public string name
        {
            get { return m_Name; }
        }
        
        public List<Encounter> encounters
        {
            get { return m_Encounters; }
        }
    }
}
