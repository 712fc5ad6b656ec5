using UnityEngine;
using UnityEngine.UI;

namespace CustomTextFx
{
	/// <summary>
	/// Types its text into the Text beside it, a few characters per second, once played.
	/// </summary>
	[RequireComponent(typeof(Text))]
	public class Typewriter : MonoBehaviour
	{
		[SerializeField] float m_CharactersPerSecond = 40f;

		Text m_Text;
		string m_FullText = string.Empty;
		float m_Time;
		bool m_Playing;
		bool m_Written;

		Text label {
			get {
				if (m_Text == null)
					m_Text = GetComponent<Text>();
				return m_Text;
			}
		}

		/// <summary>
		/// Holds the text and clears the label until PlayTextAnimation types it.
		/// </summary>
		public void SetTypeWriterText(string text)
		{
			m_FullText = text;
			m_Playing = false;
			m_Written = false;
			label.text = string.Empty;
		}

		public void PlayTextAnimation()
		{
			m_Time = 0f;
			m_Playing = true;
			m_Written = false;
			label.text = string.Empty;
		}

		public void ForceFinish()
		{
			m_Playing = false;
			m_Written = true;
			label.text = m_FullText;
		}

		/// <summary>
		/// True once the current text is fully shown, typed out or forced.
		/// </summary>
		public bool FinishWriting()
		{
			return m_Written;
		}

		void Update()
		{
			if (!m_Playing)
				return;
			m_Time += Time.deltaTime;
			int shown = Mathf.Min(m_FullText.Length, (int)(m_Time * m_CharactersPerSecond));
			label.text = m_FullText.Substring(0, shown);
			if (shown == m_FullText.Length) {
				m_Playing = false;
				m_Written = true;
			}
		}
	}
}
