/*
 * Gives the particle material a random emission color at start, keeping its alpha, and sets the
 * main camera background to a dark version of the same hue.
 */
using UnityEngine;
using Core;
using Data;

namespace Game
{
	public class GameAreaParticles : MonoBehaviour 
	{
		[SerializeField] private ParticleSystemRenderer m_ParticleSystemRenderer;

		void Start () 
		{
			Material oldMat = m_ParticleSystemRenderer.material;
			m_ParticleSystemRenderer.material = Instantiate(oldMat) as Material;
			UpdateColor();
		}
		
		public void UpdateColor ()
		{
			Material mat = m_ParticleSystemRenderer.material;
			float alpha = mat.GetColor("_EmisColor").a;

			Vector3 rand = Random.insideUnitSphere;
			Color col = new Color(rand.x, rand.y, rand.z);
			col.a = alpha;

			mat.SetColor("_EmisColor", col);

			//set backgroud color
			HSBColor hsbCol = new HSBColor(col);
			// Fixing brightness at 0.125 keeps the hue and saturation but darkens the background.
			hsbCol.b = 0.125f;
			Camera.main.backgroundColor = hsbCol.ToColor();
		}
	}
}
