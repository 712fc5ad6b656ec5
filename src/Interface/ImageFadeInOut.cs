/*
 * Fades the attached Image between clear and white by linear interpolation over time, inside
 * coroutines that callers can yield on.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace Interface
{
    public class ImageFadeInOut : MonoBehaviour
    {
        private Image m_Image;

        void Awake()
        {
            m_Image = GetComponent<Image>();
        }

        public void ResetFader()
        {
            m_Image.color = Color.clear;
        }

        public IEnumerator FadeIn(float speed)
        {
            // FadeIn goes from white to clear, so the image disappears, and FadeOut goes from
            // clear to white.
            yield return StartCoroutine(Fade(m_Image, speed, Color.white, Color.clear));
        }

        public IEnumerator FadeOut(float speed)
        {
            yield return StartCoroutine(Fade(m_Image, speed, Color.clear, Color.white));
        }

        IEnumerator Fade(Image mat, float duration, Color startColor, Color endColor)
        {
            float start = Time.time;
            float elapsed = 0.0f;

            // A duration of zero or less skips the loop and leaves the colour unchanged. Otherwise
            // elapsed is updated before the lerp, so the last pass clamps to 1 and sets exactly
            // endColor.
            while (elapsed < duration)
            {
                elapsed = Time.time - start;
                float normalisedTime = Mathf.Clamp(elapsed / duration, 0.0f, 1.0f);
                mat.color = Color.Lerp(startColor, endColor, normalisedTime);
                yield return null;
            }
        }
    }
}
