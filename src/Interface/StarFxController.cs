/*
 * Reveals star effect objects one at a time. PlayFX hides them all and restarts the sequence, and
 * Update activates the next one each time m_Delay elapses until m_EndAnim have shown, then marks
 * the sequence finished. Awake starts it finished, so nothing appears until PlayFX or Reset is
 * called.
 */
using UnityEngine;

namespace Interface
{
	public class StarFxController : MonoBehaviour
	{
		[SerializeField] private GameObject[] m_StarFx;
		[SerializeField] private float m_Delay;
		[SerializeField] private int m_EndAnim;
		[SerializeField] private int m_IdStar;
		[SerializeField] private bool m_IsEnd;
		
		private int m_CurrentAnim;
		private float m_CurrentDelay;
		/// <summary>
		/// Holds whichever instance ran Awake last.
		/// </summary>
		private static StarFxController m_StarFxController;

		public bool isEnd
		{
			get { return m_IsEnd;}
		}

		public int endAnim
		{
			get { return m_EndAnim; }
			set { m_EndAnim = value; }
		}

		public int idStar
		{
			get { return m_IdStar; }
			set { m_IdStar = value; }
		}

		public float delay
		{
			get { return m_Delay; }
			set { m_Delay = value; }
		}
	
		void Awake()
		{
			m_StarFxController = this;
			m_IsEnd = true;
		}
		

		void Start() {}
	
		void Update()
		{
			if(!m_IsEnd)
			{
				m_CurrentDelay -= Time.deltaTime;
				if(m_CurrentDelay <= 0)
				{
					// With m_EndAnim 3 and m_Delay 0.5, stars 0 to 2 appear at 0.5, 1.0 and 1.5 s,
					// and isEnd turns true at 2.0 s; m_EndAnim must not exceed m_StarFx.Length.
					if(m_CurrentAnim != m_EndAnim)
					{
						m_CurrentDelay = m_Delay;
						m_StarFx[m_CurrentAnim].SetActive(true);
						m_CurrentAnim++;
					}
					else
					{
						m_IsEnd = true;
						m_CurrentDelay = m_Delay;
						m_CurrentAnim = 0;
					}
				}
			}
		}

		public void PlayFX()
		{
			Reset();
		}

		public void SetNumberOfStars(int starsNumber)
		{
			m_EndAnim = starsNumber;
		}

		public void Reset()
		{
			var length = m_StarFx.Length;
			for (int i = 0; i < length; i++)
			{
					m_StarFx[i].SetActive(false);
			}

			m_CurrentDelay = m_Delay;
			m_CurrentAnim = 0;
			m_IsEnd = false;

			for (int i = 0; i < length; i++)
			{
				m_StarFx[i].SetActive(false);
			}
		}
	}
}
