/*
 * Damages its own game object through a behaviour event named "dmg". The amount is read on spawn
 * from the definition under the base class's naming, plus an upgrade bonus times level, and
 * applying the event deals it with this entity as the source and the configured weapon type.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Core;

namespace Game
{
    public class DamageBehaviourEventTrigger : BehaviourEventTrigger, ISpawn
    {
        [SerializeField] private Data.WeaponType m_Weapon;

        private float m_Amount;

        protected override IEnumerable<Data.PropertyDefinition> AdditionalSuffixesToExport()
        {
            // Exports only the "amount" suffix; the base class builds the full property name.
            return new Data.PropertyDefinition[]
            {
                new Data.PropertyDefinition("amount", Data.PropertyValueType.Float)
            };
        }

        protected override string GetEventName()
        {
            return "dmg";
        }

        protected override void OnSpawnReady(SpawnEventData data)
        {
            var database = GameManager.instance.database;
            var upgrades = database.GetUpgradeAttributes(m_Entity);
            m_Amount = data.definition.GetProperty(GetPropertyName("amount")).floatValue;
            // Same formula as the other modifiers: definition value plus upgrade attribute times
            // entity level.
            m_Amount += upgrades.GetAttribute(GetPropertyName("amount")) * m_Entity.level;
        }

        protected override void OnApply()
        {
            // Source and target are the same entity here: m_Entity deals damage to this object.
            Events.Damage(m_Entity, gameObject, m_Amount, m_Weapon);
        }
    }
}
