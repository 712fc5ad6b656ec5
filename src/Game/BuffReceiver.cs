/*
 * Gathers buffs on an entity and expires them over time. Each set-buff event stores the provider
 * with its buffTime as a countdown and adds its values to a BuffHash. Each frame, unless the game
 * is over, the countdowns drop by the frame time, and expired providers have their values removed
 * again.
 */
using UnityEngine;
using System.Collections.Generic;
using Core;

namespace Game
{
    public class BuffReceiver : MonoBehaviour, IBuff
    {
        /// <summary>
        /// Each entry pairs a provider with its remaining seconds.
        /// </summary>
        private List<KeyValuePair<IBuffProvider, float>> m_Buffers = new List<KeyValuePair<IBuffProvider, float>>();
        private BuffHash m_Buffs = new BuffHash();

        public BuffHash buffs { get { return m_Buffs; } }

        void IBuff.OnBuffSet(BuffEventData data)
        {
            // A provider whose buffTime is 0 or less is never counted down in UpdateBuffers, so
            // its buff stays until the object goes away.
            m_Buffers.Add(new KeyValuePair<IBuffProvider, float>(data.buff, data.buff.buffTime));
            AddBuffs(data.buff);
        }

        void IBuff.OnBuffUnset(BuffEventData data)
        {

        }

        private void UpdateBuffers()
        {
            for (int i = 0; i < m_Buffers.Count; ++i)
            {
                var pair = m_Buffers[i];
                float timer = pair.Value;
                // Skips entries that are not timed.
                if (timer <= 0) continue;
                timer -= Time.deltaTime;
                m_Buffers[i] = new KeyValuePair<IBuffProvider, float>(pair.Key, timer);
                if (timer <= 0)
                {
                    m_Buffers.RemoveAt(i);
                    RemoveBuffs(pair.Key);
                    // Steps back after RemoveAt so the entry that moved into slot i is not
                    // skipped.
                    i--;
                }
            }
        }

        private void Update()
        {
            if (GameManager.instance.IsGameOver()) return;
            UpdateBuffers();
        }

        private void AddBuffs(IBuffProvider buffer)
        {
            foreach(var b in buffer.GetBuffProperties())
            {
                m_Buffs.Add(b, buffer.GetBuff(b));
            }
        }

        private void RemoveBuffs(IBuffProvider buffer)
        {
            foreach (var b in buffer.GetBuffProperties())
            {
                // Removal asks the provider for its values again, so they match the values added
                // only if GetBuff still returns the same numbers.
                m_Buffs.Remove(b, buffer.GetBuff(b));
            }
        }
    }
}
