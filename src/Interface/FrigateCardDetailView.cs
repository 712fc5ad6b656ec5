/*
 * Fills a detail card for a frigate: a 3D model drawn into a render texture, localized name, type
 * and description, a five-slot turret layout and a set of stat rows. Init drives all of it from
 * the frigate's definition. Clicking an enabled turret slot swaps m_Definition to that turret's
 * definition and redraws the model, texts and stats, and HideTurretInfo rebuilds the frigate view
 * by calling Init again. Stat rows sit at fixed indexes in m_Stats, and each is shown only when
 * its property exists on the current definition.
 */
using UnityEngine;
using UnityEngine.UI;

using Game;
using Data;
using Core;

namespace Interface
{
    public class FrigateCardDetailView : MonoBehaviour
    {
        /// <summary>
        /// The frigate being shown, kept so HideTurretInfo can rebuild the card after a turret
        /// view.
        /// </summary>
        private FrigateData m_Frigate;
        /// <summary>
        /// Source of every stat row: the frigate definition after Init, or a turret definition
        /// while turret info is shown.
        /// </summary>
        private PropertyProvider m_Definition;

        [SerializeField]
        private RawImage m_Render;
        [SerializeField]
        private Text m_FrigateLvl;
        [SerializeField]
        private Text m_FrigateName;
        [SerializeField]
        private Text m_FrigateDescription;

        [SerializeField]
        private Text m_LblType;
        [SerializeField]
        private Image m_ImgType;

        [Header("Turrets")]
        [SerializeField]
        private Image[] m_TurretSetLayout;
        /// <summary>
        /// Parallel to m_TurretSetLayout; both need at least five entries, indexed by the slot
        /// numbers from IndexConversion.
        /// </summary>
        [SerializeField]
        private Button[] m_TurretBtns;
        private TurretDefinition m_TurretDef;

        [Header("Frigate stats")]
        [SerializeField]
        private CardStat[] m_Stats;

        private Material m_Material;
        private Material m_RenderMaterial;

        /// <summary>
        /// Model instance currently drawn into the render texture; it is destroyed and replaced on
        /// each Init or turret view.
        /// </summary>
        private CardRenderer m_FrigateRenderer;

        /// <summary>
        /// Blocks ShowTurretInfo until HideTurretInfo clears it.
        /// </summary>
        bool m_ShowingTurretInfo;

        void Awake()
        {
            // Copying the material means the grayscale value set later changes only this card's
            // RawImage, not the shared material asset.
            m_RenderMaterial = (Material)Instantiate(m_Render.material);
            m_Render.material = m_RenderMaterial;
        }

        void Start()
        {

        }
        
        public void Init(FrigateData frigate, PlayerType player = PlayerType.Human)
        {
            m_Frigate = frigate;

            //Load frigate instance
            m_Definition = MenuManager.instance.GetFrigateDefinition(m_Frigate.frigateId);
            // The previous model is destroyed first, so each card keeps only one detail model.
            if (m_FrigateRenderer)
            {
                Destroy(m_FrigateRenderer.gameObject);
            }

            // The same texture goes to the RawImage and to the model's renderer, so the model
            // draws into what the card displays.
            RenderTexture renderTexture = BattlePreviewManager.instance.GetDetailRender();
            m_Render.texture = renderTexture;            
            m_FrigateRenderer = Instantiate(m_Definition.LoadDetailRender());

            // Each frigate gets its own place in the scene, 20 units apart on x and 200 on z; e.g.
            // frigateId 3 sits at (60, 0, 200).
            m_FrigateRenderer.transform.position = Vector3.right * 20 * m_Frigate.frigateId + new Vector3(0f, 0f, 200f);
            m_FrigateRenderer.transform.parent = MenuManager.instance.renders.transform;

            m_FrigateRenderer.UpdateRenderer(renderTexture);

            m_RenderMaterial.SetFloat("_GrayscaleAmount", 0f);
            // FillCardStats must run after m_Definition is set above, since every stat row reads
            // from it.
            RenderFrigateName();
            RenderType();
            RenderFrigateLvl();
            RenderFrigateDescription();
            RenderFrigateTurretSetLayout();
            FillCardStats();   
        }

        void RenderFrigateName()
        {
            this.m_FrigateName.color = BattlePreviewManager.instance.GetRarityColour(this.m_Definition.rarity);
            // The name key is FRIGATE_ followed by the id, e.g. FRIGATE_3, shown in upper case and
            // tinted by rarity.
            this.m_FrigateName.text = Language.Get("FRIGATE_" + this.m_Frigate.frigateId).ToUpper();
        }

        void RenderType()
        {
            this.m_LblType.text = Language.Get("FRIGATE");
            this.m_ImgType.sprite = BattlePreviewManager.instance.GetBigMorphologySprite((int)CardMorphology.Frigate);
        }
        
        void RenderFrigateLvl()
        {
            // Only the colour is set here; this class never writes the level text.
            this.m_FrigateLvl.color = BattlePreviewManager.instance.GetRarityColour(this.m_Definition.rarity);
        }

        void RenderFrigateDescription()
        {
            this.m_FrigateDescription.text = Language.Get("FRIGATE_DESC_" + this.m_Frigate.frigateId).ToUpper();
        }

        void RenderFrigateTurretSetLayout()
        {
            TurretSetLayout turretSetLayout = MenuManager.instance.GetTurretSetLayout(m_Frigate.turretLayoutId);
            
            // All five slots are reset to sprite 0 and disabled; the loop below then gives sprite
            // 1 and an enabled button to every turret whose position maps to a slot.
            for(int i = 0; i < 5; i++)
            {
                m_TurretSetLayout[i].sprite = BattlePreviewManager.instance.GetBigTurretTypeSprites(0);
                m_TurretBtns[i].interactable = false;
            }

            foreach(TurretLayout turret in turretSetLayout.turrets)
            {
                // Positions that map to -1 are skipped, so a turret there is neither drawn nor
                // clickable.
                int index = IndexConversion(turret.GetPositionIndex());
                if (index != -1)
                {
                    m_TurretSetLayout[index].sprite = BattlePreviewManager.instance.GetBigTurretTypeSprites(1);
                    m_TurretBtns[index].interactable = true; // Allow detailed information from turret
                }                   
            }
        }


        /// <summary>
        /// Maps layout position to UI slot: 0→0, 2→1, 3→2, 4→3, 6→4. Every other position returns
        /// -1 and gets no slot.
        /// </summary>
        private int IndexConversion(int turretPositionIndex)
        {
            switch(turretPositionIndex)
            {
                case 0:
                    return 0;
                case 2:
                    return 2 - 1;
                case 3:
                    return 3 - 1;
                case 4:
                    return 4 - 1;
                case 6:
                    return 4;
                default:
                    return -1;
            }
        }

        /// <summary>
        /// turretId is the UI slot index (0 to 4) compared with IndexConversion results, not a
        /// definition id. The beep plays even when the guard ignores the click.
        /// </summary>
        public void ShowTurretInfo(int turretId)
        {
            AudioController.Play("soundbeep");
            if (!m_ShowingTurretInfo)
            {
                m_ShowingTurretInfo = true;
                TurretDefinition turret = ExtractTurretDefinitionAtPosition(turretId);

                if(turret != null)
                {
                    RenderTurretInfo(turret);
                }
            }
        }

        /// <summary>
        /// Walks the layout in order and returns the definition of the first turret whose position
        /// converts to pos, or null when no turret maps to that slot. Each turret's definition is
        /// fetched before its slot is checked.
        /// </summary>
        TurretDefinition ExtractTurretDefinitionAtPosition(int pos)
        {
            TurretDefinition tDef;

            TurretSetLayout turretSetLayout = MenuManager.instance.GetTurretSetLayout(m_Frigate.turretLayoutId);

            foreach (TurretLayout turret in turretSetLayout.turrets)
            {
                tDef = MenuManager.instance.GetTurretDefinition(turret.turretId);                
                int index = IndexConversion(turret.GetPositionIndex());

                if (index != -1)
                {
                    if (index == pos)
                        return tDef;
                }
            }

            return null;
        }

        void RenderTurretInfo(TurretDefinition aTurret)
        {
            // Replacing m_Definition makes FillCardStats below read the turret's properties; Init
            // later restores the frigate definition.
            m_Definition = aTurret;

            //Load turret instance
            if (m_FrigateRenderer)
            {
                Destroy(m_FrigateRenderer.gameObject);
            }

            RenderTexture renderTexture = BattlePreviewManager.instance.GetDetailRender();
            m_Render.texture = renderTexture;
            
            m_FrigateRenderer = (CardRenderer)Instantiate(aTurret.LoadDetailRender());

            // Placed like frigates but keyed by turret id, e.g. id 2 at (40, 0, 200).
            m_FrigateRenderer.transform.position = Vector3.right * 20 * aTurret.id + new Vector3(0f, 0f, 200f);
            m_FrigateRenderer.transform.parent = MenuManager.instance.renders.transform;

            m_FrigateRenderer.UpdateRenderer(renderTexture);
           
            m_RenderMaterial.SetFloat("_GrayscaleAmount", 0f);

            // Keys switch to TURRET_ and TURRET_DESC_; the name keeps the frigate's rarity colour
            // because it is not recoloured here.
            this.m_FrigateName.text = Language.Get("TURRET_" + aTurret.id).ToUpper();
            this.m_FrigateDescription.text = Language.Get("TURRET_DESC_" + aTurret.id).ToUpper();

            m_LblType.text = Language.Get("TURRET");
            m_ImgType.sprite = BattlePreviewManager.instance.GetBigMorphologySprite((int) CardMorphology.Turret);
            this.FillCardStats();
        }

        /// <summary>
        /// Clears the guard and rebuilds the whole frigate view, including a new model instance.
        /// </summary>
        public void HideTurretInfo()
        {            
            m_ShowingTurretInfo = false;
            this.Refresh(m_Frigate);
        }

        void Refresh(FrigateData frigate)
        {
            this.Init(frigate, PlayerType.Human);
        }

        void ResetStats()
        {
            // Hides every row so values from a previous definition never linger; each check then
            // enables only its own row.
            for (int i = 0; i < m_Stats.Length; i++)
            {
                m_Stats[i].gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Shows rows 0 to 5, 9 and 10 from the current definition; every other row stays hidden
        /// after ResetStats.
        /// </summary>
        void FillCardStats()
        {
            this.ResetStats();
           
            this.CheckCostStat();
            this.CheckHpStat();
            this.CheckRangeStat();
            this.CheckDmgStat();
            this.CheckRateStat();
            this.CheckDPSStata();
            this.CheckShieldStat();
            this.CheckShieldRegenSpeedStat();         
           
        }

        void CheckCostStat()
        {
            if(m_Definition.GetProperty("cost") != null)
            {
                m_Stats[0].gameObject.SetActive(true);
                // The empty-string prefix turns the float into text, e.g. 12 gives "12".
                m_Stats[0].SetStatValue("" + m_Definition.GetProperty("cost").floatValue);               
            }
            else
            {
                m_Stats[0].gameObject.SetActive(false);
            }
        }

        void CheckDPSStata()
        {
            if (m_Definition.GetProperty("dmg") != null && m_Definition.GetProperty("rate") != null)
            {
                float dmg = m_Definition.GetProperty("dmg").floatValue;
                float rate = m_Definition.GetProperty("rate").floatValue;
                // Damage per second is dmg times 1/rate; e.g. dmg 10 and rate 3 give 10/3, shown
                // rounded to two places as 3.33. A rate of zero makes the cooldown infinite.
                float shot_cooldawn = 1f / rate;

                float dps = shot_cooldawn * dmg;
                m_Stats[5].gameObject.SetActive(true);
                m_Stats[5].SetStatValue(System.Math.Round(dps, 2).ToString());
            }
            else
            {
                m_Stats[5].gameObject.SetActive(false);
            }
        }

        void CheckHpStat()
        {
            if (m_Definition.GetProperty("hp") != null)
            {
                m_Stats[1].gameObject.SetActive(true);
                m_Stats[1].SetStatValue("" + m_Definition.GetProperty("hp").floatValue);                
            }
            else
            {
                m_Stats[1].gameObject.SetActive(false);
            }
        }

        void CheckRangeStat()
        {
            if (m_Definition.GetProperty("range") != null)
            {
                m_Stats[2].gameObject.SetActive(true);
                m_Stats[2].SetStatValue("" + m_Definition.GetProperty("range").floatValue);                
            }
            else
            {
                m_Stats[2].gameObject.SetActive(false);
            }
        }

        void CheckWeaponTypeStat()
        {
            // Row 7 has no property behind it; this only hides it.
            m_Stats[7].gameObject.SetActive(false);
        }

        void CheckDmgStat()
        {
            if (m_Definition.GetProperty("dmg") != null)
            {                
                m_Stats[3].gameObject.SetActive(true);
                string dmg = "" + m_Definition.GetProperty("dmg").floatValue;                
                // With a ramp maximum the row shows a range, e.g. dmg 10 and ramp_max_dmg 25 give
                // "10-25".
                if (m_Definition.GetProperty("ramp_max_dmg") != null)
                {
                    dmg += "-" + m_Definition.GetProperty("ramp_max_dmg").floatValue;
                }
                m_Stats[3].SetStatValue(dmg);
            }
            else
            {
                m_Stats[3].gameObject.SetActive(false);
            }
        }

        void CheckRateStat()
        {
            if (m_Definition.GetProperty("rate") != null)
            {
                m_Stats[4].gameObject.SetActive(true);
                m_Stats[4].SetStatValue("" + m_Definition.GetProperty("rate").floatValue);
            }
            else
            {
                m_Stats[4].gameObject.SetActive(false);
            }
        }

        void CheckSpeedStat()
        {
            if (m_Definition.GetProperty("speed") != null)
            {
                m_Stats[6].gameObject.SetActive(true);
                m_Stats[6].SetStatValue("" + m_Definition.GetProperty("speed").floatValue);             
            }
            else
            {
                m_Stats[6].gameObject.SetActive(false);
            }
        }

        void CheckProjectileSpeedStat()
        {
            if (m_Definition.GetProperty("projectile_speed") != null)
            {
                m_Stats[8].gameObject.SetActive(true);
                m_Stats[8].SetStatValue("" + m_Definition.GetProperty("projectile_speed").floatValue);
            }
            else
            {
                m_Stats[8].gameObject.SetActive(false);
            }
        }

        void CheckShieldStat()
        {
            if (m_Definition.GetProperty("shield") != null)
            {
                m_Stats[9].gameObject.SetActive(true);
                m_Stats[9].SetStatValue("" + m_Definition.GetProperty("shield").floatValue);
            }
            else
            {
                m_Stats[9].gameObject.SetActive(false);
            }
        }

        void CheckShieldRegenSpeedStat()
        {
            if (m_Definition.GetProperty("shield_regen_speed") != null)
            {
                m_Stats[10].gameObject.SetActive(true);
                // Row 10 is the highest index FillCardStats reaches, so m_Stats needs at least
                // eleven entries.
                m_Stats[10].SetStatValue("" + m_Definition.GetProperty("shield_regen_speed").floatValue);
            }
            else
            {
                m_Stats[10].gameObject.SetActive(false);
            }
        }

        void CheckAreaProtectTimeStat()
        {
            // Area rows 11 to 14 need m_Stats to hold at least fifteen entries whenever these
            // checks run.
            if (m_Definition.GetProperty("area_protect_time") != null)
            {
                m_Stats[11].gameObject.SetActive(true);
                m_Stats[11].SetStatValue("" + m_Definition.GetProperty("area_protect_time").floatValue);
            }
            else
            {
                m_Stats[11].gameObject.SetActive(false);
            }
        }

        void CheckAreaDmgStat()
        {
            if (m_Definition.GetProperty("area_dmg") != null)
            {
                m_Stats[12].gameObject.SetActive(true);
                m_Stats[12].SetStatValue("" + m_Definition.GetProperty("area_dmg").floatValue);
            }
            else
            {
                m_Stats[12].gameObject.SetActive(false);
            }
        }

        void CheckAreaTimesStat()
        {
            if (m_Definition.GetProperty("area_times") != null)
            {
                m_Stats[13].gameObject.SetActive(true);
                // Read as intValue, unlike the other rows, which read floatValue.
                m_Stats[13].SetStatValue("" + m_Definition.GetProperty("area_times").intValue);
            }
            else
            {
                m_Stats[13].gameObject.SetActive(false);
            }
        }

        void CheckAreaLifeTimeStat()
        {
            if (m_Definition.GetProperty("area_lifetime") != null)
            {
                m_Stats[14].gameObject.SetActive(true);
                m_Stats[14].SetStatValue("" + m_Definition.GetProperty("area_lifetime").floatValue);
            }
            else
            {
                m_Stats[14].gameObject.SetActive(false);
            }
        }
        
    }
}
