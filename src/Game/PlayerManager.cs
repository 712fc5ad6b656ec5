/*
 * Keeps the whole player profile in one persistent scene object: currencies, level, arena sector
 * and trophies, cards and decks, frigates, crate slots, store offers, daily deals and rewards,
 * story progress, tutorial flags and battle stats. Start calls InitPlayerWithDefaultData, which
 * rebuilds that state from SaveLoadManager files and PlayerPrefs keys and falls back to database
 * defaults for anything not saved. After that, most mutators change one group of fields and write
 * it back at once, either through a SaveLoadManager save call or a PlayerPrefs key followed by
 * PlayerPrefs.Save. Most rules read tables from the DataManager game database, which is cached in
 * m_Database during init, so that cache must be filled before they run. SaveToCloud and
 * LoadFromCloud copy a subset of this state to and from CloudVariables.
 */
using UnityEngine;
using Data;
using Core;
using Interface;
using Facebook.Unity;
using System;
using CloudOnce;
using System.Collections.Generic;
using System.Linq;
using Metrics;

namespace Game{
	public class PlayerManager : MonoBehaviour {

		/// <summary>
		/// Upper bound for coins. Both loading and UpdatePlayerCoins clamp coins into 0 to 1000000.
		/// Chips, elixir and gems are only clamped at zero from below.
		/// </summary>
		const int m_PlayerCoinsLimit = 1000000;
		/// <summary>
		/// Number of decks that ResetPlayerDecks creates. ModifySelectedDeck clamps the selected
		/// deck index to this value minus one, so indices 0 to 2.
		/// </summary>
		const int m_NumberOfDecks = 3;

		public int accumulatedCrates{
			get {return m_AccumulatedCrates;}
			set{ m_AccumulatedCrates = value;}
		}

		public int playerCoins{get{return m_PlayerCoins;}}
		public int playerChips{get{return m_PlayerChips;}}
		public int playerElixir{get{return m_PlayerElixir;}}
		public int playerGems{get{return m_PlayerGems;}}
		public int receivedCards{get{return m_ReceivedCards;}}
		int m_AccumulatedCrates;
		int m_ReceivedCards;
		int m_TotalStars;
		int m_DeployActions;
		int m_Workers;
		int m_LvlPoints;
		int m_PlayerLvl;
		int m_PlayerCoins;
		int m_PlayerChips;
		int m_PlayerElixir;
		int m_PlayerGems;
		bool m_PlayingCampaign;
		int m_CampaingPoints;
		int m_MaxTrophies;
		int m_CampaingSector;
		bool m_StoreUnlocked;
		CampaignData m_ActiveCampaign;
		int m_MaxUnlockedAct;
		int m_MaxUnlockedMission;
		int m_CurrentAct;
		int m_MissionCurrentAct;
		/// <summary>
		/// Flat story-progress array with ten entries per act. Entry act*10+mission is 1 when that
		/// mission is completed. For example, act 2 mission 3 is index 23.
		/// </summary>
		int [] m_Missions;
		ActMissionData m_ActiveActMission;

		/// <summary>
		/// Four card ids of the single legacy deck, used by GetPlayerDeckCard, GetPlayerCards and
		/// RefreshDeck. It is filled from the saved lastDeck or, when no cards are saved, from the
		/// database's initial deck ids.
		/// </summary>
		int[] m_PlayerDeck;
		public int playerLvl {get{return m_PlayerLvl;}}
		public int lvlPoints {get{return m_LvlPoints;}}
		public int playingEvent { get { return m_PlayingEvent; } }
		public int campaignPoints { get { return m_CampaingPoints; } }
		public int maxTrophies { get { return m_MaxTrophies; } }
		public int campaignSector { get { return m_CampaingSector; } }
		public int onlineBattles { get { return m_OnlineBattles; } }
		public int totalLostBattles { get { return m_TotalLostBattles; } }
		public int totalWonBattles { get { return m_TotalWonBattles; } }
		public int totalTiedBattles{get{return m_TotalTiedBattles;}}
		public int totalStars{get{return m_TotalStars;}}
		public int prevLanguage { get { return m_PrevLanguage; } }
		public CampaignData activeCampaign { get { return m_ActiveCampaign; } }
		public GameEventData activeEvent { get { return m_ActiveEvent; } }
		public GameEventData[] gameEvents { get { return m_GameEvents; } }
		public bool detectedPreviousGame { 
			get { return m_DetectedPreviousGame;} 
			set { m_DetectedPreviousGame = value;}
		}

		//Activation 
		public FrigateData selectedFrigate{ 
			get { return m_SelectedFrigate;}
			set { m_SelectedFrigate = value;} 
		}

		public bool  playingCampaign{ get { return m_PlayingCampaign;} set { m_PlayingCampaign = value;}}

		public int [] playerDeck{get{return m_PlayerDeck;}}
		public int forcedBackgroundId { get { return m_ForcedBackgroundId; } set { m_ForcedBackgroundId = value;}}
		public bool showedOrbExPopUp { get { return m_ShowedOrbExPopup; } set { m_ShowedOrbExPopup = value;}}

		FrigateData m_SelectedFrigate;
		FieldCardCollection m_FieldCards;
		GameEventData m_ActiveEvent;
		int m_PlayingEvent;
		GameEventData [] m_GameEvents;
		DataManager m_DataManager;
		Database m_Database;
		int m_ForcedBackgroundId;

		int m_TotalWonBattles;
		int m_TotalLostBattles;
		int m_TotalTiedBattles;
		int m_TotalBattlesPlayed;

		int m_SessionWonBattles;
		int m_SessionLostBattles;
		int m_SessionSurrenderBattles;
		int m_SessionTiedBattles;

		int m_BattlesPlayed;
		int m_OnlineBattles;
		int m_EventNotifications;
		int m_FreeCrateNotifications;
		bool m_ShowedOrbExPopup;
		/// <summary>
		/// Per-frigate unlock state, with one entry per frigate. It is rebuilt from saved data or
		/// from the database during init, and every frigate query and unlock in this class walks it
		/// linearly.
		/// </summary>
		FrigateBasicInfo [] m_FrigateInfo;

		public FieldCardCollection fieldCards { get { return m_FieldCards;}}
		public bool storeUnlocked{get{return m_StoreUnlocked;}}
		public int deployActions{get{return m_DeployActions;}}
		public int workers{ get { return m_Workers; } }
		//Cooldown boost, just used for debug and watch battles
		float m_CooldownBoost;
		public float cooldownBoost { get { return m_CooldownBoost;} }

		//Online battle Stuff
		bool m_OnlineBattle;
		public bool onlineBattle {
			get { return m_OnlineBattle;} 
			set { m_OnlineBattle = value;}
		}

		bool m_FriendBattle;
		public bool friendBattle {
			get { return m_FriendBattle;}
			set { m_FriendBattle = value;}
		}

		bool m_TrainingBattle;
		public bool trainingBattle {
			get { return m_TrainingBattle;}
			set { m_TrainingBattle = value;}
		}

		StageDefinition m_NetworkStage;
		public StageDefinition networkStage { 
			get { return m_NetworkStage;} 
			set { m_NetworkStage = value;}
		}

		int m_FactionId;
		int m_PortraitId;
		string m_PlayerName;

		public int factionId { get { return m_FactionId;} }
		public int portraitId { get { return m_PortraitId;} }
		public string playerName { get { return m_PlayerName;} }
		string m_ActualRoomPassword;
		public string actualRoomPassword { get { return m_ActualRoomPassword;} }
		/// <summary>
		/// Portrait unlock flags, indexed by factionId*8+portraitId, where 1 means unlocked.
		/// UnlockPortrait, UnlockPreviousAvatars and InitPortraitsUnlocked persist it under the
		/// "Portratis" key.
		/// </summary>
		int [] m_Portraits;
		/// <summary>
		/// Limited arena crate purchases, indexed by campaign sector. A value of 1 means that
		/// sector's limited crate has been bought.
		/// </summary>
		int [] m_LimitedArenaCratesPurchased;
		int m_LanguageProfile;
		int m_PrevLanguage;

		bool m_AgaintsBoss;
		int m_BossTries;
		public bool againtsBoss{get{return m_AgaintsBoss;} set{m_AgaintsBoss = value;}}
		public int bossTries{get{return m_BossTries;}}

		GameType m_PlayingGame;
		public int languageProfile { get { return m_LanguageProfile;} }

		public GameType playingGameType {
			get { return m_PlayingGame;}
			set { m_PlayingGame = value;}
		}

		//Crate addition
		int m_ProcessingSlot;
		/// <summary>
		/// Four crate slots, where true means free. AvailableSlot hands out the lowest free index,
		/// and FreeSlot returns a slot to the pool.
		/// </summary>
		bool [] m_EmptySlots;
		List<CrateBasicInfo> m_PendingCrates;

		int m_CrownVictories;
		bool m_CrownCoolDown;
		public List<CrateBasicInfo> pendingCrates{get{return m_PendingCrates;}}
		public int crownVictories {get {return m_CrownVictories;}}
		public bool crownCoolDown {get {return m_CrownCoolDown;}}
		public int processingSlot{get{return m_ProcessingSlot;} set{m_ProcessingSlot = value;}}
		public bool [] emptySlots{get{return m_EmptySlots;}}
		float m_DifficultCoef;
		public float difficultCoef {get {return m_DifficultCoef;} set {m_DifficultCoef = value;}}
		int [] m_Avatars;
		int m_MaxSectorReached;
		bool m_OldPlayer;
		//Card store
		List<OfferBasicInfo> m_DayOffers;
		List<DailyDealBasicInfo> m_DayDeals;
		public List<OfferBasicInfo> dayOffers{get{return m_DayOffers;}}
		public List<DailyDealBasicInfo> dayDeals{get{return m_DayDeals;}}
		public bool oldPlayer {get {return m_OldPlayer;}}

		//Reset Player panel
		bool m_ResetPopUpShowed;
		public bool resetPopUpShowed {get {return m_ResetPopUpShowed;} set { m_ResetPopUpShowed = value;}}
		string m_OldName;
		//Decks
		List<DeckBasicInfo> m_PlayerDecks;
		int m_CurrentDeck;

		bool m_InTutorial;
		int m_TutorialBattle;
		bool m_SkipTutorial;

		bool m_UnlockedStoreTab;
		bool m_UnlockedFleetTab;
		bool m_UnlockedCratesTab;
		public bool inTutorial {get {return m_InTutorial;} set { m_InTutorial = value;}}
		public int tutorialBattle{get{return m_TutorialBattle;}}
		public bool skipTutorial {get {return m_SkipTutorial;} set {m_SkipTutorial = value;}}

		bool m_CompletedFleetTutorial;

		bool m_CompletedCratesTutorial;
		bool m_FirstCrate;

		public List<DeckBasicInfo> playerDecks{get{return m_PlayerDecks;}}
		public int currentDeck{get{return m_CurrentDeck;}}
		public GameMode gameMode {get{return m_GameMode;} set {m_GameMode = value;}}
		public int maxUnlockedAct {get {return m_MaxUnlockedAct;}}
		public int maxUnlockedMission {get {return m_MaxUnlockedMission;}}
		public int currentAct {get {return m_CurrentAct;}}
		public int missionCurrentAct {get {return m_MissionCurrentAct;}}
		public ActMissionData activeActMission {get { return m_ActiveActMission;}}
		public bool unlockedStoreTab {get {return m_UnlockedStoreTab;}}
		public bool unlockedFleetTab {get {return m_UnlockedFleetTab;}}
		public bool unlockedCratesTab {get {return m_UnlockedCratesTab;}}

		public bool completedFleetTutorial {get {return m_CompletedFleetTutorial;}}
		public bool completedCratesTutorial {get { return m_CompletedCratesTutorial;}}
		public bool firstCrate {get { return m_FirstCrate;}}

		//Rage Quit
		bool m_DetectedPreviousGame;
		bool m_RageQuit;

		public bool rageQuit { 
			get { return m_RageQuit;} 
			set { m_RageQuit = value;}
		}

		GameMode m_GameMode;
		WeeklyEvent m_WeeklyEvent;
		int m_ConsecutiveWeeks;
		int m_DailyRewardDay;
		bool m_RegenerateDR;

		public WeeklyEvent weeklyEvent { get { return m_WeeklyEvent;}}
		public int consecutiveWeeks{get {return m_ConsecutiveWeeks;}}
		public int dailyRewardDay{get { return m_DailyRewardDay;}}
		public bool regenerateDR { get { return m_RegenerateDR;}}
		List<DailyReward> m_DailyRewards;

		public List<DailyReward> dailyRewards {get { return m_DailyRewards;}}

		TimeSpan m_FreeCrateTime;

		static PlayerManager s_Instance;
		/// <summary>
		/// Lazy accessor. If Awake has not registered an instance yet, it searches the scene with
		/// FindObjectOfType, which yields null when no active PlayerManager exists.
		/// </summary>
		public static PlayerManager Instance {
			get {
				if(s_Instance == null){
					//Find 
					s_Instance = FindObjectOfType<PlayerManager>();
				}
				return s_Instance;
			}
		}

		/// <summary>
		/// The first instance registers itself and survives scene loads. Any later copy destroys
		/// its own GameObject, so one manager keeps the player state across scenes.
		/// </summary>
		void Awake(){
			if(s_Instance == null){
				s_Instance = this;
				DontDestroyOnLoad(this);
			}else{
				if(this != s_Instance){
					Destroy(gameObject);
				}
			}
		}

		/// <summary>
		/// Runs the startup sequence: an optional full wipe, a one-time wipe, the full state load,
		/// then restoring facts about a profile that existed before the wipe. UnlockPreviousAvatars
		/// writes into m_Portraits, which InitPortraitsUnlocked creates inside
		/// InitPlayerWithDefaultData, so that restore has to come after the load.
		/// </summary>
		void Start(){
			if(DataManager.Instance.gameDatabase.resetGame){
				SaveLoadManager.DeleteAll();
			}

			// One-time wipe guarded by this key. RecoverySomeInfo must read the old PlayerData
			// before DeleteAll removes it. The key is then written so later launches skip both
			// steps.
			if(!PlayerPrefs.HasKey("ResetBalancing_1.18.2")) {
				RecoverySomeInfo();
				SaveLoadManager.DeleteAll();
				PlayerPrefs.SetInt("ResetBalancing_1.18.2", 1);
				PlayerPrefs.Save();
			} 

			InitPlayerWithDefaultData();

			// For a profile found before the wipe, this restores the name and avatars and records
			// the max sector reached under "oldplayer". It leaves the reset popup flagged as not
			// yet shown. New players get true so the popup never appears.
			if(m_OldPlayer){
				UpdatePlayerName(m_OldName);
				PlayerPrefs.SetInt("nameSet", 1);
				UnlockPreviousAvatars(m_Avatars);
				PlayerPrefs.SetInt("oldplayer", m_MaxSectorReached);
				m_ResetPopUpShowed = false;
			}else{
				m_ResetPopUpShowed = true;
			}
		}

		/// <summary>
		/// Copies each flag into the same index of m_Portraits and persists the array. The source
		/// must be no longer than m_Portraits. Entries past the source length are left as they are.
		/// </summary>
		public void UnlockPreviousAvatars(int [] previousAvatar){
			for(int i =0; i < previousAvatar.Length; i++){
				m_Portraits[i] = previousAvatar[i];
			}
			PlayerPrefsX.SetIntArray("Portratis",m_Portraits);
			PlayerPrefs.Save();
		}

		/// <summary>
		/// Unlocking is sticky. The first time the sector reaches minArenaNeeded the key is
		/// written, and from then on this returns true even if the player is later demoted below
		/// that arena.
		/// </summary>
		public bool WeeklyEventUnlocked(){
			if(PlayerPrefs.HasKey("weeklyModeUnlocked")){
				return true;
			}

			if(Instance.campaignSector >= DataManager.Instance.gameDatabase.minArenaNeeded) {
				PlayerPrefs.SetInt("weeklyModeUnlocked", 1);
				PlayerPrefs.Save();
				return true;
      }
			return false;
		}

		/// <summary>
		/// Grants gems by the max sector recovered from the wiped profile: sectors 0–1 give 250,
		/// 2–3 give 500, 4–5 give 1200. Any other value grants nothing here.
		/// </summary>
		public void GiveRewardForOldPlayers() {
			//Give a reward for old players
			switch(m_MaxSectorReached){
			case 0:
			case 1:
				UpdatePlayerGems(250);
				break;
			case 2:
			case 3:
				UpdatePlayerGems(500);
				break;
			case 4:
			case 5:
				UpdatePlayerGems(1200);
				break;
			}
		}

		/// <summary>
		/// Reports the gem amount for the same sector bands as GiveRewardForOldPlayers. For values
		/// outside 0–5 it returns 500.
		/// </summary>
		public int DetermineRewardForOldPlayers() {
			switch(m_MaxSectorReached){
			case 0:
			case 1:
				return 250;
			case 2:
			case 3:
				return 500;
			case 4:
			case 5:
				return 1200;
			}
			return 500;
		}

		/// <summary>
		/// Reads the profile about to be wiped and keeps only what Start needs afterwards: the
		/// old-player flag, the clamped max sector, the portrait array and the name. It also logs
		/// the old sector and level to analytics. Without saved PlayerData, the profile is treated
		/// as new.
		/// </summary>
		public void RecoverySomeInfo(){
			PlayerData _PlayerData = SaveLoadManager.LoadPlayerData();
			if( _PlayerData != null){
				m_OldPlayer = true;
				AnalyticsHelper.instance.LogEvent("ResetingOldPlayer", "MaxSectorReached",
					"Sector_" + _PlayerData.campaignSector, _PlayerData.campaignSector);

				AnalyticsHelper.instance.LogEvent("ResetingOldPlayer", "PlayerLvl",
					"Level_" + _PlayerData.playerLvl, _PlayerData.playerLvl);

				// The sector is clamped to 0 through sectors.Count. For example, a saved sector 9
				// with six sectors defined becomes 6.
				m_MaxSectorReached = Mathf.Clamp(_PlayerData.campaignSector, 0, DataManager.Instance.gameDatabase.sectors.Count);
				// Reads the portrait flags with a default of 48 zeros, so a missing key yields all
				// portraits locked.
				m_Avatars = PlayerPrefsX.GetIntArray("Portratis", 0, 48);
				if(SavedPlayerName()){
					m_OldName = PlayerPrefs.GetString("PlayerName");
				}else{
					m_OldName = Language.Get("ENTER_NAME");
				}
			}else{
				//New Player
				m_OldPlayer = false;
			}
		}

		public bool CanAssignWorker(){
			if(m_Workers > 0){
				return true;
			}
			return false;
		}

		public bool CanDeployArmy(){
			if(m_DeployActions > 0){
				return true;
			}
			return false;
		}
		public int GetNumberOfGameEvents(){
			if( m_GameEvents != null){
				return m_GameEvents.Length;
			}
			return 0;
		}

		/// <summary>
		/// True only when total lost battles have reached lostBattlesToActivate and
		/// ReactiveWelcomeOfferAgain has not yet set the reactivation key. ModifySectorInfluence
		/// deletes that key on every sector change, so the offer can be reactivated again later.
		/// </summary>
		public bool ReactiveWelcomeOffer() {
			if(m_TotalLostBattles >= m_Database.lostBattlesToActivate){
				if(!PlayerPrefs.HasKey("reactiveWelcomeOffer")){
					return true;
				}
				return false;
			}
			return false;
		}

		/// <summary>
		/// True until ActiveWelcomeOffer writes the unlock key for the first time.
		/// </summary>
		public bool UnlockWelcomeOffer(){
			if(!PlayerPrefs.HasKey("unlockedWelcomeOffer")){ //We need to check if the player is  interested on retaking the welcome offer now that its available!
				return true;
			}
			return false;
		}

		/// <summary>
		/// Restarts the welcome offer timer and clears the expired flag, like ActiveWelcomeOffer.
		/// It differs only in the key it marks, which blocks ReactiveWelcomeOffer from returning
		/// true again.
		/// </summary>
		public void ReactiveWelcomeOfferAgain(){
			DataManager.Instance.ResetWelcomeTimeOffer(m_Database.offerDuration);
			PlayerPrefsX.SetBool("welcomeOfferExpired", false);
			PlayerPrefs.SetInt("reactiveWelcomeOffer", 1);
			PlayerPrefs.Save();
		}

		public void ActiveWelcomeOffer(){
			DataManager.Instance.ResetWelcomeTimeOffer(m_Database.offerDuration); //Reset timer when unlocking an offer or reactiving it
			PlayerPrefsX.SetBool("welcomeOfferExpired", false);
			PlayerPrefs.SetInt("unlockedWelcomeOffer",1);
			PlayerPrefs.Save();
		}

		/// <summary>
		/// Uses the purchase flag of the current sector. If that sector's crate was never bought,
		/// the offer timer restarts and the offer is marked live. If it was bought, the offer is
		/// marked expired so it is not shown again. The array must cover the current sector index.
		/// </summary>
		public void ReactiveLimitedArenaCrateOffer(){
			if(m_LimitedArenaCratesPurchased[campaignSector] == 0){ //If the player has not purchased the pack yet!
				DataManager.Instance.ResetArenaCrateTimeOffer(m_Database.specialArenaCrateDuration);
				PlayerPrefsX.SetBool("crateOfferExpired", false);
				PlayerPrefs.Save();
			}else{
				PlayerPrefsX.SetBool("crateOfferExpired", true);
				PlayerPrefs.Save();
			}
		}

		/// <summary>
		/// Adds to the lifetime star total, submits the new total to the TopCommanders leaderboard
		/// and persists it under "TotalStars".
		/// </summary>
		public void UpdateTotalStars(int amount){
			m_TotalStars += amount;
			Leaderboards.TopCommanders.SubmitScore(m_TotalStars);
			PlayerPrefs.SetInt("TotalStars", m_TotalStars);
			PlayerPrefs.Save();	
		}

		/// <summary>
		/// Counts crates in state 0, waiting in a slot. The state checks here use 0 for waiting, 1
		/// for processing and 2 for ready to collect.
		/// </summary>
		public int GetPendingCratesToOpen(){
			int crates = 0;
			for(int i = 0; i < m_PendingCrates.Count; i++){
				if(pendingCrates[i].crateState == 0){
					crates++;
				}
			}
			return crates;
		}

		/// <summary>
		/// Returns the type of the first waiting crate in list order. It returns 0 when none is
		/// waiting, which looks the same as a crate of type 0.
		/// </summary>
		public int GetTypeOfFirstPendingCrate(){
			int type = 0;
			for(int i = 0; i < m_PendingCrates.Count; i++){
				if(pendingCrates[i].crateState == 0){
					type = pendingCrates[i].crateType;
					break;
				}
			}
			return type;
		}

		public int GetPendingCratesToCollect(){
			int ready = 0;
			for(int i = 0; i < m_PendingCrates.Count; i++){
				if(pendingCrates[i].crateState == 2){ //ready to be opened
					ready++;
				}
			}
			return ready;
		}

		/// <summary>
		/// Unlike GetTypeOfFirstPendingCrate, this does not stop at a match, so it returns the type
		/// of the last ready crate in list order, or 0 when none is ready.
		/// </summary>
		public int GetTypeOfCrateReady(){
			int type = 0;
			for(int i = 0; i < m_PendingCrates.Count; i++){
				if(pendingCrates[i].crateState == 2){ //ready to be opened
					type = pendingCrates[i].crateType;
				}
			}
			return type;
		}

		/// <summary>
		/// Returns the first crate in state 2, or null when no crate is ready.
		/// </summary>
		public CrateBasicInfo GetCrateReadyToBeOpen(){
			for(int i = 0; i < m_PendingCrates.Count; i++){
				if(pendingCrates[i].crateState == 2){ //ready to be opened
					return pendingCrates[i];
				}
			}
			return null;
		}

		public int GetPendingCratesProcessing(){
			int processing = 0;
			for(int i = 0; i < m_PendingCrates.Count; i++){
				if(pendingCrates[i].crateState == 1){
					processing++;
				}
			}
			return processing;
		}

		/// <summary>
		/// Keeps overwriting on each match, so it returns the type of the last processing crate, or
		/// 0 when none is processing.
		/// </summary>
		public int GetTypeOfProcessingCrate(){
			int type = 0;
			for(int i = 0; i < m_PendingCrates.Count; i++){
				if(pendingCrates[i].crateState == 1){
					type = pendingCrates[i].crateType;
				}
			}
			return type;
		}

		/// <summary>
		/// Builds a save snapshot with one FrigateSavedData per entry of m_FrigateInfo, in the same
		/// order.
		/// </summary>
		public FrigateSavedData [] GetFrigatesDataToSave(){
			FrigateSavedData [] frigates;
			int frigatesCount = m_FrigateInfo.Length;
			frigates = new FrigateSavedData[frigatesCount];
			for(int i = 0; i < frigatesCount;i++){
				frigates[i] = new FrigateSavedData(m_FrigateInfo[i]);
			}
			return frigates;	
		}

		public bool FrigateUnlocked(int frigateId){
			for(int i = 0; i < m_FrigateInfo.Length; i++){
				if(m_FrigateInfo[i].frigateId == frigateId){
					return m_FrigateInfo[i].unlocked;
				}
			}
			return false;
		}

		/// <summary>
		/// Wraps each pending crate for saving. It returns null instead of an empty array when no
		/// crates are pending. The offer, deal and daily reward helpers below follow the same rule.
		/// </summary>
		public CratesData [] GetPendingCrates() {
			CratesData [] cratesData;
			int cratesCount = m_PendingCrates.Count;
			if(cratesCount > 0){
				cratesData = new CratesData[cratesCount];
				for(int i = 0 ; i < cratesCount; i++){
					cratesData[i] = new CratesData(m_PendingCrates[i]);
				}
				return cratesData;
			}
			return null;
		}

		public OfferData [] GetCurrentOffers() {
			OfferData [] offerData;
			int offerCount = m_DayOffers.Count;
			if(offerCount > 0){
				offerData = new OfferData[offerCount];
				for(int i = 0 ; i < offerCount; i++){
					offerData[i] = new OfferData(m_DayOffers[i]);
				}
				return offerData;
			}
			return null;
		}

		public DailyDealData [] GetCurrentDeals() {
			DailyDealData [] dealData;
			int dealsCount = m_DayDeals.Count;
			if(dealsCount > 0){
				dealData = new DailyDealData[dealsCount];
				for(int i = 0 ; i < dealsCount; i++){
					dealData[i] = new DailyDealData(m_DayDeals[i]);
				}
				return dealData;
			}
			return null;
		}

		public DailyRewardSavedData [] GetCurrentDRToSave() {
			DailyRewardSavedData [] dailyRewardSavedData;
			int count = m_DailyRewards.Count;
			if(count > 0){
				dailyRewardSavedData = new DailyRewardSavedData[count];
				for(int i = 0 ; i < count; i++){
					dailyRewardSavedData[i] = new DailyRewardSavedData(m_DailyRewards[i]);
				}
				return dailyRewardSavedData;
			}
			return null;
		}

		/// <summary>
		/// Wraps each deck for saving. When there are no decks, it logs a warning, rebuilds the
		/// defaults and calls itself again. The second call succeeds because ResetPlayerDecks adds
		/// m_NumberOfDecks decks.
		/// </summary>
		public DeckData [] GetCurrentDecks(){
			DeckData [] decksData;
			int decksCount = m_PlayerDecks.Count;

			if(m_PlayerDecks != null && decksCount > 0){
				decksData = new DeckData[decksCount];
				for(int i = 0; i < decksCount; i++){
					decksData[i] = new DeckData(m_PlayerDecks[i]);
				}
				return decksData;
			}
			Debug.Log("Warning! No previous card decks");
			ResetPlayerDecks();
			return GetCurrentDecks();
		}



		/// <summary>
		/// Replaces the deck list with three identical decks built from the database's initial deck
		/// ids, each created with a second argument of 0, and selects deck 0. It does not save. The
		/// next SaveDecks call writes the new list.
		/// </summary>
		void ResetPlayerDecks(){
			m_PlayerDecks = new List<DeckBasicInfo>();
			m_PlayerDecks.Clear();
			for(int i = 0 ; i < m_NumberOfDecks; i++){
				m_PlayerDecks.Add(DeckBasicInfo.Create(m_Database.gameCards.initialDeckIds.ToArray(), 0));
			}
			m_CurrentDeck = 0;
		}




		//Only be able to buy and generate daily deal
		public void ConsumeOffer(int cardId){
			int offerCount = m_DayOffers.Count;
			if(offerCount > 0){
				for(int i = 0; i < offerCount; i++){
					if(m_DayOffers[i].cardId == cardId){
						m_DayOffers[i].purchased = true;
					}
				}
				SaveLoadManager.SaveOffers();
			}
		}

		//Only be able to buy and generate daily deal
		public void ConsumeDeal(int dealId){
			int offerCount = m_DayDeals.Count;
			if(offerCount > 0){
				for(int i = 0; i < offerCount; i++){
					if(m_DayDeals[i].dealId == dealId){
						m_DayDeals[i].consumed = true;
					}
				}
				SaveLoadManager.SaveDeals();
			}
		}

		/// <summary>
		/// Marks the reward with that id as claimed and persists all daily rewards.
		/// </summary>
		public void ClaimDailyReward(int dailyRewardId) {
			int offerCount = m_DailyRewards.Count;
			if(offerCount > 0){
				for(int i = 0; i < offerCount; i++){
					if(m_DailyRewards[i].dailyRewardId == dailyRewardId){
						m_DailyRewards[i].claimed = true;
					}
				}
				SaveLoadManager.SaveDailyRewads();
			}
		}

		/// <summary>
		/// Advances the daily reward day through 0–6. Moving past day 6 wraps to 0 and extends the
		/// week streak. For example, day 6 becomes 7, which resets to 0 and adds one week. Nothing
		/// is saved here.
		/// </summary>
		public void IncrementNextDailyReward() {
			m_DailyRewardDay++;
			if(m_DailyRewardDay > 6){
				m_DailyRewardDay = 0;
				m_ConsecutiveWeeks++;
			}
		}

		/// <summary>
		/// Same as ConsumeDeal, but it matches on the deal's card id, so every deal for that card
		/// is consumed.
		/// </summary>
		public void ConsumeCardPackDeal(int cardId){
			int offerCount = m_DayDeals.Count;
			if(offerCount > 0){
				for(int i = 0; i < offerCount; i++){
					if(m_DayDeals[i].cardId == cardId){
						m_DayDeals[i].consumed = true;
					}
				}
				SaveLoadManager.SaveDeals();
			}
		}
		
		
		/// <summary>
		/// The index must lie within m_GameEvents. m_PlayingEvent is set along with the event so
		/// PlayingHardEvent can tell which event is being played.
		/// </summary>
		public void SetActiveEvent(int gameEventId) {
			m_ActiveEvent =  m_GameEvents[gameEventId];
			m_PlayingEvent = gameEventId;
		}
		
		
		public void ResetGameEvent(int eventId){
			if(m_GameEvents[eventId] != null) {
				m_GameEvents[eventId].ResetGameEvent();
			}
		}
		
		
		//Playing event
		public bool PlayingHardEvent(){
			
			// Only event index 1 counts as the hard event. Every other index returns false.
			switch(m_PlayingEvent){
			case 1:
				return true;
			default:
				return false;
			}
		}
		
		/// <summary>
		/// Returns the event's save data, or null when that slot holds no event.
		/// </summary>
		public BattleEventData GetGameEventInfoToSave(int eventId){
			if(m_GameEvents[eventId] != null) {
				return m_GameEvents[eventId].GetInfoToSave();
			}
			return null;
		}
		
		/// <summary>
		/// Counts how many thresholds in playerLvlPoints the points meet. The result is the level,
		/// and the table does not need to be sorted. For example, thresholds {100, 250, 500} with
		/// 300 points give level 2.
		/// </summary>
		int GetNewPlayerLvl(int lvlPoints){
			int [] lvlArray = m_Database.playerLvlPoints;
			int lvlSatisfied = 0;
			for(int i = 0; i < lvlArray.Length; i++){
				if(lvlPoints >= lvlArray[i]){
					lvlSatisfied++;
				}
			}
			return lvlSatisfied;
		}

		/// <summary>
		/// Rebuilds all player state. The load order matters: the database cache comes first, then
		/// profile data, cards, frigates, events, campaign, crates, deals, decks, PlayerPrefs
		/// flags, tutorial and story state, weekly event, daily rewards, rage-quit detection and
		/// the final tutorial decision. Each section loads saved data when present and otherwise
		/// writes defaults. Scheduled local notifications are cancelled first, and DataManager
		/// reschedules the next-day notification near the end.
		/// </summary>
		public void InitPlayerWithDefaultData(){
			UniLocalNotification.Initialize();
			UniLocalNotification.CancelAll();
			
			m_DataManager = DataManager.Instance;
			m_Database = m_DataManager.gameDatabase;

			PlayerData savePlayerData = SaveLoadManager.LoadPlayerData();

			if(savePlayerData != null){
				// The currency array is read as 0 coins, 1 elixir, 2 chips, 3 gems. Coins are
				// capped at m_PlayerCoinsLimit. The others are only kept from going negative.
				m_PlayerCoins =  Mathf.Clamp(savePlayerData.currencies[0], 0, m_PlayerCoinsLimit);
				m_PlayerElixir =  Mathf.Clamp(savePlayerData.currencies[1], 0, int.MaxValue);
				m_PlayerChips =  Mathf.Clamp(savePlayerData.currencies[2], 0, int.MaxValue);
				m_PlayerGems =  Mathf.Clamp(savePlayerData.currencies[3], 0, int.MaxValue);

				// Copies exactly four entries, so the saved lastDeck must hold at least four ids.
				m_PlayerDeck = new int[4];
				for(int i = 0; i < 4; i++){
					m_PlayerDeck[i] = savePlayerData.lastDeck[i];
				}
				m_LvlPoints = savePlayerData.playerLvlPoints;
				
				// The level is recomputed from points instead of trusting the saved level, so a
				// changed threshold table moves players to the matching level. A mismatch is only
				// logged.
				int newLvl = GetNewPlayerLvl(m_LvlPoints);
				if(newLvl != savePlayerData.playerLvl){
					Debug.Log ("Changed LVL progression");
				}

				m_PlayerLvl = newLvl;
				m_CampaingPoints = savePlayerData.campaignPoints;
				m_CampaingSector = savePlayerData.campaignSector;

				//Just to make sure that the store is unlocked once we completed any battle!
				if(m_CampaingSector >= 1){
					m_StoreUnlocked = true;
					if(!PlayerPrefs.HasKey("StoreMask")){
						PlayerPrefs.SetInt("StoreMask", 1);
						PlayerPrefs.Save();
					}
				}else if(PlayerPrefs.HasKey("StoreMask")){
					m_StoreUnlocked = true;
				}else{
					m_StoreUnlocked = false;
				}

				// Pulls saved trophies into the current sector's range [min, max-1]. For example,
				// with min 100 and max 200, a saved 250 becomes 199 and a saved 50 becomes 100.
				// Crossing max is left to ModifySectorInfluence, which performs the promotion.
				int minPointsOfSector = m_Database.GetMinPointsOfSector((SectorType)m_CampaingSector);
				int maxPointsOfSector = m_Database.GetMaxPointsOfSector((SectorType)m_CampaingSector);

				if(m_CampaingPoints < minPointsOfSector){
					m_CampaingPoints = minPointsOfSector;
				}

				if(m_CampaingPoints >= maxPointsOfSector){
					m_CampaingPoints = maxPointsOfSector - 1;
				}

				// Free crates are restored as saved here. The 0–2 clamp is applied only by
				// UpdateAccumulatedCrates.
				m_AccumulatedCrates = savePlayerData.freeCrates;
				m_ReceivedCards = savePlayerData.accumulatedCards;

				//Sentence to unlock crate tab
				HasTabsUnlocked();

				//Loading custom tutorial states;
				ReadCustomTutorialStates();
				//Config the pvp
				ReadPvPCrate();

				// For a profile already holding its first PvP crate, the daily reward timer is
				// reset once, guarded by the InitDailyRewardTimer key.
				if(m_FirstCrate){
					ResetDailyRewardTimerForFirstTime();
				}

			}else{
				// New game: starting currencies come from the database and chips stay at 0. Two
				// free crates are granted, which is the same cap UpdateAccumulatedCrates uses.
				m_PlayerCoins = m_Database.playerInitialCoins;
				m_PlayerElixir = m_Database.playerInitialElixir;
				m_PlayerGems = m_Database.playerInitialGems;
				//Configure the custom states
				ResetUnlockedTabs();

				//Reset completedTutorials
				ResetCustomTutorials();

				//Reset PvP reward system
				ResetPvPCrate();



				//RESET
				m_PlayerLvl = 0;
				m_LvlPoints = 0;
				m_CampaingPoints = 0;
				m_CampaingSector = 0;
				m_AccumulatedCrates = 2;
				m_ReceivedCards = 0;

				m_StoreUnlocked = false;
			}

			// Lifetime battle counters are read from PlayerPrefs, and this session's counters
			// start at zero.
			ReadPreviousBattleStats();
			ResetSessionAttributes();

			//Deck Loading from disk
			
			SavedCardsGame savedCards = SaveLoadManager.LoadSavedCards();
			// With saved cards, the collection is built from the database and then overlaid with
			// the saved card data. Without them, the initial deck becomes m_PlayerDeck and either
			// every card or only the first four initial cards are unlocked, depending on
			// unlockAllCards.
			if(savedCards != null){
				m_SelectedFrigate = m_Database.frigates[0];
				m_FieldCards = FieldCardCollection.Create(m_Database.GetCardCollection());
				m_FieldCards.InitCardsWithCardData(savedCards.cards);
			}else{
				m_PlayerDeck = m_Database.gameCards.initialDeckIds.ToArray();
				m_SelectedFrigate = m_Database.frigates[0];
				
				m_FieldCards = FieldCardCollection.Create(m_Database.GetCardCollection());
				if(m_Database.unlockAllCards){
					UnlockAllFieldCards();
				}else{
					UnlockInitialDeck(m_PlayerDeck);
				}
			}

			//Frigates BasicInfo;
			SavedGameFrigates savedGameFrigates = SaveLoadManager.LoadSavedFrigates();
			// Saved frigate state is used when present, otherwise unlocks come from the database's
			// initial list. InitStoryModeStatus later unlocks reward frigates into this same
			// array, so this load must come first.
			if(savedGameFrigates != null){
				InitGameFrigateBasicInfo(savedGameFrigates.frigates);
			}else{
				ResetGameFrigatesBasicInfo();
			}

			//Game Events
			SavedGameEvents savedGameEvents = SaveLoadManager.LoadSavedEvents();
			// The active event is created from definition 0 and then overwritten with the saved
			// active-event data. Each event is created with its saved frigate id, so the saved
			// gameEvents array must have at least as many entries as there are definitions.
			if(savedGameEvents != null){
				m_ActiveEvent = GameEventData.Create(m_Database.gameEventDefinitions[0], -1);
				m_ActiveEvent.InitGameEvent(savedGameEvents.activeEvent);
				m_GameEvents = new GameEventData[m_Database.gameEventDefinitions.Count];
				for(int i = 0 ; i < m_Database.gameEventDefinitions.Count; i++){
					m_GameEvents[i] = GameEventData.Create(m_Database.gameEventDefinitions[i], savedGameEvents.gameEvents[i].m_FrigateId);
					m_GameEvents[i].InitGameEvent(savedGameEvents.gameEvents[i]);
				}
			}else{
				// Without saved events, every event starts with frigate id -1 and event 0 becomes
				// the active one.
				m_GameEvents = new GameEventData[m_Database.gameEventDefinitions.Count];
				for(int i = 0 ; i < m_Database.gameEventDefinitions.Count; i++){
					m_GameEvents[i] = GameEventData.Create(m_Database.gameEventDefinitions[i], -1);
				}
				m_ActiveEvent = m_GameEvents[0];
				m_PlayingEvent = 0;
			}

			//Campaign Mode

			SavedCampaignData savedCampaignData = SaveLoadManager.LoadSavedCampaign();
			// Restores the campaign frigate, enemy portrait and enemy deck. Without a save, an
			// empty campaign with frigate id -1 is created.
			if(savedCampaignData != null){
				m_ActiveCampaign = new CampaignData(savedCampaignData.m_FrigateId);
				m_ActiveCampaign.AssignEnemy(savedCampaignData.m_PortraitId);
				m_ActiveCampaign.stageToBattle.ModifyDeck(
					Deck.Create(savedCampaignData.enemyUnitsIds,savedCampaignData.enemyUnitsLvls));
			}else{
				m_ActiveCampaign = new CampaignData(-1);
			}

			SavedCratesData savedCrates = SaveLoadManager.LoadSavedCrates();
			// Starts from four empty slots, then re-adds each saved crate and marks its slot
			// occupied. A crate saved mid-opening restores m_ProcessingSlot. The crate badges are
			// then refreshed through MenuManager.
			if(savedCrates != null){
				//Load from here
				ResetCratesInfo();
						
				int count;
				if(savedCrates.crates != null){
					count = savedCrates.crates.Length;
				}else{
					count = 0;
				}
				
				for(int i = 0; i < count; i++){
					m_PendingCrates.Add(CrateBasicInfo.Create(savedCrates.crates[i]));
					m_EmptySlots[savedCrates.crates[i].m_CrateSlot] = false;
					if(savedCrates.crates[i].m_CrateState == (int)CrateState.Processing){
						m_ProcessingSlot = savedCrates.crates[i].m_CrateSlot;
					}
				}
				MenuManager.instance.RefreshCrateBadges();
			}else{
				ResetCratesInfo();
			}

			//Load the card Deals here
			SavedDealsData savedDails = SaveLoadManager.LoadSavedDeals();
			if(savedDails != null){
				int count;
				if(savedDails.deals != null){
					count = savedDails.deals.Length;
				}else{
					count = 0;
				}
				// Exactly six saved deals are required, matching the six that RegenerateDailyDeals
				// creates. Any other count throws the saved deals away and rebuilds them.
				if(count != 6){ //Re generate the deals if their lenght has been modified
					RegenerateDailyDeals();
				}else{
					ResetDailyDealsInfo();
					for(int i = 0 ; i < count; i++){
						m_DayDeals.Add(DailyDealBasicInfo.Create(savedDails.deals[i]));
					}
				}
			}else{
				RegenerateDailyDeals();
			}
			
			SavedDecksData savedDecks = SaveLoadManager.LoadSavedDecks();
			// A saved deck list with entries is restored together with the selected index. An
			// empty or missing list falls back to the three default decks.
			if(savedDecks != null){
				int decksCount;
				if(savedDecks.m_Decks != null){
					decksCount = savedDecks.m_Decks.Length;
				}else{
					decksCount = 0;
				}
				
				if(decksCount > 0){
					m_PlayerDecks = new List<DeckBasicInfo>();
					m_PlayerDecks.Clear();
					for(int i = 0; i < decksCount; i++){
						m_PlayerDecks.Add(DeckBasicInfo.Create(savedDecks.m_Decks[i]));
					}
					m_CurrentDeck = savedDecks.m_SelectedDeck;
				}else{
					ResetPlayerDecks();
				}
			}else{
				ResetPlayerDecks();
			}


			//Local Notifications stuffs
			if(PlayerPrefs.HasKey("eventNotif")){
				m_EventNotifications = PlayerPrefs.GetInt("eventNotif");
			}else{
				m_EventNotifications = 0;
			}

			if(PlayerPrefs.HasKey("cratesNotif")){
				m_FreeCrateNotifications = PlayerPrefs.GetInt("cratesNotif");
			}else{
				m_FreeCrateNotifications = 0;
			}

			m_ShowedOrbExPopup = false;
			m_OnlineBattle = m_FriendBattle = false;
			m_CooldownBoost = 1f;
			// The default portrait is faction 3 portrait 7, which InitPortraitsUnlocked always
			// unlocks, so the default is selectable.
			if(SavedPortraitInfo()){
				m_PortraitId = PlayerPrefs.GetInt("PlayerPortraitId");
				m_FactionId = PlayerPrefs.GetInt("PlayerFactionId");
			}else{
				m_PortraitId = 7;
				m_FactionId = 3;
			}

			// An empty saved name is replaced by "YOURNAME" and stored. With no saved name, a
			// localized placeholder is shown but not stored, so SavedPlayerName stays false until
			// the player sets one.
			if(SavedPlayerName()){
				PlayerPrefs.SetInt("nameSet", 1);
				m_PlayerName = PlayerPrefs.GetString("PlayerName");
				if(string.IsNullOrEmpty(m_PlayerName)){
					UpdatePlayerName("YOURNAME");
				}
			}else{
				m_PlayerName = Language.Get("ENTER_NAME");
			}
			
			// A missing room key is created empty, so the key exists from now on.
			if(PlayerPrefs.HasKey("RoomKey")){
				m_ActualRoomPassword = PlayerPrefs.GetString("RoomKey");
			}else{
				m_ActualRoomPassword = string.Empty;
				UpdateRoomPassword(string.Empty);
			}
			
			// The order of these calls matters. LoadTutorialInfo sets m_InTutorial and
			// m_TutorialBattle, which InitStoryModeStatus reads on first run. RecoveryMaxTrophies
			// and CheckIfWeAreFightingAgaintsBoss need the campaign points and sector loaded
			// above. ForceStoreUnlocked overrides the store flag computed earlier. DoubleCheck
			// creates three card offers when the offer list is missing or short.
			LoadTutorialInfo();
			RecoverTotalStars();
			RecoveryMaxTrophies();
			RecoveryCrownCrates();
			LoadLanguageProfile();
			InitPortraitsUnlocked();
			InitLimitedArenaCratesPurchased();
			CheckIfWeAreFightingAgaintsBoss();
			InitStoryModeStatus();
			ForceStoreUnlocked();
			DoubleCheck();

			// Restores the weekly event, or creates one and saves it immediately so the next
			// launch finds it.
			SavedWeeklyEventData savedWeeklyEventData = SaveLoadManager.LoadWeeklyEventData();
			if(savedWeeklyEventData != null){
				m_WeeklyEvent = WeeklyEvent.CreateWeeklyEvent(savedWeeklyEventData);
			}else{
				m_WeeklyEvent = WeeklyEvent.CreateWeeklyEvent();
				SaveLoadManager.SaveWeeklyEvent();
			}

			//Daily Reward Implementation
			SavedDailyRewardData savedDailyRewardData = SaveLoadManager.LoadSavedDailyRewards();
			// Restores the reward week and streak. A claimed seventh reward (index 6, so at least
			// seven must be saved) means the week is over: the day returns to 0, the streak grows
			// and new rewards are generated. Otherwise a running streak is broken once the reward
			// deadline is more than one dailyRewardDayDuration in the past.
			if(savedDailyRewardData != null) {
				int count;
				if(savedDailyRewardData.dailyRewards != null) {
					count = savedDailyRewardData.dailyRewards.Length;
				}else{
					count = 0;
				}	

				if(count > 0){
					ResetDailyRewardsInfo();
					m_DailyRewardDay = savedDailyRewardData.m_DailyRewardDay;
					m_ConsecutiveWeeks = savedDailyRewardData.m_WeekStreak;
					
					for(int i =  0; i < count; i++){
						m_DailyRewards.Add(DailyReward.Create(savedDailyRewardData.dailyRewards[i]));
					}
					if(m_DailyRewards[6].claimed){
						m_DailyRewardDay = 0;
						m_ConsecutiveWeeks++;
						RegenerateDailyRewards();
					}else{
						// Time left until the reward deadline, computed from UnbiasedTime. A
						// negative value means the deadline has passed.
						TimeSpan timer = DataManager.Instance.dailyRewardTime - UnbiasedTime.Instance.Now();

						if(m_DailyRewardDay != 0 || m_ConsecutiveWeeks != 0) {
							// For example, with a duration of 86400 seconds and a deadline 30
							// hours ago, TotalSeconds is -108000, which is below -86400. The
							// streak and day reset, rewards are regenerated and the timer
							// restarts.
							if(timer.TotalSeconds < 0 && timer.TotalSeconds < -m_Database.dailyRewardDayDuration){//Not claimed but the time passed for the daily reward, reset the configuration
							m_DailyRewardDay = 0;
							m_ConsecutiveWeeks = 0;	
							RegenerateDailyRewards();
							DataManager.Instance.ResetDailyRewardTimer();
							}
						}
					}
				}else{
					m_DailyRewardDay = 0;
					m_ConsecutiveWeeks = 0;
					RegenerateDailyRewards();
				}
			}else{
				m_DailyRewardDay = 0;
				m_ConsecutiveWeeks = 0;
				RegenerateDailyRewards();
			}

			DataManager.Instance.SetLocalNotificationForNextDay();

			// A stored value of 1 at startup marks an online match that did not end cleanly. The
			// rage-quit flag is raised and the key removed, so it is reported only once.
			if(PlayerPrefs.HasKey("PlayingOnlineGame")) {
				switch(PlayerPrefs.GetInt("PlayingOnlineGame")) {
				case 1:
					m_RageQuit = true;
					PlayerPrefs.DeleteKey("PlayingOnlineGame");
					PlayerPrefs.Save();
					break;
				default:
					m_RageQuit = false;
					break;
				}
			}else{
				m_RageQuit = false;
			}

			// Story progress has the final say on the tutorial flag. Any act above 0, or a mission
			// above 3 in act 0, ends the tutorial. Otherwise the tutorial is forced on, so act 0
			// mission 3 is still tutorial.
			if(m_MaxUnlockedAct > 0){
				m_InTutorial = false;
			}else{
				if(m_MaxUnlockedMission > 3){
					m_InTutorial = false;
				}else{
					m_InTutorial = true;
				}
			}
		}

		/// <summary>
		/// Resets the daily reward timer on the first call ever. The key written here blocks every
		/// later call.
		/// </summary>
		public void ResetDailyRewardTimerForFirstTime(){
			if(!PlayerPrefs.HasKey("InitDailyRewardTimer")){
				PlayerPrefs.SetInt("InitDailyRewardTimer", 1);
				DataManager.Instance.ResetDailyRewardTimer();
			}
		}

		/// <summary>
		/// Reads each tab's saved flag. A missing key unlocks that tab and writes it as unlocked.
		/// InitPlayerWithDefaultData calls this only for existing profiles.
		/// </summary>
		void HasTabsUnlocked(){
			//Store
			if(PlayerPrefs.HasKey("unlockedStore")){
				m_UnlockedStoreTab = PlayerPrefsX.GetBool("unlockedStore");
			}else{
				UnlockStoreTab();
			}
			
			//Fleet
			if(PlayerPrefs.HasKey("unlockedCollection")){
				m_UnlockedFleetTab = PlayerPrefsX.GetBool("unlockedCollection");
			}else{
				UnlockFleetTab();
			}
			
			//Crates
			if(PlayerPrefs.HasKey("unlockedCratesTab")){
				m_UnlockedCratesTab = PlayerPrefsX.GetBool("unlockedCratesTab");
			}else{
				UnlockCratesTab();
			}
		}

		/// <summary>
		/// New profiles start with the store, fleet and crates tabs all locked, and the three keys
		/// are written as false.
		/// </summary>
		void ResetUnlockedTabs(){
			
			m_UnlockedStoreTab = m_UnlockedFleetTab = m_UnlockedCratesTab = false;
			PlayerPrefsX.SetBool("unlockedCratesTab", false);
			PlayerPrefsX.SetBool("unlockedCollection", false);
			PlayerPrefsX.SetBool("unlockedStore", false);
			PlayerPrefs.Save();
		}

		/// <summary>
		/// Reads both custom tutorial flags. A missing key marks that tutorial completed, so an
		/// existing profile never sees it.
		/// </summary>
		void ReadCustomTutorialStates(){
			//Fleet tutorial completed
			if(PlayerPrefs.HasKey("completedFleetTutorial")){
				m_CompletedFleetTutorial = PlayerPrefsX.GetBool("completedFleetTutorial");
			}else{ //No show up EVER again!
				FleetTutorialCompleted();
			}
			
			//Crates tutorial completed
			if(PlayerPrefs.HasKey("completedCratesTutorial")){
				m_CompletedCratesTutorial = PlayerPrefsX.GetBool("completedCratesTutorial");
			}else{ //No showup EVER again
				CratesTutorialCompleted();
			}
		}

		/// <summary>
		/// New profiles start with both custom tutorials pending, stored as false.
		/// </summary>
		void ResetCustomTutorials(){
			
			m_CompletedFleetTutorial = false;
			PlayerPrefsX.SetBool("completedFleetTutorial", false);
			PlayerPrefs.Save();
			
			m_CompletedCratesTutorial = false;
			PlayerPrefsX.SetBool("completedCratesTutorial", false);
			PlayerPrefs.Save();
		}

		/// <summary>
		/// Reads the first-PvP-crate flag. When the key is missing, the crates tutorial is marked
		/// completed and the first crate is granted.
		/// </summary>
		public void ReadPvPCrate(){
			//Set First pvp Crate
			if(PlayerPrefs.HasKey("firstCrate")){
				m_FirstCrate = PlayerPrefsX.GetBool("firstCrate");
			}else{
				CratesTutorialCompleted();
				FirstPvPCrate();
			}
		}

		/// <summary>
		/// Clears the first-crate flag in memory and in PlayerPrefs.
		/// </summary>
		public void ResetPvPCrate(){
			m_FirstCrate = false;
			PlayerPrefsX.SetBool("firstCrate", false);
			PlayerPrefs.Save();
		}

		/// <summary>
		/// Marks the first PvP crate as given and persists it.
		/// </summary>
		public void FirstPvPCrate(){
			m_FirstCrate = true;
			PlayerPrefsX.SetBool("firstCrate", true);
			PlayerPrefs.Save();
		}

		public void FleetTutorialCompleted(){
			m_CompletedFleetTutorial = true;
			PlayerPrefsX.SetBool("completedFleetTutorial", true);
			PlayerPrefs.Save();
		}

		public void CratesTutorialCompleted(){
			m_CompletedCratesTutorial = true;
			PlayerPrefsX.SetBool("completedCratesTutorial", true);
			PlayerPrefs.Save();
		}

		public void UnlockCratesTab() {
			m_UnlockedCratesTab = true;
			PlayerPrefsX.SetBool("unlockedCratesTab", true);
			PlayerPrefs.Save();
		}
		public void UnlockFleetTab() {
			m_UnlockedFleetTab = true;
			PlayerPrefsX.SetBool("unlockedCollection", true);
			PlayerPrefs.Save();
		}
		public void UnlockStoreTab() { 
			m_UnlockedStoreTab = true;
			PlayerPrefsX.SetBool("unlockedStore", true);
			PlayerPrefs.Save();
		}
		
		/// <summary>
		/// Final repair pass after loading. Offers are rebuilt when fewer than three exist, and
		/// crate slots are recreated when they are missing.
		/// </summary>
		void DoubleCheck(){
			if(m_DayOffers == null || m_DayOffers.Count < 3){
				ResetOffersInfo();
				GenerateCardOffers();
			}
			if(m_EmptySlots == null) {
				ResetCratesInfo();
			}
		}

		/// <summary>
		/// The player stays in tutorial while fewer than trainingBattles tutorial battles are
		/// recorded. On the very first run both notification types are enabled and a count of 0 is
		/// stored. The skip flag is read separately, where a stored 1 means skipped.
		/// </summary>
		void LoadTutorialInfo(){
			if(PlayerPrefs.HasKey("TutorialBattles")){
				m_TutorialBattle = PlayerPrefs.GetInt("TutorialBattles");
				if(m_TutorialBattle < m_Database.trainingBattles){
					m_InTutorial = true;
				}else{
					m_InTutorial = false;
				}

			}else{
				EnableEventNotifications();
				EnableFreeCratesNotifications();

				m_InTutorial = true;
				m_TutorialBattle = 0;
				PlayerPrefs.SetInt("TutorialBattles", m_TutorialBattle);
				PlayerPrefs.Save();
			}
			if(PlayerPrefs.HasKey("TutorialSkipped")){
				if(PlayerPrefs.GetInt("TutorialSkipped") == 1){
					PlayerManager.Instance.skipTutorial = true;
				}else{
					PlayerManager.Instance.skipTutorial = false;
				}
			}else{
				PlayerManager.Instance.skipTutorial = false;
			}
		}

		/// <summary>
		/// Records the act and mission being played. CompleteStoryMission compares these against
		/// the unlocked frontier.
		/// </summary>
		public void SetActiveActMission(int act, int missionId){
			m_CurrentAct = act;
			m_MissionCurrentAct = missionId;
			m_ActiveActMission = new ActMissionData(act,missionId);
		}

		/// <summary>
		/// Sends the app event for the tutorial step being finished. Any step above 3 is reported
		/// with the last step's description.
		/// </summary>
		void LogTutorial(){
			Dictionary<string,object> parameters = new Dictionary<string, object>();
			parameters["fb_content_id"] = ("tutorial_missio_" + m_TutorialBattle);
			switch(m_TutorialBattle){
			case 0:
				parameters["fb_description"] = "First tutorial step, TITAN EXPLANATION";
				break;
			case 1:
				parameters["fb_description"] = "Second tutorial step, LANER EXPLANATION";
				break;
			case 2:
				parameters["fb_description"] = "Third tutorial step, THREELANER EXPLANATION";
				break;
			case 3:
			default:
				parameters["fb_description"] = "Last tutorial step, POWER EXPLANATION";
				break;
			}

			parameters["fb_success"] = "1";

			FB.LogAppEvent("fb_mobile_tutorial_completion",parameters:parameters);
		}

		/// <summary>
		/// Counts one finished tutorial battle until trainingBattles is reached, logging analytics
		/// for each. Reaching the limit ends the tutorial and resets consecutive wins in
		/// DataManager. For example, with trainingBattles 4, going from 3 to 4 finishes the
		/// tutorial. The count is saved after every step.
		/// </summary>
		public void IncrementTutorialBattles(){
			if(m_TutorialBattle < m_Database.trainingBattles){
				AnalyticsHelper.instance.LogEvent("BattleResultView", "Training", "Mission_" + m_TutorialBattle);
				LogTutorial();
				m_TutorialBattle++;
				if(m_TutorialBattle == m_Database.trainingBattles){
					Debug.Log("TUTORIAL FINISHED");
					AnalyticsHelper.instance.LogEvent("BattleResultView", "Training", "Completed");
					m_InTutorial = false;
					DataManager.Instance.ResetConsecutiveWins();
				}
				PlayerPrefs.SetInt("TutorialBattles", m_TutorialBattle);
				PlayerPrefs.Save();
			}
		}

		/// <summary>
		/// Four free slots, an empty pending list and no crate processing.
		/// </summary>
		void ResetCratesInfo(){
			m_EmptySlots =  new bool[4]{
				true,true,true,true
			};
			m_PendingCrates = new List<CrateBasicInfo>();
			m_PendingCrates.Clear();
			m_ProcessingSlot = -1;
		}

		/// <summary>
		/// Replaces the campaign with an empty one using frigate id -1, the same state used when no
		/// campaign is saved.
		/// </summary>
		public void CreateAnActiveCampaign(){
			//Reset
			m_ActiveCampaign = new CampaignData(-1);
		}

		//Crown
		public bool IncrementCrownVictories() {
			// Adds one victory until winsToShipment is reached. It returns false and changes
			// nothing once the counter is full.
			if(m_CrownVictories < m_Database.winsToShipment){
				m_CrownVictories++;
				PlayerPrefs.SetInt("crownVictories", m_CrownVictories);
				PlayerPrefs.Save();
				return true;
			}
			return false;
		}

		//Powered by stars
		public bool IncrementCrownVictories(int nStars) {
			// Stars always count toward the lifetime total, even when the crown counter is full.
			// The counter is clamped to the cap. For example, with a cap of 10, a counter at 9 and
			// 3 stars, it becomes 12, is clamped to 10, and the method returns true.
			UpdateTotalStars(nStars);
			
			if(m_CrownVictories < m_Database.winsToShipment){
				m_CrownVictories+=nStars;
				m_CrownVictories = Mathf.Clamp(m_CrownVictories,0,m_Database.winsToShipment);
				PlayerPrefs.SetInt("crownVictories", m_CrownVictories);
				PlayerPrefs.Save();
				return true;
			}
			return false;
		}


		/// <summary>
		/// Formats progress as "victories/cap", for example "3/10".
		/// </summary>
		public string GetCrownVictories(){
			return m_CrownVictories.ToString() + "/" + m_Database.winsToShipment.ToString();
		}

		/// <summary>
		/// Ready only when the counter equals the cap and no cooldown is running.
		/// CrownRewardCollected starts the cooldown, and ResetCrownVictories clears it.
		/// </summary>
		public bool IsCrownCrateReady(){
			if(!m_CrownCoolDown){
				return (m_CrownVictories == m_Database.winsToShipment);
			}
			return false;
		}

		/// <summary>
		/// Lifetime stars come from PlayerPrefs. When the key is absent, the total starts at 0 and
		/// is written immediately.
		/// </summary>
		void RecoverTotalStars() {
			if(PlayerPrefs.HasKey("TotalStars")){ //There is no need to initialize at 1 since this key only exist in a new game
				m_TotalStars = PlayerPrefs.GetInt("TotalStars");
			}else{
				m_TotalStars = 0;
				PlayerPrefs.SetInt("TotalStars", m_TotalStars);
				PlayerPrefs.Save();
			}	
		}

		/// <summary>
		/// On first run the record is seeded from the trophies already loaded by
		/// InitPlayerWithDefaultData, so this must run after the campaign points are set.
		/// </summary>
		void RecoveryMaxTrophies(){
			if(PlayerPrefs.HasKey("MaxTrophies")){ //There is no need to initialize at 1 since this key only exist in a new game
				m_MaxTrophies = PlayerPrefs.GetInt("MaxTrophies");
			}else{
				m_MaxTrophies = m_CampaingPoints;
				PlayerPrefs.SetInt("MaxTrophies", m_MaxTrophies);
				PlayerPrefs.Save();
			}	

		}

		/// <summary>
		/// Raises and persists the record only when the current trophies exceed it.
		/// </summary>
		void UpdateMaxTrophies() {
			if(m_CampaingPoints > m_MaxTrophies){
				m_MaxTrophies = m_CampaingPoints;
				PlayerPrefs.SetInt("MaxTrophies",m_MaxTrophies);
				PlayerPrefs.Save();
			}
		}

		/// <summary>
		/// Restores the crown counter and cooldown. When no counter is stored, both start cleared
		/// and are written.
		/// </summary>
		void RecoveryCrownCrates() {
			if(PlayerPrefs.HasKey("crownVictories")){ //There is no need to initialize at 1 since this key only exist in a new game
				m_CrownVictories = PlayerPrefs.GetInt("crownVictories");
				m_CrownCoolDown = PlayerPrefsX.GetBool("crownCooldown");
			}else{
				m_CrownVictories = 0;
				m_CrownCoolDown = false;
				PlayerPrefsX.SetBool("crownCooldown", m_CrownCoolDown);
				PlayerPrefs.SetInt("crownVictories", m_CrownVictories);
				PlayerPrefs.Save();
			}	
		}

		/// <summary>
		/// Starts the cooldown so IsCrownCrateReady returns false, and restarts DataManager's crown
		/// timer with waitToNext.
		/// </summary>
		public void CrownRewardCollected() {
			m_CrownCoolDown = true;
			PlayerPrefsX.SetBool("crownCooldown", m_CrownCoolDown);
			DataManager.Instance.ResetCrownCrateTime(m_Database.waitToNext);
			PlayerPrefs.Save();
		}

		/// <summary>
		/// Returns the first offer for that card, or null when none matches.
		/// </summary>
		public OfferBasicInfo GetOffer(int cardId){
			int offerCount = m_DayOffers.Count;
			if(offerCount > 0){
				for(int i = 0; i < offerCount; i++){
					if(m_DayOffers[i].cardId == cardId){
						return m_DayOffers[i];
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the first deal with that id, or null when none matches.
		/// </summary>
		public DailyDealBasicInfo GetDailyDeal(int dealId){
			int dealCount = m_DayDeals.Count;
			if(dealCount > 0){
				for(int i = 0; i < dealCount; i++){
					if(m_DayDeals[i].dealId == dealId){
						return m_DayDeals[i];
					}
				}
			}
			return null;
		}
		
		/// <summary>
		/// Each Reset*Info helper replaces its list with a new empty one, so any lists handed out
		/// earlier no longer track this object's state.
		/// </summary>
		void ResetOffersInfo(){
			m_DayOffers = new List<OfferBasicInfo>();
			m_DayOffers.Clear();
		}
				
		void ResetDailyDealsInfo(){
			m_DayDeals = new List<DailyDealBasicInfo>();
			m_DayDeals.Clear();
		}

		void ResetDailyRewardsInfo() {
			m_DailyRewards = new List<DailyReward>();
			m_DailyRewards.Clear();
		}
		
		/// <summary>
		/// Clears the reward day and week streak in memory only. Nothing is saved.
		/// </summary>
		public void ResetDailyRewardsState() {
			m_DailyRewardDay = 0;
			m_ConsecutiveWeeks = 0;
		}
		
		/// <summary>
		/// Empties the crown counter, ends the cooldown and persists both.
		/// </summary>
		public void ResetCrownVictories() {
			m_CrownVictories = 0;
			m_CrownCoolDown = false;
			PlayerPrefsX.SetBool("crownCooldown", m_CrownCoolDown);
			PlayerPrefs.SetInt("crownVictories", m_CrownVictories);
			PlayerPrefs.Save();
		}

		/// <summary>
		/// Fraction of the crown counter filled. For example, 3 of 10 gives 0.3. Because the
		/// division is in floats, a winsToShipment of 0 produces infinity or NaN instead of an
		/// exception.
		/// </summary>
		public float CrownCoefficient(){
			return ((float)m_CrownVictories /((float)m_Database.winsToShipment));
		}

		/// <summary>
		/// Returns the lowest free slot from 0 to 3, or -1 when all four are taken. If the slot
		/// array is missing, the crate state is rebuilt empty, which also clears pending crates,
		/// and slot 0 is returned.
		/// </summary>
		public int AvailableSlot(){
			if(m_EmptySlots != null) {
				for(int i = 0; i < 4; i+=1){
					if(m_EmptySlots[i]){
						return i;
					}
				}
				return -1;
			}else{
				ResetCratesInfo();
				return 0;
			}
		}

		/// <summary>
		/// Puts a new crate for the given sector into the first free slot, marks that slot taken
		/// and saves. When every slot is full, the crate is only logged and not stored.
		/// </summary>
		public void AddCrateToTheQueene(CrateType aType, int playerSector){
			int availableSlot = AvailableSlot();
			if(availableSlot >= 0) {
				Debug.Log("Adding crate at slot : " + availableSlot);
				CrateBasicInfo aCrateInfo = CrateBasicInfo.Create(aType, playerSector, availableSlot); //Creating a new crate info
				m_EmptySlots[availableSlot] = false;
				m_PendingCrates.Add(aCrateInfo);
				SaveLoadManager.SaveCrates();
			}else{
				Debug.Log("Not free space");
			}
		}

		
		/// <summary>
		/// Starts opening the crate in this slot. The crate's opening time comes from
		/// cratesOpeningTimeCost indexed by crate type and drives DataManager's crate slot timer.
		/// m_ProcessingSlot records which slot the timer belongs to.
		/// </summary>
		public void OpenningCrateAtSlot(int slotId){
			int pendingCratesCount = m_PendingCrates.Count;
			for(int i = 0; i < pendingCratesCount; i++){
				if(m_PendingCrates[i].crateSlot == slotId){
					m_PendingCrates[i].crateState = (int) CrateState.Processing;
					m_ProcessingSlot = slotId;
					float cratesOpeningTime = m_Database.cratesOpeningTimeCost[m_PendingCrates[i].crateType];
					DataManager.Instance.ResetCrateSlotTimer(cratesOpeningTime);
					MenuManager.instance.RefreshCrateBadges();
					SaveLoadManager.SaveCrates();
				}
			}
		}
		
		/// <summary>
		/// Called when the opening finishes. The crate becomes collectable, no slot is processing
		/// any more and the slot timer is deleted.
		/// </summary>
		public void ReadyToOpen(int slotId){
			int pendingCratesCount = m_PendingCrates.Count;
			for(int i = 0; i < pendingCratesCount; i++){
				if(m_PendingCrates[i].crateSlot == slotId){
					m_PendingCrates[i].crateState = (int) CrateState.ReadyToCollect;
					m_ProcessingSlot = -1;
					
					DataManager.Instance.DeleteCrateSlotTimer();
					SaveLoadManager.SaveCrates();
				}
			}
		}
		
		/// <summary>
		/// Removes the crate in this slot, keeping the last match if several share it. It frees the
		/// slot, deletes the "slottimer" key and saves. An empty slot changes nothing.
		/// </summary>
		public void FreeSlot(int slotId){
			CrateBasicInfo destroyCrateInfoBase = null;
			int pendingCratesCount = m_PendingCrates.Count;
			for(int i = 0; i < pendingCratesCount; i++){
				if(m_PendingCrates[i].crateSlot == slotId){
					destroyCrateInfoBase = m_PendingCrates[i];
				}
			}
			if( destroyCrateInfoBase != null){
				m_PendingCrates.Remove(destroyCrateInfoBase);
				m_EmptySlots[slotId] = true;
				PlayerPrefs.DeleteKey("slottimer");
				SaveLoadManager.SaveCrates();
			}
		}

		public bool SameCharacterAsPlayer(int enemyPortraitId){
			// Uses the same flattened index as the portrait flags. For example, faction 3 portrait
			// 7 is 3*8+7 = 31.
			int playerPortraitId = m_FactionId * 8 + m_PortraitId;
			return (enemyPortraitId == playerPortraitId);
		}

		/// <summary>
		/// Stores the room password in memory and under "RoomKey".
		/// </summary>
		public void UpdateRoomPassword(string newPass){
			m_ActualRoomPassword = newPass;
			PlayerPrefs.SetString("RoomKey", m_ActualRoomPassword);
			PlayerPrefs.Save();
		}

		/// <summary>
		/// Uses the stored language index when present. Otherwise the system language is mapped to
		/// profile 0–7 if it is among the available languages, else 0, and the result is stored.
		/// The index selects an entry in supportLanguages, so it must be within that array.
		/// m_PrevLanguage is set equal to the current profile, so no font change is pending after
		/// loading.
		/// </summary>
		public void LoadLanguageProfile() {
			if(PlayerPrefs.HasKey("Lang")){
				m_LanguageProfile = PlayerPrefs.GetInt("Lang");
			}else{
				LanguageCode currentLanguageCode = Language.LanguageNameToCode(Application.systemLanguage);
				// The availability list is compared against the language code's string form.
				if(Language.availableLanguages.Contains(currentLanguageCode + String.Empty)){
					switch(currentLanguageCode){
					case LanguageCode.EN:
						m_LanguageProfile = 0;
						break;
					case LanguageCode.ES:
						m_LanguageProfile = 1;
						break;
					case LanguageCode.FR:
						m_LanguageProfile = 2;
						break;
					case LanguageCode.IT:
						m_LanguageProfile = 3;
						break;
					case LanguageCode.DE:
						m_LanguageProfile = 4;
						break;		
					case LanguageCode.ZH:
						m_LanguageProfile = 5;
						break;
					case LanguageCode.JA:
						m_LanguageProfile = 6;
						break;
					case LanguageCode.KO:
						m_LanguageProfile = 7;
						break;
					default:
						m_LanguageProfile = 0;
						break;
					}
				}else{ //Default
					m_LanguageProfile = 0;
				}
				PlayerPrefs.SetInt("Lang", m_LanguageProfile);
				PlayerPrefs.Save();
			}

			m_PrevLanguage = m_LanguageProfile;

			Language.SwitchLanguage(DataManager.Instance.gameDatabase.supportLanguages[m_LanguageProfile]);
			MenuManager.instance.ForceLabelRefresh();
		}

		/// <summary>
		/// True only for a switch from profile 5 to 4 or from profile 7 to 0. Every other change
		/// keeps the current font.
		/// </summary>
		bool MustChangeFont(){

			switch(prevLanguage){
			case 5:
				if(m_LanguageProfile == 4){
					return true;
				}
				break;
			case 7:
				if(m_LanguageProfile == 0){
					return true;
				}
				break;
			}

			return false;
		}
		
		/// <summary>
		/// Steps the language profile by the increment and wraps it. With 8 languages, 7+1 gives 8
		/// % 8 = 0. Any negative result jumps to the last language, so 0-1 and 0-2 both give 7. The
		/// previous profile is recorded first so MustChangeFont can compare the two.
		/// </summary>
		public void UpdateLanguageProfile(int increment = 1) {
			m_PrevLanguage = m_LanguageProfile;
			m_LanguageProfile = m_LanguageProfile + increment; 
			if(m_LanguageProfile < 0){
				m_LanguageProfile = DataManager.Instance.gameDatabase.supportLanguages.Length - 1; 
			}else{
				m_LanguageProfile = m_LanguageProfile % DataManager.Instance.gameDatabase.supportLanguages.Length;
			}

			Language.mustUpdateFont = MustChangeFont();

			Language.SwitchLanguage(DataManager.Instance.gameDatabase.supportLanguages[m_LanguageProfile]);
			PlayerPrefs.SetInt("Lang", m_LanguageProfile);
			PlayerPrefs.Save();
			
		}

		/// <summary>
		/// Runs at the end of every init, so the store ends up unlocked whatever the sector checks
		/// earlier decided.
		/// </summary>
		void ForceStoreUnlocked(){
			m_StoreUnlocked = true;
			PlayerPrefs.SetInt("StoreMask", 1);
			PlayerPrefs.Save();
		}

		/// <summary>
		/// On the first run without saved boss keys, the player faces the boss when trophies equal
		/// the sector maximum minus one, which is the highest value the load clamp allows. The
		/// player then gets three tries. Later runs read the saved state.
		/// </summary>
		void CheckIfWeAreFightingAgaintsBoss(){
			int actualMaxPoints =  DataManager.Instance.gameDatabase.GetMaxPointsOfSector((SectorType)m_CampaingSector);

			if(!PlayerPrefs.HasKey("BossFighting")){
				if(Instance.campaignPoints == actualMaxPoints - 1){
					m_BossTries = 3;
					m_AgaintsBoss = true;
				}else{
					m_BossTries = 0;
					m_AgaintsBoss = false;
				}
				SaveBossFightKeys();
			}else{
				ReadBossFightKeys();
			}
		}

		void ReadBossFightKeys(){
			m_BossTries = PlayerPrefs.GetInt("BossFightingTries");
			m_AgaintsBoss = PlayerPrefsX.GetBool("BossFighting");
		}

		void SaveBossFightKeys(){
			PlayerPrefs.SetInt("BossFightingTries", m_BossTries);
			PlayerPrefsX.SetBool("BossFighting", m_AgaintsBoss);
			PlayerPrefs.Save();
		}

		/// <summary>
		/// Starts a boss encounter with three tries and saves it.
		/// </summary>
		public void ActivateBossEncounter(){
			m_AgaintsBoss = true;
			m_BossTries = 3;
			SaveBossFightKeys();
		}



		/// <summary>
		/// Ends the boss encounter, zeroes the tries and saves.
		/// </summary>
		public void DeActivateBossEncounter(){
			m_AgaintsBoss = false;
			m_BossTries= 0;
			SaveBossFightKeys();
		}

		/// <summary>
		/// Uses one try and saves. There is no lower bound, so callers decide what happens at zero.
		/// </summary>
		public void ConsumeBossTry(){
			m_BossTries--;
			SaveBossFightKeys();
		}

		/// <summary>
		/// True when trophies sit at the sector maximum minus one, the same boss condition used at
		/// load.
		/// </summary>
		public bool FoughtBossBattle(){
			int actualMaxPoints =  DataManager.Instance.gameDatabase.GetMaxPointsOfSector((SectorType)m_CampaingSector);
			if(m_CampaingPoints == actualMaxPoints - 1){
				return true;
			}
			return false;
		}

		/// <summary>
		/// Loads the portrait flags, with a default of 48 zeros. It then unlocks four fixed
		/// portraits on every start, at indices 31, 41, 23 and 36.
		/// </summary>
		public void InitPortraitsUnlocked(){
			m_Portraits = PlayerPrefsX.GetIntArray("Portratis", 0, 48);
			UnlockPortrait(3,7);
			UnlockPortrait(5,1);
			UnlockPortrait(2,7);
			UnlockPortrait(4,4);
		}

		/// <summary>
		/// Resizes the saved purchase flags to specialArenaCrates.Count. A shorter saved array is
		/// padded with zeros and a longer one is cut. For example, saved [1,0] with 4 crates
		/// becomes [1,0,0,0]. The offer timer starts only if it has never been set.
		/// </summary>
		public void InitLimitedArenaCratesPurchased(){
			if(PlayerPrefs.HasKey("LimitedCrates")) {
				int [] consumptions = PlayerPrefsX.GetIntArray("LimitedCrates");
				if(consumptions.Length < m_Database.specialArenaCrates.Count){
					m_LimitedArenaCratesPurchased = new int[ m_Database.specialArenaCrates.Count];
					for(int j = 0; j < m_LimitedArenaCratesPurchased.Length; j++) {
						if(j < consumptions.Length) {
							m_LimitedArenaCratesPurchased[j] = consumptions[j];
						}else{
							m_LimitedArenaCratesPurchased[j] = 0;
						} 
					}
				}else{
					m_LimitedArenaCratesPurchased = new int[ m_Database.specialArenaCrates.Count];
					for(int j = 0; j < m_LimitedArenaCratesPurchased.Length; j++) {
						m_LimitedArenaCratesPurchased[j] = consumptions[j];
					}
				}
			}else{
				m_LimitedArenaCratesPurchased = PlayerPrefsX.GetIntArray("LimitedCrates", 0, m_Database.specialArenaCrates.Count);
			}
	
			if(!PlayerPrefs.HasKey("crateOfferTime")){
				DataManager.Instance.ResetArenaCrateTimeOffer(m_Database.specialArenaCrateDuration);
			}
		}

		/// <summary>
		/// Marks the current sector's limited crate as bought and persists the whole array.
		/// </summary>
		public void PurchasedLimitedCrateActive() {
			m_LimitedArenaCratesPurchased[campaignSector] = 1;
			PlayerPrefsX.SetIntArray("LimitedCrates",m_LimitedArenaCratesPurchased);
			PlayerPrefs.Save();
		}

		/// <summary>
		/// Rebuilds story progress at ten missions per act. It scans the leading run of completed
		/// missions to find the frontier, then moves one mission past it when that mission is done.
		/// For example, flags [1,1,1,0,…] give index 2, which is act 0 mission 2, and since that
		/// mission is complete the frontier becomes mission 3. Finally it re-grants avatar and
		/// frigate rewards for every completed mission.
		/// </summary>
		public void InitStoryModeStatus() {

			int storyActs = DataManager.Instance.gameDatabase.storyActs.Count;
			int actMissions = 10;
			int totalStoryMissions = storyActs * actMissions;

			if(PlayerPrefs.HasKey("StoryMode")){
				int [] savedStoryMode = PlayerPrefsX.GetIntArray("StoryMode");
				// The saved array is padded with zeros to acts*10 entries, so a database with more
				// acts than the save simply adds uncompleted missions.
				m_Missions = new int[totalStoryMissions];
				for(int i = 0; i < totalStoryMissions; i++){
					if(i < savedStoryMode.Length){
						m_Missions[i] = savedStoryMode[i];
					}else{
						m_Missions[i] = 0;
					}
				}

				int maxActUnlocked = 0;
				int maxMissionUnlocked = 0;
				for(int i = 0 ; i < m_Missions.Length; i++ ) {

					if(m_Missions[i] == 1){
						maxActUnlocked = i /10;
						maxMissionUnlocked = i % 10;
					}else{
						break;
					}
				}

				//Check if the last mission has been completed
				if(MissionCompleted(maxActUnlocked, maxMissionUnlocked)) {
					// At mission 9 the frontier moves to mission 0 of the next act, unless this is
					// already the last act, where it stays on mission 9.
					if(maxMissionUnlocked < 9){
						maxMissionUnlocked++;
					}else if(maxActUnlocked < DataManager.Instance.gameDatabase.storyActs.Count - 1) {
						maxActUnlocked++;
						maxMissionUnlocked = 0;
					}
				}

				m_MaxUnlockedAct = maxActUnlocked;
				m_MaxUnlockedMission = maxMissionUnlocked;
				
			}else{
				// First run: the first four missions count as completed when the tutorial is over.
				// Otherwise as many as the tutorial battles already done are marked, and the
				// frontier is set to that count.
				m_Missions = PlayerPrefsX.GetIntArray("StoryMode", 0, totalStoryMissions);
				m_MaxUnlockedAct = 0;
				if(!m_InTutorial){
					m_MaxUnlockedMission = 4;
				}else{
					m_MaxUnlockedMission = m_TutorialBattle;
				}
				for(int i = 0; i < m_MaxUnlockedMission; i++){
					m_Missions[i] = 1;
				}
				PlayerPrefsX.SetIntArray("StoryMode", m_Missions);
				PlayerPrefs.Save();
			}

			// Reward re-granting runs on every start. Portrait unlocks are saved through
			// UnlockPortrait, while frigate unlocks only change m_FrigateInfo in memory.
			for(int i = 0; i < storyActs; i++){
				for(int j = 0 ; j < actMissions; j++){
					if(MissionCompleted(i,j)){ 
						if(DataManager.Instance.gameDatabase.storyActs[i].actMissions[j].rewardType == StoryModeRewardType.Avatar) {
							UnlockPortrait(DataManager.Instance.gameDatabase.storyActs[i].actMissions[j].rewardAvatarFaction,DataManager.Instance.gameDatabase.storyActs[i].actMissions[j].rewardAvatarId);
						}
					}
				}
			}

			for(int i = 0; i < storyActs; i++){
				for(int j = 0 ; j < actMissions; j++){
					if(MissionCompleted(i,j)){ 
						if(DataManager.Instance.gameDatabase.storyActs[i].actMissions[j].rewardType == StoryModeRewardType.Frigate) {
							int frigateId = DataManager.Instance.gameDatabase.storyActs[i].actMissions[j].rewardFrigateId;
							UnlockGameFrigate(frigateId);
						}
					}
				}
			}
		}

		/// <summary>
		/// Maps act and mission to the flat index, so act 1 mission 4 is 14. Indices past the array
		/// count as not completed.
		/// </summary>
		public bool MissionCompleted(int actId, int missionId) {
			int memId = actId * 10 + missionId;
			if(memId < m_Missions.Length){
				return m_Missions[memId] == 1 ? true : false;
			}
			return false;
		}

		/// <summary>
		/// Adds a victory to the running weekly event.
		/// </summary>
		public void CompleteWeeklyEventBattle(){
			m_WeeklyEvent.IncrementVictories();
		}

		/// <summary>
		/// Replaces the weekly event with a fresh one, restarts its timer in DataManager and saves
		/// it.
		/// </summary>
		public void ResetWeeklyEvent(){
			m_WeeklyEvent = WeeklyEvent.CreateWeeklyEvent();
			DataManager.Instance.ResetWeeklyEventTime();
			SaveLoadManager.SaveWeeklyEvent();
		}

		/// <summary>
		/// Only completing the frontier mission advances progress. Replaying an earlier mission
		/// changes nothing. For example, finishing act 0 mission 9 moves the frontier to act 1
		/// mission 0. On the last act's mission 9 the flag is set but the frontier stays.
		/// </summary>
		public void CompleteStoryMission(){
			if(m_CurrentAct == m_MaxUnlockedAct && m_MissionCurrentAct == m_MaxUnlockedMission){
				int memId = m_CurrentAct * 10 + m_MissionCurrentAct;
				if(memId < m_Missions.Length){
					m_Missions[memId] = 1;
				}

				if(m_MaxUnlockedMission == 9){

					if(m_MaxUnlockedAct < DataManager.Instance.gameDatabase.storyActs.Count - 1) {
						m_MaxUnlockedMission = 0;
						m_MaxUnlockedAct ++;
					}
				}else if(m_MaxUnlockedMission < 9){
					m_MaxUnlockedMission++;
				}
				PlayerPrefsX.SetIntArray("StoryMode",m_Missions);
				PlayerPrefs.Save();
			}
		}

		/// <summary>
		/// Unlocks faction*8+portrait. An index past the array is ignored, but the array is saved
		/// either way.
		/// </summary>
		public void UnlockPortrait(int factionId, int portraidId){
			int memId = factionId * 8 + portraidId;
			if(memId < m_Portraits.Length){
				m_Portraits[memId] = 1;
			}
			PlayerPrefsX.SetIntArray("Portratis",m_Portraits);
			PlayerPrefs.Save();
		}

		/// <summary>
		/// Same as the faction overload but takes the flattened index directly.
		/// </summary>
		public void UnlockPortrait(int index){
			if(index < m_Portraits.Length){
				m_Portraits[index] = 1;
			}
			PlayerPrefsX.SetIntArray("Portratis",m_Portraits);
			PlayerPrefs.Save();
		}
		
		
		/// <summary>
		/// True only when the flattened index is inside the array and flagged 1.
		/// </summary>
		public bool PortraitUnlocked(int factionId,int portraidId){
			int memId = factionId * 8 + portraidId;
			if(memId < m_Portraits.Length)
			{
				if(m_Portraits[memId] == 1){
					return true;
				}
				return false;
			}
			return false;
		}
		
		/// <summary>
		/// The boost is multiplicative. Two calls with 2 leave it at 4 until ResetCooldownBoost
		/// sets it back to 1.
		/// </summary>
		public void ModifyCooldownBoost(float increment){
			m_CooldownBoost *= increment;
		}
		
		public void ResetCooldownBoost(){
			m_CooldownBoost = 1f;
		}
		
		/// <summary>
		/// Stores the chosen portrait and faction. Saving them makes SavedPortraitInfo return true
		/// from then on.
		/// </summary>
		public void UpdatePortrait(int factionId, int portraitId){
			m_PortraitId = portraitId;
			m_FactionId = factionId;
			PlayerPrefs.SetInt("PlayerPortraitId", m_PortraitId);
			PlayerPrefs.SetInt("PlayerFactionId", m_FactionId);
			PlayerPrefs.Save();
		}
		
		public bool SavedPortraitInfo() {
			return PlayerPrefs.HasKey("PlayerPortraitId");
		}
		
		/// <summary>
		/// Sets the name and stores it under "PlayerName", which makes SavedPlayerName return true.
		/// </summary>
		public void UpdatePlayerName(string newName){
			m_PlayerName = newName;
			PlayerPrefs.SetString("PlayerName", m_PlayerName);
			PlayerPrefs.Save();
		}
		
		public bool SavedPlayerName(){
			return PlayerPrefs.HasKey("PlayerName");
		}
		
		
		/// <summary>
		/// Creates one entry per database frigate, locked unless its id appears in
		/// initialUnlockedFrigates.
		/// </summary>
		void ResetGameFrigatesBasicInfo(){ //When the game did not recover info from disk
			int frigatesCount = m_DataManager.gameDatabase.frigates.Count;
			int frigatesLength = m_DataManager.gameDatabase.initialUnlockedFrigates.Length;
			m_FrigateInfo = new FrigateBasicInfo[frigatesCount];
			for(int i = 0 ; i < frigatesCount; i++){
				FrigateData frigateData = m_DataManager.gameDatabase.frigates[i];
				m_FrigateInfo[i] = FrigateBasicInfo.Create(frigateData);
				m_FrigateInfo[i].unlocked = false;
				for(int j = 0; j < frigatesLength; j++){
					if(m_FrigateInfo[i].frigateId == m_Database.initialUnlockedFrigates[j]){
						m_FrigateInfo[i].unlocked = true;
					}
				}
			}
		}

		/// <summary>
		/// Returns the first locked frigate, in m_FrigateInfo order, whose definition has factionId
		/// 5, or -1 when none is locked. The day-seven daily reward uses it.
		/// </summary>
		int GetIdNextPirateFrigateToUnlock() {
			if(m_FrigateInfo != null) {
				int count = m_FrigateInfo.Length;
				for(int i = 0; i < count; i++){
					int frigateId = m_FrigateInfo[i].frigateId;
					FrigateDefinition frigate = m_Database.GetFrigateDefinition(frigateId);
					if(frigate.factionId == 5 && !m_FrigateInfo[i].unlocked){
						return frigateId;
					}
				}
			}
			return -1;
		}
		
		/// <summary>
		/// Picks a random starting index and walks forward, wrapping around, to the first locked
		/// frigate. The loop ends only at a locked frigate, so at least one must be locked, as
		/// AllTheFrigatesUnlocked returning false shows.
		/// </summary>
		public int GetRamdomFrigateToUnlock() {
			int startPoint = UnityEngine.Random.Range(0,m_FrigateInfo.Length);
			//Check sequentially
			while(m_FrigateInfo[startPoint].unlocked){
				//Go to the next
				startPoint = (startPoint + 1) % m_FrigateInfo.Length;
			}
			return m_FrigateInfo[startPoint].frigateId;
		}
		
		/// <summary>
		/// True when no entry in m_FrigateInfo is locked. An empty array also returns true.
		/// </summary>
		public bool AllTheFrigatesUnlocked(){
			for(int i = 0; i < m_FrigateInfo.Length; i++){
				if(!m_FrigateInfo[i].unlocked){
					return false;
				}
			}
			return true;
		}
		
		/// <summary>
		/// After loading the saved frigates, an unlocked frigate 14 is relocked and frigate 7 is
		/// unlocked in its place, if 7 exists.
		/// </summary>
		void InitGameFrigateBasicInfo(FrigateSavedData [] data) {
			int count = data.Length;
			m_FrigateInfo = new FrigateBasicInfo[count];
			for(int i = 0; i < count; i++){
				m_FrigateInfo[i] = FrigateBasicInfo.Create(data[i]);
			}

			//Extra checking for debugging purposes
			FrigateBasicInfo frigate7 = GetFrigateBasicInfo(7);
			FrigateBasicInfo frigate14 = GetFrigateBasicInfo(14);
			if(frigate14 != null){
				if(frigate14.unlocked) {
					if(frigate7 != null){
						frigate7.unlocked = true;
					}
					frigate14.unlocked = false;
				}
			}
		}

		/// <summary>
		/// Linear lookup by frigate id, returning null when no entry matches.
		/// </summary>
		FrigateBasicInfo GetFrigateBasicInfo(int frigateId){
			for(int i = 0 ; i < m_FrigateInfo.Length; i++){
				if(m_FrigateInfo[i].frigateId == frigateId){
					return m_FrigateInfo[i];
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the database FrigateData of each selectable frigate, with the player's unlock
		/// flag copied onto it before it is added.
		/// </summary>
		public List<FrigateData> GetSelectableGameFrigates() {
			List<FrigateData> selectableFrigates = new List<FrigateData>();
			FrigateData frigateData;
			int count = m_FrigateInfo.Length;
			for(int i = 0; i < count; i++){
				frigateData = DataManager.Instance.gameDatabase.GetFrigateData(m_FrigateInfo[i].frigateId);
				if(frigateData.selectable){
					frigateData.unlocked = m_FrigateInfo[i].unlocked;
					selectableFrigates.Add(frigateData);
				}
			}
			return selectableFrigates;
		}

		/// <summary>
		/// Unlocks every entry with that id in memory only. Saving is left to the caller.
		/// </summary>
		public void UnlockGameFrigate(int frigateId){
			int count = m_FrigateInfo.Length;
			for(int i = 0; i < count; i++){
				if(m_FrigateInfo[i].frigateId == frigateId){
					m_FrigateInfo[i].unlocked = true;
				}
			}
		}

		/// <summary>
		/// Any nonzero stored state counts as enabled.
		/// </summary>
		public bool AreEventNotificationsEnabled(){
			if(m_EventNotifications == 0){
				return false;
			}
			return true;
		}

		public bool AreCratesNotificationsEnabled(){
			if(m_FreeCrateNotifications == 0){
				return false;
			}
			return true;
		}


		/// <summary>
		/// Logs the change to analytics, then stores 1 under "eventNotif".
		/// </summary>
		public void EnableEventNotifications(){
			AnalyticsHelper.instance.LogEvent("NOTIFICATIONS","EventNotification", "Enable", 1);
			SetEventNotifications(1);
		}

		public void RemoveEventNotifications(){
			AnalyticsHelper.instance.LogEvent("NOTIFICATIONS","EventNotification", "Disable", 0);
			SetEventNotifications(0);
		}

		/// <summary>
		/// Shared setter for both event-notification buttons: updates the field and persists it.
		/// </summary>
		void SetEventNotifications(int newState){
			m_EventNotifications = newState;
			PlayerPrefs.SetInt("eventNotif",m_EventNotifications);
			PlayerPrefs.Save();
		}

		public void EnableFreeCratesNotifications(){
			AnalyticsHelper.instance.LogEvent("NOTIFICATIONS","CrateNotification", "Enable", 1);
			SetCratesNotifications(1);
		}

		public void RemoveFreeCratesNotifications(){
			AnalyticsHelper.instance.LogEvent("NOTIFICATIONS","CrateNotification", "Disable", 0);
			SetCratesNotifications(0);
		}

		/// <summary>
		/// Same pattern as SetEventNotifications, for the free-crate notification key.
		/// </summary>
		void SetCratesNotifications(int newState){
			m_FreeCrateNotifications = newState;
			PlayerPrefs.SetInt("cratesNotif", m_FreeCrateNotifications);
			PlayerPrefs.Save();
		}
		
		/// <summary>
		/// Counts events flagged closed. Every slot in m_GameEvents must hold an event.
		/// </summary>
		public int GetClosedEvents() {
			int totalEvents = m_GameEvents.Length;
			int closedEvents = 0;
			for(int i = 0; i < totalEvents; i++){
				if(m_GameEvents[i].eventClose){
					closedEvents++;
				}
			}
			return closedEvents;
		}
		
		/// <summary>
		/// Counts unlocked cards that have enough units to level up and are not at max level. A
		/// missing collection counts as zero.
		/// </summary>
		public int GetUpgradeableUnits(){
			int upgradeableUnits = 0;
			int totalCards;
			if(m_FieldCards != null && m_FieldCards.collection != null){
				totalCards = m_FieldCards.collection.Count;
			}else{
				totalCards = 0;
			}
			for(int i = 0; i < totalCards; i++){
				Card card = m_FieldCards.collection[i];
				if(card != null && card.unlocked && card.EnoughUnitsForLvlUp() && !card.MaxLevelReached()){
					upgradeableUnits++;
				}
			}
			return upgradeableUnits;
		}

		/// <summary>
		/// Adds levels, clamped to 0–12. It is not saved here.
		/// </summary>
		public void IncrementPlayerLvl(int amount = 1){
			m_PlayerLvl += amount;
			m_PlayerLvl = Mathf.Clamp(m_PlayerLvl, 0, 12);
		}

		/// <summary>
		/// The booster applies once cards received since the last new card reach the current
		/// sector's cardsToApplyBoost.
		/// </summary>
		public bool ApplyNewCardBooster() {
            if (m_ReceivedCards >= m_Database.sectors[campaignSector].cardsToApplyBoost){
				return true;
			}
			return false;
		}

		/// <summary>
		/// Scales the chance up by the sector's booster. For example, 0.1 with a booster of 0.5
		/// gives 0.15.
		/// </summary>
		float GetNewCardProbability(float oldProb){
			return oldProb + (oldProb * m_Database.sectors[campaignSector].newCardBooster);
		}

		public void IncrementReceivedCards(int nCards){
			m_ReceivedCards += nCards;
		}

		public void ResetReceivedCards(){
			m_ReceivedCards = 0;
		}
		
		/// <summary>
		/// Moves up at most one level per call. It compares total points with the threshold at the
		/// current level index. For example, with thresholds [100, 250] at level 0, 90 points plus
		/// 200 gives 290, reaching level 1 only, even though 290 also passes 250. The next call
		/// checks against 250. The threshold table must have an entry for the current level.
		/// </summary>
		public bool IncrementPlayerLvlPoints(int amount){
			
			int firstLvlSection = m_PlayerLvl;
			int maxLvlPoints = DataManager.Instance.gameDatabase.playerLvlPoints[Instance.playerLvl];
			
			
			m_LvlPoints += amount;
			
			int targetLvlSection;
			if(m_LvlPoints < maxLvlPoints){
				targetLvlSection = firstLvlSection;
			}else{
				targetLvlSection = firstLvlSection + 1;
			}
			
			bool lvlIncreased;
			if(firstLvlSection != targetLvlSection) {
				m_PlayerLvl++;
                
				lvlIncreased = true;
			}else{
				lvlIncreased = false;
			}
			
			SaveLoadManager.SavePlayerData();
			
			return lvlIncreased;
		}


		
		/// <summary>
		/// In the campaign it generates the next enemy, or a sector boss when asked. Otherwise the
		/// active event moves to its next battle.
		/// </summary>
		public void UpdateOpponent(bool sectorBoss = false){
			if(m_PlayingCampaign){
				if(sectorBoss){
					activeCampaign.GenerateASectorBoss();
				}else{
					activeCampaign.GenerateANewEnemy();
				}
			}else{
				activeEvent.UpdateNextBattle();
			}
		}

		/// <summary>
		/// Generates a new campaign enemy without the campaign or boss checks of UpdateOpponent.
		/// </summary>
		public void UpdatePvpOpponent(){
			activeCampaign.GenerateANewEnemy();
		}

		/// <summary>
		/// Like UpdateOpponent, but it always targets the campaign whatever m_PlayingCampaign says.
		/// </summary>
		public void UpdateCampaignBattle(bool sectorBoss = false){
			if(sectorBoss){
				activeCampaign.GenerateASectorBoss();
			}else{
				activeCampaign.GenerateANewEnemy();
			}
		}
		
		/// <summary>
		/// Fraction of the way from the previous level threshold to the current one. For example,
		/// at level 1 with thresholds [100, 250] and 175 points, (175-100)/150 = 0.5. Level 0
		/// starts from 0.
		/// </summary>
		public float GetLvlBarFillLevel(){

			float lowerRange;
			if(Instance.playerLvl == 0){
				lowerRange = 0f;
			}else{
				lowerRange = (float)DataManager.Instance.gameDatabase.playerLvlPoints[Instance.playerLvl - 1];
			}
			
			float upperRange = (float)DataManager.Instance.gameDatabase.playerLvlPoints[Instance.playerLvl];
			
			float total = upperRange - lowerRange;
			

			return 	(((float)m_LvlPoints) - lowerRange) / total;
		}
		
		/// <summary>
		/// A point gain expressed as a fraction of the current level's span. For example, 30 points
		/// over a 150-point span gives 0.2.
		/// </summary>
		public float GetLvlIncrementCoef(int lvlIncrement) {
			float lowerRange;
			if(Instance.playerLvl == 0){
				lowerRange = 0f;
			}else{
				lowerRange = (float)DataManager.Instance.gameDatabase.playerLvlPoints[Instance.playerLvl - 1];
			}
			
			float upperRange = (float)DataManager.Instance.gameDatabase.playerLvlPoints[Instance.playerLvl];
			
			float total = upperRange - lowerRange;
			return ((float)lvlIncrement/total);
		}
		
		/// <summary>
		/// Adds coins, keeps them within 0 to m_PlayerCoinsLimit and saves PlayerData. Negative
		/// amounts spend coins, and the balance stops at 0.
		/// </summary>
		public void UpdatePlayerCoins(int amount) {
			m_PlayerCoins += amount;
			m_PlayerCoins = Mathf.Clamp(m_PlayerCoins, 0, m_PlayerCoinsLimit);
			SaveLoadManager.SavePlayerData();
		}

		/// <summary>
		/// Reports spent soft currency as an app event, with the amount as its value and the action
		/// as the purchased item.
		/// </summary>
		public void LogSoftCurrency(int amount, string action){
			Dictionary<string,object> parameters = new Dictionary<string, object> ();
			parameters["mygame_purchased_item"] = action;
			FB.LogAppEvent("fb_mobile_spent_credits",(float)amount,parameters);
		}
		
		/// <summary>
		/// Adds or spends chips with a zero floor, then saves PlayerData. UpdatePlayerGems and
		/// UpdatePlayerElixir follow the same pattern.
		/// </summary>
		public void UpdatePlayerChips(int amount) {
			m_PlayerChips += amount;
			m_PlayerChips = Mathf.Clamp(m_PlayerChips, 0, int.MaxValue);
			SaveLoadManager.SavePlayerData();
		}
		
		public void UpdatePlayerGems(int amount){
			m_PlayerGems += amount;
			m_PlayerGems = Mathf.Clamp(m_PlayerGems, 0, int.MaxValue);
			SaveLoadManager.SavePlayerData ();
		}
		
		public void UpdatePlayerElixir(int amount) {
			m_PlayerElixir += amount;
			m_PlayerElixir = Mathf.Clamp(m_PlayerElixir, 0, int.MaxValue);
			SaveLoadManager.SavePlayerData();
		}
		
		/// <summary>
		/// Free crates are capped at 2. For example, 1 plus 3 gives 2. The result is saved with the
		/// rest of PlayerData.
		/// </summary>
		public void UpdateAccumulatedCrates(int amount) {
			m_AccumulatedCrates += amount;
			m_AccumulatedCrates =  Mathf.Clamp(m_AccumulatedCrates, 0, 2);
			SaveLoadManager.SavePlayerData();
		}
		
		//Player Functions
		public Card GetPlayerDeckCard(int cardId) {
			// The index is a position from 0 to 3 in the legacy deck, not a card id, despite the
			// parameter name.
			return GetCard(m_PlayerDeck[cardId]);
		}
		
		public Card GetCardFromCurrentDeck(int cardId) {
			// Looks up the card at the given position of the selected saved deck.
			return GetCard(m_PlayerDecks[m_CurrentDeck].playerDeck[cardId]);
		}
		
		public FrigateData GetFrigateFromActiveDeck() {
			int frigateid = m_PlayerDecks[m_CurrentDeck].frigateId;
			return m_Database.GetFrigateData(frigateid);
		}
		
		/// <summary>
		/// Clamps the selection to 0–2 and saves the decks.
		/// </summary>
		public void ModifySelectedDeck(int newDeckId) {
			m_CurrentDeck = Mathf.Clamp(newDeckId, 0, m_NumberOfDecks - 1);
			SaveLoadManager.SaveDecks();
		}
		
		/// <summary>
		/// Returns the first card in the collection whose definition has the given "type" property
		/// value, or null.
		/// </summary>
		public Card GetPlayerDeckCardByType(int cardType) {
			List<Card> cards = m_FieldCards.collection;
			int type;
			for(int i = 0 ; i < cards.Count; i++){
				type = DataManager.Instance.gameDatabase.GetCardDefinition(cards[i].id).GetProperty("type").intValue;
				if(type == cardType){
					return cards[i];
				}
			}
			return null;
		}
		
		/// <summary>
		/// Linear lookup in the field card collection, returning null when the id is unknown.
		/// </summary>
		public Card GetCard(int cardId) {
			List<Card> cards = m_FieldCards.collection;
			for(int i = 0; i < cards.Count; i++){
				if(cards[i].id == cardId){
					return cards[i];
				}
			}
			return null;
		}
		
		/// <summary>
		/// Unlocks every card with that id, in memory only.
		/// </summary>
		public void UnlockCard(int cardId) {
			List<Card> cards = m_FieldCards.collection;
			for(int i = 0; i < cards.Count; i++){
				if(cards[i].id == cardId){
					cards[i].unlocked = true;
				}
			}
		}
		
		/// <summary>
		/// Returns the unlock flag of the first card with that id, or false when the id is unknown.
		/// </summary>
		public bool AlreadyUnlocked(int cardId){
			List<Card> cards = m_FieldCards.collection;
			for(int i = 0; i < cards.Count; i++){
				if(cards[i].id == cardId){
					return cards[i].unlocked;
				}
			}
			return false;
		}
		
		/// <summary>
		/// Unlocks the entire collection. It is called at init when the database sets
		/// unlockAllCards.
		/// </summary>
		public void UnlockAllFieldCards(bool toMaxLevel = false){
			List<Card> collection = m_FieldCards.collection;
			for(int i = 0; i < collection.Count; i++){ 
				collection[i].unlocked = true;
			}
		}
		
		/// <summary>
		/// Receiving units of a card also unlocks it.
		/// </summary>
		public void IncrementUnitsOfCard(int cardId, int amount) {
			List<Card> collection = m_FieldCards.collection;
			for(int i = 0; i < collection.Count; i++){
				if(collection[i].id == cardId){
					collection[i].unlocked = true;
					collection[i].UpdateCardUnits(amount);
				}
			}
		}
		
		/// <summary>
		/// Unlocks the first four ids of the given deck, which must hold at least four.
		/// </summary>
		public void UnlockInitialDeck(int [] initialDeck) {
			for(int i = 0 ; i < 4; i++){
				UnlockCard(initialDeck[i]);
			}
		}
		
		/// <summary>
		/// The list can contain nulls for ids not found in the collection.
		/// </summary>
		public List<Card> GetPlayerCards(){
			List<Card> deckPlayer = new List<Card>();
			for(int i = 0; i < 4; i++){
				deckPlayer.Add(GetPlayerDeckCard(i));
			}
			return deckPlayer;
		}


		/// <summary>
		/// Collects cards of the rarity that are still locked, then picks one uniformly.
		/// Random.Range with int arguments excludes the maximum, so every index is valid. It
		/// returns null when all cards of that rarity are already unlocked.
		/// </summary>
		public Card GetNewCardUnlocked(RarityType cardRarity) {
			List<Card> filteredCards = new List<Card>();
			List<Card> unlockedCards = new List<Card>();
			int length = m_FieldCards.FilterCardsByRarity(filteredCards,cardRarity);
			for(int i = 0; i < length; i++){
				if(!filteredCards[i].unlocked){
					unlockedCards.Add(filteredCards[i]);
				}
			}
			int cardsCount = unlockedCards.Count;
			if(cardsCount > 0){
				int randomCard = UnityEngine.Random.Range(0,cardsCount);
				return unlockedCards[randomCard];
			}else{
				return null;
			}
		}
		
		/// <summary>
		/// Same selection as GetNewCardUnlocked, filtered by sector instead of rarity.
		/// </summary>
		public Card GetNewSectorCard(SectorType aSector){
			List<Card> filteredCards = new List<Card>();
			List<Card> unlockedCards = new List<Card>();
			int length = m_FieldCards.FilterCardsBySector(filteredCards,aSector);
			for(int i = 0; i < length; i++){
				if(!filteredCards[i].unlocked){
					unlockedCards.Add(filteredCards[i]);
				}
			}
			int cardsCount = unlockedCards.Count;
			if(cardsCount > 0){
				int randomCard = UnityEngine.Random.Range(0,cardsCount);
				return unlockedCards[randomCard];
			}else{
				return null;
			}
		}

		/// <summary>
		/// Picks uniformly among cards available up to the given sector, or returns null when the
		/// filter finds none.
		/// </summary>
		public Card GetRandomCardBySector(SectorType maxSector) {
			List<Card> filteredCards = new List<Card>();
			int length = m_FieldCards.FilterCardsSetByMaxSector(filteredCards, maxSector);
			if(length > 0) {
				int randomCard = UnityEngine.Random.Range(0,length);
				return filteredCards[randomCard];
			}
			return null;
		}
		
		//Card offers
		public void GenerateCardOffers() {
			// Appends three offers without clearing the list, which is why DoubleCheck resets it
			// first. Each offer buys 2–9 units. Cards with zero unitsForLvlUp get the database's
			// newCardMultiplier. For example, a base price of 20, 5 units and a multiplier of 1.5
			// give 150. The store list must hold at least three cards.
			List<Card> cards = m_FieldCards.CardsToOfferInTheStore(m_CampaingSector);
			if(cards != null){
				float multiplier = 1f;
				for(int i = 0; i < 3; i++){
					Card card = cards[i];
					int basePrice = m_Database.GetCardBasePrice(card.definition.rarity);
					int unitsToBuy = UnityEngine.Random.Range(2,10);

					multiplier = 1f;
					if(card.unitsForLvlUp == 0){
						multiplier = m_Database.newCardMultiplier;
					}
					m_DayOffers.Add(OfferBasicInfo.Create(card.id,unitsToBuy,(int)(basePrice * unitsToBuy * multiplier) ));
				}
				SaveLoadManager.SaveOffers();
			}
		}
		
		//Have to include a regeneration, in case the player opens the game on diferent day
		public void RegenerateCardOffers() {
			ResetOffersInfo();
			List<Card> cards = m_FieldCards.CardsToOfferInTheStore(m_CampaingSector);
			if(cards != null){
				for(int i = 0; i < 3; i++){
					Card card = cards[i];
					int basePrice = m_Database.GetCardBasePrice(card.definition.rarity);
					int unitsToBuy = UnityEngine.Random.Range(2,10);
					m_DayOffers.Add(OfferBasicInfo.Create(card.id,unitsToBuy,(basePrice*unitsToBuy)));
				}
				SaveLoadManager.SaveOffers();
			}
		}

		/// <summary>
		/// Builds the seven-day reward list and saves it. Gem and credit amounts grow with
		/// m_ConsecutiveWeeks, so the streak must be set before calling. For example, day 0 gives
		/// 5+gemsBonusPerWeek*weeks gems, which is 11 with a bonus of 2 and 3 weeks. Each day makes
		/// one random draw for the days with random outcomes.
		/// </summary>
		public void RegenerateDailyRewards() {
			ResetDailyRewardsInfo();
			float currentValue;

			for(int i = 0; i < 7; i++){
				currentValue = UnityEngine.Random.value;
				switch(i){
					//Here we will randomly generate a reward for each day
				case 0:
					int gemsForFirst = (5 + (m_Database.gemsBonusPerWeek * m_ConsecutiveWeeks));
					m_DailyRewards.Add(DailyReward.CreateDailyRewardAsGemsPack(i, gemsForFirst, false));
					break;
				case 1:
					// The first generation ever gives crate type 2 on day one and sets a key so
					// later weeks use the random draw.
					if(!PlayerPrefs.HasKey("firstDRWeekEver")){
						m_DailyRewards.Add(DailyReward.CreateDailyRewardAsCrate(i, 2, false));
						PlayerPrefs.SetInt("firstDRWeekEver", 1);
						PlayerPrefs.Save();
					}else if(currentValue <= 0.33f){
						m_DailyRewards.Add(DailyReward.CreateDailyRewardAsCrate(i, 1, false));
					}else if(currentValue > 0.33 && currentValue <= 0.67){ //Credits
						int creditsForSecond = 100 + (m_Database.creditBonusPerWeek * m_ConsecutiveWeeks);
						m_DailyRewards.Add(DailyReward.CreateDailyRewardAsCreditsPack(i, creditsForSecond, false));
					}else{ //Gems
						int gemsForSecond = 6 + (m_Database.gemsBonusPerWeek * m_ConsecutiveWeeks);
						m_DailyRewards.Add(DailyReward.CreateDailyRewardAsGemsPack(i, gemsForSecond, false));
					}
					break;
				case 2:
					int creditsForThird = 200 + (m_Database.creditBonusPerWeek * m_ConsecutiveWeeks);
					m_DailyRewards.Add(DailyReward.CreateDailyRewardAsCreditsPack(i, creditsForThird, false));
					break;
				case 3:
					m_DailyRewards.Add(DailyReward.CreateDailyRewardAsCapsule(i, 2, false));
					break;
				case 4:
					if(currentValue <= 0.33f){ //Common
						m_DailyRewards.Add(DailyReward.CreateDailyRewardAsCrate(i, 1, false));
					}else if(currentValue > 0.33 && currentValue <= 0.67){ 
						int creditsForFifthDay = 300 + (m_Database.creditBonusPerWeek * m_ConsecutiveWeeks);
						m_DailyRewards.Add(DailyReward.CreateDailyRewardAsCreditsPack(i, creditsForFifthDay, false));
					}else{
						m_DailyRewards.Add(DailyReward.CreateDailyRewardAsCapsule(i,2,false));
					}
					break;
				case 5:
					int gemsForSixth = 10 + (m_Database.gemsBonusPerWeek * m_ConsecutiveWeeks);
					m_DailyRewards.Add(DailyReward.CreateDailyRewardAsGemsPack(i, gemsForSixth, false));
					break;
				case 6:
					{ //Giving an extra frigate here! (Give pirate faction ships first)
						// Day seven prefers the next locked faction-5 frigate. Once none is left,
						// it falls back to a random container or crate.
						int frigateToUnlock = GetIdNextPirateFrigateToUnlock();
						if(frigateToUnlock != -1) {
							m_DailyRewards.Add(DailyReward.CreateDailyRewardAsFrigate(i, frigateToUnlock, false));
						}else if(currentValue <= 0.33f){
							m_DailyRewards.Add(DailyReward.CreateDailyRewardAsContainer(i, 0 , false));
						}else if(currentValue > 0.33 && currentValue <= 0.67){
							m_DailyRewards.Add(DailyReward.CreateDailyRewardAsCrate(i, 3, false));
						}else{
							m_DailyRewards.Add(DailyReward.CreateDailyRewardAsCrate(i, 4, false));
						}
						
						break;
					}
				}
			}
			SaveLoadManager.SaveDailyRewads();
		}

		/// <summary>
		/// Builds six deals from the store card list, which must hold at least six cards. Deal 0 is
		/// a free item for the sector. Deal 1 picks card 0 or card 3 on a coin flip. Deals 2–5 use
		/// cards 4, 1, 2 and 5. Units depend on rarity, and the price is basePrice times units.
		/// </summary>
		public void RegenerateDailyDeals() {
			ResetDailyDealsInfo();
			List<Card> cards = m_FieldCards.CardsToOfferInTheStore(m_CampaingSector);
			if(cards != null){
				for(int i = 0; i < 6; i++){
					switch(i){
					case 0:
						m_DayDeals.Add(DailyDealBasicInfo.CreateDailyDealFreeItem(i, m_CampaingSector));
						break;
					case 1:
						Card card1;
						if(UnityEngine.Random.value <= 0.5f){
							card1 = cards[0];
						}else{
							card1 = cards[3];
						}
						int basePrice1 = m_Database.GetCardBasePrice(card1.definition.rarity);
						int dealUnits1 = DetermineUnitsAccordingRarity(card1.definition.rarity);
						m_DayDeals.Add(DailyDealBasicInfo.CreateDailyDealCardPack(i, card1.id, dealUnits1, basePrice1 * dealUnits1));
						break;
					case 2: //Fixed card, never changes
						Card card2 = cards[4];
						int basePrice2 = m_Database.GetCardBasePrice(card2.definition.rarity);
						int dealUnits2 = DetermineUnitsAccordingRarity(card2.definition.rarity);
						m_DayDeals.Add(DailyDealBasicInfo.CreateDailyDealCardPack(i, card2.id, dealUnits2, basePrice2 * dealUnits2));
						break;
					case 3: //Fixed card, never changes
						Card card3 = cards[1];
						int basePrice3 = m_Database.GetCardBasePrice(card3.definition.rarity);
						int dealUnits3 = DetermineUnitsAccordingRarity(card3.definition.rarity);
						m_DayDeals.Add(DailyDealBasicInfo.CreateDailyDealCardPack(i,card3.id, dealUnits3,basePrice3 * dealUnits3));
						break;
					case 4: //Fixed Card
						Card card4 = cards[2];
						int basePrice4 = m_Database.GetCardBasePrice(card4.definition.rarity);
						int dealUnits4 = DetermineUnitsAccordingRarity(card4.definition.rarity);
						m_DayDeals.Add(DailyDealBasicInfo.CreateDailyDealCardPack(i, card4.id, dealUnits4, basePrice4 * dealUnits4));
						break;
					case 5: //Fixed Card
						Card card5 = cards[5];
						int basePrice5 = m_Database.GetCardBasePrice(card5.definition.rarity);
						int dealUnits5 = DetermineUnitsAccordingRarity(card5.definition.rarity);
						m_DayDeals.Add(DailyDealBasicInfo.CreateDailyDealCardPack(i, card5.id, dealUnits5, basePrice5 * dealUnits5));
						break;
					default:
						Card card = cards[i];
						int basePrice = m_Database.GetCardBasePrice(card.definition.rarity);
						int unitsToBuy = DetermineUnitsAccordingRarity(card.definition.rarity);
						m_DayDeals.Add(DailyDealBasicInfo.CreateDailyDealCardPack(i, card.id, unitsToBuy, basePrice * unitsToBuy));
						break;
					}
				}
				SaveLoadManager.SaveDeals();
			}
		}

		/// <summary>
		/// Int Random.Range excludes its maximum, so common cards give 2–19 units, rare 2–9, epic
		/// 1–2, and legendary or any other rarity exactly 1.
		/// </summary>
		int DetermineUnitsAccordingRarity(RarityType cardRarity){
			int units;

			switch(cardRarity){
			case RarityType.Common:
				units = UnityEngine.Random.Range(2,20);
				break;
			case RarityType.Rare:
				units = UnityEngine.Random.Range(2,10);
				break;
			case RarityType.Epic:
				units = UnityEngine.Random.Range(1,3);
				break;
			case RarityType.Legendary:
			default:
				units = 1;
				break;
			}
			return units;
		}
		
		
		/// <summary>
		/// Asks the collection for a random card of that rarity within the current sector.
		/// </summary>
		public Card ExtractRandomCardOfRarity(RarityType rarity){
			return m_FieldCards.GetRandomCards(m_CampaingSector,rarity);
		}
		
		public Card ExtractASpecificCard(int cardId){
			return m_FieldCards.GetCard(cardId);
		}
		
		/// <summary>
		/// Decides between a new sector card and a duplicate of an unlocked one. The new-card
		/// branch wins when a draw exceeds 1 minus the chance. For example, a chance of 0.2 needs a
		/// draw above 0.8, and the booster raises that chance. Cards already given in this batch
		/// are excluded, and the card with the fewest units is chosen.
		/// </summary>
		public Card ExtractCardWithProbability(SectorType maxSector, float [] probability, float probNewCard, List<Card> givenCards){
			RarityType cardRarity = RarityType.Common;
			List<Card> cardsWithinSector = new List<Card>();
			float probabilityOfCard = UnityEngine.Random.value;
			bool sectorCard = false;
			float newCardProb;

			if(ApplyNewCardBooster()){
				newCardProb = GetNewCardProbability(probNewCard);
			}else{
				newCardProb = probNewCard;
			}

			if(probabilityOfCard > (1f - newCardProb) ){//If the player wins a new Card
				sectorCard = true;
			}

			if(sectorCard){
				int length = m_FieldCards.FilterCardsSetByMaxSector(cardsWithinSector, maxSector);
				
				float randomRarity = UnityEngine.Random.value;
				float tresshold = 0;

				// The rarity comes from cumulative probabilities, with the array index cast to
				// RarityType. For example, [0.6, 0.3, 0.1] and a draw of 0.75 passes 0.6 and stops
				// below 0.9, giving index 1. A draw not below the total leaves Common.
				for(int i = 0; i < probability.Length; i++){
					tresshold += probability[i];
					if(randomRarity < tresshold){
						cardRarity = (RarityType) i;
						break;
					}

				}
				
				List<Card> filteredSectorCards = cardsWithinSector.Except(givenCards).ToList();
				Card extractedCard = m_FieldCards.ExtractCardWithLessUnits( filteredSectorCards, cardRarity);
				// A new card resets the received-card counter, so the booster has to build up
				// again.
				ResetReceivedCards();
				return extractedCard;
			}else{

				List<Card> filteredSectorCards = m_FieldCards.GetUnlockedCardsInCollection().Except(givenCards).ToList();
				return m_FieldCards.ExtractCardWithLessUnits(filteredSectorCards, RarityType.Common);
			}
		}
		
		/// <summary>
		/// Picks uniformly among unlocked cards, so at least one card must be unlocked.
		/// </summary>
		public Card GetARandomUnlockedCard(){
			List<Card> cardList = new List<Card>();
			int totalCards = m_FieldCards.collection.Count;
			for(int i = 0; i < totalCards; i++){
				if(m_FieldCards.collection[i].unlocked){
					cardList.Add(m_FieldCards.collection[i]);
				}
			}
			int randomCard = UnityEngine.Random.Range(0, cardList.Count);
			return cardList[randomCard];
		}
		
		/// <summary>
		/// The opponent deck comes from the story mission, the weekly event or, for every other
		/// mode, the active campaign.
		/// </summary>
		public Deck GetDeckFromNextEnemy() {
			switch(m_GameMode){
			case GameMode.OfflineCampaign:
				return m_ActiveActMission.GetDeckOpponent();		
			case GameMode.WeeklyEvent:
				return m_WeeklyEvent.ActiveWeeklyEventBattle().deck;
			default:
				return m_ActiveCampaign.GetDeckOpponent();
			}
		}
		
		public StageDefinition GetNextBattleDefinition() {
			// Returns the next battle stage of the active event.
			return m_ActiveEvent.GetNextBattle();
		}
		
		/// <summary>
		/// Same source selection as GetDeckFromNextEnemy, returning the opponent's frigate.
		/// </summary>
		public FrigateData GetFrigateFromNextEnemy() {
			switch(m_GameMode){
			case GameMode.OfflineCampaign:
				return m_ActiveActMission.GetFrigateOpponent();		
			case GameMode.WeeklyEvent:
				return m_WeeklyEvent.ActiveWeeklyEventBattle().frigateData;
			default:
				return m_ActiveCampaign.GetFrigateOpponent();
			}
		}
		
		/// <summary>
		/// Types map to slots in swapped pairs: 0 goes to 1, 1 to 0, 2 to 3 and 3 to 2. Any other
		/// type is ignored. Unlike RefreshCurrentDeck, nothing is saved.
		/// </summary>
		public void RefreshDeck(int type, int newCardId) {
			
			//Type from [0 to 3], it is selected by the refreshDeck manager
			//and contemplates all the cases of Spear, railgun, blastergun,ultrablaster
			//Refresh the current deck (2D layout)
			
			switch(type){
			case 0:
				m_PlayerDeck[1] = newCardId;
				break;
			case 1:
				m_PlayerDeck[0] = newCardId;
				break;
			case 2:
				m_PlayerDeck[3] = newCardId;
				break;
			case 3:
				m_PlayerDeck[2] = newCardId;
				break;
			}
		}
		
		/// <summary>
		/// Same type-to-slot mapping as RefreshDeck, applied to the selected saved deck, followed
		/// by saving all decks.
		/// </summary>
		public void RefreshCurrentDeck(int type, int newCardId) {
			
			//Type from [0 to 3], it is selected by the refreshDeck manager
			//and contemplates all the cases of Spear, railgun, blastergun,ultrablasterr
			
			switch(type){
			case 0:
				m_PlayerDecks[m_CurrentDeck].playerDeck[1] = newCardId;
				break;
			case 1:
				m_PlayerDecks[m_CurrentDeck].playerDeck[0] = newCardId;
				break;
			case 2:
				m_PlayerDecks[m_CurrentDeck].playerDeck[3] = newCardId;
				break;
			case 3:
				m_PlayerDecks[m_CurrentDeck].playerDeck[2] = newCardId;
				break;
			}
			
			SaveLoadManager.SaveDecks();
		}
		
		/// <summary>
		/// Changes the selected deck's frigate and saves the decks.
		/// </summary>
		public void RefreshFrigateCurrentDeck(int newFrigateId) { 
			m_PlayerDecks[m_CurrentDeck].frigateId = newFrigateId;
			SaveLoadManager.SaveDecks();
		}

		public int GetDeckFrigate(){
			int frigateID = m_PlayerDecks[m_CurrentDeck].frigateId;
			Debug.Log("FrigateId: " + frigateID);
			return frigateID;
		}
		
		/// <summary>
		/// Skips ids the collection does not know, so the list can hold fewer than four cards.
		/// GetSelectedCardsIds and GetSelectedCardsLvl index all four, so they need every id to
		/// resolve.
		/// </summary>
		public List<Card> GetSelectedCards() {
			List<Card> cards = new List<Card>();
			for(int i = 0 ; i < 4; i++){
				Card cardAtPosition = GetCard(m_PlayerDecks[m_CurrentDeck].playerDeck[i]);
				if(cardAtPosition != null){
					cards.Add(cardAtPosition);
				}
			}
			return cards;
		}
		
		public Deck GetDeckFromSelectedCards() {
			Deck playerDeck = Deck.Create(GetSelectedCards());
			return playerDeck;
		}
		
		public int [] GetSelectedCardsIds() {
			List<Card> cards = GetSelectedCards();
			int [] cardIds = new int[4];
			for(int i = 0; i < 4; i++){
				cardIds[i] = cards[i].id;
			}
			return cardIds;
		}
		
		public int [] GetSelectedCardsLvl() {
			List<Card> cards = GetSelectedCards();
			int [] cardLevels = new int[4];
			for(int i = 0; i < 4; i++){
				cardLevels[i] = cards[i].level;
			}
			return cardLevels;
		}

		
		public int  GetSelectedFrigateId() {
			return GetDeckFrigate();
		}
		
		/// <summary>
		/// The frigate level reported for the player is the player's level.
		/// </summary>
		public int  GetSelectedFrigateLvl() {
			return m_PlayerLvl;
		}
		
		/// <summary>
		/// Progress through the current sector's trophy range. For example, with min 100, max 200
		/// and 150 points, the result is 50/100 = 0.5. With oneLess the span is 99, so 199 points
		/// fill the bar.
		/// </summary>
		public float GetSectorInfluence(bool oneLess = false){
			SectorType actualSector = (SectorType) m_CampaingSector;
			float lowerRequirement = (DataManager.Instance.gameDatabase.GetMinPointsOfSector(actualSector)*1f);
			float upperRequirement = (DataManager.Instance.gameDatabase.GetMaxPointsOfSector(actualSector)*1f);
			if(oneLess){
				upperRequirement -= 1; //To make the bar full even if the battle is not in promotion
			}
			float actualSectorProgression = m_CampaingPoints - lowerRequirement;
			float totalSectorProgression = upperRequirement - lowerRequirement;
			return (actualSectorProgression / totalSectorProgression);
		}
		
		/// <summary>
		/// Always uses max minus one, so the highest value the player can hold before promotion,
		/// such as 199 of 100–200, shows as 1.0.
		/// </summary>
		public float GetSectorVisualInfluence(){
			SectorType actualSector = (SectorType) m_CampaingSector;
			float lowerRequirement = (DataManager.Instance.gameDatabase.GetMinPointsOfSector(actualSector)*1f);
			float upperRequirement = ((DataManager.Instance.gameDatabase.GetMaxPointsOfSector(actualSector)*1f) - 1f);
			float actualSectorProgression = m_CampaingPoints - lowerRequirement;
			float totalSectorProgression = upperRequirement - lowerRequirement;
			return (actualSectorProgression / totalSectorProgression);
		}
		
		/// <summary>
		/// A trophy change as a fraction of the sector span. For example, 10 over a span of 100
		/// gives 0.1.
		/// </summary>
		public float GetSectorIncrementCoef(int increment, bool oneLess = false){
			SectorType actualSector = (SectorType) m_CampaingSector;
			float lowerRequirement = (m_Database.GetMinPointsOfSector(actualSector)*1f);
			float upperRequirement = (m_Database.GetMaxPointsOfSector(actualSector)*1f);
			if(oneLess){
				upperRequirement --;
			}
			float totalSectorProgression = upperRequirement - lowerRequirement;
			return (increment*1f / totalSectorProgression);
		}
		
		/// <summary>
		/// Shows trophies earned inside the sector over the sector's points size. The "00" format
		/// pads single digits, so 5 of 20 reads "05/20".
		/// </summary>
		public string GetSectorProgression(bool twoDigits = false){
			SectorType actualSector = (SectorType) m_CampaingSector;
			int minPoints = m_Database.GetMinPointsOfSector(actualSector);
			if(twoDigits){
				return (m_CampaingPoints - minPoints).ToString("00") + "/"
					+ m_Database.sectors[m_CampaingSector].points.ToString("00");
			}else{
				return (m_CampaingPoints - minPoints).ToString() + "/" + m_Database.sectors[m_CampaingSector].points.ToString();
			}
		}
		
		/// <summary>
		/// Same as GetSectorProgression but with the total reduced by one, matching the
		/// max-minus-one ceiling used for display.
		/// </summary>
		public string GetSectorProgressionVisual(bool twoDigits = false){ //To avoid setting the label as FULL every time
			SectorType actualSector = (SectorType) m_CampaingSector;
			int minPoints = m_Database.GetMinPointsOfSector(actualSector);
			if(twoDigits){
				return (m_CampaingPoints - minPoints).ToString("00") + "/"
					+ (m_Database.sectors[m_CampaingSector].points - 1).ToString("00");
			}else{
				return (m_CampaingPoints - minPoints).ToString() + "/" + (m_Database.sectors[m_CampaingSector].points -1).ToString();
			}
		}

		/// <summary>
		/// Promotes by one sector, clamped to the last one, and sets trophies to the new sector's
		/// minimum. It may also start the weekly event for the first time.
		/// </summary>
		public void UpdateCampaignSector(){
			int maxSectors = m_Database.GetCampaignSectors() - 1;
			m_CampaingSector++;
			m_CampaingSector = Mathf.Clamp( m_CampaingSector,0, maxSectors);
			m_CampaingPoints = m_Database.GetMinPointsOfSector((SectorType)m_CampaingSector);
			InitWeeklyEventOnceUnlocked();
		}

		/// <summary>
		/// Creates and saves the first weekly event once the player reaches minArenaNeeded. The
		/// "firstTimeWE" key keeps it from happening twice.
		/// </summary>
		void InitWeeklyEventOnceUnlocked() {
			if(!PlayerPrefs.HasKey("firstTimeWE") && m_CampaingSector >= m_Database.minArenaNeeded){
				m_WeeklyEvent = WeeklyEvent.CreateWeeklyEvent();
				SaveLoadManager.SaveWeeklyEvent();
				PlayerPrefs.SetInt("firstTimeWE", 1);
				PlayerPrefs.Save();
			}
		}

		/// <summary>
		/// Trophies never fall below the current sector's minimum here, and the sector itself never
		/// changes. The record is updated afterwards.
		/// </summary>
		public void UpdateCampaignPoints(int amount){
			m_CampaingPoints += amount;
			m_CampaingPoints = Mathf.Clamp( m_CampaingPoints, m_Database.GetMinPointsOfSector((SectorType)m_CampaingSector), int.MaxValue);
			UpdateMaxTrophies();
		}
		
		//Weird method, don't know why but i have to configure this weird way
		public bool ModifySectorInfluence(int amount){
			m_CampaingPoints+= amount;
			m_CampaingPoints = Mathf.Clamp(m_CampaingPoints,0,int.MaxValue);
			UpdateMaxTrophies();
			
			SectorType actualSector = (SectorType) m_CampaingSector;
			float lowerRequirement = (DataManager.Instance.gameDatabase.GetMinPointsOfSector(actualSector)*1f);
			float upperRequirement = (DataManager.Instance.gameDatabase.GetMaxPointsOfSector(actualSector)*1f);
			
			int maxSectors = DataManager.Instance.gameDatabase.GetCampaignSectors() - 1;
			
			if(m_CampaingPoints >= upperRequirement) {
				//Promotiinin
				m_CampaingSector++;
                ReactiveLimitedArenaCrateOffer();
				Debug.Log("Increment campaign : " + m_CampaingSector);
				m_CampaingSector = Mathf.Clamp(m_CampaingSector,0,maxSectors);
				if(m_CampaingSector >= 1){
					m_StoreUnlocked = true;
					if(!PlayerPrefs.HasKey("StoreMask")){
						PlayerPrefs.SetInt("StoreMask", 1);
						PlayerPrefs.Save();
					}
				}
				InitWeeklyEventOnceUnlocked();
				AnalyticsHelper.instance.LogEvent("SectorChanged", "SectorPromoted", m_CampaingSector.ToString(), 0);

                // Every sector change deletes the reactivation key, so ReactiveWelcomeOffer can
                // return true again.
                PlayerPrefs.DeleteKey("reactiveWelcomeOffer");
                PlayerPrefs.Save();

				return true;
			}else if(m_CampaingPoints < lowerRequirement){
				m_CampaingSector--;
				
				m_CampaingSector = Mathf.Clamp(m_CampaingSector,0,maxSectors);
				InitWeeklyEventOnceUnlocked();
                ReactiveLimitedArenaCrateOffer();
				AnalyticsHelper.instance.LogEvent("SectorChanged", "SectorDemoted", m_CampaingSector.ToString(), 0);

                PlayerPrefs.DeleteKey("reactiveWelcomeOffer");
                PlayerPrefs.Save();
				
				return false;
			}
			
			return false;
		}

		/// <summary>
		/// Zeroes the lifetime counters first, so any key missing from PlayerPrefs reads as 0.
		/// </summary>
		public void ReadPreviousBattleStats(){
			m_TotalWonBattles = m_TotalLostBattles = m_TotalBattlesPlayed = m_TotalTiedBattles = 0;
			if(PlayerPrefs.HasKey("totalWonBattles")){
				m_TotalWonBattles = PlayerPrefs.GetInt("totalWonBattles");
			}
			if(PlayerPrefs.HasKey("totalLostBattles")){
				m_TotalLostBattles = PlayerPrefs.GetInt("totalLostBattles");
			}
			if(PlayerPrefs.HasKey("totalTiedBattles")){
				m_TotalTiedBattles = PlayerPrefs.GetInt("totalTiedBattles");
			}
			if(PlayerPrefs.HasKey("totalBattlesPlayed")){
				m_TotalBattlesPlayed = PlayerPrefs.GetInt("totalBattlesPlayed");
			}
		}

		/// <summary>
		/// Won battles over all battles played, ties included, as a percentage with two decimals.
		/// For example, 7 of 20 gives "35.00%". With no battles played it gives "0.00%".
		/// </summary>
		public string GetWinRatio(){
			float ratio = 0f;
			if(m_TotalBattlesPlayed > 0){
				ratio = (float) m_TotalWonBattles / ((float ) m_TotalBattlesPlayed);
			}
			ratio *= 100f;
			
			return ratio.ToString("F2") + "%";
			
		}

		/// <summary>
		/// Each lifetime result counter also raises the lifetime total, and every change is
		/// persisted immediately.
		/// </summary>
		public void IncrementTotalWonBattles(){
			m_TotalWonBattles++;
			PlayerPrefs.SetInt("totalWonBattles", m_TotalWonBattles);
			PlayerPrefs.Save();
			IncrementTotalBattles ();
			
		}

		public void IncrementTotalLostBattles(){
			m_TotalLostBattles++;
			PlayerPrefs.SetInt("totalLostBattles", m_TotalLostBattles);
			PlayerPrefs.Save();
			IncrementTotalBattles ();
		}

		public void IncrementTotalTiedBattles(){
			m_TotalTiedBattles++;
			PlayerPrefs.SetInt("totalTiedBattles", m_TotalTiedBattles);
			PlayerPrefs.Save();
			IncrementTotalBattles ();
		}

		public void IncrementTotalBattles(){
			m_TotalBattlesPlayed ++;
			PlayerPrefs.SetInt("totalBattlesPlayed", m_TotalBattlesPlayed);
			PlayerPrefs.Save();
		}

		/// <summary>
		/// Session counters live only in memory. The won, tied and lost variants also update the
		/// lifetime totals, while surrenders count only for the session.
		/// </summary>
		public void IncrementWonBattles() {
			m_SessionWonBattles++;
			m_BattlesPlayed++;
			IncrementTotalWonBattles();
		}
		
		public void IncrementSurrenderBattles() {
			m_SessionSurrenderBattles++;
			m_BattlesPlayed++;
		}
		
		public void IncrementTiedBattles() {
			m_SessionTiedBattles++;
			m_BattlesPlayed++;
			IncrementTotalTiedBattles();
		}
		
		public void IncrementLostBattles() {
			m_SessionLostBattles ++;
			m_BattlesPlayed ++;
			IncrementTotalLostBattles();
		}
		
		/// <summary>
		/// Online battles are counted per session and reset by ResetSessionAttributes.
		/// </summary>
		public void IncrementOnlineBattles() {
			m_OnlineBattles ++;
		}
		
		public void ResetSessionAttributes() {
			m_SessionWonBattles = m_SessionLostBattles = m_SessionSurrenderBattles =
				m_BattlesPlayed = m_OnlineBattles = m_SessionTiedBattles = 0;
		}
		
		public int GetWonBattles(){
			return m_SessionWonBattles;
		}
		
		public int GetSurrenderBattles(){
			return m_SessionSurrenderBattles;
		}
		
		public int GetLostBattles(){
			return m_SessionLostBattles;
		}
		
		public int GetBattlesPlayed(){
			return m_BattlesPlayed;
		}

		//In a deep description, we should transform this description in an ID list with unlocked stuffs
		public void InitFrigateCollection(MinFrigateInfo frigateInfo){
			int count = m_FrigateInfo.Length;
			for(int i = 0; i < count; i++){
				if(m_FrigateInfo[i].frigateId == frigateInfo.frigateId){
					m_FrigateInfo[i].unlocked = frigateInfo.unlocked; 
				}
			}
		}

		/// <summary>
		/// Serializes each frigate's id and unlock flag to JSON and Base64-encodes it for cloud
		/// storage. InitFrigatesWithJSON reverses both steps. A missing frigate array yields an
		/// encoded empty list.
		/// </summary>
		public string ConvertFrigatesToJSON() {
			List<MinFrigateInfo> collection = new List<MinFrigateInfo>();
			if(m_FrigateInfo != null) {
				for(int j = m_FrigateInfo.Length, i = 0; i < j; i++){
					collection.Add(MinFrigateInfo.Create(m_FrigateInfo[i]));
				}
			}
			string frigateCollectionListJSON = JSONUtils.ToJson(collection.ToArray(), true);
			return Utils.Base64Encode(frigateCollectionListJSON);
		}
		
		public void InitFrigatesWithJSON(string jsonString){
			string originalString = Utils.Base64Decode(jsonString);
			MinFrigateInfo [] frigateInfo = JSONUtils.FromJson<MinFrigateInfo>(originalString);
			
			for(int j = 0; j < frigateInfo.Length; ++j) {
				InitFrigateCollection(frigateInfo[j]);
			}
		}


		
		//Cloud Save this
		public void SaveToCloud() {
			// Copies progress, currencies, stats, name, card and frigate collections into
			// CloudVariables, then asks cloud storage to save.
			CloudVariables.playerLvl = m_PlayerLvl;
			CloudVariables.levelPoints = m_LvlPoints;
			CloudVariables.playerCredits =  m_PlayerCoins;
			CloudVariables.playerGems = m_PlayerGems;
			CloudVariables.trophies = m_CampaingPoints;
			CloudVariables.stars = m_TotalStars;
			CloudVariables.maxActUnlocked = m_MaxUnlockedAct;
			CloudVariables.maxMissionUnlocked = m_MaxUnlockedMission;
			CloudVariables.pvpArena = m_CampaingSector;
			CloudVariables.playerName = m_PlayerName;
			CloudVariables.wonBattles = m_TotalWonBattles;
			CloudVariables.lostBattles = m_TotalLostBattles;
			CloudVariables.tiedBattles = m_TotalTiedBattles;
			CloudVariables.maxTrophies = m_MaxTrophies;
			CloudVariables.shipsUnlocked = PlayerManager.Instance.fieldCards.GetUnlockedCards();
			CloudVariables.tutorialCompleted = !PlayerManager.Instance.inTutorial;
			CloudVariables.fleet = m_FieldCards.ConvertToJSON();
			CloudVariables.frigates = ConvertFrigatesToJSON();
			Cloud.Storage.Save();
		}

		/// <summary>
		/// Writes the lifetime stats, trophy record and star total straight to PlayerPrefs.
		/// LoadFromCloud uses this after replacing them.
		/// </summary>
		public void ForceSave(){
			PlayerPrefs.SetInt("totalWonBattles", m_TotalWonBattles);
			PlayerPrefs.SetInt("totalLostBattles", m_TotalLostBattles);
			PlayerPrefs.SetInt("totalTiedBattles", m_TotalTiedBattles);
			PlayerPrefs.SetInt("MaxTrophies",m_MaxTrophies);
			PlayerPrefs.SetInt("TotalStars", m_TotalStars);
			PlayerPrefs.Save();
		}

		/// <summary>
		/// Rebuilds the story flags from the unlocked frontier. Every mission index up to and
		/// including the frontier is marked done and its avatar or frigate reward is granted. Every
		/// later index is cleared. For example, act 1 mission 2 marks indices 0–12.
		/// </summary>
		void SetCorrectStateStoreyMode(){
			int storyActs = DataManager.Instance.gameDatabase.storyActs.Count;
			int actMissions = 10;

			int memId = 0;
			int actualMissionIndex = m_MaxUnlockedAct * 10 + m_MaxUnlockedMission;
			actualMissionIndex = Mathf.Clamp(actualMissionIndex, 0, m_Missions.Length - 1);

			for(int i = 0; i < storyActs; i++){
				for(int j = 0 ; j < actMissions; j++){
					memId = i * 10 + j;
					memId = Mathf.Clamp(memId, 0, m_Missions.Length - 1);
					if(memId <= actualMissionIndex){
						m_Missions[memId] = 1;

						if(DataManager.Instance.gameDatabase.storyActs[i].actMissions[j].rewardType == StoryModeRewardType.Avatar) {
							UnlockPortrait(DataManager.Instance.gameDatabase.storyActs[i].actMissions[j].rewardAvatarFaction,DataManager.Instance.gameDatabase.storyActs[i].actMissions[j].rewardAvatarId);
						}
						
						if(DataManager.Instance.gameDatabase.storyActs[i].actMissions[j].rewardType == StoryModeRewardType.Frigate) {
							int frigateId = DataManager.Instance.gameDatabase.storyActs[i].actMissions[j].rewardFrigateId;
							UnlockGameFrigate(frigateId);
						}

					}else{
						m_Missions[memId] = 0;
					}
				}
			}
			PlayerPrefsX.SetIntArray("StoryMode",m_Missions);
			PlayerPrefs.Save();
			//Configure act missions and the missions unlocked
		}

		/// <summary>
		/// Replaces local progress with the cloud copy. The level is recomputed from points, and
		/// the tutorial state is derived from story progress. The name and counters are persisted,
		/// and story flags, cards and frigates are rebuilt. Finally everything is saved through
		/// SaveLoadManager.
		/// </summary>
		public void LoadFromCloud() {
			m_PlayerLvl = CloudVariables.playerLvl;
			m_LvlPoints = CloudVariables.levelPoints;
			int cloudP = GetNewPlayerLvl(m_LvlPoints);
			if(cloudP != m_PlayerLvl){
				m_PlayerLvl = cloudP;
			}
			m_PlayerCoins = CloudVariables.playerCredits;
			m_PlayerGems = CloudVariables.playerGems;
			m_CampaingPoints = CloudVariables.trophies;
			m_TotalStars = CloudVariables.stars;
			m_MaxUnlockedAct = CloudVariables.maxActUnlocked;
			m_MaxUnlockedMission = CloudVariables.maxMissionUnlocked;
			m_CampaingSector = CloudVariables.pvpArena;
			m_TotalWonBattles = CloudVariables.wonBattles;
			m_TotalLostBattles = CloudVariables.lostBattles;
			m_TotalTiedBattles = CloudVariables.tiedBattles;
			m_MaxTrophies = CloudVariables.maxTrophies;
			m_InTutorial = !CloudVariables.tutorialCompleted;

			// The cloud tutorial flag read just above is overridden by the same act and mission
			// rule that ends InitPlayerWithDefaultData.
			if(m_MaxUnlockedAct > 0){
				m_InTutorial = false;
			}else if(m_MaxUnlockedMission > 3){
				m_InTutorial = false;
			}else{
				m_InTutorial = true;
			}

			UpdatePlayerName(CloudVariables.playerName);
			ForceSave();
		
			//Carefull using it
			SetCorrectStateStoreyMode();
			
			
			m_FieldCards.InitCollectionWithJSON(CloudVariables.fleet);
			InitFrigatesWithJSON(CloudVariables.frigates);

			// A finished tutorial also stores a tutorial battle count of 4, which LoadTutorialInfo
			// compares with trainingBattles on the next start. It grants the first crate and marks
			// every custom tutorial and tab as done.
			if(!m_InTutorial){
	
				//Finish the tutorial 
				PlayerPrefs.SetInt("TutorialBattles", 4);
				PlayerPrefs.Save();

				FirstPvPCrate();
				FleetTutorialCompleted();
				CratesTutorialCompleted();
				UnlockCratesTab();
				UnlockFleetTab();
				UnlockStoreTab();
			}

			InitWeeklyEventOnceUnlocked();
			SaveLoadManager.SaveAll();
		}
	}

}
