/*
 * Spawns copies of a card entity for the entity this component sits on, either on a repeating
 * timer or all at once when that entity dies, as chosen by m_OnDie. ExportProperties declares the
 * data keys, and OnSpawn reads them back from the spawn definition, adds per-level upgrade bonuses
 * to rate and delay, and resolves the card to spawn. Update then runs the timed cycle, while
 * OnDead handles the death burst. Both place each new entity on the model's spawner pivots in
 * turn, falling back to this transform. Subclasses hook in through ExportAdditionalProperties and
 * OnSpawn.
 */
using System.Collections.Generic;
using Data;
using Game.Commands;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Prime31.ZestKit;
using Core;

namespace Game
{
	public class Spawner : MonoBehaviour, IDataBind, ISpawn, IDie
	{
		/// <summary>
		/// When true, spawning happens only on death, so the rate, delay and times keys are neither
		/// exported nor read, and Update does nothing.
		/// </summary>
		[SerializeField]
		protected bool m_OnDie;

		[SerializeField]
		protected GameObject m_SpawnFx;

		protected Entity m_Entity;
		protected float m_Rate;
		protected float m_Delay;
		protected int m_Amount;
		/// <summary>
		/// Number of cycles before the spawner disables itself; zero or less means the cycle
		/// repeats without limit.
		/// </summary>
		protected float m_Times;

		/// <summary>
		/// Time accumulated in the current cycle; it first climbs to m_Rate and then advances in
		/// m_Delay steps, one per spawned entity.
		/// </summary>
		protected float m_Time;
		/// <summary>
		/// Entities spawned in the current cycle; it also picks the pivot by index modulo the pivot
		/// count.
		/// </summary>
		protected int m_AmountDeployed;
		protected int m_TimesUsed;
		protected PropertyProvider m_SpawnDefinition;

		// IDataBind implementation
		IEnumerable<PropertyDefinition> IDataBind.ExportProperties()
		{
			List<PropertyDefinition> properties = new List<PropertyDefinition>();

			properties.Add(new PropertyDefinition ("spawner_amount", PropertyValueType.Int));
			properties.Add(new PropertyDefinition ("spawner_entity_id", PropertyValueType.Int));

			if (!m_OnDie)
			{
				properties.Add(new PropertyDefinition ("spawner_rate", PropertyValueType.Float));
				properties.Add(new PropertyDefinition ("spawner_delay", PropertyValueType.Float));
				properties.Add(new PropertyDefinition ("spawner_times", PropertyValueType.Int));
			}

			// Subclass keys are appended after the base keys.
			properties.AddRange (ExportAdditionalProperties ());

			return properties;
		}

		protected virtual IEnumerable<PropertyDefinition> ExportAdditionalProperties()
		{
			yield break;	//empty enumerable
		}

		// ISpawn implementation
		void ISpawn.OnSpawn(SpawnEventData data)
		{
			m_Entity = data.entity;
			PropertyProvider definition = data.definition;

			Database database = Core.PunSingleton<GameManager>.instance.database;
			UpgradeAttributeBlock upgrade = database.GetUpgradeAttributes (m_Entity);

			m_Amount = definition.GetProperty("spawner_amount").intValue;

			if (!m_OnDie)
			{
				m_Rate = definition.GetProperty ("spawner_rate").floatValue;
				m_Delay = definition.GetProperty ("spawner_delay").floatValue;
				m_Times = definition.GetProperty("spawner_times").intValue;

				// The upgrade bonus scales linearly with level; for example, a base rate of 5, a
				// bonus of 0.5 and level 2 give 6.
				m_Rate += upgrade.GetAttribute ("spawner_rate") * m_Entity.level;	
				m_Delay += upgrade.GetAttribute ("spawner_delay") * m_Entity.level;	
			}


			// Resolved once per spawn, so every later spawn from this spawner reuses the same
			// definition.
			m_SpawnDefinition = Core.PunSingleton<GameManager>.instance.database.GetCardDefinition (definition.GetProperty("spawner_entity_id").intValue);
		}


		// MonoBehaviour methods
		protected virtual void Update()
		{
			if (GameManager.instance.IsGameOver ())
				return;

			if (m_OnDie)
				return;
			
			// A cycle waits m_Rate, then spawns one entity every m_Delay until m_Amount are out.
			// With rate 4, delay 1 and amount 2, spawns happen at about 5 s and 6 s, because the
			// counter drops by the delay after each spawn. The counter then drops by the rate, and
			// the next cycle starts from the leftover time.
			if (m_Time < m_Rate)
			{
				m_Time += Time.deltaTime;
			}
			else
			{
				if (m_AmountDeployed < m_Amount)
				{
					if (m_Time < m_Rate + m_Delay)
					{
						m_Time += Time.deltaTime;
					}
					else
					{
						List<Transform> pivots = m_Entity.model.spawnerPivots;
						// Pivots are used round-robin; with 3 pivots, the fourth entity of a cycle
						// uses pivot 0.
						Transform pivot = (pivots == null || pivots.Count == 0) ? transform : pivots[m_AmountDeployed % pivots.Count];
						Entity entity = Events.SpawnEntity (m_Entity.player, m_SpawnDefinition, m_Entity.level, pivot.position, pivot.rotation);

						OnSpawn (entity);

						// Subtracting instead of zeroing keeps the frame overshoot, so the next
						// spawn is timed from this one.
						m_Time -= m_Delay;
						m_AmountDeployed ++;
					}
				}
				else
				{
					m_AmountDeployed = 0;
					m_Time -= m_Rate;

					// A cycle counts toward the limit only when m_Times is positive; disabling the
					// component stops Update from running.
					if (m_Times > 0)
					{
						m_TimesUsed ++;

						if (m_TimesUsed >= m_Times)
						{
							enabled = false;
						}
					}
				}
			}
		}


		void IDie.OnDead()
		{
			if (GameManager.instance.IsGameOver ())
				return;

			if (!m_OnDie)
				return;

			// The effect is moved onto the model's position, replacing the offset that
			// InstantiateFX applied.
			Transform t = InstantiateFX (m_SpawnFx);
			if (t)
			{
				t.position = m_Entity.model.transform.position;
			}

			List<Transform> pivots = m_Entity.model.spawnerPivots;
			for (int i = 0; i < m_Amount; i ++)
			{
				Transform pivot = (pivots == null || pivots.Count == 0) ? transform : pivots[i % pivots.Count];
				Entity entity = Events.SpawnEntity (m_Entity.player, m_SpawnDefinition, m_Entity.level, pivot.position, pivot.rotation);

				OnSpawn (entity);
			}
		}

		/// <summary>
		/// Returns null and plays nothing when fx is missing. Otherwise the prefab's own position
		/// is treated as an offset from this transform.
		/// </summary>
		protected Transform InstantiateFX(GameObject fx, string sound = null)
		{
			if (!fx)
				return null;

			if (!string.IsNullOrEmpty (sound))
			{
				AudioController.Play (sound);
			}

			Transform t = Instantiate<Transform> (fx.transform);
			t.position += this.transform.position;
			Events.SpawnFx (t.gameObject, m_Entity, null, 0f);

			return t;
		}

		protected virtual void OnSpawn(Entity entity)
		{
		}
	}
}
