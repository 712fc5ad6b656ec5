/*
 * Sets two clock hands each frame from the system clock: the hour-hand field turns 6 degrees per
 * second, so once a minute, and the minute-hand field turns 0.36 degrees per millisecond, so once
 * a second.
 */
using UnityEngine;
using DG.Tweening;

namespace Game
{
    public class ClockAnimator : MonoBehaviour
    {
        [SerializeField] private Transform m_ClockHandHour;
        [SerializeField] private Transform m_ClockHandMin;

        const float m_SecondsToDegrees = 6.0f;
        const float m_MillsecondsToDegrees = 0.36f;
  
        private void Update()
        {
            System.DateTime time = System.DateTime.Now;

            m_ClockHandHour.localRotation = Quaternion.Euler(0, 0, time.Second * m_SecondsToDegrees);

			m_ClockHandMin.localRotation = Quaternion.Euler (0, 0, time.Millisecond * m_MillsecondsToDegrees);

        }
    }
}
