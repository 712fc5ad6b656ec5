/*
 * Runs the level-up screen. InitPlayerLvlSelectionView shows the new level, remembers which card
 * view to return to, turns on the confetti and fills the card slots with the unlocked frigates it
 * is given. ShowFrigateInfo switches to the detail panel for one frigate. It loads that frigate's
 * definition and stat blocks, tints the panel by rarity, lists the frigate's stats, and then shows
 * its first turret as a 3D render with its own stat list. ContinueBtnClicked clears the renders
 * and goes back to the remembered card view.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;

using Game;
using Data;

using Core;
using Metrics;

namespace Interface
{

    public class PlayerLvlUpView : MonoBehaviour
    {
		#region Components
		[SerializeField] private Text m_LblPlayerLvl;
		[SerializeField] private Text m_LblNoSpawnInfo;
		[SerializeField] private RawImage m_SecondaryRender;
		
		[SerializeField] private GameObject m_SpawnerInfo;
		[SerializeField] private GameObject m_NoSpawnerInfo;

		[SerializeField] private GameObject m_InfoFirstTime;
		[SerializeField] private GameObject m_InfoRestTime;
		
		[Header("Object to tint")][SerializeField] private Image m_ContainerEnd;
		[SerializeField] private Image m_Separator1;
		[SerializeField] private Image m_Separator2;

		/// <summary>
		/// DisableFrigatePrimaryStats always touches the first four slots, so this array needs at
		/// least four entries. The frigate's main stat list must also fit in it.
		/// </summary>
		[Header("Frigate Main Stats")][SerializeField] private StatDetailView[] m_MainStats;
		[Header("Turret Main Stats")][SerializeField] private StatDetailView[] m_SpawnerStats;
		
		/// <summary>
		/// One card slot per frigate index. The list passed to InitPlayerLvlSelectionView must not
		/// be longer than this array.
		/// </summary>
		[SerializeField] private FrigateCardView[] m_FilteredSet;
		[Header("Confetti Stuff")]
		[SerializeField] private GameObject m_RewardFx;

		#endregion

		#region members
		private FrigateData m_Frigate;
        private Card m_Spawner;
		private PropertyProvider m_Definition;
		private PropertyProvider m_TurretDefinition;

		private UpgradeAttributeBlock m_UpgradeableFrigateAttrib;
		private UpgradeAttributeBlock m_UpgradeableTurretAttrib;
		private MainStatsBlock m_MainAttributes;
		private MainStatsBlock m_SpawnerAttributes;
		
        /// <summary>
        /// Per-view copy of the render image's material, created in Awake. RenderTurret changes its
        /// grayscale value.
        /// </summary>
        private Material m_SecondaryRenderMaterial;
        private CardRenderer m_SecondaryRenderer;

		/// <summary>
		/// Together with m_ReturnToDetailedView, this records where ContinueBtnClicked sends the
		/// player.
		/// </summary>
		private Card m_CardToShowWhenClose;
		private bool m_ReturnToDetailedView;
        #endregion

        #region members func

        void Awake()
        {
            // Copying the material means the grayscale change in RenderTurret affects only this
            // image and not every image that shares the original material.
            m_SecondaryRenderMaterial = (Material)Material.Instantiate(m_SecondaryRender.material);
			m_SecondaryRender.material = m_SecondaryRenderMaterial;
		}

		void DisableFrigatePrimaryStats()
        {
            // Hides all four slots first. RenderFrigateAttributes then turns one back on per main
            // stat, so unused slots stay hidden.
            for( int i = 0; i < 4; ++i )
            {
                m_MainStats[i].gameObject.SetActive(false);
            }
        }

        void DisableTurretStats()
        {
            // Same pattern for the three turret stat slots.
            for( int i = 0; i < 3; ++i )
            {
                m_SpawnerStats[i].gameObject.SetActive(false);
            }
        }

        public void ContinueBtnClicked()
        {
            AudioController.Play("soundbeep");
			MenuManager.instance.CameraArtifact();
            MenuManager.instance.CleanRenders();
            m_RewardFx.SetActive(false);
			// If the screen was opened from the detailed view, it returns to the card overview
			// with -1. Otherwise it reopens the detail view, using the card type read from the
			// card's database definition.
			if (m_ReturnToDetailedView)
				MenuManager.instance.ShowCardOverview(m_CardToShowWhenClose, -1);
			else
			{
				int type = DataManager.Instance.gameDatabase.GetCardDefinition(m_CardToShowWhenClose.id).GetProperty("type").intValue;
				MenuManager.instance.ShowCardDetailView(m_CardToShowWhenClose, type, false);
			}
        }

		void InitFilteredView(List<FrigateData> filteredFrigates)
		{
			// Every slot is hidden first, so slots beyond the list length stay hidden.
			for (int i = 0; i < m_FilteredSet.Length; ++i)
			{
				m_FilteredSet[i].gameObject.SetActive(false);
			}

			int toRender = filteredFrigates.Count;
			// A locked frigate's slot is turned on and then turned off again right away. It leaves
			// an empty gap at its index, and later frigates do not shift down to fill it.
			for (int i = 0; i < toRender; ++i)
			{
				m_FilteredSet[i].gameObject.SetActive(true);
				if (filteredFrigates[i].unlocked)
				{
					m_FilteredSet[i].Init(filteredFrigates[i], PlayerManager.Instance.playerLvl, PlayerType.Human, i, -1);
					m_FilteredSet[i].ToggleState(false);
				}
				else
				{
					m_FilteredSet[i].gameObject.SetActive(false);
				}
			}
		}
		#endregion

		#region interface


		public void InitPlayerLvlSelectionView(Card aCard, List<FrigateData> unlockedFrigates, bool fromDetailedView = true)
		{
			// The event logs the stored level value before the +1 that is applied for display.
			AnalyticsHelper.instance.LogEvent("PlayerLvlUpView", "PlayerLevelUp", "ReachedLvl_" + PlayerManager.Instance.playerLvl, PlayerManager.Instance.playerLvl);
			// The stored level is displayed plus one with two digits, for example a stored 4 shows
			// as "05".
			m_LblPlayerLvl.text = (PlayerManager.Instance.playerLvl + 1).ToString("00");
			m_ReturnToDetailedView = fromDetailedView;
			m_CardToShowWhenClose = aCard;

			// The first-time panel stays visible until ShowFrigateInfo swaps it for the detail
			// panel.
			m_InfoFirstTime.SetActive(true);
			m_InfoRestTime.SetActive(false);

			m_RewardFx.SetActive(true);
			
            InitFilteredView(unlockedFrigates);
        }

        /// <summary>
        /// The definition and both stat blocks must be loaded before RenderFrigateAttributes runs,
        /// because it reads m_Definition, m_MainAttributes and m_UpgradeableFrigateAttrib.
        /// </summary>
        public void ShowFrigateInfo(FrigateData frigate)
        {
            m_InfoFirstTime.SetActive(false);
            m_InfoRestTime.SetActive(true);

            m_Frigate = frigate;
			m_Definition = MenuManager.instance.GetFrigateDefinition(m_Frigate.frigateId);

            m_UpgradeableFrigateAttrib = DataManager.Instance.gameDatabase.GetUpgradesAttributesFromAFrigate(m_Frigate.frigateId);
			m_MainAttributes = DataManager.Instance.gameDatabase.GetMainAttributesFromAFrigate(m_Frigate.frigateId);

			//set mateiral to tint
			m_ContainerEnd.material = BattlePreviewManager.instance.GetRarityMaterial(m_Definition.rarity);

			// All three tinted images get the same rarity material as the container.
			m_Separator1.material = BattlePreviewManager.instance.GetRarityMaterial(m_Definition.rarity);
			m_Separator2.material = BattlePreviewManager.instance.GetRarityMaterial(m_Definition.rarity);

            RenderFrigateAttributes();
            RenderTurretInfo();
        }

        /// <summary>
        /// RenderTurret reads m_TurretDefinition, so RenderTurretInfo must set it first. Destroying
        /// the previous renderer keeps only one turret model alive when ShowFrigateInfo is called
        /// again.
        /// </summary>
        void RenderTurret()
        {
            if( m_SecondaryRenderer )
                Destroy(m_SecondaryRenderer.gameObject);
            RenderTexture rTexture = BattlePreviewManager.instance.GetSpawnerRender();

            m_SecondaryRender.texture = rTexture;
			m_SecondaryRenderer = (CardRenderer)CardRenderer.Instantiate(m_TurretDefinition.LoadDetailRender());

            // Each turret id gets its own x offset so models do not overlap. For example, id 3 is
            // placed at (60, 200, 200).
            m_SecondaryRenderer.transform.position = Vector3.right * 20f * m_TurretDefinition.id + new Vector3(0f, 200f, 200f);
            m_SecondaryRenderer.transform.parent = MenuManager.instance.renders.transform;
            m_SecondaryRenderer.UpdateRenderer(rTexture);

            // A grayscale value of 0 shows the render in full colour.
            m_SecondaryRenderMaterial.SetFloat("_GrayscaleAmount", 0f);
        }

        void RenderFrigateAttributes()
        {
			int attrSize = m_MainAttributes.mainStats.Count;
			DisableFrigatePrimaryStats();
			string stat;
			for ( int i = 0; i < attrSize; ++i )
			{
				m_MainStats[i].gameObject.SetActive(true);
				stat = m_MainAttributes.mainStats[i].property;
				// GetAttributeIndexOf returns -1 for a stat with no upgrade data. In that case
				// Init gets null and shows only the base value. Frigate stats pass false as the
				// last argument, and turret stats pass true.
				int upgradeAttrIdx = m_UpgradeableFrigateAttrib.GetAttributeIndexOf(stat);
				// Convert.ToSingle throws if the property value is not numeric.
				float propValue = System.Convert.ToSingle(m_Definition.GetProperty(stat).value);
				if (upgradeAttrIdx != -1)
				{
					m_MainStats[i].Init(m_UpgradeableFrigateAttrib.attributes[upgradeAttrIdx], stat, propValue, PlayerManager.Instance.playerLvl, false);
				}
				else
				{
					m_MainStats[i].Init(null, stat, propValue, PlayerManager.Instance.playerLvl, false);
				}
			}			
        }


		void RenderTurretAttributes()
		{
			int attrSize = m_SpawnerAttributes.mainStats.Count;
			DisableTurretStats();
			string stat;
			for (int i = 0; i < attrSize; ++i)
			{
				m_SpawnerStats[i].gameObject.SetActive(true);
				stat = m_SpawnerAttributes.mainStats[i].property;

				//check compound string
				int idx_op = CompoundStat(stat);
				// A name such as "damage/rate" splits at index 6 into "damage", "/" and "rate".
				// Each side is read separately from the turret definition.
				if (idx_op != -1)
				{
					//do compound work
					string attA = stat.Substring(0, idx_op);
					string op = stat.Substring(idx_op, 1);
					string attB = stat.Substring(idx_op + 1 , (stat.Length - (idx_op + 1)));
					int upgradeAttrIdxA = m_UpgradeableTurretAttrib.GetAttributeIndexOf(attA);
					int upgradeAttrIdxB = m_UpgradeableTurretAttrib.GetAttributeIndexOf(attB);
					float valueA = System.Convert.ToSingle(m_TurretDefinition.GetProperty(attA).value);
					float valueB = System.Convert.ToSingle(m_TurretDefinition.GetProperty(attB).value);
					// Only the first operand's upgrade attribute is passed. The second is passed
					// as null, and the operator goes along as a one-character string.
					m_SpawnerStats[i].InitCompoundStats(m_UpgradeableTurretAttrib.attributes[upgradeAttrIdxA], null, stat, valueA, valueB, PlayerManager.Instance.playerLvl, op, true);
				}
				else
				{
					int upgradeAttrIdx = m_UpgradeableTurretAttrib.GetAttributeIndexOf(stat);
					float propValue = System.Convert.ToSingle(m_TurretDefinition.GetProperty(stat).value);
					if (upgradeAttrIdx != -1)
					{
						m_SpawnerStats[i].Init(m_UpgradeableTurretAttrib.attributes[upgradeAttrIdx], stat, propValue, PlayerManager.Instance.playerLvl, true);
					}
					else
					{
						m_SpawnerStats[i].Init(null, stat, propValue, PlayerManager.Instance.playerLvl, true);
					}
				}
			}
		}

		/// <summary>
		/// Returns the index of the first '/', '*', '+' or '-' in the name, or -1. Any stat name
		/// that contains one of these characters is treated as compound.
		/// </summary>
		int CompoundStat(string statToCheck)
		{
			char[] opList = "/*+-".ToCharArray();
			return statToCheck.IndexOfAny(opList);
		}


		void RenderTurretInfo()
        {
            // A null layout shows the no-turret panel. Otherwise only the first turret in the
            // layout is shown.
            TurretSetLayout aTurretLayout = MenuManager.instance.GetTurretSetLayout(m_Frigate.turretLayoutId);

            if (aTurretLayout != null)
            {
                m_TurretDefinition = MenuManager.instance.GetTurretDefinition(aTurretLayout.turrets[0].turretId);
                
                m_UpgradeableTurretAttrib = DataManager.Instance.gameDatabase.GetUpgradesAttributesFromATurret(m_TurretDefinition.id);
				m_SpawnerAttributes = DataManager.Instance.gameDatabase.GetMainAttributesFromATurret(m_TurretDefinition.id);
                
                m_SpawnerInfo.SetActive(true);
                m_NoSpawnerInfo.SetActive(false);
                
                // RenderTurret and RenderTurretAttributes both depend on the definition and stat
                // blocks loaded just above.
                RenderTurret();
                RenderTurretAttributes();
            }
            else
            {
                Debug.Log("NO TURRETS");
                m_SpawnerInfo.SetActive(false);
                m_NoSpawnerInfo.SetActive(true);
                // The message is the frigate's localized name in upper case, followed by the
                // localized no-layout text.
                m_LblNoSpawnInfo.text = Language.Get("FRIGATE_" + m_Frigate.frigateId).ToUpper() + " " + Language.Get("NO_TURRET_LAYOUT");
            }
        }
		#endregion
	}
}
