/*
 * Plays a one-shot star award animation. A CanvasGroup fades in, the chosen star slides from its
 * start point to its end point, pops up to twice its size and back to unit scale, then fades out
 * before GameManager increments the stars. The receiving player is the opposite of m_Owner, and
 * the star panel for that player is shown as the slide begins. Each step starts from the previous
 * tween's completion handler and first stops every tween. The alpha tweens are built once in
 * Awake, while the position and scale tweens are recreated each time.
 */
using UnityEngine;
using Core;
using Data;
using Prime31.ZestKit;

namespace Game
{
	public class HullStarsAnimator : MonoBehaviour 
	{
		[SerializeField] private CanvasGroup m_Group;
		
		[SerializeField] private float m_EaseInTime;
		[SerializeField] private float m_EaseOutTime;
		[SerializeField] private float m_EasePosTime;

		/// <summary>
		/// The star goes to the other player: (owner + 1) % 2 maps 0 to 1 and 1 to 0.
		/// </summary>
		[SerializeField] private PlayerType m_Owner;

		[Header("Delays")]
		[SerializeField] private float m_EaseInDelay;
		[SerializeField] private float m_EaseOutDelay;
		[SerializeField] private float m_EasePosDelay;

		[Header("EaseType")]
		[SerializeField] private EaseType m_EaseIn;
		[SerializeField] private EaseType m_EaseOut;
		[SerializeField] private EaseType m_EasePosition;

		[Header("Stars Transforms")]
		[SerializeField] private Transform[] m_StarsTransforms;

		[Header("Stars Init Pos")]
		[SerializeField] private Transform[] m_StarsInitTransforms;

		[Header("Stars Final Pos")]
		[SerializeField] private Transform[] m_StarsFinalTransforms;
		
		private ITween<float> m_TweenInStar;
		private ITween<float> m_TweenOutStar;
		private ITween<Vector3> m_TweenPosStar;
		/// <summary>
		/// Recreated in TweenScaleUp and again in TweenScaleDown rather than reused.
		/// </summary>
		private ITween<Vector3> m_TweenScaleStar;

		private int m_SelectedStar;

		void Awake()
		{
			ResetAlpha();
			m_TweenInStar = m_Group.ZKalphaTo(1.0f, m_EaseInTime).setRecycleTween(false);
			m_TweenOutStar = m_Group.ZKalphaTo(0.0f, m_EaseOutTime).setRecycleTween(false);
		}

		void ResetAlpha ()
		{
			m_Group.alpha = 0.0f;
		}

		void ActiveStar (int starId)
		{
			int length = m_StarsTransforms.Length;
			for (int i = 0;	i < length; i++)
			{
				m_StarsTransforms[i].gameObject.SetActive(i == starId);
			}
		}
		
		public void Show (int starId)
		{
			if (m_TweenInStar != null)
			{
				m_TweenInStar.stop(true);
			}

			if (m_TweenOutStar != null)
			{
				m_TweenOutStar.stop(true);
			}

			if (m_TweenPosStar != null)
			{
				m_TweenPosStar.stop(true);
			}

			if (m_TweenScaleStar != null)
			{
				m_TweenScaleStar.stop(true);
			}

			m_SelectedStar = starId;
			
			ActiveStar(m_SelectedStar);
			
			// Created but not started; TweenPosition prepares and starts it after the fade-in
			// completes.
			m_TweenPosStar = m_StarsTransforms[m_SelectedStar].ZKpositionTo(m_StarsFinalTransforms[m_SelectedStar].position, m_EasePosTime).setRecycleTween(false);
			
			// Fades from the current alpha so a restarted Show continues without a jump.
			m_TweenInStar.prepareForReuse(m_Group.alpha, 1.0f, m_EaseInTime);
			m_TweenInStar.setDelay (m_EaseInDelay);
			m_TweenInStar.setEaseType(m_EaseIn);
			
			m_TweenInStar.setCompletionHandler((t) =>
			  {
				TweenPosition ();
			  });
			
			m_TweenInStar.start();
			
		}
		
		void TweenPosition () 
		{
			if (m_TweenInStar != null)
			{
				m_TweenInStar.stop(true);
			}
			
			if (m_TweenOutStar != null)
			{
				m_TweenOutStar.stop(true);
			}
			
			if (m_TweenPosStar != null)
			{
				m_TweenPosStar.stop(true);
			}

			if (m_TweenScaleStar != null)
			{
				m_TweenScaleStar.stop(true);
			}

			PlayerType playerInit = (PlayerType)(((int)m_Owner + 1) % 2);
			// The panel appears when the slide begins, before the pop and the fade-out.
			GameManager.instance.ShowStarPanel(playerInit);
			
			// Slides from the selected star's init point to its final point.
			m_TweenPosStar.prepareForReuse(m_StarsInitTransforms[m_SelectedStar].position, m_StarsFinalTransforms[m_SelectedStar].position, m_EasePosTime);
			m_TweenPosStar.setDelay(m_EasePosDelay);
			m_TweenPosStar.setEaseType(m_EasePosition);

			m_TweenPosStar.setCompletionHandler((t) =>
			                                    {
				                                    TweenScaleUp ();
			                                    });
			
			m_TweenPosStar.start();
		}

		void TweenScaleUp () 
		{
			if (m_TweenInStar != null)
			{
				m_TweenInStar.stop(true);
			}
			
			if (m_TweenOutStar != null)
			{
				m_TweenOutStar.stop(true);
			}
			
			if (m_TweenPosStar != null)
			{
				m_TweenPosStar.stop(true);
			}

			if (m_TweenScaleStar != null)
			{
				m_TweenScaleStar.stop(true);
			}

			// Scales to twice the size over one second with ElasticOut, which gives an
			// overshooting pop.
			m_TweenScaleStar = m_StarsTransforms[m_SelectedStar].ZKlocalScaleTo(new Vector3(2.0f, 2.0f, 2.0f), 1.0f);
			m_TweenScaleStar.setEaseType(EaseType.ElasticOut);
			
			m_TweenScaleStar.setCompletionHandler((t) =>
			  {
				  TweenScaleDown ();
			  });
			
			m_TweenScaleStar.start();
		}

		void TweenScaleDown () 
		{
			if (m_TweenInStar != null)
			{
				m_TweenInStar.stop(true);
			}
			
			if (m_TweenOutStar != null)
			{
				m_TweenOutStar.stop(true);
			}
			
			if (m_TweenPosStar != null)
			{
				m_TweenPosStar.stop(true);
			}

			if (m_TweenScaleStar != null)
			{
				m_TweenScaleStar.stop(true);
			}

			// Sets the scale to exactly (1, 1, 1), not back to whatever scale the star had before
			// the pop.
			m_TweenScaleStar = m_StarsTransforms[m_SelectedStar].ZKlocalScaleTo(new Vector3(1.0f, 1.0f, 1.0f), 0.75f);
			m_TweenScaleStar.setEaseType(EaseType.ElasticIn);
			
			m_TweenScaleStar.setCompletionHandler((t) =>
				{
					Hide ();
				});

			m_TweenScaleStar.start();
		}
		
		void Hide () 
		{
			if (m_TweenInStar != null)
			{
				m_TweenInStar.stop(true);
			}
			
			if (m_TweenOutStar != null)
			{
				m_TweenOutStar.stop(true);
			}
			
			if (m_TweenPosStar != null)
			{
				m_TweenPosStar.stop(true);
			}

			if (m_TweenScaleStar != null)
			{
				m_TweenScaleStar.stop(true);
			}

			m_TweenOutStar.prepareForReuse (m_Group.alpha, 0.0f, m_EaseOutTime);
			m_TweenOutStar.setDelay (m_EaseOutDelay);
			m_TweenOutStar.setEaseType (m_EaseOut);

			// The increment happens only after the fade-out completes, and the chain ends there
			// instead of looping.
			PlayerType playerToModify = (PlayerType)(((int)m_Owner + 1) % 2);

			m_TweenOutStar.setCompletionHandler((t) => 
			{
				//continue
				GameManager.instance.IncrementStars(playerToModify);
			});
			
			m_TweenOutStar.start ();
		}
	}
}
