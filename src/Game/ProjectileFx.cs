/*
 * Holds a serialized array of ParticleFxModifier and passes a player type to each, so the effects
 * can be restyled per player. A null array is skipped.
 */
using UnityEngine;

namespace Game
{
    public class ProjectileFx : MonoBehaviour
    {
        [SerializeField, Header("Particle FX Systems Modifier")]
        private ParticleFxModifier[] m_Particles;

        public ParticleFxModifier[] particles
        {
            get { return m_Particles; }
        }

        public void UpdateParticles(Data.PlayerType player)
        {
            if (m_Particles != null)
            {
                for (int i = 0; i < m_Particles.Length; i++)
                    m_Particles[i].UpdateParticles(player);
            }
        }
    }
}
