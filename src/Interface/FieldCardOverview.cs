/*
 * Shows the full detail panel for one card. Init looks up the card's definition and upgrade
 * attributes, spawns a 3D detail renderer into a shared render texture, and fills in the name,
 * level, morphology, description and stat rows. Each stat row shows the base property plus its
 * per-level upgrade times the card level. An upgrade click spends elixir, raises the card level
 * and runs Init again through Refresh. In drone mode, m_Card is swapped for a card built from the
 * current card's spawn property while the parent is kept in m_FatherCard. While drone mode is on,
 * Init leaves the special button and the upgrade panel as the parent set them.
 */
using System;
using Data;
using Events;
using Game;
using UnityEngine;
using UnityEngine.UI;
namespace Interface {
    public class FieldCardOverview : MonoBehaviour {
        /// <summary>
        /// The card currently on screen. In drone mode this is the spawned card, and the parent is
        /// held in m_FatherCard.
        /// </summary>
        private Card m_Card;
        private CardDefinition m_Definition;
        private UpgradeAttributeBlock m_UpgradeableAttrib;
        [SerializeField] private Text m_CardLvl;
        [SerializeField] private Text m_CardName;
        [SerializeField] private RawImage m_Render;
        [SerializeField] private Text m_CardMorphologyTxt;
        [SerializeField] private Image m_CardMorphologyIcon;
        [SerializeField] private Text m_CardDescription;
        [SerializeField] private Button m_BtnSpecial;
        [Header( "Card stats" )]
        [SerializeField] private CardStat[] m_Stats;
        [Header( "Upgrade section" )]
        [SerializeField] private GameObject m_UpgradePanel;
        [SerializeField] private GameObject m_ElixirMask;
        [SerializeField] private UpgradeAttributeView[] m_attributesView;
        [SerializeField] private Button m_BtnLvlUp;
        [SerializeField] private Text m_UpgradeInfo;
        [SerializeField] private Text m_CostInElixir;
        [Header( "Unlock section" )]
        [SerializeField] private GameObject m_UnlockPanel;
        [SerializeField] private GameObject m_ChipsMask;
        [SerializeField] private Button m_BtnUnlock;
        [SerializeField] private Text m_CostInChips;

        [SerializeField] private GameObject m_StatsPanel;
        [SerializeField] private GameObject m_StatsMax;
        [SerializeField] private GameObject m_ElixirPanel;
        [SerializeField] private GameObject m_ElixirMax;

        private Material m_Material;
        private Material m_RenderMaterial;
        private CardRenderer m_CardRenderer;
        private int m_TotalSats;
        /// <summary>
        /// Set to the definition in Init. Its id builds the description localization key.
        /// </summary>
        private PropertyProvider m_PropertyProvider;
        private Card m_FatherCard;
        private Card m_DroneCard;
        /// <summary>
        /// True from ShowDroneInfo until HideDroneInfo. Init checks it to skip the special button
        /// and the upgrade or unlock panel, so those keep the parent card's state.
        /// </summary>
        private bool m_ShowingDroneInfo;
        /// <summary>
        /// Price of the next upgrade, worked out as level + 1. A card at level 2 costs 3 elixir.
        /// </summary>
        private int m_ElixirCost;


        //----------------------------------------
        // Unity methods
        //----------------------------------------

        void Awake() {
            // Assigns a private copy of the material to this RawImage, so later _GrayscaleAmount
            // changes affect only this panel and not other graphics that share the source
            // material.
            m_RenderMaterial = Instantiate( m_Render.material ) as Material;
            m_Render.material = m_RenderMaterial;
        }

        //----------------------------------------
        // Refreshing when coming back from upgrade success
        //----------------------------------------
        public void Refresh( Card card ) {
            // Refresh runs the whole Init again. The upgrade and drone paths use it to redraw
            // after m_Card or its level changes.
            Init( card );
        }
        //----------------------------------------
        // Public methods
        //----------------------------------------

        public void Init( Card card ) {
            m_Card = card;
            m_Definition = Core.Singleton<MenuManager>.instance.GetCardDefinition( m_Card.id );
            m_PropertyProvider = m_Definition;
            m_UpgradeableAttrib = Game.DataManager.Instance.gameDatabase.GetUpgradesAttributesFromACard( m_Card.id );
            m_ElixirCost = m_Card.level + 1;

            // Init runs again on every Refresh. Destroying the previous renderer first keeps only
            // one detail model per panel.
            if( m_CardRenderer ) {
                Destroy( m_CardRenderer.gameObject );
            }

            // The special button appears only when the definition has spawner_entity_id or
            // event_spawn_id, since ShowDroneInfo needs one of them to build the drone card.
            if( m_ShowingDroneInfo == false ) {
                if( m_Definition.GetProperty( "spawner_entity_id" ) != null || m_Definition.GetProperty( "event_spawn_id" ) != null ) {
                    m_BtnSpecial.gameObject.SetActive( true );
                } else {
                    m_BtnSpecial.gameObject.SetActive( false );
                }
            }

            RenderTexture rend = Core.Singleton<BattlePreviewManager>.instance.GetDetailRender();
            m_Render.texture = rend;
            m_CardRenderer = Instantiate( m_Definition.LoadDetailRender() ) as CardRenderer;
            // Spreads renderers along x by card id and pushes them to z 200. For example, id 5 is
            // placed at (100, 0, 200).
            m_CardRenderer.transform.position = ( Vector3.right * 20.0f * m_Card.id ) + new Vector3( 0, 0, 200.0f );
            m_CardRenderer.transform.parent = Core.Singleton<MenuManager>.instance.renders.transform;
            m_CardRenderer.UpdateRenderer( rend );

            // The detail view is always drawn in full colour, whatever the card's locked state.
            m_RenderMaterial.SetFloat( "_GrayscaleAmount", 0.0f );

            UpdateCardLvl();
            UpdateCardName();
            UpdateMorphologyInfo();
            RenderCardDescription();
            FillCardStats();
            // Outside drone mode, an unlocked card gets the upgrade panel and a locked card gets
            // the unlock panel.
            if( m_ShowingDroneInfo == false ) {
                if( m_Card.unlocked == true ) {
                    RefreshUpgradePanel();
                } else {
                    RefreshUnlockPanel();
                }
            }
        }

        public void OnRenderDown() {
            // Pressing on the render passes true to the renderer's ChangeMode, and releasing
            // passes false (see OnRenderUp).
            m_CardRenderer.ChangeMode( true );
        }

        public void OnRenderUp() {
            m_CardRenderer.ChangeMode( false );
        }

        private void RenderCardDescription() {
            m_CardDescription.text = Utils.Parse( Language.Get( "CARD_DESC_" + m_PropertyProvider.id ), m_Definition );
        }

        private void RefreshUpgradePanel() {
            // Max level depends on rarity. The card is maxed when its level equals the database
            // value for its rarity.
            if( m_Card.level == Game.DataManager.Instance.gameDatabase.GetMaxCardLvl( m_Definition.rarity ) ) {
                m_ElixirPanel.SetActive( false );
                m_ElixirMax.SetActive( true );
                m_StatsPanel.SetActive( false );
                m_StatsMax.SetActive( true );
                // At max level the elixir mask stays on to cover the upgrade button, and
                // ElixirMaskClicked then reports max level instead of missing elixir.
                m_ElixirMask.SetActive( true );
                m_UpgradeInfo.text = Language.Get( "CARD_TITLE_" + m_Card.id ).ToUpper() + " REACHED MAX LVL";
            } else {
                m_ElixirPanel.SetActive( true );
                m_ElixirMax.SetActive( false );
                m_StatsPanel.SetActive( true );
                m_StatsMax.SetActive( false );
                // Levels are shown 1-based and padded to two digits. Stored level 2 reads "LVL 03
                // TO LVL 04".
                m_UpgradeInfo.text = Language.Get( "CARD_TITLE_" + m_Card.id ).ToUpper() + " LVL " + ( m_Card.level + 1 ).ToString( "00" ) + " TO LVL " + ( m_Card.level + 2 ).ToString( "00" );


                // Below max level, whether the mask covers the button depends only on the player's
                // elixir.
                SetBtnUpgradeState();

            }
            m_UpgradePanel.SetActive( true );

            m_UnlockPanel.SetActive( false );

            m_CostInElixir.text = m_ElixirCost.ToString();
            // Hides the first five attribute views so none are left over from an earlier card.
            // m_attributesView needs at least five entries.
            for( int i = 0; i < 5; i++ ) {
                m_attributesView[i].gameObject.SetActive( false );
            }
            if( m_UpgradeableAttrib != null ) {
                // Shows one view per upgradeable attribute, in order. Each view gets the
                // attribute, its base float from the definition and the current level. The
                // attribute count must fit in m_attributesView.
                for( int i = 0, c = m_UpgradeableAttrib.attributes.Count; i < c; i++ ) {
                    m_attributesView[i].gameObject.SetActive( true );
                    m_attributesView[i].Init( m_UpgradeableAttrib.attributes[i], (float)( m_Definition.GetProperty( m_UpgradeableAttrib.attributes[i].property ).floatValue ), m_Card.level );
                }
            }
        }

        private void RefreshUnlockPanel() {

        }

        private void UpdateMorphologyInfo() {
            BattlePreviewManager bpManager = Core.Singleton<BattlePreviewManager>.instance;
            int type = (int)m_Definition.GetProperty( "type" ).intValue;
            // The big morphology icon is picked through the remapped index from
            // GetRenderTextureIndex. The label uses the raw type in "TYPE_" + type.
            m_CardMorphologyIcon.sprite = bpManager.GetBigMorphologySprite( GetRenderTextureIndex() );
            m_CardMorphologyTxt.text = Language.Get( "TYPE_" + type );
        }

        private int GetRenderTextureIndex() {
            // Maps the definition's "type" to a sprite or texture index by swapping pairs: 0 gives
            // 1, 1 gives 0, 2 gives 3, 3 gives 2, and any other value gives -1.
            switch( m_Definition.GetProperty( "type" ).intValue ) {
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

        private void UpdateCardName() {
            m_CardName.color = Core.Singleton<BattlePreviewManager>.instance.GetRarityColour( m_Definition.rarity );
            m_CardName.text = Language.Get( "CARD_TITLE_" + m_Card.id ).ToUpper();
        }

        private void UpdateCardLvl() {
            m_CardLvl.color = Core.Singleton<BattlePreviewManager>.instance.GetRarityColour( m_Definition.rarity );
            // For stored level 0 the text reads "LVL 01/" followed by the localized rarity name.
            m_CardLvl.text = "LVL " + ( m_Card.level + 1 ).ToString( "00" ) + "/" + Language.Get( "RARITY_" + (int)m_Definition.rarity );
        }

        public void UnlockBtnClicked() {
        }

        public void ElixirMaskClicked() {
            // The mask covers the upgrade button at max level and when elixir is short. The
            // message tells the player which case applies.
            AudioController.Play( "errorBeep" );
            if( m_Card.level == Game.DataManager.Instance.gameDatabase.GetMaxCardLvl( m_Definition.rarity ) ) {
                Core.Singleton<MenuManager>.instance.ShowWarningMessage( Language.Get( "MAX_LEVEL_REACHED_MSG" ), 0 );
            } else {
                Core.Singleton<MenuManager>.instance.ShowWarningMessage( Language.Get( "NOT_ENOUGH_ELIXIR" ), 0 );
            }
        }

        public void ChipsMaskClicked() {
            AudioController.Play( "errorBeep" );
            Core.Singleton<MenuManager>.instance.ShowWarningMessage( Language.Get( "NOT_ENOUGH_CHIPS" ), 0 );
        }

        public void SetBtnUpgradeState() {
            // Uses the mask as the disabled state. With cost 3 and 2 elixir, the mask is shown.
            if( Game.PlayerManager.Instance.playerElixir >= m_ElixirCost ) {
                m_ElixirMask.SetActive( false );
            } else {
                m_ElixirMask.SetActive( true );
            }
        }

        public void SetUnlockBtnState() {

        }

        public void UpgradeBtnClicked() {
            AudioController.Play( "upgradeLvl" );
            // Leaving drone mode first makes HideDroneInfo reset m_Card to the parent, so the
            // upgrade applies to the parent card.
            if( m_ShowingDroneInfo ) {
                HideDroneInfo();
            }
            // Elixir is checked again here, not only through the mask, before any level or
            // currency changes.
            if( Game.PlayerManager.Instance.playerElixir >= m_ElixirCost ) {
                m_Card.IncrementCardLevel();
                Game.PlayerManager.Instance.UpdatePlayerElixir( -m_ElixirCost );
                // XP is computed after IncrementCardLevel, so it uses the level value as it stands
                // after that call. It is multiplied by the per-rarity entry of xpGainedPerUpgrade.
                Game.PlayerManager.Instance.IncrementPlayerLvlPoints( Game.DataManager.Instance.gameDatabase.xpGainedPerUpgrade[(int)m_Card.definition.rarity] * ( m_Card.level + 1 ) );
                // The cost is computed from the new level. Refresh then runs Init, which sets the
                // same value again.
                m_ElixirCost = m_Card.level + 1;
                Refresh( m_Card );
            } else {
                Core.Singleton<MenuManager>.instance.ShowWarningMessage( Language.Get( "NOT_ENOUGH_ELIXIR" ), 0 );
            }
        }

        public void CloseBtnClicked() {
            AudioController.Play( "soundbeep" );
            Core.Singleton<MenuManager>.instance.CameraArtifact();
            // Clears the menu's renders before going back to the collection. This includes the
            // detail renderer parented under MenuManager.renders in Init.
            Core.Singleton<MenuManager>.instance.CleanRenders();
            Core.Singleton<MenuManager>.instance.ReturnToCollection();
        }

        public void ShowDroneInfo() {
            AudioController.Play( "soundbeep" );
            Core.Singleton<MenuManager>.instance.CameraArtifact();
            // A second call while already in drone mode only plays the sound and camera effect.
            if( m_ShowingDroneInfo == false ) {
                m_ShowingDroneInfo = true;
                m_FatherCard = m_Card;
                // spawner_entity_id takes priority. event_spawn_id is used only when it is absent.
                if( m_Definition.GetProperty( "spawner_entity_id" ) != null ) {
                    m_DroneCard = Card.CreateACard( m_Definition.GetProperty( "spawner_entity_id" ).intValue );
                } else {
                    m_DroneCard = Card.CreateACard( m_Definition.GetProperty( "event_spawn_id" ).intValue );
                }
                // The definition is attached before Refresh so the new card has one during Init
                // and the stat fill.
                m_DroneCard.AssignDefinition( Core.Singleton<MenuManager>.instance.GetCardDefinition( m_DroneCard.id ) );
                Refresh( m_DroneCard );
            }
        }

        public void HideDroneInfo() {
            m_ShowingDroneInfo = false;
            Refresh( m_FatherCard );
        }

        private void ResetStats() {
            for( int i = 0; i < m_Stats.Length; i++ ) {
                m_Stats[i].gameObject.SetActive( false );
            }
        }

        private void FillCardStats() {
            // Every stat row is hidden first, then each Check method turns on only the rows whose
            // property the definition has.
            ResetStats();
            // Each stat has a fixed slot in m_Stats: 0 cost, 1 hp, 2 range, 3 damage, 4 rate, 5
            // DPS, 9 shield, 10 shield regen.
            CheckCostStat();
            CheckHpStat();
            CheckRangeStat();
            CheckDmgStat();
            CheckRateStat();
            CheckDPSStata();
            CheckShieldStat();
            CheckShieldRegenSpeedStat();
        }

        private void CheckShieldStat() {
            if( m_Definition.GetProperty( "shield" ) != null ) {
                m_Stats[9].gameObject.SetActive( true );
                float value = m_Definition.GetProperty( "shield" ).floatValue;
                // Every stat follows this rule: base value plus per-level upgrade times level. For
                // example, shield 50 with +10 per level at level 3 shows 80.
                value += m_UpgradeableAttrib.GetAttribute( "shield" ) * m_Card.level;
                m_Stats[9].SetStatValue( "" + value );
            } else {
                m_Stats[9].gameObject.SetActive( false );
            }
        }

        private void CheckShieldRegenSpeedStat() {
            if( m_Definition.GetProperty( "shield_regen_speed" ) != null ) {
                m_Stats[10].gameObject.SetActive( true );
                float value = m_Definition.GetProperty( "shield_regen_speed" ).floatValue;
                value += m_UpgradeableAttrib.GetAttribute( "shield_regen_speed" ) * m_Card.level;
                m_Stats[10].SetStatValue( "" + value );
            } else {
                m_Stats[10].gameObject.SetActive( false );
            }
        }

        private void CheckAreaProtectTimeStat() {
            if( m_Definition.GetProperty( "area_protect_time" ) != null ) {
                m_Stats[11].gameObject.SetActive( true );
                float value = m_Definition.GetProperty( "area_protect_time" ).floatValue;
                value += m_UpgradeableAttrib.GetAttribute( "area_protect_time" ) * m_Card.level;
                m_Stats[11].SetStatValue( "" + value );
            } else {
                m_Stats[11].gameObject.SetActive( false );
            }
        }

        private void CheckAreaDmgStat() {
            if( m_Definition.GetProperty( "area_dmg" ) != null ) {
                m_Stats[12].gameObject.SetActive( true );
                float value = m_Definition.GetProperty( "area_dmg" ).floatValue;
                value += m_UpgradeableAttrib.GetAttribute( "area_dmg" ) * m_Card.level;
                m_Stats[12].SetStatValue( "" + value );
            } else {
                m_Stats[12].gameObject.SetActive( false );
            }
        }

        private void CheckAreaTimesStat() {
            if( m_Definition.GetProperty( "area_times" ) != null ) {
                m_Stats[13].gameObject.SetActive( true );
                // area_times is read as an integer and widened to float before the per-level bonus
                // is added.
                float value = m_Definition.GetProperty( "area_times" ).intValue;
                value += m_UpgradeableAttrib.GetAttribute( "area_times" ) * m_Card.level;
                m_Stats[13].SetStatValue( "" + value );
            } else {
                m_Stats[13].gameObject.SetActive( false );
            }
        }

        private void CheckAreaLifeTimeStat() {
            if( m_Definition.GetProperty( "area_lifetime" ) != null ) {
                m_Stats[14].gameObject.SetActive( true );
                float value = m_Definition.GetProperty( "area_lifetime" ).floatValue;
                value += m_UpgradeableAttrib.GetAttribute( "area_lifetime" ) * m_Card.level;
                m_Stats[14].SetStatValue( "" + value );
            } else {
                m_Stats[14].gameObject.SetActive( false );
            }
        }

        private void CheckCostStat() {
            if( m_Definition.GetProperty( "cost" ) != null ) {
                m_Stats[0].gameObject.SetActive( true );
                float value = m_Definition.GetProperty( "cost" ).floatValue;
                value += m_UpgradeableAttrib.GetAttribute( "cost" ) * m_Card.level;
                m_Stats[0].SetStatValue( "" + value );
            } else {
                m_Stats[0].gameObject.SetActive( false );
            }
        }

        private void CheckDPSStata() {
            // DPS needs both dmg and rate. For example, dmg 10 + 2×3 = 16 at level 3 and rate 0.5
            // give 2 attacks per second and 32 DPS.
            if( m_Definition.GetProperty( "dmg" ) != null && m_Definition.GetProperty( "rate" ) != null ) {
                float dmg = m_Definition.GetProperty( "dmg" ).floatValue;
                dmg += m_UpgradeableAttrib.GetAttribute( "dmg" ) * m_Card.level;
                float rate = m_Definition.GetProperty( "rate" ).floatValue;
                rate += m_UpgradeableAttrib.GetAttribute( "rate" ) * m_Card.level;
                // Rate is used here with the per-level upgrade, like the Rate stat display.
                float attsPerSecond = 1 / rate;
                float dps = attsPerSecond * (float)dmg;
                m_Stats[5].gameObject.SetActive( true );
                // Rounded to two decimals for display, unlike the other stats, which print the raw
                // float.
                m_Stats[5].SetStatValue( Math.Round( dps, 2 ).ToString() );
            } else {
                m_Stats[5].gameObject.SetActive( false );
            }
        }

        private void CheckHpStat() {
            if( m_Definition.GetProperty( "hp" ) != null ) {
                m_Stats[1].gameObject.SetActive( true );
                float hp = m_Definition.GetProperty( "hp" ).floatValue;
                hp += m_UpgradeableAttrib.GetAttribute( "hp" ) * m_Card.level;
                m_Stats[1].SetStatValue( "" + hp );
            } else {
                m_Stats[1].gameObject.SetActive( false );
            }
        }

        private void CheckRangeStat() {
            if( m_Definition.GetProperty( "range" ) != null ) {
                m_Stats[2].gameObject.SetActive( true );
                float range = m_Definition.GetProperty( "range" ).floatValue;
                range += m_UpgradeableAttrib.GetAttribute( "range" ) * m_Card.level;
                m_Stats[2].SetStatValue( "" + range );
            } else {
                m_Stats[2].gameObject.SetActive( false );
            }
        }

        private void CheckWeaponTypeStat() {
            // The weapon type row in slot 7 is only ever hidden here.
            m_Stats[7].gameObject.SetActive( false );
        }

        private void CheckDmgStat() {
            if( m_Definition.GetProperty( "dmg" ) != null ) {
                m_Stats[3].gameObject.SetActive( true );
                float dmg = m_Definition.GetProperty( "dmg" ).floatValue;
                dmg += m_UpgradeableAttrib.GetAttribute( "dmg" ) * m_Card.level;
                string dmgStr = "" + dmg;
                // A ramping weapon shows a range from the current damage to the ramp maximum, both
                // with per-level upgrades, for example "16-40".
                if( m_Definition.GetProperty( "ramp_max_dmg" ) != null ) {
                    float dmgMax = m_Definition.GetProperty( "ramp_max_dmg" ).floatValue;
                    dmgMax += m_UpgradeableAttrib.GetAttribute( "ramp_max_dmg" ) * m_Card.level;
                    dmgStr = dmgStr + "-" + dmgMax;
                }
                m_Stats[3].SetStatValue( dmgStr );
            } else {
                m_Stats[3].gameObject.SetActive( false );
            }
        }

        private void CheckRateStat() {
            if( m_Definition.GetProperty( "rate" ) != null ) {
                m_Stats[4].gameObject.SetActive( true );
                float rate = m_Definition.GetProperty( "rate" ).floatValue;
                rate += m_UpgradeableAttrib.GetAttribute( "rate" ) * m_Card.level;
                m_Stats[4].SetStatValue( "" + rate );
            } else {
                m_Stats[4].gameObject.SetActive( false );
            }
        }

        private void CheckSpeedStat() {
            if( m_Definition.GetProperty( "speed" ) != null ) {
                m_Stats[6].gameObject.SetActive( true );
                float speed = m_Definition.GetProperty( "speed" ).floatValue;
                speed += m_UpgradeableAttrib.GetAttribute( "speed" ) * m_Card.level;
                m_Stats[6].SetStatValue( "" + speed );
            } else {
                m_Stats[6].gameObject.SetActive( false );
            }
        }

        private void CheckProjectileSpeedStat() {
            if( m_Definition.GetProperty( "projectile_speed" ) != null ) {
                m_Stats[8].gameObject.SetActive( true );
                float pSpeed = m_Definition.GetProperty( "projectile_speed" ).floatValue;
                pSpeed += m_UpgradeableAttrib.GetAttribute( "projectile_speed" ) * m_Card.level;
                m_Stats[8].SetStatValue( "" + pSpeed );
            } else {
                m_Stats[8].gameObject.SetActive( false );
            }
        }
    }
}
