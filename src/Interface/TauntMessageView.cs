/*
 * Fades a canvas group in to show a taunt line with an optional portrait, then fades it back out
 * once a set time has passed. m_State blocks repeated Show or Hide calls while already in that
 * state. Each call stops the running fade before it starts its own.
 */
using Core;
using Prime31.ZestKit;
using UnityEngine;
using UnityEngine.UI;

namespace Interface
{
	public class TauntMessageView : MonoBehaviour
	{
		[SerializeField] private CanvasGroup	m_CanvasGroup;
		[SerializeField] private float			m_Time;

		[SerializeField] private EaseType		m_EaseIn;
		[SerializeField] private EaseType		m_EaseOut;

		[SerializeField] private Text			m_TauntMessage;

		[Header("Character portrait")]
		[SerializeField] private Image			m_Portrait;

		private ITween<float>					m_Tween = null;
		private TweenChain						m_Chain = null;

		private bool							m_State = false;

		public void Show( string textToShow , float showDelay , float duration, Sprite photo = null )
		{
			// A second Show while the message is visible is ignored, so the first text and
			// portrait stay until Hide runs.
			if( m_State ) return;

			if( m_Tween != null )
				m_Tween.stop();

			m_TauntMessage.text = textToShow;
			if(photo != null)
			{
				m_Portrait.gameObject.SetActive(true);
				m_Portrait.sprite = photo;
			}
			else
			{
				m_Portrait.gameObject.SetActive(false);
			}
			m_Tween = m_CanvasGroup.ZKalphaTo( 1f , m_Time )
				.setDelay( showDelay )
				.setCompletionHandler( t => {
					// Hide is scheduled only when the fade-in ends. With showDelay 0.5, m_Time 0.3
					// and duration 2, the fade-out starts about 2.8 seconds after Show.
					Invoke( "Hide" , duration );
				})
				.setEaseType( m_EaseIn );

			m_Tween.start();

			m_State = true;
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
