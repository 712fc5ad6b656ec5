/*
 * Runs an entity's cloak as a small state machine driven by fog events and Update. Fog begin
 * starts a countdown; when it ends and the entity is not already cloaked, the renderer switches to
 * a dissolve shader and the dissolve level swings back and forth. Fog end lets the current
 * dissolve cycle finish before the renderer's shader is set back and the cloak goes off. Edge
 * colours are chosen by the entity's player index.
 */
using UnityEngine;
using Core;

namespace Game
{
    /// <summary>
    /// Handles the cloak system of the entities.
    /// 
    /// This includes the visual effect.
    /// 
    /// Use:
    /// 1. Attach this behaviour to the entity prefab.
    /// 2. Include desired colors.
    /// 
    /// </summary>
    public class CloakSystem : MonoBehaviour, ISpawn, IFog
    {

		public enum CloakState { Activating, Active, Deactivating, Off}

		[Header("Visual Feedback")]
		[SerializeField] private bool m_FadeIn = true;
		/// <summary>
		/// Last computed dissolve fraction, from 0 to 1.
		/// </summary>
		[SerializeField] private float m_DissolveLevel;
		[SerializeField] private float m_DissolveTime;
		/// <summary>
		/// Indexed by the entity's player value, so each array needs an entry for every player that
		/// can spawn this entity.
		/// </summary>
		[SerializeField] private Color[] m_EdgeColor1;
		[SerializeField] private Color[] m_EdgeColor2;

		[Header("Cloak attributes")]
		[SerializeField] private float m_TimeToCloak;


		private Entity m_Entity;
		private Color m_DefaultEdgeColor1;
		private Color m_DefaultEdgeColor2;
		private Renderer m_Mesh;
		private CloakState m_CloakState;

		public bool fadeIn{ get {return m_FadeIn;}}
		public float dissolveLevel{ get {return m_DissolveLevel;}}
		public float dissolveTime{ get {return m_DissolveTime;}}
		public float timeToCloak{ get {return m_TimeToCloak;}}
		public Color [] edgeColor1{ get {return m_EdgeColor1;}}
		public Color [] edgeColor2{ get {return m_EdgeColor2;}}

		private int m_EdgeColor1Id;
		private int m_EdgeColor2Id;
		private int m_LevelId;

		/// <summary>
		/// Time into the current dissolve cycle, shared by the active and deactivating states.
		/// </summary>
		private float m_ShaderTime;
		/// <summary>
		/// Time spent in the activating state, counted up to m_TimeToCloak.
		/// </summary>
		private float m_ElapsedTime;

        void ISpawn.OnSpawn(SpawnEventData data)
        {
            m_ElapsedTime = 0;
            m_CloakState = CloakState.Activating;
            m_Entity = data.entity;
            // Spawned entities start uncloaked; only a fog event starts activating.
            m_CloakState = CloakState.Off;
            m_Mesh = m_Entity.model.render;
            m_DefaultEdgeColor1 = m_EdgeColor1[(int)m_Entity.player];
            m_DefaultEdgeColor2 = m_EdgeColor2[(int)m_Entity.player];
        }

        void IFog.OnFogBegin(FogEventData data)
        {
            m_CloakState = CloakState.Activating;
            // Restarts the countdown each time fog begins.
            m_ElapsedTime = 0;
        }

        void IFog.OnFogEnd(FogEventData data)
        {
            // Shader time is not reset, so only the rest of the current dissolve cycle plays
            // before the shader is swapped back.
            m_CloakState = CloakState.Deactivating;
		}

		private void InitCloakingSystem(){
			m_CloakState = CloakState.Active;
			StarDissolveEffect ();
		}


		private void ActivatingCloakProcess(){


			if (m_ElapsedTime < m_TimeToCloak) {
				//try cloak
				m_ElapsedTime = m_ElapsedTime + Time.deltaTime;
			} else {
				//When time has arrive set the cloak timer
				if (!m_Entity.cloakActive) {
					// Only an entity that is not already cloaked switches to the dissolve shader.
					InitCloakingSystem ();
				}
			}
		}

		private void InCloak(){

			if (m_ShaderTime < m_DissolveTime) {
				m_ShaderTime = m_ShaderTime + Time.deltaTime;
			} else {
				m_ShaderTime = 0f;
				// Reversing direction each full cycle makes the level swing between 0 and 1
				// instead of jumping back.
				m_FadeIn = !m_FadeIn;
			}

			UpdateShaderAttributes ();
		}

		private void DesactivateCloak(){
			if (m_ShaderTime < m_DissolveTime) {
				m_ShaderTime = m_ShaderTime + Time.deltaTime;
				UpdateShaderAttributes ();
			} else {
				ResetShaderConfig ();
			}
		}
			
		// Update is called once per frame
		void Update () {

			// Off does nothing each frame; the other states advance their timers by the frame
			// time.
			switch (m_CloakState) {
			case CloakState.Activating:
				ActivatingCloakProcess ();
				break;

			case CloakState.Active:
				InCloak ();
				break;

			case CloakState.Deactivating:
				DesactivateCloak ();
				break;

			case CloakState.Off:
				break;
			}
		}

		private void StarDissolveEffect(){
			// Renderer.material gives this renderer its own material instance, so the shader swap
			// affects only this entity.
			m_Mesh.material.shader = Shader.Find ("Custom/DissolveUnlit");
			m_ShaderTime = 0;

			m_EdgeColor1Id = Shader.PropertyToID ("_EdgeColour1");
			m_EdgeColor2Id = Shader.PropertyToID ("_EdgeColour2");
			m_LevelId = Shader.PropertyToID ("_Level");

			// The first active cycle starts with the level rising, since UpdateShaderAttributes
			// writes the fraction directly when m_FadeIn is false.
			m_FadeIn = false;
		}

		private void ResetShaderConfig(){
			m_Mesh.material.shader = Shader.Find ("Custom/HitBlink (Unlit)");
			m_CloakState = CloakState.Off;
		}

		private void UpdateShaderAttributes(){
			// With dissolve time 2 and shader time 0.5 the fraction is 0.25; fading in writes
			// 0.75, otherwise 0.25.
			m_DissolveLevel = m_ShaderTime / m_DissolveTime;
			m_Mesh.material.SetColor (m_EdgeColor1Id, m_DefaultEdgeColor1);
			m_Mesh.material.SetColor (m_EdgeColor2Id, m_DefaultEdgeColor2);
			if (fadeIn) {
				m_Mesh.material.SetFloat (m_LevelId, (1-m_DissolveLevel));
			} else {
				m_Mesh.material.SetFloat (m_LevelId, m_DissolveLevel);
			}
		}
	}
}
