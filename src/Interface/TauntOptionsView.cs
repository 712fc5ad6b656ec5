/*
 * Fades the taunt options canvas group in and out. It turns raycast blocking on only once the
 * fade-in completes and turns it off as soon as Hide starts, so the options take input only while
 * fully shown. m_State makes repeated Show or Hide calls do nothing.
 */
using Prime31.ZestKit;
using UnityEngine;

namespace Interface
{
	public class TauntOptionsView : MonoBehaviour
	{
		[SerializeField] private CanvasGroup	m_CanvasGroup;
		[SerializeField] private float			m_Time;

		[SerializeField] private EaseType		m_EaseIn;
		[SerializeField] private EaseType		m_EaseOut;
		
		private ITween<float>					m_Tween = null;
		private TweenChain						m_Chain = null;

		private bool							m_State = false;

		public void Show()
		{
			if( m_State ) return;

			if( m_Tween != null )
				m_Tween.stop();

			m_Tween = m_CanvasGroup.ZKalphaTo( 1f , m_Time ).setEaseType( m_EaseIn );
			
			m_Tween.setCompletionHandler( t => {
				BlockRayCast();
			});
			
			m_Tween.start();
			
			m_State = true;
		}

		void BlockRayCast()
		{
			m_CanvasGroup.blocksRaycasts = true;
		}
		
		public void Hide()
		{
			if( !m_State ) return;
			
			if( m_Tween != null )
				m_Tween.stop();
			
			m_Tween = m_CanvasGroup
				.ZKalphaTo( 0f , m_Time )
				.setEaseType( m_EaseOut )
				.setCompletionHandler( Disable );
			
			m_Tween.start();
			
			m_State = false;

			// Raycasts are dropped at once rather than after the fade, so the half-faded menu
			// stops catching clicks.
			m_CanvasGroup.blocksRaycasts = false;
		}
		
		public bool TauntMenuVisible()
		{
			return m_State;
		}
		
		private void Disable( ITween<float> tween )
		{
		}
	}
}
