/*
 * Moves a projectile along a straight line from start to end over a set duration, adding a
 * parabolic lift and a random sideways bend, and tilts it along that arc. When the flight time is
 * used up, it shakes the camera once. It then keeps counting for m_Release more seconds before
 * destroying itself. Init sets the path and duration that Update follows.
 */
using UnityEngine;

namespace Game
{
    public class DropInstance : MonoBehaviour
    {
        [SerializeField] float m_Release;
        [SerializeField] float m_Height;
        [SerializeField] float m_Deviation;

        Vector3 m_Start;
        Vector3 m_End;
        float m_Duration;
        float m_Time;
        float m_DeviationAmount;

        bool m_Done;

        public void Init(Vector3 start, Vector3 end, float duration)
        {
            m_Done = false;
            m_Start = start;
            m_End = end;
            m_Duration = duration;

            transform.position = m_Start;
            transform.LookAt(m_End);

            m_DeviationAmount = Random.value;//Aleatory amount of deviation
        }
        
        void Update()
        {
            if(!m_Done && m_Time < m_Duration)
            {
                float t = (m_Time / m_Duration);
                transform.position = Vector3.Lerp(m_Start, m_End, t);

                Vector3 pos = transform.position;

                // The curve -t*t + t is zero at both ends and peaks at 0.25 when t is 0.5, so the
                // lift tops out at a quarter of m_Height mid-flight. The sideways offset follows
                // the same curve, scaled by a random 0..1 fraction of m_Deviation.
                pos.y += (-t * t + t) * m_Height;
                pos.x += (-t * t + t) * m_DeviationAmount * m_Deviation;

                transform.position = pos;

                m_Time += Time.deltaTime;

                //Rotation
                transform.rotation = Quaternion.AngleAxis(Mathf.Atan(-2f * t + 1) * Mathf.Rad2Deg, Vector3.left); //Treat as degrees
                // Atan(-2t + 1) is the slope angle of the lift curve in t: 45 degrees at launch, 0
                // at the top and -45 at the end. These rotations replace the facing set by LookAt
                // in Init.
                transform.rotation *= Quaternion.AngleAxis(Mathf.Atan(-2f * t + 1) * Mathf.Rad2Deg, Vector3.up); //Treat as degrees
                return;
            }
            
            // Reached once the flight time is used up. The flag limits the shake to a single call.
            if(!m_Done)
            {
                m_Done = true;
                GameCamera.instance.Shake();
            }

            // Example: with a duration of 1.8 and m_Release 0.5, the object stays at the end point
            // until about 2.3 seconds and is then destroyed.
            if (m_Time < m_Duration + m_Release) m_Time += Time.deltaTime;
            else Destroy(gameObject);
        }
    }
}
