/*
 * Changes the cooldown according to how many entities of the same type the owning player has,
 * recomputing it on each spawn. The value is the per-instance amount (definition plus upgrade
 * attribute times level) times the count minus one.
 */
using System.Collections.Generic;
using UnityEngine;
using Core;

namespace Game
{
	//same type spawns reduce each spawn
	public class InstancesCooldownModifier : CooldownModifier, ISpawn
	{
		void ISpawn.OnSpawn (SpawnEventData data)
		{
			UpdateCooldown();
		}

		protected override string GetCooldownModifierName ()
		{
			return "instances";
		}

		protected override float GetCooldownModifierValue ()
		{
			float modifier = m_Entity.definition.GetProperty(GetPropertyName("amount")).floatValue;

			Data.Database database = Core.PunSingleton<GameManager>.instance.database;
			Data.UpgradeAttributeBlock block = database.GetUpgradeAttributes(m_Entity);

			modifier += block.GetAttribute(GetPropertyName("amount")) * m_Entity.level;

			int count = 0;
			List<Entity> entities = GameArea.instance.GetEntities(m_Entity.player);
			for(int i = 0; i < entities.Count; i++)
			{
				if (!entities[i])
				{
					continue;
				}
				
				Data.DataProperty prop = entities[i].definition.GetProperty("type");
				if (prop == null)
				{
					continue;
				}
				
				if (prop.intValue == GetTargetType())
				{
					count++;
				}

			}

			// For example, an amount of 0.5 with 3 matches gives 1.0, and 1 match gives 0.
			return modifier * (count - 1);
		}
	}
}
