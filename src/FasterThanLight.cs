/*
 * Flies an object into the spot where it was placed: on Start it jumps to m_Start, then after
 * m_Delay it moves back with m_Ease while turning m_Angle degrees about its local Z axis with
 * m_RotationEase, both over m_Duration.
 */
using UnityEngine;
using Prime31.ZestKit;

public class FasterThanLight : MonoBehaviour
{

    #region Member Variables

    [SerializeField]
    private float m_Delay;

    [SerializeField]
    private float m_Duration;

    [SerializeField]
    private EaseType m_Ease;

    [SerializeField]
    private EaseType m_RotationEase;

    [SerializeField]
    private Vector3 m_Start;

    [SerializeField]
    private float m_Angle;

    private Vector3 m_Target;

    #endregion // Member Variables


    #region Private Methods

    private void Start()
    {
        // This is captured before the jump, so the scene position becomes the destination.
        m_Target = transform.position;

        transform.position = m_Start;

        transform.ZKpositionTo(m_Target, m_Duration)
            .setDelay(m_Delay)
            .setEaseType(m_Ease)
            .start();

        transform.ZKrotationTo(transform.rotation * Quaternion.Euler(Vector3.forward * m_Angle), m_Duration)
            .setDelay(m_Delay)
            .setEaseType(m_RotationEase)
            .start();
    }

    #endregion // Private Methods

}
