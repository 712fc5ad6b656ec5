/*
 * Shows a medal's localized name and description by fading a canvas group in and out. Show fills
 * the texts from the medal id and starts a time-scale-independent fade to full alpha, and Hide
 * fades back to zero. m_State blocks repeated calls, so only a Show after a Hide, or a Hide after
 * a Show, starts a new fade.
 */
namespace Interface
{
	using Prime31.ZestKit;
	using UnityEngine;
	using UnityEngine.UI;

	public class MedalDescription : MonoBehaviour
	{
		[SerializeField]
		private CanvasGroup m_CanvasGroup;
		
		[SerializeField]
		private Image m_Background;

		[SerializeField]
		private Text m_MedalName;

		[SerializeField]
		private Text m_MedalInfo;

		[SerializeField]
		private float m_Time;

		[SerializeField]
		private EaseType m_EaseIn;

		[SerializeField]
		private EaseType m_EaseOut;

		private ITween<float> m_Tween;

		private TweenChain m_Chain;

		/// <summary>
		/// True from a Show until the next Hide.
		/// </summary>
		private bool m_State;

		public void Show(int medalId)
		{
			if (m_State == true)
			{
				return;
			}

			// Stopping the running fade first keeps two tweens from driving the same alpha at
			// once.
			if (m_Tween != null)
			{
				m_Tween.stop();
			}

			// Keys are built from the id, so medal 3 reads "MEDAL_3" and "MEDAL_INFO_3".
			m_MedalName.text = Language.Get("MEDAL_" + medalId);
			m_MedalInfo.text = Language.Get("MEDAL_INFO_" + medalId);

			m_Tween = m_CanvasGroup.ZKalphaTo(1.0f, m_Time)
				.setEaseType(m_EaseIn)
				.setIsTimeScaleIndependent();

			m_Tween.start();

			m_State = true;
		}

		public void Hide()
		{
			if (m_State == false)
			{
				return;
			}

			if (m_Tween != null)
			{
				m_Tween.stop();
			}

			m_Tween = m_CanvasGroup.ZKalphaTo(0.0f, m_Time)
				.setEaseType(m_EaseOut)
				.setCompletionHandler(Disable)
				.setIsTimeScaleIndependent();

			m_Tween.start();

			m_State = false;
		}

		private void Disable(ITween<float> tween)
		{
			
		}
	}
}
