/*
 * Drives the battle arena menu screen: the player's name and points, the current arena with its
 * progress bar between sector point thresholds, four crate slots, a free crate counter with its
 * countdown, and the crown shipment crate. Start and RefreshArenaView rebuild the view from the
 * PlayerManager and DataManager singletons. Update ticks the free crate timer while fewer than two
 * crates are stored, and the crown timer while the cooldown is active. Each 3D preview (arena,
 * free crates, cargo) is a prefab loaded from Resources, parented under MenuManager's renders
 * object, placed far from the others and drawn into a RenderTexture shown on a RawImage. The
 * previous preview instance is destroyed before a new one is built. Button handlers play a sound,
 * trigger the camera effect and then hand off to MenuManager or NetworkManager.
 */
using Data;
using Game;
using Metrics;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Interface
{
	public class BattleArenaViewManager : MonoBehaviour
	{
		[Header("Battlefield Attributes")]

		[SerializeField]
		private Text m_LblArenaNumber;

		[SerializeField]
		private RawImage m_ArenaRender;

		[SerializeField]
		private Image m_BattlefieldBackground;

		[SerializeField]
		private Text m_LblMinArena;

		[SerializeField]
		private Text m_LblMaxArena;

		[SerializeField]
		private GameObject m_BlueTrophy;
	
		[SerializeField]
		private GameObject m_ProgressionBar;

		[SerializeField]
		private Image m_ImgArenaBar;

		[SerializeField]
		private GameObject m_OnlineMask;

		[SerializeField]
		private GameObject m_VSMask;

		[Header("Player Profile")]

		[SerializeField]
		private GameObject m_NameHint;

		[SerializeField]
		private Text m_PlayerPoints;

		[SerializeField]
		private Text m_CommanderName;

		[Header("Crate Slots")]

		[SerializeField]
		private SlotCrateView[] m_CrateSlots;

		[Header("Free Crates")]

		[SerializeField]
		private RawImage m_CrateRender;

		[SerializeField]
		private Text m_LblColletTimer;

		[SerializeField]
		private Text m_LblFreeCrates;

		[SerializeField]
		private Text m_LblCapsuleHeader;

		[SerializeField]
		private Color m_ColorNotReady;

		[SerializeField]
		private Color m_ColorReady;

		[SerializeField]
		private GameObject m_ClockSprite;

		[SerializeField]
		private Text m_LblCollect;

		[SerializeField]
		private GameObject m_FreeCratesReady;

		[Header("Shipment crates")]

		[SerializeField]
		private Text m_LblCrowns;

		[SerializeField]
		private GameObject m_TextBck;

		[SerializeField]
		private Image m_CrownsBar;

		[SerializeField]
		private RawImage m_CargoRender;

		[SerializeField]
		private GameObject m_LblReady;

		[SerializeField]
		private GameObject m_IconClock;

		[SerializeField]
		private Text m_LblCrownsTime;

		[SerializeField]
		private GameObject m_ShipmentReady;

		private Material m_Material;

		/// <summary>
		/// Per-instance copy of the arena RawImage material, created in Awake; RenderArena sets its
		/// _GrayscaleAmount.
		/// </summary>
		private Material m_RenderMaterial;

		/// <summary>
		/// Current arena preview instance, destroyed and replaced on every RenderArena call.
		/// </summary>
		private CardRenderer m_ArenaRenderer;

		private Material m_CrateMaterial;

		private Material m_CrateRenderMaterial;

		/// <summary>
		/// Free crate preview built by RenderFreeCrates. UpdateCratesVisualState uses it without a
		/// null check, so it relies on RenderFreeCrates having run first.
		/// </summary>
		private CrateRenderer m_CratesRenderers;

		/// <summary>
		/// Time left until the next free crate; it goes negative once the stored end time has
		/// passed.
		/// </summary>
		private TimeSpan m_FreeCrateTime;

		private string m_EventTimeFormatted;

		private Material m_CargoMaterial;

		private Material m_CargoRenderMaterial;

		private CardRenderer m_CargoRenderers;

		/// <summary>
		/// Time left on the crown shipment cooldown, recomputed by UpdateCargoTimerState.
		/// </summary>
		private TimeSpan m_CargoTime;

		private string m_CargoTimeFormatted;

		private void Awake()
		{
			// Each material is cloned and assigned back, so later SetFloat calls change only this
			// RawImage and not the shared material asset.
			m_RenderMaterial = Instantiate(m_ArenaRender.material);
			m_ArenaRender.material = m_RenderMaterial;

			m_CrateRenderMaterial = Instantiate(m_CrateRender.material);
			m_CrateRender.material = m_CrateRenderMaterial;
			m_CargoRenderMaterial = Instantiate(m_CargoRender.material);
			m_CargoRender.material = m_CargoRenderMaterial;
		}

		/// <summary>
		/// Shows or hides the min and max labels, trophy and bar together; RenderArenaBackground
		/// hides them on the last sector, which has no next threshold.
		/// </summary>
		private void SetVisibilityArenaProgress(bool enable)
		{
			m_LblMinArena.gameObject.SetActive(enable);
			m_LblMaxArena.gameObject.SetActive(enable);
			m_BlueTrophy.SetActive(enable);
			m_ProgressionBar.SetActive(enable);
			m_ImgArenaBar.gameObject.SetActive(enable);
		}

		/// <summary>
		/// Builds the profile, arena, slots and crown state much as RefreshArenaView does, but
		/// without the free crate timer catch-up and free crate preview.
		/// </summary>
		private void Start()
		{
			RenderPlayerProfile();
			RenderArenaBackground();
			RenderArena();

			// Only the presence of the "nameSet" key matters, not its value; the hint stays
			// visible until the key exists.
			if (PlayerPrefs.HasKey("nameSet"))
			{
				m_NameHint.SetActive(false);
			}
			else
			{
				m_NameHint.SetActive(true);
			}

			// Every slot is cleared first so that slots with no pending crate show as empty; this
			// needs m_CrateSlots to hold at least four entries.
			for (int i = 0; i < 4; i++)
			{
				m_CrateSlots[i].InitSlotView(null);
			}


			if (PlayerManager.Instance.pendingCrates != null)
			{
				int _crateCount = PlayerManager.Instance.pendingCrates.Count;
				for (int i = 0; i < _crateCount; i++)
				{
					CrateBasicInfo _crt = PlayerManager.Instance.pendingCrates[i];
					// crateSlot is used directly as an index, so it must be 0 to 3; if two pending
					// crates share a slot, the later one in the list is shown.
					m_CrateSlots[_crt.crateSlot].InitSlotView(PlayerManager.Instance.pendingCrates[i]);
				}
			}

			SetCrownCratesState();
		}

		private void EnableOrDisableOnlineMode(bool enable)
		{
			m_OnlineMask.SetActive(enable);
			m_VSMask.SetActive(enable);
		}

		/// <summary>
		/// Picks one of three states: cooldown (clock and timer), progression (crownVictories below
		/// winsToShipment, with bar), or ready (ready label and highlight). Example: winsToShipment
		/// 3 and crownVictories 3 with no cooldown gives the ready state.
		/// </summary>
		private void SetCrownCratesState()
		{
			m_ShipmentReady.SetActive(false);

			if (PlayerManager.Instance.crownCoolDown)
			{
				SetCargoProgressionState(false);
				SetCargoWaitTimeState(true);
				m_LblReady.SetActive(false);
				UpdateCargoTimerState();
			}
			else // Progression
			{
				if (PlayerManager.Instance.crownVictories < DataManager.Instance.gameDatabase.winsToShipment)
				{
					SetCargoProgressionState(true);
					SetCargoWaitTimeState(false);
					m_LblReady.SetActive(false);
					RenderShipmentProgression();
				}
				// Ready state
				else
				{
					SetCargoProgressionState(false);
					SetCargoWaitTimeState(false);
					m_LblReady.SetActive(true);
					m_ShipmentReady.SetActive(true);
				}
			}

			// The cargo preview is rebuilt on every call, whichever state was chosen.
			RenderCargoCrate();
		}

		private void SetCargoProgressionState(bool visible)
		{
			m_LblCrowns.gameObject.SetActive(visible);
			m_CrownsBar.gameObject.SetActive(visible);
			m_TextBck.SetActive(visible);
			// The label and bar values are refreshed even when they are being hidden, so they are
			// current when shown again.
			RenderShipmentProgression();
		}

		private void SetCargoWaitTimeState(bool visible)
		{
			m_IconClock.SetActive(visible);
			m_LblCrownsTime.gameObject.SetActive(visible);
		}

		private void UpdateCargoTimerState()
		{
			// Remaining time is the stored end time minus UnbiasedTime's now. Once it reaches zero
			// or less, crown victories are reset, the stored timer is deleted and the view
			// switches back to the progression state.
			m_CargoTime = DataManager.Instance.crownCrateTime - UnbiasedTime.Instance.Now();
			if (m_CargoTime.TotalSeconds > 0)
			{
				m_CargoTimeFormatted = Utils.FormatTimeString(m_CargoTime);
				m_LblCrownsTime.text = m_CargoTimeFormatted;
			}
			else
			{
				PlayerManager.Instance.ResetCrownVictories();
				DataManager.Instance.DeleteCrownCrateTimer();
				SetCargoProgressionState(true);
				SetCargoWaitTimeState(false);
				m_LblReady.SetActive(false);
			}
		}

		/// <summary>
		/// Switches to the ready look, hiding the clock and the countdown.
		/// </summary>
		private void CargoReadyToCollect()
		{
			m_LblReady.SetActive(true);
			m_IconClock.SetActive(false);
			m_LblCrownsTime.gameObject.SetActive(false);
			m_ShipmentReady.SetActive(true);
		}

		private void RenderShipmentProgression()
		{
			m_LblCrowns.text = PlayerManager.Instance.GetCrownVictories();
			m_CrownsBar.fillAmount = PlayerManager.Instance.CrownCoefficient();
		}

		public void TrainingModeClicked()
		{
			AudioController.Play("soundbeep");
			MenuManager.instance.CameraArtifact();
			MenuManager.instance.ShowTrainingPreview();
		}

		public void VsModeClicked()
		{
			AudioController.Play("soundbeep");
			MenuManager.instance.CameraArtifact();
			AnalyticsHelper.instance.LogEvent("BattleArenaView", "Battle", "Versus", 0);
			MenuManager.instance.ShowVSPreview();
		}

		public void OfflineCampaignClicked()
		{
			AudioController.Play("soundbeep");
			MenuManager.instance.CameraArtifact();
			// A negative slot means no free crate slot; the battle is not started, and the popup
			// is shown instead with false for the offline case.
			int _availableSlot = PlayerManager.Instance.AvailableSlot();

			if (_availableSlot >= 0)
			{
				AnalyticsHelper.instance.LogEvent("BattleArenaView", "Battle", "OfflineCampaign", 0);

				// The offline campaign runs as GameType.FakeOnLine with the campaign flag set and
				// friend battle cleared.
				PlayerManager.Instance.playingGameType = GameType.FakeOnLine;
				PlayerManager.Instance.playingCampaign = true;
				PlayerManager.Instance.friendBattle = false;
				PlayerManager.Instance.gameMode = GameMode.OfflineCampaign;

				MenuManager.instance.GoToBattle(false);
			}
			else
			{
				MenuManager.instance.ShowNoEmptySpacePopUp(false);
			}
		}

		public void OnlineMaskClicked()
		{
			AudioController.Play("errorBeep");
			MenuManager.instance.CameraArtifact();
			MenuManager.instance.ShowWarningMessage(Language.Get("NO_AVAILABLE"), 2f);
		}

		public void VSMaskClicked()
		{
			AudioController.Play("errorBeep");
			MenuManager.instance.CameraArtifact();
			MenuManager.instance.ShowWarningMessage(Language.Get("NO_AVAILABLE"), 2f);
		}

		public void OnlineBattleClicked()
		{
			AudioController.Play("soundbeep");
			MenuManager.instance.CameraArtifact();

			int _availableSlot = PlayerManager.Instance.AvailableSlot();

			if (_availableSlot >= 0)
			{
				AnalyticsHelper.instance.LogEvent("BattleArenaView", "Battle", "OnlineCampaign", 0);

				PlayerManager.Instance.playingGameType = GameType.OnLine;
				PlayerManager.Instance.playingCampaign = true;
				PlayerManager.Instance.friendBattle = false;
				PlayerManager.Instance.gameMode = GameMode.OnlineCampaign;

				// Unlike the offline path, this sets the mode and then starts matchmaking through
				// NetworkManager.Search instead of calling GoToBattle.
				Network.NetworkManager.instance.Search();
			}
			else
			{
				MenuManager.instance.ShowNoEmptySpacePopUp(true);
			}
		}

		public void RefreshArenaView()
		{
			RenderPlayerProfile();
			RenderArenaBackground();
			RenderArena();

			if (PlayerPrefs.HasKey("nameSet"))
			{
				m_NameHint.SetActive(false);
			}
			else
			{
				m_NameHint.SetActive(true);
			}

			//Update Slots
			for (int i = 0; i < 4; i++)
			{
				m_CrateSlots[i].InitSlotView(null);
			}
			if (PlayerManager.Instance.pendingCrates != null)
			{
				int _crateCount = PlayerManager.Instance.pendingCrates.Count;
				for (int i = 0; i < _crateCount; i++)
				{
					CrateBasicInfo _crt = PlayerManager.Instance.pendingCrates[i];
					m_CrateSlots[_crt.crateSlot].InitSlotView(_crt);
				}
			}

			//Update Timers
			DateTime _eventTime = DataManager.Instance.GetFreeCrateTimer();
			// Catch-up for time spent away. If the timer has expired and fewer than two crates are
			// stored, one crate is granted and the timer reset. The old end time is then stepped
			// forward by freeCratesTime hours, adding one crate for each interval already past,
			// until the end time lies in the future or the cap of two is reached. Example:
			// freeCratesTime 4, expired 9 hours ago, 0 stored: first grant gives 1, +4h is still
			// 5h past so the loop gives 2, then it stops at the cap.
			m_FreeCrateTime = _eventTime - UnbiasedTime.Instance.Now();
			if (m_FreeCrateTime.TotalSeconds < 0 &&
				PlayerManager.Instance.accumulatedCrates < 2)
			{
				DataManager.Instance.ResetFreeCrateTimer();
				//Add active crates
				PlayerManager.Instance.UpdateAccumulatedCrates(1);
				_eventTime = _eventTime.AddHours(DataManager.Instance.gameDatabase.freeCratesTime);
				m_FreeCrateTime = _eventTime - UnbiasedTime.Instance.Now();
				while (m_FreeCrateTime.TotalSeconds < 0 &&
					PlayerManager.Instance.accumulatedCrates < 2)
				{
					// The loop steps the local copy of the old end time, not the timer that
					// ResetFreeCrateTimer stored.
					_eventTime = _eventTime.AddHours(DataManager.Instance.gameDatabase.freeCratesTime);
					PlayerManager.Instance.UpdateAccumulatedCrates(1);
					m_FreeCrateTime = _eventTime - UnbiasedTime.Instance.Now();
				}
			}
			// After the catch-up, labels, the 3D crates and the crown state are refreshed.
			UpdateFreeCrateComponents();
			RenderFreeCrates();
			SetCrownCratesState();
		}

		/// <summary>
		/// With one or more crates, the collect label and ready highlight are shown; with zero, the
		/// clock and countdown are shown. The label reads like "1/2".
		/// </summary>
		private void UpdateFreeCrateComponents()
		{
			int _accumulatedCrates = PlayerManager.Instance.accumulatedCrates;
			bool _anyAccumulatedCrates = _accumulatedCrates > 0;
			m_LblFreeCrates.color = _anyAccumulatedCrates ? m_ColorReady : m_ColorNotReady;
			m_LblFreeCrates.text = _accumulatedCrates + "/2";
			
			m_LblCollect.gameObject.SetActive(_anyAccumulatedCrates);
			m_ClockSprite.SetActive(!_anyAccumulatedCrates);
			m_LblColletTimer.gameObject.SetActive(!_anyAccumulatedCrates);

			if (_anyAccumulatedCrates)
			{
				m_FreeCratesReady.SetActive(true);
			}
			else
			{
				m_FreeCratesReady.SetActive(false);
			}
		}

		private void RenderPlayerProfile()
		{
			if (PlayerManager.Instance.SavedPlayerName())
			{
				m_CommanderName.text = PlayerPrefs.GetString("PlayerName");
			}
			else
			{
				m_CommanderName.text = Language.Get("ENTER_NAME");
			}

			// Concatenating with string.Empty turns the integer points into text.
			m_PlayerPoints.text = string.Empty + PlayerManager.Instance.campaignPoints;
		}

		/// <summary>
		/// Renders the background.
		/// </summary>
		private void RenderArenaBackground()
		{
			int _backgroundId;

			// Check if last Arena 
			if (PlayerManager.Instance.campaignSector == DataManager.Instance.gameDatabase.sectors.Count - 1)
			{
				SetVisibilityArenaProgress(false);
			}
			else
			{
				SetVisibilityArenaProgress(true);

				int _min, _max;
				// Thresholds: sector 0 runs from 0 to sectors[0].points, and sector n from
				// sectors[n-1].points to sectors[n].points. Example: sector 2 shows
				// sectors[1].points and sectors[2].points.
				if (PlayerManager.Instance.campaignSector == 0)
				{
					_min = 0;
					_max = DataManager.Instance.gameDatabase.sectors[0].points;
				}
				else
				{
					_min = DataManager.Instance.gameDatabase.sectors[PlayerManager.Instance.campaignSector - 1].points;
					_max = DataManager.Instance.gameDatabase.sectors[PlayerManager.Instance.campaignSector].points;
				}

				m_LblMinArena.text = _min.ToString();
				m_LblMaxArena.text = _max.ToString();
				m_ImgArenaBar.fillAmount = PlayerManager.Instance.GetSectorInfluence(false);
			}

			// With randomSectors, one of six backgrounds is picked at random (integer Range
			// excludes 6, so ids 0 to 5) and stored in forcedBackgroundId. Otherwise the sector
			// cycles through them, so sector 7 uses background 1.
			if (DataManager.Instance.gameDatabase.randomSectors)
			{
				_backgroundId = UnityEngine.Random.Range(0, 6);
				m_BattlefieldBackground.sprite = BattlePreviewManager.instance.GetCampaignBackground(_backgroundId);
				PlayerManager.Instance.forcedBackgroundId = _backgroundId;
			}
			else
			{
				_backgroundId = PlayerManager.Instance.campaignSector % 6;
				m_BattlefieldBackground.sprite = BattlePreviewManager.instance.GetCampaignBackground(_backgroundId);
			}

			// The online and VS masks are shown while inTutorial, and their click handlers then
			// only show the NO_AVAILABLE warning.
			EnableOrDisableOnlineMode(PlayerManager.Instance.inTutorial);

			// The arena number is one-based with two digits, so sector 0 shows "01".
			m_LblArenaNumber.text = Language.Get("ARENA") + " " + (PlayerManager.Instance.campaignSector + 1).ToString("00");
		}

		private void RenderArena()
		{
			if (m_ArenaRenderer)
			{
				Destroy(m_ArenaRenderer.gameObject);
			}

			RenderTexture _arenaRenderTexture = BattlePreviewManager.instance.arenaRender;
			m_ArenaRender.texture = _arenaRenderTexture;
			// Eight arena prefabs are reused in a cycle, so sector 9 loads prefab 1.
			int _arenaId = PlayerManager.Instance.campaignSector % 8;

			m_ArenaRenderer = Instantiate(LoadArenaRender(_arenaId));
			// Each sector's preview is offset by 2000 units along x (sector 0 is at x = 2000),
			// which keeps it apart from the other render setups.
			m_ArenaRenderer.transform.position = Vector3.right * 2000f *
					(PlayerManager.Instance.campaignSector + 1);
			m_ArenaRenderer.transform.parent = MenuManager.instance.renders.transform;
			m_ArenaRenderer.UpdateRenderer(_arenaRenderTexture);
			m_RenderMaterial.SetFloat("_GrayscaleAmount", 0f);
			m_ArenaRenderer.UpdateRenderer(_arenaRenderTexture);
		}

		public CardRenderer LoadArenaRender(int arenaId)
		{
			// Loads the prefab at "Arenas/Renders/<id>" from a Resources folder.
			return Resources.Load<CardRenderer>("Arenas/Renders/" + arenaId.ToString());
		}

		public void ArenaClicked()
		{
			AudioController.Play("soundbeep");
			MenuManager.instance.CameraArtifact();
			MenuManager.instance.ShowArenasPreview();
			AnalyticsHelper.instance.LogEvent("BattleArenaView", "ArenaClicked", "", 0);
		}

		public void BattleBtnClicked()
		{
			AudioController.Play("soundbeep");
			MenuManager.instance.ShowCampaignPreview();
			MenuManager.instance.CameraArtifact();
		}

		public void PlayerNameClicked()
		{
			AudioController.Play("soundbeep");
			MenuManager.instance.CameraArtifact();
			MenuManager.instance.ShowPlayerProfile();
		}

		public void SettingsBtnClicked()
		{
			AudioController.Play("soundbeep");
			MenuManager.instance.CameraArtifact();
			MenuManager.instance.ShowMenuSettings();
		}

		/// <summary>
		/// Readiness is checked before cooldown, and the two warnings tell apart an active cooldown
		/// from too few crown wins.
		/// </summary>
		public void CrownCrateClicked()
		{
			if (PlayerManager.Instance.IsCrownCrateReady())
			{
				PlayerManager.Instance.CrownRewardCollected();
				MenuManager.instance.OpenCrownShipment();
			}
			else if(PlayerManager.Instance.crownCoolDown)
			{
				MenuManager.instance.ShowWarningMessage(Language.Get("SHIPMENT_ERROR_1"), 2.0f);
			}
			else
			{
				MenuManager.instance.ShowWarningMessage(Language.Get("SHIPMENT_ERROR_2"), 2.0f);
			}
		}

		/// <summary>
		/// Polled every frame; the free crate timer runs only below the cap of two, and the cargo
		/// timer only during the crown cooldown.
		/// </summary>
		private void Update()
		{
			if (PlayerManager.Instance.accumulatedCrates < 2)
			{
				ProcessFreeCrateStuff();
			}
			if (PlayerManager.Instance.crownCoolDown)
			{
				UpdateCargoTimerState();
			}
		}

		/// <summary>
		/// While time remains, the countdown text is formatted. Once it has expired, the timer is
		/// reset, one crate is added, the 3D crates are updated, shop badges are refreshed and
		/// everything is saved. In that frame the timer label keeps its last formatted value. The
		/// final UpdateFreeCrateComponents call rewrites the count label as "n/2".
		/// </summary>
		private void ProcessFreeCrateStuff()
		{
			m_FreeCrateTime = DataManager.Instance.GetFreeCrateTimer() - UnbiasedTime.Instance.Now();
			if (m_FreeCrateTime.TotalSeconds > 0)
			{
				m_EventTimeFormatted = Utils.FormatTimeString(m_FreeCrateTime);
			}
			else
			{
				DataManager.Instance.ResetFreeCrateTimer();
				PlayerManager.Instance.UpdateAccumulatedCrates(1);
				UpdateCratesVisualState();
				m_LblFreeCrates.text = "x" + PlayerManager.Instance.accumulatedCrates;
				MenuManager.instance.RefreshShopBadges();
				SaveLoadManager.SaveAll();
			}
			m_LblColletTimer.text = m_EventTimeFormatted;
			UpdateFreeCrateComponents();
		}

		/// <summary>
		/// Does nothing when no crates are stored.
		/// </summary>
		public void OpenFreeCrate()
		{
			if (PlayerManager.Instance.accumulatedCrates > 0)
			{
				AnalyticsHelper.instance.LogEvent("BattleArenaView", "OpenCrate", "FreeCrate", 0);
				PlayerManager.Instance.UpdateAccumulatedCrates(-1);
				UpdateCratesVisualState();
				m_LblFreeCrates.text = "x" + PlayerManager.Instance.accumulatedCrates;
				// Going from 2 to 1 restarts the timer and schedules a local notification; at the
				// cap of two, Update does not tick the timer.
				if (PlayerManager.Instance.accumulatedCrates == 1)
				{
					DataManager.Instance.ResetFreeCrateTimer();
					DataManager.Instance.SetLocalNotificationForCrates();
				}

				// Do Open Crate!
				MenuManager.instance.ShowOpenCrate(CrateType.Capsule3, false);
			}
		}

		/// <summary>
		/// The capsule index is fixed at 0. The prefab is placed at (20, 1000, 200), and the first
		/// accumulatedCrates of its two crate models are enabled, the rest disabled.
		/// </summary>
		private void RenderFreeCrates()
		{
			int _capsuleIndex = 0;

			if (m_CratesRenderers != null)
			{
				Destroy(m_CratesRenderers.gameObject);
			}

			RenderTexture _freeCrateRenderTexture = BattlePreviewManager.instance.GetFreeCrateShop(_capsuleIndex);
			m_CrateRender.texture = _freeCrateRenderTexture;
			m_CratesRenderers = Instantiate(LoadFreeCapsulesRender(_capsuleIndex));

			m_CratesRenderers.transform.position = Vector3.right * 20f +
				new Vector3(0, (_capsuleIndex + 1) * 1000, 200);


			m_CratesRenderers.transform.parent = MenuManager.instance.renders.transform;

			m_RenderMaterial.SetFloat("_GrayscaleAmount", 0f);
			for (int i = 0; i < 2; i++)
			{
				if (i < PlayerManager.Instance.accumulatedCrates)
				{
					m_CratesRenderers.EnableCrate(i);
				}
				else
				{
					m_CratesRenderers.DisableCrate(i);
				}
			}
			m_CratesRenderers.UpdateRenderer(_freeCrateRenderTexture);
		}

		/// <summary>
		/// Same enable/disable pass as in RenderFreeCrates, without rebuilding the preview.
		/// </summary>
		private void UpdateCratesVisualState()
		{
			for (int i = 0; i < 2; i++)
			{
				if (i < PlayerManager.Instance.accumulatedCrates)
				{
					m_CratesRenderers.EnableCrate(i);
				}
				else
				{
					m_CratesRenderers.DisableCrate(i);
				}
			}
		}

		public CrateRenderer LoadFreeCapsulesRender(int id)
		{
			return Resources.Load<CrateRenderer>("Entities/Capsules/FreeRenders/" + id);
		}

		private CardRenderer LoadContainerRender(int id)
        {
			return Resources.Load<CardRenderer>("Entities/Containers/Renders/" + id);
        }

		/// <summary>
		/// Builds container prefab 0 at (200, 1000, 200) and draws it into event crate render
		/// texture 0, replacing any earlier instance.
		/// </summary>
		private void RenderCargoCrate()
		{
			RenderTexture _cargoRenderTexture = BattlePreviewManager.instance.GetEventCrateRender(0);
			m_CargoRender.texture = _cargoRenderTexture;

			if (m_CargoRenderers != null)
			{
				Destroy(m_CargoRenderers.gameObject);
			}

			m_CargoRenderers = Instantiate(LoadContainerRender(0));
			m_CargoRenderers.transform.position = Vector3.right * 200f + new Vector3(0, 1000, 200);
			m_CargoRenderers.transform.parent = MenuManager.instance.renders.transform;
			m_CargoRenderers.UpdateRenderer(_cargoRenderTexture);
		}
	}
}
