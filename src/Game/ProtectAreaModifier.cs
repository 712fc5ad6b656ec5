/*
 * An AreaModifier that works out a protection duration when spawned. It raises ProtectBegin with
 * that duration for entities in the enter list on both the begin and apply phases, and ProtectEnd
 * with a time of 0 on the end phase.
 */
using System.Collections.Generic;
using Data;
using UnityEngine;

namespace Game
{
    //Area that protects units
    public class ProtectAreaModifier : AreaModifier
    {
        private float m_Time;

        /// <summary>
        /// Declares area_protect_time as a float so OnAfterSpawn can read it from the role
        /// definition.
        /// </summary>
        protected override IEnumerable<PropertyDefinition> ExportAdditionalProperties()
        {
            return new[]
            {
                new PropertyDefinition("area_protect_time", PropertyValueType.Float),
             };
        }

        public float time
        {
            get { return m_Time; }
        }

        /// <summary>
        /// The duration is the base property plus the upgrade attribute times the entity level. For
        /// example, a base of 2, an attribute of 0.5 and level 3 give 2 + 0.5 × 3 = 3.5.
        /// </summary>
        protected override void OnAfterSpawn(SpawnEventData data)
        {
            var role = data.definition;

            Database db = Core.PunSingleton<GameManager>.instance.database;
            var upgradeBlock = db.GetUpgradeAttributes(m_Entity);

            m_Time = role.GetProperty("area_protect_time").floatValue;
            m_Time += upgradeBlock.GetAttribute("area_protect_time") * m_Entity.level;
        }

        protected override void OnModifierBegin(List<Entity> enter, List<Entity> stay, List<Entity> exit)
        {
            foreach (var e in enter)
            {
                Events.ProtectBegin(e, m_Time, this);
            }
        }

        protected override void OnModifierApply(List<Entity> enter, List<Entity> stay, List<Entity> exit)
        {
            foreach (var e in enter)
            {
                Events.ProtectBegin(e, m_Time, this);
            }
        }

        /// <summary>
        /// Raises ProtectEnd for each entity in the enter list, passing 0 as the time.
        /// </summary>
        protected override void OnModifierEnd(List<Entity> enter, List<Entity> stay, List<Entity> exit)
        {
            foreach (var e in enter)
            {
                Events.ProtectEnd(e, 0, this);
            }
        }
    }
}
