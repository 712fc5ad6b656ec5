/*
 * Gives an entity timed buffs through a behaviour event named "buff". On spawn it reads each
 * listed property and a "time" duration from the definition, using the base class's naming, and
 * adds upgrade bonuses scaled by level. When the base class applies the event, it sends a set-buff
 * event to its own entity, offering itself as the buff provider.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Core;

namespace Game
{
    public class BuffBehaviourEventTrigger : BehaviourEventTrigger, ISpawn, IBuffProvider
    {
        /// <summary>
        /// Buff name suffixes, turned into full property names by the base class's GetPropertyName.
        /// </summary>
        [Header("Buffs")]
        [SerializeField] private List<string> m_PropertyNames = new List<string>();
        private List<float> m_BuffValues = new List<float>();

        private float m_BuffTime;

        private Data.CardDefinition m_SpawnDefinition;
        private int m_Amount;
        private int m_Id;

        protected override IEnumerable<Data.PropertyDefinition> AdditionalSuffixesToExport()
        {
            foreach (var p in m_PropertyNames)
            {
                // Only suffixes are exported here; the base class adds the naming prefix.
                yield return new Data.PropertyDefinition(p, Data.PropertyValueType.Float);
            }
            yield return new Data.PropertyDefinition("time", Data.PropertyValueType.Float);
        }

        public float buffTime { get { return m_BuffTime; } }

        public float GetBuff(string propertyName)
        {
            // Returns 0 for names not listed; listed names need OnSpawnReady to have run first.
            int i = m_PropertyNames.IndexOf(propertyName);
            if (i < 0) return 0;
            return m_BuffValues[i];
        }

        public IEnumerable<string> GetBuffProperties()
        {
            return m_PropertyNames;
        }

        protected override string GetEventName()
        {
            return "buff";
        }

        protected override void OnSpawnReady(SpawnEventData data)
        {
            var definition = data.definition;
            var database = GameManager.instance.database;
            var upgrades = database.GetUpgradeAttributes(m_Entity);
            for (int i = 0; i < m_PropertyNames.Count; ++i)
            {
                string attributeName = GetPropertyName(m_PropertyNames[i]);
                float value = definition.GetProperty(attributeName).floatValue;
                // Same rule as the area version: definition value plus upgrade attribute times
                // entity level.
                value += upgrades.GetAttribute(attributeName) * m_Entity.level;
                m_BuffValues.Add(value);
            }
            m_BuffTime = definition.GetProperty(GetPropertyName("time")).floatValue;
            m_BuffTime += upgrades.GetAttribute(GetPropertyName("time")) * m_Entity.level;
        }

        protected override void OnApply()
        {
            // The entity that owns this trigger becomes the buff's receiver.
            Events.SetBuff(m_Entity, this);
        }
    }
}
