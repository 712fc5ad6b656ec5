/*
 * Runs a timed dissolve on a spawned entity's renderer. On spawn it caches per-player edge
 * colours, swaps the material to a dissolve shader and starts a timer. Update then advances the
 * timer each frame and pushes a normalised level and the cached colours into the material. When
 * the time runs out it switches back to the hit-blink shader. Update only touches the renderer
 * while the start flag is set, and that flag is the link between the two steps.
 */
using UnityEngine;
using UnityEngine.Events;
using MEC;

namespace Game
{
    public class DissolveShaderLogic : MonoBehaviour, ISpawn
    {
        [SerializeField]
        bool m_StartDieing;

        [SerializeField]
        bool m_FadeIn = true;

        [SerializeField]
        float m_DissolveLevel;

        [SerializeField]
        float m_DissolveTime;

        /// <summary>
        /// Both colour arrays are indexed by the entity's player value, so each needs an entry for
        /// every player value that can spawn this entity.
        /// </summary>
        [SerializeField]
        Color[] m_EdgeColor1;

        [SerializeField]
        Color[] m_EdgeColor2;

        Color m_DefaultEdgeColor1;
        Color m_DefaultEdgeColor2;

        Entity m_Entity;

        public bool startDieing
        {
            get { return m_StartDieing; }
        }

        public bool fadeIn
        {
            get { return m_FadeIn; }
        }

        public float dissolveLevel
        {
            get { return m_DissolveLevel; }
        }

        public float dissolveTime
        {
            get { return m_DissolveTime; }
        }

        public Color[] edgeColor1
        {
            get { return m_EdgeColor1; }
        }

        public Color[] edgeColor2
        {
            get { return m_EdgeColor2; }
        }

        Renderer m_Mesh;
        float m_ShaderTime;

        void ISpawn.OnSpawn(SpawnEventData data)
        {
            m_Entity = data.entity;
            m_Mesh = m_Entity.model.render;
            // The colours are read once here. UpdateShaderAttributes writes these cached values
            // every frame, not the arrays.
            m_DefaultEdgeColor1 = m_EdgeColor1[(int)m_Entity.player];
            m_DefaultEdgeColor2 = m_EdgeColor2[(int)m_Entity.player];
            StarDissolveEffect();
        }

        public void ResetShaderConfig()
        {
            // Clearing the flag stops Update from writing further shader values, so the dissolve
            // runs once per StarDissolveEffect call.
            m_Mesh.material.shader = Shader.Find("Custom/HitBlink (Unlit)");
            m_StartDieing = false;
        }
        
        // Update is called once per frame
        void Update()
        {
            if (startDieing)
            {
                // Runs until the accumulated time reaches m_DissolveTime. On the first frame at or
                // past it, the shader is swapped back.
                if (m_ShaderTime < m_DissolveTime)
                {
                    m_ShaderTime += Time.deltaTime;
                    UpdateShaderAttributes();
                }
                else
                {
                    ResetShaderConfig();
                }
            }
        }

        public void StarDissolveEffect()
        {
            // Because the timer restarts at zero, calling this again mid-dissolve starts the level
            // over from its beginning value.
            m_Mesh.material.shader = Shader.Find("Custom/DissolveUnlit");
            m_StartDieing = true;
            m_ShaderTime = 0;
        }

        void UpdateShaderAttributes()//Update dissolveLevel and dissolve edgecolors
        {
            // Example: with m_DissolveTime 2 and m_ShaderTime 0.5, the level is 0.25. The time is
            // added before this runs, so on the last frame the level can be slightly above 1.
            m_DissolveLevel = m_ShaderTime / m_DissolveTime;
            m_Mesh.material.SetColor("_EdgeColour1", m_DefaultEdgeColor1);
            m_Mesh.material.SetColor("_EdgeColour2", m_DefaultEdgeColor2);
            // With fadeIn set, _Level moves from 1 down toward 0; otherwise it moves from 0 up
            // toward 1.
            if (fadeIn)
            {
                m_Mesh.material.SetFloat("_Level", 1 - m_DissolveLevel);
            }
            else
            {
                m_Mesh.material.SetFloat("_Level", m_DissolveLevel);
            }
        }
    }
}
