/*
 * Handles the "spawn" event by creating entities of one card for the owner's player at the owner's
 * level. OnSpawnReady reads id, amount and delay through GetPropertyName, resolves the card
 * definition, and runs OnApply at once when m_OnSpawn is set. OnApply places each spawn at a
 * spawner pivot, this transform or the external entity, immediately or after a delay.
 */
using System.Collections;
using System.Collections.Generic;
using Data;
using UnityEngine;

namespace Game
{
	public class SpawnBehaviourEventTrigger : BehaviourEventTrigger, ISpawn
	{
		[SerializeField]
		private bool m_PositionOnExternal = false;
		private CardDefinition m_SpawnDefinition;
		private int m_Amount;
		private int m_Id;
		private float m_Delay;

		protected override IEnumerable<PropertyDefinition> AdditionalSuffixesToExport()
		{
			yield return new PropertyDefinition("id", PropertyValueType.Int);
			yield return new PropertyDefinition("amount", PropertyValueType.Int);
			yield return new PropertyDefinition("delay", PropertyValueType.Float);
		}
		
		protected override string GetEventName()
		{
			return "spawn";
		}
		
		protected override void OnSpawnReady(SpawnEventData data)
		{
			PropertyProvider def = data.definition;
			m_Amount = def.GetProperty(GetPropertyName("amount")).intValue;
			m_Id = def.GetProperty(GetPropertyName("id")).intValue;
			m_Delay = def.GetProperty(GetPropertyName("delay")).floatValue;
			m_SpawnDefinition = GameManager.instance.database.GetCardDefinition(m_Id);

			if (m_OnSpawn == false)
			{
				return;
			}
			
			OnApply();
		}

		protected override void OnApply()
		{
			List<Transform> pivots = m_Entity.model.spawnerPivots;
			
			for (int i = 0; i < m_Amount; i++)
			{
				// Pivots are reused in turn, so 5 spawns over 2 pivots use 0, 1, 0, 1, 0. With no
				// pivots, the trigger's own transform is used.
				Transform pivot = (pivots == null || pivots.Count == 0) ? transform : pivots[i % pivots.Count];
				
				if (m_PositionOnExternal == true)
				{
					if (m_External == false)
					{
						break;
					}

					pivot = m_External.transform;
					
					// A negative lane or allowed lane halves on the external entity cancels every
					// remaining spawn.
					if (m_External.lane < 0f || m_External.allowLaneHalves)
					{
						return;
					}
				}
				
				if (m_Delay > 0f)
				{
					// The coroutine runs on GameArea, so it keeps going if this object is disabled
					// or destroyed. Position and rotation are captured now.
					GameArea.instance.StartCoroutine(DoSpawnDelay(m_Delay, m_Entity.player, m_SpawnDefinition, m_Entity.level, pivot.position, pivot.rotation));
				}
				else
				{
					Events.SpawnEntity(m_Entity.player, m_SpawnDefinition, m_Entity.level, pivot.position, pivot.rotation);
				}
			}
		}
		
		private IEnumerator DoSpawnDelay(float delay, PlayerType player, CardDefinition sd,
			int level, Vector3 pos, Quaternion rot)
		{
			yield return new WaitForSeconds(delay);
			Events.SpawnEntity(player, sd, level, pos, rot);
		}
	}
}
