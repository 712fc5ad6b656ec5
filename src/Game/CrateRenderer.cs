/*
 * Renders crate parts through a camera into a render texture and switches each part between an
 * enabled and a disabled material by index.
 */
using UnityEngine;
using DG.Tweening;

namespace Game
{
    public class CrateRenderer : MonoBehaviour
    {
        [SerializeField] private Camera m_Camera;
        [SerializeField] private RenderTexture m_Texture;
        [SerializeField] private Material m_MaterialOnDisable;
        [SerializeField] private Material m_MaterialOnEnable;

        [SerializeField] private Renderer[] m_CrateParts;

        private void OnValidate()
        {
            // Keeps the camera's target texture matching the inspector value while editing.
            if (m_Camera) m_Camera.targetTexture = m_Texture;
        }

        public void UpdateRenderer(RenderTexture texture)
        {
            m_Texture = texture;
            if (m_Camera) m_Camera.targetTexture = texture;
        }      

        public void EnableCrate(int index)
        {
            // Only the array is checked; index must be within m_CrateParts.
            if(m_CrateParts!=null)
            {
				// Assigns the shared material directly, so no per-renderer material copy is made.
				m_CrateParts [index].sharedMaterial = m_MaterialOnEnable;
            }
        }

        public void DisableCrate (int index)
        {
            if (m_CrateParts != null) {
				m_CrateParts [index].sharedMaterial = m_MaterialOnDisable;
			}
        }
    }
}
