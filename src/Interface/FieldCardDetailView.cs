/*
 * Detail panel for a single card. Init looks up the card's definition and upgrade attributes and
 * replaces the 3D preview with a freshly instantiated detail renderer that draws into the preview
 * manager's render texture. It then fills the level, name, morphology, description and stat slots.
 * Each stat is the definition's base value plus the per-level upgrade times the card level,
 * written into a fixed slot of m_Stats. For cards that spawn another entity, ShowDroneInfo swaps
 * the view to that entity and HideDroneInfo restores the original, both through Refresh.
 * Description text is passed through a regex that replaces %(…) placeholders with property values.
 */
using UnityEngine;
using UnityEngine.UI;
using Core;
using Data;
using System;
using System.Text.RegularExpressions;

namespace Interface
{
    public class FieldCardDetailView : MonoBehaviour
    {
        /// <summary>
        /// Card currently shown. While drone info is displayed, this holds the spawned entity's
        /// card, and GetCardId returns that card's id.
        /// </summary>
        private Card m_Card;
        private CardDefinition m_Definition;
        /// <summary>
        /// Per-level increments for each stat name, multiplied by the card level in the Check
        /// methods.
        /// </summary>
        private UpgradeAttributeBlock m_UpgradeableAttrib;

        [SerializeField]
        private Text m_CardLvl;
        [SerializeField]
        private Text m_CardName;
        [SerializeField]
        private RawImage m_Render;
        [SerializeField]
        private Text m_CardMorphologyTxt;
        [SerializeField]
        private Image m_CardMorphologyIcon;
        [SerializeField]
        private Text m_CardDescription;
        [SerializeField]
        private Text m_FilteredTitle;

        /// <summary>
        /// Opens drone info. It is shown only for cards that have spawner_entity_id or
        /// event_spawn_id.
        /// </summary>
        [SerializeField]
        private Button m_BtnSpecial;

        /// <summary>
        /// Slots are addressed by fixed index: 0 cost, 1 hp, 2 range, 3 dmg, 4 rate, 5 DPS, 9
        /// shield and 10 shield regen. FillCardStats therefore needs at least 11 entries.
        /// </summary>
        [Header("Card stats")]
        [SerializeField]
        private CardStat[] m_Stats;

        private Material m_Material;
        private Material m_RenderMaterial;
        private Game.CardRenderer m_CardRenderer;

        private int m_TotalSats;

        private PropertyProvider m_PropertyProvider;



        private void Awake()
        {
            // The material is copied so that setting _GrayscaleAmount in Init affects only this
            // RawImage and not other users of the shared material.
            m_RenderMaterial = Instantiate(m_Render.material);
            m_Render.material = m_RenderMaterial;
        }

        private void Start()
        {
        }

        public int GetCardId()
        {
            return m_Card.id;
        }

        void ResetStats()
        {
            for (int i = 0; i < m_Stats.Length; i++)
                m_Stats[i].gameObject.SetActive(false);
        }
        /// <summary>
        /// ResetStats hides every slot first, and each check then re-enables only the slots whose
        /// properties exist for this card.
        /// </summary>
        void FillCardStats()
        {
            ResetStats();
            CheckCostStat();
            CheckHpStat();
            CheckRangeStat();
            CheckDmgStat();
            CheckRateStat();
            CheckDPSStata();
            CheckShieldStat();
            CheckShieldRegenSpeedStat();
        }

        private void CheckShieldStat()
        {
            if (m_Definition.GetProperty("shield") != null)
            {
                m_Stats[9].gameObject.SetActive(true);
                float shield = m_Definition.GetProperty("shield").floatValue;
                // Same formula as the other stats, base plus upgrade times level. For example,
                // base 50 with upgrade 5 at level 2 gives 60.
                shield += m_UpgradeableAttrib.GetAttribute("shield") * m_Card.level;
                m_Stats[9].SetStatValue("" + shield);
            }
            else
            {
                m_Stats[9].gameObject.SetActive(false);
            }
        }
        private void CheckShieldRegenSpeedStat()
        {
            if (m_Definition.GetProperty("shield_regen_speed") != null)
            {
                m_Stats[10].gameObject.SetActive(true);
                float shieldRegenSpeed = m_Definition.GetProperty("shield_regen_speed").floatValue;
                shieldRegenSpeed += m_UpgradeableAttrib.GetAttribute("shield_regen_speed") * m_Card.level;
                m_Stats[10].SetStatValue("" + shieldRegenSpeed);
            }
            else
            {
                m_Stats[10].gameObject.SetActive(false);
            }
        }
        private void CheckAreaProtectTimeStat()
        {
            if (m_Definition.GetProperty("area_protect_time") != null)
            {
                m_Stats[11].gameObject.SetActive(true);
                float areaProtectTime = m_Definition.GetProperty("area_protect_time").floatValue;
                areaProtectTime += m_UpgradeableAttrib.GetAttribute("area_protect_time") * m_Card.level;
                m_Stats[11].SetStatValue("" + areaProtectTime);
            }
            else
            {
                m_Stats[11].gameObject.SetActive(false);
            }
        }
        private void CheckAreaDmgStat()
        {
            if (m_Definition.GetProperty("area_dmg") != null)
            {
                m_Stats[12].gameObject.SetActive(true);
                float areaDmg = m_Definition.GetProperty("area_dmg").floatValue;
                areaDmg += m_UpgradeableAttrib.GetAttribute("area_dmg") * m_Card.level;
                m_Stats[12].SetStatValue("" + areaDmg);
            }
            else
            {
                m_Stats[12].gameObject.SetActive(false);
            }
        }
        private void CheckAreaTimesStat()
        {
            if (m_Definition.GetProperty("area_times") != null)
            {
                m_Stats[13].gameObject.SetActive(true);
                float areaTimes = m_Definition.GetProperty("area_times").intValue;
                areaTimes += m_UpgradeableAttrib.GetAttribute("area_times") * m_Card.level;
                m_Stats[13].SetStatValue("" + areaTimes);
            }
            else
            {
                m_Stats[13].gameObject.SetActive(false);
            }
        }
        private void CheckAreaLifeTimeStat()
        {
            if (m_Definition.GetProperty("area_lifetime") != null)
            {
                m_Stats[14].gameObject.SetActive(true);
                float areaLifeTime = m_Definition.GetProperty("area_lifetime").floatValue;
                areaLifeTime += m_UpgradeableAttrib.GetAttribute("area_lifetime") * m_Card.level;
                m_Stats[14].SetStatValue("" + areaLifeTime);
            }
            else
            {
                m_Stats[14].gameObject.SetActive(false);
            }
        }
        private void CheckCostStat()
        {
            if (m_Definition.GetProperty("cost") != null)
            {
                m_Stats[0].gameObject.SetActive(true);
                float cost = m_Definition.GetProperty("cost").floatValue;
                cost += m_UpgradeableAttrib.GetAttribute("cost") * m_Card.level;
                m_Stats[0].SetStatValue("" + cost);
            }
            else
            {
                m_Stats[0].gameObject.SetActive(false);
            }
        }
        private void CheckDPSStata()
        {
            // DPS is shown only when the card has both dmg and rate, and both are upgraded before
            // they are combined.
            if (m_Definition.GetProperty("dmg") != null && m_Definition.GetProperty("rate") != null)
            {
                float dmg = m_Definition.GetProperty("dmg").floatValue;
                dmg += m_UpgradeableAttrib.GetAttribute("dmg") * m_Card.level;
                float cadence = m_Definition.GetProperty("rate").floatValue;
                cadence += m_UpgradeableAttrib.GetAttribute("rate") * m_Card.level;
                // Rate is seconds per shot and the upgraded value is used here. dmg 50 at rate 0.5
                // gives 100 DPS. A rate of 0 gives an infinite value.
                float dmgPerSec = 1 / cadence;
                float dps = dmgPerSec * dmg;

                m_Stats[5].gameObject.SetActive(true);
                // Rounded to two decimals, so 33.3333 shows as 33.33.
                m_Stats[5].SetStatValue(Math.Round(dps,2).ToString());
            }
            else
            {
                m_Stats[5].gameObject.SetActive(false);
            }
        }
        private void CheckHpStat()
        {
            if (m_Definition.GetProperty("hp") != null)
            {
                m_Stats[1].gameObject.SetActive(true);
                float hp = m_Definition.GetProperty("hp").floatValue;
                hp += m_UpgradeableAttrib.GetAttribute("hp") * m_Card.level;
                m_Stats[1].SetStatValue("" + hp);
            }
            else
            {
                m_Stats[1].gameObject.SetActive(false);
            }

        }
        private void CheckRangeStat()
        {
            if (m_Definition.GetProperty("range") != null)
            {
                m_Stats[2].gameObject.SetActive(true);
                float range = m_Definition.GetProperty("range").floatValue;
                range += m_UpgradeableAttrib.GetAttribute("range") * m_Card.level;
                m_Stats[2].SetStatValue("" + range);
            }
            else
            {
                m_Stats[2].gameObject.SetActive(false);
            }
        }
        private void CheckWeaponTypeStat()
        {
            m_Stats[7].gameObject.SetActive(false);
        }
        private void CheckDmgStat()
        {
            if (m_Definition.GetProperty("dmg") != null)
            {
                m_Stats[3].gameObject.SetActive(true);
                float dmg = m_Definition.GetProperty("dmg").floatValue;
                dmg += m_UpgradeableAttrib.GetAttribute("dmg") * m_Card.level;
                string dmgVal = "" + dmg;
                // Ramping weapons show a span instead of one value. For example, dmg 12 with
                // ramp_max_dmg 30 gives 12-30.
                if (m_Definition.GetProperty("ramp_max_dmg") != null)
                {
                    float ramp_max_dmg = m_Definition.GetProperty("ramp_max_dmg").floatValue;
                    ramp_max_dmg += m_UpgradeableAttrib.GetAttribute("ramp_max_dmg") * m_Card.level;
                    dmgVal += "-" + ramp_max_dmg;
                }
                m_Stats[3].SetStatValue(dmgVal);
            }
            else
            {
                m_Stats[3].gameObject.SetActive(false);
            }
        }
        private void CheckRateStat()
        {
            if (m_Definition.GetProperty("rate") != null)
            {
                m_Stats[4].gameObject.SetActive(true);
                float rate = m_Definition.GetProperty("rate").floatValue;
                rate += m_UpgradeableAttrib.GetAttribute("rate") * m_Card.level;
                m_Stats[4].SetStatValue("" + rate);
            }
            else
            {
                m_Stats[4].gameObject.SetActive(false);
            }
        }
        private void CheckSpeedStat()
        {
            if (m_Definition.GetProperty("speed") != null)
            {
                m_Stats[6].gameObject.SetActive(true);
                float speed = m_Definition.GetProperty("speed").floatValue;
                speed += m_UpgradeableAttrib.GetAttribute("speed") * m_Card.level;
                m_Stats[6].SetStatValue("" + speed);
            }
            else
            {
                m_Stats[6].gameObject.SetActive(false);
            }
        }
        private void CheckProjectileSpeedStat()
        {
            if (m_Definition.GetProperty("projectile_speed") != null)
            {
                m_Stats[8].gameObject.SetActive(true);
                float projectile_speed = m_Definition.GetProperty("projectile_speed").floatValue;
                projectile_speed += m_UpgradeableAttrib.GetAttribute("projectile_speed") * m_Card.level;
                m_Stats[8].SetStatValue("" + projectile_speed);
            }
            else
            {
                m_Stats[8].gameObject.SetActive(false);
            }
        }

        private void UpdateMorphologyInfo()
        {
            BattlePreviewManager previewManager = Core.Singleton<BattlePreviewManager>.instance;

            int morfologyId = m_Definition.GetProperty("type").intValue;

            // The sprite index comes from GetRenderTextureIndex, which swaps types 0 and 1 and
            // swaps types 2 and 3. The label text uses the raw type.
            m_CardMorphologyIcon.sprite = previewManager.GetBigMorphologySprite(GetRenderTextureIndex());
            m_CardMorphologyTxt.text = Language.Get("TYPE_" + morfologyId);
        }

        private void UpdateCardName()
        {
            m_CardName.color = Core.Singleton<BattlePreviewManager>.instance.GetRarityColour(m_Definition.rarity);
            m_CardName.text = Language.Get("CARD_TITLE_" + m_Card.id).ToUpper();
        }

        private void UpdateCardLvl()
        {
            m_CardLvl.color = Core.Singleton<BattlePreviewManager>.instance.GetRarityColour(m_Definition.rarity);
            // The zero-based level is shown one-based and padded to two digits, so level 2 gives
            // LVL 03, followed by the localized rarity name.
            m_CardLvl.text = "LVL " + (m_Card.level + 1).ToString("00") + "/"+ Language.Get("RARITY_" + (int)m_Definition.rarity);
        }

        void RenderCardDescription()
        {
            // The description key uses the property provider's id, and Parse fills its
            // placeholders from that same provider.
            m_CardDescription.text = Parse(Language.Get("CARD_DESC_" + m_PropertyProvider.id));

        }

        /// <summary>
        /// Drone state: m_FatherCard keeps the card to return to while m_DroneCard is shown.
        /// </summary>
        private Card m_FatherCard = null;
        private Card m_DroneCard = null;
        private bool m_ShowingDroneInfo = false;

        public void ShowDroneInfo()
        {
            AudioController.Play("soundbeep");

            // Repeated presses while drone info is shown do nothing, so m_FatherCard is never
            // overwritten by the drone card.
            if (!m_ShowingDroneInfo)
            {
                m_ShowingDroneInfo = true;
                m_FatherCard = m_Card;

                // spawner_entity_id takes precedence, and event_spawn_id is read only when the
                // first is absent.
                if (m_Definition.GetProperty("spawner_entity_id") != null)
                {
                    m_DroneCard = Card.CreateACard(m_Definition.GetProperty("spawner_entity_id").intValue);
                }
                else
                {
                    m_DroneCard = Card.CreateACard(m_Definition.GetProperty("event_spawn_id").intValue);
                }

                m_DroneCard.AssignDefinition(MenuManager.instance.GetCardDefinition(m_DroneCard.id));

                // The flag is set before Refresh so that Init leaves the special button and the
                // filtered title as they were for the parent card.
                Refresh(m_DroneCard);
            }
        }

        public void HideDroneInfo()
        {
            // The flag is cleared first so that Init re-evaluates the special button and the title
            // for the parent card.
            m_ShowingDroneInfo = false;
            Refresh(m_FatherCard);
        }

        public void Init(Card card)
        {
            m_Card = card;
            m_Definition = MenuManager.instance.GetCardDefinition(m_Card.id);
            m_PropertyProvider = m_Definition;
            m_UpgradeableAttrib = Game.DataManager.Instance.gameDatabase.GetUpgradesAttributesFromACard(m_Card.id);

            // Each view keeps only one detail renderer, so the previous one is destroyed before a
            // new one is instantiated.
            if (m_CardRenderer)
                Destroy(m_CardRenderer.gameObject);


            if (!m_ShowingDroneInfo)
            {
                if (m_Definition.GetProperty("spawner_entity_id") != null || m_Definition.GetProperty("event_spawn_id") != null)
                {
                    m_BtnSpecial.gameObject.SetActive(true);
                }
                else
                {
                    m_BtnSpecial.gameObject.SetActive(false);
                }
            }

            RenderTexture renderTexture = BattlePreviewManager.instance.GetDetailRender();
            m_Render.texture = renderTexture;
            m_CardRenderer = Instantiate(m_Definition.LoadDetailRender()) as Game.CardRenderer;
            // Each card id gets its own spot, 20 units apart along x and 200 along z. Card 5 sits
            // at (100, 0, 200).
            m_CardRenderer.transform.position = Vector3.right * 20f * m_Card.id + new Vector3(0f, 0f, 200f);
            m_CardRenderer.transform.parent = MenuManager.instance.renders.transform;
            m_CardRenderer.UpdateRenderer(renderTexture);

            // Grayscale is reset to full colour on every Init.
            m_RenderMaterial.SetFloat("_GrayscaleAmount", 0f);

            UpdateCardLvl();
            UpdateCardName();
            UpdateMorphologyInfo();
            RenderCardDescription();
            FillCardStats();

            if (!m_ShowingDroneInfo)
            {
                m_FilteredTitle.text = Language.Get("SELECT_TYPE_" + m_Definition.GetProperty("type").intValue);
            }
        }

        private int GetRenderTextureIndex()
        {
            // Maps the type property to a morphology sprite index. Types outside 0 to 3 give -1.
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
                default:
                    return -1;
            }
        }

        public void Refresh(Card card)
        {
            Init(card);
        }

        /// <summary>
        /// Regex callback. Group 1 is an optional entity mark, group 2 is the property name, and
        /// group 3 is an optional one-character modifier.
        /// </summary>
        String Evaluator(Match match)
        {
            Data.Database db = Game.DataManager.Instance.gameDatabase;
            String property = match.Groups[2].Value;
            String entity_mark = match.Groups[1].Value;
            int eid = 0;

            PropertyProvider target = m_PropertyProvider;
            DataProperty cfg = m_PropertyProvider.GetProperty(entity_mark);
            // A numeric mark names a card definition directly, as in %(12:dmg). Otherwise the
            // mark, such as spawner_entity_id, is read as a property of the current provider, and
            // if it holds an int, that id's definition becomes the target.
            if (Int32.TryParse(entity_mark, out eid))
                target = db.GetCardDefinition(eid);
            else if (cfg != null && cfg.type == PropertyValueType.Int)
                target = db.GetCardDefinition(cfg.intValue);

            DataProperty prop = target.GetProperty(property);
            // Unknown properties stay visible in the text as <name> instead of failing.
            if (prop == null)
                return "<" + property + ">";

            // The regex always defines three groups, so this test holds on every match. When no
            // modifier was written, group 3 is empty and the raw value is returned.
            if (match.Groups.Count > 3)
            {
                String modifier = match.Groups[3].Value;
                if (modifier == "%")
                {
                    float val = 0;
                    if (float.TryParse(prop.value, out val))
                    {
                        // The % modifier scales fractions, so a value of 0.25 prints as 25.
                        return (val * 100).ToString();
                    }
                }
                else if (modifier == "t")
                {
                    // The t modifier ignores the value and localizes the property name itself as a
                    // target type.
                    return Language.Get("TARGET_TYPE_" + property);
                }
            }
            return prop.value;
        }

        string Parse(string txt)
        {
            // Matches %(name), %(mark:name) and %(mark:name:m). For example, %(range) becomes the
            // card's range value.
            Regex expr = new Regex(@"\%\((?:(\w*)\:)?(\w*)(?:\:(.))?\)");
            return expr.Replace(txt, Evaluator);
        }
    }
}
