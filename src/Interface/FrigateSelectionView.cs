/*
 * Builds and refreshes the detail panel for one frigate. InitFrigateSelectionView stores the
 * frigate, loads its definition and stat blocks, and picks the level to show. It then tints the
 * panel by rarity, fills the texts, spawns a 3D CardRenderer that draws into a shared
 * RenderTexture, fills the stat rows, and adds a turret section when the frigate has a turret
 * layout. RefreshFrigateInfo reruns the same steps from the stored state, so Init must run first.
 * Each render call destroys the previous renderer before creating a new one, and CloseDetailView
 * destroys the main renderer before hiding the panel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Interface
{
    public class FrigateSelectionView : MonoBehaviour
    {
        [SerializeField] private Text m_LblFrigateName;
        [SerializeField] private Text m_LblFrigateRarity;
        [SerializeField] private Text m_LblFrigateDescription;
        [SerializeField] private Text m_LblFrigateSubtitle;
        [SerializeField] private Text m_LblNoSpawnInfo;

        [SerializeField] private Text m_LblSelect;
        [SerializeField] private Text m_LblSecondaryName;
        [SerializeField] private Image m_CardMorphologyIcon;

        [SerializeField] private RawImage m_MainRender;
        [SerializeField] private RawImage m_SecondaryRender;

        [SerializeField] private GameObject m_SpawnerInfo;
        [SerializeField] private GameObject m_NoSpawnerInfo;

        [Header("Object to tint")]
        [SerializeField] private Image m_ContainerEnd;
        [SerializeField] private Image m_Separator1;
        [SerializeField] private Image m_Separator2;
        [SerializeField] private Image m_RarityBox;
        [SerializeField] private Image m_TypeBox;

        [Header("Frigate Main Stats")]
        [SerializeField] private StatDetailView[] m_MainStats;

        [Header("Turret Main Stats")]
        [SerializeField] private StatDetailView[] m_SpawnerStats;

       
        private Data.FrigateData m_Frigate;
        private Data.Card m_Spawner;
        private bool m_EnemyFrigate;

        private Data.PropertyProvider m_Definition;
        private Data.PropertyProvider m_TurretDefinition;

        private Data.UpgradeAttributeBlock m_UpgradeableFrigateAttrib;
        private Data.UpgradeAttributeBlock m_UpgradeableTurretAttrib;
        private Data.MainStatsBlock m_MainAttributes;
        private Data.MainStatsBlock m_SpawnerAttributes;

        private Material m_MainRenderMaterial;
        private Material m_SecondaryRenderMaterial;
        private Game.CardRenderer m_MainRenderer;
        private Game.CardRenderer m_SecondaryRenderer;

        private int frigateLvl;

        void Awake()
        {
            // Copies the RawImage materials so that setting _GrayscaleAmount later changes only
            // this view's images and not the shared material asset.
            m_MainRenderMaterial = Instantiate(m_MainRender.material);
            m_MainRender.material = m_MainRenderMaterial;

            m_SecondaryRenderMaterial = Instantiate(m_SecondaryRender.material);
            m_SecondaryRender.material = m_SecondaryRenderMaterial;
        }

        private void DisableFrigatePrimaryStats()
        {
            // Always hides exactly four rows, so m_MainStats needs at least four entries or this
            // throws.
            for (int i = 0; i < 4; i++)
                m_MainStats[i].gameObject.SetActive(false);
        }

        private void DisableTurretStats()
        {
            // Always hides exactly three rows, so m_SpawnerStats needs at least three entries.
            for (int i = 0; i < 3; i++)
                m_SpawnerStats[i].gameObject.SetActive(false);
        }

        // this will automatically init for an enemy frigate
        public void InitFrigateSelectionView(Data.FrigateData frigate, int enemyFrigateLvl, bool isEnemyUnit = false)
        {
            // Every Render call below reads m_Frigate, m_Definition and the attribute blocks, so
            // they must be assigned before any rendering starts.
            m_Frigate = frigate;
            m_Definition = MenuManager.instance.GetFrigateDefinition(m_Frigate.frigateId);

            m_UpgradeableFrigateAttrib = Game.DataManager.Instance.gameDatabase.GetUpgradesAttributesFromAFrigate(m_Frigate.frigateId);
            m_MainAttributes = Game.DataManager.Instance.gameDatabase.GetMainAttributesFromAFrigate(m_Frigate.frigateId);
            
            m_EnemyFrigate = isEnemyUnit;
            
            // An enemy frigate shows the level passed in by the caller. A player frigate ignores
            // enemyFrigateLvl and uses the player's level.
            if (m_EnemyFrigate)
            {
                frigateLvl = enemyFrigateLvl;
            }
            else
            {
                frigateLvl = Game.PlayerManager.Instance.playerLvl;
            }

            // init text
            m_LblSelect.text = Language.Get("SELECT_A_FRIGATE");

            // tint material
            m_ContainerEnd.material = BattlePreviewManager.instance.GetRarityMaterial(m_Definition.rarity);
            // Each tinted image fetches the same rarity material, so all five share one tint.
            m_Separator1.material = BattlePreviewManager.instance.GetRarityMaterial(m_Definition.rarity);
            m_Separator2.material = BattlePreviewManager.instance.GetRarityMaterial(m_Definition.rarity);
            m_RarityBox.material = BattlePreviewManager.instance.GetRarityMaterial(m_Definition.rarity);
            m_TypeBox.material = BattlePreviewManager.instance.GetRarityMaterial(m_Definition.rarity);

            // render name
            RenderFrigateName();

            // render description
            RenderFrigateDescription();

            // render morphology and type (sprite and text)
            RenderMorphologyAndTypeInfo();

            // render frigate
            RenderFrigate();

            // load frigate attributes
            RenderFrigateAttributes();

            // load turret
            RenderTurretInfo();
        }

        /// <summary>
        /// Repeats the Init rendering from the stored m_Frigate and m_Definition without reloading
        /// the attribute blocks. It always switches to the player level, even when the view was
        /// opened for an enemy frigate.
        /// </summary>
        private void RefreshFrigateInfo()
        {
            // get player level
            frigateLvl = Game.PlayerManager.Instance.playerLvl;
            
            // init text
            m_LblSelect.text = Language.Get("SELECT_A_FRIGATE");

            // tint material
            m_ContainerEnd.material = BattlePreviewManager.instance.GetRarityMaterial(m_Definition.rarity);
            m_Separator1.material = BattlePreviewManager.instance.GetRarityMaterial(m_Definition.rarity);
            m_Separator2.material = BattlePreviewManager.instance.GetRarityMaterial(m_Definition.rarity);
            m_RarityBox.material = BattlePreviewManager.instance.GetRarityMaterial(m_Definition.rarity);
            m_TypeBox.material = BattlePreviewManager.instance.GetRarityMaterial(m_Definition.rarity);

            // render name
            RenderFrigateName();

            // render description
            RenderFrigateDescription();

            // render morphology and type (sprite and text)
            RenderMorphologyAndTypeInfo();

            // render frigate
            RenderFrigate();

            // load frigate attributes
            RenderFrigateAttributes();

            // load turret
            RenderTurretInfo();
        }

        private void RenderFrigateName()
        {
            // The name is looked up by frigate id (id 3 gives key FRIGATE_3) and then upper-cased.
            m_LblFrigateName.text = Language.Get("FRIGATE_" + m_Frigate.frigateId).ToUpper();
        }

        private void RenderFrigateDescription()
        {
            m_LblFrigateDescription.text = Language.Get("FRIGATE_DESC_" + m_Frigate.frigateId);
        }

        private void RenderMorphologyAndTypeInfo()
        {
            // The morphology index is fixed here, so every frigate gets the same morphology sprite
            // and TYPE_ text whatever its definition holds.
            int morphType = 4;
            
            // morphology
            m_CardMorphologyIcon.sprite = BattlePreviewManager.instance.GetBigMorphologySprite(morphType);

            // type
            m_LblFrigateSubtitle.color = BattlePreviewManager.instance.GetRarityColour(m_Definition.rarity);
            // The stored level is zero-based and shown one higher with two digits: frigateLvl 4
            // gives "LVL 05/" followed by the type text.
            m_LblFrigateSubtitle.text = "LVL " + (frigateLvl + 1).ToString("00") + "/" + Language.Get("TYPE_" + morphType);

            // rarity
            m_LblFrigateRarity.text = Language.Get("RARITY_" + (int)m_Definition.rarity);
        }

        private void RenderFrigate()
        {
            // delete previous card
            if (m_MainRenderer)
            {
                // The old renderer is told to prepare for destruction before its GameObject is
                // destroyed, so only one main renderer is alive at a time.
                m_MainRenderer.PrepareForDestruction();
                Destroy(m_MainRenderer.gameObject);
            }

            RenderTexture detailRender = BattlePreviewManager.instance.GetDetailRender();

            m_MainRender.texture = detailRender;
            m_MainRenderer = Instantiate<Game.CardRenderer>(m_Definition.LoadDetailRender());
            // Each frigate id gets its own off-screen slot 20 units apart on x, at z 200:
            // frigateId 3 goes to (60, 0, 200).
            m_MainRenderer.transform.position = (Vector3.right * 20 * m_Frigate.frigateId) + new Vector3(0f, 0, 200f);
            m_MainRenderer.transform.parent = MenuManager.instance.renders.transform;
            // Points the spawned renderer at the detail RenderTexture that m_MainRender now
            // displays.
            m_MainRenderer.UpdateRenderer(detailRender);
            
            // reset the render
            m_MainRenderMaterial.SetFloat("_GrayscaleAmount", 0f);
        }

        // quite frigate selection model and back to troops (frigates/spawn tab)
        public void CloseDetailView()
        {
            // turn off
            if (m_MainRenderer)
            {
                // Clean-up follows the same steps as RenderFrigate, so the 3D model doesn't linger
                // after the panel closes.
                m_MainRenderer.PrepareForDestruction();
                Destroy(m_MainRenderer.gameObject);
            }
            MenuManager.instance.CameraArtifact();
            AudioController.Play("soundbeep");

            MenuManager.instance.HideDetailView();
        }

        public void OnRenderDown(bool main)
        {
            // A press puts the chosen renderer into its alternate mode and OnRenderUp switches it
            // back. The secondary renderer exists only once a turret has been rendered.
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

        private void RenderTurret()
        {
            // delete previous card
            if (m_SecondaryRenderer)
            {
                // The old turret renderer is destroyed directly, without the PrepareForDestruction
                // call used for the frigate renderer.
                Destroy(m_SecondaryRenderer.gameObject);
            }

            RenderTexture spawnerRender = BattlePreviewManager.instance.GetSpawnerRender();

            m_SecondaryRender.texture = spawnerRender;
            m_SecondaryRenderer = Instantiate<Game.CardRenderer>(m_TurretDefinition.LoadDetailRender());
            // Turrets sit in a row 200 units above the frigate row so the two never overlap:
            // turret id 2 goes to (40, 200, 200).
            m_SecondaryRenderer.transform.position = (Vector3.right * 20 * m_TurretDefinition.id) + new Vector3(0f, 200f, 200f);
            m_SecondaryRenderer.transform.parent = MenuManager.instance.renders.transform;
            m_SecondaryRenderer.UpdateRenderer(spawnerRender);
            
            // reset the render
            m_SecondaryRenderMaterial.SetFloat("_GrayscaleAmount", 0f);
        }

        private void RenderFrigateAttributes()
        {
            int masterStats;
            string stat;
            float baseValue;
            int index;

            // The number of rows shown comes from the frigate's main-stat list and must not exceed
            // the length of m_MainStats.
            masterStats = m_MainAttributes.mainStats.Count;

            // All rows are hidden first, so rows left over from a frigate with more stats stay
            // hidden.
            DisableFrigatePrimaryStats();

            for (int i = 0; i < masterStats; i++)
            {
                m_MainStats[i].gameObject.SetActive(true);

                stat = m_MainAttributes.mainStats[i].property;
                // An index of -1 means the stat has no upgrade entry, so its row is built with a
                // null attribute and shows only the base value.
                index = m_UpgradeableFrigateAttrib.GetAttributeIndexOf(stat);
                // The base value is the definition's property of the same name, converted to
                // float.
                baseValue = Convert.ToSingle(m_Definition.GetProperty(stat).value);

                if (index != -1)
                {
                    m_MainStats[i].Init(m_UpgradeableFrigateAttrib.attributes[index], stat, baseValue, frigateLvl, true);
                }
                else
                {
                    m_MainStats[i].Init(null, stat, baseValue, frigateLvl, true);
                }
            }
        }

        private void RenderTurretAttributes()
        {
            int masterStats;
            string stat;
            string translationProp;
            float baseValue;
            int index;

            // Works like RenderFrigateAttributes but reads the turret definition and stat blocks,
            // which RenderTurretInfo assigns first.
            masterStats = m_SpawnerAttributes.mainStats.Count;

            DisableTurretStats();

            for (int i = 0; i < masterStats; i++)
            {
                m_SpawnerStats[i].gameObject.SetActive(true);

                stat = m_SpawnerAttributes.mainStats[i].property;
                // Prefers a turret-specific label key when Language has one: turret 7 and stat
                // "range" use "t7_range", otherwise the plain "range".
                if (Language.ContainsKey("t" + m_TurretDefinition.id + "_" + stat))
                {
                    translationProp = "t" + m_TurretDefinition.id + "_" + stat;
                }
                else
                {
                    translationProp = stat;
                }
                // A stat name holding an operator is split around its first operator:
                // "damage/rate" gives position 6, firstStat "damage", operator "/", secondStat
                // "rate".
                int compoundStatPosition = CompoundStat(stat);
                if (compoundStatPosition != -1)
                {
                    string firstStat = stat.Substring(0, compoundStatPosition);
                    string operatorChar = stat.Substring(compoundStatPosition, 1);
                    string secondStat = stat.Substring(compoundStatPosition + 1, stat.Length - (compoundStatPosition + 1));

                    int firstStatIndex = m_UpgradeableTurretAttrib.GetAttributeIndexOf(firstStat);
                    int secondStatIndex = m_UpgradeableTurretAttrib.GetAttributeIndexOf(secondStat);
                    float firstStatValue = Convert.ToSingle(m_TurretDefinition.GetProperty(firstStat).value);
                    float secondStatValue = Convert.ToSingle(m_TurretDefinition.GetProperty(secondStat).value);

                    // The compound row receives both base values and the operator, but only the
                    // first stat's upgrade attribute. It is labelled with the raw stat string
                    // rather than translationProp.
                    m_SpawnerStats[i].InitCompoundStats(m_UpgradeableTurretAttrib.attributes[firstStatIndex], null, stat, firstStatValue, secondStatValue, frigateLvl, operatorChar, false);
                }
                else
                {
                    index = m_UpgradeableTurretAttrib.GetAttributeIndexOf(stat);
                    baseValue = Convert.ToSingle(m_TurretDefinition.GetProperty(stat).value);

                    // this stat is upgradeable
                    if (index != -1)
                    {
                        m_SpawnerStats[i].Init(m_UpgradeableTurretAttrib.attributes[index], translationProp, baseValue, frigateLvl, true);
                    }
                    else // not upgradeable, static
                    {
                        m_SpawnerStats[i].Init(null, translationProp, baseValue, frigateLvl, true);
                    }
                }
            }
        }

        private int CompoundStat(string statToCheck)
        {
            // Returns the index of the first of / * + -, or -1 when none appears. Any stat name
            // with one of these characters, a hyphen included, is treated as compound.
            char[] operators = "/*+-".ToCharArray();
            int foundChar = statToCheck.IndexOfAny(operators);
            return foundChar;
        }
        private void RenderTurretInfo()
        {
            // A null layout means the frigate carries no turret, and the placeholder branch below
            // is shown instead.
            Data.TurretSetLayout turretSetLayout = MenuManager.instance.GetTurretSetLayout(m_Frigate.turretLayoutId);
            
            // this frigate actually come with a turret set
            if (turretSetLayout != null)
            {
                // all turret in the same layout are equal
                m_TurretDefinition = MenuManager.instance.GetTurretDefinition(turretSetLayout.turrets[0].turretId);
                
                // The turret definition must be set before these lookups and before RenderTurret
                // and RenderTurretAttributes, which both read it.
                m_UpgradeableTurretAttrib = Game.DataManager.Instance.gameDatabase.GetUpgradesAttributesFromATurret(m_TurretDefinition.id);
                m_SpawnerAttributes = Game.DataManager.Instance.gameDatabase.GetMainAttributesFromATurret(m_TurretDefinition.id);
               
                m_SpawnerInfo.SetActive(true);
                m_NoSpawnerInfo.SetActive(false);

                // render turret name
                m_LblSecondaryName.text = Language.Get("TURRET_" + m_TurretDefinition.id).ToUpper();

                RenderTurret();

                RenderTurretAttributes();
            }
            else
            {
                m_SpawnerInfo.SetActive(false);
                m_NoSpawnerInfo.SetActive(true);
                // The placeholder text combines the upper-cased frigate name with the
                // NO_TURRET_LAYOUT string.
                m_LblNoSpawnInfo.text = Language.Get("FRIGATE_" +m_Frigate.frigateId).ToUpper()+ " " + Language.Get("NO_TURRET_LAYOUT");
            }
        }

        void Update()
        {
        }

        private void ProccessKeys()
        {
            // Alpha1 lowers and Alpha2 raises the player level by one for a player frigate. Then
            // RefreshFrigateInfo redraws using the player level, which also replaces any enemy
            // level.
            if (Input.GetKeyUp(KeyCode.Alpha1))
            {
                if (!m_EnemyFrigate)
                {
                    Game.PlayerManager.Instance.IncrementPlayerLvl(amount: -1);
                }
                
                RefreshFrigateInfo();
            }
            if (Input.GetKeyUp(KeyCode.Alpha2))
            {
                if (!m_EnemyFrigate)
                {
                    Game.PlayerManager.Instance.IncrementPlayerLvl(amount: +1);
                }
                
                RefreshFrigateInfo();
            }
        }
    }
}
