/*
 * Turns the areas an entity covers into timed buffs for the entities inside them. After spawn,
 * each listed property gets a value from the card definition plus an upgrade bonus scaled by
 * entity level, and the buff time is worked out the same way. As entities cross the area, it
 * raises unset events for those leaving and set events for those entering. Receivers then ask it
 * for its property names, per-property values and duration through the buff-provider interface.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Core;

namespace Game
{
    public class BuffAreaModifier : AreaModifier, IBuffProvider
    {
        /// <summary>
        /// Names of the buffed properties; each one is read from the definition as "area_buff_"
        /// plus the name.
        /// </summary>
        [Header("Buffs")]
        [SerializeField] private List<string> m_PropertyNames = new List<string>();
        /// <summary>
        /// Filled in OnAfterSpawn in the same order as m_PropertyNames, so index i of both lists
        /// refers to the same buff.
        /// </summary>
        private List<float> m_BuffValues = new List<float>();

        private float m_BuffTime;

        protected override IEnumerable<Data.PropertyDefinition> ExportAdditionalProperties()
        {
            // Exports one float property per buff name plus one shared duration property, e.g. a
            // name "speed" yields "area_buff_speed".
            foreach (var p in m_PropertyNames)
            {
                yield return new Data.PropertyDefinition("area_buff_" + p, Data.PropertyValueType.Float);
            }
            yield return new Data.PropertyDefinition("area_buff_time", Data.PropertyValueType.Float);
        }

        public float buffTime { get { return m_BuffTime; } }
        
        public float GetBuff(string propertyName)
        {
            // An unlisted name yields 0, a neutral addend for the sums BuffHash keeps; a listed
            // name needs OnAfterSpawn to have filled m_BuffValues first.
            int i = m_PropertyNames.IndexOf(propertyName);
            if (i < 0) return 0;
            return m_BuffValues[i];
        }

        public IEnumerable<string> GetBuffProperties()
        {
            return m_PropertyNames;
        }

        protected override void OnAfterSpawn(SpawnEventData data)
        {
            var definition = data.definition;
            var database = GameManager.instance.database;
            var upgrades = database.GetUpgradeAttributes(m_Entity);
            for (int i = 0; i < m_PropertyNames.Count; ++i)
            {
                string attributeName = "area_buff_" + m_PropertyNames[i];
                float value = definition.GetProperty(attributeName).floatValue;
                // Upgrade bonus grows linearly with level: base 0.2, upgrade 0.05, level 3 gives
                // 0.2 + 0.15 = 0.35.
                value += upgrades.GetAttribute(attributeName) * m_Entity.level;
                m_BuffValues.Add(value);
            }
            m_BuffTime = definition.GetProperty("area_buff_time").floatValue;
            m_BuffTime += upgrades.GetAttribute("area_buff_time") * m_Entity.level;
        }

        protected override void OnModifierBegin(List<Entity> enter, List<Entity> stay, List<Entity> exit)
        {
            UpdateBuffs(enter, stay, exit);
        }

        protected override void OnModifierApply(List<Entity> enter, List<Entity> stay, List<Entity> exit)
        {
            UpdateBuffs(enter, stay, exit);
        }

        protected override void OnModifierEnd(List<Entity> enter, List<Entity> stay, List<Entity> exit)
        {
            UpdateBuffs(enter, stay, exit);
        }

        private void UpdateBuffs(List<Entity> enter, List<Entity> stay, List<Entity> exit)
        {
            // Exits are unset before enters are set; entities in "stay" were already buffed on
            // entry and get no new event.
            foreach (var e in exit)
                Events.UnsetBuff(e, this);
            foreach (var e in enter)
                Events.SetBuff(e, this);
        }
    }
}
