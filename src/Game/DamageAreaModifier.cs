/*
 * Damages every entity inside an area on each application. After spawn the damage is the
 * definition's "area_dmg" plus an upgrade bonus times level. Begin and apply both update the list
 * of affected entities from the enter and exit lists, but only apply deals damage, so the first
 * tick does no damage. End clears the list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Core;

namespace Game
{
    public class DamageAreaModifier : AreaModifier
    {
        [SerializeField] protected Data.WeaponType m_Weapon;

        private float m_Damage;
        /// <summary>
        /// Entities now inside the area, kept up to date from the enter and exit lists given to
        /// each phase.
        /// </summary>
        private List<Entity> m_Affected = new List<Entity>();

        protected override IEnumerable<Data.PropertyDefinition> ExportAdditionalProperties()
        {
            return new Data.PropertyDefinition[]
            {
                new Data.PropertyDefinition("area_dmg", Data.PropertyValueType.Float)
            };
        }

        public float damage { get { return m_Damage; } }

        protected override void OnAfterSpawn(SpawnEventData data)
        {
            var definition = data.definition;
            var database = GameManager.instance.database;
            var upgrades = database.GetUpgradeAttributes(m_Entity);
            m_Damage = definition.GetProperty("area_dmg").floatValue;
            // Damage 10 with upgrade 2 at level 3 becomes 10 + 6 = 16.
            m_Damage += upgrades.GetAttribute("area_dmg") * m_Entity.level;
        }

        protected override void OnModifierBegin(List<Entity> enter, List<Entity> stay, List<Entity> exit)
        {
            // Begin only records who is inside; damage starts on the next apply.
            Fetch(enter, stay, exit);
        }

        protected override void OnModifierApply(List<Entity> enter, List<Entity> stay, List<Entity> exit)
        {
            // The list is updated before damage is dealt, so entities that just entered are hit
            // and those that just left are not.
            Fetch(enter, stay, exit);
            Apply();
        }

        protected override void OnModifierEnd(List<Entity> enter, List<Entity> stay, List<Entity> exit)
        {
            End();
        }

        private void Fetch(List<Entity> enter, List<Entity> stay, List<Entity> exit)
        {
            foreach (var e in enter)
                m_Affected.Add(e);
            foreach (var e in exit)
                m_Affected.Remove(e);
        }

        private void Apply()
        {
            foreach(var e in m_Affected)
            {
                // Unity's bool conversion skips entries whose objects have been destroyed while
                // still in the list.
                if (!e) continue;
                Events.Damage(m_Entity, e, m_Damage, m_Weapon);
            }
        }

        private void End()
        {
            // End does not look at the exit list; it forgets every tracked entity.
            m_Affected.Clear();
        }
    }
}
