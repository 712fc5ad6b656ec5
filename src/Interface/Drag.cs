/*
 * Lets a UI element be pressed and dragged inside m_DragArea, and returns it to its resting point
 * on release. The pointer and drag handlers only compute m_Target, a world position, and
 * LateUpdate eases the element toward it, so all movement is smoothed. Every handler does nothing
 * until CanDrag(true) is called, which also makes the canvas group interactable. Press data such
 * as the drag delta, grab pivot and tap offset are exposed for other code to read.
 */
using Core;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Interface
{
    [RequireComponent(typeof(CanvasGroup))]
    public class Drag : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerDownHandler, IPointerUpHandler
    {
        [SerializeField] RectTransform m_DragArea;

        /// <summary>
        /// Easing rate used in LateUpdate; larger values follow the target more tightly.
        /// </summary>
        [SerializeField] float m_Smooth;

        /// <summary>
        /// Vertical shift in pixels that lifts the element above the pointer while it is held.
        /// </summary>
        [SerializeField] Distance m_TapOffset;

        RectTransform m_RectTransform;

        CanvasGroup m_CanvasGroup;

        /// <summary>
        /// Screen-space vector from the element's position to the pointer at press time, minus the
        /// tap offset, kept so the grab point stays fixed during the drag.
        /// </summary>
        Vector2 m_Offset;

        /// <summary>
        /// Resting position the element returns to on pointer up or drag end.
        /// </summary>
        Vector3 m_Start;

        Vector3 m_Target;

        Vector2 m_Delta;

        Vector3 m_GrabPivot;

        Vector3 m_WorldTapOffset;

        bool m_CanDrag;

        public CanvasGroup canvasGroup
        {
            get
            {
                return m_CanvasGroup;
            }
        }

        public Vector3 target
        {
            get
            {
                return m_Target;
            }
        }

        public Vector2 delta
        {
            get
            {
                return m_Delta;
            }
        }

        public Vector3 grabPivot
        {
            get
            {
                return m_GrabPivot;
            }
        }

        public Vector3 worldTapOffset
        {
            get
            {
                return m_WorldTapOffset;
            }
        }

        void Awake()
        {
            m_RectTransform = transform as RectTransform;
            m_CanvasGroup = GetComponent<CanvasGroup>();
        }

        void Start()
        {
            m_Target = m_RectTransform.position;
            m_Start = m_RectTransform.position;
        }

        void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
        {
            if (!m_CanDrag)
            {
                return;
            }

            m_Delta = eventData.position - eventData.pressPosition;

            // With the pointer at (500, 300), the element at (480, 290) on screen and a 40 pixel
            // tap offset, the offset becomes (20, -30), so the target lands at (480, 330), 40
            // pixels above the element's rest.
            m_Offset = eventData.position - RectTransformUtility.WorldToScreenPoint(eventData.pressEventCamera, m_RectTransform.position);
            m_Offset.y -= m_TapOffset.pixels;

            // The current target is the rest point here, because Start and every release reset
            // m_Target to m_Start.
            m_Start = m_Target;

            Vector2 localPos;

            if (RectTransformUtility.ScreenPointToLocalPointInRectangle(m_DragArea, eventData.position - m_Offset, eventData.pressEventCamera, out localPos))
            {
                m_Target = m_DragArea.TransformPoint(localPos);
            }

            // World vector between the tap point and the point m_TapOffset pixels above it in
            // drag-area space; it stays zero when the first projection fails.
            m_WorldTapOffset = Vector3.zero;


            if (RectTransformUtility.ScreenPointToLocalPointInRectangle(m_DragArea, eventData.position, eventData.pressEventCamera, out localPos))
            {
                m_WorldTapOffset = m_DragArea.TransformPoint(localPos);
            }

            if (RectTransformUtility.ScreenPointToLocalPointInRectangle(m_DragArea, eventData.position + Vector2.up * m_TapOffset.pixels, eventData.pressEventCamera, out localPos))
            {
                m_WorldTapOffset -= m_DragArea.TransformPoint(localPos);
            }


            if (RectTransformUtility.ScreenPointToLocalPointInRectangle(m_RectTransform, eventData.position, eventData.pressEventCamera, out localPos))
            {
                // Converts the local tap point to a normalised pivot: size (200, 100), pivot (0.5,
                // 0.5) and local point (50, -25) give (0.75, 0.25).
                Vector2 size = m_RectTransform.sizeDelta;
                Vector2 pivot = localPos;

                pivot.x /= size.x;

                pivot.y /= size.y;

                pivot += m_RectTransform.pivot;

                m_GrabPivot = pivot;
            }
   
        }

        void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
        {
            if (!m_CanDrag)
            {
                return;
            }

            // Releasing without a drag sends the element back and clears the press data.
            m_Target = m_Start;
            m_Delta = Vector2.zero;
            m_GrabPivot = m_RectTransform.pivot;
            m_WorldTapOffset = Vector3.zero;

        }

        void IBeginDragHandler.OnBeginDrag(PointerEventData eventData)
        {
            if (!m_CanDrag)
            {
                return;
            }

            if (canvasGroup.interactable)
            {
                OnBeginDrag(eventData);
                // Turns off raycast blocking so objects under the dragged element still receive
                // pointer events; OnEndDrag turns it back on.
                m_CanvasGroup.blocksRaycasts = false;
            }

        }

        void IDragHandler.OnDrag(PointerEventData eventData)
        {
            if (!m_CanDrag)
            {
                return;
            }

            OnDrag(eventData);
        }

        void IEndDragHandler.OnEndDrag(PointerEventData eventData)
        {
            if (!m_CanDrag)
            {
                return;
            }

            OnEndDrag(eventData);

            m_CanvasGroup.blocksRaycasts = true;
        }

        void OnBeginDrag(PointerEventData eventData)
        {
            m_Delta = eventData.position - eventData.pressPosition;
            // Moves the element to the end of its parent so it draws above its siblings.
            m_RectTransform.SetAsLastSibling();
        }

        void OnDrag(PointerEventData eventData)
        {
            m_Delta = eventData.position - eventData.pressPosition;

            Vector2 localPos;

            if (RectTransformUtility.ScreenPointToLocalPointInRectangle(m_DragArea, eventData.position - m_Offset, eventData.pressEventCamera, out localPos))
            {
                m_Target = m_DragArea.TransformPoint(localPos);
            }
        }

        void OnEndDrag(PointerEventData eventData)
        {
            m_Delta = Vector2.zero;
            // Unlike pointer up, this snaps the position back at once instead of easing.
            m_RectTransform.position = m_Target = m_Start;
        }

        void LateUpdate()
        {
            // Lerp clamps its factor at 1; at 60 frames per second with m_Smooth 10, each frame
            // covers about a sixth of the remaining distance.
            m_RectTransform.position = Vector3.Lerp(m_RectTransform.position, m_Target, Time.deltaTime * m_Smooth);
        }

        public void CanDrag(bool value)
        {
            // Interactable is kept in step with the flag because OnBeginDrag also requires it.
            m_CanvasGroup.interactable = value;
            m_CanDrag = value;
        }

        public bool CanDrag()
        {
            // Reports draggable only while the game manager allows user interaction; the handlers
            // above check m_CanDrag alone.
            if (PunSingleton<Game.GameManager>.instance.userInteraction)
            {
                return m_CanDrag;
            }

            return false;
        }
    }
}
