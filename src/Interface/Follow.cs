/*
 * Keeps this object placed over a target by projecting the target's position plus a world offset
 * to the screen, adding a screen offset, and projecting that point back into world space. The
 * follower's canvas and the target's canvas are cached in Awake and refreshed when the parent or
 * the target changes. UpdateFollow picks one of three paths: the target is under a canvas, only
 * the follower is, or neither is. It runs on enable, on every Update and whenever target is
 * assigned. The resulting Y is then replaced by the follower's current Y or by the target's Y plus
 * a depth offset.
 */
using UnityEngine;

namespace Interface
{
    public class Follow : MonoBehaviour
    {
        [SerializeField] private Camera m_Camera;
        [SerializeField] private Transform m_Target;

        [SerializeField] private Vector3 m_WorldOffset;
        [SerializeField] private Vector3 m_ScreenOffset;

        [SerializeField, Tooltip("Will not update depth/Y")]
        private bool m_KeepDepth;
        [SerializeField, Tooltip("Won't work if Keep Depth is ON")]
        private float m_DepthOffset;

        Canvas m_Canvas;
        Canvas m_TargetCanvas;

        Vector3 m_ScreenPos;
        Vector3 m_WorldPos;

        #region Getters_and_setters
        public Transform target
        {
            get { return m_Target; }

            set
            {
                m_Target = value;
                UpdateTargetCanvas();
                UpdateFollow();
            }
        }

        public Camera followCamera
        {
            // With no camera assigned this falls back to Camera.main.
            get { return m_Camera ? m_Camera : Camera.main; }
            set { m_Camera = value; }
        }

        public Vector3 worldOffset
        {
            get { return m_WorldOffset; }
            set { m_WorldOffset = value; }
        }

        /// <summary>
        /// Assigning a Vector2 stores z as 0, and reading drops any z set in the inspector.
        /// </summary>
        public Vector2 screenOffset
        {
            get { return m_ScreenOffset; }
            set { m_ScreenOffset = value; }
        }
        #endregion

        private void UpdateCanvas()
        {
            m_Canvas = GetComponentInParent<Canvas>();
        }

        private void UpdateTargetCanvas()
        {
            // Null when there is no target, which leaves UpdateFollow to use the follower's canvas
            // or no canvas at all.
            m_TargetCanvas = m_Target ? m_Target.GetComponentInParent<Canvas>() : null;
        }

        private void Awake()
        {
            UpdateCanvas();
            UpdateTargetCanvas();
        }

        private void OnValidate()
        {
            // Only the target canvas is refreshed here; the follower's own canvas is refreshed in
            // Awake and on parent change.
            UpdateTargetCanvas();
        }

        private void OnTransformParentChanged()
        {
            UpdateCanvas();
        }

        private void OnEnable()
        {
            UpdateFollow();
        }

        public void UpdateFollow()
        {
            // Returns without moving when neither an assigned camera nor Camera.main exists.
            if (!followCamera)
            {
                return;
            }

            if (!m_Target)
            {
                return;
            }

            Vector3 t_Pos = transform.position;

            // The target is projected with its own canvas's camera and mapped onto the follower's
            // canvas plane (or the target's canvas plane when the follower has no canvas).
            if (m_TargetCanvas)
            {
                //For Targeting UI to UI with diferent parent canvases
                m_ScreenPos = RectTransformUtility.WorldToScreenPoint(GetCanvasCamera(m_TargetCanvas), m_Target.position
                    + m_WorldOffset);
                // The screen offset is in pixels and is added after projection.
                m_ScreenPos += m_ScreenOffset;

                //First we set the correct world pos
                if (RectTransformUtility.ScreenPointToWorldPointInRectangle((m_Canvas ? m_Canvas : m_TargetCanvas).transform as RectTransform,
                    m_ScreenPos, GetCanvasCamera(m_Canvas ? m_Canvas : m_TargetCanvas), out m_WorldPos))
                {
                    // Reached only when the screen point hits the canvas plane; otherwise the
                    // follower keeps its last position.
                    if (m_KeepDepth)
                    {
                        // World Y is treated as the depth axis, so with a target at y 2 and a
                        // depth offset of 0.5 the follower ends at y 2.5.
                        m_WorldPos.y = t_Pos.y;
                    }
                    else
                    {
                        m_WorldPos.y = m_Target.position.y + m_DepthOffset;
                    }
                    transform.position = m_WorldPos;
                }

            }
            else if (m_Canvas)
            {
                //For targeting UI to world space
                m_ScreenPos = RectTransformUtility.WorldToScreenPoint(followCamera, m_Target.position + m_WorldOffset);
                // The target lives in the world, so it is projected with followCamera, while the
                // way back uses the follower canvas's camera.
                m_ScreenPos += m_ScreenOffset;

                //First we set the correct world pos
                if (RectTransformUtility.ScreenPointToWorldPointInRectangle(m_Canvas.transform as RectTransform,
                    m_ScreenPos, GetCanvasCamera(m_Canvas), out m_WorldPos))
                {
                    if (m_KeepDepth)
                    {
                        m_WorldPos.y = t_Pos.y;
                    }
                    else
                    {
                        m_WorldPos.y = m_Target.position.y + m_DepthOffset;
                    }
                    transform.position = m_WorldPos;
                }
            }
            else
            {
                //No canvas
                m_ScreenPos = followCamera.WorldToScreenPoint(m_Target.position + m_WorldOffset);
                m_ScreenPos += m_ScreenOffset;

                // The z of m_ScreenPos is the target's distance in front of the camera plus
                // m_ScreenOffset.z, so the point is placed at that depth before Y is replaced.
                m_WorldPos = followCamera.ScreenToWorldPoint(m_ScreenPos);
                if (m_KeepDepth)
                {
                    m_WorldPos.y = t_Pos.y;
                }
                else
                {
                    m_WorldPos.y = m_Target.position.y + m_DepthOffset;
                }

                transform.position = m_WorldPos;
            }
        }

        /// <summary>
        /// Runs every frame, so the target setter only makes the move take effect at once.
        /// </summary>
        private void Update()
        {
            UpdateFollow();
        }

        private Camera GetCanvasCamera(Canvas canvas)
        {
            if (!canvas)
            {
                return null;
            }

            // Overlay canvases map screen points without a camera, and RectTransformUtility takes
            // null for that case.
            switch (canvas.renderMode)
            {
                case RenderMode.ScreenSpaceOverlay:
                    return null;
                case RenderMode.ScreenSpaceCamera:
                case RenderMode.WorldSpace:
                    return canvas.worldCamera;
            }

            // Any other render mode also gets no camera.
            return null;
        }
    }
}
