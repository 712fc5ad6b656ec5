/*
 * Draws impact ripples on a force field through a ring of six shader slots, each fed by properties
 * named _Pos_ and _Pow_ followed by the slot index. OnHit writes a hit into the next slot. Update
 * fades every slot's alpha toward zero and pushes the positions to the material each frame. Hits
 * that arrive sooner than reactSpeed seconds after the last accepted hit are dropped.
 */
using UnityEngine;

namespace Game
{
    public class Forcefield : MonoBehaviour
    {
        Material m_Mat;
        MeshFilter m_Mesh;

        [Tooltip("Unique shader propIDs. Used to access shader variables with int id instead of string name")]
        int[] m_ShaderPosID;

        [Tooltip("Unique shader propIDs. Used to access shader variables with int id instead of string name")]
        int[] m_ShaderPowID;

        [Tooltip("Data containing xyz coordinate of impact and alpha in w for each interpolator")]
        Vector4[] m_ShaderPos;

        [Tooltip("Number of controllable interpolators (impact points)")]
        int m_Interpolators = 6;

        [Tooltip("Current active interpolator")]
        int m_CurProp;

        [Tooltip("Timer used to advance trough interpolators")]
        float m_CurTime;

        [SerializeField]
        GameObject m_Field;

        [Tooltip("Speed at which interpolators will fade")]
        [SerializeField]
        float m_DecaySpeed;

        [Tooltip("Force Field reaction speed")]
        [SerializeField]
        float m_ReactSpeed;

        public GameObject field {
            get { return m_Field; }
        }

        public float decaySpeed {
            get { return m_DecaySpeed; }
        }

        public float reactSpeed {
            get { return m_ReactSpeed; }
        }

        void Awake()
        {
            // Reading Renderer.material gives this object its own material instance, so the shader
            // values set here affect only this field.
            m_Mat = m_Field.GetComponent<Renderer>().material;
            m_Mesh = m_Field.GetComponent<MeshFilter>();
            m_ShaderPosID = new int[m_Interpolators];
            m_ShaderPowID = new int[m_Interpolators];

            for (int i = 0; i < m_Interpolators; i++)
            {
                m_ShaderPosID[i] = Shader.PropertyToID("_Pos_" + i.ToString());
                m_ShaderPowID[i] = Shader.PropertyToID("_Pow_" + i.ToString());
            }

            m_ShaderPos = new Vector4[m_Interpolators];
        }

        public void OnHit(Vector3 hitPoint,float hitPower=0f, float hitAlpha=1)
        {
            if (m_CurTime >= m_ReactSpeed)
            {                
                // The impact is stored in the mesh's local space, with the alpha clamped into 0..1
                // in w.
                var pos = m_Mesh.transform.InverseTransformPoint(hitPoint);
                Vector4 point = pos;
                point.w = Mathf.Clamp (hitAlpha, 0, 1);
                m_ShaderPos [m_CurProp] = point;
                // Power goes to the material at once, while the position is sent only on the next
                // FadeMask pass.
                m_Mat.SetFloat (m_ShaderPowID [m_CurProp], hitPower);
                m_CurTime = 0;
                m_CurProp++;

                // Slots wrap around, so the seventh accepted hit overwrites the first.
                if (m_CurProp == m_Interpolators) {
                    m_CurProp = 0;
                }
            }

        }

        void FadeMask()
        {
            for (int i = 0; i < m_Interpolators; i++)
            {
                Vector4 endPos = m_ShaderPos[i];
                endPos.w = 0;
                // Only w changes, because endPos copies xyz. With decaySpeed 2 and a 0.02 s frame
                // the factor is 0.04, which takes w from 1 to 0.96.
                m_ShaderPos[i] = Vector4.Lerp(m_ShaderPos[i], endPos, Time.deltaTime * m_DecaySpeed);
                m_Mat.SetVector(m_ShaderPosID[i], m_ShaderPos[i]);
            }
        }

        void Update()
        {
            m_CurTime += Time.deltaTime;
            FadeMask();
        }
    }
}
