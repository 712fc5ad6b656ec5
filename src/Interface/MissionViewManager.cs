/*
 * Drives the pre-battle preview screen for event, campaign, weekly event, versus online and
 * training battles. Each Init method resets the battle flags on PlayerManager, switches which
 * panels are visible, fills the title and description, picks the enemy stage or weekly battle, and
 * publishes that enemy's deck and frigate to DataManager and MenuManager. It then calls its
 * matching Refresh method, which fills the enemy panel, the player's four-card deck and any
 * progress bar. Update ticks the event countdown only while time info is visible, which only
 * InitEventView turns on. BtnBattleClicked branches on PlayerManager.gameMode and acts only for
 * the Versus and WeeklyEvent modes.
 */
namespace Interface
{
	using System;
	using Core;
	using UnityEngine;
	using UnityEngine.UI;
	using Data;
	using Game;
	using Network;
	using Facebook.Unity;
	using Metrics;


	public class MissionViewManager : Singleton<MissionViewManager> 
	{
		#region singleton methods

		/// <summary>
		/// Awake clones the RawImage's material and assigns the clone back, so later changes
		/// through m_RenderMaterial touch only this view and not the shared material asset.
		/// </summary>
		void Awake ()
		{
			m_RenderMaterial = Instantiate(m_Render.material);
			m_Render.material = m_RenderMaterial;

		}

		#endregion

		#region Variables

		/// <summary>
		/// Set only by InitEventView; RefreshEventProgress, RenderEventEnemyInfo and
		/// RefreshEventView read it, so they need that Init call first.
		/// </summary>
		Data.GameEventData m_CurrentEvent;

		#region event info

		[Header ("Event Info")]
		[SerializeField] Text m_LblEventName;
		[SerializeField] Text m_LblEventDescription;
		[SerializeField] Image m_EnemyPortrait;

		#endregion

		#region enemy info

		[Header ("Enemy Info")]
		[SerializeField] Text m_LblEnemyDialog;
		[SerializeField] Text m_LblEnemyName;
		[SerializeField] FrigateCardReducedView m_EnemyFrigate;
		/// <summary>
		/// Indexed by card slot type, not deck order: 0 Defense, 1 Attack, 2 SoulFire, 3 Special.
		/// It must hold at least four views.
		/// </summary>
		[SerializeField] FieldCardReducedView[] m_EnemyFieldCards;

		#endregion

		#region time info

		[Header ("Time INFO")]
		[SerializeField] Text m_LblEventTime;
		[SerializeField] Image m_ImgTimeIcon;

		#endregion

		#region Bars & Banners Info

		#region EventInfo

		[Header ("Event Bar")]
		[SerializeField] GameObject m_EventProgressObj;
		[SerializeField] Text m_LblEventProgression;
		[SerializeField] Image m_ImgEventBar;
		[SerializeField] RawImage m_Render;

		#endregion

		#region SectorInfo

		[Header ("Campaign Bar")]
		[SerializeField] GameObject m_CampaignProgressObj;
		[SerializeField] Text m_LblCampaignProgression;
		[SerializeField] Image m_ImgCampaignBar;
		[SerializeField] Image m_SectorIcon;
		[SerializeField] Text m_SectorText;
		[SerializeField] Sprite[] m_SectorIcons;

		[Header ("Campaign (Clash Royale)")]
		[SerializeField] GameObject m_CampaignCRProgressObj;
		[SerializeField] Text m_LblToNextArena;
		[SerializeField] GameObject m_TrophyIcon;

		#endregion

		#endregion

		#region player info

		[Header ("Player info")]
		[SerializeField] FieldCardReducedView[] m_PlayerFieldCards;
		[SerializeField] FrigateCardReducedView m_PlayerFrigate;

		#endregion

		#region Warning messages

		[Header ("Online Warning Message")]
		[SerializeField] GameObject m_OnlineWarningMssg;
		[SerializeField] Text m_OnlineVersionMssg;

		#endregion

		#region Password Stuff

		[Header ("Password Stuff")]
		[SerializeField] GameObject m_PasswordObject;
		[SerializeField] InputField m_Password;

		#endregion

		#region Extra Buttons

		[Header ("Accept Button / Battle Button")]
		[SerializeField] Button m_BattleBtnMask;

		#endregion

		#region Crate info

		[Header ("No crate info text")]
		[SerializeField] Text m_LblNoCrateReward;

		#endregion

		#region No Space Warning

		[Header ("No Space Warning Message")]
		[SerializeField] GameObject m_NoSpaceWarningMssg;
		[SerializeField] Text m_LblWarningTitle;
		[SerializeField] Text m_LblWarningContent;

		#endregion

		#region More Objects

		[Header ("More objects")]
		[SerializeField] GameObject m_EnemySection;
		[SerializeField] GameObject m_PlayerSection;
		[SerializeField] GameObject m_VsObj;

		#endregion


		#region private

		/// <summary>
		/// Filled by the event, campaign, versus and training Init methods; the weekly path uses
		/// m_WeeklyEventBattle instead.
		/// </summary>
		Data.StageDefinition 		m_StageToBattle;
		Data.WeeklyEventBattle 		m_WeeklyEventBattle;

		#region counters

		/// <summary>
		/// Countdown state, rewritten every frame by RefreshTimersInfo while m_ShowTimeInfo is
		/// true. m_ShowTimeInfo changes only through SetVisibleStateOfTimeInfo.
		/// </summary>
		System.TimeSpan m_EventRemainig;
		string eventTimeFormatted;
		bool m_ShowTimeInfo;

		#endregion

		/// <summary>
		/// BtnBattleClicked copies this into PlayerManager.playingCampaign; only
		/// InitBattlePreviewWithCampaignInfo sets it to true.
		/// </summary>
		bool m_PlayingCampaign;
		bool m_VsOnline;
		 
		Material 			m_Material;
		Material 			m_RenderMaterial;
		CardRenderer 		m_CardRenderer;
		/// <summary>
		/// Enemy frigate level passed to m_EnemyFrigate.Init. Depending on the mode it comes from
		/// the event, the active campaign or the weekly battle.
		/// </summary>
		int 				m_FrigateLvl;

		#endregion

		#endregion

		#region Battle Mode

		/// <summary>
		/// Offline event preview. It hides the enemy, player and versus sections and shows the
		/// countdown and the event progress bar. The enemy stage comes from
		/// GetNextBattleDefinition, while the frigate level and the enemy identity come from the
		/// event itself.
		/// </summary>
		public void InitEventView(GameEventData anEvent)
		{
			m_CurrentEvent = anEvent;

			m_PlayingCampaign = false;
			m_VsOnline = false;
			PlayerManager.Instance.playingGameType = GameType.OffLine;
			PlayerManager.Instance.friendBattle = false;
			PlayerManager.Instance.trainingBattle = false;

			m_EnemySection.SetActive(false);
			m_PlayerSection.SetActive(false);
			m_VsObj.SetActive(false);
			m_OnlineWarningMssg.SetActive(false);
			m_PasswordObject.SetActive(false);
			m_OnlineVersionMssg.gameObject.SetActive(false);
			m_LblNoCrateReward.gameObject.SetActive(false);
			// Localization keys are built by appending the id; for example, gameEventId 3 gives
			// "EVENT_NAME_3".
			m_LblEventName.text = Language.Get("EVENT_NAME_" + anEvent.gameEventId);

			m_LblEventDescription.text = Language.Get("EVENT_DESCRIPTION_" + anEvent.gameEventId);

			m_StageToBattle = PlayerManager.Instance.GetNextBattleDefinition ();

			m_FrigateLvl = m_CurrentEvent.enemyFrigateLvl;

			// The enemy deck and frigate are stored on the shared managers so code outside this
			// view can read them when the battle starts.
			DataManager.Instance.enemyDeck = m_StageToBattle.deck;
			MenuManager.instance.enemyFrigateData = m_StageToBattle.frigateData;

			MenuManager.instance.returningMenu = MenuType.EventPreview;

			m_NoSpaceWarningMssg.SetActive(false);
			// Turning time info on is what makes Update start refreshing the countdown each frame.
			SetVisibleStateOfTimeInfo (true);
			m_EventProgressObj.SetActive(true);
			m_CampaignProgressObj.SetActive (false);
			m_BattleBtnMask.gameObject.SetActive(false);
			m_CampaignCRProgressObj.SetActive(false);

			RefreshEventView ();
		}

		/// <summary>
		/// Online campaign preview. It shows the app-version message and the next-arena counter,
		/// and it hides the time info and both other progress bars.
		/// </summary>
		public void InitBattlePreviewWithCampaignInfo()
		{
			m_PlayingCampaign = true;
			m_VsOnline = false;
			PlayerManager.Instance.playingGameType = GameType.OnLine;
			PlayerManager.Instance.friendBattle = false;
			PlayerManager.Instance.trainingBattle = false;

			m_EnemySection.SetActive(false);
			m_PlayerSection.SetActive(false);
			m_VsObj.SetActive(false);
			m_OnlineWarningMssg.SetActive(false);
			m_PasswordObject.SetActive(false);
			m_OnlineVersionMssg.gameObject.SetActive(true);
			m_LblNoCrateReward.gameObject.SetActive(false);

			m_NoSpaceWarningMssg.SetActive(false);

			// AvailableSlot returning -1 shows the no-space warning. The preview still continues
			// to set itself up.
			if (PlayerManager.Instance.AvailableSlot () == -1) 
			{
				m_NoSpaceWarningMssg.SetActive(true);
				m_LblWarningTitle.text = Language.Get("NO_EMPTY_SPACE_TITLE");
				m_LblWarningContent.text = Language.Get("NO_EMPTY_SPACE_DESC");
			}

			// Application.version is inserted into the placeholder of the localized template.
			m_OnlineVersionMssg.text = string.Format(Language.Get("ONLINE_VERSION_MSSG"), Application.version);

			m_LblEventName.text = Language.Get("CAMPAIGN");
			m_LblEventDescription.text = Language.Get("SECTOR_DESC_" + PlayerManager.Instance.campaignSector);

			// Creates an active campaign when none exists or it has no stage, so the reads of
			// stageToBattle and enemyFrigateLvl below have data.
			if(PlayerManager.Instance.activeCampaign == null || PlayerManager.Instance.activeCampaign.stageToBattle == null)
			{
				PlayerManager.Instance.CreateAnActiveCampaign();
			}

			m_StageToBattle = PlayerManager.Instance.activeCampaign.stageToBattle;

			m_FrigateLvl = PlayerManager.Instance.activeCampaign.enemyFrigateLvl;

			DataManager.Instance.enemyDeck = m_StageToBattle.deck;
			MenuManager.instance.enemyFrigateData = m_StageToBattle.frigateData;

			MenuManager.instance.returningMenu = MenuType.CampaignPreview;

			SetVisibleStateOfTimeInfo (false);
			m_EventProgressObj.SetActive (false);
			m_CampaignProgressObj.SetActive (false);
			m_CampaignCRProgressObj.SetActive(true);
			m_BattleBtnMask.gameObject.SetActive(false);


			RefreshCampaignView ();
		}

		/// <summary>
		/// Weekly event preview, the only mode that shows the enemy, player and versus sections.
		/// The training warning texts are filled here, but their panel stays hidden.
		/// </summary>
		public void InitWeeklyBattlePreview()
		{
			m_PlayingCampaign = false;
			m_VsOnline = false;
			PlayerManager.Instance.playingGameType = GameType.OffLine;
			PlayerManager.Instance.friendBattle = false;
			PlayerManager.Instance.trainingBattle = false;
			PlayerManager.Instance.gameMode = GameMode.WeeklyEvent;

			m_EnemySection.SetActive(true);
			m_PlayerSection.SetActive(true);
			m_VsObj.SetActive(true);
			m_OnlineWarningMssg.SetActive(false);
			m_PasswordObject.SetActive(false);
			m_OnlineVersionMssg.gameObject.SetActive(false);
			m_LblNoCrateReward.gameObject.SetActive(false);

			m_NoSpaceWarningMssg.SetActive(false);
			m_LblWarningTitle.text = Language.Get("TRAINING_WARNING_TITLE");
			m_LblWarningContent.text = Language.Get("TRAINING_WARNING_DESC");

			m_LblEventName.text = Language.Get("WEEKLY_EVENT_MODE");
			m_LblEventDescription.text = Language.Get("WEEKLY_EVENT_MODE_DESC");

			// The active weekly battle supplies the deck, frigate, level and enemy identity that
			// RenderWeeklyEventEnemyInfo later reads.
			m_WeeklyEventBattle = PlayerManager.Instance.weeklyEvent.ActiveWeeklyEventBattle();

			m_FrigateLvl = m_WeeklyEventBattle.frigateLvl;

			DataManager.Instance.enemyDeck = m_WeeklyEventBattle.deck;
			MenuManager.instance.enemyFrigateData = m_WeeklyEventBattle.frigateData;

			MenuManager.instance.returningMenu = MenuType.TrainingPreview;

			SetVisibleStateOfTimeInfo (false);
			m_EventProgressObj.SetActive(false);
			m_CampaignProgressObj.SetActive (false);
			m_BattleBtnMask.gameObject.SetActive(false);
			m_CampaignCRProgressObj.SetActive(false);

			RefreshWeeklyEventView ();
		}

		/// <summary>
		/// Friend versus preview. It marks the battle as online and a friend battle, shows the
		/// password field and the no-crate label, and pre-fills the field with the stored room
		/// password. Unlike the campaign and training paths, it does not create an active campaign,
		/// so PlayerManager.activeCampaign and its stageToBattle must already be set.
		/// </summary>
		public void InitVSOnlineBattlePreview()
		{
			m_PlayingCampaign = false;
			m_VsOnline = true;
			PlayerManager.Instance.playingGameType = GameType.OnLine;
			PlayerManager.Instance.friendBattle = true;
			PlayerManager.Instance.trainingBattle = false;
			PlayerManager.Instance.gameMode = GameMode.Versus;

			m_EnemySection.SetActive(false);
			m_PlayerSection.SetActive(false);
			m_VsObj.SetActive(false);
			m_OnlineWarningMssg.SetActive(false);
			m_PasswordObject.SetActive(true);
			m_OnlineVersionMssg.gameObject.SetActive(false);
			m_LblNoCrateReward.gameObject.SetActive(true);

			m_NoSpaceWarningMssg.SetActive(false);
			m_Password.text = PlayerManager.Instance.actualRoomPassword;

			m_LblEventName.text = Language.Get("ONLINE_MODE");
			m_LblEventDescription.text = Language.Get("ONLINE_MODE_DESC");
			m_StageToBattle = PlayerManager.Instance.activeCampaign.stageToBattle;

			m_FrigateLvl = PlayerManager.Instance.activeCampaign.enemyFrigateLvl;

			DataManager.Instance.enemyDeck = m_StageToBattle.deck;
			MenuManager.instance.enemyFrigateData = m_StageToBattle.frigateData;

			MenuManager.instance.returningMenu = MenuType.VsOnlinePreview;

			SetVisibleStateOfTimeInfo (false);
			m_EventProgressObj.SetActive(false);
			m_CampaignProgressObj.SetActive (false);
			m_BattleBtnMask.gameObject.SetActive(false);
			m_CampaignCRProgressObj.SetActive(false);

			RefreshVSOnlineView ();
		}

		/// <summary>
		/// Offline training preview. It sets trainingBattle, shows the warning panel with the
		/// training texts and the no-crate label, and creates an active campaign if needed to
		/// supply the enemy stage.
		/// </summary>
		public void InitTrainingBattlePreview()
		{
			m_PlayingCampaign = false;
			m_VsOnline = false;
			PlayerManager.Instance.playingGameType = GameType.OffLine;
			PlayerManager.Instance.friendBattle = false;
			PlayerManager.Instance.trainingBattle = true;

			m_EnemySection.SetActive(false);
			m_PlayerSection.SetActive(false);
			m_VsObj.SetActive(false);
			m_OnlineWarningMssg.SetActive(false);
			m_PasswordObject.SetActive(false);
			m_OnlineVersionMssg.gameObject.SetActive(false);
			m_LblNoCrateReward.gameObject.SetActive(true);
			m_NoSpaceWarningMssg.SetActive(true);
			m_LblWarningTitle.text = Language.Get("TRAINING_WARNING_TITLE");
			m_LblWarningContent.text = Language.Get("TRAINING_WARNING_DESC");

			m_LblEventName.text = Language.Get("TRAINING_MODE");
			m_LblEventDescription.text = Language.Get("TRAINING_MODE_DESC");

			if(PlayerManager.Instance.activeCampaign == null || PlayerManager.Instance.activeCampaign.stageToBattle == null)
			{
				PlayerManager.Instance.CreateAnActiveCampaign();
			}
			m_StageToBattle = PlayerManager.Instance.activeCampaign.stageToBattle;

			m_FrigateLvl = PlayerManager.Instance.activeCampaign.enemyFrigateLvl;

			DataManager.Instance.enemyDeck = m_StageToBattle.deck;
			MenuManager.instance.enemyFrigateData = m_StageToBattle.frigateData;

			MenuManager.instance.returningMenu = MenuType.TrainingPreview;

			SetVisibleStateOfTimeInfo (false);
			m_EventProgressObj.SetActive(false);
			m_CampaignProgressObj.SetActive (false);
			m_BattleBtnMask.gameObject.SetActive(false);
			m_CampaignCRProgressObj.SetActive(false);

			RefreshTraningView ();
		}

		public void InitOfflineCampaignPreview()
		{

		}

		#endregion

		#region UI Callbacks

		public void ShowShipmentToolTip()
		{
			MenuManager.instance.ShowStatusBarTooltip (3);
		}

		public void ShowSectorToolTip()
		{
			MenuManager.instance.ShowStatusBarTooltip (4);
		}

		#endregion

		#region private

		/// <summary>
		/// Keeps the flag that Update checks in step with the visibility of the time label and
		/// icon.
		/// </summary>
		private void SetVisibleStateOfTimeInfo(bool visible)
		{
			m_ShowTimeInfo = visible;
			m_LblEventTime.gameObject.SetActive (visible);
			m_ImgTimeIcon.gameObject.SetActive (visible);
		}

		/// <summary>
		/// Text and fill both come from the current event; Image.fillAmount is read by Unity in the
		/// 0 to 1 range.
		/// </summary>
		private void RefreshEventProgress()
		{
			m_LblEventProgression.text = m_CurrentEvent.GetEventBoxProgress ();
			m_ImgEventBar.fillAmount = m_CurrentEvent.GetBoxBarProgression ();
		}

		private void RefreshCampaignProgress()
		{
			m_ImgCampaignBar.fillAmount = PlayerManager.Instance.GetSectorInfluence(false);
			m_LblCampaignProgression.text = PlayerManager.Instance.GetSectorProgression(false);

			// The sector index is zero-based but shown one-based with two digits: sector 0 shows
			// "01", sector 11 shows "12".
			m_SectorText.text = (PlayerManager.Instance.campaignSector+1).ToString("00");
		}

		#endregion

		#region Method that refresh views data

		/// <summary>
		/// Progress, enemy panel, crate render and player deck are redrawn from m_CurrentEvent and
		/// m_StageToBattle.
		/// </summary>
		public void RefreshEventView()
		{
			RefreshEventProgress();
			RenderEventEnemyInfo ();
			RenderCrate(m_CurrentEvent.gameEventId, m_Render);
			ReloadPlayerInfo ();
		}

		public void RefreshCampaignView()
		{
			// Points still needed in the current sector; for example, a sector needing 400 with
			// the player at 250 shows "150" followed by the localized suffix.
			int remainder = DataManager.Instance.gameDatabase.sectors[PlayerManager.Instance.campaignSector].points - PlayerManager.Instance.campaignPoints;

			// On the last sector (index Count - 1) there is no next arena, so the trophy is hidden
			// and the label emptied.
			if(PlayerManager.Instance.campaignSector == DataManager.Instance.gameDatabase.sectors.Count -1)
			{
				m_TrophyIcon.SetActive(false);
				m_LblToNextArena.text = string.Empty;
			}
			else
			{
				m_TrophyIcon.SetActive(true);
				m_LblToNextArena.text = (remainder.ToString() + " " + Language.Get("TO_NEXT_ARENA"));
			}

			RenderCampaignEnemyInfo();
			ReloadPlayerInfo();
		}

		/// <summary>
		/// Only the player's deck is refreshed; the enemy panel is not drawn in this mode.
		/// </summary>
		public void RefreshVSOnlineView()
		{
			ReloadPlayerInfo();
		}

		public void RefreshTraningView()
		{
			ReloadPlayerInfo();
		}

		public void RefreshWeeklyEventView()
		{
			RenderWeeklyEventEnemyInfo();
			ReloadPlayerInfo();
		}

		#endregion

		#region private

		/// <summary>
		/// The enemy's name, taunt and portrait come from the event, but its frigate and cards come
		/// from m_StageToBattle. The loop reads the first four deck cards, so the deck must have at
		/// least four. Each card's "type" property picks its slot view. A card of any other type is
		/// skipped, and when two cards share a type the later one overwrites the earlier.
		/// </summary>
		private void RenderEventEnemyInfo()
		{
			m_LblEnemyDialog.text = Language.Get("ENEMY_TAUNT_" + m_CurrentEvent.tauntMessageId).ToUpper();
			m_LblEnemyName.text = Language.Get("ENEMY_NAME_" + m_CurrentEvent.nameId).ToUpper();
			m_EnemyPortrait.sprite = DataManager.Instance.GetCommanderPortrait (m_CurrentEvent.factionId, m_CurrentEvent.portraitId);

			m_EnemyFrigate.Init (m_StageToBattle.frigateData, true, m_FrigateLvl);

			for(int i = 0; i < 4; ++i)
			{
				switch(DataManager.Instance.gameDatabase.GetCardDefinition(m_StageToBattle.deck.cards[i].id).GetProperty("type").intValue)
				{
				case (int)SlotType.Attack:
					{
						m_EnemyFieldCards[1].Init(m_StageToBattle.deck.cards[i], true);
						break;
					}
				case (int)SlotType.Defense:
					{
						m_EnemyFieldCards[0].Init(m_StageToBattle.deck.cards[i], true);
						break;
					}
				case (int)SlotType.Special:
					{
						m_EnemyFieldCards[3].Init(m_StageToBattle.deck.cards[i], true);
						break;
					}
				case (int)SlotType.SoulFire:
					{
						m_EnemyFieldCards[2].Init(m_StageToBattle.deck.cards[i], true);
						break;
					}
				}
			}
		}

		/// <summary>
		/// Same slot routing as RenderEventEnemyInfo, with every value taken from
		/// m_WeeklyEventBattle.
		/// </summary>
		private void RenderWeeklyEventEnemyInfo()
		{
			m_LblEnemyDialog.text = Language.Get("ENEMY_TAUNT_" + m_WeeklyEventBattle.tauntMessageId).ToUpper();
			m_LblEnemyName.text = Language.Get("ENEMY_NAME_" + m_WeeklyEventBattle.nameId).ToUpper();
			m_EnemyPortrait.sprite = DataManager.Instance.GetCommanderPortrait (m_WeeklyEventBattle.factionId, m_WeeklyEventBattle.portraitId);

			m_EnemyFrigate.Init (m_WeeklyEventBattle.frigateData, true, m_FrigateLvl);

			for(int i = 0; i < 4; ++i)
			{
				switch(DataManager.Instance.gameDatabase.GetCardDefinition(m_WeeklyEventBattle.deck.cards[i].id).GetProperty("type").intValue)
				{
				case (int)SlotType.Attack:
					{
						m_EnemyFieldCards[1].Init(m_WeeklyEventBattle.deck.cards[i], true);
						break;
					}
				case (int)SlotType.Defense:
					{
						m_EnemyFieldCards[0].Init(m_WeeklyEventBattle.deck.cards[i], true);
						break;
					}
				case (int)SlotType.Special:
					{
						m_EnemyFieldCards[3].Init(m_WeeklyEventBattle.deck.cards[i], true);
						break;
					}
				case (int)SlotType.SoulFire:
					{
						m_EnemyFieldCards[2].Init(m_WeeklyEventBattle.deck.cards[i], true);
						break;
					}
				}
			}
		}

		/// <summary>
		/// Same slot routing, with the enemy identity from the active campaign and the frigate and
		/// cards from m_StageToBattle.
		/// </summary>
		private void RenderCampaignEnemyInfo()
		{
			m_LblEnemyDialog.text = Language.Get("ENEMY_TAUNT_" + PlayerManager.Instance.activeCampaign.tauntMessageId).ToUpper();
			m_LblEnemyName.text = Language.Get("ENEMY_NAME_" + PlayerManager.Instance.activeCampaign.nameId).ToUpper();
			m_EnemyPortrait.sprite = DataManager.Instance.GetCommanderPortrait (PlayerManager.Instance.activeCampaign.factionId, PlayerManager.Instance.activeCampaign.portraitId);

			m_EnemyFrigate.Init (m_StageToBattle.frigateData, true, m_FrigateLvl);

			for(int i = 0; i < 4; ++i)
			{
				switch(DataManager.Instance.gameDatabase.GetCardDefinition(m_StageToBattle.deck.cards[i].id).GetProperty("type").intValue)
				{
				case (int)SlotType.Attack:
					{
						m_EnemyFieldCards[1].Init(m_StageToBattle.deck.cards[i], true);
						break;
					}
				case (int)SlotType.Defense:
					{
						m_EnemyFieldCards[0].Init(m_StageToBattle.deck.cards[i], true);
						break;
					}
				case (int)SlotType.Special:
					{
						m_EnemyFieldCards[3].Init(m_StageToBattle.deck.cards[i], true);
						break;
					}
				case (int)SlotType.SoulFire:
					{
						m_EnemyFieldCards[2].Init(m_StageToBattle.deck.cards[i], true);
						break;
					}
				}
			}
		}

		/// <summary>
		/// Initializes the player's frigate at the player's level. It then routes
		/// GetCardFromCurrentDeck(0..3) into slot views with the same type mapping. The false flag
		/// marks the player side, while the enemy views pass true.
		/// </summary>
		private void ReloadPlayerInfo()
		{
			Data.Stage stage =  null;
		
			stage = MenuManager.instance.GetCurrentPlayerStage ();

			m_PlayerFrigate.Init (PlayerManager.Instance.GetFrigateFromActiveDeck(), false, PlayerManager.Instance.playerLvl);

			for(int i = 0; i < 4; ++i)
			{
				switch(DataManager.Instance.gameDatabase.GetCardDefinition(PlayerManager.Instance.GetCardFromCurrentDeck(i).id).GetProperty("type").intValue)
				{
				case (int)SlotType.Attack:
					{
						m_PlayerFieldCards[1].Init(PlayerManager.Instance.GetCardFromCurrentDeck(i), false);
						break;
					}
				case (int)SlotType.Defense:
					{
						m_PlayerFieldCards[0].Init(PlayerManager.Instance.GetCardFromCurrentDeck(i), false);
						break;
					}
				case (int)SlotType.Special:
					{
						m_PlayerFieldCards[3].Init(PlayerManager.Instance.GetCardFromCurrentDeck(i), false);
						break;
					}
				case (int)SlotType.SoulFire:
					{
						m_PlayerFieldCards[2].Init(PlayerManager.Instance.GetCardFromCurrentDeck(i), false);
						break;
					}
				}
			}
		}

		/// <summary>
		/// Only records the selection on PlayerManager; nothing is redrawn here.
		/// </summary>
		public void RefreshPlayerFrigate(FrigateData newFrigateData)
		{
			PlayerManager.Instance.selectedFrigate = newFrigateData;

		}

		#endregion

		#region Callbacks

		/// <summary>
		/// The length bounds are inclusive. For example, with min 4 and max 8, "ABC" fails, "ABCD"
		/// passes and a nine-character text fails.
		/// </summary>
		bool ValidPassword()
		{
			if(string.IsNullOrEmpty(m_Password.text))
			{
				return false;
			}

			if(m_Password.text.Length < Game.DataManager.Instance.gameDatabase.minPasswordSize || m_Password.text.Length > Game.DataManager.Instance.gameDatabase.maxPasswordSize)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Logs a Facebook app event with no value and no parameters.
		/// </summary>
		void LogBattleVS()
		{
			Facebook.Unity.FB.LogAppEvent("FRIEND_BATTLE", null, null);
		}


		/// <summary>
		/// Plays the click sound and copies the campaign flag before branching. In Versus it starts
		/// a network search only if the password is valid, and otherwise shows a warning.
		/// WeeklyEvent goes straight to battle. Any other mode does nothing further here.
		/// </summary>
		public void BtnBattleClicked()
		{
			AudioController.Play ("soundbeep");

			PlayerManager.Instance.playingCampaign = m_PlayingCampaign;

			switch(PlayerManager.Instance.gameMode)
			{
			
			case GameMode.Versus:
				{
					if(ValidPassword())
					{
						MenuManager.instance.CameraArtifact();
						AnalyticsHelper.instance.LogEvent("BattlePreview", "BattleClicked", "VSMode", 0);
						LogBattleVS();
						NetworkManager.instance.Search();
					}
					else
					{
						MenuManager.instance.ShowWarningMessage(Language.Get("PASSWORD_INVALID"), 0.0f);
					}
					break;
				}
			case GameMode.WeeklyEvent:
				{
					MenuManager.instance.CameraArtifact();
					AnalyticsHelper.instance.LogEvent("BattlePreview", "BattleClicked", "WeeklyEvent", 0);
					MenuManager.instance.GoToBattle (false);
					break;
				}
			}
		}

		public void BtnBattleMaskClicked()
		{
			MenuManager.instance.ShowStatusBarTooltip (9);
		}

		/// <summary>
		/// Applies the same checks as ValidPassword but shows a specific message for each failure.
		/// It stores the password uppercased, so "abcd" is saved as "ABCD".
		/// </summary>
		public void UpdateRoomPassword()
		{
			if(string.IsNullOrEmpty(m_Password.text))
			{
				MenuManager.instance.ShowWarningMessage(Language.Get("PASSWORD_CANNOT_BE_EMPTY"), 0.0f);
				return;
			}

			if(m_Password.text.Length < Game.DataManager.Instance.gameDatabase.minPasswordSize || m_Password.text.Length > Game.DataManager.Instance.gameDatabase.maxPasswordSize)
			{
				MenuManager.instance.ShowWarningMessage(Language.Get("PASSWORD_INVALID_SIZE"), 0.0f);
				return;
			}

			PlayerManager.Instance.UpdateRoomPassword (m_Password.text.ToUpper());
		}

		/// <summary>
		/// Stops the arrow animation on all four player card views before returning to the event
		/// menu.
		/// </summary>
		public void BtnCloseClicked()
		{
			for(int i = 0; i < 4; ++i)
			{
				m_PlayerFieldCards[i].StopArrowAnimation();
			}

			AudioController.Play ("soundbeep");
			MenuManager.instance.CameraArtifact ();
			MenuManager.instance.ShowEventMenu ();
		}

		#endregion

		#region Timers

		/// <summary>
		/// Remaining time is the event's end time minus UnbiasedTime's current time. The format
		/// uses the Hours component, not TotalHours, so 1 day 2 h 5 min 9 s shows "2:05:09". At
		/// zero or below it shows "END", resets the event timer and the player's event state, and
		/// saves.
		/// </summary>
		private void RefreshTimersInfo()
		{
			m_EventRemainig = DataManager.Instance.GetEventTimer(PlayerManager.Instance.playingEvent) - UnbiasedTime.Instance.Now();

			if(m_EventRemainig.TotalSeconds > 0)
			{
				eventTimeFormatted = string.Format("{0}:{1:D2}:{2:D2}", m_EventRemainig.Hours, m_EventRemainig.Minutes, m_EventRemainig.Seconds);
			}
			else
			{
				eventTimeFormatted = "END";
				DataManager.Instance.ResetEventTimer(PlayerManager.Instance.playingEvent);
				PlayerManager.Instance.ResetGameEvent(PlayerManager.Instance.playingEvent);
				SaveLoadManager.SaveAll();
			}	

			m_LblEventTime.text = eventTimeFormatted;
		}

		/// <summary>
		/// Runs every frame, but the countdown work happens only while time info is shown.
		/// </summary>
		void Update()
		{
			if (m_ShowTimeInfo) {
				RefreshTimersInfo();
			}
		}

		#endregion

		#region Render Container

		/// <summary>
		/// Points the RawImage at render texture 0 from BattlePreviewManager. It destroys the
		/// previous renderer instance so only one is alive, then instantiates the container prefab
		/// for this id. The instance is placed at x = 20 × id, z = 200 (id 3 gives (60, 0, 200)),
		/// parented under MenuManager's renders, and told to draw into the texture.
		/// </summary>
		private void RenderCrate(int id, RawImage renderTexture)
		{
			RenderTexture texture = BattlePreviewManager.instance.GetEventCrateRender(0);

			renderTexture.texture = texture;

			if (m_CardRenderer != null)
			{
				Destroy(m_CardRenderer.gameObject);
			}

			m_CardRenderer = Instantiate(LoadContainerRender(id));
			m_CardRenderer.transform.position = Vector3.right * 20f * id + new Vector3(0f, 0f, 200f);
			m_CardRenderer.transform.parent = Core.Singleton<MenuManager>.instance.renders.transform;
			m_CardRenderer.UpdateRenderer(texture);
		}

		private CardRenderer LoadCrateRender( int id)
		{
			return Resources.Load<CardRenderer>("Entities/Crates/Renders/" + id);
		}

		/// <summary>
		/// Loads a prefab from Resources at "Entities/Containers/Renders/" plus the id;
		/// Resources.Load returns null when no prefab exists at that path.
		/// </summary>
		private CardRenderer LoadContainerRender( int id)
		{
			return Resources.Load<CardRenderer>("Entities/Containers/Renders/" + id);
		}

		#endregion

	}
}
