/*
 * Loops a ZestKit colour tween on the attached Image toward m_Color with the set delay and ease.
 */
using UnityEngine;
using UnityEngine.UI;
using Prime31.ZestKit;

namespace Interface
{
    [RequireComponent(typeof(Image))]
    public class ImageColorTween : MonoBehaviour
    {
        [SerializeField] private float m_Rate;
        [SerializeField] private float m_Delay;
        [SerializeField] private EaseType m_Ease;
        [SerializeField] private Color m_Color;
        private Image m_Image;

        private void Awake()
        {
            m_Image = GetComponent<Image>();
        }

        // Use this for initialization
        void Start()
        {
            TweenCycle();
        }

        /// <summary>
        /// The parameter lets this method serve as the completion handler. Each finished tween
        /// starts a new one, so the ping-pong repeats for as long as tweens complete.
        /// </summary>
        private void TweenCycle(ITween<Color> tween = null)
        {
            ITween<Color> myFade = m_Image.ZKcolorTo(m_Color, m_Rate);
            myFade
                .setDelay(delay: m_Delay)
                .setEaseType(m_Ease)
                .setCompletionHandler(tweenCompleted: this.TweenCycle)
                .setLoops(LoopType.PingPong, 1);
            myFade.start();
        }
    }
}
