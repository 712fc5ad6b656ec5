/*
 * Fills a detail screen for one frigate and, when it has a turret layout, for the first turret of
 * that layout. InitFrigateSelectionView is the entry point. It caches the frigate's definition and
 * attribute blocks in fields and tints the frames by rarity. It then calls the render steps in
 * order, each reading those fields, so none of them may run before it. The 3D models are spawned
 * under the menu manager's render holder and drawn into render textures shown through per-view
 * material copies, while the buttons route sound, analytics, saving and navigation through the
 * menu, player and data managers.
 */
using UnityEngine;
using UnityEngine.UI;
using Data;

namespace Interface
{

    public class DetailedFrigateOverview : MonoBehaviour
    {
        [SerializeField] Text m_LblFrigateName;
        [SerializeField] Text m_LblFrigateRarity;
        [SerializeField] Text m_LblFrigateDescription;
        [SerializeField] Text m_LblFrigateSubtitle;
        [SerializeField] Text m_LblNoSpawnInfo;
        [SerializeField] Text m_LblSelect;
        [SerializeField] Text m_LblSecondaryName;
        [SerializeField] Image m_CardMorphologyIcon;
        [SerializeField] RawImage m_MainRender;
        [SerializeField] RawImage m_SecondaryRender;
        [SerializeField] GameObject m_SpawnerInfo;
        [SerializeField] GameObject m_NoSpawnerInfo;

        [SerializeField] GameObject m_StatsHeader;
        [SerializeField] GameObject m_StatsContainer;

        [Header("Object to tint")]
        [SerializeField] Image m_ContainerEnd;
        [SerializeField] Image m_Separator1;
        [SerializeField] Image m_Separator2;
        [SerializeField] Image m_RarityBox;
        [SerializeField] Image m_TypeBox;

        [Header("Frigate Main Stats")]
        [SerializeField] StatDetailView[] m_MainStats;

        [Header("Turret Main Stats")]
        [SerializeField] StatDetailView[] m_SpawnerStats;

        [Header("Secondary stats")]
        [SerializeField] StatReducedView[] m_SecondaryStats;

        [Header("Arrows")]
        [SerializeField] GameObject m_LeftArrow;
        [SerializeField] GameObject m_RightArrow;

        [Header("Unlock stuff")]
        [SerializeField] GameObject m_UnlockStuff;
        [SerializeField] GameObject m_UnlockBtn;
        [SerializeField] GameObject m_UnlockInfo;
        [SerializeField] Text m_UnlockCost;
        /// <summary>
        /// Price read in SetVisibilityUnlockStuff and reused by UnlockBtnClicked, so the button
        /// checks the same cost that the label shows.
        /// </summary>
        private int m_UnlockPriceInGems;

        private FrigateData m_Frigate;
        private Card m_Spawner;
        private PropertyProvider m_Definition;
        private PropertyProvider m_TurretDefinition;
        /// <summary>
        /// Upgrade attribute lists; GetAttributeIndexOf returns -1 for a property with no upgrade,
        /// and the stat view is then initialised with null instead of an attribute.
        /// </summary>
        private UpgradeAttributeBlock m_UpgradeableFrigateAttrib;
        private UpgradeAttributeBlock m_UpgradeableTurretAttrib;
        /// <summary>
        /// Main and secondary stat lists for the frigate and the turret; the turret blocks are
        /// filled only in RenderTurretInfo, and only when the frigate has a turret layout.
        /// </summary>
        private MainStatsBlock m_MainAttributes;
        private MainStatsBlock m_SpawnerAttributes;
        private MainStatsBlock m_MainAdditionalAttrib;
        private MainStatsBlock m_SpawnerAdditionalAttrib;

        Material m_MainRenderMaterial;
        Material m_SecondaryRenderMaterial;

        Game.CardRenderer m_MainRenderer;
        Game.CardRenderer m_SecondaryRenderer;

        /// <summary>
        /// Passed unchanged to the menu manager's next and previous navigation; -1 when the caller
        /// gives no index.
        /// </summary>
        private int m_UnlockedIndex;

        private void Awake()
        {
            // Copies the materials so the _GrayscaleAmount set in RenderFrigate and RenderTurret
            // changes only this view's images, not every graphic that shares the original
            // material.
            m_MainRenderMaterial = Instantiate(m_MainRender.material);
            m_MainRender.material = m_MainRenderMaterial;

            m_SecondaryRenderMaterial = Instantiate(m_SecondaryRender.material);
            m_SecondaryRender.material = m_SecondaryRenderMaterial;
        }

        private void DisableFrigatePrimaryStats()
        {
            // The count of 4 is fixed, so m_MainStats needs at least four entries;
            // RenderFrigateAttributes then re-enables one row per main stat.
            for(int i = 0; i < 4; i++)
            {
                m_MainStats[i].gameObject.SetActive(false);
            }
        }

        private void DisableTurretStats()
        {
            // Same as for the frigate rows, with a fixed count of 3 turret rows.
            for (int i = 0; i < 3; i++)
            {
                m_SpawnerStats[i].gameObject.SetActive(false);
            }
        }

        private void DisableSecondaryStats()
        {
            for (int i = 0; i < m_SecondaryStats.Length; i++)
            {
                m_SecondaryStats[i].gameObject.SetActive(false);
            }
        }

        void SetArrowVisibility()
        {
            // Navigation is offered only when there are at least two filtered frigates and this
            // one is marked unlocked in its data; a null list is treated like an empty one.
            if (Game.DataManager.Instance.filteredFrigates == null || Game.DataManager.Instance.filteredFrigates.Count <= 1 || !m_Frigate.unlocked)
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

        public void InitFrigateSelectionView(FrigateData frigate, int unlockedIndex = -1)
        {
            m_Frigate = frigate;
            m_UnlockedIndex = unlockedIndex;
            // Every definition and attribute block is loaded first, because the Render methods
            // below read them from fields rather than taking arguments.
            m_Definition = Core.Singleton<MenuManager>.instance.GetFrigateDefinition(m_Frigate.frigateId);
            m_UpgradeableFrigateAttrib = Game.DataManager.Instance.gameDatabase.GetUpgradesAttributesFromAFrigate(m_Frigate.frigateId);
            m_MainAttributes = Game.DataManager.Instance.gameDatabase.GetMainAttributesFromAFrigate(m_Frigate.frigateId);
            m_MainAdditionalAttrib = Game.DataManager.Instance.gameDatabase.GetSecondaryAttributesFromAFrigate(m_Frigate.frigateId);

            m_LblSelect.text = Language.Get("MORE_STATS");
            
            // The extra stats header and container show only when the frigate has at least one
            // secondary stat.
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

            //Rarity Box With His Colour
            m_ContainerEnd.material = Core.Singleton<BattlePreviewManager>.instance.GetRarityMaterial(m_Definition.rarity);
            m_Separator1.material = Core.Singleton<BattlePreviewManager>.instance.GetRarityMaterial(m_Definition.rarity);
            m_Separator2.material = Core.Singleton<BattlePreviewManager>.instance.GetRarityMaterial(m_Definition.rarity);
            m_RarityBox.material = Core.Singleton<BattlePreviewManager>.instance.GetRarityMaterial(m_Definition.rarity);
            m_TypeBox.material = Core.Singleton<BattlePreviewManager>.instance.GetRarityMaterial(m_Definition.rarity);
  

            // Order matters: RenderTurretInfo sets the turret fields its own render steps read,
            // and SetVisibilityUnlockStuff stores the price that UnlockBtnClicked checks.
            RenderFrigateName();
            RenderFrigateDescription();
            RenderMorphologyAndTypeInfo();
            RenderFrigate();
            RenderFrigateAttributes();
            RenderTurretInfo();

            SetArrowVisibility();

            SetVisibilityUnlockStuff();
        }

        void SetVisibilityUnlockStuff()
        {
            // Lock state here comes from the player manager, while SetArrowVisibility reads the
            // unlocked flag on the frigate data.
            bool unlocked = Game.PlayerManager.Instance.FrigateUnlocked(m_Frigate.frigateId);

            m_UnlockBtn.SetActive(!unlocked);
            m_UnlockStuff.SetActive(!unlocked);
            m_UnlockInfo.SetActive(!unlocked);

            if (!unlocked)
            {
                m_UnlockPriceInGems = m_Frigate.unlockCost;
                m_UnlockCost.text = m_UnlockPriceInGems.ToString();

                // The cost label turns red when the player's gems are below the price, for example
                // 150 gems against a cost of 200, and stays white at 200 or more.
                if (Game.PlayerManager.Instance.playerGems >= m_UnlockPriceInGems)
                    m_UnlockCost.color = Color.white;
                else
                    m_UnlockCost.color = Color.red;
            }
        }

        /// <summary>
        /// Fills the reduced stat rows from the secondary attribute blocks: first the frigate's,
        /// then, when a layout exists, the turret's with a turret label prefix.
        /// </summary>
        void RenderSecondayAttributes()
        {
            // Hides every row first, so rows left over from a frigate with more stats do not stay
            // visible.
            DisableSecondaryStats();

            int framePrimarylength = m_MainAdditionalAttrib.mainStats.Count;
            string framePrimaryProperty;
            string frigatePrimaryPropertyToLanguage;
            int upgradePrimaryIndex;

            string spawnerProperty;
            string spawnerPropertyToLanguage;
            int upgradeSpawnerIndex;

            // Empty prefix for the frigate rows; it is set to the localised turret label plus a
            // slash before the turret loop.
            string source = string.Empty;
            int spawnerPrimarylength;

            float valueBase;

            for (int i = 0; i < framePrimarylength; ++i)
            {
                m_SecondaryStats[i].gameObject.SetActive(true);

                framePrimaryProperty = m_MainAdditionalAttrib.mainStats[i].property;
                upgradePrimaryIndex = m_UpgradeableFrigateAttrib.GetAttributeIndexOf(framePrimaryProperty);

                // Prefers a frigate-specific language key: for frigate 7 and property speed it
                // uses f7_speed when that key exists, otherwise the bare property name.
                if (Language.ContainsKey("f" + m_Frigate.frigateId + "_" + framePrimaryProperty))
                {
                    frigatePrimaryPropertyToLanguage = "f" + m_Frigate.frigateId + "_" + framePrimaryProperty;
                }
                else
                {
                    frigatePrimaryPropertyToLanguage = framePrimaryProperty;
                }

                valueBase = System.Convert.ToSingle(m_Definition.GetProperty(framePrimaryProperty).value);


                if (upgradePrimaryIndex != -1)
                {
                    // The (i % 2) == 0 flag alternates from row to row and is true on even
                    // indices; the last argument is the maximum card level for this rarity.
                    m_SecondaryStats[i].InitStatReducedView(m_UpgradeableFrigateAttrib.attributes[upgradePrimaryIndex], frigatePrimaryPropertyToLanguage, valueBase, Game.PlayerManager.Instance.playerLvl, (i % 2) == 0, source, framePrimaryProperty, Game.DataManager.Instance.gameDatabase.GetMaxCardLvl(m_Definition.rarity));
                }
                else
                {
                    m_SecondaryStats[i].InitStatReducedView(null, frigatePrimaryPropertyToLanguage, valueBase, Game.PlayerManager.Instance.playerLvl, (i % 2) == 0, source, framePrimaryProperty, Game.DataManager.Instance.gameDatabase.GetMaxCardLvl(m_Definition.rarity));


                }

            }

            // Turret rows are added only when the frigate has a turret layout, the same condition
            // under which RenderTurretInfo fills the turret blocks.
            TurretSetLayout layout = Core.Singleton<MenuManager>.instance.GetTurretSetLayout(m_Frigate.turretLayoutId);

            if (layout != null)
            {

                spawnerPrimarylength = m_SpawnerAdditionalAttrib.mainStats.Count;
                source = Language.Get("TURRET") + "/";
                // The loop index continues from the frigate row count, so activation and the
                // alternating flag carry on the count, while property lookup subtracts
                // framePrimarylength: with 3 frigate stats and 2 turret stats, i runs 3 and 4 and
                // reads turret stats 0 and 1.
                for (int i = framePrimarylength; i < (framePrimarylength + spawnerPrimarylength); ++i)
                {
                    m_SecondaryStats[i].gameObject.SetActive(true);


                    spawnerProperty = m_SpawnerAdditionalAttrib.mainStats[i - framePrimarylength].property;
                    upgradeSpawnerIndex = m_UpgradeableTurretAttrib.GetAttributeIndexOf(spawnerProperty);

                    valueBase = System.Convert.ToSingle(m_Definition.GetProperty(spawnerProperty).value);

                    // Turret-specific keys use a t prefix with the frigate id, such as t7_range,
                    // falling back to the bare property name.
                    if (Language.ContainsKey("t" + m_Frigate.frigateId + "_" + spawnerProperty))
                    {
                        spawnerPropertyToLanguage = "t" + m_Frigate.frigateId + "_" + spawnerProperty;
                    }
                    else
                    {
                        spawnerPropertyToLanguage = spawnerProperty;
                    }

                    if (upgradeSpawnerIndex != -1)
                    {

                        m_SecondaryStats[i - framePrimarylength].InitStatReducedView(m_UpgradeableTurretAttrib.attributes[upgradeSpawnerIndex], spawnerPropertyToLanguage, valueBase, Game.PlayerManager.Instance.playerLvl, (i % 2) == 0, source, spawnerProperty, Game.DataManager.Instance.gameDatabase.GetMaxCardLvl(m_Definition.rarity));


                    }
                    else
                    {
                        m_SecondaryStats[i - framePrimarylength].InitStatReducedView(null, spawnerPropertyToLanguage, valueBase, Game.PlayerManager.Instance.playerLvl, (i % 2) == 0, source, spawnerProperty, Game.DataManager.Instance.gameDatabase.GetMaxCardLvl(m_Definition.rarity));

                    }


                }
            }





        }

        void RenderFrigateName()
        {
            // The name comes from a language key built from the frigate id, such as FRIGATE_7, and
            // is shown in upper case.
            m_LblFrigateName.text = Language.Get("FRIGATE_" + m_Frigate.frigateId).ToUpper();
        }

        void RenderFrigateDescription()
        {
            m_LblFrigateDescription.text = Language.Get("FRIGATE_DESC_" + m_Frigate.frigateId);
        }

        void RenderMorphologyAndTypeInfo()
        {
            // The same fixed type value picks both the big morphology sprite and the TYPE_ label
            // key.
            int frigateType = 4;
            m_CardMorphologyIcon.sprite = Core.Singleton<BattlePreviewManager>.instance.GetBigMorphologySprite(frigateType);
            m_LblFrigateSubtitle.color = Core.Singleton<BattlePreviewManager>.instance.GetRarityColour(m_Definition.rarity);
            // Shows the player level plus one, zero-padded to two digits: playerLvl 4 gives LVL
            // 05/ followed by the type label.
            m_LblFrigateSubtitle.text = "LVL " + (Game.PlayerManager.Instance.playerLvl + 1).ToString("00") + "/" + Language.Get("TYPE_" + frigateType);
            // Rarity is cast to its integer value to build the key, such as RARITY_2.
            m_LblFrigateRarity.text = Language.Get("RARITY_" + (int)m_Definition.rarity);
        }

        void RenderFrigate()
        {
            // Tears down any previous model first, calling PrepareForDestruction before Destroy,
            // so re-initialising the view does not leave the old model in the scene.
            if (m_MainRenderer)
            {
                m_MainRenderer.PrepareForDestruction();
                Destroy(m_MainRenderer.gameObject);
            }

            RenderTexture detailRender = Core.Singleton<BattlePreviewManager>.instance.GetDetailRender();
            m_MainRender.texture = detailRender;

            m_MainRenderer = Instantiate(m_Definition.LoadDetailRender());
            // Each frigate gets its own spot, 20 units apart along x at z 200: frigate 3 goes to
            // (60, 0, 200).
            m_MainRenderer.transform.position = ((Vector3.right * 20f) * m_Frigate.frigateId) + new Vector3(0.0f, 0.0f, 200f);
            m_MainRenderer.transform.parent = Core.Singleton<MenuManager>.instance.renders.transform;

            // Binds the spawned model to the render texture that m_MainRender displays.
            m_MainRenderer.UpdateRenderer(detailRender);          
            // A grayscale amount of zero draws the model in full colour on this view's material
            // copy.
            m_MainRenderMaterial.SetFloat("_GrayscaleAmount", 0f);
        }

        /// <summary>
        /// Pressing a render switches its renderer's mode on and releasing switches it off; main
        /// selects the frigate model, otherwise the turret model is used.
        /// </summary>
        public void OnRenderDown(bool main)
        {
            if (main) m_MainRenderer.ChangeMode(true);
            else m_SecondaryRenderer.ChangeMode(true);
        }

        public void OnRenderUp(bool main)
        {
            if (main) m_MainRenderer.ChangeMode(false);
            else m_SecondaryRenderer.ChangeMode(false);
        }

        void RenderTurret()
        {

            if (m_SecondaryRenderer)
            {
                Destroy(m_SecondaryRenderer.gameObject);
            }

            RenderTexture detailRender = Core.Singleton<BattlePreviewManager>.instance.GetSpawnerRender();
            m_SecondaryRender.texture = detailRender;

            m_SecondaryRenderer = Instantiate(m_TurretDefinition.LoadDetailRender());
            // Turret models sit at y 200, apart from frigate models at y 0, and are again spaced
            // 20 units per id: turret 2 goes to (40, 200, 200).
            m_SecondaryRenderer.transform.position = ((Vector3.right * 20f) * m_TurretDefinition.id) + new Vector3(0.0f, 200f, 200f);
            m_SecondaryRenderer.transform.parent = Core.Singleton<MenuManager>.instance.renders.transform;
            m_SecondaryRenderer.UpdateRenderer(detailRender);

            m_SecondaryRenderMaterial.SetFloat("_GrayscaleAmount", 0f);

        }

        void RenderFrigateAttributes()
        {
            // Activates one main stat row per main attribute and fills it with the base value, the
            // upgrade attribute when one exists, and the player level; there must be no more
            // attributes than rows.
            int empiricalLength = m_MainAttributes.mainStats.Count;
            string empiricalProperty;
            string empiricalPropertyToLanguage;


            DisableFrigatePrimaryStats();


            int upgradeIndex;
            float valueBase;

            for (int i = 0; i < empiricalLength; ++i)
            {
                m_MainStats[i].gameObject.SetActive(true);

                empiricalProperty = m_MainAttributes.mainStats[i].property;

                if (Language.ContainsKey("f" + m_Frigate.frigateId + "_" + empiricalProperty))
                {
                    empiricalPropertyToLanguage = "f" + m_Frigate.frigateId + "_" + empiricalProperty;
                }
                else
                {
                    empiricalPropertyToLanguage = empiricalProperty;
                }

                upgradeIndex = m_UpgradeableFrigateAttrib.GetAttributeIndexOf(empiricalProperty);
                valueBase = System.Convert.ToSingle(m_Definition.GetProperty(empiricalProperty).value);

                if (upgradeIndex != -1)
                {
                    m_MainStats[i].Init(m_UpgradeableFrigateAttrib.attributes[upgradeIndex], empiricalPropertyToLanguage, valueBase, Game.PlayerManager.Instance.playerLvl, false);
                }
                else
                {
                    m_MainStats[i].Init(null, empiricalPropertyToLanguage, valueBase, Game.PlayerManager.Instance.playerLvl, false);
                }
            }
        }

        public void CloseBtnClicked()
        {
            // Destroys the frigate model before asking the menu manager to clean the renders and
            // return to the collection.
            AudioController.Play("soundbeep");

            if (m_MainRenderer)
            {
                m_MainRenderer.PrepareForDestruction();
                Destroy(m_MainRenderer.gameObject);
            }

            Core.Singleton<MenuManager>.instance.CameraArtifact();
            Core.Singleton<MenuManager>.instance.CleanRenders();
            Core.Singleton<MenuManager>.instance.ReturnToCollection();
        }


        void RenderTurretAttributes()
        {
            // Works like RenderFrigateAttributes but for the turret, and also handles compound
            // properties whose name joins two properties with an operator.
            int empiricalLength = m_SpawnerAttributes.mainStats.Count;
            string empiricalProperty;
            string empiricalPropertyToLanguage;

            DisableTurretStats();

            for (int i = 0; i < empiricalLength; ++i)
            {
                m_SpawnerStats[i].gameObject.SetActive(true);

                empiricalProperty = m_SpawnerAttributes.mainStats[i].property;

                // Turret keys here are built from the turret id, such as t5_damage.
                if (Language.ContainsKey("t" + m_TurretDefinition.id + "_" + empiricalProperty))
                {
                    empiricalPropertyToLanguage = "t" + m_TurretDefinition.id + "_" + empiricalProperty;
                }
                else
                {
                    empiricalPropertyToLanguage = empiricalProperty;
                }

                // A property containing /, *, + or - is split around the first such character: for
                // damage/rate, compound is 6, which gives damage, / and rate.
                int compound = CompoundStat(empiricalProperty);

                if (compound != -1)
                {
                    string toSplit1 = empiricalProperty.Substring(0, compound);
                    string toSplit2 = empiricalProperty.Substring(compound, 1);
                    string toSplit3 = empiricalProperty.Substring(compound + 1, empiricalProperty.Length - (compound + 1));

                    int upgradeIndex1 = m_UpgradeableTurretAttrib.GetAttributeIndexOf(toSplit1);
                    int upgradeIndex2 = m_UpgradeableTurretAttrib.GetAttributeIndexOf(toSplit3);

                    // Both halves must exist as properties on the turret definition, since each is
                    // read as a base value.
                    float toSplit1Value = System.Convert.ToSingle(m_TurretDefinition.GetProperty(toSplit1).value);
                    float toSplit3Value = System.Convert.ToSingle(m_TurretDefinition.GetProperty(toSplit3).value);

                    // Compound rows receive the left operand's upgrade attribute when it has one,
                    // the raw property name as label, both base values and the operator character.
                    m_SpawnerStats[i].InitCompoundStats(upgradeIndex1 != -1 ? m_UpgradeableTurretAttrib.attributes[upgradeIndex1] : null, null, empiricalProperty, toSplit1Value, toSplit3Value, Game.PlayerManager.Instance.playerLvl, toSplit2, false);
                }
                else
                {
                    int upgradeIndex = m_UpgradeableTurretAttrib.GetAttributeIndexOf(empiricalProperty);
                    float valueBase = System.Convert.ToSingle(m_TurretDefinition.GetProperty(empiricalProperty).value);

                    if (upgradeIndex != -1)
                    {
                        m_SpawnerStats[i].Init(m_UpgradeableTurretAttrib.attributes[upgradeIndex], empiricalPropertyToLanguage, valueBase, Game.PlayerManager.Instance.playerLvl, false);
                    }
                    else
                    {
                        m_SpawnerStats[i].Init(null, empiricalPropertyToLanguage, valueBase, Game.PlayerManager.Instance.playerLvl, false);
                    }
                }
            }
        }

        int CompoundStat(string statToCheck)
        {
            // Returns the index of the first operator character, or -1 when the name has none.
            char[] operand = "/*+-".ToCharArray();
            int result = statToCheck.IndexOfAny(operand);

            return result;
        }

        void RenderTurretInfo()
        {
            // Only the first turret of the layout is shown, so the layout needs at least one
            // turret.
            TurretSetLayout layout = Core.Singleton<MenuManager>.instance.GetTurretSetLayout(m_Frigate.turretLayoutId);

            if (layout != null)
            {
                // The turret definition and attribute blocks must be set before RenderTurret and
                // RenderTurretAttributes run, because both read them.
                m_TurretDefinition = Core.Singleton<MenuManager>.instance.GetTurretDefinition(layout.turrets[0].turretId);
                m_UpgradeableTurretAttrib = Game.DataManager.Instance.gameDatabase.GetUpgradesAttributesFromATurret(m_TurretDefinition.id);
                m_SpawnerAttributes = Game.DataManager.Instance.gameDatabase.GetMainAttributesFromATurret(m_TurretDefinition.id);
                m_SpawnerAdditionalAttrib = Game.DataManager.Instance.gameDatabase.GetSecondaryAttributesFromATurret(m_TurretDefinition.id);

                m_SpawnerInfo.SetActive(true);
                m_NoSpawnerInfo.SetActive(false);

                m_LblSecondaryName.text = Language.Get("TURRET_" + m_TurretDefinition.id).ToUpper();
                RenderTurret();
                RenderTurretAttributes();
            }
            else
            {
                m_SpawnerInfo.SetActive(false);
                m_NoSpawnerInfo.SetActive(true);
                // Without a layout, the fallback panel shows the frigate name followed by the
                // NO_TURRET_LAYOUT text.
                m_LblNoSpawnInfo.text = Language.Get("FRIGATE_" + m_Frigate.frigateId).ToUpper() + " " + Language.Get("NO_TURRET_LAYOUT");
            }
        }

        public void RightArrowClicked()
        {
            AudioController.Play("soundbeep");
            Core.Singleton<MenuManager>.instance.CameraArtifact();
            Core.Singleton<MenuManager>.instance.CleanRenders();
            // The menu manager picks the next frigate from the index given at initialisation.
            Core.Singleton<MenuManager>.instance.ShowNextFrigateOverview(m_UnlockedIndex);
        }

        public void LeftArrowClicked()
        {
            AudioController.Play("soundbeep");
            Core.Singleton<MenuManager>.instance.CameraArtifact();
            Core.Singleton<MenuManager>.instance.CleanRenders();
            Core.Singleton<MenuManager>.instance.ShowPreviusFrigateOverview(m_UnlockedIndex);
        }

        public void UnlockBtnClicked()
        {
            // Uses the price cached by SetVisibilityUnlockStuff, so this must come after
            // InitFrigateSelectionView; the unlock goes ahead when the gems exactly equal the
            // price.
            if (Game.PlayerManager.Instance.playerGems >= m_UnlockPriceInGems)
            {
                Core.Singleton<Metrics.AnalyticsHelper>.instance.LogEvent("DetailedFrigateView", "UnlockBtnClicked", "Unlocked_Frigate_" + m_Frigate.frigateId, m_UnlockPriceInGems);
                AudioController.Play("soundbeep");
                Core.Singleton<MenuManager>.instance.CameraArtifact();
                // Passes the negative price to the gems animation, then hides the unlock controls,
                // unlocks the frigate and saves.
                Core.Singleton<MenuManager>.instance.GemsAnimation(-m_UnlockPriceInGems);
                m_UnlockBtn.SetActive(false);
                m_UnlockStuff.SetActive(false);
                m_UnlockInfo.SetActive(false);
                Game.PlayerManager.Instance.UnlockGameFrigate(m_Frigate.frigateId);
                SaveLoadManager.SaveFrigates();
                // For frigate ids 12 and 13 only, the daily reward at index 6 is recycled into a
                // container and saved when it holds a frigate reward.
                if (m_Frigate.frigateId == 12 || m_Frigate.frigateId == 13)
                {

                    if (Game.PlayerManager.Instance.dailyRewards[6].type == DailyRewardType.Frigate)
                    {
                        Game.PlayerManager.Instance.dailyRewards[6].RecicleToContainer();
                        SaveLoadManager.SaveDailyRewads();
                    }
                }
            }
            else
            {
                // Logs the failed attempt with the price, plays the error sound and shows the
                // not-enough-gems warning.
                Core.Singleton<Metrics.AnalyticsHelper>.instance.LogEvent("DetailedFrigateView", "UnlockBtnClicked", "Not_Enough_Gems_For_Frigate_" + m_Frigate.frigateId, m_UnlockPriceInGems);
                AudioController.Play("errorBeep");
                Core.Singleton<MenuManager>.instance.CameraArtifact();
                Core.Singleton<MenuManager>.instance.ShowWarningMessage(Language.Get("NOT_ENOUGH_GEMS"), 0f);
            }
        }

    }
}
