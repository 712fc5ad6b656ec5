/*
 * Picks a trail renderer's material by owner: the entity's player value indexes m_Materials, so
 * the array needs one entry per player.
 */
using UnityEngine;

namespace Game
{
	[RequireComponent (typeof (TrailRenderer))]
	public class TrailFx : MonoBehaviour
	{
		private	TrailRenderer	m_Renderer;

		[SerializeField]
		private	Material[]		m_Materials;

		private void Awake()
		{
			m_Renderer = GetComponent<TrailRenderer> ();
		}

		private void Start()
		{
		}

		public void UpdateParticles(Trail trail)
		{
			m_Renderer.material = m_Materials[(int) trail.entity.player];
		}
	}
}
