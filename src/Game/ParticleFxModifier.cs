using UnityEngine;
using Data;

namespace Game
{
	/// <summary>
	/// Tints a projectile's particles with the colour of the side that fired it.
	/// </summary>
	public class ParticleFxModifier : MonoBehaviour
	{
		[SerializeField] ParticleSystemRenderer m_Renderer;
		[SerializeField] string m_ColorProperty = "_TintColor";
		[SerializeField] Color m_HumanColor = Color.white;
		[SerializeField] Color m_CpuColor = Color.white;

		public void UpdateParticles(PlayerType player)
		{
			if (m_Renderer)
				m_Renderer.material.SetColor(m_ColorProperty, player == PlayerType.Human ? m_HumanColor : m_CpuColor);
		}
	}
}
