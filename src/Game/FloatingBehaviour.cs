/*
 * Gives an object idle motion. In normal mode it spins around its up axis and bobs around the
 * height it started at. In top mode it stops both and turns smoothly to face a fixed direction.
 * ChangeMode switches modes, and noTop can veto top mode.
 */
using UnityEngine;

namespace Game
{
    public class FloatingBehaviour : MonoBehaviour
    {
        [SerializeField]
        bool m_AllowRotation;
        [SerializeField]
        bool m_Floating;
        [SerializeField]
        bool m_Horizontal;
        [SerializeField]
        float m_FloatStrength = 1;
        [SerializeField]
        float m_RotationSpeed = 20;

        bool m_Top;
        bool m_NoTop;
        float m_OriginalY;
        float m_TopRotationSmooth = 10;

        public bool noTop
        {
            get { return m_NoTop; }
            set { m_NoTop = value; }
        }

        void Start()
        {
            m_OriginalY = transform.position.y;
        }

        void Update()
        {
            if (m_Top)
            {
                if (m_AllowRotation)
                {
                    // The slerp factor is 10 * deltaTime, so at 100 frames per second about a
                    // tenth of the remaining angle closes each frame. The target is left or
                    // forward projected onto the plane perpendicular to the object's up.
                    transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(Vector3.ProjectOnPlane(m_Horizontal ? Vector3.left : Vector3.forward, transform.up)), m_TopRotationSmooth * Time.deltaTime);
                }
            }
            else
            {
                if (m_AllowRotation)
                {
                    transform.Rotate(0, m_RotationSpeed * Time.deltaTime, 0);
                }
                if (m_Floating)
                {
                    // Height is the original Y plus sin(time) times the strength: with strength 1
                    // it swings one unit below and above the start about every 6.28 seconds; x and
                    // z are kept.
                    transform.position = new Vector3(transform.position.x, m_OriginalY + (Mathf.Sin(Time.time) * m_FloatStrength), transform.position.z);
                }
            }
        }

        /// <summary>
        /// Setting noTop alone does not leave top mode; the veto takes effect the next time
        /// ChangeMode is called.
        /// </summary>
        public void ChangeMode(bool top = false)
        {
            if(m_NoTop)
            {
                m_Top = false;
            }
            else
            {
                m_Top = top;
            }
        }
    }
}
