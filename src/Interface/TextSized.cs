/*
 * Resizes its own RectTransform so its width fits a Text's content plus margins. The target is
 * recomputed only when the string changes. Each frame the size either snaps to the target or eases
 * toward it, depending on m_Smooth. With no Text, it shrinks toward zero.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Interface
{
	public class TextSized : MonoBehaviour
	{
		[SerializeField] private Text						m_Text;
		[SerializeField] private bool						m_Width = true;
		[SerializeField] private bool						m_Height;
		[SerializeField] private float						m_WidthMargin;
		[SerializeField] private float						m_HeightMargin;
		[SerializeField] private float						m_Smooth;

		private Vector2										m_TargetSize;
		private string										m_LastText;

		private void Start()
		{
			Update();
		}

		private void Update()
		{
			RectTransform rect = null;
			rect = transform as RectTransform;

			if( m_Text )
			{
				if( m_LastText != m_Text.text )
				{
					m_TargetSize = rect.sizeDelta;

					if (m_Width)
					{
						// The margin is counted on both sides: a glyph width of 100 with
						// m_WidthMargin 8 gives 116.
						m_TargetSize.x = GetWidth(m_Text) + m_WidthMargin * 2;
					}
					
					m_LastText = m_Text.text;
				}
			}
			else
			{
				m_TargetSize = Vector2.zero;
			}

			if (m_Smooth <= 0)
				rect.sizeDelta = m_TargetSize;
			else
				rect.sizeDelta = Vector2.Lerp(rect.sizeDelta, m_TargetSize, Time.deltaTime * m_Smooth);
		}

		private float GetWidth(Text text)
		{
			float result = 0;
			string message = text.text;
			Font font = text.font;
			CharacterInfo info;

			foreach (char c in message)
			{
				if (font.GetCharacterInfo(c, out info))
					result += info.advance;
			}
			// Characters the font reports no info for add nothing. The advance sum is scaled by
			// fontSize over ascent: advances totalling 300 at fontSize 24 with ascent 48 give 150.
			result = result * (text.fontSize / (float)font.ascent);
			return result;
		}
	}
}
