/*
 * Steps an Image through a sprite list, one frame every m_FrameTime seconds, wrapping when looping
 * and otherwise holding once past the end. With m_Wait set, it pauses on m_WaitFrame for
 * m_WaitTime plus a random delay from m_DelayRange. Enabling and disabling the component plays and
 * stops it, and disabling also rewinds it to the wait frame.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Interface
{
	[RequireComponent(typeof(Image))]
	public class SpriteAnimation : MonoBehaviour 
	{
		[SerializeField]
		private bool m_Loop = true;
		[SerializeField]
		private Vector2 m_DelayRange;
		
		[SerializeField]
		private Sprite[] m_Sprites;
		
		[SerializeField]
		private bool m_Wait;
		[SerializeField]
		private float m_FrameTime;
		[SerializeField]
		private float m_WaitTime;
		[SerializeField]
		private int m_WaitFrame;
		
		private Image m_Image;

		private float m_Time;
		private bool m_Waiting;
		private int m_Frame;
		
		float m_Delay;

		void Awake()
		{
			m_Image = GetComponent<Image>();
		}

		void Start()
		{
			m_Image.sprite = m_Sprites[m_Frame];
			// Shows frame 0 first, then starts counting from the wait frame.
			m_Frame = m_WaitFrame;
		}

		public void PlayAnimation()
		{
			enabled = true;
		}

		public void StopAnimation()
		{
			enabled = false;
		}

		public void RestartAnimation()
		{
			RestartAtFrame( m_WaitFrame );
		}

		public void RestartAnimationNoWait()
		{
			// Starts just past the wait frame so the first pause is skipped.
			RestartAtFrame( m_WaitFrame + 1 );
		}

		void OnDisable()
		{
			RestartAtFrame( m_WaitFrame );
		}

		void RestartAtFrame(int frame)
		{
			m_Frame = frame;
			// The guard covers a restart index one past the last sprite.
			if( m_Frame < m_Sprites.Length )
			{
				m_Image.sprite = m_Sprites[m_Frame];
			}

			m_Waiting = false;
		}

		void Update ()
		{
			if (!m_Loop && m_Frame >= m_Sprites.Length)
			{
				return;
			}

			m_Frame = m_Frame % m_Sprites.Length;
			m_Image.sprite = m_Sprites[m_Frame];

			if (m_Wait)
			{
				if (!m_Waiting && m_Frame == m_WaitFrame)
				{
					// A delay range of (1, 3) with a random value of 0.5 gives a 2 s delay; a new
					// delay is drawn on each pause.
					m_Delay = m_DelayRange.x + UnityEngine.Random.value * (m_DelayRange.y - m_DelayRange.x);
					m_Waiting = true;
					m_Time = 0.0f;
				}

				if (m_Waiting)
				{
					if (m_Time < m_WaitTime + m_Delay)
					{
						m_Time += Time.deltaTime;
					}
					else
					{
						// Leftover time carries over instead of being reset, which keeps the
						// timing steady across frames.
						m_Time -= (m_WaitTime + m_Delay);
						m_Frame ++;
						
						m_Waiting = false;
					}
					
					return;
				}
			}
			else if (m_Waiting)
			{
				m_Waiting = false;
				m_Time = 0.0f;
			}

			if (m_Time < m_FrameTime)
			{
				m_Time += Time.deltaTime;
				return;
			}

			m_Time -= m_FrameTime;
			m_Frame ++;
		}
	}
}
