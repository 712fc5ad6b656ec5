/*
 * Shows a tooltip with a title and description. On Show it fades the panel to full alpha and a
 * dimming background to half alpha together, and Hide reverses both. The fades ignore time scale,
 * so they still play while Time.timeScale is zero. While the tooltip is shown, the blocking button
 * and the dim background take input. m_State makes repeated Show or Hide calls do nothing.
 */
using Prime31.ZestKit;
using UnityEngine;
using UnityEngine.UI;

namespace Interface
{
	public class ToolTipBoxDescription : MonoBehaviour
	{
		[SerializeField] private CanvasGroup	m_CanvasGroup;
		[SerializeField] private Image			m_Background;
		[SerializeField] private Image			m_DisableBackground;
		
		[SerializeField] private Text			m_LblToolTipTitle;
		[SerializeField] private Text			m_LblToolTipInfo;
		
		[SerializeField] private float			m_Time;
		
		[SerializeField] private EaseType		m_EaseIn;
		[SerializeField] private EaseType		m_EaseOut;
		
		[SerializeField] private Button			m_BlockingRayCast;
		
		private ITween<float>					m_Tween = null;
		private ITween<float>					m_Tween2 = null;
		private TweenChain						m_Chain = null;
		
		private bool							m_State = false;
		
		public void Show( string title ,string description, bool descriptionTranslated = false)
		{
			if( m_State ) return;
			
			if( m_Tween != null )
				m_Tween.stop();
			
			if( m_Tween2 != null )
				m_Tween2.stop();

			m_BlockingRayCast.interactable = true;
			m_DisableBackground.raycastTarget = true;
			
			// The title always goes through Language.Get. The description goes through it only
			// when descriptionTranslated is false, so callers pass already-localized text together
			// with true.
			m_LblToolTipTitle.text = Language.Get(title);

			if(!descriptionTranslated)
			{
				m_LblToolTipInfo.text = Language.Get(description);
			}
			else
			{
				m_LblToolTipInfo.text = description;
			}

			m_Tween = m_CanvasGroup.ZKalphaTo( 1f , m_Time )
				.setEaseType( m_EaseIn ).setIsTimeScaleIndependent();
			
			m_Tween.start();

			m_Tween2 = m_DisableBackground.ZKalphaTo( 0.5f , m_Time )
				.setEaseType( m_EaseIn ).setIsTimeScaleIndependent();
			
			m_Tween2.start();
			
			m_State = true;
		}
		
		public void Hide()
		{
			if( !m_State ) return;
			
			if( m_Tween != null )
				m_Tween.stop();

			if( m_Tween2 != null )
				m_Tween2.stop();
			
			m_Tween = m_CanvasGroup
				.ZKalphaTo( 0f , m_Time )
				.setEaseType( m_EaseOut )
				.setCompletionHandler( Disable )
					.setIsTimeScaleIndependent();
			
			m_Tween.start();
			
			m_Tween2 = m_DisableBackground
				.ZKalphaTo( 0f , m_Time )
				.setEaseType( m_EaseIn ).setIsTimeScaleIndependent();
			
			m_Tween2.start();
			
			m_State = false;

			// Input blocking is dropped as soon as Hide starts, not when the fade ends, so clicks
			// reach whatever lies under the fading tooltip.
			m_BlockingRayCast.interactable = false;
			m_DisableBackground.raycastTarget = false;
		}
		
		private void Disable( ITween<float> tween )
		{
		}
	}
}
