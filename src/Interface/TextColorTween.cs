/*
 * Pulses the Text on this object toward m_Color and back, forever. Each ping-pong tween's
 * completion handler starts the next one, so the cycle that Start begins never stops.
 */
using Prime31.ZestKit;
using UnityEngine;
using UnityEngine.UI;

namespace Interface
{
	public class TextColorTween : MonoBehaviour
	{
		[SerializeField] private float		m_Rate;
		[SerializeField] private float		m_Delay;
		[SerializeField] private EaseType	m_Ease = EaseType.Linear;
		[SerializeField] private Color		m_Color;

		private Text m_Text;

		private void Awake()
		{
			m_Text = GetComponent<Text>();
		}

		private void Start()
		{
			TweenCycle(null);
		}

		private void TweenCycle(ITween<Color> tween)
		{
			// Each pass waits m_Delay before it moves.
			ITween<Color> tw = m_Text.ZKcolorTo(m_Color, m_Rate);
			tw.setDelay(m_Delay)
				.setEaseType(m_Ease)
				.setCompletionHandler(TweenCycle)
				.setLoops(LoopType.PingPong, 1);
			tw.start();
		}
	}
}
