/*
 * Heals its own game object by an amount fixed at spawn. That amount is the definition's amount
 * property plus the matching upgrade attribute times the entity level, with both keys built by
 * GetPropertyName.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Core;
using Data;

namespace Game
{
	public class HealBehaviourEventTrigger : BehaviourEventTrigger, ISpawn
	{
		private float m_Amount;

		protected override IEnumerable<PropertyDefinition> AdditionalSuffixesToExport ()
		{
			return new PropertyDefinition[]
			{
				new PropertyDefinition("amount", PropertyValueType.Float)
			};
		}

		protected override string GetEventName ()
		{
			return "heal";
		}

		protected override void OnSpawnReady (SpawnEventData data)
		{
			Database database = PunSingleton<GameManager>.instance.database;
			UpgradeAttributeBlock block = database.GetUpgradeAttributes(m_Entity);

			m_Amount = data.definition.GetProperty(GetPropertyName("amount")).floatValue;
			m_Amount += block.GetAttribute(GetPropertyName("amount")) * m_Entity.level;
		}

		protected override void OnApply ()
		{
			// Uses the value computed in OnSpawnReady, which is still 0 if this runs before spawn.
			Events.Heal(gameObject, m_Amount);
		}
		
	}
}
