/*
 * Plays a repeating hint animation for one of several hand images. Show picks the hand and fades a
 * CanvasGroup in. If the position is static, the hand then fades out; otherwise it slides from its
 * start point to its end point and then fades out. After the fade-out, Appear snaps the hand back
 * and fades it in again, so completion handlers keep the cycle going. The alpha tweens are built
 * once in Awake and reused through prepareForReuse, while Show rebuilds the position tween. The
 * transform, final and init arrays are all indexed by the same hand id.
 */
using UnityEngine;
using Core;
using Data;
using Prime31.ZestKit;

namespace Game
{
	public class HandAnimator : MonoBehaviour 
	{
		[SerializeField] private CanvasGroup m_Group;
		[SerializeField] private float m_EaseInTime;
		[SerializeField] private float m_EaseOutTime;
		[SerializeField] private float m_EasePosTime;
        
		[Header("Delay")]
		[SerializeField] private float m_EaseInDelay;
		[SerializeField] private float m_EaseOutDelay;
		[SerializeField] private float m_EasePosDelay;
        
		[Header("EaseType")]
		[SerializeField] private EaseType m_EaseIn;
		[SerializeField] private EaseType m_EaseOut;
		[SerializeField] private EaseType m_EasePosition;
        
		[Header("Hands Transforms")]
		[SerializeField] private Transform[] m_HandsTransforms;
        
		[Header("Hands Final Pos")]
		[SerializeField] private Transform[] m_HandsFinalTransforms;
        
		[Header("Hands Init Pos")]
		[SerializeField] private Transform[] m_HandsInitTransforms;

		private ITween<float> m_TweenIn;
		private ITween<float> m_TweenOut;
		private ITween<Vector3> m_TweenPos;

		/// <summary>
		/// When true, the hand never slides: each fade-in goes straight to Hide, and the cycle is
		/// only fade in and fade out.
		/// </summary>
		private bool m_StaticPos;

		/// <summary>
		/// Index shared by m_HandsTransforms, m_HandsFinalTransforms and m_HandsInitTransforms.
		/// </summary>
		private int m_SelectedHand;

		void Awake()
		{
			ResetAlpha();
			// These are created once with recycling disabled so the same instances can be prepared
			// and restarted in Show, Hide and Appear.
			m_TweenIn = m_Group.ZKalphaTo(1.0f, m_EaseInTime).setRecycleTween(false);
			m_TweenOut = m_Group.ZKalphaTo(0.0f, m_EaseOutTime).setRecycleTween(false);
		}

		void ResetAlpha ()
		{
			m_Group.alpha = 0.0f;
		}

		void ActiveHand (int handId)
		{
			int length = m_HandsTransforms.Length;
			for (int i = 0;	i < length; i++)
			{
				// Only the chosen hand stays active, and an id outside the array range disables
				// every hand.
				m_HandsTransforms[i].gameObject.SetActive(i == handId);
			}

		}

		public void Show (int handId, bool staticPos = false)
		{
			if (m_TweenIn != null)
			{
				m_TweenIn.stop(true);
			}

			if (m_TweenOut != null)
			{
				m_TweenOut.stop(true);
			}

			if (m_TweenPos != null)
			{
				m_TweenPos.stop(true);
			}

			m_SelectedHand = handId;
			m_StaticPos = staticPos;

			ActiveHand(m_SelectedHand);
			// A fresh position tween is created for the selected hand but not started here;
			// TweenPosition prepares and starts it after the fade-in.
			m_TweenPos = m_HandsTransforms[m_SelectedHand].ZKpositionTo(m_HandsFinalTransforms[m_SelectedHand].position, m_EasePosTime).setRecycleTween(false);

			// The fade starts from the current alpha rather than 0, so an interrupted fade
			// continues without a visible jump.
			m_TweenIn.prepareForReuse(m_Group.alpha, 1.0f, m_EaseInTime);
			m_TweenIn.setDelay (m_EaseInDelay);
			m_TweenIn.setEaseType(m_EaseIn);
			m_TweenIn.setCompletionHandler((t) =>
			{
				if (m_StaticPos)
				{
					Hide ();
				}
				else
				{
					TweenPosition ();
				}
			});
			m_TweenIn.start();
		}

		void TweenPosition () 
		{
			if (m_TweenIn != null)
			{
				m_TweenIn.stop(true);
			}

			if (m_TweenOut != null)
			{
				m_TweenOut.stop(true);
			}

			if (m_TweenPos != null)
			{
				m_TweenPos.stop(true);
			}

			// Each slide restarts from the init point, wherever the hand currently is.
			m_TweenPos.prepareForReuse(m_HandsInitTransforms[m_SelectedHand].position, m_HandsFinalTransforms[m_SelectedHand].position, m_EasePosTime);
			m_TweenPos.setDelay(m_EasePosDelay);
			m_TweenPos.setEaseType(m_EasePosition);
			
			m_TweenPos.setCompletionHandler((t) =>
			{
				Hide ();
			});

			m_TweenPos.start();
		}

		void Hide () 
		{
			if (m_TweenIn != null)
			{
				m_TweenIn.stop(true);
			}

			if (m_TweenOut != null)
			{
				m_TweenOut.stop(true);
			}

			if (m_TweenPos != null)
			{
				m_TweenPos.stop(true);
			}

			m_TweenOut.prepareForReuse (m_Group.alpha, 0.0f, m_EaseOutTime);
			m_TweenOut.setDelay (m_EaseOutDelay);
			m_TweenOut.setEaseType (m_EaseOut);
			
			m_TweenOut.setCompletionHandler((t) => 
			{
				//continue
				Appear();
			});
			
			m_TweenOut.start ();
		}

		void Appear () 
		{
			if (m_TweenIn != null)
			{
				m_TweenIn.stop(true);
			}

			if (m_TweenOut != null)
			{
				m_TweenOut.stop(true);
			}

			if (m_TweenPos != null)
			{
				m_TweenPos.stop(true);
			}

			// The hand is snapped back to its start point while it is invisible, before it fades
			// in for the next cycle.
			m_HandsTransforms[m_SelectedHand].position = m_HandsInitTransforms[m_SelectedHand].position;

			m_TweenIn.prepareForReuse(m_Group.alpha, 1.0f, m_EaseInTime);
			m_TweenIn.setDelay (m_EaseInDelay);
			m_TweenIn.setEaseType (m_EaseIn);
			m_TweenIn.setEaseType (m_EaseIn);
			
			m_TweenIn.setCompletionHandler((t) =>
			{
				if (m_StaticPos)
				{
					Hide ();
				}
				else
				{
					TweenPosition ();
				}
			});
			m_TweenIn.start();
		}

		/// <summary>
		/// Stops all three tweens with stop(false) rather than stop(true) and forces alpha to 0 so
		/// the hand disappears at once.
		/// </summary>
		public void ForceStop ()
		{
			if (m_TweenIn != null)
			{
				m_TweenIn.stop(false);
			}
			
			if (m_TweenOut != null)
			{
				m_TweenOut.stop(false);
			}
			
			if (m_TweenPos != null)
			{
				m_TweenPos.stop(false);
			}

			m_Group.alpha = 0.0f;
		}
	}
}
