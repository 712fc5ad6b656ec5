/*
 * Resizes a RectTransform so that its width, its height or both match the largest width and the
 * largest height among its active RectTransform children. It recomputes every frame, whenever the
 * children change, and on inspector edits. Each axis takes its own maximum, so the width can come
 * from one child and the height from another.
 */
using UnityEngine;

namespace Interface
{
    public class FitSizeFromChildren : MonoBehaviour
    {
        [SerializeField] private bool m_FitWidth;
        [SerializeField] private bool m_FitHeight;

        private RectTransform m_RectTransform;

        private void Awake()
        {
            m_RectTransform = transform as RectTransform;
            if (!m_RectTransform)
            {
                Debug.LogWarning("Use only on RectTransforms");
                enabled = false;
            }
        }

        private void OnTransformChildrenChanged()
        {
            UpdateSize();
        }

        private void OnValidate()
        {
            UpdateSize();
        }

        private void Update()
        {
            UpdateSize();
        }

        private void UpdateSize()
        {
            // Cast again here because OnValidate can call this in the editor before Awake has
            // assigned the field.
            m_RectTransform = transform as RectTransform;

            //Calculations
            float t_Width = 0;
            float t_Height = 0;

            foreach (Transform child in transform)
            {
                RectTransform rectTransform = child as RectTransform;

                //If not valid, skip
                if (!rectTransform || !rectTransform.gameObject.activeInHierarchy)
                {
                    continue;
                }

                // sizeDelta equals the child's real size only when its anchors are not stretched.
                Vector2 t_ChildSize = rectTransform.sizeDelta;

                if (t_Width < t_ChildSize.x)
                {
                    t_Width = t_ChildSize.x;
                }
                
                if (t_Height < t_ChildSize.y)
                {
                    t_Height = t_ChildSize.y;
                }
            }

            Vector2 t_Delta = m_RectTransform.sizeDelta;

            if (m_FitWidth)
            {
                m_RectTransform.sizeDelta = new Vector2(t_Width, t_Delta.y);
            }

            if (m_FitHeight)
            {
                // Reads sizeDelta.x again instead of t_Delta so a width just set above is kept.
                m_RectTransform.sizeDelta = new Vector2(m_RectTransform.sizeDelta.x, t_Height);
            }
        }
    }
}
