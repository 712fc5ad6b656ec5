/*
 * Drives one crate slot in the crates screen, switching among four child objects (empty, with a
 * crate, opening, ready to open) according to the slot's crate and its crateState. InitSlotView
 * stores the crate and refreshes the visible state. It then caches the gem and time opening costs
 * for the crate type and renders the crate model into a render texture shared by three RawImages.
 * While the crate is in state 1, Update counts down against DataManager.slotCrateTime, refreshes
 * the time and gem labels each frame, and hands the slot to PlayerManager.ReadyToOpen once time
 * runs out. Clicks route to MenuManager according to the same state.
 */
using Core;
using Game;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Interface
{
	public class SlotCrateView : MonoBehaviour, UnityEngine.EventSystems.IPointerClickHandler
	{
		[Header("Common Stuffs")]
		[SerializeField] private Material m_CratesMaterial;
		[Header("Empty stuff")]
		[SerializeField] private GameObject m_EmptyState;
		[Header("With a crate stuff")]
		[SerializeField] private GameObject m_WithCrateState;
		[SerializeField] private GameObject m_TapObject;
		[SerializeField] private Text m_LblUnlockTime;
		[SerializeField] private Text m_LblArena;
		[SerializeField] private RawImage m_Render_0;
		[Header("Opening stuff")]
		[SerializeField] private GameObject m_OpeningState;
		[SerializeField] private Text m_LblTime;
		[SerializeField] private Text m_LblGemCost;
		[SerializeField] private RawImage m_Render_1;
		[Header("Ready to Open stuff")]
		[SerializeField] private GameObject m_ReadyToOpenState;
		[SerializeField] private RawImage m_Render_2;

        [Header("Video Ads Badge")]
        [SerializeField] private GameObject m_VideoAdsBadge;

        /// <summary>
        /// Recomputed every frame in Update while the crate is in state 1.
        /// </summary>
        TimeSpan m_CrateTimeRemaining;
		string m_CrateTimeFormatted;
		
		/// <summary>
		/// Null means the slot is empty; Update, the refresh and the click handler each check this
		/// first.
		/// </summary>
		private Data.CrateBasicInfo m_Crate;
		/// <summary>
		/// Full gem cost and full time cost for this crate type, cached by InitSlotView;
		/// CalculateUnlockCostInGems scales one by the other.
		/// </summary>
		private float m_UnlockGems;
		private float m_UnlockTime;
		private int m_Gems;

		private Material m_RenderMaterial;
		private CrateBoxRenderer m_CrateRender;


        private void Awake()
		{
			// A private copy of the material, shared by the three RawImages, so setting
			// _GrayscaleAmount in RenderCrate changes only this slot and not the asset or other
			// slots.
			m_RenderMaterial = GameObject.Instantiate<Material>(m_CratesMaterial);
			m_Render_0.material = m_RenderMaterial;
			m_Render_1.material = m_RenderMaterial;
			m_Render_2.material = m_RenderMaterial;
        }

		public void InitSlotView(Data.CrateBasicInfo aCrate)
		{
			m_Crate = aCrate;
			// Runs before the costs below are cached, which works because the state-0 path reads
			// the time cost straight from the database rather than from m_UnlockTime.
			RefreshSlotViewAccordingCrateState();
			
			if( m_Crate != null )
			{
				m_UnlockGems = Game.DataManager.Instance.gameDatabase.cratesOpeningGemsCost [m_Crate.crateType];
				m_UnlockTime = Game.DataManager.Instance.gameDatabase.cratesOpeningTimeCost [m_Crate.crateType];
				RenderCrate(m_Crate.crateType);
			}
		}

		private int CalculateUnlockCostInGems(float totalSeconds)
		{
			// Gem cost falls in proportion to time left and is rounded up: with 60 gems for 3600
			// s, 1800 s left gives 30, and 1801 s gives 30.02, shown as 31.
			float seconds = m_UnlockGems * totalSeconds / m_UnlockTime;
			return Mathf.CeilToInt( seconds );
		}

        private void RefreshSlotViewAccordingCrateState()
		{
			if( m_Crate != null )
			{
				switch( m_Crate.crateState )
				{
					case 0:
						m_EmptyState.SetActive(false);
						m_WithCrateState.SetActive(true);
						m_OpeningState.SetActive(false);
						m_ReadyToOpenState.SetActive(false);
						// The tap prompt shows only while PlayerManager.processingSlot is -1.
						if (Game.PlayerManager.Instance.processingSlot == -1)
						{
							m_TapObject.SetActive(true);
						}
						else
						{
							m_TapObject.SetActive(false);
						}

						RenderSlotWithCrate();
						break;
					case 1:
						m_EmptyState.SetActive(false);
						m_WithCrateState.SetActive(false);
						m_OpeningState.SetActive(true);
						m_ReadyToOpenState.SetActive(false);
                        // The badge follows whether the rewardedVideo placement is ready; Update
                        // keeps it in sync while the crate stays in this state.
                        m_VideoAdsBadge.SetActive(UnityEngine.Advertisements.Advertisement.IsReady("rewardedVideo"));
                        break;
					case 2:
						m_EmptyState.SetActive(false);
						m_WithCrateState.SetActive(false);
						m_OpeningState.SetActive(false);
						m_ReadyToOpenState.SetActive(true);
						break;
				}
			}
			else
			{
				// No crate: only the empty object shows, while m_TapObject and m_VideoAdsBadge
				// keep whatever state they had.
				m_EmptyState.SetActive(true);
				m_WithCrateState.SetActive(false);
				m_OpeningState.SetActive(false);
				m_ReadyToOpenState.SetActive(false);
			}
		}

		private void RenderSlotWithCrate()
		{
			m_LblUnlockTime.text = Utils.TimeCostAsString(Game.DataManager.Instance.gameDatabase.cratesOpeningTimeCost[ m_Crate.crateType ]);
			// The sector is zero-based and shown padded to two digits: sector 0 reads 01, sector
			// 11 reads 12.
			m_LblArena.text = Language.Get("ARENA") + " " + (m_Crate.crateSector+1).ToString("00");
		}

		void Update()
		{
            if (m_Crate != null && m_Crate.crateState == 1)
			{
                // The deadline comes from a DataManager value, not from the crate, and is compared
                // against UnbiasedTime rather than the device clock.
                m_CrateTimeRemaining = Game.DataManager.Instance.slotCrateTime - UnbiasedTime.Instance.Now();

                if (m_CrateTimeRemaining.TotalSeconds > 0)
				{
					m_CrateTimeFormatted = Utils.FormatTimeString(m_CrateTimeRemaining);
					m_LblTime.text = m_CrateTimeFormatted;

					m_Gems = CalculateUnlockCostInGems((float)m_CrateTimeRemaining.TotalSeconds);
					m_LblGemCost.text = m_Gems.ToString();

                    m_VideoAdsBadge.SetActive(UnityEngine.Advertisements.Advertisement.IsReady("rewardedVideo"));
                }
				else
				{
					// Time is up: PlayerManager is told which slot is ready, then the view
					// re-reads crateState so it shows whatever state that call leaves.
					Game.PlayerManager.Instance.ReadyToOpen(m_Crate.crateSlot);
					RefreshSlotViewAccordingCrateState();
				}
			}
		}

		void UnityEngine.EventSystems.IPointerClickHandler.OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData)
		{
			AudioController.Play("soundbeep");
			
			// The sound and camera effect play on every click, even on an empty slot.
			Core.Singleton<MenuManager>.instance.CameraArtifact();
			if (m_Crate != null)
			{
				switch( m_Crate.crateState )
				{
					// States 0 and 1 both open the detail popup; only state 2 logs the open event
					// and opens the crate.
					case 0:
						Core.Singleton<MenuManager>.instance.ShowCrateDetailPopUp(m_Crate);
						break;
					case 1:
						Core.Singleton<MenuManager>.instance.ShowCrateDetailPopUp(m_Crate);
						break;
					case 2:
						Core.Singleton<Metrics.AnalyticsHelper>.instance.LogEvent("CratesSectionView", "OpenCrate", "PvPCrate_" + m_Crate.crateSector + "_" + m_Crate.crateType, 0); 
						Core.Singleton<MenuManager>.instance.OpenSlotCrate(m_Crate);
						break;
				}
			}
			else
			{
				// An empty slot only shows an informational warning.
				Core.Singleton<MenuManager>.instance.ShowWarningMessage(Language.Get("CRATE_INFO_MESSAGE"), 2.0f);
			}
		}

		private void RenderCrate(int crateIndex)
		{
			int aType = crateIndex;

			RenderTexture slotRender = BattlePreviewManager.instance.GetSlotCrateRender(m_Crate.crateSlot);

			// The previous model instance is destroyed so that re-initialising the slot leaves
			// only one renderer behind.
			if (m_CrateRender)
			{
				GameObject.Destroy(m_CrateRender.gameObject);
			}

			// All three state images show the same per-slot texture from BattlePreviewManager, so
			// switching state needs no re-render.
			m_Render_0.texture = slotRender;
			m_Render_1.texture = slotRender;
			m_Render_2.texture = slotRender;
			
			m_CrateRender = GameObject.Instantiate<CrateBoxRenderer>(LoadCrateRender(aType));
			// Each model gets its own point in space: slot 0 with type 2 sits at (40, 100, 200),
			// and slot 1 with type 2 at (40, 200, 200).
			m_CrateRender.transform.position = Vector3.right * 20.0f * aType + 
				new Vector3(0, 100 * ( m_Crate.crateSlot + 1 ), 200.0f);
			m_CrateRender.transform.parent = MenuManager.instance.renders.transform;
			
			m_CrateRender.camera.fieldOfView = 45.0f;
			m_CrateRender.EnableRotationComponent();
			m_CrateRender.UpdateRenderer(slotRender);
			
			m_RenderMaterial.SetFloat("_GrayscaleAmount", 0.0f);
		}
		
		private CrateBoxRenderer LoadCrateRender(int id)
		{
			// The prefab path ends in the crate type number, so type 3 loads
			// Entities/Crates/Renders/3.
			return Resources.Load<CrateBoxRenderer>("Entities/Crates/Renders/" + id);
		}
	}
}
