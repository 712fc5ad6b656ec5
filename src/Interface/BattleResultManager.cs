/*
 * Fills the end-of-battle window from the final hit points of the human and CPU frigates, then
 * reacts to its buttons. FillWindow must run first: it decides victory, works out up to three
 * medals, starts their pop-in tweens, sets which buttons are shown or usable, and logs analytics.
 * The medal count it stores in m_Awards is later read by the retry and main-menu handlers. These
 * handlers use it to decide what to log, whether the stage advances and whether the retry counter
 * grows.
 */
using UnityEngine;
using UnityEngine.UI;

using Prime31.ZestKit;

namespace Interface
{
	public class BattleResultManager : MonoBehaviour
	{
		[Header("Hull Section")]
		[SerializeField]	private 		Text				m_TitleLbl;
		/// <summary>
		/// Index 0 colours the victory title and index 1 the defeat title.
		/// </summary>
		[SerializeField]	private 		Color[] 			m_TitleColours;

		[Header("Medals section")]
		[SerializeField]	private 		GameObject[] 		m_MedalsOff;
		/// <summary>
		/// Needs at least three entries. Index 0 is the victory medal, 1 is the half-health medal
		/// and 2 is the full-health medal.
		/// </summary>
		[SerializeField] 	private 		GameObject[] 		m_MedalsOn;
		[SerializeField] 	private 		MedalDescription 	m_MedalInfo;

		[Header("Buttons")]
		[SerializeField]	private 		Button 				m_BtnRetry;
		[SerializeField]	private 		Button 				m_BtnNext;
		[SerializeField]	private 		Button 				m_BtnMainMenu;

		[Header("Retry PopUp")]
		[SerializeField] 	private 		GameObject 			m_RetryPopUp;

		/// <summary>
		/// Stay null until FillWindow starts the matching medal. DisableTweens checks each one for
		/// null before stopping it.
		/// </summary>
		private 			ITween<Vector3> 	m_TweenMedal1;
		private 			ITween<Vector3> 	m_TweenMedal2;
		private 			ITween<Vector3> 	m_TweenMedal3;
		/// <summary>
		/// Number of medals earned in the last FillWindow call, from 0 to 3.
		/// </summary>
		private 			int 				m_Awards;



		// Properties
		public Text titleLbl { get {return m_TitleLbl;} }



		// Unity methods

		public void Awake()
		{

		}



		// My methods

		public void FillWindow()
		{
			Game.Frigate 	human 		= Core.PunSingleton<Game.GameArea>.instance.GetFrigate(Data.PlayerType.Human);
			Game.Frigate 	cpu 		= Core.PunSingleton<Game.GameArea>.instance.GetFrigate(Data.PlayerType.Cpu);

			// Reset so that a second call does not add medals to the ones counted in the first.
			m_Awards = 0;

			// Checking if player won.
			float human_hp, human_base_hp;
			float cpu_hp, cpu_base_hp;

			// A missing frigate counts as destroyed: hp 0 over base 1, which also keeps the health
			// ratio below from dividing by zero.
			if( cpu == null ){
				cpu_hp = 0;
				cpu_base_hp = 1;
			} else {
				cpu_hp = cpu.target.hp;
				cpu_base_hp = cpu.target.baseHp;
			}

			if( human == null){
				human_hp = 0;
				human_base_hp = 1;
			} else {
				human_hp = human.target.hp;
				human_base_hp = human.target.baseHp;
			}

			// The player wins only if their frigate still has hp left and the CPU's has none, so a
			// draw at 0/0 counts as a defeat.
			bool victory	= (human_hp > 0) && (cpu_hp <= 0);
			
			// Medals calculations
			bool allHealthy = (human_hp == human_base_hp) && victory;
			// Example: human hp 60 of base 100 and CPU hp 0 gives victory and a ratio of 0.6, so
			// this medal is earned but allHealthy is not: 2 awards.
			bool majorHealthy = (victory) && ((human_hp / human_base_hp) >= 0.5f);



			// Title colour
			if( victory ){
				m_TitleLbl.text  = Language.Get("VICTORY");
				m_TitleLbl.color = m_TitleColours[0];
			} else {
				m_TitleLbl.text  = Language.Get("DEFEATED");
				m_TitleLbl.color = m_TitleColours[1];
			}



			// Medals showing
			for(int i = 0; i < 3; i++) m_MedalsOn[i].SetActive(false);

			if( victory ){
				m_Awards++;
				m_MedalsOn[0].SetActive(true);
				m_TweenMedal1 = m_MedalsOn[0].transform.ZKlocalScaleTo( new Vector3(1,1,1), 0.5f).setDelay(1f).setIsTimeScaleIndependent().setEaseType(EaseType.ElasticOut);
				m_TweenMedal1.start();
			}

			if( majorHealthy ){
				m_Awards++;
				m_MedalsOn[1].SetActive(true);
				m_TweenMedal2 = m_MedalsOn[1].transform.ZKlocalScaleTo( new Vector3(1,1,1), 0.5f).setDelay(2f).setIsTimeScaleIndependent().setEaseType(EaseType.ElasticOut);
				m_TweenMedal2.start();
			}

			if( allHealthy ){
				m_Awards++;
				float delay;
				
				// The delay is 3 seconds when the second medal pops in at 2 seconds, so the medals
				// appear one after another.
				if(majorHealthy)delay = 3; 
				else delay = 2;

				m_MedalsOn[2].SetActive(true);
				m_TweenMedal3 = m_MedalsOn[2].transform.ZKlocalScaleTo( new Vector3(1,1,1), 0.5f).setDelay(delay).setIsTimeScaleIndependent().setEaseType(EaseType.ElasticOut);
				m_TweenMedal3.start();
			}



			// Showing of Buttons
			if(Game.BattleManager.tutorial){
				// The main menu button is hidden during the tutorial.
				m_BtnMainMenu.gameObject.SetActive(false);
			} else {
				m_BtnMainMenu.gameObject.SetActive(true);
			}



			// Next button
			if( !victory )	m_BtnNext.interactable = false;
			else if( victory ){
				m_BtnNext.interactable = true;
				// With all three medals there is nothing more to earn, so Retry is turned off. It
				// stays on for any smaller win.
				if( victory && majorHealthy && allHealthy) m_BtnRetry.interactable = false;
				else m_BtnRetry.interactable = true;
			} else {
				m_BtnRetry.interactable = true;
				m_BtnNext.interactable = false;
			}



			// Analytics
			string mapLoc;
			int stg;
			int p_stg; 

			if(Game.BattleManager.tutorial){
				mapLoc = "Starter Map";
				stg = Game.BattleManager.tutorialStage;
				p_stg = Game.BattleManager.tutorialPlayerStage;
			} else {
				mapLoc = "Map";
				stg = Game.BattleManager.stage;
				p_stg = Game.BattleManager.playerStage;
			}


			// No medals means a defeat. A win is logged as first-try or after-retry by reading the
			// retry counter that BtnRetryClicked and BtnMainMenuClicked increase and
			// BtnNextClicked resets.
			if( m_Awards == 0 ){
				Metrics.AnalyticsHelper.instance.LogEvent(mapLoc, "Forced retry", "Stage " + stg + " with " + p_stg, m_Awards);
			} else {
				if(Metrics.AnalyticsHelper.instance.GetRetriesOfStage() == 0){
					Metrics.AnalyticsHelper.instance.LogEvent(mapLoc, "Completed on first try", "Stage " + stg + " with " + p_stg, m_Awards);
					Metrics.AnalyticsHelper.instance.LogTiming(mapLoc, (long)Game.GameManager.instance.totalTime, "Completed on first try", "Stage " + stg + " with " + p_stg);
				} else {
					Metrics.AnalyticsHelper.instance.LogEvent(mapLoc, "Completed after retry", "Stage " + stg + " with " + p_stg, m_Awards);
					Metrics.AnalyticsHelper.instance.LogTiming(mapLoc, (long)Game.GameManager.instance.totalTime, "Completed after retry", "Stage " + stg + " with " + p_stg);
				}
			}
		}

		public void BtnMedal1Clicked(){
			m_MedalInfo.Show(1);
		}

		public void BtnMedal2Clicked(){
			m_MedalInfo.Show(2);
		}

		public void BtnMedal3Clicked(){
			m_MedalInfo.Show(3);
		}

		public void HideMedalInfo(){
			m_MedalInfo.Hide();
		}

		public void ShowRetryPopUp(){
			DisableTweens();
			Game.Frigate human = Core.PunSingleton<Game.GameArea>.instance.GetFrigate( Data.PlayerType.Human );

			// A defeated or missing player restarts at once, while a player who won is shown a
			// warning first, since a retry gives up the earned result.
			if( human == null || human.target.hp <= 0 )
			{
				Core.PunSingleton<Game.GameManager>.instance.RestartGame();
			}
			else 
			{
				Core.PunSingleton<Game.GameManager>.instance.ShowRetryWarning();
			}
		}

		public void HideRetryPopUp(){
			m_RetryPopUp.SetActive(false);
		}

		public void HideRetryPopUpAndRetry(){
			m_RetryPopUp.SetActive(false);
			BtnRetryClicked();
		}

		public void BtnRetryClicked(){
			// The retry is logged only after a win. Every path still counts as one more retry of
			// the stage before the restart.
			if(m_Awards > 0){
				if(Game.BattleManager.tutorial){
					Metrics.AnalyticsHelper.instance.LogEvent("Starter Map", "Retry", string.Concat("Stage ", Game.BattleManager.tutorialStage, " with ", Game.BattleManager.tutorialPlayerStage), m_Awards);
				} else {
					Metrics.AnalyticsHelper.instance.LogEvent("Map", "Retry", string.Concat("Stage ", Game.BattleManager.stage, " with ", Game.BattleManager.playerStage), m_Awards);
				}
			}

			Metrics.AnalyticsHelper.instance.IncrementRetriesOfStage();
			Core.PunSingleton<Game.GameManager>.instance.RestartGame();
		}

		public void BtnNextClicked(){
			DisableTweens();
			Metrics.AnalyticsHelper.instance.ResetRetries();
			Core.PunSingleton<Game.GameManager>.instance.NextBattle();
		}

		public void BtnMainMenuClicked(){
			DisableTweens();
			// Leaving with at least one medal moves progress to the next stage. Leaving with none
			// is counted as a retry, which keeps the first-try analytics accurate.
			if( m_Awards > 0 ){
				Core.Singleton<Game.BattleManager>.instance.UpdateToNextStage();
			}

			if(m_Awards > 0){
				if(Game.BattleManager.tutorial){
					Metrics.AnalyticsHelper.instance.LogEvent("Starter Map", "Return to Main", string.Concat("Stage ", Game.BattleManager.tutorialStage, " with ", Game.BattleManager.tutorialPlayerStage), m_Awards);
				} else {
					Metrics.AnalyticsHelper.instance.LogEvent("Map", "Return to Main", string.Concat("Stage ", Game.BattleManager.stage, " with ", Game.BattleManager.playerStage), m_Awards);
				}
			} else {
				Metrics.AnalyticsHelper.instance.IncrementRetriesOfStage();
			}

			Core.PunSingleton<Game.GameManager>.instance.GoToMainMenu();
		}




		/// <summary>
		/// Stops any medal tween that was started, so none keeps running after the window is left
		/// or destroyed.
		/// </summary>
		private void DisableTweens(){
			if(m_TweenMedal1 != null) m_TweenMedal1.stop(true, false);
			if(m_TweenMedal2 != null) m_TweenMedal2.stop(true, false);
			if(m_TweenMedal3 != null) m_TweenMedal3.stop(true, false);
		}

		private void OnDestroy()
		{
			DisableTweens();
		}
	}
}
