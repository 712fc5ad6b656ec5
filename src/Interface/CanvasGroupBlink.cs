/*
 * Makes a CanvasGroup blink without end. Each cycle snaps alpha to its start value, waits m_Delay,
 * fades to the opposite value over m_Rate and ping-pongs back. Its completion handler then starts
 * the next cycle. m_Invert swaps the start and end values.
 */
using UnityEngine;

using Prime31.ZestKit;

namespace Interface
{
	[ RequireComponent(typeof( CanvasGroup)) ]
	public class CanvasGroupBlink : MonoBehaviour
	{
		[SerializeField] private float  m_Rate;
		[SerializeField] private float  m_Delay;
		[SerializeField] private EaseType    m_Ease;

		private CanvasGroup             m_CanvasGroup;
		[SerializeField] private bool m_Invert;
		
		// Use this for initialization
		void Awake () 
		{
			m_CanvasGroup = GetComponent<CanvasGroup>();
			m_CanvasGroup.alpha = 1.0f;
		}
		
		void Start () 
		{
			TweenCycle(null);
		}
		
		private void TweenCycle( ITween<float> tween )
		{
			m_CanvasGroup.alpha = (m_Invert) ? 0.0f : 1.0f;
			ITween<float> t = m_CanvasGroup.ZKalphaTo( (m_Invert) ? 1.0f : 0.0f, m_Rate ).setDelay( m_Delay ).setEaseType( m_Ease ).setCompletionHandler( TweenCycle ).setLoops( LoopType.PingPong, 1, 0.0f );
			t.start(); 
		}
	}
}
