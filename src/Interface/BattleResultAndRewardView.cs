using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Prime31.ZestKit;
using UnityEngine.UI;

using Data;
using Core;
using Game;
using Metrics;

namespace Interface
{
	public class BattleResultAndRewardView : MonoBehaviour
	{
		#region Common parts
		/// <summary>
		/// Shared widgets that every screen of the flow reuses; the Init and Render methods
		/// overwrite their text, colours and materials on each step, so a screen never relies on
		/// values left by an earlier one.
		/// </summary>
		[Header ("Common parts")]
		[SerializeField]
		private Text m_Title;							//!< Reference to text containing the title and the score of the battle
		[SerializeField]
		private Text m_Subtitle;						//!< Reference to othet text containing the result phrase of the battle
		/// <summary>
		/// Colour restored on titles, the tap text and labels for wins and reward screens; lose,
		/// draw and surrender results paint the same widgets red instead.
		/// </summary>
		[SerializeField]
		private Color m_DefaultTextColor;
		/// <summary>
		/// Shows the RenderTexture of the current crate, ship or frigate render; Awake replaces its
		/// material with a private copy so the _GrayscaleAmount value can be changed.
		/// </summary>
		[SerializeField]
		private RawImage m_Render;
		/// <summary>
		/// Header, symbol and progress groups are set to zero scale by InitBattleResultView and
		/// grown one after the other by the TextHeaderAnimation, SymbolAnimation and
		/// ProgressAnimation tweens; the crate paths set them straight to full scale.
		/// </summary>
		[SerializeField]
		private GameObject m_HeaderTexts;
		[SerializeField]
		private GameObject m_SymbolObj;
		[SerializeField]
		private GameObject m_ProgressObj;
		[SerializeField]
		private GameObject m_TapToContinue;
		/// <summary>
		/// m_SymbolIcon shows the sector icon on the campaign layout, and m_SymbolRender holds the
		/// RawImage render used on the event layout and on every crate and reward screen.
		/// </summary>
		[SerializeField]
		private GameObject m_SymbolIcon;
		[SerializeField]
		private GameObject m_SymbolRender;
		/// <summary>
		/// Currency renderers picked by ShowRenderers: slot 0 for credits, 1 for spice and 2 for
		/// gems, the same index passed to GetCurrencySprite on each screen.
		/// </summary>
		[SerializeField]
		private CardRenderer[] m_Renders;
		[SerializeField]
		private Image m_Background;
		[SerializeField]
		private Image m_BackgroundCircle;
		/// <summary>
		/// Background materials: gold for crates, containers and credits, spice for spice and gems,
		/// and victory, lose and surrender for the battle result header.
		/// </summary>
		[SerializeField]
		private Material m_SpiceMaterial;
		[SerializeField]
		private Material m_GoldMaterial;
		[SerializeField]
		private Material m_VictoryMaterial;
		[SerializeField]
		private Material m_LoseMaterial;
		[SerializeField]
		private Material m_SurrenderMaterial;
		[SerializeField]
		private Material m_CrateMaterial;
		[SerializeField]
		private Text m_SectorBelong;
		#endregion

		#region Confetti
		[Header ("Confetti")]
		[SerializeField]
		private GameObject m_ConfettiFx;
		#endregion

		#region Battle rewards
		[Header ("Battle rewards")]
		[SerializeField]
		private GameObject m_BattleRewardsContainer;
		/// <summary>
		/// Reward slots of the battle result panel; the Determine methods address indices 0 to 3
		/// directly, so the array must hold at least four entries.
		/// </summary>
		[SerializeField]
		private BattleResultRewardView[] m_BattleRewards;
		#endregion

		#region Event Battle Result
		[Header ("Event Battle Result")]
		[SerializeField]
		private GameObject m_EventBR;
		[SerializeField]
		private Image m_EventBarProgression;
		[SerializeField]
		private Image m_EventBarProgressionUp;
		[SerializeField]
		private Text m_EventProgession;
		/// <summary>
		/// Seconds the event bar takes to fill; the counter text uses the same duration so both
		/// finish together.
		/// </summary>
		[SerializeField]
		private float m_EventBarFillSpeed;
		#endregion

		#region Campaign Battle Result
		[Header ("Campaign Battle Result")]
		[SerializeField]
		private GameObject m_CampaignBR;
		[SerializeField]
		private Image m_CampaignBarProgession;
		[SerializeField]
		private Image m_CampaignBarProgessionUp;
		[SerializeField]
		private Text m_CampaignProgession;
		[SerializeField]
		private Text m_SectorLbl;
		[SerializeField]
		private Image m_SectorIcon;
		/// <summary>
		/// Seconds the campaign bar and its counter take to animate.
		/// </summary>
		[SerializeField]
		private float m_CampaignBarFillSpeed;

		[SerializeField]
		private Text m_InfluenceLbl;
		[SerializeField]
		private GameObject m_ProgressBar;
		#endregion

		#region Campaign CR Like
		[Header ("Campaign CR Like")]
		[SerializeField]
		GameObject m_CampaignCR;
		[SerializeField]
		Text m_LblTrophies;
		[SerializeField]
		Text m_LblTrophiesTitle;
		#endregion

		#region Card Reward
		[Header ("Card Reward")]
		[SerializeField]
		private GameObject m_CardReward;
		[SerializeField]
		private Image m_CardBarProgression;
		[SerializeField]
		private Image m_CardBarProgressionUp;
		[SerializeField]
		private Text m_CardProgression;
		[SerializeField]
		private Text m_CardUnits;
		[SerializeField]
		private Text m_UnitsLabel;
		[SerializeField]
		private GameObject m_UpgradeAvailable;
		[SerializeField]
		private GameObject m_NewCard;
		[SerializeField]
		private GameObject m_HideUnitsBar;
		/// <summary>
		/// Seconds the card bar and its counter take to fill; the frigate screen uses the same
		/// value.
		/// </summary>
		[SerializeField]
		private float m_CardBarFillSpeed;
		#endregion

		#region Credist and Spice Reward
		[Header ("Credist and Spice Reward")]
		[SerializeField]
		private GameObject m_CurrenciesReward;
		[SerializeField]
		private Text m_CurrencyAmount;
		[SerializeField]
		private Image m_CurrencyIcon;
		#endregion

		#region Flash stuff
		/// <summary>
		/// Full-screen fader reset by every Init method and run out and in by each Show coroutine
		/// between screens; OkButtonPressed turns it back on after ShowBattleResultReward has
		/// hidden it.
		/// </summary>
		[Header ("Flash stuff")]
		[SerializeField]
		private ImageFadeInOut m_Fader;
		#endregion

		#region Tap Text
		[Header ("Tap Text")]
		[SerializeField]
		private Text m_TapText;
		#endregion

		#region Reward Summary
		/// <summary>
		/// Final screen listing everything the box gave, filled in by RenderRewardsSummary.
		/// </summary>
		[Header ("Reward Summary")]
		[SerializeField]
		private RewardSummaryView m_RewardSummary;
		#endregion

		#region Tweens
		/// <summary>
		/// Handles of the scale tweens, kept so DisableResultTweens can stop them when leaving and
		/// when the object is destroyed.
		/// </summary>
		private ITween<Vector3> m_TweenHeaderTexts;
		private ITween<Vector3> m_TweenSymbol;
		private ITween<Vector3> m_TweenProgress;
		private ITween<Vector3> m_TweenRewards;
		#endregion

		#region Data
		/// <summary>
		/// Requested layout; picks the Enable and Render pair in InitBattleResultView and the bar
		/// that ProgressAnimation fills.
		/// </summary>
		private BattleResultWindowState m_State;
		private BattleResultType m_BattleResult;
		/// <summary>
		/// Step of the ProcessTap state machine: 0 result or container screen, 1 closed crate, 2
		/// opening, 3 frigate, 4 credits, 5 gems, 6 cards, 7 summary.
		/// </summary>
		private int m_ViewState;
		/// <summary>
		/// When set, ReturnToEventMenu and ReturnToCratesMenu ask the player manager to update the
		/// opponent before leaving; ReturnToShopMenu ignores it.
		/// </summary>
		private bool m_UpdateOpponent;
		/// <summary>
		/// Gate for ProcessTap: cleared while a coroutine or tween runs and set again when the
		/// screen is ready for a tap.
		/// </summary>
		private bool m_AllowInteraction;
		/// <summary>
		/// Set for lose, draw, surrender and unknown results; the first tap then leaves at once and
		/// the campaign layout enables taps instead of showing the reward panel.
		/// </summary>
		private bool m_NoReward;
		/// <summary>
		/// Set at the end of CampaignBarAnimation when applying the influence change reports a
		/// sector change.
		/// </summary>
		private bool m_ReachedNewSector;
		/// <summary>
		/// Set at the end of EventBarAnimation when an event win completes the wins needed for a
		/// crate.
		/// </summary>
		private bool m_CollectShipment;
		/// <summary>
		/// When set, the first tap at step 0 opens the box directly; only InitContainerView turns
		/// it on.
		/// </summary>
		private bool m_ForceShipment;
		/// <summary>
		/// One-shot flag read by DetermineGems: while set the gem roll is 1 to 3 instead of the
		/// crate's own range, and DetermineGems clears it after use.
		/// </summary>
		private bool m_GiveGems;
		/// <summary>
		/// Crate definition that every reward roll reads; it must be assigned before
		/// DetermineCredits, DetermineGems and the card methods run.
		/// </summary>
		private CrateDefinition m_RewardCrate;
		/// <summary>
		/// Numeric crate type: 5 to 7 are handled as capsules, 8 reads the special arena crates,
		/// and other values index the sector's crate list; it also picks the title key and the
		/// render.
		/// </summary>
		private int m_CrateId;
		/// <summary>
		/// Rolled amounts; credits and gems are added to the player when their screens appear, not
		/// when they are rolled.
		/// </summary>
		private int m_RewardCredits;
		private int m_RewardSpices;
		private int m_RewardGems;
		private int m_PlayerSector;
		private int m_CampaignProgress;
		/// <summary>
		/// Card screens still to show; RenderCardsReward reads m_Cards at Count minus this value,
		/// and each tap at step 6 decrements it.
		/// </summary>
		private int m_CardScreens;
		/// <summary>
		/// Taps counted since the last reset; renders are placed m_Taps*100 units higher, so
		/// renders created on different taps get different positions.
		/// </summary>
		private int m_Taps;
		/// <summary>
		/// Menu chosen by DetermineReturningMenu: Shop, Crates, or anything else to go back through
		/// the game mode menus.
		/// </summary>
		private MenuType m_ReturningMenu;
		private Card m_RewardCard;
		/// <summary>
		/// Units shown and credited for the card on screen; 1 on the frigate screen.
		/// </summary>
		private int m_RewardCardAmount;
		/// <summary>
		/// Frigate and its definition, set only when an event win rolls a frigate; read by the
		/// frigate screen.
		/// </summary>
		private FrigateData m_RewardFrigate;
		private PropertyProvider m_FrigateDef;

		/// <summary>
		/// Units per card, parallel to m_Cards: m_NCards[i] is the count for m_Cards[i].
		/// </summary>
		private List<int> m_NCards;
		private List<Card> m_Cards;
		
		private Material m_Material;
		/// <summary>
		/// Private copy of m_Render's material; its _GrayscaleAmount is 1 for an unfinished event
		/// crate and 0 for every other render.
		/// </summary>
		private Material m_RenderMaterial;
		/// <summary>
		/// Latest ship or frigate render instance, destroyed by RenderCreditsReward when one is
		/// still held.
		/// </summary>
		private CardRenderer m_CardRenderer;
		/// <summary>
		/// Latest crate, capsule or container render; OpenBox plays its open animation.
		/// </summary>
		private CrateBoxRenderer m_CrateRenderer;

		private bool m_GenerateSectorBoss;
		private bool m_GiveFrigate;
		/// <summary>
		/// At step 1 a set flag makes the tap leave instead of opening; InitBattleResultView sets
		/// it and the crate paths and the capsule branch of ProcessTap clear it.
		/// </summary>
		private bool m_DoNotOpenCrate;

		/// <summary>
		/// Set by the render methods to 1.0, 1.25 or 1.75 according to the kind of box loaded.
		/// </summary>
		private float m_OpenAnimationWaitTime;

        /// <summary>
        /// Capsule or Crate from DetermineReward, Container from InitContainerView; passed on to
        /// the reward summary.
        /// </summary>
        private CargoRewardType m_CargoType;
		#endregion

        #region View methods
        private void Awake()
        {
            // Copy the material so later _GrayscaleAmount changes affect only this RawImage rather
            // than the shared material asset.
            m_RenderMaterial = Instantiate(m_Render.material) as Material;
            m_Render.material = m_RenderMaterial;
        }

        /// <summary>
        /// Picks a crate type from cumulative probabilities: entry i maps to crate type i+1, and
        /// when the roll is not below any running sum the result stays Common. With {0.6, 0.3, 0.1}
        /// and a roll of 0.75, the sum reaches 0.6 and then 0.9, so index 1 wins and (CrateType)2
        /// is returned. Entries summing to less than 1 leave the remainder to Common.
        /// </summary>
        private CrateType DetermineCrateTypeAccordingSector(float[] probabilities)
        {
            CrateType toReturn = CrateType.Common;
            float rand = UnityEngine.Random.value;
            float acumulator = 0f;

            for(int i = 0; i < probabilities.Length; i++)
            {
                acumulator += probabilities[i];
                if(rand < acumulator)
                {
                    toReturn = (CrateType)(i + 1);
                    break;
                }
            }
            return toReturn;
        }

		/// <summary>
		/// Entry point after a battle. Resets the flags and scales used by the tap flow, records
		/// and logs the result, chooses the reward and return menu, then shows the layout for
		/// initialState; the tween chain that the Render method starts ends by enabling taps.
		/// initialState and battleResult are separate: sector colouring and campaign rewards apply
		/// only when the state is ShowingCampaignResult.
		/// </summary>
		public void InitBattleResultView(BattleResultWindowState initialState, BattleResultType battleResult)
		{
			m_State 							= initialState;
			m_BattleResult 			= battleResult;
			m_AllowInteraction 	= false;

			// Default return menu; a lost battle with a welcome offer switches it to Shop and a
			// first online crate to Crates.
			m_ReturningMenu 		= MenuType.EventSelection;

			m_CollectShipment 	= false;
            m_GenerateSectorBoss = false;
            m_GiveFrigate = false;
			// Battle results start with the crate locked, so a tap at step 1 leaves; the capsule
			// branch in ProcessTap clears this before showing a crate.
			m_DoNotOpenCrate = true;
			m_ForceShipment = false;
			m_GiveGems = false;

			m_OpenAnimationWaitTime = 1.0f;

			// Zero scale so the tween chain can grow the groups in turn.
			m_HeaderTexts.transform.localScale 	= Vector3.zero;
			m_SymbolObj.transform.localScale   	= Vector3.zero;
			m_ProgressObj.transform.localScale 	= Vector3.zero;
			
			m_HeaderTexts.SetActive(true);
			m_SymbolObj.SetActive(true);
			m_ProgressObj.SetActive(true);

			m_Fader.ResetFader();

			m_ViewState = 0;
			m_Taps = 0;
			// Snapshot of the campaign sector; crate lookups and card extraction in this view use
			// it rather than the live value.
			m_PlayerSector = PlayerManager.Instance.campaignSector;
			m_TapToContinue.SetActive(false);
			m_Background.material = m_GoldMaterial;
            m_BackgroundCircle.material = m_GoldMaterial;

		    MenuManager.instance.showUnlockPopUp = false;

			switch(battleResult)
			{
				// Lose, surrender and draw share one shape: no reward, red labels, the win streak
				// reset and the matching counter incremented; only the counter and the analytics
				// label differ.
				case BattleResultType.Lose:
				{	
					AnalyticsHelper.instance.LogEvent("BattleResultView", "BattleResult", "Lose", 0L);
					m_UpdateOpponent = false;
					m_NoReward	= true;
					m_TapText.color = Color.red;
					m_InfluenceLbl.color = Color.red;
					DataManager.Instance.ResetConsecutiveWins();
					PlayerManager.Instance.IncrementLostBattles();
				
					// On the campaign layout the sector labels turn red and the opponent is
					// updated when leaving.
					if(m_State == BattleResultWindowState.ShowingCampaignResult)
					{
						m_SectorLbl.color 				= Color.red;
						m_SectorBelong.color 			= Color.red;
						m_SectorIcon.material 	= m_LoseMaterial;
						m_UpdateOpponent 				= true;
					}

					// A loss may re-enable the welcome offer, in which case leaving goes to the
					// shop instead of event selection.
					if (PlayerManager.Instance.ReactiveWelcomeOffer ())
					{
						m_ReturningMenu = MenuType.Shop;
						PlayerManager.Instance.ReactiveWelcomeOfferAgain ();
					}

					// The sector label shows the next act, arena or battle number, one-based and
					// zero-padded, so an arena index of 2 displays as 03.
					switch(PlayerManager.Instance.gameMode)
					{
						case GameMode.OfflineCampaign:
							m_SectorBelong.text = Language.Get("ACT");
							m_SectorLbl.text 		= (PlayerManager.Instance.maxUnlockedAct+1).ToString("00");
						break;
						
						case GameMode.OnlineCampaign:
							m_SectorBelong.text = Language.Get("ARENA");
							m_SectorLbl.text = (PlayerManager.Instance.campaignSector+1).ToString("00");
						break;

						case GameMode.WeeklyEvent:
							m_SectorBelong.text = Language.Get("LBL_BATTLE");
							m_SectorLbl.text 		= (PlayerManager.Instance.weeklyEvent.wins+1).ToString("00");
						break;
					}
				}
				break;

				case BattleResultType.Surrender:
				{			
					AnalyticsHelper.instance.LogEvent("BattleResultView", "BattleResult", "Surrender", 0L);
					m_UpdateOpponent = false;
					m_NoReward	= true;
					m_TapText.color = Color.red;
					m_InfluenceLbl.color = Color.red;
					DataManager.Instance.ResetConsecutiveWins();
					// Same steps as the Lose case, counting a surrender.
					PlayerManager.Instance.IncrementSurrenderBattles();

					if(m_State == BattleResultWindowState.ShowingCampaignResult)
					{
						m_SectorLbl.color 				= Color.red;
						m_SectorBelong.color 			= Color.red;
						m_SectorIcon.material 	= m_LoseMaterial;
						m_UpdateOpponent 				= true;
					}
					
					switch(PlayerManager.Instance.gameMode)
					{
						case GameMode.OfflineCampaign:
							m_SectorBelong.text = Language.Get("ACT");
							m_SectorLbl.text 		= (PlayerManager.Instance.maxUnlockedAct+1).ToString("00");
						break;
						
						case GameMode.OnlineCampaign:
							m_SectorBelong.text = Language.Get("ARENA");
							m_SectorLbl.text = (PlayerManager.Instance.campaignSector+1).ToString("00");
						break;

						case GameMode.WeeklyEvent:
							m_SectorBelong.text = Language.Get("LBL_BATTLE");
							m_SectorLbl.text 		= (PlayerManager.Instance.weeklyEvent.wins+1).ToString("00");
						break;
					}
				}
				break;

				case BattleResultType.Draw:
				{			
					AnalyticsHelper.instance.LogEvent("BattleResultView", "BattleResult", "Draw", 0L);
					m_UpdateOpponent = false;
					m_NoReward	= true;
					m_TapText.color = Color.red;
					m_InfluenceLbl.color = Color.red;
					DataManager.Instance.ResetConsecutiveWins();
					// Same steps as the Lose case, counting a tie.
					PlayerManager.Instance.IncrementTiedBattles();
					
					if(m_State == BattleResultWindowState.ShowingCampaignResult)
					{
						m_SectorLbl.color 				= Color.red;
						m_SectorBelong.color 			= Color.red;
						m_SectorIcon.material 	= m_LoseMaterial;
						m_UpdateOpponent 				= true;
					}
					
					switch(PlayerManager.Instance.gameMode)
					{
						case GameMode.OfflineCampaign:
							m_SectorBelong.text = Language.Get("ACT");
							m_SectorLbl.text 		= (PlayerManager.Instance.maxUnlockedAct+1).ToString("00");
						break;
						
						case GameMode.OnlineCampaign:
							m_SectorBelong.text = Language.Get("ARENA");
							m_SectorLbl.text = (PlayerManager.Instance.campaignSector+1).ToString("00");
						break;

						case GameMode.WeeklyEvent:
							m_SectorBelong.text = Language.Get("LBL_BATTLE");
							m_SectorLbl.text 		= (PlayerManager.Instance.weeklyEvent.wins+1).ToString("00");
						break;
					}
				}
				break;

				// A win turns on confetti, extends the win streak and chooses the reward by layout
				// and game mode; each handled branch clears m_NoReward so the first tap moves on
				// to the reward.
				case BattleResultType.Win:
				{		
					AnalyticsHelper.instance.LogEvent("BattleResultView", "BattleResult", "Win", 0L);
                    m_TapText.color = m_DefaultTextColor;
                    m_InfluenceLbl.color = m_DefaultTextColor;

					m_ConfettiFx.SetActive(true);
					
					DataManager.Instance.IncrementConsecutiveWins();

					if(m_State == BattleResultWindowState.ShowingCampaignResult)
					{
						m_SectorLbl.color 		= m_DefaultTextColor;
						m_SectorBelong.color 	= m_DefaultTextColor;
						m_SectorIcon.material = m_VictoryMaterial;
                        int pointsNeeded = DataManager.Instance.gameDatabase.GetMaxPointsOfSector ((SectorType)m_PlayerSector);

                        m_GiveFrigate = false;
                        m_GenerateSectorBoss = false;

						switch(PlayerManager.Instance.gameMode)
						{
							case GameMode.OfflineCampaign:
								m_SectorBelong.text 	= Language.Get("ACT");
								m_SectorLbl.text 			= (PlayerManager.Instance.maxUnlockedAct+1).ToString("00");
								// Offline story win: fills the reward slots and marks the mission
								// complete; the capsule itself is rolled only on the first tap in
								// ProcessTap.
								m_NoReward 						= false;
                                DetermineBattleRewardForOfflineMode();
							    MenuManager.instance.showUnlockPopUp = false;
							    PlayerManager.Instance.CompleteStoryMission();
							    PlayerManager.Instance.IncrementTutorialBattles();
							break;
							
							case GameMode.WeeklyEvent:
								// Weekly event win: same pattern as offline, the capsule being
								// rolled on the first tap.
								m_SectorBelong.text = Language.Get("LBL_BATTLE");
								m_SectorLbl.text 		= (PlayerManager.Instance.weeklyEvent.wins+1).ToString("00");
								m_NoReward 						= false;
                                DetermineRewardForWeeklyEventBattle();
								MenuManager.instance.showUnlockPopUp = false;
								PlayerManager.Instance.CompleteWeeklyEventBattle();
							break;
							
							case GameMode.OnlineCampaign:
								// Online win: with a free slot a crate is queued for the player;
								// without one, credits are granted at once instead.
								m_SectorBelong.text = Language.Get("ARENA");
								m_SectorLbl.text = (PlayerManager.Instance.campaignSector+1).ToString("00");
								PlayerManager.Instance.IncrementOnlineBattles();
							    if (PlayerManager.Instance.AvailableSlot() >= 0)
							    {
							    	bool firstCrate = false;
							    	// The player's first online crate uses the fixed Rare-or-Epic
							    	// roll and returns to the crates menu; later crates return to
							    	// event selection.
							    	if(!PlayerManager.Instance.firstCrate)
							    	{
							    		firstCrate = true;
							    		m_ReturningMenu = MenuType.Crates;
							    		PlayerManager.Instance.FirstPvPCrate();
							    	}
							    	else
							    	{
										m_ReturningMenu = MenuType.EventSelection;
							    	}

									m_NoReward = false;
									DetermineBattleRewardForOnLineMode(firstCrate);
								}
								else
								{
                                    DetermineBattleRewardsNoEmptySpace();
									m_NoReward = false;
								}
							break;
						}
					}
					else
					{
						// Non-campaign win: the event's portrait is unlocked, then a Rare crate is
						// rolled while the event grants a container reward and is not completed,
						// otherwise a Common one.
						PlayerManager.Instance.UnlockPortrait(PlayerManager.Instance.activeEvent.factionId, PlayerManager.Instance.activeEvent.portraitId);
                        if(PlayerManager.Instance.activeEvent.ContainerReward() && !PlayerManager.Instance.activeEvent.eventCompleted)
						{
							m_NoReward = false;
                            DetermineReward(CrateType.Rare);
							// The frigate roll passes when Random.value is at least 1 -
							// probFrigateReward, so with 0.2 a value of 0.8 or more wins, about
							// one in five; it is skipped once every frigate is unlocked.
							if(UnityEngine.Random.value >= (1.0f - DataManager.Instance.gameDatabase.probFrigateReward) && !PlayerManager.Instance.AllTheFrigatesUnlocked())
							{
                                m_GiveFrigate = true;
	                            m_RewardFrigate = DataManager.Instance.gameDatabase.GetFrigateData(PlayerManager.Instance.GetRamdomFrigateToUnlock());
	                            m_FrigateDef = MenuManager.instance.GetFrigateDefinition(m_RewardFrigate.frigateId);
							}
						}
						else
						{
							m_NoReward = false;
                            DetermineReward(CrateType.Common);
						}
					}

					// Any win updates the opponent when leaving.
					m_UpdateOpponent = true;

					PlayerManager.Instance.IncrementWonBattles();
				}
				break;

				default:
				{
                    // Unrecognised results give no reward and leave the opponent alone.
                    m_UpdateOpponent	= false;
                    m_NoReward			= true;
				}
				break;
			}

			AnalyticsHelper.instance.LogEvent("BattleResultView", "BattlesInTheSameSession", "Battles_" + PlayerManager.Instance.GetBattlesPlayed().ToString(), PlayerManager.Instance.GetBattlesPlayed());
			AnalyticsHelper.instance.LogEvent("BattleResultView", "BattlesRecord", "W_" + PlayerManager.Instance.GetWonBattles() + "_L_" + PlayerManager.Instance.GetLostBattles() + "_S_" + PlayerManager.Instance.GetSurrenderBattles(), PlayerManager.Instance.GetBattlesPlayed());

			m_RewardSummary.gameObject.SetActive(false);

			// Enable toggles the panels and Render sets the texts and starts the header tween;
			// this comes after the reward fields above are set because the chain and
			// RenderBossSkull read them.
			switch(m_State)
			{

	            case BattleResultWindowState.ShowingCampaignResult:
	            {
	                EnableBattleResultCampaign();
	                RenderCampaignBattleResult();
	            }
	            break;

	            case BattleResultWindowState.ShowingEventResult:
	            {
	                EnableBattleResultEvent();
	                RenderEventBattleResult();
	            }
	            break;

	            case BattleResultWindowState.ShowingNoReward:
	            {
	                EnableBattleResultNoReward();
	                RenderNoRewardBattleResult();
	            }
	            break;
			}
		}
        #endregion
		#region Crate Methods

        /// <summary>
        /// Opens a crate outside a battle, from the shop or the crates menu. The reward is rolled
        /// at once through DetermineReward, using crateSector when it is 0 or more and the player's
        /// sector otherwise, then the view starts at step 1 with the closed crate, so the first tap
        /// opens it.
        /// </summary>
        public void InitCrateView(CrateType crateType, bool fromStore, int crateSector = -1)
        {
			m_UpdateOpponent	= false;
            m_NoReward			= false;
			
            m_Background.material = m_GoldMaterial;
            m_BackgroundCircle.material = m_GoldMaterial;

            if (fromStore)
            {
                m_ReturningMenu = MenuType.Shop;
            }
            else
            {
                m_ReturningMenu = MenuType.Crates;
            }
            
			m_AllowInteraction 	= false;
			m_CollectShipment 	= false;
            m_GenerateSectorBoss = false;
            m_ForceShipment = false;
            m_GiveFrigate = false;
            m_DoNotOpenCrate = false;
			m_GiveGems  = false;

			m_PlayerSector 			= PlayerManager.Instance.campaignSector;
			m_OpenAnimationWaitTime = 1.0f;

			m_Fader.ResetFader ();

			DetermineReward(crateType, crateSector);

			// Full scale at once, since no header tween runs on this path.
			m_HeaderTexts.transform.localScale 	= Vector3.one;
			m_SymbolObj.transform.localScale 	  = Vector3.one;
			m_ProgressObj.transform.localScale 	= Vector3.one;

			// Only the box render is wanted; symbol, confetti, summary and every result panel are
			// hidden.
			m_SymbolIcon.SetActive(false);
			m_SymbolRender.SetActive(false);
			m_ConfettiFx.SetActive(false);
			m_HeaderTexts.SetActive(true);
			m_SymbolObj.SetActive(true);
			m_ProgressObj.SetActive(true);
			m_RewardSummary.gameObject.SetActive(false);
			
			m_Title.text 				= string.Empty;
			m_Subtitle.text 		= string.Empty;
			m_Title.color 			= m_DefaultTextColor;
			m_Subtitle.color 		= m_DefaultTextColor;
			m_TapText.color 		= m_DefaultTextColor;

			m_EventBR.SetActive(false);
			m_CampaignBR.SetActive(false);
			m_CampaignCR.SetActive(false);
			m_CardReward.SetActive(false);
			m_CurrenciesReward.SetActive(false);

			m_NewCard.SetActive(false);

			m_TapToContinue.SetActive(false);

			// Step 1: the next tap opens the crate; ShowCrate enables taps once RenderCrate
			// finishes.
			m_ViewState = 1;
			m_Taps = 0;
			StartCoroutine(ShowCrate());
        }

		/// <summary>
		/// Same flow as InitCrateView for a capsule: the reward comes from DetermineCapsuleReward
		/// and leaving returns to event selection.
		/// </summary>
		public void InitCampaignCrateView(CrateType crateType)
		{
			m_UpdateOpponent	= false;
			m_NoReward				= false;
			
			m_Background.material = m_GoldMaterial;
			m_BackgroundCircle.material = m_GoldMaterial;
			
			m_ReturningMenu 	= MenuType.EventSelection;
			
			m_AllowInteraction 		= false;
			m_CollectShipment 		= false;
			m_GenerateSectorBoss 	= false;
			m_ForceShipment 			= false;
			m_GiveFrigate 				= false;
			m_DoNotOpenCrate 			= false;
			m_GiveGems  					= false;
			
			m_PlayerSector 				= PlayerManager.Instance.campaignSector;
			m_OpenAnimationWaitTime = 1.0f;
			
			m_Fader.ResetFader ();
			
			DetermineCapsuleReward(crateType);
			
			m_HeaderTexts.transform.localScale 	= Vector3.one;
			m_SymbolObj.transform.localScale 	  = Vector3.one;
			m_ProgressObj.transform.localScale 	= Vector3.one;
			
			m_SymbolIcon.SetActive(false);
			m_SymbolRender.SetActive(false);
			m_HeaderTexts.SetActive(true);
			m_SymbolObj.SetActive(true);
			m_ProgressObj.SetActive(true);
			m_RewardSummary.gameObject.SetActive(false);
			m_ConfettiFx.SetActive(false);
			
			m_Title.text 				= string.Empty;
			m_Subtitle.text 		= string.Empty;
			m_Title.color 			= m_DefaultTextColor;
			m_Subtitle.color 		= m_DefaultTextColor;
			m_TapText.color 		= m_DefaultTextColor;
			
			m_EventBR.SetActive(false);
			m_CampaignBR.SetActive(false);
			m_CampaignCR.SetActive(false);
			m_CardReward.SetActive(false);
			m_CurrenciesReward.SetActive(false);
			
			m_NewCard.SetActive(false);
			
			m_TapToContinue.SetActive(false);
			
			m_ViewState = 1;
			m_Taps = 0;
			StartCoroutine(ShowCrate());
		}

		/// <summary>
		/// Shows a container. For a weekly event it is the weekly big reward and leaving returns to
		/// event selection; otherwise a crate is rolled as in InitCrateView. Gems use the 1 to 3
		/// roll, and the view starts at step 0 with m_ForceShipment set so the first tap opens the
		/// box directly. ProcessTap calls this again from step 7 after the third weekly win.
		/// </summary>
		public void InitContainerView(CrateType crateType, bool fromStore, int crateSector = -1, bool weeklyEvent = false)
		{
			m_UpdateOpponent	= false;
			m_NoReward			= false;
			
			m_Background.material = m_GoldMaterial;
			m_BackgroundCircle.material = m_GoldMaterial;

			if (weeklyEvent)
			{
				m_ReturningMenu = MenuType.EventSelection;
			}
			else if (fromStore)
			{
				m_ReturningMenu = MenuType.Shop;
			}
			else
			{
				m_ReturningMenu = MenuType.Crates;
			}
			
			m_AllowInteraction 	= false;
			m_CollectShipment 	= false;
			m_GenerateSectorBoss = false;
			m_GiveFrigate = false;
			m_DoNotOpenCrate = false;
			m_GiveGems  = true;
			
			m_PlayerSector 			= PlayerManager.Instance.campaignSector;
			m_OpenAnimationWaitTime = 1.0f;

			m_Fader.ResetFader ();
			
			if (!weeklyEvent)
			{
				DetermineReward(crateType, crateSector);
			}
			else
			{
				// The weekly path assigns m_RewardCrate itself, so the three rolls must follow
				// this line.
				m_RewardCrate = DataManager.Instance.gameDatabase.weeklyEventBigReward;
				DetermineCredits();
				DetermineGems();
				DetermineCardsReward();
			}
			
			m_HeaderTexts.transform.localScale 	= Vector3.one;
			m_SymbolObj.transform.localScale 	  = Vector3.one;
			m_ProgressObj.transform.localScale 	= Vector3.one;

			m_SymbolIcon.SetActive(false);
			m_SymbolRender.SetActive(false);
			m_HeaderTexts.SetActive(true);
			m_SymbolObj.SetActive(true);
			m_ProgressObj.SetActive(true);
			m_ConfettiFx.SetActive(false);
			m_RewardSummary.gameObject.SetActive(false);
			
			m_Title.text 				= string.Empty;
			m_Subtitle.text 		= string.Empty;
			m_Title.color 			= m_DefaultTextColor;
			m_Subtitle.color 		= m_DefaultTextColor;
			m_TapText.color 		= m_DefaultTextColor;
			
			m_EventBR.SetActive(false);
			m_CampaignBR.SetActive(false);
			m_CampaignCR.SetActive(false);
			m_CardReward.SetActive(false);
			m_CurrenciesReward.SetActive(false);
			
			m_NewCard.SetActive(false);
			
			m_TapToContinue.SetActive(false);
			
			m_ViewState = 0;
			m_Taps = 0;

			m_ForceShipment = true;
            m_CargoType = CargoRewardType.Container;
			StartCoroutine(ShowShipment());
		}
		#endregion

        #region Reward methods
        /// <summary>
        /// Hides the first four reward slots so each Determine method starts from an empty panel.
        /// </summary>
        private void DisableBattleRewards()
        {
            for(int i = 0; i < 4; ++i)
            {
                m_BattleRewards[i].gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Weekly win: slot 0 shows the capsule that ProcessTap rolls on the first tap, slot 1 the
        /// video reward.
        /// </summary>
        private void DetermineRewardForWeeklyEventBattle()
        {
			DisableBattleRewards();
          
			m_BattleRewards[0].gameObject.SetActive(true);
            m_BattleRewards[0].InitRewardItemAsCapsule(0);

            m_BattleRewards[1].gameObject.SetActive(true);
            m_BattleRewards[1].InitRewardItemAsVideoReward(1);
        }

        /// <summary>
        /// Offline story win: slot 0 always shows the capsule, and the current mission's reward
        /// type picks the rest. Missions with no extra reward or only a capsule show the video
        /// reward in slot 1, while avatar, frigate and game mode rewards take slot 2 with the video
        /// in slot 3. The video slot is skipped during the tutorial.
        /// </summary>
        private void DetermineBattleRewardForOfflineMode()
        {
            DisableBattleRewards();
            
            m_BattleRewards[0].gameObject.SetActive(true);
            m_BattleRewards[0].InitRewardItemAsCapsule(0);
            
            switch(DataManager.Instance.gameDatabase.storyActs[PlayerManager.Instance.activeActMission.actId].actMissions[PlayerManager.Instance.activeActMission.missionId].rewardType)
            {
                case StoryModeRewardType.NoReward:
                case StoryModeRewardType.Capsule:
	                {
	                    if (!PlayerManager.Instance.inTutorial)
	                    {
	                        m_BattleRewards[1].gameObject.SetActive(true);
	                        m_BattleRewards[1].InitRewardItemAsVideoReward(1);
	                    }
	                }
                break;
                
				//--Give a reward of an Avatar
                case StoryModeRewardType.Avatar:
				{
					int factionRewarded = DataManager.Instance.gameDatabase.storyActs[PlayerManager.Instance.activeActMission.actId].actMissions[PlayerManager.Instance.activeActMission.missionId].rewardAvatarFaction;
					int avatarRewarded = DataManager.Instance.gameDatabase.storyActs[PlayerManager.Instance.activeActMission.actId].actMissions[PlayerManager.Instance.activeActMission.missionId].rewardAvatarId;
				
					m_BattleRewards[2].gameObject.SetActive(true);
					m_BattleRewards[2].InitRewardItemAsPortrait(2, factionRewarded, avatarRewarded);
					if (!PlayerManager.Instance.inTutorial)
					{
						m_BattleRewards[3].gameObject.SetActive(true);
						m_BattleRewards[3].InitRewardItemAsVideoReward(3);
					}
				}
                break;

                //--Give a reward of a Frigate
                case StoryModeRewardType.Frigate:
                {        
                    int frigateId = DataManager.Instance.gameDatabase.storyActs[PlayerManager.Instance.activeActMission.actId].actMissions[PlayerManager.Instance.activeActMission.missionId].rewardFrigateId;

                    m_BattleRewards[2].gameObject.SetActive(true);
                    m_BattleRewards[2].InitRewardItemAsFrigate(frigateId, 2);
					if (!PlayerManager.Instance.inTutorial)
					{
						m_BattleRewards[3].gameObject.SetActive(true);
						m_BattleRewards[3].InitRewardItemAsVideoReward(3);
					}
                }
                break;

                //--Give a reward of the Online mode
                case StoryModeRewardType.ModeOnline:
                {
					m_BattleRewards[2].gameObject.SetActive(true);
                    // Game mode argument 0 for the online mode reward; the versus case below
                    // passes 1.
                    m_BattleRewards[2].InitRewardItemAsGameMode(2, 0);
					if (!PlayerManager.Instance.inTutorial)
					{
						m_BattleRewards[3].gameObject.SetActive(true);
						m_BattleRewards[3].InitRewardItemAsVideoReward(3);
					}
                }
                break;

                //--Give a reward of the Vs mode
                case StoryModeRewardType.ModeVs:
				{
					m_BattleRewards[2].gameObject.SetActive(true);
                    m_BattleRewards[2].InitRewardItemAsGameMode(2, 1);
					if (!PlayerManager.Instance.inTutorial)
					{
						m_BattleRewards[3].gameObject.SetActive(true);
						m_BattleRewards[3].InitRewardItemAsVideoReward(3);
					}
				}
                break;
            }
        }

        /// <summary>
        /// Online win with a free slot: rolls the crate type, queues it for m_PlayerSector and
        /// shows it in slot 0 with the video reward in slot 1. The crate is only queued here and is
        /// not opened in this view.
        /// </summary>
        private void DetermineBattleRewardForOnLineMode(bool firstCrate = false)
        {
			DisableBattleRewards();

            //--Initilize a new box, with a default reward
            CrateType crateType;
            if (firstCrate)
            {
                // First crate: a value of 0.9 or less gives Rare, anything above gives Epic, so
                // about nine in ten are Rare.
                if(UnityEngine.Random.value <= 0.9)
                {
                    crateType = CrateType.Rare;
                }
                else
                {
                    crateType = CrateType.Epic;
                }
            }
            else
            {                    
                // Later crates use the current sector's probability table, see
                // DetermineCrateTypeAccordingSector.
                crateType = DetermineCrateTypeAccordingSector(DataManager.Instance.gameDatabase.sectors[PlayerManager.Instance.campaignSector].cratesProbability);
            }
            PlayerManager.Instance.AddCrateToTheQueene(crateType, m_PlayerSector);
            
            m_BattleRewards[0].gameObject.SetActive(true);
            m_BattleRewards[0].InitRewardItemAsCrate((int)crateType, 0);

            m_BattleRewards[1].gameObject.SetActive(true);
            m_BattleRewards[1].InitRewardItemAsVideoReward(1);
        }

        private void DetermineBattleRewardsNoEmptySpace()
        {
            DisableBattleRewards();
            // No free slot: the int Random.Range excludes its upper bound, so this grants 100 to
            // 199 credits at once.
            int creditsToWin = UnityEngine.Random.Range(100, 200);
            PlayerManager.Instance.UpdatePlayerCoins(creditsToWin);
            m_BattleRewards[0].gameObject.SetActive(true);
            m_BattleRewards[0].InitRewardItemAsCredits(creditsToWin, 0);
        }

        #endregion

        #region Reward methods
        /// <summary>
        /// Activates only renderer i and plays its appear effect while hiding the rest; an index
        /// outside the array hides them all.
        /// </summary>
        private void ShowRenderers(int i)
        {
            for(int j = 0; j < m_Renders.Length; ++j)
            {
                if(i == j)
                {
                    m_Renders[j].gameObject.SetActive(true);
                    m_Renders[j].PlayAppearFx();
                }
                else
                {
                    m_Renders[j].gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Hides every currency renderer, before a card or frigate screen and when leaving.
        /// </summary>
        private void HideRenderers()
        {
            for(int j = 0; j < m_Renders.Length; ++j)
            {
                m_Renders[j].gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Picks the crate definition for a crate type and rolls credits, gems and cards from it.
        /// Ids 5 to 7 count as capsules: they use the sector's first crate and force the 1 to 3 gem
        /// roll. Id 8 reads specialArenaCrates by sector, and other ids index the sector's crate
        /// list directly. During the tutorial id 0 takes the training crate for the current
        /// tutorial battle instead.
        /// </summary>
        private void DetermineReward(CrateType crateType, int crateSector = -1)
        {
            int id = (int)crateType;
            m_CrateId = id;

            switch(id)
            {
                case 5:
                case 6:
                case 7:
                    m_CargoType = CargoRewardType.Capsule;
                break;

                default:
                    m_CargoType = CargoRewardType.Crate;
                break;
            }

			// A negative crateSector means the sector cached at Init time.
			int sector;
			if (crateSector >= 0)
				sector = crateSector;
			else
				sector = m_PlayerSector;

            if(PlayerManager.Instance.inTutorial)
            {
                if(id == 0)
                {
                    m_RewardCrate = DataManager.Instance.gameDatabase.trainingCrates[PlayerManager.Instance.tutorialBattle];
                }
                else
                {
                    switch(id)
                    {
                        case 5:
                        case 6:
                        case 7:
			            	m_GiveGems = true;
                            m_RewardCrate = DataManager.Instance.gameDatabase.sectors[sector].crates[0];
                        break;
                        
                        case 8:
							m_RewardCrate = DataManager.Instance.gameDatabase.specialArenaCrates[sector];
                        break;

                        default:
                            m_RewardCrate = DataManager.Instance.gameDatabase.sectors[sector].crates[m_CrateId];
                        break;
                    }
                }
            }
            else
            {
                switch(id)
                {
                    case 5:
                    case 6:
                    case 7:
		            	m_GiveGems = true;
                        m_RewardCrate = DataManager.Instance.gameDatabase.sectors[sector].crates[0];
                    break;
                        
                    case 8:
						m_RewardCrate = DataManager.Instance.gameDatabase.specialArenaCrates[sector];
                    break;
                    
                    default:
                        m_RewardCrate = DataManager.Instance.gameDatabase.sectors[sector].crates[m_CrateId];
                    break;
                }
            }

            // All three read m_RewardCrate, and DetermineGems also consumes any m_GiveGems set
            // above.
            DetermineCredits();
            DetermineGems();
            DetermineCardsReward();
        }
        
        /// <summary>
        /// Rolls a capsule reward; crateType only sets m_CrateId for the title and the render. The
        /// definition comes from the training crates during the tutorial, from weeklyRewardCapsules
        /// in a weekly event, or otherwise from the first crate of the unlocked act's sector. Gems
        /// always use the 1 to 3 roll.
        /// </summary>
        private void DetermineCapsuleReward(CrateType crateType)
        {
			int id = (int)crateType;
            m_CrateId = id;

            m_GiveGems = true;
            
            if(PlayerManager.Instance.inTutorial)
            {
                // Index tutorialBattle-1, so tutorialBattle must be at least 1 here.
                m_RewardCrate = DataManager.Instance.gameDatabase.trainingCrates[PlayerManager.Instance.tutorialBattle-1];
            }
            else if(PlayerManager.Instance.gameMode == GameMode.WeeklyEvent)
            {
                // wins-1 clamped to 0..2: after the third win wins is 3 and index 2 is used; with
                // 0 wins index 0 is used.
                int wins = Mathf.Clamp(PlayerManager.Instance.weeklyEvent.wins-1, 0, 2);
                m_RewardCrate = DataManager.Instance.gameDatabase.weeklyRewardCapsules[wins];
            }
            else
            {
				// Act clamped to 0..6, so an act of 9 reads sector 6.
				int sector = Mathf.Clamp(PlayerManager.Instance.maxUnlockedAct, 0, 6);
                m_RewardCrate = DataManager.Instance.gameDatabase.sectors[sector].crates[0];
            }
            
            DetermineCredits();
            DetermineGems();

            // Capsules with fixedCards hand out their listed cards instead of a random draw.
            if(m_RewardCrate.fixedCards)
            {
                ForcedCardsReward();
            }
            else
            {
                DetermineCardsReward();
            }
        }
        
        /// <summary>
        /// Builds the card lists from the crate's fixed lists: card i is rewardCards[i] with
        /// cardsUnits[i] units for numberOfCards entries, so both lists must hold at least that
        /// many. Units are counted as received here and credited to the card later by
        /// CardBarAnimation.
        /// </summary>
        private void ForcedCardsReward()
        {
            m_Cards = new List<Card>();
            m_NCards = new List<int>();
            
            int numberOfCards = m_RewardCrate.numberOfCards;
            int cardsInCategory;
            Card unlockedCard;
            
            for(int i = 0; i < numberOfCards; i++)
            {
                unlockedCard = PlayerManager.Instance.ExtractASpecificCard(m_RewardCrate.rewardCards[i]);
                
                m_Cards.Add(unlockedCard);
                cardsInCategory = m_RewardCrate.cardsUnits[i];
                m_NCards.Add(cardsInCategory);

                PlayerManager.Instance.IncrementReceivedCards(cardsInCategory);
            }
            
            m_CardScreens = m_Cards.Count;
        }

        /// <summary>
        /// The int Random.Range includes minCredits and excludes maxCredits, so min 50 and max 100
        /// give 50 to 99; equal bounds give exactly that value.
        /// </summary>
        private void DetermineCredits()
        {
            int minCredits = m_RewardCrate.minCredits;
            int maxCredits = m_RewardCrate.maxCredits;

            m_RewardCredits = UnityEngine.Random.Range(minCredits, maxCredits);
        }

        /// <summary>
        /// A set m_GiveGems gives 1 to 3 gems and is cleared so the next roll uses the crate's own
        /// range. Otherwise equal bounds give that fixed amount and different bounds an inclusive
        /// roll: min 2 and max 5 give 2 to 5.
        /// </summary>
        private void DetermineGems()
        {
            int minGems = m_RewardCrate.minGems;
            int maxGems = m_RewardCrate.maxGems;

			if(m_GiveGems)
			{
                m_RewardGems = UnityEngine.Random.Range(1, 4);
				m_GiveGems = false;
			}
			else if(minGems == maxGems)
			{
				m_RewardGems = minGems;
			}
			else
			{
				m_RewardGems = UnityEngine.Random.Range(minGems, maxGems + 1);
			}
        }

        /// <summary>
        /// Gives spice with probability spiceDistribution: a roll at or below it yields minSpice to
        /// maxSpice inclusive, anything above yields 0, so 0.3 gives spice about three times in
        /// ten.
        /// </summary>
        private void DetermineSpices()
        {
            float distribution = m_RewardCrate.spiceDistribution;
            int minSpice = m_RewardCrate.minSpice;
            int maxSpice = m_RewardCrate.maxSpice;

            float rand = UnityEngine.Random.value;

            if(rand <= distribution)
            {
                m_RewardSpices = UnityEngine.Random.Range(minSpice, maxSpice + 1);
            }
            else
            {
                m_RewardSpices = 0;
            }
        }

        /// <summary>
        /// Splits the crate's numberOfCards units among distinct cards in two passes. First each
        /// rarity index 0 to 3 with a minimum above zero gets one random card of that rarity
        /// holding all its minimum units. Then cards are drawn with the crate's odds until the
        /// units run out: epic and legendary take 1 unit, rare a random share below half of what is
        /// left, common 1 up to all of it. m_CardScreens becomes the number of cards drawn.
        /// </summary>
        private void DetermineCardsReward()
        {
            int numberOfCards;
            int cardsInCategory;
            bool unknown = false;
            
            m_Cards = new List<Card>();
            m_NCards = new List<int>();
            numberOfCards = m_RewardCrate.numberOfCards;
            m_Cards.Clear();
            m_NCards.Clear();
            
            Card selectedCard;

            for(int i = 0; i < 4; i++)
            {
                if(m_RewardCrate.minCardsOfType[i] > 0)
                {
                    int minCardsOfType = m_RewardCrate.minCardsOfType[i];

                    // The card takes the whole minimum, so this runs once per rarity; a null card
                    // sets the count to 0 so the loop ends.
                    while(minCardsOfType > 0)
                    {
                        selectedCard = PlayerManager.Instance.ExtractRandomCardOfRarity((RarityType)i);
                        
                        if(selectedCard != null)
                        {
                            m_Cards.Add(selectedCard);
                            
                            cardsInCategory = minCardsOfType;
                            m_NCards.Add(cardsInCategory);

                            PlayerManager.Instance.IncrementReceivedCards(cardsInCategory);

                            // The count can drop below zero when the minimums exceed
                            // numberOfCards, and then the second pass does not run.
                            numberOfCards -= cardsInCategory;
                            minCardsOfType -= cardsInCategory;
                        }
                        else
                        {
                            Debug.Log("ERROR : Card not found. Avoid infinite loop ");
                            minCardsOfType = 0;
                        }
                    }
                }
            }
            
            while(numberOfCards > 0 && !unknown)
            {
                // Passes the sector, rarity table, new-card probability and the cards already
                // drawn; a null result ends the draw.
                selectedCard = PlayerManager.Instance.ExtractCardWithProbability((SectorType)m_PlayerSector, m_RewardCrate.cardsRarity, m_RewardCrate.probNewCard, m_Cards);

                if(selectedCard != null)
                {
                    m_Cards.Add(selectedCard);
                
                    switch(selectedCard.definition.rarity)
                    {
                        case RarityType.Epic:
                        case RarityType.Legendary:
                        {
                            cardsInCategory = 1;
                        }
                        break;
                        
                        case RarityType.Rare:
                        {
                            // Rare share is Range(1, (n+1)/2): with 7 units left it is 1 to 3, and
                            // with 1 or 2 left both bounds are 1, so the share is 1.
                            cardsInCategory = UnityEngine.Random.Range(1, (numberOfCards+1)/2);
                        }
                        break;
                        
                        case RarityType.Common:
                        default:
                        {
                            // Common share is 1 to n inclusive, so it never takes more than what
                            // remains.
                            cardsInCategory = UnityEngine.Random.Range(1, numberOfCards+1);
                        }
                        break;
                    }
                    m_NCards.Add(cardsInCategory);

                    PlayerManager.Instance.IncrementReceivedCards(cardsInCategory);

                    numberOfCards -= cardsInCategory;
                }
                else
                {
                    // No card could be drawn; the loop stops and the remainder is handled below.
                    unknown = true;
                }
            }

            //--If we are on this condition, add the remaining number of cards to the pool
            if(unknown && m_NCards.Count > 0)
            {
                // Leftover units go onto the last card drawn: with 3 units left and a last card of
                // +2 it shows +5. When no card was drawn at all the leftover is not assigned.
                int lastCardScreen = m_NCards.Count-1;
                
                int cardsInScreen = m_NCards[lastCardScreen];
                cardsInScreen += numberOfCards;
                PlayerManager.Instance.IncrementReceivedCards(numberOfCards);
                
                m_NCards[lastCardScreen] = cardsInScreen;
            }

            // One reveal screen per distinct card.
            m_CardScreens = m_Cards.Count;
        }
        #endregion


        #region Render methods
        /// <summary>
        /// Toggles panels per layout: all hidden for no reward, trophy panel and sector icon for
        /// campaign, event bar and render for event; the reward panels are hidden in every case.
        /// </summary>
        private void EnableAndDisableObjectsAccordingState()
        {
			switch(m_State)
			{
				case BattleResultWindowState.ShowingNoReward:
				{
					m_EventBR.SetActive(false);
					m_CampaignBR.SetActive(false);
					m_CampaignCR.SetActive(false);
					DisableRewardObject();
                    m_SymbolIcon.SetActive(false);
                    m_SymbolRender.SetActive(false);
				}
				break;
				
				case BattleResultWindowState.ShowingCampaignResult:
				{
					m_EventBR.SetActive(false);
					m_CampaignBR.SetActive(false);
					m_CampaignCR.SetActive(true);
					DisableRewardObject();
					m_SymbolIcon.SetActive(true);
                    m_SymbolRender.SetActive(false);
				}
				break;

				case BattleResultWindowState.ShowingEventResult:
				{
					m_EventBR.SetActive(true);
					m_CampaignBR.SetActive(false);
					m_CampaignCR.SetActive(false);
					DisableRewardObject();
					m_SymbolIcon.SetActive(false);
                    m_SymbolRender.SetActive(true);
				}
				break;
			}
        }

		/// <summary>
		/// No-reward layout: every result panel, the symbol and the render are hidden.
		/// </summary>
		private void EnableBattleResultNoReward()
		{
			m_EventBR.SetActive(false);
			m_CampaignBR.SetActive(false);
			m_CampaignCR.SetActive(false);
			DisableRewardObject();
			m_SymbolIcon.SetActive(false);
            m_SymbolRender.SetActive(false);
		}

		/// <summary>
		/// Campaign layout shows the sector icon; the trophy panel is turned on later by
		/// ShowTrophies in online mode.
		/// </summary>
		private void EnableBattleResultCampaign()
		{
			m_EventBR.SetActive(false);
			m_CampaignBR.SetActive(false);
			m_CampaignCR.SetActive(false);
			DisableRewardObject();
			m_SymbolIcon.SetActive(true);
            m_SymbolRender.SetActive(false);
		}

		/// <summary>
		/// Event layout shows the event bar and the box render.
		/// </summary>
		private void EnableBattleResultEvent()
		{
			m_EventBR.SetActive(true);
			m_CampaignBR.SetActive(false);
			m_CampaignCR.SetActive(false);
			DisableRewardObject();
			m_SymbolIcon.SetActive(false);
            m_SymbolRender.SetActive(true);
		}

        /// <summary>
        /// Hides the three result panels before a box or reward screen.
        /// </summary>
        private void DisableProgressObject()
        {
            m_EventBR.SetActive(false);
            m_CampaignBR.SetActive(false);
            m_CampaignCR.SetActive(false);
        }

		private void DisableRewardObject()
		{
			m_CardReward.SetActive(false);
			m_CurrenciesReward.SetActive(false);
		}

		/// <summary>
		/// Hides the header, symbol and progress groups so the summary stands alone.
		/// </summary>
		private void DisableThingsToRewardSummary()
		{
			m_HeaderTexts.SetActive(false);
			m_SymbolObj.SetActive(false);
			m_ProgressObj.SetActive(false);
		}

		/// <summary>
		/// Header plus the sector influence bar and text, without animating them.
		/// </summary>
		private void RenderNoRewardBattleResult()
		{
			RenderBattleResult();
			
			m_CampaignBarProgession.fillAmount  = PlayerManager.Instance.GetSectorInfluence(false);
			m_CampaignBarProgessionUp.fillAmount = PlayerManager.Instance.GetSectorInfluence(false);
			m_CampaignProgession.text   	    = PlayerManager.Instance.GetSectorProgression(false);
		}

		/// <summary>
		/// Weekly events skip the event box progress while other events show it. The box is drawn
		/// by RenderCrate while m_ViewState is still 0, so it is the event's container, gray until
		/// the event is finished.
		/// </summary>
		private void RenderEventBattleResult()
		{
			RenderBattleResult();

			switch(PlayerManager.Instance.gameMode)
			{
				case GameMode.WeeklyEvent:
				break;

				default:
				{
					m_EventProgession.text 			= PlayerManager.Instance.activeEvent.GetEventBoxProgress();
					m_EventBarProgression.fillAmount 		= PlayerManager.Instance.activeEvent.GetBoxBarProgression();
					m_EventBarProgressionUp.fillAmount 	= PlayerManager.Instance.activeEvent.GetBoxBarProgression();
				}
				break;
			}
            RenderCrate(m_CrateId);
		}

		/// <summary>
		/// Against a boss the bar is hidden and replaced by the remaining tries text and a skull
		/// icon; otherwise the bar and text show the current sector influence.
		/// </summary>
		private void RenderCampaignBattleResult()
		{
			RenderBattleResult();

			if(PlayerManager.Instance.againtsBoss)
			{
                m_ProgressBar.SetActive(false);
				m_InfluenceLbl.text = string.Format(Language.Get("TRIES_LBL"), PlayerManager.Instance.bossTries);
				RenderBossSkull();
			}	
			else
			{
                m_ProgressBar.SetActive(true);
				m_CampaignBarProgession.fillAmount 		= PlayerManager.Instance.GetSectorInfluence(false);
				m_CampaignBarProgessionUp.fillAmount 	= PlayerManager.Instance.GetSectorInfluence(false);
				m_CampaignProgession.text 						= PlayerManager.Instance.GetSectorProgression(false);
			}
		}

		/// <summary>
		/// Defeated skull when the win rolled a frigate, live skull otherwise; the sector number is
		/// hidden in both cases.
		/// </summary>
		private void RenderBossSkull()
		{
			if(m_GiveFrigate)
			{
				m_SectorIcon.sprite = BattlePreviewManager.instance.bossSkullDefeated;
			}
			else
			{
				m_SectorIcon.sprite = BattlePreviewManager.instance.bossSkull;
			}
			m_SectorLbl.gameObject.SetActive(false);
		}

		/// <summary>
		/// Always shows the defeated skull and hides the sector number.
		/// </summary>
		private void RenderBossSkullDefeated()
		{
			m_SectorIcon.sprite = BattlePreviewManager.instance.bossSkullDefeated;
			m_SectorLbl.gameObject.SetActive(false);
		}
		
		/// <summary>
		/// Closed box screen: ids 5 to 7 get capsule texts, others a title key built from the id,
		/// so each crate type needs a matching CRATE_TYPE_ entry. It then draws the render and
		/// enables taps.
		/// </summary>
		private void RenderCrate()
		{
			m_Background.material = m_GoldMaterial;
			m_BackgroundCircle.material = m_GoldMaterial;

            m_CardReward.SetActive(false);
            m_CurrenciesReward.SetActive(false);
			
			if(m_CrateId == 5
			    || m_CrateId == 6
			    || m_CrateId == 7)
			{
				m_Title.text = Language.Get("CAPSULE");
            	m_Subtitle.text = Language.Get("RECEIVED_CAPSULE");
			}
			else
			{
            	m_Title.text = Language.Get("CRATE_TYPE_"+m_CrateId);
            	m_Subtitle.text = Language.Get("RECEIVED_CRATE");
			}

            RenderCrate(m_CrateId);

            m_TapToContinue.SetActive(true);

			m_AllowInteraction = true;
		}

		/// <summary>
		/// Closed container screen; draws container render 0 and enables taps.
		/// </summary>
		private void RenderContainer()
		{
			m_Background.material = m_GoldMaterial;
			m_BackgroundCircle.material = m_GoldMaterial;

			m_CardReward.SetActive(false);
			m_CurrenciesReward.SetActive(false);
			
			m_Title.text = Language.Get("CONTAINER");
			m_Subtitle.text = Language.Get("RECEIVED_CONTAINER");
			
			RenderCargoShipment();
			
			m_TapToContinue.SetActive(true);
			
			m_AllowInteraction = true;
		}
		
		/// <summary>
		/// Credits screen: destroys any card renderer still held, shows the credits renderer and
		/// amount, and adds m_RewardCredits to the player's coins as it appears, then enables taps.
		/// </summary>
		private void RenderCreditsReward()
		{
			AnalyticsHelper.instance.LogEvent("BattleResultView", "OpenCrate", "Credits_" + m_RewardCredits, m_RewardCredits);

			m_Background.material = m_GoldMaterial;
			m_BackgroundCircle.material = m_GoldMaterial;

            m_CardReward.SetActive(false);
            m_NewCard.SetActive(false);

            m_CurrenciesReward.SetActive(true);

            if(m_CardRenderer)
            {
                m_CardRenderer.PrepareForDestruction();
                Destroy(m_CardRenderer.gameObject);
            }

            m_CurrencyIcon.sprite   = BattlePreviewManager.instance.GetCurrencySprite(0);
            m_CurrencyAmount.text   = m_RewardCredits.ToString();
			ShowRenderers(0);

            m_Title.text = Language.Get("CREDITS");
            m_Title.color = m_DefaultTextColor;
            m_Subtitle.text = Language.Get("RECEIVED_CREDITS");
            m_Subtitle.color = m_DefaultTextColor;
            
            PlayerManager.Instance.UpdatePlayerCoins(m_RewardCredits);

            m_TapToContinue.SetActive(true);
            
            m_AllowInteraction = true;
		}

		/// <summary>
		/// Spice screen: spice background and renderer 1; the amount is added through
		/// UpdatePlayerElixir as the screen appears.
		/// </summary>
		private void RenderSpicesReward()
		{
			AnalyticsHelper.instance.LogEvent("BattleResultView", "OpenCrate", "Spice_" + m_RewardSpices, m_RewardSpices);

			m_Background.material = m_SpiceMaterial;
			m_BackgroundCircle.material = m_SpiceMaterial;

            m_CardReward.SetActive(false);
            m_NewCard.SetActive(false);

            m_CurrenciesReward.SetActive(true);
            
            m_CurrencyIcon.sprite   = BattlePreviewManager.instance.GetCurrencySprite(1);
            m_CurrencyAmount.text   = m_RewardSpices.ToString();
			ShowRenderers(1);

            m_Title.text = Language.Get("SPICE");
            m_Title.color = m_DefaultTextColor;
            m_Subtitle.text = Language.Get("RECEIVED_SPICE");
            m_Subtitle.color = m_DefaultTextColor;
            
            PlayerManager.Instance.UpdatePlayerElixir(m_RewardSpices);
            
            m_TapToContinue.SetActive(true);
            
            m_AllowInteraction = true;
		}

		/// <summary>
		/// Gem screen: uses the spice background and renderer 2, and adds m_RewardGems to the
		/// player as it appears.
		/// </summary>
		private void RenderGemsReward()
		{
			AnalyticsHelper.instance.LogEvent("BattleResultView", "OpenCrate", "Gems_" + m_RewardGems, m_RewardGems);

			m_Background.material = m_SpiceMaterial;
			m_BackgroundCircle.material = m_SpiceMaterial;

            m_CardReward.SetActive(false);
            m_NewCard.SetActive(false);

            m_CurrenciesReward.SetActive(true);
            
            m_CurrencyIcon.sprite   = BattlePreviewManager.instance.GetCurrencySprite(2);
            m_CurrencyAmount.text   = m_RewardGems.ToString();
			ShowRenderers(2);

            m_Title.text = Language.Get("GEMS");
            m_Title.color = m_DefaultTextColor;
            m_Subtitle.text = Language.Get("RECEIVED_GEMS");
            m_Subtitle.color = m_DefaultTextColor;
            
            PlayerManager.Instance.UpdatePlayerGems(m_RewardGems);
            
            m_TapToContinue.SetActive(true);
            
            m_AllowInteraction = true;
		}

		/// <summary>
		/// Summary step: saves to the cloud outside the tutorial, clears the menu renders, and
		/// hands the crate id, cargo type, totals and card lists to RewardSummaryView.
		/// </summary>
		private void RenderRewardsSummary()
		{
            m_RewardSummary.gameObject.SetActive(true);
            
            if(!PlayerManager.Instance.inTutorial)
            {
                PlayerManager.Instance.SaveToCloud();
            }

            MenuManager.instance.CleanRenders();
            
            m_RewardSummary.InitRewardSummary(m_CrateId, m_CargoType, m_RewardCredits, m_RewardGems, m_Cards, m_NCards);
            
            m_TapToContinue.SetActive(true);
            
            m_AllowInteraction = true;
		}

		/// <summary>
		/// Shows one card per call, at index m_Cards.Count - m_CardScreens: with 3 cards the
		/// screens read indices 0, 1 and 2 as m_CardScreens drops from 3 to 1. Sets rarity colours
		/// and material, marks cards not yet unlocked as new, and starts the unit bar, which
		/// credits the units when it finishes.
		/// </summary>
		private void RenderCardsReward()
		{
			m_CardReward.SetActive(true);
			m_CurrenciesReward.SetActive(false);
			m_UpgradeAvailable.SetActive(false);

            // During the tutorial the units bar is covered.
            if (PlayerManager.Instance.inTutorial)
            {
                m_HideUnitsBar.SetActive(true);
            }
            else
            {
                m_HideUnitsBar.SetActive(false);
            }

			HideRenderers();
			
			int numberOfCards = m_Cards.Count;
			int currentCard = numberOfCards - m_CardScreens;

			m_RewardCard = m_Cards[currentCard];
			m_RewardCardAmount = m_NCards[currentCard];
			RenderSpaceship(m_RewardCard);

			m_Background.material = BattlePreviewManager.instance.GetRarityMaterial(m_RewardCard.definition.rarity);
			m_BackgroundCircle.material = BattlePreviewManager.instance.GetRarityMaterial(m_RewardCard.definition.rarity);

			m_Title.color = BattlePreviewManager.instance.GetRarityColour(m_RewardCard.definition.rarity);
			m_Title.text = Language.Get("CARD_TITLE_" + m_RewardCard.id).ToUpper();
			m_Subtitle.color = BattlePreviewManager.instance.GetRarityColour(m_RewardCard.definition.rarity);
			m_Subtitle.text = Language.Get("RARITY_" + (int)m_RewardCard.definition.rarity) + " - " + Language.Get("CLASS_TYPE_" + m_RewardCard.definition.GetProperty("type").intValue);

			// Runs before CardBarAnimation credits units, so it reflects the card's state before
			// this reward.
			if(PlayerManager.Instance.AlreadyUnlocked(m_RewardCard.id))
			{
				m_NewCard.SetActive(false);
				AnalyticsHelper.instance.LogEvent("BattleResultView", "OpenCrate", "Card_" + m_RewardCard.id, m_RewardCardAmount);
			}
			else
			{
				m_NewCard.SetActive(true);
				AnalyticsHelper.instance.LogEvent("BattleResultView", "OpenCrate", "Card_" + m_RewardCard.id + "_New", m_RewardCardAmount);
			}
			
			m_CardUnits.text 		= "+" + m_RewardCardAmount.ToString();
			// Singular label only for exactly one unit.
			m_UnitsLabel.text 	= Language.Get(m_RewardCardAmount == 1 ? "RESULTS_UNIT" : "RESULTS_UNITS");
			m_CardProgression.text 	= m_RewardCard.GetCardLvlProgression();
			
			CardBarFillAnimation();
		}

		/// <summary>
		/// Instantiates the card's detail render, points it at the shared crate RenderTexture and
		/// parents it under the menu's render root at x = 20*id and y = m_Taps*100. Grayscale is
		/// reset so the ship shows in colour.
		/// </summary>
		private void RenderSpaceship(Card cardToShow)
		{
			RenderTexture renderTexture = BattlePreviewManager.instance.GetCrateRender();
			m_Render.texture = renderTexture;
			
			m_CardRenderer = Instantiate(cardToShow.definition.LoadDetailRender());
			
			m_CardRenderer.transform.position = Vector3.right*(20.0f*cardToShow.id)+(new Vector3(0, m_Taps*100, 200));
			m_CardRenderer.transform.parent = MenuManager.instance.renders.transform;
			m_CardRenderer.UpdateRenderer(renderTexture);
			m_CardRenderer.PlayAppearFx();
            m_RenderMaterial.SetFloat("_GrayscaleAmount", 0.0f);
		}

		/// <summary>
		/// Frigate screen shown at step 3: always marked new with one unit, unlocks the frigate
		/// through the player manager and fills the bar from empty to full.
		/// </summary>
		private void RenderFrigateReward()
		{
			m_CardReward.SetActive(true);
			m_CurrenciesReward.SetActive(false);
			m_UpgradeAvailable.SetActive(false);
			
			HideRenderers();
			RenderFrigate();
			
			m_RewardCardAmount = 1;

			m_Background.material = BattlePreviewManager.instance.GetRarityMaterial(m_FrigateDef.rarity);
			m_BackgroundCircle.material = BattlePreviewManager.instance.GetRarityMaterial(m_FrigateDef.rarity);

			m_Title.color = BattlePreviewManager.instance.GetRarityColour(m_FrigateDef.rarity);
			m_Title.text = Language.Get("FRIGATE_" + m_RewardFrigate.frigateId).ToUpper();
			
			m_Subtitle.color = BattlePreviewManager.instance.GetRarityColour(m_FrigateDef.rarity);
			m_Subtitle.text = Language.Get("RARITY_" + (int)m_FrigateDef.rarity);

			m_NewCard.SetActive(true);
			AnalyticsHelper.instance.LogEvent("BattleResultView", "OpenCrate", "NewFrigate_" + m_RewardFrigate.frigateId, 1L);
			
			m_CardUnits.text 		= "+1";
			m_UnitsLabel.text 	= Language.Get(m_RewardCardAmount == 1 ? "RESULTS_UNIT" : "RESULTS_UNITS");
			m_CardProgression.text 	= "0/1";
			
            //--Unlock a new frigate and adapt it for AI usage
            PlayerManager.Instance.UnlockGameFrigate(m_RewardFrigate.frigateId);
            
            FrigateBarFillAnimation();
		}

		/// <summary>
		/// Same placement as RenderSpaceship, keyed by frigate id, without playing an appear
		/// effect.
		/// </summary>
		private void RenderFrigate()
		{
			RenderTexture renderTexture = BattlePreviewManager.instance.GetCrateRender();
			m_Render.texture = renderTexture;
			
			m_CardRenderer = Instantiate(m_FrigateDef.LoadDetailRender());
			
			m_CardRenderer.transform.position = Vector3.right*(20.0f*m_RewardFrigate.frigateId)+(new Vector3(0, m_Taps*100, 200));
			m_CardRenderer.transform.parent = MenuManager.instance.renders.transform;
			m_CardRenderer.UpdateRenderer(renderTexture);
            m_RenderMaterial.SetFloat("_GrayscaleAmount", 0.0f);
		}

		/// <summary>
		/// Chooses the box render. On the event layout at step 0 it loads the event's container by
		/// gameEventId; ids 5 to 7 load capsule render id-5, so 6 loads 1; other ids load the crate
		/// render by id with a 60 degree field of view. At step 0 the box is gray until the event
		/// is finished; later steps show it in colour and play its appear effect.
		/// </summary>
		private void RenderCrate(int crateIndex)
		{
			int id = crateIndex;
            RenderTexture renderTexture = BattlePreviewManager.instance.GetCrateRender();
			m_Render.texture = renderTexture;

			if(m_State == BattleResultWindowState.ShowingEventResult && m_ViewState == 0)
			{
				id = PlayerManager.Instance.activeEvent.gameEventId;
				m_OpenAnimationWaitTime = 1.25f;
				m_CrateRenderer = Instantiate(Utils.LoadContainerRender(id));
			}
			else if(crateIndex == 5 || crateIndex == 6 || crateIndex == 7)
			{
				m_CrateRenderer = Instantiate(LoadCapsuleRender(crateIndex - 5));
				m_OpenAnimationWaitTime = 1.75f;
			}
			else
			{
				m_CrateRenderer = Instantiate(LoadCrateRender(id));
				m_OpenAnimationWaitTime = 1.25f;
                m_CrateRenderer.camera.fieldOfView = 60.0f;
			}

			m_CrateRenderer.transform.position = Vector3.right * (20.0f * id) + (new Vector3(0, m_Taps * 100, 200));
			m_CrateRenderer.transform.parent = MenuManager.instance.renders.transform;
			m_CrateRenderer.UpdateRenderer(renderTexture);

	        // Step 0 reads PlayerManager.Instance.activeEvent, so an active event is required on
	        // this path.
	        if(m_ViewState == 0)
	        {
                if (PlayerManager.Instance.activeEvent.EventFinished())
                {
                    m_RenderMaterial.SetFloat ("_GrayscaleAmount", 0.0f);
                }
                else
                {
                    m_RenderMaterial.SetFloat ("_GrayscaleAmount", 1.0f);
                }
	        }
	        else
		    {
                m_RenderMaterial.SetFloat ("_GrayscaleAmount", 0.0f);
                m_CrateRenderer.PlayAppearFx();
		    }
		}
		
		/// <summary>
		/// Container render 0 placed at x = 20; it stays in colour at every step and plays its
		/// appear effect only after step 0.
		/// </summary>
		private void RenderCargoShipment()
		{
			RenderTexture renderTexture = BattlePreviewManager.instance.GetCrateRender();
			m_Render.texture = renderTexture;
			
			m_OpenAnimationWaitTime = 1.25f;
			m_CrateRenderer = Instantiate(Utils.LoadContainerRender(0));
			
			m_CrateRenderer.transform.position = Vector3.right*(20.0f)+(new Vector3(0, m_Taps*100, 200));
			m_CrateRenderer.transform.parent = MenuManager.instance.renders.transform;
			m_CrateRenderer.UpdateRenderer(renderTexture);
			
			if(m_ViewState == 0)
			{
				m_RenderMaterial.SetFloat("_GrayscaleAmount", 0.0f);
			}
			else
			{
				m_RenderMaterial.SetFloat("_GrayscaleAmount", 0.0f);
				m_CrateRenderer.PlayAppearFx();
			}
		}

		/// <summary>
		/// Sets header text, colours and background for the result, then starts
		/// TextHeaderAnimation, the first link of the tween chain; an unrecognised result keeps the
		/// previous texts.
		/// </summary>
		private void RenderBattleResult()
        {
			switch(m_BattleResult)
			{
				case BattleResultType.Win:
					m_Background.material = m_VictoryMaterial;
					m_BackgroundCircle.material = m_VictoryMaterial;
					m_Title.color = m_DefaultTextColor;
					m_Subtitle.color = m_DefaultTextColor;
					m_Title.text = Language.Get ("VICTORY");
					m_Subtitle.text = Language.Get ("YOU_WIN");
				break;
				
				case BattleResultType.Lose:
					m_Background.material = m_LoseMaterial;
					m_BackgroundCircle.material = m_LoseMaterial;
					m_Title.color = Color.red;
					m_Subtitle.color = Color.red;
					m_Title.text = Language.Get ("DEFEAT");
					m_Subtitle.text = Language.Get ("YOU_LOSE");
				break;
				
				case BattleResultType.Draw:
					m_Background.material = m_LoseMaterial;
					m_BackgroundCircle.material = m_LoseMaterial;
					m_Title.color = Color.red;
					m_Subtitle.color = Color.red;
					m_Title.text = Language.Get ("DRAW");
					m_Subtitle.text = Language.Get ("TIE_GAME");
				break;

				case BattleResultType.Surrender:
					m_Background.material = m_SurrenderMaterial;
					m_BackgroundCircle.material = m_SurrenderMaterial;
					m_Title.color = Color.red;
					m_Subtitle.color = Color.red;
					m_Title.text = Language.Get ("SURRENDER");
					m_Subtitle.text = Language.Get ("YOU_SURRENDER");
				break;
			}

			TextHeaderAnimation();
		}
		#endregion

		#region Numeric Animations
		/// <summary>
		/// Only a win adds the event's increment; other results animate with zero growth, still
		/// running the timer that enables taps at the end.
		/// </summary>
		private void EventBarFillAnimation()
		{
			float actualProgession = PlayerManager.Instance.activeEvent.GetBoxBarProgression();
			float increment  = PlayerManager.Instance.activeEvent.GetBoxIncrementCoef();

			switch(m_BattleResult)
			{
				case BattleResultType.Lose:
					increment = 0.0f;
				break;
				
				case BattleResultType.Win:
					increment = PlayerManager.Instance.activeEvent.GetBoxIncrementCoef();
					break;
					
				default:
					increment = 0.0f;
				break;
			}
			
			StartCoroutine(EventBarAnimation(m_EventBarFillSpeed, actualProgession, increment));
			StartCoroutine(EventBarNumberAnimation(m_EventBarFillSpeed, actualProgession, increment, PlayerManager.Instance.activeEvent.GetMaxWins()));
		}
		
		/// <summary>
		/// Point change for the sector. Losses and surrenders use the losing points, or against a
		/// boss nothing while tries remain and minus pointsOfProgressToRemove once none are left;
		/// wins use the winning points. The change is kept in m_CampaignProgress, which
		/// CampaignBarAnimation applies after the fill, and converted into a fill increment.
		/// </summary>
		private void CampaignBarFillAnimation()
		{
			float actualProgession = PlayerManager.Instance.GetSectorInfluence(false);
			int progressToSum = 0;

			switch(m_BattleResult)
			{
				case BattleResultType.Lose:				
				case BattleResultType.Surrender:								
				{
					if(PlayerManager.Instance.againtsBoss)
					{
						if(PlayerManager.Instance.bossTries > 0)
						{
							progressToSum = 0;
						}
						else
						{
							progressToSum = -DataManager.Instance.gameDatabase.pointsOfProgressToRemove;
						}
					}
					else
					{
						progressToSum = DataManager.Instance.gameDatabase.GetLosingPointsInSector(PlayerManager.Instance.campaignSector, PlayerManager.Instance.difficultCoef);
					}
				}
				break;
					
				case BattleResultType.Win:
				{
					progressToSum = DataManager.Instance.gameDatabase.GetWinningPointsInSector(PlayerManager.Instance.campaignSector, PlayerManager.Instance.difficultCoef);
				}
				break;
					
				default:
				{
					progressToSum = 0;
				}
				break;
			}
			
			m_CampaignProgress = progressToSum;
			
			float increment = PlayerManager.Instance.GetSectorIncrementCoef(m_CampaignProgress, false);
			
			StartCoroutine(CampaignBarAnimation(m_CampaignBarFillSpeed, actualProgession, increment));
			StartCoroutine(CampaignBarNumberAnimation(m_CampaignBarFillSpeed, actualProgession, increment, DataManager.Instance.gameDatabase.sectors[PlayerManager.Instance.campaignSector].points));
		}
		
		/// <summary>
		/// Bar runs from the card's current level fraction by the increment that m_RewardCardAmount
		/// adds, counted against the current level's upper limit.
		/// </summary>
		private void CardBarFillAnimation()
		{
			float actualProgession = m_RewardCard.GetCardLvlCoef();
			float increment  = m_RewardCard.GetIncrementCoef(m_RewardCardAmount);

			StartCoroutine(CardBarAnimation(m_CardBarFillSpeed, actualProgession, increment));
			StartCoroutine(CardBarNumberAnimation(m_CardBarFillSpeed, actualProgession, increment, m_RewardCard.GetCurrentLvlUpperLimit()));
		}

		/// <summary>
		/// Frigate bar always goes from empty to full with a limit of 1, so the counter reads 0/1
		/// up to 1/1.
		/// </summary>
		private void FrigateBarFillAnimation()
		{
			float actualProgession = 0.0f;
			float increment  = 1.0f;

			StartCoroutine(CardBarAnimation(m_CardBarFillSpeed, actualProgession, increment));
			StartCoroutine(CardBarNumberAnimation(m_CardBarFillSpeed, actualProgession, increment, 1));
		}
		
		/// <summary>
		/// Sets the target bar at once (to the base when the increment is negative), waits half a
		/// second, then grows the main bar linearly over time seconds. After a win it counts the
		/// win toward the event crate and, when that completes one, removes the grayscale and sets
		/// m_CollectShipment before enabling taps.
		/// </summary>
		private IEnumerator EventBarAnimation(float time, float baseValue, float increment)
        {
			m_EventBarProgressionUp.fillAmount = increment < 0.0f ? baseValue : baseValue + increment;
			m_EventBarProgression.fillAmount   = baseValue;

			yield return new WaitForSeconds(0.5f);

            float animationTime = 0.0f;
            while(animationTime < time)
            {
                animationTime += Time.deltaTime;
                m_EventBarProgression.fillAmount = baseValue + increment * (animationTime/time);
                yield return null;
            }

            if(m_BattleResult == BattleResultType.Win)
            {
                bool reward = PlayerManager.Instance.activeEvent.IncrementWinsToCrate();

                if(reward)
                {
                    m_RenderMaterial.SetFloat("_GrayscaleAmount", 0.0f);
                    m_CollectShipment = true;
                }
            }

            m_AllowInteraction = true;
            m_TapToContinue.SetActive(true);
        }

		/// <summary>
		/// Counter follows the same curve, (base + increment*t/time)*upperLimit truncated to int,
		/// so base 0.4, increment 0.2 and limit 10 count from 4/10 to 6/10.
		/// </summary>
		private IEnumerator EventBarNumberAnimation(float time, float baseValue, float increment, int upperLimit)
        {
            float animationTime = 0.0f;
            while(animationTime < time)
            {
                animationTime += Time.deltaTime;
                int currentValue = (int)((baseValue + increment * (animationTime/time)) * upperLimit);
                m_EventProgession.text = currentValue.ToString() + "/" + upperLimit.ToString();
                yield return null;
            }
        }

		/// <summary>
		/// Same fill as the event bar; afterwards m_CampaignProgress is applied to the sector
		/// influence, and when that reports a change the icon, labels and bar are redrawn for the
		/// new sector and m_ReachedNewSector is set.
		/// </summary>
		private IEnumerator CampaignBarAnimation(float time, float baseValue, float increment)
		{
			m_CampaignBarProgessionUp.fillAmount = increment<0.0f?baseValue:baseValue+increment;
			m_CampaignBarProgession.fillAmount   = baseValue;
			
			yield return new WaitForSeconds(0.5f);
			
			float animationTime = 0.0f;
			while(animationTime < time)
			{
				animationTime += Time.deltaTime;
				m_CampaignBarProgession.fillAmount = baseValue + increment * (animationTime/time);
				yield return null;
			}
			
			if(PlayerManager.Instance.ModifySectorInfluence(m_CampaignProgress))
			{
				m_SectorIcon.sprite = BattlePreviewManager.instance.GetSectorSprite(PlayerManager.Instance.campaignSector);
				m_InfluenceLbl.text = Language.Get("INFLUENCE");
                m_ProgressBar.SetActive(true);
				m_SectorLbl.gameObject.SetActive(true);
				
                m_ReachedNewSector = true;
				m_CampaignBarProgession.fillAmount 			= PlayerManager.Instance.GetSectorInfluence(false);
				m_CampaignBarProgessionUp.fillAmount 	= PlayerManager.Instance.GetSectorInfluence(false);
				m_CampaignProgession.text 						= PlayerManager.Instance.GetSectorProgression(false);
			}
			
			m_AllowInteraction = true;
			m_TapToContinue.SetActive(true);
		}
		
		/// <summary>
		/// If base plus increment would be negative, the increment is cut so the counter stops at
		/// zero: base 0.1 with increment -0.3 gives diff -0.2 and a new increment of -0.1.
		/// </summary>
		private IEnumerator CampaignBarNumberAnimation(float time, float baseValue, float increment, int upperLimit)
		{
			float animationTime = 0.0f;
			
			float diff = baseValue + increment;
			
			if(diff < 0.0f)
			{
				increment -= diff;
			}
			
			while(animationTime < time)
			{
				animationTime += Time.deltaTime;
				int currentValue = (int)((baseValue + increment * (animationTime/time)) * upperLimit);
				m_CampaignProgession.text = currentValue.ToString() + "/" + upperLimit.ToString();
				yield return null;
			}
		}

		/// <summary>
		/// After the fill the card's units are credited: all of m_RewardCardAmount for a card
		/// already unlocked, one fewer otherwise; the upgrade badge then shows when enough units
		/// exist, outside the tutorial. While m_GiveFrigate is set nothing is credited here.
		/// </summary>
		private IEnumerator CardBarAnimation(float time, float baseValue, float increment)
		{
			m_CardBarProgressionUp.fillAmount = baseValue + increment;
			m_CardBarProgression.fillAmount   = baseValue;

			yield return new WaitForSeconds(0.5f);

			float animationTime = 0.0f;
			while(animationTime < time)
			{
				animationTime += Time.deltaTime;
				m_CardBarProgression.fillAmount = baseValue + increment * (animationTime/time);
				yield return null;
			}

			if(!m_GiveFrigate)
			{
				if(PlayerManager.Instance.AlreadyUnlocked(m_RewardCard.id))
				{
					PlayerManager.Instance.IncrementUnitsOfCard (m_RewardCard.id, m_RewardCardAmount);
				}
				else
				{
					PlayerManager.Instance.IncrementUnitsOfCard (m_RewardCard.id, m_RewardCardAmount - 1);
				}
				
				if (m_RewardCard.EnoughUnitsForLvlUp() && !PlayerManager.Instance.inTutorial)
				{
					m_UpgradeAvailable.SetActive(true);
				}
				else
				{
					m_UpgradeAvailable.SetActive(false);
				}
			}

			m_AllowInteraction = true;
			m_TapToContinue.SetActive(true);
		}

		/// <summary>
		/// Card counter text, same curve as the event counter.
		/// </summary>
		private IEnumerator CardBarNumberAnimation(float time, float baseValue, float increment, int upperLimit)
		{
			float animationTime = 0.0f;
			while(animationTime < time)
			{
				animationTime += Time.deltaTime;
				int currentValue = (int)((baseValue + increment * (animationTime/time)) * upperLimit);
				m_CardProgression.text = currentValue.ToString() + "/" + upperLimit.ToString();
				yield return null;
			}
		}
		#endregion

		#region Tween methods
		/// <summary>
		/// First tween: the header grows over 0.5 s after a 0.25 s delay. Friend and training
		/// battles stop here and enable taps; others continue to SymbolAnimation and then
		/// ProgressAnimation with the same timing.
		/// </summary>
		private void TextHeaderAnimation()
		{
			m_TweenHeaderTexts = m_HeaderTexts.transform.ZKlocalScaleTo(new Vector3(1.0f, 1.0f, 1.0f), 0.5f).setDelay(0.25f).setEaseType(EaseType.CubicIn).setCompletionHandler( (t) => {

				if(PlayerManager.Instance.friendBattle || PlayerManager.Instance.trainingBattle)
				{
					m_AllowInteraction = true;
					m_TapToContinue.SetActive(true);
				}
				else
				{
                    SymbolAnimation();
				}

			});
			m_TweenHeaderTexts.start();
		}

		/// <summary>
		/// Second tween, growing the symbol group, then the progress group follows.
		/// </summary>
		private void SymbolAnimation()
		{
			m_TweenSymbol = m_SymbolObj.transform.ZKlocalScaleTo(new Vector3(1.0f, 1.0f, 1.0f), 0.5f).setDelay(0.25f).setEaseType(EaseType.CubicIn).setCompletionHandler( (t) => {
				ProgressAnimation();
			});
			m_TweenSymbol.start();
		}

		/// <summary>
		/// Last link. The campaign layout applies trophies and then shows the reward panel, or
		/// enables taps when there is no reward; other layouts fill their bar, whose coroutine
		/// enables taps when done.
		/// </summary>
		private void ProgressAnimation()
		{
			m_TweenProgress = m_ProgressObj.transform.ZKlocalScaleTo(new Vector3(1.0f, 1.0f, 1.0f), 0.5f).setDelay(0.25f).setEaseType(EaseType.CubicIn).setCompletionHandler( (t) => {

				if(m_State == BattleResultWindowState.ShowingCampaignResult)
				{
					ShowTrophies();

					if (!m_NoReward)
                    {
                        ShowBattleResultReward();
                    }
                    else
                    {
                        m_AllowInteraction = true;
                        m_TapToContinue.SetActive(true);
                    }
				}
				else
				{
					FillBarAnimation();
				}
			});
			m_TweenProgress.start();
		}
        #endregion

		#region Reward buttons methods
        /// <summary>
        /// Reward panel button: ShowBattleResultReward leaves taps disabled, so this forces
        /// m_AllowInteraction on, restores the fader and runs one ProcessTap.
        /// </summary>
        public void OkButtonPressed()
        {
			m_AllowInteraction = true;
			
			m_Fader.gameObject.SetActive(true);
			AudioController.Play("soundbeep");
			ProcessTap();
		}
		
		/// <summary>
		/// Grows the battle reward panel, then hides the tap prompt, blocks taps and hides the
		/// fader, so taps do nothing until OkButtonPressed turns interaction back on.
		/// </summary>
		private void ShowBattleResultReward()
		{
            m_TweenRewards = m_BattleRewardsContainer.transform.ZKlocalScaleTo(new Vector3(1.0f, 1.0f, 1.0f), 0.5f).setDelay(0.25f).setEaseType(EaseType.CubicIn).setCompletionHandler( (t) => {
                m_TapToContinue.SetActive(false);
                m_AllowInteraction = false;
			    m_Fader.gameObject.SetActive(false);
            });
            
            m_TweenRewards.start();
		}

		/// <summary>
		/// Picks the bar for the layout; the no-reward layout has none.
		/// </summary>
		private void FillBarAnimation()
		{
			switch(m_State)
			{
				case BattleResultWindowState.ShowingCampaignResult:
					CampaignBarFillAnimation();
				break;
					
				case BattleResultWindowState.ShowingEventResult:
	    				EventBarFillAnimation();
				break;
			}
		}

		/// <summary>
		/// Trophy change from the sector's points table. In online campaign only it shows the
		/// panel, with a plus sign for positive values and red for zero or less, applies the change
		/// to the sector influence at once and stores the PlayingOnlineGame preference as 2. Other
		/// modes hide the panel and apply nothing.
		/// </summary>
		private void ShowTrophies()
		{
			int trophies = 0;
			switch(m_BattleResult)
			{
				case BattleResultType.Lose:				
				case BattleResultType.Surrender:								
				{
					trophies = DataManager.Instance.gameDatabase.GetLosingPointsInSector(PlayerManager.Instance.campaignSector, PlayerManager.Instance.difficultCoef);
				}
				break;
					
				case BattleResultType.Win:
				{
					trophies = DataManager.Instance.gameDatabase.GetWinningPointsInSector(PlayerManager.Instance.campaignSector, PlayerManager.Instance.difficultCoef);
				}
				break;
					
				default:
				{
					trophies = 0;
				}
				break;
			}
			
			if(PlayerManager.Instance.gameMode == GameMode.OnlineCampaign)
			{
				m_CampaignCR.SetActive(true);
				
				if(trophies > 0)
				{
					m_LblTrophies.text 			= "+" + trophies;
					m_LblTrophies.color 		= m_DefaultTextColor;
					m_LblTrophiesTitle.color 	= m_DefaultTextColor;
				}
				else 
				{
					m_LblTrophies.text 			= trophies.ToString();
					m_LblTrophies.color 		= Color.red;
					m_LblTrophiesTitle.color 	= Color.red;
				}

				PlayerManager.Instance.ModifySectorInfluence(trophies);

				PlayerPrefs.SetInt("PlayingOnlineGame", 2);
				PlayerPrefs.Save();
			}
			else
			{
				m_CampaignCR.SetActive(false);
			}
		}

		/// <summary>
		/// Advances one step per allowed tap, keyed by m_ViewState; each step that starts a
		/// coroutine relies on it to enable taps again, and step 2 ignores taps while the box
		/// opens. After opening the order is frigate if rolled, credits, gems unless zero, one
		/// screen per card, then the summary.
		/// </summary>
		public void ProcessTap()
		{
			if (m_AllowInteraction)
			{
                m_Taps++;
                MenuManager.instance.CameraArtifact();

				switch(m_ViewState)
				{
					case 0: //--First step, the screen shows the losses, victories, errors, draw or surrender result after the battle
					{
						//--When we know there is no battle reward, always appointing to return menu
						if(m_NoReward || PlayerManager.Instance.friendBattle || PlayerManager.Instance.trainingBattle)
                        {
							m_AllowInteraction = false;
							DetermineReturningMenu();
                        }
                        else if (m_ForceShipment)
						{
							m_ViewState = 2;
							StartCoroutine(OpenBox());
						}
						else
						{
					        // Collapse the reward panel before moving on.
					        m_BattleRewardsContainer.transform.localScale = new Vector3(0.0f, 0.0f, 0.0f);

							switch(PlayerManager.Instance.gameMode)
							{
								// Offline and weekly wins roll their capsule only now and show it
								// closed at step 1; online wins already queued their crate, so the
								// default case leaves.
								case GameMode.OfflineCampaign:
								{
									m_Taps = 0;
									m_ViewState = 1;
									m_DoNotOpenCrate = false;
									DetermineCapsuleReward(CrateType.Capsule1);
									StartCoroutine(ShowCrate());
								}
								break;

								case GameMode.WeeklyEvent:
								{
									m_Taps = 0;
									m_ViewState = 1;
									m_DoNotOpenCrate = false;
									DetermineCapsuleReward(CrateType.Capsule1);
									StartCoroutine(ShowCrate());
								}
								break;

								default:
								{
									DetermineReturningMenu();
								}
								break;
							}
						}
					}
					break;

					case 1://--grey crate
					{
						//--want to OPEN the crate
						if(m_DoNotOpenCrate)
						{
							DetermineReturningMenu();
						}
						else
						{
							m_ViewState = 2;
							StartCoroutine(OpenBox());
						}
					}
					break;

					case 2://--opening crate 
					break;

					case 3://--Frigate reward

                        m_ViewState = 4;
                        StartCoroutine(ShowCreditsReward());
                        break;
                        

					case 4://--credits reward
						{
	                        if (m_RewardGems == 0)
	                        {
	                            m_ViewState = 6;
	                            StartCoroutine(ShowCardsReward());
	                        }
	                        else
	                        {
	                            m_ViewState = 5;
	                            StartCoroutine(ShowGemsReward());
	                        }
						}
					break;

					case 5://--gems reward
						m_ViewState = 6;
						StartCoroutine(ShowCardsReward());
					break;

					case 6://--cards reward
						// m_CardScreens was set to the card count by the card roll, and each tap
						// here uses one screen.
						m_CardScreens --;

						if(m_CardScreens > 0)
						{
							StartCoroutine(ShowCardsReward());
						}
						else
						{
							m_ViewState = 7;
							StartCoroutine(ShowRewardSummary());
						}
					break;

					case 7://--final result 
						// After the third weekly win the summary leads once into the weekly
						// container, with containerOpened recording that it was shown; the next
						// pass through this step leaves.
						if(PlayerManager.Instance.gameMode == GameMode.WeeklyEvent && PlayerManager.Instance.weeklyEvent.wins == 3)
						{
							if(!PlayerManager.Instance.weeklyEvent.containerOpened)
							{
								InitContainerView(CrateType.Epic, false, PlayerManager.Instance.campaignSector, true);
								PlayerManager.Instance.weeklyEvent.containerOpened = true;
							}
							else
							{
								MenuManager.instance.RefreshCollectionBadges();
								m_AllowInteraction = false;
								SaveLoadManager.SaveAll();
								DetermineReturningMenu();
							}
						}
						else
						{
							MenuManager.instance.RefreshCollectionBadges();
							m_AllowInteraction = false;
							SaveLoadManager.SaveAll();
							DetermineReturningMenu();
						}
					break;
				}
			}
		}

		/// <summary>
		/// Shop and crate entries go back to those menus; otherwise the game mode picks the
		/// argument for ReturnToEventMenu: online 1, offline 0, other modes -1. While
		/// ShowOnlineUnlocked is not stored, an offline return outside the tutorial stores it and
		/// passes -1 instead of 0.
		/// </summary>
		private void DetermineReturningMenu()
		{
            MenuManager.instance.RefreshCrateBadges();

			switch(m_ReturningMenu)
			{
				case MenuType.Shop:
					ReturnToShopMenu();
				break;

				case MenuType.Crates:
					ReturnToCratesMenu();
				break;

				default:
				{
					switch(PlayerManager.Instance.gameMode)
					{
						case GameMode.OfflineCampaign:
							Debug.Log ("Return to offline campaign menu");
							if (!PlayerManager.Instance.inTutorial)
							{
								if(!PlayerPrefs.HasKey("ShowOnlineUnlocked"))
								{
									PlayerPrefs.SetInt("ShowOnlineUnlocked", 1);
									ReturnToEventMenu(-1);
								}
								else
								{
									ReturnToEventMenu(0);
								}
							}
							else
							{
								ReturnToEventMenu(0);
							}
						break;
						
						case GameMode.OnlineCampaign:
							Debug.Log ("Return to online campaign");
							ReturnToEventMenu(1);
						break;
						
						default:
							Debug.Log ("Return to event menu");
							ReturnToEventMenu(-1);
						break;
					}
				}
				break;
			}
		}
		
		/// <summary>
		/// Closed box screen: blocks taps, waits 0.1 s, runs the fade, removes the grayscale, swaps
		/// the symbol for the render and hides the result panels before RenderCrate enables taps.
		/// </summary>
		private IEnumerator ShowCrate()
		{
			m_AllowInteraction = false;
			
			m_TapToContinue.SetActive(false);
			
			m_ConfettiFx.SetActive(false);
			yield return new WaitForSeconds(0.1f);
			
			StartCoroutine(m_Fader.FadeOut(0.35f));
			
            m_RenderMaterial.SetFloat("_GrayscaleAmount", 0.0f);

            m_SymbolIcon.SetActive(false);
            m_SymbolRender.SetActive(true);

            DisableProgressObject();
            
			StartCoroutine(m_Fader.FadeIn(0.35f));
			AudioController.Play("fxOpen");
			
			RenderCrate();
		}
		
		/// <summary>
		/// Same sequence as ShowCrate for the container, without touching the confetti.
		/// </summary>
		private IEnumerator ShowShipment()
		{
			m_AllowInteraction = false;

			m_TapToContinue.SetActive(false);

			yield return new WaitForSeconds(0.1f);
			
			StartCoroutine(m_Fader.FadeOut(0.35f));
			
			m_RenderMaterial.SetFloat("_GrayscaleAmount", 0.0f);
			
			m_SymbolIcon.SetActive(false);
			m_SymbolRender.SetActive(true);
			
			DisableProgressObject();
			
			StartCoroutine(m_Fader.FadeIn(0.35f));
			AudioController.Play("fxOpen");
			
			RenderContainer();
		}

		/// <summary>
		/// Plays the box's open animation and waits a fixed 2 s, then goes to the frigate screen at
		/// step 3 when a frigate was rolled, or to the credits screen at step 4.
		/// </summary>
		private IEnumerator OpenBox()
		{
			m_AllowInteraction = false;
			
			m_TapToContinue.SetActive(false);
            
			m_ConfettiFx.SetActive(false);
            
			m_CrateRenderer.PlayOpenAnimation();

			yield return new WaitForSeconds(2.0f);

            if (m_GiveFrigate)
            {
				m_ViewState = 3;
				StartCoroutine(ShowFrigateReward());
            }
            else
            {
				m_ViewState = 4;
				StartCoroutine(ShowCreditsReward());
            }
		}
		
		/// <summary>
		/// Credits step: fade, then RenderCreditsReward enables taps.
		/// </summary>
		private IEnumerator ShowCreditsReward()
		{
			m_AllowInteraction = false;
			
			m_TapToContinue.SetActive(false);
			
			yield return new WaitForSeconds(0.1f);
			
			StartCoroutine(m_Fader.FadeOut(0.35f));

            m_SymbolIcon.SetActive(false);
            m_SymbolRender.SetActive(true);

            DisableProgressObject();
			
			StartCoroutine(m_Fader.FadeIn(0.35f));
			AudioController.Play("fxOpen");

			RenderCreditsReward();
		}
		
		/// <summary>
		/// Spice step with the same fade sequence.
		/// </summary>
		private IEnumerator ShowSpicesReward()
		{
			m_AllowInteraction = false;
			
			m_TapToContinue.SetActive(false);
			
			yield return new WaitForSeconds(0.1f);
			
			StartCoroutine(m_Fader.FadeOut(0.35f));
            
            DisableProgressObject();
			
			StartCoroutine(m_Fader.FadeIn(0.35f));
			AudioController.Play("fxOpen");
			
			RenderSpicesReward();
		}

		/// <summary>
		/// Gem step with the same fade sequence.
		/// </summary>
		private IEnumerator ShowGemsReward()
		{
			m_AllowInteraction = false;
			
			m_TapToContinue.SetActive(false);
			
			yield return new WaitForSeconds(0.1f);
			
			StartCoroutine(m_Fader.FadeOut(0.35f));
			
			DisableProgressObject();
			
			StartCoroutine(m_Fader.FadeIn(0.35f));
			AudioController.Play("fxOpen");
			
			RenderGemsReward();
		}
		
		/// <summary>
		/// One card screen per call; ProcessTap calls it again while screens remain.
		/// </summary>
		private IEnumerator ShowCardsReward()
		{
			m_AllowInteraction = false;
			
			m_TapToContinue.SetActive(false);
			
			yield return new WaitForSeconds(0.1f);
			
			StartCoroutine(m_Fader.FadeOut(0.35f));
			
			DisableProgressObject();
			
			StartCoroutine(m_Fader.FadeIn(0.35f));
			AudioController.Play("fxOpen");
			
			RenderCardsReward();
		}

		/// <summary>
		/// Hides the header groups before the summary appears.
		/// </summary>
		private IEnumerator ShowRewardSummary()
		{
			m_AllowInteraction = false;
			
			m_TapToContinue.SetActive(false);
			
			yield return new WaitForSeconds(0.1f);
			
			StartCoroutine(m_Fader.FadeOut(0.35f));
			DisableThingsToRewardSummary();
			
			StartCoroutine(m_Fader.FadeIn(0.35f));
			AudioController.Play("fxOpen");
			
			RenderRewardsSummary();
		}
		
		/// <summary>
		/// Frigate step with the same fade sequence.
		/// </summary>
		private IEnumerator ShowFrigateReward()
		{
			m_AllowInteraction = false;
			
			m_TapToContinue.SetActive(false);
			
			yield return new WaitForSeconds(0.1f);
			
			StartCoroutine(m_Fader.FadeOut(0.35f));
			
			DisableProgressObject();
			
			StartCoroutine(m_Fader.FadeIn(0.35f));
			AudioController.Play("fxOpen");
			
			RenderFrigateReward();
		}

		/// <summary>
		/// Leaves for the previous game mode menu. With m_UpdateOpponent set it deactivates the
		/// boss encounter unless a sector boss is to be generated, then updates the opponent;
		/// tweens are stopped and data saved before the menu switch.
		/// </summary>
		public void ReturnToEventMenu(int specificGameMode = -1)
		{
			HideRenderers();
			AudioController.Play ("soundbeep");

			if (m_UpdateOpponent)
			{
                if (!m_GenerateSectorBoss)
                {
                    PlayerManager.Instance.DeActivateBossEncounter();
                }
                
                PlayerManager.Instance.UpdateOpponent(m_GenerateSectorBoss);
			}

            DisableTweens();

            SaveLoadManager.SaveAll();
			MenuManager.instance.ShowPreviusGameMode(specificGameMode);
		}
		
		/// <summary>
		/// Same opponent handling as ReturnToEventMenu, then opens the crates menu.
		/// </summary>
		public void ReturnToCratesMenu()
		{
			HideRenderers();
			AudioController.Play ("soundbeep");
			
			if (m_UpdateOpponent)
			{
				if (!m_GenerateSectorBoss)
				{
					PlayerManager.Instance.DeActivateBossEncounter();
				}
				
				PlayerManager.Instance.UpdateOpponent(m_GenerateSectorBoss);
			}
			
			DisableTweens();
			
			SaveLoadManager.SaveAll();
			MenuManager.instance.ShowCratesMenu();
		}

		/// <summary>
		/// Shop return skips the opponent update.
		/// </summary>
		public void ReturnToShopMenu()
		{
			HideRenderers();
			AudioController.Play ("soundbeep");

			DisableTweens();
            
            SaveLoadManager.SaveAll();
			MenuManager.instance.ShowShopMenu();
		}
		
		private void DisableTweens()
		{
			DisableResultTweens();
		}
		
		/// <summary>
		/// A handle stays null until its tween is created, so each is checked before stopping.
		/// </summary>
		private void DisableResultTweens()
		{
			if(m_TweenHeaderTexts != null)		
				m_TweenHeaderTexts	.stop(true, false);

			if(m_TweenProgress != null)
				m_TweenProgress		.stop(true, false);

			if(m_TweenSymbol != null)			
				m_TweenSymbol		.stop(true, false);

			if(m_TweenRewards != null)			
				m_TweenRewards		.stop(true, false);
		}
		#endregion

        #region Destructor
        /// <summary>
        /// Stops any running tweens when the view is destroyed.
        /// </summary>
        private void OnDestroy()
        {
            DisableTweens();
        }
        #endregion

        #region Special capsule render
        /// <summary>
        /// Loads a capsule render from Resources by index; RenderCrate passes the crate id minus 5.
        /// </summary>
        private CrateBoxRenderer LoadCapsuleRender(int id)
        {
            return Resources.Load<CrateBoxRenderer>("Entities/Capsules/CapsuleAnim/" + id); 
        }
		#endregion

		#region Crate render
		/// <summary>
		/// Loads a crate render from Resources by crate id.
		/// </summary>
		private CrateBoxRenderer LoadCrateRender(int id)
		{
			return Resources.Load<CrateBoxRenderer>("Entities/Crates/Renders/" + id); 
		}
		#endregion
	}
}
