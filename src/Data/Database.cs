/*
 * Serves as the game's single configuration asset. It holds card, turret and frigate definitions,
 * stages, sectors, economy tables and tuning values, and exposes them through read-only
 * properties. Id-based lookups either return null or fall back to a default when nothing matches.
 * Context-menu commands run in the editor and rewrite the stored data in place; CalculateXpLevels,
 * for example, fills the XP and player-level arrays that GetXpGainedForLvl and playerLvlPoints
 * read later. Runtime helpers build random decks and pick enemy levels and sector points with
 * UnityEngine.Random, using DataManager and PlayerManager singletons for win streaks and player
 * level.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Game;

namespace Data
{
    /// <summary>
    /// A ScriptableObject asset that can be created from the Create menu under Custom/Database.
    /// Every property returns the stored List or array reference itself, not a copy, so a caller
    /// that changes a returned collection changes the asset's data.
    /// </summary>
    [CreateAssetMenu(menuName = "Custom/Database")]
    public class Database : ScriptableObject
    {
        //------------------------
        //-------CARD AND FRIGATE DEFINITIONS
        //------------------------

        [Header("Definitions")]
        [SerializeField]
        List<CardDefinition> m_CardDefinitions;
        /// <summary>
        /// The definition lists are searched linearly by id in GetCardDefinition,
        /// GetTurretDefinition and GetFrigateDefinition. If two entries share an id, the one
        /// earlier in the list wins. The editor commands below walk these same lists and edit their
        /// properties in place.
        /// </summary>
        [SerializeField]
        List<TurretDefinition> m_TurretDefinitions;
        [SerializeField]
        List<FrigateDefinition> m_FrigateDefinitions;
        [SerializeField]
        List<TurretSetLayout> m_TurretSetLayouts;
        [Header("FONTS LANGUAGE TRANSLATIONS")]
        [SerializeField]
        List<LanguageDefinition> m_LanguageFonts;


        /// <summary>
        /// These getters hand out the live lists. Sorting or editing them through a getter changes
        /// what every later lookup in this class sees.
        /// </summary>
        public List<CardDefinition> cardDefinitions { get { return m_CardDefinitions; } }
        public List<TurretDefinition> turretDefinitions { get { return m_TurretDefinitions; } }
        public List<FrigateDefinition> frigateDefinitions { get { return m_FrigateDefinitions; } }
        public List<TurretSetLayout> turretSetLayouts { get { return m_TurretSetLayouts; } }
        public List<LanguageDefinition> languageFonts { get { return m_LanguageFonts; } }

        /// <summary>
        /// Campaign and tutorial stage lists. OrderStagesById sorts all four of them in place by
        /// id.
        /// </summary>
        [Header("Campaign")]
        [SerializeField]
        List<Stage> m_Stages;
        [SerializeField]
        List<Stage> m_PlayerStages;

        [Header("Tutorial")]
        [SerializeField]
        List<Stage> m_TutorialStages;
        [SerializeField]
        List<Stage> m_TutorialPlayerStages;

        public List<Stage> stages { get { return m_Stages; } }
        public List<Stage> playerStages { get { return m_PlayerStages; } }
        public List<Stage> tutorialStages { get { return m_TutorialStages; } }
        public List<Stage> tutorialPlayerStages { get { return m_TutorialPlayerStages; } }

        /// <summary>
        /// Searched by GetStageDefinition, which returns the first entry with a matching id or
        /// null.
        /// </summary>
        [Header("STAGE LIST")]
        [SerializeField]
        List<StageDefinition> m_GameStages;

        //------------------------
        //-------GAME EVENTS DEFINITION
        //------------------------
        [Header("GameEvents")]
        [SerializeField]
        List<GameEventDefinition> m_GameEventDefinitions;

        public List<GameEventDefinition> gameEventDefinitions { get { return m_GameEventDefinitions; } }

        /// <summary>
        /// Per-frigate player data keyed by frigateId. ExtractUnlockedFrigates filters it by its
        /// unlocked flag. FilterFrigatesByMaxSector filters it by its selectable flag and by the
        /// sector requirement on the matching FrigateDefinition.
        /// </summary>
        [Header("Frigate Content")]
        [SerializeField]
        List<FrigateData> m_Frigates;
        [SerializeField]
        int[] m_InitialUnlockedFrigates;

        /// <summary>
        /// m_GameCards.fieldCardsIds is the card pool that GetCardCollection turns into Card
        /// objects, and it also decides which cards CalculateXpLevels counts when it sizes the
        /// player XP curve.
        /// </summary>
        [Header("Game Configuration")]

        [SerializeField]
        GameCards m_GameCards;
        [SerializeField]
        int m_AmbushTime;
        [SerializeField]
        int m_AmbushWarningTime;

        [Header("Player Initial currencies")]
        [SerializeField]
        int m_PlayerInitialCoins;
        [SerializeField]
        int m_PlayerInitialElixir;
        [SerializeField]
        int m_PlayerInitialGems;

        /// <summary>
        /// Crate-opening tuning. shipProbability is derived from m_ElixirProbability rather than
        /// stored on its own.
        /// </summary>
        [Header("OPEN CRATE REWARDS")]
        [Tooltip("Elixir probability value between 0 and 1")]
        [SerializeField]
        float m_ElixirProbability;
        [Tooltip("Probability for each rarity (value between 0 and 1)")]
        [SerializeField]
        float[] m_RarityProbabilities;
        [SerializeField]
        int[] m_ElixirsPerRarity;
        [SerializeField]
        float[] m_ElixirsProbabilities;

        /// <summary>
        /// Upgrade blocks, one per card, frigate or turret id. BuildUpgrades overwrites their
        /// per-level amounts from base property values. The GetUpgradesAttributesFrom... lookups
        /// read them and hand back a new empty block when an id has no entry.
        /// </summary>
        [Header("LEVEL UP (UPGRADE ATTRIBUTES)")]
        [SerializeField]
        List<UpgradeAttributeBlock> m_CardsUpgrades;
        [SerializeField]
        List<UpgradeAttributeBlock> m_FrigateUpgrades;
        [SerializeField]
        List<UpgradeAttributeBlock> m_TurretsUpgrades;

        /// <summary>
        /// Main and secondary stat blocks are keyed by id. They are read by the
        /// GetMainAttributesFrom... and GetSecondaryAttributesFrom... lookups and sorted by
        /// OrderStats.
        /// </summary>
        [Header("MAIN ATTRIBUTES")]
        [SerializeField]
        List<MainStatsBlock> m_CardsMainStats;
        [SerializeField]
        List<MainStatsBlock> m_FrigateMainStats;
        [SerializeField]
        List<MainStatsBlock> m_TurretsMainStats;

        [Header("SECONDARY ATTRIBUTES")]
        [SerializeField]
        List<MainStatsBlock> m_CardsSecondaryStats;
        [SerializeField]
        List<MainStatsBlock> m_FrigateSecondaryStats;
        [SerializeField]
        List<MainStatsBlock> m_TurretsSecondaryStats;

        public GameCards gameCards { get { return m_GameCards; } }
        public int ambushTime { get { return m_AmbushTime; } }
        public string[] supportLanguages { get { return m_SupportLanguages; } }
        public int ambushWarningTime { get { return m_AmbushWarningTime; } }
        public float elixirProbability { get { return m_ElixirProbability; } }
        public float[] rarityProbabilities { get { return m_RarityProbabilities; } }
        public int[] elixirsPerRarity { get { return m_ElixirsPerRarity; } }
        public float[] elixirsProbabilities { get { return m_ElixirsProbabilities; } }
        /// <summary>
        /// The complement of the elixir probability. For example, an elixir probability of 0.3
        /// gives 0.7 here. Any value outside 0 to 1 would produce a result outside that range too.
        /// </summary>
        public float shipProbability { get { return 1 - m_ElixirProbability; } }
        public List<StageDefinition> gameStages { get { return m_GameStages; } }
        public List<FrigateData> frigates { get { return m_Frigates; } }
        public int[] initialUnlockedFrigates { get { return m_InitialUnlockedFrigates; } }
        public int playerInitialCoins { get { return m_PlayerInitialCoins; } }
        public int playerInitialElixir { get { return m_PlayerInitialElixir; } }
        public int playerInitialGems { get { return m_PlayerInitialGems; } }
        public bool unlockAllCards { get { return m_UnlockAllCards; } }
        public bool unlockAllFrigates { get { return m_UnlockAllFrigates; } }
        public bool randomBattles { get { return m_RandomBattles; } }
        public bool cardsToMaxLevel { get { return m_CardsToMaxLevel; } }

        /// <summary>
        /// For every card that refers to another card through an "event_spawn_id" or
        /// "spawner_entity_id" property, copies the referring card's rarity onto the referenced
        /// card. "event_spawn_id" is checked first, and a card with neither property is skipped.
        /// The cards are processed in list order, so in a chain of references a later step can
        /// overwrite a rarity that an earlier step just copied.
        /// </summary>
        [ContextMenu("Fix Rarities")]
        void FixRarities()
        {
            foreach (CardDefinition def in this.m_CardDefinitions)
            {
                DataProperty prop = def.GetProperty("event_spawn_id");
                if (prop == null)
                    prop = def.GetProperty("spawner_entity_id");
                if (prop == null)
                    continue;
                // Takes the first definition whose id equals the property's int value. If there is
                // no such card, nothing changes for this card.
                CardDefinition card = m_CardDefinitions.FirstOrDefault(x => x.id == prop.intValue);
                if (card != null)
                    card.rarity = def.rarity;
            }
        }

        /// <summary>
        /// Rescales balance properties on every card definition in place: cost becomes the floor of
        /// 70% of itself, speed is multiplied by 1.5, and both projectile_speed and rate by 1.3.
        /// For example, a cost of 13 becomes floor(9.1) = 9. Each run compounds on the previous
        /// result, and properties a card lacks are skipped.
        /// </summary>
        [ContextMenu("PROPOSAL")]
        void RandomBalance()
        {
            foreach (CardDefinition def in this.m_CardDefinitions)
            {
                DataProperty cost = def.GetProperty("cost");
                if (cost != null)
                    cost.floatValue = Mathf.Floor(cost.floatValue * 0.7f);

                DataProperty speed = def.GetProperty("speed");
                if (speed != null)
                    speed.floatValue = speed.floatValue * 1.5f;

                DataProperty projectile_speed = def.GetProperty("projectile_speed");
                if (projectile_speed != null)
                    projectile_speed.floatValue = projectile_speed.floatValue * 1.3f;

                DataProperty rate = def.GetProperty("rate");
                if (rate != null)
                    rate.floatValue = rate.floatValue * 1.3f;
            }
        }

        /// <summary>
        /// Asks each card, then each turret, then each frigate definition to load its properties
        /// from its entity, through the private single-provider overload.
        /// </summary>
        [ContextMenu("Import properties from prefabs")]
        public void ImportPropertiesFromPrefabs()
        {
            foreach (CardDefinition def in this.m_CardDefinitions)
            {
                ImportPropertiesFromPrefabs(def);
            }
            foreach (TurretDefinition def in this.m_TurretDefinitions)
            {
                ImportPropertiesFromPrefabs(def);
            }
            foreach (FrigateDefinition def in this.m_FrigateDefinitions)
            {
                ImportPropertiesFromPrefabs(def);
            }
        }
        /// <summary>
        /// Ascending-id comparers passed to List.Sort by the Order... menu commands. List.Sort is
        /// not stable, so entries with equal ids may end up in any order relative to each other.
        /// </summary>
        int CardSort(CardDefinition a, CardDefinition b)
        {
            return a.id.CompareTo(b.id);
        }
        int UpgradeSort(UpgradeAttributeBlock a, UpgradeAttributeBlock b)
        {
            return a.id.CompareTo(b.id);
        }
        int StatsSort(MainStatsBlock a, MainStatsBlock b)
        {
            return a.id.CompareTo(b.id);
        }

        int StageSort(Stage a, Stage b)
        {
            return a.id.CompareTo(b.id);
        }

        //------------------
        //Developer Tweaks
        //------------------
        [Header("FRIGATE REWARD")]
        [SerializeField]
        float m_ProbFrigateReward;


        /// <summary>
        /// Maps ZH to 0, JA to 1 and KO to 2. Every other language code, including any added later,
        /// maps to 3.
        /// </summary>
        public int GetLanguageDefinitionIndex(LanguageCode code)
        {
            if (code == LanguageCode.ZH)
                return 0;
            else if (code == LanguageCode.JA)
                return 1;
            else if (code == LanguageCode.KO)
                return 2;
            else
                return 3;
        }

        [Header("STORE - IN APP PURCHASES (DEFAULT)")]
        [SerializeField]
        string m_DefaultCurrency = "EUR";

        /// <summary>
        /// Test switches, exposed through resetGame, unlockAllCards and unlockAllFrigates. The
        /// switches randomBattles and cardsToMaxLevel are declared further down.
        /// </summary>
        [Header("ONLY FOR TEST")]
        [SerializeField]
        bool m_ResetGame;

        [SerializeField]
        bool m_UnlockAllCards;
        [SerializeField]
        bool m_UnlockAllFrigates;


        /// <summary>
        /// For every upgrade block, finds the provider with the same id and sets each listed
        /// attribute's per-level amount to the provider's base value of that property, times
        /// amount, times a rarity multiplier. The result is rounded up. Blocks with no matching
        /// provider and attributes naming a missing property are logged and skipped, so their
        /// amounts keep their old values.
        /// </summary>
        void BuildUpgrades<T>(List<T> providers, List<UpgradeAttributeBlock> upgrades, float amount, bool perRarity = false) where T : PropertyProvider
        {
            // PER LEVEL
            foreach (UpgradeAttributeBlock uab in upgrades)
            {
                // Matches on id, so the upgrade list and the provider list must use the same id
                // space. Only the first provider with that id is used.
                T pp = providers.FirstOrDefault(c => c.id == uab.id);
                if (pp == null)
                {
                    Debug.LogWarning("Couldn't find property provider " + uab.id);
                    continue;
                }
                // A provider with Undefined rarity is only warned about. It is still processed,
                // with a multiplier of 1.
                if (pp.rarity == RarityType.Undefined)
                    Debug.LogWarning(pp.id + " has incorrect rarity");
                // With perRarity set, the multiplier is the rarity's integer value plus one. A
                // rarity whose value is 2 scales by 3; without perRarity, or for Undefined, the
                // multiplier is 1.
                float rm = (pp.rarity == RarityType.Undefined || !perRarity) ? 1.0f : (int)pp.rarity + 1;
                foreach (UpgradeAttribute ua in uab.attributes)
                {
                    DataProperty prop = pp.GetProperty(ua.property);
                    if (prop == null)
                    {
                        Debug.LogWarning("Couldn't find property " + ua.property + " in card definition " + uab.id);
                        continue;
                    }

                    // Only Float and Int properties can produce an amount. Any other type is
                    // logged, and that attribute's amount stays unchanged.
                    switch (prop.type)
                    {
                        case PropertyValueType.Float:
                            // For example, a base value of 7 with amount 0.2 and multiplier 1
                            // gives 1.4. That is not whole, so the warning fires and Ceil stores
                            // 2.
                            float val = prop.floatValue * amount * rm;
                            if (val != (int)val)
                                Debug.LogWarning("Non-integer value! Will round up (" + prop.name + " on " + uab.id + ")");
                            ua.amount = Mathf.Ceil(val);
                            break;
                        case PropertyValueType.Int:
                            // Int properties go through float arithmetic, so an int base of 10
                            // with amount 0.2 and multiplier 3 gives 6 when the float product
                            // comes out whole.
                            float val2 = prop.intValue * amount * rm;
                            if (val2 != (int)val2)
                                Debug.LogWarning("Non-integer value! Will round up (" + prop.name + " on " + uab.id + ")");
                            ua.amount = Mathf.Ceil(val2);
                            break;
                        default:
                            Debug.LogWarning("Invalid updateable type for " + prop.name);
                            break;
                    }
                }
            }
        }

        [ContextMenu("Export JSON")]
        void ExportJSON()
        {
        }

        [ContextMenu("Export Markdown (readable)")]
        void ExportEZ()
        {
        }

        /// <summary>
        /// Uses 0.2 for all three kinds, so each upgrade level adds 20% of the base value. Only
        /// cards get the rarity multiplier, and turrets and frigates always use 1.
        /// </summary>
        [ContextMenu("Build Upgrades")]
        void BuildUpgrades()
        {
            BuildUpgrades(this.m_CardDefinitions, m_CardsUpgrades, 0.2f, true);
            BuildUpgrades(this.m_TurretDefinitions, m_TurretsUpgrades, 0.2f, false);
            BuildUpgrades(this.m_FrigateDefinitions, m_FrigateUpgrades, 0.2f, false);
        }

        /// <summary>
        /// Subtracts 5 from the "cost" property of every card that has one, and floors the result.
        /// Nothing stops the value from going below zero. Running it after MoreCooldown undoes that
        /// command only when the values were already whole.
        /// </summary>
        [ContextMenu("-5s cooldown cards")]
        void LessCooldown()
        {
            foreach (CardDefinition def in this.m_CardDefinitions)
            {
                DataProperty cost = def.GetProperty("cost");
                if (cost != null)
                    cost.floatValue = Mathf.Floor((cost.floatValue - 5));
            }
        }

        /// <summary>
        /// Adds 5 to the "cost" property of every card that has one, and floors the result. A cost
        /// of 12.5 becomes 17.
        /// </summary>
        [ContextMenu("+5s cooldown cards")]
        void MoreCooldown()
        {
            foreach (CardDefinition def in this.m_CardDefinitions)
            {
                DataProperty cost = def.GetProperty("cost");
                if (cost != null)
                    cost.floatValue = Mathf.Floor((cost.floatValue + 5));
            }
        }

        /// <summary>
        /// Scales each frigate's "hp" and "sp" down to 60% of their current value, with a floor,
        /// and does the same to the matching per-level upgrade amounts in m_FrigateUpgrades. This
        /// keeps base values and growth in proportion. Repeated runs compound.
        /// </summary>
        [ContextMenu("20% less sustain frigates")]
        void LessSustain()
        {
            foreach (FrigateDefinition fd in this.m_FrigateDefinitions)
            {
                // May be null when the frigate has no upgrade block. In that case only the base
                // properties are scaled.
                UpgradeAttributeBlock uab = this.m_FrigateUpgrades.FirstOrDefault(ub => ub.id == fd.id);
                DataProperty hp = fd.GetProperty("hp");
                if (hp != null)
                {
                    // For example, hp 125 becomes FloorToInt(75.0) = 75, and an hp upgrade amount
                    // of 12 becomes FloorToInt(7.2) = 7.
                    hp.floatValue = Mathf.FloorToInt(hp.floatValue * 0.6f);
                    if (uab != null)
                    {
                        UpgradeAttribute u = uab.attributes.FirstOrDefault(ub => ub.property == "hp");
                        if (u != null)
                            u.amount = Mathf.FloorToInt(u.amount * 0.6f);
                    }
                }

                DataProperty sp = fd.GetProperty("sp");
                if (sp != null)
                {
                    sp.floatValue = Mathf.FloorToInt(sp.floatValue * 0.6f);
                    if (uab != null)
                    {
                        UpgradeAttribute u = uab.attributes.FirstOrDefault(ub => ub.property == "sp");
                        if (u != null)
                            u.amount = Mathf.FloorToInt(u.amount * 0.6f);
                    }
                }
            }
        }

        /// <summary>
        /// Sets spice ranges and distribution on the first five crates of every sector, using
        /// formulas that grow with sectorId. Crates at index 5 and above are left untouched. The
        /// casts to int truncate the fractional part of each product.
        /// </summary>
        [ContextMenu("Assign spice amount")]
        void AssignSpiceAmount()
        {
            foreach (SectorDefinition s in this.m_Sectors)
            {
                for (int i = 0; i < s.crates.Count; ++i)
                {
                    CrateDefinition cd = s.crates[i];
                    // Worked for sectorId 4: crates 0 and 1 get min 1+1 = 2 and max 1+3 = 4; crate
                    // 2 gets min 1+2 = 3 and max 6; crate 3 gets min 2+2 = 4 and max 8; crate 4
                    // gets min 4 and max 12.
                    switch (i)
                    {
                        case 0:
                            cd.minSpice = (1 + ((int)(0.25f * s.sectorId)));
                            cd.maxSpice = (1 + (int)(0.75f * s.sectorId));
                            cd.spiceDistribution = 0.1f;
                            break;
                        case 1:
                            cd.minSpice = (1 + ((int)(0.25f * s.sectorId)));
                            cd.maxSpice = (1 + (int)(0.75f * s.sectorId));
                            cd.spiceDistribution = 0.35f;
                            break;
                        case 2:
                            cd.minSpice = (1 + ((int)(0.5f * s.sectorId)));
                            // For crates 2 to 4, max is computed from the min just assigned on the
                            // line above, so the two lines must stay in this order.
                            cd.maxSpice = ((2 * cd.minSpice));
                            cd.spiceDistribution = 0.5f;
                            break;
                        case 3:
                            cd.minSpice = (2 + ((int)(0.5f * s.sectorId)));
                            cd.maxSpice = ((2 * cd.minSpice));
                            cd.spiceDistribution = 0.7f;
                            break;
                        case 4:
                            cd.minSpice = (2 + ((int)(0.5f * s.sectorId)));
                            cd.maxSpice = ((3 * cd.minSpice));
                            cd.spiceDistribution = 0.9f;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the per-rarity XP arrays by sampling each ramp curve, then sizes the
        /// player-level thresholds from the total XP that could be earned by fully levelling every
        /// field card. Level counts of zero give empty arrays. GetXpGainedForLvl and
        /// playerLvlPoints read the stored results at runtime.
        /// </summary>
        [ContextMenu("Calculate XP levels")]
        void CalculateXpLevels()
        {
            // Entry i is Max times the curve value at (i+1)/levels, truncated. With 4 levels, a
            // max of 100 and a linear 0-to-1 curve, this gives 25, 50, 75, 100. The last entry
            // samples the curve at exactly 1.
            m_XpGainedCommon = new int[this.m_CommonLevels];
            for (int i = 0; i < this.m_CommonLevels; ++i)
                this.m_XpGainedCommon[i] = (int)(this.m_XpGainedCommonMax * this.m_XpGainedCommonRamp.Evaluate((float)(i + 1) / (float)this.m_CommonLevels));

            m_XpGainedRare = new int[this.m_RareLevels];
            for (int i = 0; i < this.m_RareLevels; ++i)
                this.m_XpGainedRare[i] = (int)(this.m_XpGainedRareMax * this.m_XpGainedRareRamp.Evaluate((float)(i + 1) / (float)this.m_RareLevels));

            m_XpGainedEpic = new int[this.m_EpicLevels];
            for (int i = 0; i < this.m_EpicLevels; ++i)
                this.m_XpGainedEpic[i] = (int)(this.m_XpGainedEpicMax * this.m_XpGainedEpicRamp.Evaluate((float)(i + 1) / (float)this.m_EpicLevels));

            m_XpGainedLegendary = new int[this.m_LegendaryLevels];
            for (int i = 0; i < this.m_LegendaryLevels; ++i)
                this.m_XpGainedLegendary[i] = (int)(this.m_XpGainedLegendaryMax * this.m_XpGainedLegendaryRamp.Evaluate((float)(i + 1) / (float)this.m_LegendaryLevels));

            // Groups the field cards by rarity and adds count × (sum of that rarity's XP array)
            // for each group. For example, 3 commons whose XP array sums to 250 contribute 750.
            // Every field card needs a definition with one of the four named rarities.
            int montoTotal = this.m_CardDefinitions.Where(cd => m_GameCards.fieldCardsIds.Contains(cd.id)).GroupBy(cd => cd.rarity).Select(g =>
                                                                                                     {
                                  int[] xps = null;
                                  switch (g.Key)
                                  {
                                      case RarityType.Common:
                                          xps = m_XpGainedCommon;
                                          break;
                                      case RarityType.Rare:
                                          xps = m_XpGainedRare;
                                          break;
                                      case RarityType.Epic:
                                          xps = m_XpGainedEpic;
                                          break;
                                      case RarityType.Legendary:
                                          xps = m_XpGainedLegendary;
                                          break;
                                  }
                                  // xps is still null for any rarity outside the four cases, and
                                  // Sum on it would then throw. The switch must cover every rarity
                                  // that field cards actually use.
                                  return g.Count() * xps.Sum();
                              }).Sum();

            // Player level i needs the total times the player curve at (i+1)/levels. With a total
            // of 1000, 5 levels and a linear curve, the thresholds are 200, 400, 600, 800, 1000.
            this.m_PlayerLvlPoints = new int[this.m_PlayerLevels];
            for (int i = 0; i < this.m_PlayerLevels; ++i)
                this.m_PlayerLvlPoints[i] = (int)(montoTotal * this.m_PlayerXpRamp.Evaluate((float)(i + 1) / (float)this.m_PlayerLevels));
        }

        /// <summary>
        /// Gives crates 0 to 4 in every sector 2, 4, 8, 12 and 16 cards. Crates at higher indices
        /// keep their current values.
        /// </summary>
        [ContextMenu("Assign card amount")]
        void AssignCardAmount()
        {
            foreach (SectorDefinition s in this.m_Sectors)
            {
                for (int i = 0; i < s.crates.Count; ++i)
                {
                    CrateDefinition cd = s.crates[i];
                    switch (i)
                    {
                        case 0:
                            cd.numberOfCards = 2;
                            break;
                        case 1:
                            cd.numberOfCards = 4;
                            break;
                        case 2:
                            cd.numberOfCards = 8;
                            break;
                        case 3:
                            cd.numberOfCards = 12;
                            break;
                        case 4:
                            cd.numberOfCards = 16;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Writes the drop chances for the first four crate slots of each sector: 0.8, 0.15, 0.04
        /// and 0.01, which add up to 1. Longer arrays keep their values at index 4 and above, so
        /// their total goes above 1.
        /// </summary>
        [ContextMenu("Assign crate drop probs")]
        void AsignCrateDropProbs()
        {
            foreach (SectorDefinition s in this.m_Sectors)
            {
                for (int i = 0; i < s.cratesProbability.Length; ++i)
                {
                    switch (i)
                    {
                        case 0:
                            s.cratesProbability[i] = 0.8f;
                            break;
                        case 1:
                            s.cratesProbability[i] = 0.15f;
                            break;
                        case 2:
                            s.cratesProbability[i] = 0.04f;
                            break;
                        case 3:
                            s.cratesProbability[i] = 0.01f;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Logs one message per sector, listing every crate with its name and its min and max
        /// spice, so ranges can be checked after AssignSpiceAmount.
        /// </summary>
        [ContextMenu("Debug spice drops")]
        void DebugSpiceDrops()
        {
            foreach (SectorDefinition s in this.m_Sectors)
            {
                string txt = string.Empty;
                foreach (CrateDefinition cd in s.crates)
                {
                    txt += string.Format("({0}) {1} [{2} {3}]\n", s.sectorId, cd.crateName, cd.minSpice, cd.maxSpice);
                }
                Debug.Log(txt);
            }
        }

        /// <summary>
        /// Sets the chance of a new card for crates 0 to 4 in each sector, rising from 0.05 to
        /// 0.65. Higher crate indices are not changed.
        /// </summary>
        [ContextMenu("Assign crate new probs")]
        void AsignCrateNewProbs()
        {
            foreach (SectorDefinition s in this.m_Sectors)
            {
                for (int i = 0; i < s.crates.Count; ++i)
                {
                    CrateDefinition cd = s.crates[i];
                    switch (i)
                    {
                        case 0:
                            cd.probNewCard = 0.05f;
                            break;
                        case 1:
                            cd.probNewCard = 0.15f;
                            break;
                        case 2:
                            cd.probNewCard = 0.25f;
                            break;
                        case 3:
                            cd.probNewCard = 0.45f;
                            break;
                        case 4:
                            cd.probNewCard = 0.65f;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Sorts the four campaign and tutorial stage lists by ascending id, in place.
        /// </summary>
        [ContextMenu("Order stages by ID")]
        void OrderStagesById()
        {
            m_Stages.Sort(StageSort);
            m_PlayerStages.Sort(StageSort);
            m_TutorialStages.Sort(StageSort);
            m_TutorialPlayerStages.Sort(StageSort);
        }

        /// <summary>
        /// Sorts the three upgrade lists by id. The lookups scan linearly and so do not rely on
        /// this order.
        /// </summary>
        [ContextMenu("Order upgrades by ID")]
        void OrderUpgrades()
        {
            m_CardsUpgrades.Sort(UpgradeSort);
            m_FrigateUpgrades.Sort(UpgradeSort);
            m_TurretsUpgrades.Sort(UpgradeSort);
        }

        [ContextMenu("Order stats by ID")]
        void OrderStats()
        {
            m_CardsMainStats.Sort(StatsSort);
            m_CardsSecondaryStats.Sort(StatsSort);
            m_FrigateMainStats.Sort(StatsSort);
            m_FrigateSecondaryStats.Sort(StatsSort);
            m_TurretsMainStats.Sort(StatsSort);
            m_TurretsSecondaryStats.Sort(StatsSort);
        }

        [ContextMenu("Order cards by ID")]
        void OrderCardsById()
        {
            m_CardDefinitions.Sort(CardSort);
        }

        /// <summary>
        /// Delegates to the provider's own LoadPropertiesFromEntity. The loop in the public
        /// overload decides the order.
        /// </summary>
        void ImportPropertiesFromPrefabs(PropertyProvider provider)
        {
            provider.LoadPropertiesFromEntity();
        }

        /// <summary>
        /// Event timer values, which the header labels as hours, exposed through the four init and
        /// reset properties below.
        /// </summary>
        [Header("Event timers (In hours)")]
        [SerializeField]
        int m_DefaultEventResetTime;
        [SerializeField]
        int m_HardEventResetTime;
        [SerializeField]
        int m_DeathMatchStartTime;
        [SerializeField]
        int m_AmbushStartTime;

        public int defaultEventResetTime { get { return m_DefaultEventResetTime; } }
        public int hardEventResetTime { get { return m_HardEventResetTime; } }
        public int deathMatchInitTime { get { return m_DeathMatchStartTime; } }
        public int ambushInitTime { get { return m_AmbushStartTime; } }

        //------------------
        //Developer Tweaks
        //------------------
        [Header("MAX UNIT LEVEL PER RARITY")]
        [SerializeField]
        int m_MaxLevels;

        [Header("BASE LVL UP COST (IN ELIXIR)")]
        [SerializeField]
        int[] m_LvlUpElixirCost;

        [Header("BASE LVL UP COST (IN CARD UNITS) - OLD")]
        [SerializeField]
        int[] m_LvlUpUnitsNeeded;

        [Header("BASE LVL UP COST (IN CARD UNITS) - CR META")]
        [SerializeField]
        int[] m_LvlUpUnitsCommon;
        [SerializeField]
        int[] m_LvlUpUnitsRare;
        [SerializeField]
        int[] m_LvlUpUnitsEpic;
        [SerializeField]
        int[] m_LvlUpUnitsLegendary;

        public int maxLevels { get { return m_MaxLevels; } }

        /// <summary>
        /// Rewritten by CalculateXpLevels; any value typed here by hand is lost the next time that
        /// command runs.
        /// </summary>
        [Header("PLAYER LVL RANKS")]
        [SerializeField]
        int[] m_PlayerLvlPoints;

        public int[] playerLvlPoints { get { return m_PlayerLvlPoints; } }
        public int[] lvlUpElixirCost { get { return m_LvlUpElixirCost; } }
        public int[] lvlUpUnitsNeeded { get { return m_LvlUpUnitsNeeded; } }
        //------------------
        //Developer Tweaks
        //------------------
        [Header("MAX LEVEL PER RARITY - CR META")]
        [Header("XP GAINED FOR UPGRADE")]
        [SerializeField]
        int[] m_XpGainedPerUpgrade;
        [SerializeField]
        int m_XpNeedForLvlUp;

        public int[] xpGainedPerUpgrade { get { return m_XpGainedPerUpgrade; } }
        public int xpNeedForLvlUp { get { return m_XpNeedForLvlUp; } }
        [Header("CRATES DEFINITION")]
        //------------------------
        //-------FAKE CAMPAIGN DATA
        //------------------------
        [Header("CAMPAIGN DEFINITION")]

        [SerializeField]
        List<SectorDefinition> m_Sectors;

        /// <summary>
        /// The sector list is indexed directly by sector id or SectorType value in the level,
        /// points and boss helpers. Those indices must be within its count.
        /// </summary>
        public List<SectorDefinition> sectors { get { return m_Sectors; } }

        /// <summary>
        /// Level-indexed cost tables per rarity. GetElixirCostForLvl and GetCreditsCostForLvlUp
        /// fall back to 1 and 5 when the level is outside a table.
        /// </summary>
        [Header("ELIXIR COST PER RARITY AND LEVEL")]
        [SerializeField]
        int[] m_ElixirCostCommon;
        [SerializeField]
        int[] m_ElixirCostRare;
        [SerializeField]
        int[] m_ElixirCostEpic;
        [SerializeField]
        int[] m_ElixirCostLegendary;

        [Header("CREDITS COST PER RARITY AND LEVEL")]
        [SerializeField]
        int[] m_CreditsCostCommon;
        [SerializeField]
        int[] m_CreditsCostRare;
        [SerializeField]
        int[] m_CreditsCostEpic;
        [SerializeField]
        int[] m_CreditsCostLegendary;

        /// <summary>
        /// XP arrays are outputs of CalculateXpLevels; the ramp curves, maxima and level counts
        /// below are its inputs.
        /// </summary>
        [Header("XP GAINED PER CARD LVLUP (RARITY)")]
        [SerializeField]
        int[] m_XpGainedCommon;
        [SerializeField]
        int[] m_XpGainedRare;
        [SerializeField]
        int[] m_XpGainedEpic;
        [SerializeField]
        int[] m_XpGainedLegendary;
        [SerializeField]
        AnimationCurve m_XpGainedCommonRamp;
        [SerializeField]
        AnimationCurve m_XpGainedRareRamp;
        [SerializeField]
        AnimationCurve m_XpGainedEpicRamp;
        [SerializeField]
        AnimationCurve m_XpGainedLegendaryRamp;
        [SerializeField]
        int m_XpGainedCommonMax;
        [SerializeField]
        int m_XpGainedRareMax;
        [SerializeField]
        int m_XpGainedEpicMax;
        [SerializeField]
        int m_XpGainedLegendaryMax;

        /// <summary>
        /// Level counts per rarity. They set the length of the generated XP arrays, and
        /// MaxCardLvlPerRarity returns each count minus one as the highest zero-based level.
        /// </summary>
        [SerializeField]
        int m_CommonLevels;
        [SerializeField]
        int m_RareLevels;
        [SerializeField]
        int m_EpicLevels;
        [SerializeField]
        int m_LegendaryLevels;

        [SerializeField]
        AnimationCurve m_PlayerXpRamp;
        [SerializeField]
        int m_PlayerLevels;

        [Header("STORE - FREE CRATES")]
        [SerializeField]
        float m_FreeCratesTime;
        [Header("STORE - CREDITS CRATES")]
        [SerializeField]
        CrateType[] m_CreditsCrates;

        [SerializeField]
        StoreCrateProduct[] m_DefaultInAppProducts;


        public float freeCratesTime { get { return m_FreeCratesTime; } }
        public CrateType[] creditsCrates { get { return m_CreditsCrates; } }
        public StoreCrateProduct[] defaultInAppProducts { get { return m_DefaultInAppProducts; } }
        public string defaultCurrency { get { return m_DefaultCurrency; } }

        //------------------
        //Developer Tweaks
        //------------------
        [Header("POLICE TIMERS")]
        [SerializeField]
        int[] m_PoliceTimes;

        [Header("ONLINE BOOST TIMERS")]
        [SerializeField]
        int[] m_OnLineBoostTimes;
        [SerializeField]
        float m_TimerBoost;

        [Header("INIT ENEMY")]
        [SerializeField]
        bool m_ForceFirstEnemy;
        [SerializeField]
        int m_InitialEnemy;
        [SerializeField]
        int m_InitialFaction;
        [SerializeField]
        int m_InitialEnemyFrigate;

        [SerializeField]
        bool m_RandomSectors;

        /// <summary>
        /// Exposes m_RandomSectors; nothing else in this class reads it.
        /// </summary>
        public bool randomSectors { get { return m_RandomSectors; } }
        //------------------
        //DIFFICULTY CONTROL (NO SERVER)
        //------------------
        [Header("DIFFICULTY BOOST (CAMPAIGN)")]
        [SerializeField]
        int m_CampaignWinningSpree;
        /// <summary>
        /// m_CampaignWinningSpree is the consecutive-win threshold that enables a level boost.
        /// m_CampaignLvlBoost is the exclusive upper bound of that boost in GetLvlAccordingSector.
        /// </summary>
        [SerializeField]
        int m_CampaignLvlBoost;

        [Header("DIFFICULTY BOOST (DEATHMACH)")]
        [SerializeField]
        int m_DeathMatchinningSpree;
        [SerializeField]
        int m_DeathMatchLvlBoost;

        [Header("DIFFICULTY BOOST (AMBUSH)")]
        [SerializeField]
        int m_AmbushLvlBoost;

        /// <summary>
        /// Test switches exposed as randomBattles and cardsToMaxLevel.
        /// </summary>
        [SerializeField]
        bool m_RandomBattles;
        [SerializeField]
        bool m_CardsToMaxLevel;

        /// <summary>
        /// Indexed directly by rarity value in GetUnitsNeededPerRarity, without a bounds check.
        /// </summary>
        [Header("LEVEL UP COST - In Card Units")]
        [SerializeField]
        int[] m_UnitsNeedForLvlUp;

        [Header("LEVEL UP COST - Spice")]
        [SerializeField]
        int m_SpiceLvlUpCost;

        /// <summary>
        /// Clamped lookup table used by GetMinPlayerLvlForLvlUpTo.
        /// </summary>
        [Header("LEVEL UP LIMITATIONS")]
        [SerializeField]
        int[] m_MinPlayerLvlNeeded;

        [SerializeField]
        int m_MaxLvlPlayerUnits;

        //------------------
        //NEW BOSS LOGIC
        //------------------
        [Header("NEW BOSS LOGIC")]

        [SerializeField]
        int m_TriesPerBoss;
        [SerializeField]
        int m_PointsOfProgressToRemove;

        //------------------
        //Languages support
        //------------------
        [Header("LANGUAGES AVAILABLES")]
        [SerializeField]
        string[] m_SupportLanguages;


        [Header("VS MODE")]
        [SerializeField]
        int m_MinPasswordSize;
        [SerializeField]
        int m_MaxPasswordSize;

        [Header("CRATES STUFF")]
        [SerializeField]
        float[] m_CratesOpeningTimeCost;
        [SerializeField]
        int[] m_CratesOpeningCurrencyCost;
        [SerializeField]
        int[] m_CratesOpeningGemsCost;

        [Header("CROWN CRATES")]
        [SerializeField]
        int m_WinsToShipment;
        [SerializeField]
        float m_WaitToNext;

        public int[] policeTimes { get { return m_PoliceTimes; } }
        public int[] onLineBoostTimes { get { return m_OnLineBoostTimes; } }
        public float timerBoost { get { return m_TimerBoost; } }
        public bool forceFirstEnemy { get { return m_ForceFirstEnemy; } }
        public bool resetGame { get { return m_ResetGame; } }
        public int initialEnemy { get { return m_InitialEnemy; } }
        public int initialFaction { get { return m_InitialFaction; } }
        public int initialEnemyFrigate { get { return m_InitialEnemyFrigate; } }
        public int ambushLvlBoost { get { return m_AmbushLvlBoost; } }
        public int[] unitsNeedForLvlUp { get { return m_UnitsNeedForLvlUp; } }
        public int spiceLvlUpCost { get { return m_SpiceLvlUpCost; } }
        public int[] minPlayerLvlNeeded { get { return m_MinPlayerLvlNeeded; } }
        public int maxLvlPlayerUnits { get { return m_MaxLvlPlayerUnits; } }
        public int triesPerBoss { get { return m_TriesPerBoss; } }
        public int pointsOfProgressToRemove { get { return m_PointsOfProgressToRemove; } }
        public int minPasswordSize { get { return m_MinPasswordSize; } }
        public int maxPasswordSize { get { return m_MaxPasswordSize; } }
        public float probFrigateReward { get { return m_ProbFrigateReward; } }
        public float[] cratesOpeningTimeCost { get { return m_CratesOpeningTimeCost; } }
        public int[] cratesOpeningCurrencyCost { get { return m_CratesOpeningCurrencyCost; } }
        public int[] cratesOpeningGemsCost { get { return m_CratesOpeningGemsCost; } }
        public int winsToShipment { get { return m_WinsToShipment; } }
        public float waitToNext { get { return m_WaitToNext; } }

        [Header("PROGRESSION POINTS")]
        [SerializeField]
        int m_EasyReward;
        [SerializeField]
        int m_NormalReward;
        [SerializeField]
        int m_HardReward;
        [SerializeField]
        float m_DifficultyRatio;


        public int easyReward { get { return m_EasyReward; } }
        public int normalReward { get { return m_NormalReward; } }
        public int hardReward { get { return m_HardReward; } }
        public float difficultyRatio { get { return m_DifficultyRatio; } }

        [Header("STORE - CARDS PRICES")]
        [SerializeField]
        float m_StoreRefreshRate;
        [SerializeField]
        int[] m_CommonPrices;
        [SerializeField]
        int[] m_RarePrices;
        [SerializeField]
        int[] m_EpicPrices;
        [SerializeField]
        int[] m_LegendaryPrices;
        [SerializeField]
        float m_NewCardMultiplier;

        [Header("Refresh Cost")]
        [SerializeField]
        int[] m_RefreshDailyDealsCost;


        [Header("STORE - SPICE")]
        [SerializeField]
        int[] m_SpiceStoreUnits;
        [SerializeField]
        int[] m_SpiceStorePrice;

        [Header("STORE - CREDITS CONVERSION (CLASH ROYALE)")]
        [SerializeField]
        int[] m_CreditsStoreUnits;
        [SerializeField]
        int[] m_CreditsStorePrice;

        [Header("STORE - CRATES (CLASH ROYALE)")]
        [SerializeField]
        int[] m_CrateCostInGems;

        public float storeRefreshRate { get { return m_StoreRefreshRate; } }
        public int[] commonPrices { get { return m_CommonPrices; } }
        public int[] rarePrices { get { return m_RarePrices; } }
        public int[] epicPrices { get { return m_EpicPrices; } }
        public int[] legendaryPrices { get { return m_LegendaryPrices; } }
        public float newCardMultiplier { get { return m_NewCardMultiplier; } }
        public int[] spiceStoreUnits { get { return m_SpiceStoreUnits; } }
        public int[] spiceStorePrice { get { return m_SpiceStorePrice; } }
        public int[] creditsStoreUnits { get { return m_CreditsStoreUnits; } }
        public int[] creditsStorePrice { get { return m_CreditsStorePrice; } }
        public int[] crateCostInGems { get { return m_CrateCostInGems; } }

        [Header("TRAINING CAMP")]
        [SerializeField]
        int m_TrainingBattles;
        [SerializeField]
        List<CrateDefinition> m_TrainingCrates;
        [SerializeField]
        List<BehaviourData> m_TrainingIA;
        [SerializeField]
        List<Stage> m_TrainingStages;

        public int trainingBattles { get { return m_TrainingBattles; } }
        public List<CrateDefinition> trainingCrates { get { return m_TrainingCrates; } }
        public List<BehaviourData> trainingIA { get { return m_TrainingIA; } }
        public List<Stage> trainingStages { get { return m_TrainingStages; } }

        //------------------
        //TUTORIAL VARS
        //------------------
        [Header("TUTORIAL A/B TESTING")]
        [SerializeField]
        bool m_TutorialABTesting;
        [SerializeField]
        float m_ProbNoTutorial;

        public bool tutorialABTesting { get { return m_TutorialABTesting; } }
        public float probNoTutorial { get { return m_ProbNoTutorial; } }

        //------------------
        //STORY MODE
        //------------------
        [Header("STORY MODE")]
        [SerializeField]
        List<ActDefinition> m_StoryActs;
        public int campaignWinningSpree { get { return m_CampaignWinningSpree; } }
        public List<ActDefinition> storyActs { get { return m_StoryActs; } }

        [Header("FIRST TIME OFFER")]
        [SerializeField]
        float m_OfferDuration;
        [SerializeField]
        int m_LostBattlesToActivate;

        public float offerDuration { get { return m_OfferDuration; } }
        public int lostBattlesToActivate { get { return m_LostBattlesToActivate; } }

        //------------------
        //SPECIAL ARENA PACK
        //------------------
        [Header("Arena special packs")]
        [SerializeField]
        float m_SpecialArenaCrateDuration;
        [SerializeField]
        List<CrateDefinition> m_SpecialArenaCrates;

        public float specialArenaCrateDuration { get { return m_SpecialArenaCrateDuration; } }
        public List<CrateDefinition> specialArenaCrates { get { return m_SpecialArenaCrates; } }
        public int[] refreshDailyDealsCost { get { return m_RefreshDailyDealsCost; } }

        [Header("Weekly Event")]
        [SerializeField]
        BehaviourData m_WeeklyBaseAI;
        [SerializeField]
        List<CrateDefinition> m_WeeklyRewardCapsules;
        [SerializeField]
        CrateDefinition m_WeeklyEventBigReward;
        [SerializeField]
        int m_MinArenaNeeded;
        [SerializeField]
        int m_LvlIncrementInUnits;
        [SerializeField]
        int m_LvlIncrementInFrigate;

        [SerializeField]
        float m_CooldownModifierInUnits;

        public BehaviourData weeklyBaseAI { get { return m_WeeklyBaseAI; } }
        public List<CrateDefinition> weeklyRewardCapsules { get { return m_WeeklyRewardCapsules; } }
        public CrateDefinition weeklyEventBigReward { get { return m_WeeklyEventBigReward; } }
        public int lvlIncrementInUnits { get { return m_LvlIncrementInUnits; } }
        public int lvlIncrementInFrigate { get { return m_LvlIncrementInFrigate; } }
        public int minArenaNeeded { get { return m_MinArenaNeeded; } }
        public float cooldownModifierInUnits { get { return m_CooldownModifierInUnits; } }

        [Header("Weekly Event - To Test")]
        [SerializeField]
        bool m_TestWeeklyEvent;
        [SerializeField]
        int m_AvgLvlCommon;
        [SerializeField]
        int m_AvgLvlRare;
        [SerializeField]
        int m_AvgLvlEpic;

        public bool testWeeklyEvent { get { return m_TestWeeklyEvent; } }
        public int avgLvlCommon { get { return m_AvgLvlCommon; } }
        public int avgLvlRare { get { return m_AvgLvlRare; } }
        public int avgLvlEpic { get { return m_AvgLvlEpic; } }

        [Header("Daily Reward")]
        [SerializeField]
        float m_DailyRewardDayDuration;
        [SerializeField]
        int m_CreditBonusPerWeek;
        [SerializeField]
        int m_GemsBonusPerWeek;
        [SerializeField]
        bool m_ShowAmounts;

        public float dailyRewardDayDuration { get { return m_DailyRewardDayDuration; } }
        public int creditBonusPerWeek { get { return m_CreditBonusPerWeek; } }
        public int gemsBonusPerWeek { get { return m_GemsBonusPerWeek; } }
        public bool showAmounts { get { return m_ShowAmounts; } }

        //------------------
        //ROULETTE LOGIC
        //------------------
        [Header("Free spins")]
        [SerializeField]
        float m_FreeSpinTimeGap;
        [SerializeField]
        int[] m_RouletteSpinCost;

        public float freeSpinTimeGap { get { return m_FreeSpinTimeGap; } }
        public int[] rouletteSpinCost { get { return m_RouletteSpinCost; } }
        /// <summary>
        /// Returns the act at index id. An id out of range logs an error and returns the last act.
        /// A null list logs an error and returns null. An empty list gives count - 1 = -1 and the
        /// indexer throws.
        /// </summary>
        public ActDefinition GetActDefinition(int id)
        {
            if (m_StoryActs != null)
            {
                int count = m_StoryActs.Count;
                if (id >= 0 && id < count)
                    return m_StoryActs[id];
                else
                {
                    Debug.LogError("ERROR! - ACT " + id + " NOT DEFINED (RETURNED LAST ELEMENT)");
                    return m_StoryActs[count - 1];
                }
            }
            else
                Debug.LogError("ERROR! - ACTS NOT DEFINED");

            return null;
        }
        /// <summary>
        /// Resolves the act through GetActDefinition, which means an out-of-range act id already
        /// falls back to the last act, then applies the same last-element fallback to the mission
        /// index. A null mission list logs an error and returns null.
        /// </summary>
        public ActMissionDefinition GetMissionDefinition(int actid, int missionId)
        {
            ActDefinition actDef = GetActDefinition(actid);
            if (actDef != null)
            {
                if (actDef.actMissions != null)
                {
                    int count = actDef.actMissions.Count;
                    if (missionId >= 0 && missionId < count)
                        return actDef.actMissions[missionId];
                    else
                    {
                        Debug.LogError("ERROR! - MISSION " + missionId + " NOT DEFINED (RETURNED LAST ELEMENT)");
                        return actDef.actMissions[count - 1];
                    }
                }
                else
                    Debug.LogError("ERROR! - MISSIONS NOT DEFINED");
            }
            else
                Debug.LogError("ERROR! - ACTS NOT DEFINED");

            return null;
        }
        /// <summary>
        /// The lookups below scan their lists linearly and return the first match or null. Callers
        /// must handle null.
        /// </summary>
        public TurretSetLayout GetTurretSetLayout(int id)
        {
            foreach (TurretSetLayout layout in m_TurretSetLayouts)
                if (layout.id == id)
                    return layout;
            return null;
        }

        public TurretDefinition GetTurretDefinition(int id)
        {
            foreach (TurretDefinition t in m_TurretDefinitions)
                if (t.id == id)
                    return t;
            return null;
        }

        public FrigateDefinition GetFrigateDefinition(int id)
        {
            foreach (FrigateDefinition t in m_FrigateDefinitions)
                if (t.id == id)
                    return t;
            return null;
        }
        public CardDefinition GetCardDefinition(int id)
        {
            foreach (CardDefinition c in m_CardDefinitions)
                if (c.id == id)
                    return c;

            return null;
        }
        public StageDefinition GetStageDefinition(int id)
        {
            foreach (StageDefinition sd in m_GameStages)
                if (sd.id == id)
                    return sd;

            return null;
        }
        /// <summary>
        /// Matches FrigateData by frigateId, not by id like the definition lookups.
        /// </summary>
        public FrigateData GetFrigateData(int id)
        {
            foreach (FrigateData fd in m_Frigates)
                if (fd.frigateId == id)
                    return fd;
            return null;
        }
        /// <summary>
        /// Chooses which upgrade table to search. Entities that allow lane halves are treated as
        /// turrets, entities with a negative lane as frigates, and all others as cards. The turret
        /// test runs first, so a turret with a negative lane still counts as a turret.
        /// </summary>
        public UpgradeAttributeBlock GetUpgradeAttributes(Entity entity)
        {
            if (entity.allowLaneHalves)
                return GetUpgradesAttributesFromATurret(entity.definition.id);
            if (entity.lane < 0.0f)
                return GetUpgradesAttributesFromAFrigate(entity.definition.id);
            else
                return GetUpgradesAttributesFromACard(entity.definition.id);
        }
        /// <summary>
        /// A missing id yields a newly constructed block for that id. The block is not added to
        /// m_CardsUpgrades, so edits to it are not kept and every call returns a different object.
        /// The frigate and turret versions below behave the same way.
        /// </summary>
        public UpgradeAttributeBlock GetUpgradesAttributesFromACard(int cardId)
        {
            int count = m_CardsUpgrades.Count;
            for (int i = 0; i < count; ++i)
            {
                if (m_CardsUpgrades[i].id == cardId)
                    return m_CardsUpgrades[i];
            }
            return new UpgradeAttributeBlock(cardId);
        }
        public UpgradeAttributeBlock GetUpgradesAttributesFromAFrigate(int frigateId)
        {
            int count = m_FrigateUpgrades.Count;
            for (int i = 0; i < count; ++i)
            {
                if (m_FrigateUpgrades[i].id == frigateId)
                    return m_FrigateUpgrades[i];
            }
            return new UpgradeAttributeBlock(frigateId);
        }
        public UpgradeAttributeBlock GetUpgradesAttributesFromATurret(int turretId)
        {
            int count = m_TurretsUpgrades.Count;
            for (int i = 0; i < count; ++i)
            {
                if (m_TurretsUpgrades[i].id == turretId)
                    return m_TurretsUpgrades[i];
            }
            return new UpgradeAttributeBlock(turretId);
        }
        /// <summary>
        /// Same pattern for stats: first matching block, or a new unstored MainStatsBlock carrying
        /// the id.
        /// </summary>
        public MainStatsBlock GetMainAttributesFromACard(int cardId)
        {
            int count = m_CardsMainStats.Count;
            for (int i = 0; i < count; ++i)
            {
                if (m_CardsMainStats[i].id == cardId)
                    return m_CardsMainStats[i];
            }
            return new MainStatsBlock(cardId);
        }
        public MainStatsBlock GetMainAttributesFromAFrigate(int frigateId)
        {
            int count = m_FrigateMainStats.Count;
            for (int i = 0; i < count; ++i)
            {
                if (m_FrigateMainStats[i].id == frigateId)
                    return m_FrigateMainStats[i];
            }
            return new MainStatsBlock(frigateId);
        }
        public MainStatsBlock GetMainAttributesFromATurret(int turretId)
        {
            int count = m_TurretsMainStats.Count;
            for (int i = 0; i < count; ++i)
            {
                if (m_TurretsMainStats[i].id == turretId)
                    return m_TurretsMainStats[i];
            }
            return new MainStatsBlock(turretId);
        }
        /// <summary>
        /// Secondary stats use the MainStatsBlock type too, with the same new-block fallback.
        /// </summary>
        public MainStatsBlock GetSecondaryAttributesFromACard(int cardId)
        {
            int count = m_CardsSecondaryStats.Count;
            for (int i = 0; i < count; ++i)
            {
                if (m_CardsSecondaryStats[i].id == cardId)
                    return m_CardsSecondaryStats[i];
            }
            return new MainStatsBlock(cardId);
        }
        public MainStatsBlock GetSecondaryAttributesFromAFrigate(int frigateId)
        {
            int count = m_FrigateSecondaryStats.Count;
            for (int i = 0; i < count; ++i)
            {
                if (m_FrigateSecondaryStats[i].id == frigateId)
                    return m_FrigateSecondaryStats[i];
            }
            return new MainStatsBlock(frigateId);
        }
        public MainStatsBlock GetSecondaryAttributesFromATurret(int turretId)
        {
            int count = m_TurretsSecondaryStats.Count;
            for (int i = 0; i < count; ++i)
            {
                if (m_TurretsSecondaryStats[i].id == turretId)
                    return m_TurretsSecondaryStats[i];
            }
            return new MainStatsBlock(turretId);
        }
        /// <summary>
        /// Builds a four-card deck in a fixed order: laner, three-laner, titan, instant. Each
        /// category is drawn independently, and a non-negative minSector limits every draw to cards
        /// available by that sector.
        /// </summary>
        public List<Card> GetARandomDeck(int minSector = -1)
        {
            return new List<Card>() { GetRandomLaner(minSector), GetRandomThreeLaner(minSector), GetRandomTitan(minSector), GetRandomInstant(minSector), };
        }
        /// <summary>
        /// Rebuilds the full card collection, filters it to one category and picks a uniform index
        /// with the exclusive-max integer Range. The filtered subset must not be empty. Range(0, 0)
        /// returns 0, and indexing an empty list throws.
        /// </summary>
        public Card GetRandomThreeLaner(int sector = -1)
        {
            List<Card> subset = new List<Card>();
            int count = ExtractThreeLaners(subset, sector);
            int id = UnityEngine.Random.Range(0, count);

            return subset[id];
        }

        public Card GetRandomLaner(int sector = -1)
        {
            List<Card> subset = new List<Card>();
            int count = ExtractLaners(subset, sector);
            int id = UnityEngine.Random.Range(0, count);

            return subset[id];
        }

        public Card GetRandomTitan(int sector = -1)
        {
            List<Card> subset = new List<Card>();
            int count = ExtractTitans(subset, sector);
            int id = UnityEngine.Random.Range(0, count);

            return subset[id];
        }
        /// <summary>
        /// Same draw as the other categories, except that a card whose id is 27 is replaced by the
        /// next one in the subset, wrapping to index 0. If that card is the only instant, it is
        /// still returned.
        /// </summary>
        public Card GetRandomInstant(int sector = -1)
        {
            List<Card> subset = new List<Card>();
            int count = ExtractInstants(subset, sector);
            int id = UnityEngine.Random.Range(0, count);
            if (subset[id].id == 27)
                id = (id + 1) % count;
            return subset[id];
        }
        /// <summary>
        /// Clears result, fills it with every unlocked FrigateData in list order and returns the
        /// count. The caller's list is reused, so any earlier contents are lost.
        /// </summary>
        public int ExtractUnlockedFrigates(List<FrigateData> result)
        {
            result.Clear();
            List<FrigateData> all = m_Frigates;
            int length = all.Count;
            for (int i = 0; i < length; ++i)
            {
                if (all[i].unlocked)
                    result.Add(all[i]);
            }
            return result.Count;
        }
        /// <summary>
        /// Keeps cards whose type code is 0. A negative minSector keeps all of them; otherwise a
        /// card is kept only when its definition's minNeededSector is no higher than minSector. For
        /// example, with minSector 2, cards needing sector 0, 1 or 2 pass and one needing 3 does
        /// not.
        /// </summary>
        public int ExtractThreeLaners(List<Card> result, int minSector = -1)
        {
            result.Clear();
            List<Card> all = GetCardCollection();
            int length = all.Count;
            int minNeed;
            // The braceless else belongs to the inner minSector test, not to the type test, so
            // cards of other types are never added.
            for (int i = 0; i < length; ++i)
                if (all[i].GetCardType() == 0)
                    if (minSector >= 0)
                    {
                        minNeed = (int)all[i].definition.minNeededSector;
                        if (minNeed <= minSector)
                            result.Add(all[i]);
                    }
                    else
                        result.Add(all[i]);
            return result.Count;
        }

        /// <summary>
        /// Same filter as ExtractThreeLaners, for type code 1.
        /// </summary>
        public int ExtractLaners(List<Card> result, int minSector = -1)
        {
            result.Clear();
            List<Card> all = GetCardCollection();
            int length = all.Count;
            int minNeed;
            for (int i = 0; i < length; ++i)
                if (all[i].GetCardType() == 1)
                    if (minSector >= 0)
                    {
                        minNeed = (int)all[i].definition.minNeededSector;
                        if (minNeed <= minSector)
                            result.Add(all[i]);
                    }
                    else
                        result.Add(all[i]);
            return result.Count;
        }
        /// <summary>
        /// Same filter for type code 2; here the loop body is braced, but the logic is identical.
        /// </summary>
        public int ExtractTitans(List<Card> result, int minSector = -1)
        {
            result.Clear();
            List<Card> all = GetCardCollection();
            int length = all.Count;
            int minNeed;
            for (int i = 0; i < length; ++i)
            {
                if (all[i].GetCardType() == 2)
                    if (minSector >= 0)
                    {
                        minNeed = (int)all[i].definition.minNeededSector;
                        if (minNeed <= minSector)
                            result.Add(all[i]);
                    }
                    else
                        result.Add(all[i]);
            }
            return result.Count;
        }
        /// <summary>
        /// Same filter for type code 3.
        /// </summary>
        public int ExtractInstants(List<Card> result, int minSector = -1)
        {
            result.Clear();
            List<Card> all = GetCardCollection();
            int length = all.Count;
            int minNeed;
            for (int i = 0; i < length; ++i)
                if (all[i].GetCardType() == 3)
                    if (minSector >= 0)
                    {
                        minNeed = (int)all[i].definition.minNeededSector;
                        if (minNeed <= minSector)
                            result.Add(all[i]);
                    }
                    else
                        result.Add(all[i]);
            return result.Count;
        }

        /// <summary>
        /// Creates a new Card for each id in the field card list and attaches the matching
        /// definition. A fresh list is built on every call. An id with no definition gets null from
        /// GetCardDefinition, and the type and sector checks in the Extract methods depend on that
        /// definition.
        /// </summary>
        public List<Card> GetCardCollection()
        {
            int length = gameCards.fieldCardsIds.Count;
            List<Card> list = new List<Card>();
            for (int i = 0; i < length; ++i)
            {
                Card c = Card.CreateACard(gameCards.fieldCardsIds[i]);
                c.AssignDefinition(GetCardDefinition(c.id));
                list.Add(c);
            }
            return list;
        }
        /// <summary>
        /// Picks an enemy frigate level from one below to one above the player's level, inclusive,
        /// clamped to 0–12. When the win streak has reached m_CampaignWinningSpree, there is a
        /// one-in-four chance of adding 1 first.
        /// </summary>
        public int GetEnemyFrigateLvl()
        {
            int adder;
            if (DataManager.Instance.GetConsecutiveWins() >= m_CampaignWinningSpree &&
                UnityEngine.Random.value >= 0.75f)
                adder = 1;
            else
                adder = 0;

            int min, max;
            // For example, player level 5 gives min 4 and max 6, and Range(4, 7) yields 4, 5 or 6.
            // Player level 12 gives min 11 and max 12 after clamping.
            int playerLvl = PlayerManager.Instance.playerLvl - 1;
            playerLvl = Mathf.Clamp(playerLvl, 0, 12);

            int maxLvl = PlayerManager.Instance.playerLvl + 1;
            maxLvl = Mathf.Clamp(maxLvl, 0, 12);

            min = playerLvl;
            max = maxLvl;

            // The +1 makes the upper bound inclusive. The final clamp keeps the streak bonus from
            // going past 12.
            int lvl = UnityEngine.Random.Range(min, max + 1) + adder;
            lvl = Mathf.Clamp(lvl, 0, 12);
            return lvl;
        }
        /// <summary>
        /// Returns the highest zero-based level for a rarity index from 0 to 3. Any other index is
        /// treated as common. A count of 10 gives 9.
        /// </summary>
        public int MaxCardLvlPerRarity(int rarity)
        {
            switch (rarity)
            {
                case 0:
                    return m_CommonLevels - 1;
                case 1:
                    return m_RareLevels - 1;
                case 2:
                    return m_EpicLevels - 1;
                case 3:
                    return m_LegendaryLevels - 1;
                default:
                    return m_CommonLevels - 1;
            }
        }
        /// <summary>
        /// Picks a card level for a sector's enemy troops. Tutorial play always returns 0, and a
        /// sector whose min equals max returns that level. Otherwise it returns the minimum about
        /// half the time, or a value above it up to max. Win-streak and ambush boosts can raise the
        /// result, which is clamped to the rarity's highest level.
        /// </summary>
        public int GetLvlAccordingSector(int sectorId, RarityType rarity, float distribution, bool forceMax = false)
        {
            int min, max;
            if (forceMax)
            {
                // forceMax reads the next sector's range, clamped to index 6, so m_Sectors needs
                // at least that many entries. For sectorId 6 or higher this reads sector 6.
                int s = sectorId + 1;
                s = Mathf.Clamp(s, 0, 6);
                min = m_Sectors[s].enemyTroopsLvl.minLvl;
                max = m_Sectors[s].enemyTroopsLvl.maxLvl;
            }
            else
            {
                min = m_Sectors[sectorId].enemyTroopsLvl.minLvl;
                max = m_Sectors[sectorId].enemyTroopsLvl.maxLvl;
            }

            // This value is drawn before the tutorial check and is used twice: once to gate the
            // streak boost and once to choose between the minimum and a higher level.
            float rand = UnityEngine.Random.value;

            // The sector data above is read before this point, so even in the tutorial the sector
            // index must be valid.
            if (PlayerManager.Instance.inTutorial)
                return 0;

            int currentMaxLvl = MaxCardLvlPerRarity((int)rarity);

            if (min == max)
                return Mathf.Clamp(min, 0, currentMaxLvl);

            int adder;
            // The streak boost needs rand ≥ 0.75. Range(1, boost) then adds from 1 to boost − 1.
            // Since the same rand must be ≤ 0.5 to take the minimum branch, the streak boost only
            // ever affects the upper branch.
            if (DataManager.Instance.GetConsecutiveWins() >= m_CampaignWinningSpree &&
                rand >= 0.75f)
                adder = UnityEngine.Random.Range(1, m_CampaignLvlBoost);
            else
                adder = 0;

            // The ambush boost is added with forceMax in both branches, whatever the streak.
            if (forceMax)
                adder += m_AmbushLvlBoost;

            if (rand <= 0.5f)
                return Mathf.Clamp(min + adder, 0, currentMaxLvl);

            // Worked: min 2, max 5, rand 0.8 with no boost. Range(3, 6) yields 3, 4 or 5, which is
            // then clamped to the rarity's highest level.
            return Mathf.Clamp(UnityEngine.Random.Range(min + 1, max + 1) + adder, 0, currentMaxLvl);

        }

        /// <summary>
        /// Uses the sector's troop range shifted down by one. The integer Range excludes max, so
        /// with min 3 and max 6 this returns 3, 4 or 5. Equal bounds return min directly. No
        /// tutorial check or clamping is applied here.
        /// </summary>
        public int GetLvlFrigateAccordingSector(int sectorId, RarityType rarity)
        {
            int min = m_Sectors[sectorId].enemyTroopsLvl.minLvl - 1;
            int max = m_Sectors[sectorId].enemyTroopsLvl.maxLvl - 1;

            if (min == max)
                return min;

            return UnityEngine.Random.Range(min, max);
        }
        public int GetMaxCardLvl(RarityType cardRarity)
        {
            int rarity = (int)cardRarity;
            return MaxCardLvlPerRarity(rarity);
        }

        /// <summary>
        /// Reads the per-rarity base elixir cost. An index outside the array logs a message and
        /// uses index 0, so the array must have at least one entry.
        /// </summary>
        public int GetBaseElixirCostForLvlUp(RarityType cardRarity)
        {
            int rarity = (int)cardRarity;
            if (rarity >= 0 && rarity < m_LvlUpElixirCost.Length)
                return m_LvlUpElixirCost[rarity];
            else
                Debug.Log("Undefined elixir cost for the specify rarity. Considered a common card rariry");

            return m_LvlUpElixirCost[0];
        }
        /// <summary>
        /// Reads the flat per-rarity units table, with the same index-0 fallback and message.
        /// </summary>
        public int GetUnitsNeededForLvlUp(RarityType cardRarity)
        {
            int rarity = (int)cardRarity;
            if (rarity >= 0 && rarity < m_LvlUpUnitsNeeded.Length)
                return m_LvlUpUnitsNeeded[rarity];
            else
                Debug.Log("Undefined min units needed for the specify rarity. Considered a common card rariry");

            return m_LvlUpUnitsNeeded[0];
        }

        /// <summary>
        /// Reads the per-level units table for the rarity, with any other rarity using the common
        /// table. The level is clamped into the array, so levels past the end reuse the last entry.
        /// With 5 entries, level 9 reads index 4.
        /// </summary>
        public int GetUnitsNeededForLvlUp(RarityType cardRarity, int currentLvl)
        {
            int[] units = null;
            switch (cardRarity)
            {
                case RarityType.Common:
                    units = m_LvlUpUnitsCommon;
                    break;
                case RarityType.Rare:
                    units = m_LvlUpUnitsRare;
                    break;
                case RarityType.Epic:
                    units = m_LvlUpUnitsEpic;
                    break;
                case RarityType.Legendary:
                    units = m_LvlUpUnitsLegendary;
                    break;
                default:
                    units = m_LvlUpUnitsCommon;
                    break;
            }

            int lvl = Mathf.Clamp(currentLvl, 0, units.Length - 1);

            return units[lvl];
        }
        /// <summary>
        /// Clamps the rarity's integer value to 0–3 before asking for the highest level, so
        /// out-of-range values map to common or legendary.
        /// </summary>
        public int GetMaxCardLvlAccordingRarity(RarityType cardRarity)
        {
            int rarity = (int)cardRarity;
            rarity = Mathf.Clamp(rarity, 0, 3);
            return MaxCardLvlPerRarity(rarity);
        }
        /// <summary>
        /// Returns the stored points for the sector at the index given by the enum's integer value.
        /// That index must exist in m_Sectors.
        /// </summary>
        public int GetSectorPoints(SectorType aSector)
        {
            int sector = (int)aSector;
            return m_Sectors[sector].points;
        }
        /// <summary>
        /// A sector's lower bound is the previous sector's points, and sector 0 starts at 0. With
        /// points [100, 250, 400], sector 1 spans 100–250.
        /// </summary>
        public int GetMinPointsOfSector(SectorType aSector)
        {
            int sector = (int)aSector;
            int total = m_Sectors.Count;
            int points = 0;
            if (sector == 0)
                points = 0;
            else
                points = m_Sectors[sector - 1].points;

            return points;
        }
        /// <summary>
        /// The upper bound is the sector's own points, except for the last sector, which is
        /// open-ended at Int32.MaxValue. With three sectors, sector 2 runs from 250 up to
        /// Int32.MaxValue.
        /// </summary>
        public int GetMaxPointsOfSector(SectorType aSector)
        {
            int sector = (int)aSector;
            int total = m_Sectors.Count;
            int points = 0;
            if (sector == (total - 1))
                points = Int32.MaxValue;
            else
                points = m_Sectors[sector].points;

            return points;
        }
        /// <summary>
        /// Awards points based on ratio versus 1 ± m_DifficultyRatio. With a difficulty ratio of
        /// 0.2: ratio 0.7 gives 10–19, 0.9 gives 20–24, 1.1 gives 20–24 and 1.3 gives 25–30. The
        /// upper bounds are exclusive, and a ratio of exactly 1 takes the second branch.
        /// </summary>
        public int GetWinningPointsInSector(int aSector, float ratio)
        {
            if (ratio < 1)
            {
                if ((1 - m_DifficultyRatio) > ratio)
                    return UnityEngine.Random.Range(10, 20);
                else
                    return UnityEngine.Random.Range(20, 25);
            }
            else
            {
                if ((1 + m_DifficultyRatio) < ratio)
                    return UnityEngine.Random.Range(25, 31);
                else
                    return UnityEngine.Random.Range(20, 25);
            }
        }
        /// <summary>
        /// The mirror of the winning table, returned as negative values: a low ratio loses 25–30, a
        /// high ratio loses 10–19, and the middle band loses 20–24.
        /// </summary>
        public int GetLosingPointsInSector(int aSector, float ratio)
        {
            if (ratio < 1)
            {
                if ((1 - m_DifficultyRatio) > ratio)
                    return -UnityEngine.Random.Range(25, 31);
                else
                    return -UnityEngine.Random.Range(20, 25);
            }
            else
            {
                if ((1 + m_DifficultyRatio) < ratio)
                    return -UnityEngine.Random.Range(10, 20);
                else
                    return -UnityEngine.Random.Range(20, 25);
            }
        }
        /// <summary>
        /// Reads XP from the arrays built by CalculateXpLevels. Returns 1 for an out-of-range level
        /// or for a rarity other than the four named ones.
        /// </summary>
        public int GetXpGainedForLvl(RarityType rarity, int lvl)
        {
            int xpGained = 1;
            switch (rarity)
            {
                case RarityType.Common:
                    if (lvl >= 0 && lvl < m_XpGainedCommon.Length)
                        xpGained = m_XpGainedCommon[lvl];
                    break;
                case RarityType.Rare:
                    if (lvl >= 0 && lvl < m_XpGainedRare.Length)
                        xpGained = m_XpGainedRare[lvl];
                    break;
                case RarityType.Epic:
                    if (lvl >= 0 && lvl < m_XpGainedEpic.Length)
                        xpGained = m_XpGainedEpic[lvl];
                    break;
                case RarityType.Legendary:
                    if (lvl >= 0 && lvl < m_XpGainedLegendary.Length)
                        xpGained = m_XpGainedLegendary[lvl];
                    break;
            }
            return xpGained;
        }
        /// <summary>
        /// Returns 0 when the sector list is null, so callers can loop without a null check.
        /// </summary>
        public int GetCampaignSectors()
        {
            if (m_Sectors != null)
                return m_Sectors.Count;
            else
                return 0;
        }
        /// <summary>
        /// Keeps selectable frigates whose definition requires a sector no higher than the one
        /// given. Every FrigateData needs a matching FrigateDefinition, or the null lookup result
        /// is dereferenced.
        /// </summary>
        public int FilterFrigatesByMaxSector(List<FrigateData> result, SectorType aSector)
        {
            int sector = (int)aSector;
            result.Clear();
            int total = m_Frigates.Count;
            int minSector;
            for (int i = 0; i < total; ++i)
            {

                minSector = (int)GetFrigateDefinition(m_Frigates[i].frigateId).minNeededSector;

                if (minSector <= sector && m_Frigates[i].selectable)
                    result.Add(m_Frigates[i]);
            }
            return result.Count;
        }
        /// <summary>
        /// Checks whether an enemy id matches any sector's boss code.
        /// </summary>
        public bool IsAFinalBoss(int realEnemyId)
        {
            int total = m_Sectors.Count;
            int bossCode;
            for (int i = 0; i < total; ++i)
            {
                // The code combines faction and portrait as faction × 8 + portrait. Faction 2 with
                // portrait 3 gives 19.
                bossCode = m_Sectors[i].bossFaction * 8 + m_Sectors[i].bossPortrait;
                if (bossCode == realEnemyId)
                    return true;
            }

            return false;
        }
        /// <summary>
        /// Level-indexed elixir cost per rarity. It defaults to 1 when the level is out of range or
        /// the rarity is not one of the four.
        /// </summary>
        public int GetElixirCostForLvl(RarityType rarity, int lvl)
        {
            int cost = 1;
            switch (rarity)
            {
                case RarityType.Common:
                    if (lvl >= 0 && lvl < m_ElixirCostCommon.Length)
                        cost = m_ElixirCostCommon[lvl];
                    break;
                case RarityType.Rare:
                    if (lvl >= 0 && lvl < m_ElixirCostRare.Length)
                        cost = m_ElixirCostRare[lvl];
                    break;
                case RarityType.Epic:
                    if (lvl >= 0 && lvl < m_ElixirCostEpic.Length)
                        cost = m_ElixirCostEpic[lvl];
                    break;
                case RarityType.Legendary:
                    if (lvl >= 0 && lvl < m_ElixirCostLegendary.Length)
                        cost = m_ElixirCostLegendary[lvl];
                    break;
            }
            return cost;
        }
        /// <summary>
        /// Same lookup for credits, with a default of 5.
        /// </summary>
        public int GetCreditsCostForLvlUp(RarityType rarity, int lvl)
        {
            int cost = 5;
            switch (rarity)
            {
                case RarityType.Common:
                    if (lvl >= 0 && lvl < m_CreditsCostCommon.Length)
                        cost = m_CreditsCostCommon[lvl];
                    break;
                case RarityType.Rare:
                    if (lvl >= 0 && lvl < m_CreditsCostRare.Length)
                        cost = m_CreditsCostRare[lvl];
                    break;
                case RarityType.Epic:
                    if (lvl >= 0 && lvl < m_CreditsCostEpic.Length)
                        cost = m_CreditsCostEpic[lvl];
                    break;
                case RarityType.Legendary:
                    if (lvl >= 0 && lvl < m_CreditsCostLegendary.Length)
                        cost = m_CreditsCostLegendary[lvl];
                    break;
            }
            return cost;
        }
        /// <summary>
        /// Indexes the units table by the rarity's integer value directly. An Undefined or
        /// out-of-range value is not guarded here.
        /// </summary>
        public int GetUnitsNeededPerRarity(RarityType rarity)
        {
            int idx = (int)rarity;

            return m_UnitsNeedForLvlUp[idx];
        }
        /// <summary>
        /// Clamps the target level into the table, so levels past the end use the last requirement.
        /// </summary>
        public int GetMinPlayerLvlForLvlUpTo(int nextLevel)
        {
            int lvl = Mathf.Clamp(nextLevel, 0, m_MinPlayerLvlNeeded.Length - 1);

            return m_MinPlayerLvlNeeded[lvl];
        }
        /// <summary>
        /// Each price array holds an inclusive [min, max] pair at indices 0 and 1. Any other rarity
        /// spans from the common minimum to the legendary maximum.
        /// </summary>
        public int GetCardBasePrice(RarityType rarity)
        {
            int min, max;
            switch (rarity)
            {
                case RarityType.Common:
                    min = commonPrices[0];
                    max = commonPrices[1];
                    break;
                case RarityType.Rare:
                    min = rarePrices[0];
                    max = rarePrices[1];
                    break;
                case RarityType.Epic:
                    min = epicPrices[0];
                    max = epicPrices[1];
                    break;
                case RarityType.Legendary:
                    min = legendaryPrices[0];
                    max = legendaryPrices[1];
                    break;
                default:
                    min = commonPrices[0];
                    max = legendaryPrices[1];
                    break;
            }

            // The +1 turns the exclusive integer Range into an inclusive one. Prices 10 and 20 can
            // yield any value from 10 to 20.
            return UnityEngine.Random.Range(min, max + 1);
        }
    }
}
