/*
 * Drives an entity's shield visual. On spawn it stores the entity, derives a radius and picks a
 * material by player. Show and Hide tween the material's "_Static" float with ZestKit, and
 * GetPosition offsets a point by that radius.
 */
using Prime31.ZestKit;
using UnityEngine;
using Data;
using UnityEngine.EventSystems;

namespace Game
{
	public class Shield : MonoBehaviour, ISpawn
	{
		#region Variables (private)
		//Serialize fields
		[SerializeField]
		private Renderer m_Renderer;

		[SerializeField]
		private float m_StaticFieldPower;

		[SerializeField]
		private EaseType m_EaseIn;

		[SerializeField]
		private float m_TimeIn;

		[SerializeField]
		private EaseType m_EaseOut;

		[SerializeField]
		private float m_TimeOut;

		[SerializeField]
		private bool m_ForceSize;

		[SerializeField]
		private float m_ShieldSize;

		[SerializeField, Header("Shields Materials")]
		private Material[] m_ShieldMaterials;


		private Entity m_Entity;
		private float m_Radius;
		private ITween<float> m_Tween;
		private bool m_IsActive;
		#endregion

		#region Variables (public)
		public float radius
		{
			get
			{
				return m_Radius;
			}
		}
		
		public bool isActive
		{
			get
			{
				return m_IsActive;
			}
		}
		#endregion
		
		#region Public Methods
		void ISpawn.OnSpawn(SpawnEventData data)
		{
			m_Entity = data.entity;
			Vector3 size = m_Renderer.bounds.size; 

			if (m_ForceSize == true)
			{
				// A forced size is treated as a diameter and halved, so m_ShieldSize 4 gives
				// radius 2. Otherwise the renderer's world-space z extent is used.
				m_Radius = m_ShieldSize * 0.5f; 
			}
			else
			{
				m_Radius = size.z * 0.5f;
			}
			
			// The player enum's integer value indexes m_ShieldMaterials, so there must be one
			// material for each player value in use.
			m_Renderer.material = m_ShieldMaterials[(int)m_Entity.player];
		}
		
		public void Show(bool active)
		{
			if (active == true && m_Renderer.enabled == false)
			{
				m_Renderer.enabled = true;
			}
			
			m_IsActive = active;

			if (m_Tween != null)
			{
				m_Tween.stop(true, false);
			}

			// Showing jumps to 0 and tweens up to m_StaticFieldPower, and hiding does the reverse.
			// Stopping the previous tween first keeps two tweens off the same property.
			m_Renderer.material.SetFloat("_Static", active ? 0f : m_StaticFieldPower);
			m_Tween = m_Renderer.material.ZKfloatTo(active ? m_StaticFieldPower : 0f, active ? m_TimeIn : m_TimeOut, "_Static");
			m_Tween.setEaseType(active ? m_EaseIn : m_EaseOut);
			m_Tween.start();
		}

		public void Show()
		{
			Show(true);
		}

		public void Hide()
		{
            Show(false);
        }

		public Vector3 GetPosition(Entity entity)
		{
			Vector3 pos = transform.position;
			if (m_Entity.lane < 0f)
			{
				// For an entity with a negative lane, the point takes the given entity's x, drops
				// by the frigate offset and moves the radius along this player's field direction.
				float dirFactor = GameArea.instance.GetFieldDirection(m_Entity.player) * m_Radius;
				pos.x = entity.transform.position.x;
				pos.y -= GameArea.instance.frigateOffset.y;
				pos.z += dirFactor;
			}

			return pos;
		}
		#endregion
	}
}
