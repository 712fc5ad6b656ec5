/*
 * Fades a canvas group in and out to show a row of stars and a player name. Awake hides the group
 * and every star, then builds one reusable tween for each direction. Show and Hide stop both
 * tweens and retarget one of them from the current alpha, so a fade started midway continues from
 * where the panel already is. Unless noHide is set, Show chains into Hide when the fade-in
 * completes.
 */
using Prime31.ZestKit;
using UnityEngine;
using UnityEngine.UI;

namespace Game
{
    public class StarsPanel: MonoBehaviour
    {
		[SerializeField]
        private CanvasGroup m_Group;

		[SerializeField]
		private float m_EaseInTime;

		[SerializeField]
		private float m_EaseOutTime;

		[SerializeField]
		[Header ("Delays")]
		private float m_EaseInDelay;

		[SerializeField]
		private float m_EaseOutDelay;

		[SerializeField]
		[Header ("EaseType")]
		private EaseType m_EaseIn = EaseType.Linear;

		[SerializeField]
		private EaseType m_EaseOut = EaseType.Linear;


		[SerializeField]
		[Header ("Stars")]
		private GameObject[] m_Stars;

		[SerializeField]
		[Header ("Name")]
		private Text m_PlayerName;

		private ITween<float> m_TweenInStarPanel;
		private ITween<float> m_TweenOutStarPanel;

		private bool m_NoHide = false;

        private void Awake()
        {
            ResetAlpha();
			DeactivateStars ();

			// setRecycleTween(false) keeps these tweens after they complete, so Show and Hide can
			// call prepareForReuse on them. Awake must therefore run before either method.
			m_TweenInStarPanel = m_Group.ZKalphaTo(1, m_EaseInTime).setRecycleTween(false);
			m_TweenOutStarPanel = m_Group.ZKalphaTo(0, m_EaseOutTime).setRecycleTween(false);
		}

        private void ResetAlpha()
        {
            m_Group.alpha = 0;
        }

		public void SetName(string m_Name)
		{
			m_PlayerName.text = m_Name;
		}

		/// <summary>
		/// Turns on the first nStars stars and turns off the rest; a count above the array length
		/// lights all of them, and zero or less lights none.
		/// </summary>
		private void ActiveStars(int nStars)
		{
			for(int i = 0; i < m_Stars.Length; i++)
			{
				if(i < nStars){
                    m_Stars [i].SetActive (true);
                }
                else{
                    m_Stars [i].SetActive (false);
                }
			}
		}

		private void DeactivateStars()
		{
			for (int i = 0; i < m_Stars.Length; i++)
				m_Stars [i].SetActive (false);
		}

		public void Show(int nStars, bool noHide = false)
		{
            if (m_TweenInStarPanel != null)
                m_TweenInStarPanel.stop(true, false);
            if(m_TweenOutStarPanel != null)
                m_TweenOutStarPanel.stop(true, false);

            m_NoHide = noHide;

			m_TweenInStarPanel.prepareForReuse(m_Group.alpha, 1,m_EaseInTime);
			m_TweenInStarPanel.setDelay (m_EaseInDelay);
			m_TweenInStarPanel.setEaseType(m_EaseIn);
			// Captures this call's noHide argument, so a request to stay visible leaves the panel
			// shown after it fades in.
			m_TweenInStarPanel.setCompletionHandler((t) => {
                if(!noHide)
				    Hide();
			});

			ActiveStars (nStars);

			m_TweenInStarPanel.start();
		}

		/// <summary>
		/// Counts frame time until waitTime has passed, then turns every star off.
		/// </summary>
		System.Collections.IEnumerator HideStars(float waitTime)
		{
			float animationTime = 0f;

			while (animationTime < waitTime)
			{
				animationTime += Time.deltaTime;
				yield return null;
			}

			DeactivateStars ();
		}

		public void Hide()
		{
			if (m_TweenInStarPanel != null)
				m_TweenInStarPanel.stop(true, false);
			if (m_TweenOutStarPanel != null)
				m_TweenOutStarPanel.stop(true, false);

			m_TweenOutStarPanel.prepareForReuse( m_Group.alpha, 0 ,m_EaseOutTime);
            m_TweenOutStarPanel.setDelay(m_EaseOutDelay);
			m_TweenOutStarPanel.setEaseType(m_EaseOut);
			m_TweenOutStarPanel.start();
		}
    }
}
