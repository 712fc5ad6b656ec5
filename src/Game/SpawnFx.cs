/*
 * Tints each listed particle system by the target's side, using the first colour for human targets
 * and the second otherwise, then plays them.
 */
using Data;
using UnityEngine;

namespace Game
{
	public class SpawnFx : MonoBehaviour, IFxSpawn
	{
		#region Variables (private)
		[SerializeField, Header("Particle Systems To Modify")]
		private ParticleSystem[] m_Particles;

		[SerializeField, Header("Color set")]
		private Color[] m_Colours;
	
		private int m_Index;
		#endregion
		
		#region Protected/Private Methods
		void IFxSpawn.OnSpawnFx(FxSpawnEventData data)
		{
			m_Index = data.target.player == PlayerType.Human ? 0 : 1;
			UpdateColors();
		}

		private void UpdateColors()
        {
			for (int i = 0; i < m_Particles.Length; ++i)
            {
				// MainModule is a handle struct; setting startColor on this copy still updates the
				// particle system.
				ParticleSystem.MainModule pSystem = m_Particles[i].main;
                pSystem.startColor = m_Colours[m_Index];
			}

			for (int i = 0; i < m_Particles.Length; ++i)
				m_Particles[i].Play();

		}
		#endregion
	}
}
