using System.Collections.Generic;
using UnityEngine;

namespace Game
{
	/// <summary>
	/// Visual model of an entity: its renderer, colour, size and the pivots where weapons, turrets,
	/// spawners and trails attach. The outline marks it as a card's target.
	/// </summary>
	public class Model : MonoBehaviour
	{
		[SerializeField] Renderer m_Render;
		[SerializeField] Color m_Color = Color.white;
		[SerializeField] float m_Radius;
		[SerializeField] GameObject m_Outline;
		[SerializeField] List<Transform> m_WeaponPivots;
		[SerializeField] List<Transform> m_TurretPivots;
		[SerializeField] List<Transform> m_SpawnerPivots;
		[SerializeField] List<Transform> m_TrailPivots;
		[SerializeField] List<Transform> m_EntityTrailPivots;

		public Renderer render { get { return m_Render; } }
		public Color color { get { return m_Color; } }
		public float radius { get { return m_Radius; } }
		public List<Transform> weaponPivots { get { return m_WeaponPivots; } }
		public List<Transform> turretPivots { get { return m_TurretPivots; } }
		public List<Transform> spawnerPivots { get { return m_SpawnerPivots; } }
		public List<Transform> trailPivots { get { return m_TrailPivots; } }
		public List<Transform> entityTrailPivots { get { return m_EntityTrailPivots; } }

		public void ShowOutline()
		{
			if (m_Outline)
				m_Outline.SetActive(true);
		}

		public void HideOutline()
		{
			if (m_Outline)
				m_Outline.SetActive(false);
		}
	}
}
