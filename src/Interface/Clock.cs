/*
 * Shows the match time left from GameManager as minutes:seconds, rewriting the text only when the
 * time has gone down or on the first frame.
 */
using UnityEngine;
using UnityEngine.UI;
using Photon;

namespace Interface{
	[RequireComponent(typeof(Text))]
	public class Clock : MonoBehaviour{

		[SerializeField]
		private Text m_Timer;

		private float m_LastTime;

		void Start(){

			UpdateTime(true);
		}

		void Update(){
			UpdateTime();
		}

		void UpdateTime(bool force = false){

			float secondsLeft = Core.PunSingleton<Game.GameManager>.instance.secondsLeft;
			// The text is rebuilt only when the time has gone down since the last frame, or when
			// forced from Start.
			if(secondsLeft - m_LastTime < 0 || force){

			// For example 125.7 seconds becomes 125, then 2 minutes and 5 seconds, and shows as
			// "2:05".
			int time = (int)secondsLeft;
			int minutes = time / 60;
			int seconds = time - minutes * 60;
			
				m_Timer.text = string.Format("{0}:{1:D2}", minutes, seconds);
			}

			m_LastTime = secondsLeft;
		}
	}
}
