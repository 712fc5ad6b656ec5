/*
 * Tilts the object away from its starting rotation using device acceleration, with y driving pitch
 * and x driving roll, each scaled by m_TiltAngle. Each frame it eases toward that target at a rate
 * set by m_Speed.
 */
using UnityEngine;

namespace Game
{
public class TiltBehaviour : MonoBehaviour {

    [SerializeField]
    float m_TiltAngle;

    [SerializeField]
    float m_Speed;

    Quaternion m_Original;
    Quaternion m_Target;

	void Start () {
        m_Original = transform.rotation;
	}
	
	void Update () {
        float pitch = Input.acceleration.y * m_TiltAngle;
        float roll = Input.acceleration.x * m_TiltAngle;
        m_Target = m_Original * Quaternion.Euler(pitch, 0, roll);
        transform.rotation = Quaternion.Slerp(transform.rotation, m_Target, Time.deltaTime * m_Speed);
	}
}
}
