/*
 * Keeps every active buff value per property name and combines them into one multiplier. Get sums
 * the values for a name and returns 1 plus that sum, clamped at zero, so no entries means an
 * unchanged multiplier of 1.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
    [System.Serializable]
    public class BuffHash
    {
        private Dictionary<string, List<float>> m_Hash = new Dictionary<string, List<float>>();

        public void Add(string name, float value)
        {
            if (!m_Hash.ContainsKey(name)) m_Hash.Add(name, new List<float>());
            m_Hash[name].Add(value);
        }

        public void Remove(string name, float value)
        {
            if (!m_Hash.ContainsKey(name)) return;
            // Removes only the first entry equal to value, so two providers with the same value
            // each take out one copy.
            m_Hash[name].Remove(value);
        }

        public float Get(string name)
        {
            if (!m_Hash.ContainsKey(name)) return 1f;
            var buffs = m_Hash[name];
            // A name whose list has been emptied by Remove also counts as no buff.
            if (buffs.Count == 0) return 1f;
            float buff = 0;
            foreach (var b in buffs)
                buff += b;
            // Buffs of 0.2 and -0.5 give 1 + (-0.3) = 0.7; a sum of -1.5 is clamped to 0 rather
            // than going negative.
            return Mathf.Max(0f, 1f + buff);
        }
    }
}
