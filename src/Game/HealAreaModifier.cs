/*
 * Heals the entities inside its area by a fixed amount each time the base AreaModifier begins or
 * applies the modifier. The amount is the definition's area_heal plus the upgrade attribute of the
 * same name times the entity level. A private list adds entities from enter, drops those from
 * exit, and is cleared when the modifier ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Core;
using Data;

namespace Game
{
	public class HealAreaModifier : AreaModifier
	{
		private float m_Amount;
		private List<Entity> m_Affected = new List<Entity>();

		protected override IEnumerable<PropertyDefinition> ExportAdditionalProperties ()
		{
			return new PropertyDefinition[]
			{
				new PropertyDefinition("area_heal", PropertyValueType.Float)

			};
		}
		
		public float amount { get { return m_Amount; } }

		protected override void OnAfterSpawn (SpawnEventData data)
		{
			PropertyProvider def = data.definition;
			
			Database database = PunSingleton<GameManager>.instance.database;
			UpgradeAttributeBlock block = database.GetUpgradeAttributes(m_Entity);

			m_Amount = def.GetProperty("area_heal").floatValue;
			// For example, area_heal 10 with an attribute of 2 at level 3 gives 16.
			m_Amount += block.GetAttribute("area_heal") * m_Entity.level;
		}

		protected override void OnModifierBegin (List<Entity> enter, List<Entity> stay, List<Entity> exit)
		{
			Apply(enter, stay, exit);
		}

		protected override void OnModifierApply (List<Entity> enter, List<Entity> stay, List<Entity> exit)
		{
			Apply(enter, stay, exit);
		}

		protected override void OnModifierEnd (List<Entity> enter, List<Entity> stay, List<Entity> exit)
		{
			End(enter, stay, exit);
		}

		private void Apply(List<Entity> enter, List<Entity> stay, List<Entity> exit)
		{
			foreach(Entity current in enter)
			{
				m_Affected.Add(current);
			}

			foreach(Entity current in exit)
			{
				m_Affected.Remove(current);
			}

			foreach(Entity current in m_Affected)
			{
				// Entities destroyed after they entered fail Unity's bool check and are skipped.
				if (!current)
				{
					continue;
				}

				Events.Heal(current, this, m_Amount);
			}
		}

		private void End(List<Entity> enter, List<Entity> stay, List<Entity> exit)
		{
			m_Affected.Clear();
		}
	}
}
