/*
 * Attaches a trail effect to each trail pivot of a spawned entity's model and records the speed
 * from the entity's definition. On each spawn, any trails from an earlier spawn are destroyed
 * first. One TrailFx is then instantiated from the Trail resource for each pivot and given the
 * material of the owning player.
 */
using System.Collections.Generic;

using UnityEngine;

using Data;
using Game.Commands;

using UnityEngine.EventSystems;

namespace Game
{
	public class Trail : MonoBehaviour, IDataBind, ISpawn
	{
		private float				m_Speed;
		private Model				m_Model;
		private Entity				m_Entity;

		private List<TrailFx> 		m_Trails = new List<TrailFx> ();

		//	IDataBind
		IEnumerable<PropertyDefinition> IDataBind.ExportProperties()
		{
			return new PropertyDefinition[]{
				new PropertyDefinition("speed",	PropertyValueType.Float)
			};
		}

		public 	List<TrailFx> 	trails					{ get { return m_Trails; } }
		public 	Entity			entity					{ get { return m_Entity; } }
		public	float			speed					{ get { return m_Speed; } }

		//	ISpawn
		void ISpawn.OnSpawn(SpawnEventData data)
		{
			m_Entity = data.entity;
			m_Model = m_Entity.model;
			m_Speed = data.definition.GetProperty("speed").floatValue;

			for (int i = 0; i < m_Trails.Count; i ++)
			{
				// In Unity, entries whose objects are already destroyed compare equal to null and
				// are skipped.
				if (m_Trails[i] != null)
					Destroy (m_Trails[i].gameObject);
			}
			m_Trails.Clear ();

			TrailFx	trailWorldFx = Resources.Load<TrailFx> ("Trail");
			List<Transform> pivots = m_Model.trailPivots;

			for (int i = 0; i < pivots.Count; i ++)
			{
				TrailFx trailFx = (TrailFx)Instantiate (trailWorldFx);
				// Passing false keeps the prefab's local placement relative to the pivot.
				trailFx.transform.SetParent (pivots[i], false);
				trailFx.UpdateParticles (this);
				m_Trails.Add (trailFx);
			}
		}
	}
}
