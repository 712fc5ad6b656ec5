/*
 * Drives a card detail panel. InitCardSelectionView stores the card and whether it is an enemy
 * card, logs an analytics event and looks up the card's definition, upgrade attributes and main
 * stat list. It then computes the upgrade credit cost and runs a fixed chain of Render methods
 * that fill the labels, tints, stat rows and 3D preview. When the definition names a
 * spawner_entity_id or event_spawn_id, a second card is built with its own preview and up to three
 * stat rows. UpgradeBtnClicked checks units and coins, raises levels, saves, updates currency and
 * XP, then redraws through RefreshView, while the arrow buttons pick a card of a neighbouring type
 * and pass it to MenuManager.
 */
using Core;
using Data;
using Game;
using Metrics;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Interface
{
	public class CardSelectionView : MonoBehaviour
	{
		[SerializeField]
		private Text m_LblCardName;

		[SerializeField]
		private Text m_LblCarRarity;

		[SerializeField]
		private Text m_LblCardDescription;

		[SerializeField]
		private Text m_LblCardSubtitle;

		[SerializeField]
		private Text m_LblNoSpawnInfo;

		[SerializeField]
		private Text m_LblElixirCost;

		[SerializeField]
		private Text m_LblXpReward;

		[SerializeField]
		private Text m_LblSelect;

		[SerializeField]
		private Text m_LblSecondaryName;

		[SerializeField]
		private Image m_CardMorphologyIcon;

		[SerializeField]
		private RawImage m_MainRender;

		[SerializeField]
		private RawImage m_SecondaryRender;

		[SerializeField]
		private GameObject m_SpawnerInfo;

		[SerializeField]
		private GameObject m_NoSpawnerInfo;

		[Header("Object to tint")]
		[SerializeField]
		private Image m_ContainerEnd;

		[SerializeField]
		private Image m_Separator1;

		[SerializeField]
		private Image m_Separator2;

		[SerializeField]
		private Image m_RarityBox;

		[SerializeField]
		private Image m_TypeBox;

		[Header("Main stats")]
		[SerializeField]
		private StatDetailView[] m_MainStats;

		[Header("Cost stat")]
		[SerializeField]
		private StatDetailView m_CostStat;

		[Header("Arrows icons")]
		[SerializeField]
		private Image m_IconArrowL;

		[SerializeField]
		private Image m_IconArrowR;

		[Header("Spawner stats")]
		[SerializeField]
		private StatDetailView[] m_SpawnerStats;

		[SerializeField]
		private GameObject m_ElixirMask;

		[SerializeField]
		private GameObject m_UpgradeXp;

		[SerializeField]
		private GameObject m_UpgradeBtn;

		/// <summary>
		/// Card being shown, set only by InitCardSelectionView; nearly every other method reads it,
		/// so they all need InitCardSelectionView to have run first.
		/// </summary>
		private Card m_Card;

		/// <summary>
		/// Secondary card built by RenderSpawnerInfo, assigned only when the definition has
		/// spawner_entity_id or event_spawn_id.
		/// </summary>
		private Card m_Spawner;

		private PropertyProvider m_Definition;

		private PropertyProvider m_SpawnerDefinition;

		private UpgradeAttributeBlock m_UpgradeableMain;

		private UpgradeAttributeBlock m_UpgradeableSecondary;

		private MainStatsBlock m_MainAttributes;

		private MainStatsBlock m_SpawnerAttributes;

		private Material m_MainRenderMaterial;

		private Material m_SecondaryRenderMaterial;

		/// <summary>
		/// Preview object instantiated from the definition's detail render prefab and replaced on
		/// every RenderMainTroop call.
		/// </summary>
		private CardRenderer m_MainRenderer;

		private CardRenderer m_SecondaryRenderer;

		/// <summary>
		/// When true, the upgrade widgets are hidden, stat buttons are disabled and the arrows
		/// browse the enemy deck instead of the player deck.
		/// </summary>
		private bool m_EnemyUnit;

		/// <summary>
		/// Set in InitCardSelectionView from unit count and coins; RefreshView recomputes
		/// m_UpgradeCost but not this flag, while DetermineUpgradeMask re-checks both conditions
		/// itself.
		/// </summary>
		private bool m_CanUpgrade;

		private int m_UpgradeCost;

		/// <summary>
		/// Gives each RawImage its own material copy, so the later "_GrayscaleAmount" SetFloat
		/// calls change only this view's images and not the shared material asset.
		/// </summary>
		private void Awake()
		{
			m_MainRenderMaterial = UnityEngine.Object.Instantiate(m_MainRender.material);
			m_MainRender.material = m_MainRenderMaterial;
			m_SecondaryRenderMaterial = UnityEngine.Object.Instantiate(m_SecondaryRender.material);
			m_SecondaryRender.material = m_SecondaryRenderMaterial;
		}

		/// <summary>
		/// Entry point that must run before any other public method; it fills every field the
		/// Render methods read and then draws the whole panel.
		/// </summary>
		public void InitCardSelectionView(Card card, bool enemyUnit)
		{
			m_Card = card;
			m_EnemyUnit = enemyUnit;

			if (m_EnemyUnit)
				AnalyticsHelper.instance.LogEvent("CardViewFromPreBattle", "ViewingEnemyCardStats", "Unit" + m_Card.id);
			else
				AnalyticsHelper.instance.LogEvent("CardViewFromPreBattle", "ViewingMyCardStats", "Unit" + m_Card.id);

			m_Definition = MenuManager.instance.GetCardDefinition(m_Card.id);
			m_UpgradeableMain = DataManager.Instance.gameDatabase.GetUpgradesAttributesFromACard(m_Card.id);
			m_MainAttributes = DataManager.Instance.gameDatabase.GetMainAttributesFromACard(m_Card.id);

			m_UpgradeCost = DataManager.Instance.gameDatabase.GetCreditsCostForLvlUp(m_Definition.rarity, m_Card.level);
			// Both conditions must hold: with a cost of 100 and 80 coins the flag is false even
			// when the card has enough units.
			m_CanUpgrade = m_Card.EnoughUnitsForLvlUp() && m_UpgradeCost <= PlayerManager.Instance.playerCoins;

			m_LblElixirCost.text = m_UpgradeCost.ToString();
			// XP is looked up for level + 1, the level the card would reach by upgrading, which is
			// also the value UpgradeBtnClicked awards after incrementing.
			m_LblXpReward.text = DataManager.Instance.gameDatabase.GetXpGainedForLvl(m_Card.definition.rarity, m_Card.level + 1).ToString();
			// Must follow the m_CanUpgrade assignment, because DetermineVisibilityXpInfo reads
			// that flag.
			DetermineVisibilityXpInfo();

			m_LblSelect.text = Language.Get("SELECT_TYPE_" + m_Definition.GetProperty("type").intValue);
			// The same rarity material is fetched and applied to all five tinted images.
			m_ContainerEnd.material = BattlePreviewManager.instance.GetRarityMaterial(m_Definition.rarity);
			m_Separator1.material = BattlePreviewManager.instance.GetRarityMaterial(m_Definition.rarity);
			m_Separator2.material = BattlePreviewManager.instance.GetRarityMaterial(m_Definition.rarity);
			m_RarityBox.material = BattlePreviewManager.instance.GetRarityMaterial(m_Definition.rarity);
			m_TypeBox.material = BattlePreviewManager.instance.GetRarityMaterial(m_Definition.rarity);

			// Runs after the definition and both attribute blocks are loaded, since the stat and
			// cost renderers index into m_UpgradeableMain and m_MainAttributes.
			RenderCardName();
			RenderCardDescription();
			RenderMorphologyAndTypeInfo();
			RenderMainTroop();
			RenderStatsAttributes();
			RenderCostStat();
			RenderSpawnerInfo();
			RenderArrowsIcons();
		}

		/// <summary>
		/// Maps the card's type value to a pair of big morphology sprite indices; for example type
		/// 1 gives left 3 and right 1, and a type outside 0 to 3 leaves both sprites unchanged.
		/// </summary>
		private void RenderArrowsIcons()
		{
			switch (m_Definition.GetProperty("type").intValue)
			{
			case 0:
				m_IconArrowL.sprite = BattlePreviewManager.instance.GetBigMorphologySprite(0);
				m_IconArrowR.sprite = BattlePreviewManager.instance.GetBigMorphologySprite(2);
				break;
			case 1:
				m_IconArrowL.sprite = BattlePreviewManager.instance.GetBigMorphologySprite(3);
				m_IconArrowR.sprite = BattlePreviewManager.instance.GetBigMorphologySprite(1);
				break;
			case 2:
				m_IconArrowL.sprite = BattlePreviewManager.instance.GetBigMorphologySprite(2);
				m_IconArrowR.sprite = BattlePreviewManager.instance.GetBigMorphologySprite(0);
				break;
			case 3:
				m_IconArrowL.sprite = BattlePreviewManager.instance.GetBigMorphologySprite(1);
				m_IconArrowR.sprite = BattlePreviewManager.instance.GetBigMorphologySprite(3);
				break;
			}
		}

		/// <summary>
		/// The cost row is shown only when the definition has a "cost" property and is hidden
		/// otherwise.
		/// </summary>
		private void RenderCostStat()
		{
			if (m_Definition.GetProperty("cost") != null)
			{
				m_CostStat.gameObject.SetActive(true);
				String statToEvaluate = "cost";

				String realProperty;
				// Prefers a card-specific label key of the form "c" + id + "_cost", so card 12
				// checks "c12_cost" before falling back to plain "cost".
				if (Language.ContainsKey("c" + m_Card.id + "_" + statToEvaluate))
				{
					realProperty = "c" + m_Card.id + "_" + statToEvaluate;
				}
				else
				{
					realProperty = statToEvaluate;
				}

				// An index of -1 means cost has no upgrade attribute; the row is still shown, with
				// a null attribute.
				int attributeIndex = m_UpgradeableMain.GetAttributeIndexOf(statToEvaluate);
				float curStatValue = Convert.ToSingle(m_Definition.GetProperty(statToEvaluate).value);
				if (attributeIndex != -1)
				{
					// The last argument here is m_EnemyUnit alone, whereas the main stat rows also
					// disable buttons when the card cannot be upgraded.
					m_CostStat.Init(m_UpgradeableMain.attributes[attributeIndex], realProperty, curStatValue, m_Card.level, m_EnemyUnit);
				}
				else
				{
					m_CostStat.Init(null, realProperty, curStatValue, m_Card.level, m_EnemyUnit);
				}
			}
			else
			{
				m_CostStat.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Shows the upgrade XP and button together only for the player's own card that is below
		/// max level and can afford the upgrade; any other case hides both.
		/// </summary>
		private void DetermineVisibilityXpInfo()
		{
			// The early return also skips DetermineUpgradeMask, so the elixir mask is left as it
			// was for enemy cards.
			if (m_EnemyUnit)
			{
				m_UpgradeXp.SetActive(false);
				m_UpgradeBtn.SetActive(false);
				return;
			}

			// Uses equality with the rarity's max level, so only exactly that level counts as
			// maxed.
			if (m_Card.level == DataManager.Instance.gameDatabase.GetMaxCardLvl(m_Definition.rarity))
			{
				m_UpgradeXp.SetActive(false);
				m_UpgradeBtn.SetActive(false);
			}
			else if (m_CanUpgrade)
			{
				m_UpgradeBtn.SetActive(true);
				m_UpgradeXp.SetActive(true);
			}
			else
			{
				m_UpgradeBtn.SetActive(false);
				m_UpgradeXp.SetActive(false);
			}
			DetermineUpgradeMask();
		}

		public Int32 GetCardId()
		{
			return m_Card.id;
		}

		/// <summary>
		/// Hides a fixed four rows, so m_MainStats needs at least four elements.
		/// </summary>
		private void DisablePrimaryStats()
		{
			for (int i = 0; i < 4; i++)
			{
				m_MainStats[i].gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Hides a fixed three rows, matching the clamp in RenderSpawnerAttributes.
		/// </summary>
		private void DisableSpawnerStats()
		{
			for (int i = 0; i < 3; i++)
			{
				m_SpawnerStats[i].gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Hides every main stat row, then turns on one row per entry in the card's main stat list,
		/// in list order.
		/// </summary>
		private void RenderStatsAttributes()
		{
			String statToEvaluate;
			String realProperty;
			// The loop has no clamp, so the main stat count must not exceed the length of
			// m_MainStats.
			int amountOfStats = m_MainAttributes.mainStats.Count;
			DisablePrimaryStats();

			for (int i = 0; i < amountOfStats; i++)
			{
				m_MainStats[i].gameObject.SetActive(true);
				statToEvaluate = m_MainAttributes.mainStats[i].property;

				int attributeIndex = m_UpgradeableMain.GetAttributeIndexOf(statToEvaluate);

				// Same per-card label override as the cost row: "c" + id + "_" + property when
				// that key exists.
				if (Language.ContainsKey("c" + m_Card.id + "_" + statToEvaluate))
				{
					realProperty = "c" + m_Card.id + "_" + statToEvaluate;
				}
				else
				{
					realProperty = statToEvaluate;
				}

				// A property name containing an operator is a compound stat made from two
				// definition properties.
				int indexSpecialStat = CompoundStat(statToEvaluate);

				if (indexSpecialStat != -1)
				{
					// Splits at the operator: "atk*rate" with the operator at index 3 gives "atk",
					// "*" and "rate".
					String firstPropToEval = statToEvaluate.Substring(0, indexSpecialStat);
					String operatorUsed = statToEvaluate.Substring(indexSpecialStat, 1);
					String secondPropToEval = statToEvaluate.Substring(indexSpecialStat + 1, statToEvaluate.Length - (indexSpecialStat + 1));

					int attributeIndexFirstProp = m_UpgradeableMain.GetAttributeIndexOf(firstPropToEval);
					int attributeIndexSecondProp = m_UpgradeableMain.GetAttributeIndexOf(secondPropToEval);

					// Both halves must exist as properties in the definition, since GetProperty's
					// result is dereferenced directly.
					float firstPropNativeValue = Convert.ToSingle(m_Definition.GetProperty(firstPropToEval).value);
					float secondPropNativeValue = Convert.ToSingle(m_Definition.GetProperty(secondPropToEval).value);

					bool disableButtons;
					// Enemy cards always disable the buttons; the player's cards disable them only
					// when the upgrade is unaffordable.
					if (m_EnemyUnit)
						disableButtons = m_EnemyUnit; 
					else
						disableButtons = !m_CanUpgrade;

					// The first half's attribute index is used without a -1 check, so that half
					// must be an upgradeable attribute; the full compound string is passed as the
					// label key.
					m_MainStats[i].InitCompoundStats(m_UpgradeableMain.attributes[attributeIndexFirstProp], null, statToEvaluate, firstPropNativeValue, secondPropNativeValue, m_Card.level, operatorUsed, disableButtons);
				}
				else
				{
					attributeIndex = m_UpgradeableMain.GetAttributeIndexOf(statToEvaluate);
					float curStatValue = Convert.ToSingle(m_Definition.GetProperty(statToEvaluate).value);

					bool disableButtons;
					if (m_EnemyUnit)
						disableButtons = m_EnemyUnit;
					else
						disableButtons = !m_CanUpgrade;

					if (attributeIndex != -1)
					{
						m_MainStats[i].Init(m_UpgradeableMain.attributes[attributeIndex], realProperty, curStatValue, m_Card.level, disableButtons);
					}
					else
					{
						m_MainStats[i].Init(null, realProperty, curStatValue, m_Card.level, disableButtons);
					}
				}
			}
		}

		/// <summary>
		/// Returns the index of the first '/', '*', '+' or '-' in the name, or -1 when there is
		/// none; a hyphenated name such as "a-b" returns 1 and is treated as compound.
		/// </summary>
		private int CompoundStat(string statToCheck)
		{
			char[] operators = { '/', '*', '+', '-' };
			int index = statToCheck.IndexOfAny(operators);
			return index;
		}

		/// <summary>
		/// Mirrors RenderStatsAttributes for the secondary card, reading the spawner's definition
		/// and upgrade block but the main card's level.
		/// </summary>
		private void RenderSpawnerAttributes()
		{
			String statToEvaluate;
			String realProperty;

			int amountOfStats = m_SpawnerAttributes.mainStats.Count;
			DisableSpawnerStats();

			// Caps the rows at three: a spawner with five main stats shows only the first three.
			int amountToTraverse = amountOfStats > 3 ? 3 : amountOfStats;

			for (int i = 0; i < amountToTraverse; i++)
			{
				m_SpawnerStats[i].gameObject.SetActive(true);
				statToEvaluate = m_SpawnerAttributes.mainStats[i].property;

				if (Language.ContainsKey("c" + m_Spawner.id + "_" + statToEvaluate))
				{
					realProperty = "c" + m_Spawner.id + "_" + statToEvaluate;
				}
				else
				{
					realProperty = statToEvaluate;
				}

				int indexSpecialStat = CompoundStat(statToEvaluate);

				if (indexSpecialStat != -1)
				{
					String firstPropToEval = statToEvaluate.Substring(0, indexSpecialStat);
					String operatorUsed = statToEvaluate.Substring(indexSpecialStat, 1);
					String secondPropToEval = statToEvaluate.Substring(indexSpecialStat + 1, statToEvaluate.Length - (indexSpecialStat + 1));

					int attributeIndexFirstProp = m_UpgradeableSecondary.GetAttributeIndexOf(firstPropToEval);
					int attributeIndexSecondProp = m_UpgradeableSecondary.GetAttributeIndexOf(secondPropToEval);

					// Unlike the main stat path, a missing upgrade attribute becomes null here
					// rather than being indexed.
					UpgradeAttribute att1 = (attributeIndexFirstProp != -1) ? m_UpgradeableSecondary.attributes[attributeIndexFirstProp] : null;
					UpgradeAttribute att2 = (attributeIndexSecondProp != -1) ? m_UpgradeableSecondary.attributes[attributeIndexSecondProp] : null;

					float firstPropNativeValue = Convert.ToSingle(m_SpawnerDefinition.GetProperty(firstPropToEval).value);
					float secondPropNativeValue = Convert.ToSingle(m_SpawnerDefinition.GetProperty(secondPropToEval).value);

					// Buttons are disabled only while the main card is locked, independent of
					// enemy ownership or upgrade affordability.
					m_SpawnerStats[i].InitCompoundStats(att1, att2, statToEvaluate, firstPropNativeValue, secondPropNativeValue, m_Card.level, operatorUsed, !m_Card.unlocked);
				}
				else
				{
					int attributeIndex = m_UpgradeableSecondary.GetAttributeIndexOf(statToEvaluate);
					float curStatValue = Convert.ToSingle(m_SpawnerDefinition.GetProperty(statToEvaluate).value);

					if (attributeIndex != -1)
					{
						m_SpawnerStats[i].Init(m_UpgradeableSecondary.attributes[attributeIndex], realProperty, curStatValue, m_Card.level, !m_Card.unlocked);
					}
					else
					{
						m_SpawnerStats[i].Init(null, realProperty, curStatValue, m_Card.level, !m_Card.unlocked);
					}
				}
			}
		}

		/// <summary>
		/// Tears down the previous preview, calling PrepareForDestruction before Destroy, then
		/// builds a fresh one from the definition's detail render prefab.
		/// </summary>
		private void RenderMainTroop()
		{
			if (m_MainRenderer)
			{
				m_MainRenderer.PrepareForDestruction();
				UnityEngine.Object.Destroy(m_MainRenderer.gameObject);
			}

			// The preview renders into a RenderTexture supplied by BattlePreviewManager, which is
			// shown through m_MainRender.
			RenderTexture detailRender = BattlePreviewManager.instance.GetDetailRender();
			m_MainRender.texture = detailRender;

			m_MainRenderer = UnityEngine.Object.Instantiate(m_Definition.LoadDetailRender());
			// Places the preview 20 units along x per card id and 200 along z, so card 3 sits at
			// (60, 0, 200) and each card id gets its own spot.
			m_MainRenderer.transform.position = Vector3.right * 20 * m_Card.id + new Vector3(0f, 0f, 200f);
			m_MainRenderer.transform.parent = MenuManager.instance.renders.transform;
			m_MainRenderer.UpdateRenderer(detailRender);
			m_MainRenderMaterial.SetFloat("_GrayscaleAmount", 0f);
		}

		/// <summary>
		/// Press handler: the flag picks the main or secondary preview; the secondary one exists
		/// only after a spawner has been rendered.
		/// </summary>
		public void OnRenderDown(bool main)
		{
			if (main)
				m_MainRenderer.ChangeMode(true);
			else
				m_SecondaryRenderer.ChangeMode(true);
		}

		public void OnRenderUp(bool main)
		{
			if (main)
				m_MainRenderer.ChangeMode(false);
			else
				m_SecondaryRenderer.ChangeMode(false);
		}

		/// <summary>
		/// Same setup as RenderMainTroop but for the secondary card, using the spawner render
		/// texture and the spawner's id for placement.
		/// </summary>
		private void RenderSpawnerTroop()
		{
			if (m_SecondaryRenderer)
			{
				UnityEngine.Object.Destroy(m_SecondaryRenderer.gameObject);
			}

			RenderTexture spawnerRender = BattlePreviewManager.instance.GetSpawnerRender();
			m_SecondaryRender.texture = spawnerRender;

			m_SecondaryRenderer = UnityEngine.Object.Instantiate(m_SpawnerDefinition.LoadDetailRender());
			m_SecondaryRenderer.transform.position = Vector3.right * 20 * m_Spawner.id + new Vector3(0f, 0f, 200f);
			m_SecondaryRenderer.transform.parent = MenuManager.instance.renders.transform;
			m_SecondaryRenderer.UpdateRenderer(spawnerRender);
			m_SecondaryRenderMaterial.SetFloat("_GrayscaleAmount", 0f);
		}

		private void RenderSpawnerInfo()
		{
			// Either property triggers the spawner panel; when both exist, spawner_entity_id wins.
			if (m_Definition.GetProperty("spawner_entity_id") != null || m_Definition.GetProperty("event_spawn_id") != null)
			{
				m_SpawnerInfo.SetActive(true);
				m_NoSpawnerInfo.SetActive(false);

				if (m_Definition.GetProperty("spawner_entity_id") != null)
				{
					// A new Card object is created on every render, including each RefreshView, so
					// m_Spawner is rebuilt from the definition each time.
					m_Spawner = Card.CreateACard(m_Definition.GetProperty("spawner_entity_id").intValue);
				}
				else
				{
					m_Spawner = Card.CreateACard(m_Definition.GetProperty("event_spawn_id").intValue);
				}

				m_Spawner.AssignDefinition(MenuManager.instance.GetCardDefinition(m_Spawner.id));
				m_SpawnerDefinition = m_Spawner.definition;

				m_LblSecondaryName.text = Language.Get("CARD_TITLE_" + m_Spawner.id).ToUpper();
				// The spawner's definition and both attribute blocks must be assigned before
				// RenderSpawnerTroop and RenderSpawnerAttributes, which read them.
				m_SpawnerAttributes = DataManager.Instance.gameDatabase.GetMainAttributesFromACard(m_Spawner.id);
				m_UpgradeableSecondary = DataManager.Instance.gameDatabase.GetUpgradesAttributesFromACard(m_Spawner.id);
				RenderSpawnerTroop();
				RenderSpawnerAttributes();
			}
			else
			{
				m_SpawnerInfo.SetActive(false);
				m_NoSpawnerInfo.SetActive(true);
				// The fallback text is the main card's upper-cased title followed by the localized
				// no-spawn message.
				m_LblNoSpawnInfo.text = Language.Get("CARD_TITLE_" + m_Card.id).ToUpper() + " " + Language.Get("NO_SPAWN_INFO");
			}
		}

		/// <summary>
		/// The morphology icon index comes from GetRenderTextureIndex, and the subtitle is tinted
		/// with the rarity colour.
		/// </summary>
		private void RenderMorphologyAndTypeInfo()
		{
			BattlePreviewManager manager = BattlePreviewManager.instance;
			int type = m_Definition.GetProperty("type").intValue;
			m_CardMorphologyIcon.sprite = manager.GetBigMorphologySprite(GetRenderTextureIndex());
			m_LblCardSubtitle.color = BattlePreviewManager.instance.GetRarityColour(m_Definition.rarity);

			// Shows the zero-based level as one-based with two digits: level 4 renders as "LVL
			// 05/" followed by the localized type name.
			m_LblCardSubtitle.text = "LVL " + (m_Card.level + 1).ToString("00") + "/" + Language.Get("TYPE_" + type);
			m_LblCarRarity.text = Language.Get("RARITY_" + (int)m_Definition.rarity);
		}

		private void RenderCardName()
		{
			m_LblCardName.text = Language.Get("CARD_TITLE_" + m_Card.id).ToUpper();
		}

		/// <summary>
		/// Fixed type-to-index table (0 to 1, 1 to 0, 2 to 3, 3 to 2); any other type returns -1.
		/// </summary>
		private int GetRenderTextureIndex()
		{
			switch (m_Definition.GetProperty("type").intValue)
			{
			case 0:
				return 1;
			case 1:
				return 0;
			case 2:
				return 3;
			case 3:
				return 2;
			}
			return -1;
		}

		private void RenderCardDescription()
		{
			// Passes the localized description and the card definition to Utils.Parse to produce
			// the displayed text.
			m_LblCardDescription.text = Utils.Parse(Language.Get("CARD_DESC_" + m_Definition.id), m_Definition);
		}

		/// <summary>
		/// Re-evaluates credits and units on each call rather than using m_CanUpgrade, so the mask
		/// follows the current coin balance.
		/// </summary>
		private void DetermineUpgradeMask()
		{
			if (m_UpgradeCost > PlayerManager.Instance.playerCoins || !m_Card.EnoughUnitsForLvlUp())
			{
				m_ElixirMask.SetActive(true);
				return;
			}

			m_ElixirMask.SetActive(false);
		}

		/// <summary>
		/// Redraws after a level change by recomputing cost and XP and re-running the renderers; it
		/// skips RenderCardName and RenderMainTroop, so the existing main preview object is kept.
		/// </summary>
		private void RefreshView(Card card)
		{
			m_UpgradeCost = DataManager.Instance.gameDatabase.GetCreditsCostForLvlUp(m_Definition.rarity, m_Card.level);
			m_LblElixirCost.text = m_UpgradeCost.ToString();
			m_LblXpReward.text = DataManager.Instance.gameDatabase.GetXpGainedForLvl(m_Card.definition.rarity, m_Card.level + 1).ToString();
			DetermineVisibilityXpInfo();
			DetermineUpgradeMask();
			RenderCardDescription();
			RenderMorphologyAndTypeInfo();
			RenderStatsAttributes();
			RenderCostStat();
			RenderSpawnerInfo();
			RenderArrowsIcons();
		}

		/// <summary>
		/// Checks units before coins, so a card short on both reports only the units warning; each
		/// failure logs, beeps and shows a warning without changing any state.
		/// </summary>
		public void UpgradeBtnClicked()
		{
			MenuManager.instance.CameraArtifact();

			if (!m_Card.EnoughUnitsForLvlUp())
			{
				AnalyticsHelper.instance.LogEvent("CardViewFromPreBattle", "UpgradeBtnClicked", "NotEnoughUnitsOfCard_" + m_Card.id, m_Card.GetUnitsForLvlUp());
				AudioController.Play("errorBeep");
				MenuManager.instance.ShowWarningMessage(Language.Get("NOT_ENOUGH_UNITS"));
			}
			else if (m_UpgradeCost > PlayerManager.Instance.playerCoins)
			{
				AnalyticsHelper.instance.LogEvent("CardViewFromPreBattle", "UpgradeBtnClicked", "NotEnoughCreditsForCard_" + m_Card.id, m_UpgradeCost);
				AudioController.Play("errorBeep");
				MenuManager.instance.ShowWarningMessage(Language.Get("NOT_ENOUGH_COINS"));
			}
			else
			{
				AnalyticsHelper.instance.LogEvent("CardViewFromPreBattle", "UpgradeBtnClicked", "UpgradedCard_" + m_Card.id, m_UpgradeCost);
				AudioController.Play("upgradeLvl");
				// The upgrade effect plays on the current preview, which survives the RefreshView
				// below because that method does not rebuild the main troop.
				m_MainRenderer.PlayUpgradeFx();
				m_Card.IncrementCardLevel();

				if (m_Definition.GetProperty("spawner_entity_id") != null || m_Definition.GetProperty("event_spawn_id") != null)
				{
					// The spawner card is levelled alongside the main card whenever the definition
					// names one.
					m_Spawner.IncrementCardLevel();
				}

				SaveLoadManager.SaveCards();
				// Coins are deducted by passing the negated cost computed before the level
				// changed, which is the amount the button displayed.
				PlayerManager.Instance.UpdatePlayerCoins(-m_UpgradeCost);
				PlayerManager.Instance.LogSoftCurrency(m_UpgradeCost, "UpgradeCard");
				MenuManager.instance.UpdatePlayerCurrencies();
				MenuManager.instance.RefreshCollectionBadges();
				// The level is already incremented here, so this XP equals the reward label shown
				// before the click.
				int xpGained = DataManager.Instance.gameDatabase.GetXpGainedForLvl(m_Card.definition.rarity, m_Card.level);
				bool isPlayerLvlUp = PlayerManager.Instance.IncrementPlayerLvlPoints(xpGained);
				MenuManager.instance.UpdatePlayerLvl(xpGained);
				RefreshView(m_Card);

				if (isPlayerLvlUp)
				{
					// Stopping other coroutines first keeps only one pending level-up popup.
					StopAllCoroutines();
					StartCoroutine(GivePlayerLvlUpFeedBack());
				}
			}
		}

		/// <summary>
		/// Waits one second so the popup appears after the upgrade feedback.
		/// </summary>
		private IEnumerator GivePlayerLvlUpFeedBack()
		{
			yield return new WaitForSeconds(1f);
			MenuManager.instance.ShowPlayerLvlUp(m_Card, false);
			yield return null;
		}

		/// <summary>
		/// Steps to a neighbouring type (0 to 3, 1 to 0, 2 to 1, anything else to 2) and asks
		/// MenuManager to show that type's card from the matching deck.
		/// </summary>
		public void RightArrowBtnClicked()
		{
			int type;
			switch (m_Definition.GetProperty("type").intValue)
			{
			case 0:
				type = 3;
				break;
			case 1:
				type = 0;
				break;
			case 2:
				type = 1;
				break;
			case 3:
			default:
				type = 2;
				break;
			}

			Card card;
			if (m_EnemyUnit)
			{
				// Returns the first enemy card of that type or null, and the result is passed on
				// unchanged.
				card = ExtractCardOfTypeFromEnemyDeck(type);
			}
			else
			{
				card = PlayerManager.Instance.GetPlayerDeckCardByType(type);
			}

			AudioController.Play("soundbeep");
			MenuManager.instance.CameraArtifact();
			MenuManager.instance.CleanRenders();
			MenuManager.instance.RefreshDetailViewAndSelector(card, type, m_EnemyUnit);
		}

		/// <summary>
		/// Opposite step to the right arrow: 0 to 1, 1 to 2, 2 to 3, anything else to 0.
		/// </summary>
		public void LeftArrowBtnClicked()
		{
			int type;
			switch (m_Definition.GetProperty("type").intValue)
			{
			case 0:
				type = 1;
				break;
			case 1:
				type = 2;
				break;
			case 2:
				type = 3;
				break;
			case 3:
			default:
				type = 0;
				break;
			}

			Card card;
			if (m_EnemyUnit)
			{
				card = ExtractCardOfTypeFromEnemyDeck(type);
			}
			else
			{
				card = PlayerManager.Instance.GetPlayerDeckCardByType(type);
			}

			AudioController.Play("soundbeep");
			MenuManager.instance.CameraArtifact();
			MenuManager.instance.CleanRenders();
			MenuManager.instance.RefreshDetailViewAndSelector(card, type, m_EnemyUnit);
		}

		/// <summary>
		/// Linear scan in deck order returning the first card whose database definition has the
		/// requested type, or null when none matches.
		/// </summary>
		private Card ExtractCardOfTypeFromEnemyDeck(int type)
		{
			var cardsOfDeck = DataManager.Instance.enemyDeck.cards;
			for (int i = 0; i < cardsOfDeck.Count; i++)
			{
				int typeOfCard = DataManager.Instance.gameDatabase.GetCardDefinition(cardsOfDeck[i].id).GetProperty("type").intValue;
				if (typeOfCard == type)
				{
					return cardsOfDeck[i];
				}
			}
			return null;
		}

		/// <summary>
		/// Destroys the main preview the same way RenderMainTroop does before asking MenuManager to
		/// hide the panel.
		/// </summary>
		public void CloseDetailView()
		{
			if (m_MainRenderer)
			{
				m_MainRenderer.PrepareForDestruction();
				UnityEngine.Object.Destroy(m_MainRenderer.gameObject);
			}

			MenuManager.instance.CameraArtifact();
			AudioController.Play("soundbeep");
			MenuManager.instance.HideDetailView();
		}

		public void ShowXpToolTip()
		{
			MenuManager.instance.ShowStatusBarTooltip(5);
		}

		private void Update()
		{
		}

		/// <summary>
		/// Alpha1 lowers and Alpha2 raises the card's level, and the spawner's when present; both
		/// force the unit count, save, and redraw, and Alpha2 also awards level XP.
		/// </summary>
		private void ProccessKeys()
		{
			if(Input.GetKeyUp(KeyCode.Alpha1))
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
			if(Input.GetKeyUp(KeyCode.Alpha2))
			{
				m_Card.IncrementCardLevel();

				if (m_Definition.GetProperty("spawner_entity_id") != null || m_Definition.GetProperty("event_spawn_id") != null)
				{
					m_Spawner.IncrementCardLevel();
				}

				m_Card.ForceCardUnits();
				SaveLoadManager.SaveCards();
				bool isPlayerLvlUp = PlayerManager.Instance.IncrementPlayerLvlPoints(DataManager.Instance.gameDatabase.GetXpGainedForLvl(m_Card.definition.rarity, m_Card.level));
				RefreshView(m_Card);
				MenuManager.instance.UpdatePlayerLvl(0);
				RefreshView(m_Card);

				if (isPlayerLvlUp)
				{
					StopAllCoroutines();
					StartCoroutine(GivePlayerLvlUpFeedBack());
				}
			}
		}
	}
}
