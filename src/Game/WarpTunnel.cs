/*
 * Rotates the object around y at a speed that drifts toward a random target between minus and plus
 * m_MaxRotationSpeed. Start begins a chain in which each change of target schedules the next
 * through FxTime, with an integer delay from 1 to 4.
 */
using UnityEngine;

namespace Game
{
public class WarpTunnel : MonoBehaviour {

    [SerializeField]
    float m_MaxRotationSpeed;

    [SerializeField]
    float m_AdaptationFactor;

    float m_Speed;
    float m_NewSpeed;

	void Start () {
        m_Speed = 0;
        OnDirectionChange();
	}

    void OnDirectionChange()
    {
        m_NewSpeed = Random.Range(-m_MaxRotationSpeed, m_MaxRotationSpeed);
        FxTime.time.AddTimer(Random.Range(1, 5), 1, OnDirectionChange);
    }
	
	void Update () {
        m_Speed = Mathf.Lerp(m_Speed, m_NewSpeed, Time.deltaTime * m_AdaptationFactor);
        // Each frame turns part of the way, scaled by deltaTime, toward m_Speed degrees beyond the
        // current rotation.
        transform.rotation = Quaternion.Lerp(transform.rotation, transform.rotation * Quaternion.Euler(0, m_Speed, 0), Time.deltaTime);
	}
}
}
