/*
 * Fades a crate info panel in and out by tweening a canvas group's alpha, and fills its two labels
 * with localized text each time it is shown. A boolean records the last requested state, so a
 * repeated Show or Hide is ignored. Each call stops any fade still running before starting its
 * own, so two tweens never drive the alpha at once.
 */
using Game;
using UnityEngine;
using UnityEngine.UI;
using Prime31.ZestKit;
using UnityEngine.Serialization;

namespace Interface
{
    public class CrateBoxDescription : MonoBehaviour
    {
        [SerializeField]
        CanvasGroup m_CanvasGroup;
        [SerializeField]
        Image m_Background;
        [SerializeField]
        Text m_LblCrateTitle;
        [SerializeField]
        Text m_LblCrateInfo;

        [SerializeField]
        float m_Time;

        [SerializeField]
        EaseType m_EaseIn;
        [SerializeField]
        EaseType m_EaseOut;

        ITween<float> m_Tween;
        TweenChain m_Chain;

        /// <summary>
        /// True after Show and false after Hide; it is set when the tween starts, not when the
        /// tween finishes.
        /// </summary>
        bool m_State;

        public void Show()
        {
            if (m_State)
            {
                return;
            }

            // If this crate box is currently being animated, stop
            if (m_Tween != null)
                m_Tween.stop();

            m_LblCrateTitle.text = Language.Get("CRATE");
            m_LblCrateInfo.text = Language.Get("CRATE_INFO");

            // Time-scale independent, so the fade still plays while the game's time scale is zero.
            m_Tween = m_CanvasGroup.ZKalphaTo(1.0f, m_Time).setEaseType(m_EaseIn).setIsTimeScaleIndependent();
            m_Tween.start();

            m_State = true;
        }

        public void Hide()
        {
            if (!m_State)
            {
                return;
            }

            // If this crate box is currently being animated, stop
            if (m_Tween != null)
                m_Tween.stop();

            // The fade-out also registers Disable as its completion handler, which receives the
            // finished tween.
            m_Tween = m_CanvasGroup.ZKalphaTo(0.0f, m_Time).setEaseType(m_EaseOut).setCompletionHandler(Disable).setIsTimeScaleIndependent();
            m_Tween.start();

            m_State = false;
        }

        void Disable(ITween<float> tween)
        {
        }
    }

}
