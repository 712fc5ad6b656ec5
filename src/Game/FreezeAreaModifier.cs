/*
 * Freezes entities that enter the area and unfreezes them when the modifier ends. The retargets
 * flag comes from the spawn definition, where any positive integer means true.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
    public class FreezeAreaModifier : AreaModifier
    {
        bool m_Retargets;
        List<Entity> m_Frozen = new List<Entity>();

        protected override IEnumerable<Data.PropertyDefinition> ExportAdditionalProperties()
        {
            return new Data.PropertyDefinition[]
            {
                new Data.PropertyDefinition("area_retargets", Data.PropertyValueType.Int)
            };
        }

        public bool retargets { get { return m_Retargets; } }

        protected override void OnAfterSpawn(SpawnEventData data)
        {
            var def = data.definition;
            m_Retargets = def.GetProperty("area_retargets").intValue > 0;
        }

        protected override void OnModifierBegin(List<Entity> enter, List<Entity> stay, List<Entity> exit)
        {
            // Entrants are appended before the loop, so every tracked entity is sent Freeze again,
            // including those frozen by earlier begin calls.
            m_Frozen.AddRange(enter);
            foreach (var i in m_Frozen)
                Events.Freeze(i, this);
        }

        protected override void OnModifierEnd(List<Entity> enter, List<Entity> stay, List<Entity> exit)
        {
            foreach (var i in m_Frozen)
            {
                // Destroyed entities still in the list are skipped, and the list is then cleared
                // in every case.
                if(i) Events.StopFreeze(i, this);
            }
            m_Frozen.Clear();
        }
    }
}
