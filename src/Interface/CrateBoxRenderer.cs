/*
 * Drives a camera that renders a crate model into a render texture, and plays the crate's effects.
 * Awake records the camera's starting local position, and ChangeMode tweens back to it when
 * leaving the top view. Otherwise ChangeMode flies the camera above the model and passes the mode
 * on to the model's FloatingBehaviour. Every LateUpdate re-aims the camera at the model unless
 * that is switched off. The appear and open effects are restarted through coroutines after a short
 * delay.
 */
using Core;
using Data;
using Game;
using Prime31.ZestKit;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Interface
{
    public class CrateBoxRenderer : MonoBehaviour
    {
        [SerializeField]
        Camera m_Camera;
        [SerializeField]
        RenderTexture m_Texture;
        [SerializeField]
        Transform m_Model;
        [SerializeField]
        bool m_DontLookAtCamera;
        [SerializeField]
        Vector3 m_TopOffset;
        [SerializeField]
        float m_Distance = 2.0f;
        [SerializeField]
        bool m_NoTop;
        /// <summary>
        /// Current view mode; it is always false when m_NoTop is set.
        /// </summary>
        bool m_Top;

        [Header("FX (Optional)")]
        [SerializeField]
        ParticleSystem m_AppearFx;

        [Header("Opening FX (Optional)")]
        [SerializeField]
        float m_OpenDelayFx;
        [SerializeField]
        ParticleSystem m_OpenFx;

        [Header("Open Animation")]
        [SerializeField]
        Animation m_OpenAnim;

        [Header("Floating Behaviour")]
        [SerializeField]
        bool m_Rotate;

        [SerializeField]
        FloatingBehaviour m_RotateComponent;

        /// <summary>
        /// Camera local position captured in Awake and used as the return target by ChangeMode.
        /// When no camera is assigned, this object's own local position is captured instead.
        /// </summary>
        Vector3 m_StartPos;
        Quaternion m_StartRot;

        FloatingBehaviour m_Floating;

        ITween<Vector3> m_Tween;

        public Camera camera
        {
            get { return m_Camera; }
        }

        [ContextMenu("Find Model")]
        void FindModel()
        {
            m_Model = transform.Find("Model");
            if (!m_Model)
            {
                Debug.LogWarning("Couldn't find model for " + name, gameObject);
            }
        }

        void Awake()
        {
            m_StartPos = m_Camera ? m_Camera.transform.localPosition : transform.localPosition;
            m_StartRot = transform.localRotation;
           
            if(m_Model)
                m_Floating = m_Model.GetComponent<FloatingBehaviour>();

            if (m_Floating)
            {
                // Copies m_NoTop to the model's FloatingBehaviour before any ChangeMode call
                // reaches it.
                m_Floating.noTop = m_NoTop;
            }
        }

        /// <summary>
        /// Runs in the editor when inspector values change, and keeps the camera's target texture
        /// in step with m_Texture.
        /// </summary>
        void OnValidate()
        {
            if (m_Camera)
            {
                m_Camera.targetTexture = m_Texture;
            }
        }

        public void EnableRotationComponent()
        {
            m_Rotate = true;
            // Assumes m_RotateComponent is assigned; neither this method nor
            // DisableRotationComponent checks it for null.
            m_RotateComponent.enabled = true;
        }

        public void DisableRotationComponent()
        {
            m_Rotate = false;
            m_RotateComponent.enabled = false;
        }

        /// <summary>
        /// Swaps the output texture at runtime. m_Texture is updated as well, so a later OnValidate
        /// does not put the old texture back.
        /// </summary>
        public void UpdateRenderer(RenderTexture texture)
        {         
            m_Texture = texture;

            if (m_Camera)
            {
                m_Camera.targetTexture = texture;
            }
        }

        public void PlayAppearFx()
        {
            if (m_AppearFx != null)
            {
                // Stopping first lets a repeated call restart the system from the beginning after
                // the delay.
                if (m_AppearFx.isPlaying)
                {
                    m_AppearFx.Stop();
                }

                StartCoroutine(PlayFx());
            }
        }
        public void OpenFx()
        {
            if (m_OpenFx != null)
            {
                if (m_OpenFx.isPlaying)
                {
                    m_OpenFx.Stop();
                }

                StartCoroutine(PlayOpenFx());
            }
        }
        public void PlayOpenAnimation()
        {
            if (m_OpenAnim != null)
            {
                m_OpenAnim.Play();
                // The open effects only fire when an open animation is assigned.
                OpenFx();
            }
        }
        IEnumerator PlayFx()
        {
            yield return new WaitForSeconds(0.1f);
            m_AppearFx.Play();
            yield return null;
        }

        IEnumerator PlayOpenFx()
        {
            yield return new WaitForSeconds(m_OpenDelayFx);
            m_OpenFx.Play();
            yield return null;
        }

        private void LateUpdate()
        {          
            // Runs after Update, so the camera aims at where the model is in this frame. m_Camera
            // must be assigned whenever a model is present.
            if (m_DontLookAtCamera == false && m_Model != null)
            {
                m_Camera.transform.LookAt(m_Model);
            }
        }
       
        public void PrepareForDestruction()
        {
            // Stops a camera tween that is still in progress before this object is torn down.
            if (m_Tween != null && m_Tween.isRunning())
                m_Tween.stop();
        }

        public void ChangeMode(bool top = false)
        {
            if (m_NoTop)
            {
                m_Top = false;
            }
            else
            {
                m_Top = top;
            }

            // Stopping the running tween first keeps two tweens from moving the camera at once.
            if (m_Tween != null && m_Tween.isRunning())
            {
                m_Tween.stop();
                m_Tween = null;
            }

            if (m_Top)
            {
                // World-space point above the model. With the model at the origin, up (0,1,0),
                // offset (0,0,-1) and distance 2, the camera moves to (0,2,-1) over 0.3 seconds.
                Vector3 pos = m_Model.transform.position + m_TopOffset + m_Model.transform.up * m_Distance;

                m_Tween = m_Camera.transform.ZKpositionTo(pos, 0.3f);
                m_Tween.start();
            }
            else
            {
                // The return uses local position, matching how m_StartPos was captured, and takes
                // a shorter 0.2 seconds.
                m_Tween = m_Camera.transform.ZKlocalPositionTo(m_StartPos, 0.2f);
                m_Tween.start();
            }

            if (m_Floating)
            {
                m_Floating.ChangeMode(m_Top);
            }
        }
    }

}
