using UnityEngine;
using System.Collections.Generic;

namespace Data
{
    /// <summary>
    /// An id plus an ordered list of attribute names.
    /// </summary>
    [System.Serializable]
    public class MainStatsBlock
    {
        [SerializeField] private int m_Id;
        [SerializeField] private List<MainAttribute> m_MainStats = new List<MainAttribute>();

        // C O N S T R U C T O R
        public MainStatsBlock(int id)
        {
            m_Id = id;
        }

        // P U B L I C   M E T H O D S
        public int id
        {
            get { return m_Id; }
        }

        public List<MainAttribute> mainStats
        {
            get { return m_MainStats; }
        }
        
        /// <summary>
        /// Returns the index of the first attribute whose name equals the argument, compared by
        /// value, or -1 when there is none.
        /// </summary>
        public int GetAttributeIndexOf(string name)
        {
            for (int i = 0; i < m_MainStats.Count; i++)
            {
                if (m_MainStats[i].property == name)
                    return i;
            }            
            return -1;
        }

        /// <summary>
        /// On a match this returns a string equal to the argument. Otherwise it returns
        /// string.Empty.
        /// </summary>
        public string GetAttribute(string name)
        {            
            int index = GetAttributeIndexOf(name);
            if(index == -1)
                return string.Empty;
            return m_MainStats[index].property;            
        }        
    }

    
}
