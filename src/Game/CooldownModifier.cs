using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Core;

namespace Game
{
    /// <summary>
    /// Changes the cooldown of cards in the owning player's deck. All property names follow
    /// "cooldown_modifier_" + subclass name + "_" + suffix, and the same names are exported for
    /// data binding and read back from the entity's definition. UpdateCooldown finds the target
    /// card type and the amount, which is the definition value plus an upgrade bonus times level,
    /// and passes both to the player's deck. The entity is captured on spawn, so subclasses should
    /// call UpdateCooldown only after that.
    /// </summary>
    public class CooldownModifier : MonoBehaviour, Data.IDataBind, IEntitySpawn
    {
        protected Entity m_Entity;

        public Entity entity { get { return m_Entity;} }

        IEnumerable<Data.PropertyDefinition> Data.IDataBind.ExportProperties()
        {
            // Always exports "amount" and "target_type", then each subclass suffix under the same
            // prefix.
            var def = new List<Data.PropertyDefinition>();
            def.Add(new Data.PropertyDefinition(GetPropertyName("amount"), Data.PropertyValueType.Float));
            def.Add(new Data.PropertyDefinition(GetPropertyName("target_type"), Data.PropertyValueType.Int));

            foreach (var d in AdditionalSuffixesToExport())
                def.Add(new Data.PropertyDefinition(GetPropertyName(d.name), d.valueType));
            return def;
        }

        void IEntitySpawn.OnSpawn(SpawnEventData data)
        {
            var definition = data.entity;
            // Every lookup below reads this entity's definition, level and player.
            m_Entity = definition;
        }

        protected virtual IEnumerable<Data.PropertyDefinition> AdditionalSuffixesToExport()
        {
            yield break;
        }

        protected virtual string GetCooldownModifierName()
        {
            return "generic";
        }

        protected virtual float GetCooldownModifierValue()
        {
            var definition = m_Entity.definition;

            float value = definition.GetProperty(GetPropertyName("amount")).floatValue;
            var database = GameManager.instance.database;
            var upgrades = database.GetUpgradeAttributes(m_Entity);
            // Base 1.5 with upgrade 0.5 at level 2 gives 1.5 + 1.0 = 2.5.
            value += upgrades.GetAttribute(GetPropertyName("amount")) * m_Entity.level;
            return value;
        }

        protected string GetPropertyName(string suffix)
        {
            // For the "die" subclass and suffix "amount" this gives
            // "cooldown_modifier_die_amount".
            return "cooldown_modifier_" + GetCooldownModifierName() + "_" + suffix;
        }

        protected int GetTargetType()
        {
            int targetType = m_Entity.definition.GetProperty(GetPropertyName("target_type")).intValue;
            // A target type of -1 means the entity's own "type" property is the target.
            if (targetType == -1) targetType = m_Entity.definition.GetProperty("type").intValue;
            return targetType;
        }

        protected void UpdateCooldown()
        {
            var player = BattleManager.instance.GetPlayer(m_Entity.player);
            player.deck.UpdateCooldown(GetTargetType(), GetCooldownModifierValue());
        }
    }
}
