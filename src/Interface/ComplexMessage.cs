/*
 * Fades a message panel in through its CanvasGroup and, unless told to stay, fades it out again
 * after a hold time. Two ZestKit alpha tweens are made once in Awake and reused on every call.
 * Show and Hide stop both tweens before starting the one they need, and each new fade starts from
 * the group's current alpha. OnDisable stops the tweens and OnDestroy returns them to the pool.
 */
using UnityEngine;
using UnityEngine.UI;
using Prime31.ZestKit;

namespace Interface{
    public class ComplexMessage : MonoBehaviour{
    
        [SerializeField]
		private CanvasGroup m_Group;
        
        [SerializeField]
		private float m_EaseInTime;
		[SerializeField]
		private EaseType m_EaseIn;
        
        [SerializeField]
		private float m_EaseOutTime;
		[SerializeField]
		private EaseType m_EaseOut;

        // Visibility control
        private bool m_Show;
        
        // Time
		private float m_Time;

		private ITween<float> m_TweenIn;
		private ITween<float> m_TweenOut;
        
		void Awake(){
			// Opacity is zero at the beginning
			ResetAlpha();

			// Create tweens
			m_TweenIn = m_Group.ZKalphaTo(1, m_EaseInTime).setRecycleTween(false);
			// Marking the tweens as not recycled keeps them valid after they finish, so
			// prepareForReuse can restart them.
			m_TweenOut = m_Group.ZKalphaTo(0, m_EaseOutTime).setRecycleTween(false);
		}
        
        void ResetAlpha(){
			m_Group.alpha = 0;
		}

		/// <summary>
		/// Fades in after delay, then holds for time seconds, because Hide takes time as its own
		/// delay, and then fades out.
		/// </summary>
		public void Show(float time, float delay, bool alwaysVisible = false){
		
			// Remove any tween, if any
			if(m_TweenIn != null){
				m_TweenIn.stop(true, false);
			}
			if(m_TweenOut != null){
				m_TweenOut.stop(true, false);
			}

			// Init tweens
			m_TweenIn.prepareForReuse(m_Group.alpha, 1, m_EaseInTime);
			m_TweenIn.setDelay(delay);
			m_TweenIn.setEaseType(m_EaseIn);

            // With alwaysVisible the panel stays shown after the fade-in ends.
            if(!alwaysVisible){
                m_TweenIn.setCompletionHandler(t => {
                    Hide(time);
                });
            }
			m_TweenIn.start();
		}

        /// <summary>
        /// Uses a 2-second hold with no start delay.
        /// </summary>
        public void Show(bool alwaysVisible = false){
            Show(2.0f, 0.0f, alwaysVisible);
        }

		void Hide(float delay){

			// There can't be any tween
			if(m_TweenIn != null){
				m_TweenIn.stop(true, false);
			}
			if(m_TweenOut != null){
				m_TweenOut.stop(true, false);
			}

			m_TweenOut.prepareForReuse(m_Group.alpha, 0, m_EaseOutTime);
			m_TweenOut.setDelay(delay);
			m_TweenOut.setEaseType(m_EaseOut);

			m_TweenOut.start();
		}

        // Stop tweens
        void OnDisable(){
        
            // Remove any tween, if any
			if(m_TweenIn != null){
				m_TweenIn.stop(true, false);
			}
			if(m_TweenOut != null){
				m_TweenOut.stop(true, false);
			}

        }

        // Remove tween data
        void OnDestroy(){
            // Returns both tweens to ZestKit's pool, since they were kept out of it when created.
            m_TweenIn.recycleSelf();
            m_TweenOut.recycleSelf();
        }        
    }
}
