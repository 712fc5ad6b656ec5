/*
 * Blinks a UI graphic by flipping its enabled flag on a repeating timer. StartBlinking schedules
 * ToggleState after m_startDelay and then every m_Interval seconds; StopBlinking cancels the timer
 * and sets a final visibility.
 */
using UnityEngine;
using UnityEngine.UI;
using Game;

namespace Interface
{
    public class BlinkImage : MonoBehaviour
    {
        [SerializeField] private MaskableGraphic m_ImageToToggle;
        [SerializeField] private float m_Interval = 1f;
        [SerializeField] private float m_startDelay = 0.5f;
        [SerializeField] private bool m_CurrentState = true;
        [SerializeField] private bool m_DefaultState = true;
        private bool isBlinking;

        void Start()
        {
            m_ImageToToggle.enabled = m_DefaultState;
        }

        public void StartBlinking()
        {
            if (m_ImageToToggle != null)
            {
                isBlinking = true;
                InvokeRepeating("ToggleState", m_startDelay, m_Interval);
            }
        }

        public void StopBlinking(bool visibility = false)
        {
            // CancelInvoke with no argument cancels every pending Invoke on this component, not
            // just ToggleState.
            CancelInvoke();
            isBlinking = false;
            m_ImageToToggle.enabled = visibility;
        }

        public void ToggleState()
        {
            m_ImageToToggle.enabled = !m_ImageToToggle.enabled;
        }
    }
}
