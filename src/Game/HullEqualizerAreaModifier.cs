/*
 * When the modifier begins, calls Events.EqualizeHull for each entity in the enter and stay lists,
 * passing a hull value and the relative flag. The value is read from area_hull_eq_rel or
 * area_hull_eq, chosen by m_Relative, plus that upgrade attribute times the entity level.
 */
using System.Collections.Generic;
using UnityEngine;
using Core;
using Data;

namespace Game
{
	public class HullEqualizerAreaModifier : AreaModifier
	{
		/// <summary>
		/// Chooses both the exported property key and the key read in OnAfterSpawn, so the two
		/// always agree.
		/// </summary>
		[SerializeField] private bool m_Relative;
		private float m_Hp;
		
		protected override IEnumerable<PropertyDefinition> ExportAdditionalProperties ()
		{
			return new PropertyDefinition[]
			{
				new PropertyDefinition((m_Relative ? "area_hull_eq_rel" : "area_hull_eq"), PropertyValueType.Float)
			};
		}

		public float hp 
		{ 
			get { return m_Hp; } 
		}

		public bool relative 
		{ 
			get { return m_Relative; } 
		}

		protected override void OnAfterSpawn (SpawnEventData data)
		{
			PropertyProvider def = data.definition;
			
			Database database = PunSingleton<GameManager>.instance.database;
			UpgradeAttributeBlock block = database.GetUpgradeAttributes(m_Entity);

			string propName = m_Relative ? "area_hull_eq_rel" : "area_hull_eq";
			m_Hp = def.GetProperty(propName).floatValue;
			m_Hp += block.GetAttribute(propName) * m_Entity.level;
		}

		protected override void OnModifierBegin (List<Entity> enter, List<Entity> stay, List<Entity> exit)
		{
			foreach(Entity entity in enter)
			{
				Events.EqualizeHull(entity, m_Hp, m_Relative);
			}
			
			foreach(Entity entity in stay)
			{
				Events.EqualizeHull(entity, m_Hp, m_Relative);
			}
		}
	}
}
