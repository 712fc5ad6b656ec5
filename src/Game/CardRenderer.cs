/*
 * Drives a camera that renders a single card model into a render texture, and plays the card's
 * optional effects. The camera's starting local pose is stored on Awake; ChangeMode then tweens
 * the camera either to a top view above the model or back to that start position, and tells the
 * model's floating behaviour about the mode. Each LateUpdate turns the camera toward the model
 * unless that is turned off. Appear and upgrade effects restart after a short delay.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Prime31.ZestKit;
using Core;

namespace Game
{
    public class CardRenderer : MonoBehaviour
    {
        [SerializeField] private Camera m_Camera;
        [SerializeField] private RenderTexture m_Texture;
        [SerializeField] private Transform m_Model;
        /// <summary>
        /// Height of the top view along the model's up axis.
        /// </summary>
        [SerializeField] private float m_Distance = 2;
        [SerializeField] private bool m_DontLookAtCamera;
        [SerializeField] private Vector3 m_TopOffset;
        /// <summary>
        /// When set, ChangeMode never enters the top view, and the floating behaviour is told the
        /// same in Awake.
        /// </summary>
        [SerializeField] private bool m_NoTop;

        [Header("FX (Optional)")]
        [SerializeField] private ParticleSystem m_AppearFx;

        [Header("Upgrade FX (Optional)")]
        [SerializeField] private ParticleSystem m_UpgradeFx;

        private bool m_Top;
        private Vector3 m_StartPos;
        private Quaternion m_StartRot;
        private FloatingBehaviour m_Floating;
        /// <summary>
        /// Only one camera tween runs at a time; ChangeMode and PrepareForDestruction stop it.
        /// </summary>
        private ITween<Vector3> m_Tween;

        [ContextMenu("Find Model")]
        private void FindModel()
        {
            m_Model = transform.Find("Model");
            if (!m_Model) Debug.LogWarning("Couldn't find model for " + name, gameObject);
        }

        void Awake()
        {
            // The local pose is stored so the non-top mode can return to it.
            m_StartPos = m_Camera.transform.localPosition;
            m_StartRot = m_Camera.transform.localRotation;
            if (m_Model) m_Floating = m_Model.GetComponent<FloatingBehaviour>();
            if (m_Floating) m_Floating.noTop = m_NoTop;
		}

        void Start()
        {
        }

        public void ModifyCameraFOV(float newFov)
        {
            m_Camera.fieldOfView = newFov;
        }

        /// <summary>
        /// Keeps the camera's target texture in step with the assigned texture when it is edited in
        /// the inspector.
        /// </summary>
        private void OnValidate()
        {
            if (m_Camera) m_Camera.targetTexture = m_Texture;
        }

        public void UpdateRenderer(RenderTexture texture)
        {
            m_Texture = texture;
            if (m_Camera) m_Camera.targetTexture = texture;
        }

        public void PlayAppearFx()
        {
            if(m_AppearFx != null)
            {
                // Stopping first lets the delayed Play restart the effect from the beginning.
                if (m_AppearFx.isPlaying)
                    m_AppearFx.Stop();
                StartCoroutine(PlayFx());
            }
        }

        private IEnumerator PlayFx()
        {
            yield return new WaitForSeconds(0.1f);

            m_AppearFx.Play();

            yield return null;

        }

        public void PlayUpgradeFx()
        {
            if (m_UpgradeFx != null)
            {
                if (m_UpgradeFx.isPlaying)
                    m_UpgradeFx.Stop();
                StartCoroutine(PlayLvlUpFx());
            }
        }

        private IEnumerator PlayLvlUpFx()
        {
            yield return new WaitForSeconds(0.1f);

            m_UpgradeFx.Play();

            yield return null;

        }

        void LateUpdate()
        {
            // Runs after Update so the look-at uses this frame's camera and model positions,
            // including a position set by the running tween.
            if((!m_DontLookAtCamera)&&(m_Model)) m_Camera.transform.LookAt(m_Model);
        }

		public void PrepareForDestruction() {
			if(m_Tween != null && m_Tween.isRunning()) m_Tween.stop();
		}

        public void ChangeMode(bool top = false)
        {
            if (m_NoTop) m_Top = false;
            else m_Top = top;
            // Stops a running tween so the old and new tweens do not fight over the camera
            // position.
            if (m_Tween != null && m_Tween.isRunning())
            {
                m_Tween.stop();
                m_Tween = null;
            }
            if(m_Top)
            {
                // With offset zero, model up (0,1,0) and distance 2, the target is 2 units
                // straight above the model in world space.
                var target = m_Model.transform.position + m_TopOffset + m_Model.transform.up * m_Distance;
                m_Tween = m_Camera.transform.ZKpositionTo(target, 0.3f);
                m_Tween.start();
            } else
            {
                // Goes back to the stored start position in local space and is a little quicker
                // than going to the top view.
                m_Tween = m_Camera.transform.ZKlocalPositionTo(m_StartPos, 0.2f);
                m_Tween.start();
            }
            if (m_Floating) m_Floating.ChangeMode(m_Top);
        }
    }
}
