/*
 * Drives a Unity UI panel that shows one card in detail: its name, rarity, level, description and
 * stat rows, plus a 3D preview drawn into a RenderTexture. When the card's definition names a
 * spawned card, the panel also shows a second preview and a second set of stats for that card.
 * Each of the three public Init methods loads the card's definition and stat blocks from
 * MenuManager and DataManager into fields, tints parts of the panel with the rarity material, and
 * then runs the Render methods in a fixed order. RenderSpawnerInfo must run before
 * RenderSecondayAttributes, because it fills the spawner fields that method reads. The Init method
 * used sets two flags that decide where CloseBtnClicked returns. UpgradeBtnClicked checks units
 * and coins, raises the levels, saves, grants player XP and calls RefreshView, which redraws most
 * of the panel but leaves the name, the tint and the main preview as they are.
 */
using UnityEngine;
using System;
using System.Collections;
using UnityEngine.UI;
using Game;
using Utils = Game.Utils;
using Metrics;
using System.Collections.Generic;


namespace Interface{
    /// <summary>
    /// Holds the card on display in m_Card, along with everything derived from it, so every Render
    /// method assumes an Init method has already filled m_Definition and the attribute blocks.
    /// </summary>
    public class DetailedFieldCardOverview : MonoBehaviour {
        [SerializeField]
        Text m_LblCardName;
        [SerializeField]
        Text m_LblCarRarity;
        [SerializeField]
        Text m_LblCardDescription;
        [SerializeField]
        Text m_LblCardSubtitle;
        /// <summary>
        /// Filled only when the card spawns nothing, with the card's title followed by the
        /// NO_SPAWN_INFO text.
        /// </summary>
        [SerializeField]
        Text m_LblNoSpawnInfo;
        /// <summary>
        /// Shows the credit cost of the next level up, not the card's play cost; the play cost goes
        /// to m_CostStat.
        /// </summary>
        [SerializeField]
        Text m_LblElixirCost;
        /// <summary>
        /// Shows the player XP granted for reaching the next card level, looked up with level + 1.
        /// </summary>
        [SerializeField]
        Text m_LblXpReward;
        [SerializeField]
        Text m_LblSecondaryName;

        /// <summary>
        /// Sprite chosen through GetRenderTextureIndex from the card's type property.
        /// </summary>
        [SerializeField]
        Image m_CardMorphologyIcon;

        /// <summary>
        /// Displays the main preview RenderTexture; Awake replaces its material with a private
        /// copy.
        /// </summary>
        [SerializeField]
        RawImage m_MainRender;
        [SerializeField]
        RawImage m_SecondaryRender;


        /// <summary>
        /// After RenderSpawnerInfo exactly one of these two is active: the spawner section when the
        /// definition has spawner_entity_id or event_spawn_id, otherwise the no-spawner notice.
        /// </summary>
        [SerializeField]
        GameObject m_SpawnerInfo;
        [SerializeField]
        GameObject m_NoSpawnerInfo;

        /// <summary>
        /// Covers the upgrade control when the upgrade can't be paid for or the card lacks units;
        /// InitCardDetailedWithoutUpgradeInfo always shows it.
        /// </summary>
        [SerializeField]
        GameObject m_ElixirMask;

        /// <summary>
        /// Header and container for the secondary stat rows; they are shown only when the card's
        /// own secondary block has at least one stat.
        /// </summary>
        [SerializeField]
        GameObject m_StatsHeader;
        [SerializeField]
        GameObject m_StatsContainer;
        /// <summary>
        /// XP reward display and upgrade button; both are shown only for an unlocked card below its
        /// rarity's max level, except in InitCardDetailedWithoutUpgradeInfo, which hides both.
        /// </summary>
        [SerializeField]
        GameObject m_UpgradeXp;
        [SerializeField]
        GameObject m_UpgradeBtn;

        /// <summary>
        /// Each Init method gives all five of these images the same rarity material from
        /// BattlePreviewManager.
        /// </summary>
        [Header("Object to tint")]
        [SerializeField]
        Image m_ContainerEnd;
        [SerializeField]
        Image m_Separator1;
        [SerializeField]
        Image m_Separator2;
        [SerializeField]
        Image m_RarityBox;
        [SerializeField]
        Image m_TypeBox;




        /// <summary>
        /// Needs at least four entries, since DisablePrimaryStats indexes slots 0 to 3. It also
        /// needs at least as many entries as the card's main stat count, which
        /// RenderStatsAttributes does not cap.
        /// </summary>
        [Header("Main stats")]
        [SerializeField]
        private StatDetailView[] m_MainStats;

        [Header("Cost stat")]
        [SerializeField]
        private StatDetailView m_CostStat;
        
        /// <summary>
        /// Needs at least three entries; RenderSpawnerAttributes shows no more than three spawner
        /// stats.
        /// </summary>
        [Header("Spawner stats")]
        [SerializeField]
        private StatDetailView[] m_SpawnerStats;
        
        /// <summary>
        /// Holds the card's own secondary stats first and the spawner's secondary stats after them,
        /// so its length must cover both counts together.
        /// </summary>
        [Header("Secondary stats")]
        [SerializeField]
        private StatReducedView[] m_SecondaryStats;

        /// <summary>
        /// Shown or hidden by SetArrowVisibility; two of the Init methods hide them again
        /// afterwards.
        /// </summary>
        [Header("Arrows")]
        [SerializeField]
        GameObject m_LeftArrow;
        [SerializeField]
        GameObject m_RightArrow;


        /// <summary>
        /// m_Card is the card on display. m_Spawner is a separate card object that
        /// RenderSpawnerInfo builds from the id the definition names; when the current card spawns
        /// nothing it is left unchanged.
        /// </summary>
        private Data.Card m_Card;
        private Data.Card m_Spawner;

        /// <summary>
        /// Definitions read through GetProperty; m_SpawnerDefinition is set only when a spawner
        /// exists.
        /// </summary>
        private Data.PropertyProvider m_Definition;
        private Data.PropertyProvider m_SpawnerDefinition;

        /// <summary>
        /// Per-attribute upgrade data, searched with GetAttributeIndexOf. When that returns -1 the
        /// stat views receive null instead of an upgrade attribute.
        /// </summary>
        private Data.UpgradeAttributeBlock m_UpgradeableMain;
        private Data.UpgradeAttributeBlock m_UpgradeableSecondary;

        /// <summary>
        /// Lists of property names to show: the main and secondary blocks for the card, and the
        /// same pair for its spawner.
        /// </summary>
        private Data.MainStatsBlock m_MainAttributes;
        private Data.MainStatsBlock m_SpawnerAttributes;
        private Data.MainStatsBlock m_MainAdditionalAttrib;
        private Data.MainStatsBlock m_SpawnerAdditionalAttrib;


        /// <summary>
        /// Private copies of the two RawImage materials, made in Awake so the grayscale float set
        /// on them affects only this panel.
        /// </summary>
        private Material m_MainRenderMaterial;
        private Material m_SecondaryRenderMaterial;

        /// <summary>
        /// Preview objects instantiated from the definitions' detail render prefabs; an existing
        /// one is destroyed before its replacement is created.
        /// </summary>
        private CardRenderer m_MainRenderer;
        private CardRenderer m_SecondaryRenderer;

        /// <summary>
        /// Credit cost of the next level. The Init methods and RefreshView cache it, and
        /// DetermineUpgradeMask and UpgradeBtnClicked read it.
        /// </summary>
        private int m_UpgradeCost;

        /// <summary>
        /// Position given by the caller and handed back to MenuManager by the arrow handlers; it is
        /// -1 when the caller omits it.
        /// </summary>
        private int m_UnlockedPosIndex;

        /// <summary>
        /// Set by the Init methods and read only by CloseBtnClicked; no Init method sets both to
        /// true.
        /// </summary>
        private bool m_ReturnToArenaPreview;
        private bool m_ReturnToBuyPopUp;


        /// <summary>
        /// Copies each material so that SetFloat on _GrayscaleAmount changes only this panel's
        /// images, not a material shared with other UI.
        /// </summary>
        void Awake()
        {
            m_MainRenderMaterial = Instantiate(m_MainRender.material);
            m_MainRender.material = m_MainRenderMaterial;

            m_SecondaryRenderMaterial = Instantiate(m_SecondaryRender.material);
            m_SecondaryRender.material = m_SecondaryRenderMaterial;
        }

        /// <summary>
        /// Hides every secondary slot so that rows left from an earlier card with more stats don't
        /// stay visible.
        /// </summary>
        void DisableSecondaryStats()
        {
            for (int i = 0; i < m_SecondaryStats.Length; ++i)
            {
                m_SecondaryStats[i].gameObject.SetActive(false);
            }
        }

        void SetArrowVisibility()
        {
            // Arrows appear only when the filtered card list holds at least two cards and this
            // card is unlocked; a null list or a single card hides both.
            if (Game.DataManager.Instance.filteredCards == null || Game.DataManager.Instance.filteredCards.Count <= 1 || !m_Card.unlocked)
            {
                m_LeftArrow.SetActive(false);
                m_RightArrow.SetActive(false);
            }
            else
            {
                m_LeftArrow.SetActive(true);
                m_RightArrow.SetActive(true);
            }
        }

        #region InitializeViews
        /// <summary>
        /// Entry point for the collection view. Both return flags are false, so closing goes back
        /// to the collection, and the arrows follow SetArrowVisibility.
        /// </summary>
        public void InitCardSelectionView(Data.Card card, int unlockedPos = -1)
        {
            m_Card = card;
            m_UnlockedPosIndex = unlockedPos;
            m_ReturnToArenaPreview = false;
            m_ReturnToBuyPopUp = false;

            // The definition must be fetched first, because every Render call below reads
            // m_Definition.
            m_Definition = MenuManager.instance.GetCardDefinition(m_Card.id);

            m_UpgradeableMain = Game.DataManager.Instance.gameDatabase.GetUpgradesAttributesFromACard(m_Card.id);
            m_MainAttributes = Game.DataManager.Instance.gameDatabase.GetMainAttributesFromACard(m_Card.id);
            m_MainAdditionalAttrib = Game.DataManager.Instance.gameDatabase.GetSecondaryAttributesFromACard(m_Card.id);

            // The secondary header and container depend only on the card's own secondary stats;
            // the spawner's secondary stats are not counted here.
            if (m_MainAdditionalAttrib.mainStats.Count > 0)
            {
                m_StatsHeader.SetActive(true);
                m_StatsContainer.SetActive(true);
            }
            else
            {
                m_StatsHeader.SetActive(false);
                m_StatsContainer.SetActive(false);
            }

            //card level VS credits cost
            m_UpgradeCost = Game.DataManager.Instance.gameDatabase.GetCreditsCostForLvlUp(m_Definition.rarity,m_Card.level);
            m_LblElixirCost.text = m_UpgradeCost.ToString();
            
            //card level VS xp gained
            m_LblXpReward.text = Game.DataManager.Instance.gameDatabase.GetXpGainedForLvl(m_Card.definition.rarity, m_Card.level + 1).ToString();
            DetermineVisibilityXpInfo();

            // All five tinted parts get the rarity material that the definition's rarity selects.
            m_ContainerEnd.material = BattlePreviewManager.instance.GetRarityMaterial(m_Definition.rarity);
            m_Separator1.material = BattlePreviewManager.instance.GetRarityMaterial(m_Definition.rarity);
            m_Separator2.material = BattlePreviewManager.instance.GetRarityMaterial(m_Definition.rarity);
            m_RarityBox.material = BattlePreviewManager.instance.GetRarityMaterial(m_Definition.rarity);
            m_TypeBox.material = BattlePreviewManager.instance.GetRarityMaterial(m_Definition.rarity);

            // Order matters here. DetermineUpgradeMask reads the m_UpgradeCost set above, and
            // RenderSpawnerInfo must run before RenderSecondayAttributes, which reads m_Spawner,
            // m_SpawnerDefinition and m_SpawnerAdditionalAttrib.
            RenderCardName();
            DetermineUpgradeMask();
            RenderCardDescription();
            RenderMorphologyAndTypeInfo();
            RenderMainTroop();
            RenderStatsAttributes();
            RenderCostStat();
            RenderSpawnerInfo();
            RenderSecondayAttributes();
            SetArrowVisibility();
        }

        /// <summary>
        /// Same setup as InitCardSelectionView, except that closing returns to the buy-card popup
        /// and both arrows end hidden.
        /// </summary>
        public void InitCardDetailedViewWithoutArrows(Data.Card card, int unlockedPos=-1)
        {
            m_Card = card;
            m_UnlockedPosIndex = unlockedPos;
            m_ReturnToArenaPreview = false;
            m_ReturnToBuyPopUp = true;

            m_Definition = MenuManager.instance.GetCardDefinition(m_Card.id);

            m_UpgradeableMain = Game.DataManager.Instance.gameDatabase.GetUpgradesAttributesFromACard(m_Card.id);
            m_MainAttributes = Game.DataManager.Instance.gameDatabase.GetMainAttributesFromACard(m_Card.id);
            m_MainAdditionalAttrib = Game.DataManager.Instance.gameDatabase.GetSecondaryAttributesFromACard(m_Card.id);

            if (m_MainAdditionalAttrib.mainStats.Count > 0)
            {
                m_StatsHeader.SetActive(true);
                m_StatsContainer.SetActive(true);
            }
            else
            {
                m_StatsHeader.SetActive(false);
                m_StatsContainer.SetActive(false);
            }

            //card level VS credits cost
            m_UpgradeCost = Game.DataManager.Instance.gameDatabase.GetCreditsCostForLvlUp(m_Definition.rarity, m_Card.level);
            m_LblElixirCost.text = m_UpgradeCost.ToString();

            //card level VS xp gained
            m_LblXpReward.text = Game.DataManager.Instance.gameDatabase.GetXpGainedForLvl(m_Card.definition.rarity, m_Card.level + 1).ToString();
            DetermineVisibilityXpInfo();

            m_ContainerEnd.material = BattlePreviewManager.instance.GetRarityMaterial(m_Definition.rarity);
            m_Separator1.material = BattlePreviewManager.instance.GetRarityMaterial(m_Definition.rarity);
            m_Separator2.material = BattlePreviewManager.instance.GetRarityMaterial(m_Definition.rarity);
            m_RarityBox.material = BattlePreviewManager.instance.GetRarityMaterial(m_Definition.rarity);
            m_TypeBox.material = BattlePreviewManager.instance.GetRarityMaterial(m_Definition.rarity);

            RenderCardName();
            DetermineUpgradeMask();
            RenderCardDescription();
            RenderMorphologyAndTypeInfo();
            RenderMainTroop();
            RenderStatsAttributes();
            RenderCostStat();
            RenderSpawnerInfo();
            RenderSecondayAttributes();
            SetArrowVisibility();
            // Overrides whatever SetArrowVisibility just decided.
            m_LeftArrow.SetActive(false);
            m_RightArrow.SetActive(false);
        }

        /// <summary>
        /// Variant for the arena preview. It skips the upgrade mask check and the XP visibility
        /// logic: the upgrade XP and button are hidden, the mask is shown, the arrows are hidden
        /// and closing returns to the arena preview.
        /// </summary>
        public void InitCardDetailedWithoutUpgradeInfo(Data.Card card, int unlockedPos = -1)
        {
            m_Card = card;
            m_UnlockedPosIndex = unlockedPos;
            m_ReturnToArenaPreview = true;
            m_ReturnToBuyPopUp = false;

            m_Definition = MenuManager.instance.GetCardDefinition(m_Card.id);

            m_UpgradeableMain = Game.DataManager.Instance.gameDatabase.GetUpgradesAttributesFromACard(m_Card.id);
            m_MainAttributes = Game.DataManager.Instance.gameDatabase.GetMainAttributesFromACard(m_Card.id);
            m_MainAdditionalAttrib = Game.DataManager.Instance.gameDatabase.GetSecondaryAttributesFromACard(m_Card.id);

            if (m_MainAdditionalAttrib.mainStats.Count > 0)
            {
                m_StatsHeader.SetActive(true);
                m_StatsContainer.SetActive(true);
            }
            else
            {
                m_StatsHeader.SetActive(false);
                m_StatsContainer.SetActive(false);
            }

            //card level VS credits cost
            m_UpgradeCost = Game.DataManager.Instance.gameDatabase.GetCreditsCostForLvlUp(m_Definition.rarity, m_Card.level);
            m_LblElixirCost.text = m_UpgradeCost.ToString();

            //card level VS xp gained
            m_LblXpReward.text = Game.DataManager.Instance.gameDatabase.GetXpGainedForLvl(m_Card.definition.rarity, m_Card.level + 1).ToString();
            m_UpgradeXp.SetActive(false);
            m_UpgradeBtn.SetActive(false);
            m_ElixirMask.SetActive(true);

            m_ContainerEnd.material = BattlePreviewManager.instance.GetRarityMaterial(m_Definition.rarity);
            m_Separator1.material = BattlePreviewManager.instance.GetRarityMaterial(m_Definition.rarity);
            m_Separator2.material = BattlePreviewManager.instance.GetRarityMaterial(m_Definition.rarity);
            m_RarityBox.material = BattlePreviewManager.instance.GetRarityMaterial(m_Definition.rarity);
            m_TypeBox.material = BattlePreviewManager.instance.GetRarityMaterial(m_Definition.rarity);

            RenderCardName();
            RenderCardDescription();
            RenderMorphologyAndTypeInfo();
            RenderMainTroop();
            RenderStatsAttributes();
            RenderCostStat();
            RenderSpawnerInfo();
            RenderSecondayAttributes();
            m_LeftArrow.SetActive(false);
            m_RightArrow.SetActive(false);
        }

        //cost stat
        void RenderCostStat()
        {
            // The cost row appears only when the definition has a cost property. Its label key
            // prefers a card-specific entry: for card id 7 it uses "c7_cost" when Language has
            // that key, and plain "cost" otherwise. The max-level flag passed here is always
            // false, unlike for the main stat rows.
            if (m_Definition.GetProperty("cost") != null)
            {
                m_CostStat.gameObject.SetActive(true);
                string attributeToRender = "cost";
                string attributeName;

                if (Language.ContainsKey("c" + m_Card.id + "_" + attributeToRender))
                {
                    attributeName = "c" + m_Card.id + "_" + attributeToRender;
                }
                else
                {
                    attributeName = attributeToRender;
                }

                float statValue;
                // -1 means cost has no upgrade entry, so the view receives null instead of an
                // upgrade attribute.
                int value = m_UpgradeableMain.GetAttributeIndexOf(attributeToRender);

                statValue = Convert.ToSingle(m_Definition.GetProperty(attributeToRender).value);

                if (value != -1)
                {
                    m_CostStat.Init(m_UpgradeableMain.attributes[value], attributeName, statValue, m_Card.level, false);
                }
                else
                {
                    m_CostStat.Init(null, attributeName, statValue, m_Card.level, false);
                }

            }
            else
            {
                m_CostStat.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Shows the upgrade XP and button only for an unlocked card whose level differs from its
        /// rarity's max level; locked cards and max-level cards hide both.
        /// </summary>
        private void DetermineVisibilityXpInfo()
        {
            if (m_Card.unlocked)
            {
                if (m_Card.level == Game.DataManager.Instance.gameDatabase.GetMaxCardLvl(m_Definition.rarity))
                {
                    m_UpgradeXp.SetActive(false);
                    m_UpgradeBtn.SetActive(false);
                }
                else
                {
                    m_UpgradeBtn.SetActive(true);
                    m_UpgradeXp.SetActive(true);
                }
            }
            else
            {
                m_UpgradeXp.SetActive(false);
                m_UpgradeBtn.SetActive(false);
            }
        }

        /// <summary>
        /// Redraws everything that depends on m_Card's level after it changes: cost, XP reward,
        /// button visibility, mask and all stat sections. RenderSpawnerInfo runs again, which
        /// builds a new m_Spawner object and a new spawner preview.
        /// </summary>
        void RefreshView(Data.Card card)
        {
            m_UpgradeCost = Game.DataManager.Instance.gameDatabase.GetCreditsCostForLvlUp(m_Definition.rarity, m_Card.level);
            m_LblElixirCost.text = m_UpgradeCost.ToString();

            m_LblXpReward.text = Game.DataManager.Instance.gameDatabase.GetXpGainedForLvl(m_Card.definition.rarity, m_Card.level + 1).ToString();
            DetermineVisibilityXpInfo();

            DetermineUpgradeMask();
            RenderCardDescription();
            RenderMorphologyAndTypeInfo();
            RenderStatsAttributes();
            RenderCostStat();
            RenderSpawnerInfo();
            RenderSecondayAttributes();
        }

        public int GetCardId()
        {
            return m_Card.id;
        }

        /// <summary>
        /// Fixed count of four, so m_MainStats must have at least that many slots.
        /// </summary>
        void DisablePrimaryStats()
        {
            for (int i = 0; i < 4; ++i)
            {
                m_MainStats[i].gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Fixed count of three, the same as the cap in RenderSpawnerAttributes.
        /// </summary>
        void DisableSpawnerStats()
        {
            for (int i = 0; i < 3; ++i)
            {
                m_SpawnerStats[i].gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Hides the main stat slots, then fills one slot per property in m_MainAttributes in list
        /// order. A name containing an operator becomes a compound row built from two properties;
        /// any other name becomes a single row.
        /// </summary>
        void RenderStatsAttributes()
        {
            int attributesActive = m_MainAttributes.mainStats.Count;
            string attributeToRender;
            string attributeName;

            DisablePrimaryStats();
            int value;
            float statValue;
            // True for locked cards as well as max-level ones, so the views receive true for every
            // locked card.
            bool isMaxLvl = (!m_Card.unlocked || m_Card.level == Game.DataManager.Instance.gameDatabase.GetMaxCardLvl(m_Definition.rarity));
            for (int i = 0; i < attributesActive; ++i)
            {
                m_MainStats[i].gameObject.SetActive(true);
                attributeToRender = m_MainAttributes.mainStats[i].property;

                // Prefers a card-specific label key such as "c7_health" for card 7, and falls back
                // to the bare property name.
                if (Language.ContainsKey("c"+ m_Card.id+ "_" + attributeToRender))
                {
                    attributeName = "c" + m_Card.id + "_" + attributeToRender;
                }
                else
                {
                    attributeName = attributeToRender;
                }

                // Example: "damage/rate" gives index 6, so attribute1 is "damage", the operator is
                // "/" and attribute2 is "rate". Both halves are read with GetProperty(...).value,
                // so each must exist as a property of the definition.
                int operatorCharOrder = CompoundStat(attributeToRender);
                if (operatorCharOrder != -1)
                {
                    string attribute1 = attributeToRender.Substring(0, operatorCharOrder);
                    string attOperator = attributeToRender.Substring(operatorCharOrder, 1);
                    string attribute2 = attributeToRender.Substring(operatorCharOrder + 1, (attributeToRender.Length - (operatorCharOrder + 1)));

                    int upgradeableAtt1 = m_UpgradeableMain.GetAttributeIndexOf(attribute1);
                    int upgradeableAtt2 = m_UpgradeableMain.GetAttributeIndexOf(attribute2);

                    Data.UpgradeAttribute upAtt1 = upgradeableAtt1 != -1 ? m_UpgradeableMain.attributes[upgradeableAtt1] : null;
                    Data.UpgradeAttribute upAtt2 = upgradeableAtt2 != -1 ? m_UpgradeableMain.attributes[upgradeableAtt2] : null;
                    
                    float statValue1 = Convert.ToSingle(m_Definition.GetProperty(attribute1).value);
                    float statValue2 = Convert.ToSingle(m_Definition.GetProperty(attribute2).value);

                    // Compound rows get the raw property name as their label, not the c<id>_ key
                    // chosen above.
                    m_MainStats[i].InitCompoundStats(upAtt1, upAtt2, attributeToRender, statValue1, statValue2, m_Card.level, attOperator, isMaxLvl);
                    continue;
                }

                value = m_UpgradeableMain.GetAttributeIndexOf(attributeToRender);

                // Precondition: each listed property exists in the definition. Its value is
                // converted to float whatever type it is stored as.
                statValue = Convert.ToSingle(m_Definition.GetProperty(attributeToRender).value);

                if (value != -1)
                {
                    m_MainStats[i].Init(m_UpgradeableMain.attributes[value], attributeName, statValue, m_Card.level, isMaxLvl);
                }
                else
                {
                    m_MainStats[i].Init(null, attributeName, statValue, m_Card.level ,isMaxLvl);
                }
            }
        }

        /// <summary>
        /// Returns the position of the first of / * + - in the name, or -1 when none appears. Any
        /// property name containing one of these characters is treated as compound and split at
        /// that position.
        /// </summary>
        private int CompoundStat(string statToCheck)
        {
            char[] operators = "/*+-".ToCharArray();
            int order = statToCheck.IndexOfAny(operators);
            return order;
        }

        /// <summary>
        /// Fills the secondary slots with the card's own secondary stats first and then, if the
        /// card spawns something, the spawner's secondary stats in the slots that follow. A flag
        /// passed to each row alternates between true and false across both groups, and spawner
        /// rows carry the spawner's title as their header.
        /// </summary>
        void RenderSecondayAttributes()
        {
            //disable all slots
            DisableSecondaryStats();
            string attributeToRender;
            string attributeName;
            int attributesActive = m_MainAdditionalAttrib.mainStats.Count;
            int value;
            float statValue;
            // Empty for the card's own rows; it is set to the spawner title before the spawner
            // rows are filled.
            string containerHeader = string.Empty;
            // Tracks the index of the last row filled so that the alternating flag continues into
            // the spawner rows.
            int counter = 0;
            for (int i = 0; i < attributesActive; ++i)
            {
                m_SecondaryStats[i].gameObject.SetActive(true);
                attributeToRender = m_MainAdditionalAttrib.mainStats[i].property;

                if (Language.ContainsKey("c" + m_Card.id + "_" + attributeToRender))
                {
                    attributeName = "c" + m_Card.id + "_" + attributeToRender;
                }
                else
                {
                    attributeName = attributeToRender;
                }

                int operatorCharOrder = CompoundStat(attributeToRender);
                if (operatorCharOrder != -1)
                {
                    string attribute1 = attributeToRender.Substring(0, operatorCharOrder);
                    string attOperator = attributeToRender.Substring(operatorCharOrder, 1);
                    string attribute2 = attributeToRender.Substring(operatorCharOrder + 1, (attributeToRender.Length - (operatorCharOrder + 1)));

                    int upgradeableAtt1 = m_UpgradeableMain.GetAttributeIndexOf(attribute1);
                    int upgradeableAtt2 = m_UpgradeableMain.GetAttributeIndexOf(attribute2);

                    Data.UpgradeAttribute upAtt1 = upgradeableAtt1 != -1 ? m_UpgradeableMain.attributes[upgradeableAtt1] : null;
                    Data.UpgradeAttribute upAtt2 = upgradeableAtt2 != -1 ? m_UpgradeableMain.attributes[upgradeableAtt2] : null;

                    float statValue1 = Convert.ToSingle(m_Definition.GetProperty(attribute1).value);
                    float statValue2 = Convert.ToSingle(m_Definition.GetProperty(attribute2).value);

                    // (i % 2 == 0) alternates the flag row by row: true for slots 0, 2 and 4,
                    // false for 1 and 3.
                    m_SecondaryStats[i].InitCompoundStats(upAtt1, upAtt2, attributeToRender, statValue1, statValue2, m_Card.level, attOperator, (i%2==0), containerHeader, attributeToRender);
                    counter = i;
                    continue;
                }

                value = m_UpgradeableMain.GetAttributeIndexOf(attributeToRender);

                statValue = Convert.ToSingle(m_Definition.GetProperty(attributeToRender).value);

                if (value != -1)
                {
                    m_SecondaryStats[i].InitStatReducedView(m_UpgradeableMain.attributes[value], attributeName, statValue, m_Card.level, (i % 2 == 0), containerHeader, attributeToRender, Game.DataManager.Instance.gameDatabase.GetMaxCardLvl(m_Definition.rarity));
                }
                else
                {
                    m_SecondaryStats[i].InitStatReducedView(null, attributeName, statValue, m_Card.level, (i % 2 == 0), containerHeader, attributeToRender, Game.DataManager.Instance.gameDatabase.GetMaxCardLvl(m_Definition.rarity));
                }

                counter = i;
                
            }

            // counter now holds the next row number. With three own rows it goes from 2 to 3, so
            // the first spawner row gets false and the alternation continues. With no own rows it
            // becomes 1, so the first spawner row also gets false.
            counter += 1;

            // Spawner rows are added only when the definition names a spawned card, and they use
            // the fields RenderSpawnerInfo filled.
            if (m_Definition.GetProperty("spawner_entity_id") != null || m_Definition.GetProperty("event_spawn_id") != null)
            {
                int spawnerAddAttrib = m_SpawnerAdditionalAttrib.mainStats.Count;
                // The spawner's title in upper case followed by ": " is passed as the header of
                // each spawner row.
                containerHeader = Language.Get("CARD_TITLE_"+m_Spawner.id).ToUpper() + ": ";
                // Spawner rows take the slots right after the card's own rows: with 3 own stats
                // and 2 spawner stats they use slots 3 and 4.
                for (int i = attributesActive; i < attributesActive + spawnerAddAttrib; ++i)
                {
                    m_SecondaryStats[i].gameObject.SetActive(true);
                    attributeToRender = m_SpawnerAdditionalAttrib.mainStats[i - attributesActive].property;

                    // Upgrade lookups use the spawner's block, but the level passed is
                    // m_Card.level and the max level comes from the main card's rarity.
                    value = m_UpgradeableSecondary.GetAttributeIndexOf(attributeToRender);

                    // A listed spawner stat that is missing from the spawner definition hides its
                    // slot and does not advance counter, so the next row shown keeps the
                    // alternation.
                    if (m_SpawnerDefinition.GetProperty(attributeToRender) != null)
                    {
                        statValue = Convert.ToSingle(m_SpawnerDefinition.GetProperty(attributeToRender).value);

                        if (value != -1)
                        {
                            // The label is the raw property name; no c<id>_ lookup is done for
                            // spawner secondary rows.
                            m_SecondaryStats[i].InitStatReducedView(m_UpgradeableSecondary.attributes[value], attributeToRender, statValue, m_Card.level, (counter % 2 == 0), containerHeader, attributeToRender, Game.DataManager.Instance.gameDatabase.GetMaxCardLvl(m_Definition.rarity));
                        }
                        else
                        {
                            m_SecondaryStats[i].InitStatReducedView(null, attributeToRender, statValue, m_Card.level, (counter % 2 == 0), containerHeader, attributeToRender, Game.DataManager.Instance.gameDatabase.GetMaxCardLvl(m_Definition.rarity));
                        }
                        counter += 1;
                    }
                    else
                    {
                        m_SecondaryStats[i].gameObject.SetActive(false);
                    }
                }
            }
            
        }

        /// <summary>
        /// Same steps as RenderStatsAttributes, applied to the spawned card's definition and
        /// upgrade block, but capped at three rows: with five spawner stats only the first three
        /// show. The level and the max-level flag come from the main card.
        /// </summary>
        void RenderSpawnerAttributes()
        {
            int attributesActive = m_SpawnerAttributes.mainStats.Count;

            string attributeToRender;
            string attributeName;

            DisableSpawnerStats();
            int value;
            float statValue;

            int maxAttributes = attributesActive > 3 ? 3 : attributesActive;

            bool isMaxLvl = (!m_Card.unlocked || m_Card.level == Game.DataManager.Instance.gameDatabase.GetMaxCardLvl(m_Definition.rarity));

            for (int i = 0; i < maxAttributes; ++i)
            {
                m_SpawnerStats[i].gameObject.SetActive(true);
                attributeToRender = m_SpawnerAttributes.mainStats[i].property;

                // The label key uses the spawner's id, so spawner id 12 tries "c12_" followed by
                // the property name.
                if (Language.ContainsKey("c" + m_Spawner.id + "_" + attributeToRender))
                {
                    attributeName = "c" + m_Spawner.id + "_" + attributeToRender;
                }
                else
                {
                    attributeName = attributeToRender;
                }
                
                int operatorCharOrder = CompoundStat(attributeToRender);
                if (operatorCharOrder != -1)
                {
                    string attribute1 = attributeToRender.Substring(0, operatorCharOrder);
                    string attOperator = attributeToRender.Substring(operatorCharOrder, 1);
                    string attribute2 = attributeToRender.Substring(operatorCharOrder + 1, (attributeToRender.Length - (operatorCharOrder + 1)));

                    int upgradeableAtt1 = m_UpgradeableSecondary.GetAttributeIndexOf(attribute1);
                    int upgradeableAtt2 = m_UpgradeableSecondary.GetAttributeIndexOf(attribute2);

                    Data.UpgradeAttribute upAtt1 = upgradeableAtt1 != -1 ? m_UpgradeableSecondary.attributes[upgradeableAtt1] : null;
                    Data.UpgradeAttribute upAtt2 = upgradeableAtt2 != -1 ? m_UpgradeableSecondary.attributes[upgradeableAtt2] : null;

                    float statValue1 = Convert.ToSingle(m_SpawnerDefinition.GetProperty(attribute1).value);
                    float statValue2 = Convert.ToSingle(m_SpawnerDefinition.GetProperty(attribute2).value);

                    m_SpawnerStats[i].InitCompoundStats(upAtt1, upAtt2, attributeToRender, statValue1, statValue2, m_Card.level, attOperator, isMaxLvl);
                    continue;
                }

                value = m_UpgradeableSecondary.GetAttributeIndexOf(attributeToRender);
                
                statValue = Convert.ToSingle(m_SpawnerDefinition.GetProperty(attributeToRender).value);

                if (value != -1)
                {
                    m_SpawnerStats[i].Init(m_UpgradeableSecondary.attributes[value], attributeName, statValue, m_Card.level , isMaxLvl);
                }
                else
                {
                    m_SpawnerStats[i].Init(null, attributeName, statValue, m_Card.level, isMaxLvl);
                }
            }
        }

        /// <summary>
        /// Replaces the main preview. The old renderer gets PrepareForDestruction and is destroyed,
        /// then a new one is instantiated from the definition's prefab and given the RenderTexture
        /// from BattlePreviewManager.
        /// </summary>
        void RenderMainTroop()
        {
            if (m_MainRenderer)
            {
                m_MainRenderer.PrepareForDestruction();
                Destroy(m_MainRenderer.gameObject);
            }

            RenderTexture texture = BattlePreviewManager.instance.GetDetailRender();

            m_MainRender.texture = texture;
            
            m_MainRenderer = Instantiate(m_Definition.LoadDetailRender());
            // Places the preview 20 units per card id along x at z 200; card id 3 lands at (60, 0,
            // 200). Assigning transform.parent afterwards keeps this world position.
            m_MainRenderer.transform.position = Vector3.right * 20 * m_Card.id + new Vector3(0, 0, 200);
            m_MainRenderer.transform.parent = MenuManager.instance.renders.transform;
            
            m_MainRenderer.UpdateRenderer(texture);

            // Resets grayscale to 0 on the private material copy.
            m_MainRenderMaterial.SetFloat("_GrayscaleAmount", 0);
        }

        /// <summary>
        /// Pointer handlers for the previews: a press calls ChangeMode(true) and a release calls
        /// ChangeMode(false) on the renderer that main selects. The spawner renderer exists only
        /// after a spawner preview has been built.
        /// </summary>
        public void OnRenderDown(bool main)
        {
            if(main)
            {
                m_MainRenderer.ChangeMode(true);
            }
            else
            {
                m_SecondaryRenderer.ChangeMode(true);
            }
        }
        public void OnRenderUp(bool main)
        {
            if (main)
            {
                m_MainRenderer.ChangeMode(false);
            }
            else
            {
                m_SecondaryRenderer.ChangeMode(false);
            }
        }

        /// <summary>
        /// Same steps as RenderMainTroop for the spawned card, using the spawner RenderTexture and
        /// the spawner's id for its position. It is called only from RenderSpawnerInfo, after
        /// m_Spawner and m_SpawnerDefinition are set.
        /// </summary>
        void RenderSpawnerTroop()
        {
            if (m_SecondaryRenderer)
            {
                Destroy(m_SecondaryRenderer.gameObject);
            }

            RenderTexture texture = BattlePreviewManager.instance.GetSpawnerRender();

            m_SecondaryRender.texture = texture;

            m_SecondaryRenderer = Instantiate(m_SpawnerDefinition.LoadDetailRender());
            m_SecondaryRenderer.transform.position = Vector3.right * 20 * m_Spawner.id + new Vector3(0, 0, 200);
            m_SecondaryRenderer.transform.parent = MenuManager.instance.renders.transform;
            
            m_SecondaryRenderer.UpdateRenderer(texture);

            m_SecondaryRenderMaterial.SetFloat("_GrayscaleAmount", 0);
        }

        void RenderSpawnerInfo()
        {
            if (m_Definition.GetProperty("spawner_entity_id") != null || m_Definition.GetProperty("event_spawn_id") != null) //si spawnea algo
            {
                m_SpawnerInfo.SetActive(true);
                m_NoSpawnerInfo.SetActive(false);

                // spawner_entity_id takes precedence when both ids are present.
                if (m_Definition.GetProperty("spawner_entity_id") != null)
                {
                    m_Spawner = Data.Card.CreateACard(m_Definition.GetProperty("spawner_entity_id").intValue);
                }
                else
                {
                    m_Spawner = Data.Card.CreateACard(m_Definition.GetProperty("event_spawn_id").intValue);
                }

                // The new card gets its definition from MenuManager before any spawner data is
                // read.
                m_Spawner.AssignDefinition(MenuManager.instance.GetCardDefinition(m_Spawner.id));
                m_SpawnerDefinition = m_Spawner.definition;

                m_LblSecondaryName.text = Language.Get("CARD_TITLE_" + m_Spawner.id).ToUpper();
                // The spawner blocks are loaded before RenderSpawnerTroop and
                // RenderSpawnerAttributes, which read them.
                m_UpgradeableSecondary = Game.DataManager.Instance.gameDatabase.GetUpgradesAttributesFromACard(m_Spawner.id);
                m_SpawnerAttributes = Game.DataManager.Instance.gameDatabase.GetMainAttributesFromACard(m_Spawner.id);
                m_SpawnerAdditionalAttrib = Game.DataManager.Instance.gameDatabase.GetSecondaryAttributesFromACard(m_Spawner.id);

                RenderSpawnerTroop();
                RenderSpawnerAttributes();
            }
            else
            {
                m_SpawnerInfo.SetActive(false);
                m_NoSpawnerInfo.SetActive(true);

                m_LblNoSpawnInfo.text = Language.Get("CARD_TITLE_" + m_Card.id).ToUpper() + " " + Language.Get("NO_SPAWN_INFO");
            }
        }

        void RenderMorphologyAndTypeInfo()
        {
            //render morphology, spawn and type info
            BattlePreviewManager bpManager = BattlePreviewManager.instance;
            // The type property must exist; its int value picks both the TYPE_ label and the
            // morphology sprite.
            int type = m_Definition.GetProperty("type").intValue;

            // GetRenderTextureIndex turns the type into a sprite index; an unknown type passes -1.
            m_CardMorphologyIcon.sprite = bpManager.GetBigMorphologySprite(GetRenderTextureIndex());
            m_LblCardSubtitle.color = BattlePreviewManager.instance.GetRarityColour(m_Definition.rarity);
            // Shows the one-based level padded to two digits, then the type name: level 0 of type
            // 2 gives "LVL 01/" followed by the TYPE_2 text.
            m_LblCardSubtitle.text = "LVL " + (m_Card.level + 1).ToString("00") + "/" +Language.Get("TYPE_" + type);

            // The rarity enum is cast to int to build the RARITY_ key.
            m_LblCarRarity.text = Language.Get("RARITY_" + (int)m_Definition.rarity);
        }

        void RenderCardName()
        {
            m_LblCardName.text = (Language.Get("CARD_TITLE_" + m_Card.id)).ToUpper();
        }

        /// <summary>
        /// Remaps the type property to a sprite index for GetBigMorphologySprite; type values
        /// outside 0 to 3 return -1.
        /// </summary>
        private int GetRenderTextureIndex()
        {
            switch (m_Definition.GetProperty("type").intValue)
            {
                case 0: return 1; //ground
                case 1: return 0; //fly
                case 2: return 3; // strike
                case 3: return 2; //event
                default: return -1;
            }
        }

        void RenderCardDescription()
        {
            // The localized description is passed with the definition to Utils.Parse, and the
            // result is shown.
            m_LblCardDescription.text = Utils.Parse(Language.Get("CARD_DESC_" + m_Definition.id), m_Definition);
        }
        #endregion

        /// <summary>
        /// The mask shows when the cached cost exceeds the player's coins or the card lacks units.
        /// For example, a cost of 500 with 400 coins shows it even when there are enough units. It
        /// reads m_UpgradeCost, so the cost must be set first.
        /// </summary>
        private void DetermineUpgradeMask()
        {
            if (m_UpgradeCost > Game.PlayerManager.Instance.playerCoins || !m_Card.EnoughUnitsForLvlUp())
            {
                m_ElixirMask.SetActive(true);
            }
            else
            {
                m_ElixirMask.SetActive(false);
            }
        }

        /// <summary>
        /// Units are checked before coins, so a player short of both gets the NOT_ENOUGH_UNITS
        /// warning. Each outcome logs an analytics event carrying the card id.
        /// </summary>
        public void UpgradeBtnClicked()
        {
            MenuManager.instance.CameraArtifact();

            if (!m_Card.EnoughUnitsForLvlUp())
            {
                AnalyticsHelper.instance.LogEvent("DetailedCardView", "UpgradeBtnClicked", "NotEnoughUnitsOfCard_" + m_Card.id, m_Card.GetUnitsForLvlUp());
                AudioController.Play("errorBeep");
                MenuManager.instance.ShowWarningMessage(Language.Get("NOT_ENOUGH_UNITS"), 0f);
                return;
            }

            if (m_UpgradeCost <= Game.PlayerManager.Instance.playerCoins) //upgrade if player have enough coins
            {
                AnalyticsHelper.instance.LogEvent("DetailedCardView", "UpgradeBtnClicked", "UpgradedCard_" + m_Card.id, m_UpgradeCost );
                AudioController.Play("upgradeLvl");
                m_MainRenderer.PlayUpgradeFx();
                // When the definition names a spawned card, that card's level is raised along with
                // the main card.
                m_Card.IncrementCardLevel();
                if (m_Definition.GetProperty("spawner_entity_id") != null || m_Definition.GetProperty("event_spawn_id") != null)
                {
                    m_Spawner.IncrementCardLevel();
                }
                SaveLoadManager.SaveCards();

                // m_UpgradeCost still holds the pre-upgrade cost here, because RefreshView
                // recomputes it for the new level only afterwards.
                PlayerManager.Instance.LogSoftCurrency(m_UpgradeCost, "UpgradeCard");
                MenuManager.instance.CreditsAnimation(-m_UpgradeCost);
                MenuManager.instance.RefreshCollectionBadges();
             
                // XP is looked up for the new level, matching the reward label that showed level +
                // 1 before the upgrade: going from level 2 to 3 grants the XP for level 3.
                bool playerLvlUp = PlayerManager.Instance.IncrementPlayerLvlPoints(Game.DataManager.Instance.gameDatabase.GetXpGainedForLvl(m_Card.definition.rarity, m_Card.level));
                MenuManager.instance.UpdatePlayerLvl(Game.DataManager.Instance.gameDatabase.GetXpGainedForLvl(m_Card.definition.rarity, m_Card.level));

                RefreshView(m_Card);

                if (playerLvlUp)
                {
                    // Stops any pending feedback coroutine on this component so that only one
                    // level-up popup is scheduled.
                    this.StopAllCoroutines();
                    StartCoroutine(GivePlayerLvlUpFeedBack());
                }
            }
            else
            {
                AnalyticsHelper.instance.LogEvent("DetailedCardView", "UpgradeBtnClicked", "NotEnoughCreditsForCard_" + m_Card.id, m_UpgradeCost);
                AudioController.Play("errorBeep");
                MenuManager.instance.ShowWarningMessage(Language.Get("NOT_ENOUGH_COINS"), 0f);
            }
        }

        /// <summary>
        /// Waits one second of scaled game time, then shows the player level-up popup for this
        /// card.
        /// </summary>
        private IEnumerator GivePlayerLvlUpFeedBack()
        {
            yield return new WaitForSeconds(1.0f);
            MenuManager.instance.ShowPlayerLvlUp(m_Card, true);
            yield return null;
        }

        /// <summary>
        /// Destroys the main preview and clears the renders through MenuManager, then returns to
        /// the screen the Init method chose: arena preview, buy-card popup, or the collection.
        /// </summary>
        public void CloseBtnClicked()
        {
            AudioController.Play("soundbeep");
            if (m_MainRenderer)
            {
                m_MainRenderer.PrepareForDestruction();
                Destroy(m_MainRenderer.gameObject);
            }

            MenuManager.instance.CameraArtifact();
            MenuManager.instance.CleanRenders();

            if(m_ReturnToArenaPreview)
            {
                MenuManager.instance.ShowArenasPreview();
            }
            else if (m_ReturnToBuyPopUp)
            {
                MenuManager.instance.ReturnToBuyCardPopUp(m_Card);
            }
            else
            {
                MenuManager.instance.ReturnToCollection();
            }
        }

        /// <summary>
        /// The arrow handlers clear the renders and ask MenuManager for the next or previous card,
        /// passing m_UnlockedPosIndex as given to the Init method.
        /// </summary>
        public void RightArrowClicked()
        {
            AudioController.Play("soundbeep");
            MenuManager.instance.CameraArtifact();
            MenuManager.instance.CleanRenders();
            MenuManager.instance.ShowNextCardOverview(m_UnlockedPosIndex);
        }

        public void LeftArrowClicked()
        {
            AudioController.Play("soundbeep");
            MenuManager.instance.CameraArtifact();
            MenuManager.instance.CleanRenders();
            MenuManager.instance.ShowPreviousCardOverview(m_UnlockedPosIndex);
        }
        public void ShowXpToolTip()
        {
            MenuManager.instance.ShowStatusBarTooltip(5); //upgrade
        }

        void Update()
        {
        }

        /// <summary>
        /// Keyboard shortcuts that change the card level: key 1 lowers it when it is above 0, and
        /// key 2 raises it when it is below the rarity's max level. Both also change the spawner's
        /// level, call ForceCardUnits, save the cards and refresh the view; raising also grants XP
        /// and can schedule the level-up popup.
        /// </summary>
        void ProccessKeys()
        {
            //decrement card level
            if(Input.GetKeyUp(KeyCode.Alpha1) && m_Card.level > 0)
            {
                m_Card.DecrementCardLevel();
                if (m_Definition.GetProperty("spawner_entity_id") != null || m_Definition.GetProperty("event_spawn_id") != null)
                {
                    m_Spawner.DecrementCardLevel();
                }
                m_Card.ForceCardUnits();
                SaveLoadManager.SaveCards();
                RefreshView(m_Card);
            }

            if (Input.GetKeyUp(KeyCode.Alpha2) && m_Card.level < Game.DataManager.Instance.gameDatabase.GetMaxCardLvl(m_Definition.rarity))
            {
                m_Card.IncrementCardLevel();
                if (m_Definition.GetProperty("spawner_entity_id") != null || m_Definition.GetProperty("event_spawn_id") != null)
                {
                    m_Spawner.IncrementCardLevel();
                }

                m_Card.ForceCardUnits();
                SaveLoadManager.SaveCards();
                bool playerLvlUp = PlayerManager.Instance.IncrementPlayerLvlPoints(Game.DataManager.Instance.gameDatabase.GetXpGainedForLvl(m_Card.definition.rarity, m_Card.level));
           
                RefreshView(m_Card);
                MenuManager.instance.UpdatePlayerLvl(0);
                RefreshView(m_Card);

                if (playerLvlUp)
                {
                    this.StopAllCoroutines();
                    StartCoroutine(GivePlayerLvlUpFeedBack());
                }
            }
        }
    }
}
