/*
 * Loops a dissolve effect on this object's renderer forever. On Start it takes the renderer,
 * caches the edge colours and shader property IDs, and starts a coroutine that runs every frame.
 * Each run advances a timer, writes the dissolve level and edge colours to the material, and
 * reverses direction after each full dissolve time, so the level swings back and forth.
 */
using UnityEngine;
using System.Collections;

namespace Game
{
	public class DissolveShader : MonoBehaviour
    {
		/// <summary>
		/// Overwritten to true in StarDissolveEffect, so the serialized value does not pick the
		/// start direction.
		/// </summary>
		[SerializeField] private bool m_FadeIn = true;
		[SerializeField] private float m_DissolveLevel;
		[SerializeField] private float m_DissolveTime;
		[SerializeField] private Color m_EdgeColor1;
		[SerializeField] private Color m_EdgeColor2;

		/// <summary>
		/// Copied once at Start; later changes to m_EdgeColor1 or m_EdgeColor2 are not sent to the
		/// material.
		/// </summary>
		private Color m_DefaultEdgeColor1;
		private Color m_DefaultEdgeColor2;
		private Renderer m_Mesh;

		public bool fadeIn{ get {return m_FadeIn;}}
		public float dissolveLevel{ get {return m_DissolveLevel;}}
		public float dissolveTime{ get {return m_DissolveTime;}}
		public Color edgeColor1{ get {return m_EdgeColor1;}}
		public Color edgeColor2{ get {return m_EdgeColor2;}}

		private int m_EdgeColor1Id;
		private int m_EdgeColor2Id;
		private int m_LevelId;
		
		private float m_ShaderTime;

		// Use this for initialization
		void Start () {
			m_Mesh = this.gameObject.GetComponent<Renderer> ();
			m_DefaultEdgeColor1 = m_EdgeColor1;
			m_DefaultEdgeColor2 = m_EdgeColor2;
			StarDissolveEffect ();
		}

		private void StarDissolveEffect(){
			m_ShaderTime = 0;

			// Property IDs are cached once so the per-frame SetColor and SetFloat calls use them
			// instead of string lookups.
			m_EdgeColor1Id = Shader.PropertyToID ("_EdgeColour1");
			m_EdgeColor2Id = Shader.PropertyToID ("_EdgeColour2");
			m_LevelId = Shader.PropertyToID ("_Level");

			m_FadeIn = true;

			StartCoroutine (UpdateShader());
		}	


		private IEnumerator UpdateShader(){
			// Runs until the object or component stops its coroutines; each pass waits one frame.
			while (true) {
				if (m_ShaderTime < m_DissolveTime) {
					m_ShaderTime = m_ShaderTime + Time.deltaTime;
				} else {
					m_ShaderTime = 0;
					// After a full dissolve time the timer resets and the direction flips, e.g.
					// with 1 second a fade-in is followed by a fade-out.
					m_FadeIn = !m_FadeIn;
				}

				UpdateShaderAttributes();

				yield return null;
			}
		}

		private void UpdateShaderAttributes(){
			m_DissolveLevel = m_ShaderTime / m_DissolveTime;
			m_Mesh.material.SetColor (m_EdgeColor1Id, m_DefaultEdgeColor1);
			m_Mesh.material.SetColor (m_EdgeColor2Id, m_DefaultEdgeColor2);
			if (fadeIn) {
				// Fading in writes the inverted fraction: at a fraction of 0.25 the level is 0.75.
				m_Mesh.material.SetFloat (m_LevelId, (1-m_DissolveLevel));
			} else {
				m_Mesh.material.SetFloat (m_LevelId, m_DissolveLevel);
			}
		}
	}
}
