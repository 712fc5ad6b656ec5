/*
 * Read-only grouping loaded from serialized fields: a name, a level range from minLvl to maxLvl,
 * and a list of ints stored as m_Divisions and exposed as sets.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Data
{
    public class DivisionSet
    {
        [SerializeField]
        private string m_Name;

        [SerializeField]
        private int m_MinLvl;
        
        [SerializeField]
        private int m_MaxLvl;

        [SerializeField]
        private List<int> m_Divisions;

        public DivisionSet() { }

        public string name => m_Name;
        public int minLvl => m_MinLvl;
        public int maxLvl => m_MaxLvl;
        public List<int> sets => m_Divisions;
    }
}
