/*
 * Shows a label that rises from its starting anchored position to y 0 while fading to transparent
 * over a given time, then hides it. Start caches the start and end position and color, so
 * ShowFloatingText must not be called before Start has run. Calling it again while a label is
 * playing restarts the animation from the beginning.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Game
{
    public class FloatingText : MonoBehaviour
    {
        [SerializeField]
        Text m_FloatingText;

        float m_Duration;

        RectTransform m_RectTransform;
        Vector2 m_TextStartPosition;
        Vector2 m_TextEndPosition;
        Color m_TextStartColor;
        Color m_TextEndColor;
        Coroutine m_TextCoroutine;
        float m_ElapsedTime;

        void Start() {
            m_RectTransform = m_FloatingText.GetComponent<RectTransform>();
            m_TextStartPosition = m_RectTransform.anchoredPosition;
            m_TextEndPosition = new Vector2 (m_TextStartPosition.x, 0);
            m_TextStartColor = m_FloatingText.color;
            m_TextEndColor = new Color (m_TextStartColor.r, m_TextStartColor.g, m_TextStartColor.b,0);
        }

        public void ShowFloatingText (string label, float time)
        {
            // Stops the running animation so that two coroutines never drive the same text.
            StopAllCoroutines ();
            m_FloatingText.enabled = false;
            m_Duration = time;

            m_FloatingText.text = label;
            m_ElapsedTime = 0;
            m_RectTransform.anchoredPosition = m_TextStartPosition;
            m_FloatingText.color = m_TextStartColor;

            StartCoroutine (ShowText());
        }

        IEnumerator ShowText() {
            m_FloatingText.enabled = true;
            while (m_ElapsedTime < m_Duration) {
                // Progress is linear: a duration of 2 with 1 second elapsed gives t 0.5, halfway
                // up and half faded. A duration of 0 or less skips the loop and hides the text at
                // once.
                float t = m_ElapsedTime / m_Duration;
                m_RectTransform.anchoredPosition = Vector2.Lerp (m_TextStartPosition, m_TextEndPosition, t);
                m_FloatingText.color = Color.Lerp (m_TextStartColor, m_TextEndColor, t);
                m_ElapsedTime += Time.deltaTime;
                yield return null;
            }
            m_FloatingText.enabled = false;
        }
    }
}
