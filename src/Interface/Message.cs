/*
 * Shows a text message that fades in, stays for a given time and fades out. Awake builds one
 * fade-in and one fade-out tween and keeps them for reuse. Show stops both, sets the text and
 * restarts the fade-in from the current alpha. Its completion handler calls Hide, which starts the
 * fade-out delayed by the display time. OnDisable stops both tweens and OnDestroy returns them to
 * the pool.
 */
namespace Interface
{
	using Prime31.ZestKit;
	using UnityEngine;
	using UnityEngine.UI;

	public class Message : MonoBehaviour
	{
		[SerializeField]
		private Text m_Text;

		[SerializeField]
		private float m_EaseInTime;

		[SerializeField]
		private EaseType m_EaseIn;

		[SerializeField]
		private float m_EaseOutTime;

		[SerializeField]
		private EaseType m_EaseOut;

		private bool m_Show;

		private float m_Time;

		private ITween<float> m_TweenIn;

		private ITween<float> m_TweenOut;

		private void Awake()
		{
			ResetAlpha();

			// setRecycleTween(false) keeps each tween alive after it completes, so prepareForReuse
			// can restart it for every later message.
			m_TweenIn = m_Text.ZKalphaTo(1.0f, m_EaseInTime)
				.setRecycleTween(false);

			m_TweenOut = m_Text.ZKalphaTo(0.0f, m_EaseOutTime)
				.setRecycleTween(false);
		}

		private void ResetAlpha()
		{
			Color color = m_Text.color;
			color.a = 0.0f;
			m_Text.color = color;
		}

		public void Show(string message, float time = 2.0f, float delay = 0.0f)
		{
			if (m_TweenIn != null)
			{
				m_TweenIn.stop(true);
			}

			if (m_TweenOut != null)
			{
				m_TweenOut.stop(true);
			}

			m_Text.text = message;

			// Starting from the current alpha avoids a jump when a new message interrupts a fade;
			// at alpha 0.4 the text ramps from 0.4 to 1.
			m_TweenIn.prepareForReuse(m_Text.color.a, 1.0f, m_EaseInTime);
			m_TweenIn.setDelay(delay);
			m_TweenIn.setEaseType(m_EaseIn);
			// The display time becomes the fade-out delay, so with the default of 2 the text stays
			// fully visible for 2 seconds.
			m_TweenIn.setCompletionHandler((t) => Hide(time));
			m_TweenIn.start();
		}

		private void Hide(float delay)
		{
			if (m_TweenIn != null)
			{
				m_TweenIn.stop(true);
			}

			if (m_TweenOut != null)
			{
				m_TweenOut.stop(true);
			}

			m_TweenOut.prepareForReuse(m_Text.color.a, 0.0f, m_EaseOutTime);
			m_TweenOut.setDelay(delay);
			m_TweenOut.setEaseType(m_EaseOut);
			m_TweenOut.start();
		}

		private void OnDisable()
		{
			if (m_TweenIn != null)
			{
				m_TweenIn.stop(true);
			}

			if (m_TweenOut != null)
			{
				m_TweenOut.stop(true);
			}

		}

		private void OnDestroy()
		{
			// Hands the tweens back to the pool once the message is gone for good.
			m_TweenIn.recycleSelf();
			m_TweenOut.recycleSelf();
		}
	}
}
