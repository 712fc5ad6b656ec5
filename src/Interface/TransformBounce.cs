/*
 * Runs three independent, endless ping-pong tweens on position, rotation and scale. Each one
 * restarts itself from its completion handler, using the shared delay and duration but its own
 * easing.
 */
using Prime31.ZestKit;
using UnityEngine;

namespace Interface
{
	public class TransformBounce : MonoBehaviour
	{
		[SerializeField] private float		m_Rate;
		[SerializeField] private float		m_Delay;
		[SerializeField] private EaseType	m_EasePosition = EaseType.Linear;
		[SerializeField] private EaseType	m_EaseRotation = EaseType.Linear;
		[SerializeField] private EaseType	m_EaseScale = EaseType.Linear;

		[SerializeField] private Vector3	m_Position = Vector3.zero;
		[SerializeField] private Vector3	m_Rotation = Vector3.zero;
		[SerializeField] private Vector3	m_Scale = Vector3.one;

		private void Start()
		{
			TweenPositionCycle(null);
			TweenRotationCycle(null);
			TweenScaleCycle(null);
		}

		private void TweenPositionCycle(ITween<Vector3> tween)
		{
			RectTransform rect = null;
			rect = transform as RectTransform;
			// A RectTransform moves by anchored position; any other transform moves in world
			// space. The offset is added to the current value at each restart. For example,
			// (0,10,0) rises 10 and comes back.
			ITween<Vector3> tw =
				rect					
					? rect.ZKanchoredPosition3DTo(rect.anchoredPosition3D + m_Position, m_Rate)
					: transform.ZKpositionTo(transform.position + m_Position, m_Rate);
			tw.setDelay(m_Delay)
				.setEaseType(m_EasePosition)
				.setCompletionHandler(TweenPositionCycle)
				.setLoops(LoopType.PingPong, 1);
			tw.start();
		}

		private void TweenRotationCycle(ITween<Quaternion> tween)
		{
			RectTransform rect = null;
			rect = transform as RectTransform;
			ITween<Quaternion> tw =
				transform.ZKlocalRotationTo(transform.localRotation* Quaternion.Euler(m_Rotation), m_Rate);
			tw.setDelay(m_Delay)
				.setEaseType(m_EaseRotation)
				.setCompletionHandler(TweenRotationCycle)
				.setLoops(LoopType.PingPong, 1);
			tw.start();
		}

		private void TweenScaleCycle(ITween<Vector3> tween)
		{
			RectTransform rect = null;
			rect = transform as RectTransform;
			ITween<Vector3> tw =
				transform.ZKlocalScaleTo(Vector3.Scale(transform.localScale, m_Scale), m_Rate);
			tw.setDelay(m_Delay)
				.setEaseType(m_EaseScale)
				.setCompletionHandler(TweenScaleCycle)
				.setLoops(LoopType.PingPong, 1);
			tw.start();
		}
	}
}
