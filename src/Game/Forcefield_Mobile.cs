/*
 * Runs a force field hit effect: six slots named _Pos_ plus the index hold hit positions with
 * alpha in w. OnHit fills the slots in rotation and Update fades them; there is no per-hit power
 * value. It can also scale hit positions by the object's lossy scale, and it writes to the
 * material only while a slot's alpha is above zero.
 */
using UnityEngine;

namespace Game
{
    public class Forcefield_Mobile : MonoBehaviour
    {
        Material m_Mat;
        MeshFilter m_Mesh;
        int[] m_ShaderPropsID;
        Vector4[] m_ShaderProps;
        int m_Interpolators = 6;
        int m_CurProp;
        float m_CurTime;

        [SerializeField]
        GameObject m_Shield;
        [Header("Shield settings:")]
        [SerializeField]
        float m_DecaySpeed = 2.0f;
        [SerializeField]
        float m_ReactSpeed = 0.1f;
        [SerializeField]
        bool m_FixNonUniformScale;

        void Start()
        {
            m_Mat = m_Shield.GetComponent<Renderer>().material;
            m_Mesh = m_Shield.GetComponent<MeshFilter>();
            m_ShaderPropsID = new int[m_Interpolators];

            for (int i = 0; i < m_Interpolators; i++)
                m_ShaderPropsID[i] = Shader.PropertyToID("_Pos_" + i.ToString());

            m_ShaderProps = new Vector4[m_Interpolators];
        }

        public void OnHit(Vector3 hitPoint, float hitAlpha = 1.0f)
        {
            if (m_CurTime >= m_ReactSpeed)
            {
                var pos = m_Mesh.transform.InverseTransformPoint(hitPoint);
                Vector4 point = pos;
                point.w = Mathf.Clamp01(hitAlpha);
                m_ShaderProps[m_CurProp] = point;
                // When enabled and the scale is non-uniform, the local hit point is multiplied
                // component-wise by this transform's lossy scale; e.g. scale (2,1,1) turns local x
                // 0.5 into 1.
                if (m_FixNonUniformScale)
                {
                    var lossyScale = transform.lossyScale;
                    if(!Mathf.Approximately(lossyScale.x, lossyScale.y) || !Mathf.Approximately(lossyScale.y, lossyScale.z) || !Mathf.Approximately(lossyScale.y, lossyScale.z))
                    {
                        m_ShaderProps[m_CurProp].x *= lossyScale.x;
                        m_ShaderProps[m_CurProp].y *= lossyScale.y;
                        m_ShaderProps[m_CurProp].z *= lossyScale.z;
                    }
                }
                m_CurTime = 0;
                m_CurProp++;

                if (m_CurProp == m_Interpolators)
                {
                    m_CurProp = 0;
                }
            }

        }

        void FadeMask()
        {
            for (int i = 0; i < m_Interpolators; i++)
            {
                if (m_ShaderProps[i].w > 0)
                {
                    // Lerping toward a slightly negative target lets w cross zero instead of only
                    // approaching it. The clamp then pins w at exactly 0, which stops updates for
                    // that slot through the w > 0 check.
                    m_ShaderProps[i].w = Mathf.Lerp(m_ShaderProps[i].w, -0.0001f, Time.deltaTime * m_DecaySpeed);
                    m_ShaderProps[i].w = Mathf.Clamp(m_ShaderProps[i].w, 0.0f, 1.0f);
                    m_Mat.SetVector(m_ShaderPropsID[i], m_ShaderProps[i]);
                }
            }
        }

        void Update()
        {
            m_CurTime += Time.deltaTime;
            FadeMask();
        }
    }
}
