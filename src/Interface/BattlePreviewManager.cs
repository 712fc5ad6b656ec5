/*
 * A catalog of assets assigned in the inspector (render textures, sprites, materials and colours)
 * that menu and battle UI code reads through one shared instance. Most getters index an array
 * directly with the caller's int and do no bounds check, so each inspector array must be long
 * enough for every index callers pass. A few lookups soften bad input. Attribute icons and card
 * backgrounds fall back to entry 0 on a miss, campaign backgrounds clamp the index, act
 * backgrounds default to the first act, and ranks are grouped into tiers of three. Nothing here
 * changes at runtime.
 */
using UnityEngine;
using Core;

namespace Interface
{
    /// <summary>
    /// Holds only serialized references and no runtime state; every member reads fields set in the
    /// inspector.
    /// </summary>
    public class BattlePreviewManager : Singleton<BattlePreviewManager>
    {
        [HeaderAttribute("Renderers")]
        [SerializeField] RenderTexture[] m_FieldCardsRenders;
        [SerializeField] RenderTexture[] m_EnemyFieldCards;
        [SerializeField] RenderTexture m_FrigateCardRender;
        [SerializeField] RenderTexture m_EnemyFrigateRender;
        [SerializeField] RenderTexture m_DetailViewRenderer;
        [SerializeField] RenderTexture m_CrateViewRenderer;
        [SerializeField] RenderTexture m_EnemyFrigatePreview;
        [SerializeField] RenderTexture m_PlayerFrigatePreview;
        [SerializeField] RenderTexture m_SpawnerPreview;
        [SerializeField] RenderTexture m_ArenaRender;
        [SerializeField] RenderTexture[] m_FilteredViewRenderer;
        [SerializeField] RenderTexture[] m_FilteredArenasRender;
        [SerializeField] RenderTexture[] m_FrigateSelectorViewRenderer;
        [SerializeField] RenderTexture[] m_EventCrateRender;
        [SerializeField] RenderTexture m_DetailCrateRender;

        [HeaderAttribute("Shop renders")]
        [SerializeField]
        RenderTexture[] m_CargoCrates;        
        [SerializeField]
        RenderTexture[] m_ShopFreeCrates;

        [HeaderAttribute("Slot crates")]
        [SerializeField] RenderTexture[] m_SlotCratesTxtrs;

        [HeaderAttribute("Sprites")]
        [SerializeField] Sprite[] m_MorphologySprites;
        /// <summary>
        /// GetRankSprite reads indices 0 to 4 of this array, so it needs at least five sprites.
        /// </summary>
        [SerializeField] Sprite[] m_RankSprites;
        [SerializeField] Sprite[] m_TurretLayoutSprites;
        [SerializeField] Sprite[] m_BigMorphologySprites;
        [SerializeField] Sprite[] m_BigTurretSprites;
        [SerializeField] Sprite[] m_MorphologyWhiteSprites;
        [SerializeField] Sprite[] m_SectorIcons;
        [SerializeField] Sprite[] m_CurrencyIcons;
        [SerializeField] Sprite[] m_LvlUpArrows;
        /// <summary>
        /// Paired with m_EventEnable by event id; both arrays need an entry for every id that
        /// callers pass.
        /// </summary>
        [SerializeField] Sprite[] m_EventDisable;
        [SerializeField] Sprite[] m_EventEnable;
        /// <summary>
        /// GetCampaignBackground clamps its index into this array, so ids past the end reuse the
        /// last sprite.
        /// </summary>
        [SerializeField] Sprite[] m_CampaignBackgrounds;
        [SerializeField] Sprite  m_BossCampaignBackground;
        [SerializeField] Sprite m_FieldCardLockedBck;
        /// <summary>
        /// Matched by shipId rather than by position. Entry 0 is the fallback for unknown ids, so
        /// the array cannot be empty.
        /// </summary>
        [SerializeField] ShipBackground[] m_CardBackgrounds;
        [SerializeField] Sprite m_FrigateCardLockedBck;
        /// <summary>
        /// Searched the same way as m_CardBackgrounds, with entry 0 as the fallback for frigate
        /// cards.
        /// </summary>
        [SerializeField] ShipBackground[] m_FrigateBackgrounds;
        [SerializeField] Sprite m_BossSkull;
        [SerializeField] Sprite m_BossSkullDefeated;
        [SerializeField] Sprite m_BarWhenNoMoneyForLvlUp;
        [SerializeField] Sprite m_DefaultBar;
 
        [HeaderAttribute("Act thumbs")]
        [SerializeField] Sprite[] m_ActsThumbs;

        [HeaderAttribute("Act Backgrounds")]
        [SerializeField] Sprite[] m_FirstAct;
        [SerializeField] Sprite[] m_SecondAct;
        [SerializeField] Sprite[] m_ThirdAct;
        [SerializeField] Sprite[] m_FourthAct;

        [HeaderAttribute("Story Mode Btns State")]
        [SerializeField] Sprite[] m_StoryBtnStates;

        [HeaderAttribute("Game Mode images")]
        [SerializeField] Sprite[] m_GameModesImg;

        [HeaderAttribute("Exchange packs")]
        [SerializeField] Sprite[] m_ExchangePacks;

        [HeaderAttribute("Rarity colours")]
        [SerializeField]
        Material[] m_RarityMaterials;
        [SerializeField] Color[] m_RarityColours;

        [HeaderAttribute("Troop colours")]
        [SerializeField] Color[] m_TroopColour;

        [HeaderAttribute("Dictionary")]
        [SerializeField]
        NamedImage[] m_UpgradesImage;

        public Sprite fieldCardLockedBck
        {
            get { return m_FieldCardLockedBck; }
        }

        public Sprite barWhenNoMoneyForLvlUp
        {
            get { return m_BarWhenNoMoneyForLvlUp; }
        }

        public Sprite defaultBar
        {
            get { return m_DefaultBar; }
        }

        public Sprite bossCampaignBackground
        {
            get { return m_BossCampaignBackground; }
        }

        public Sprite frigateCardLockedBck
        {
            get { return m_FrigateCardLockedBck; }
        }

        public Sprite bossSkull
        {
            get { return m_BossSkull; }
        }

        public Sprite bossSkullDefeated
        {
            get { return m_BossSkullDefeated; }
        }

        public Sprite[] exchangePacks
        {
            get { return m_ExchangePacks; }
        }

        public Sprite[] actsThumbs
        {
            get { return m_ActsThumbs; }
        }

        public Sprite[] storyBtnStates
        {
            get { return m_StoryBtnStates; }
        }

        public Sprite[] gameModesImg
        {
            get { return m_GameModesImg; }
        }
        
        public Material[] rarityMaterials
        {
            get { return m_RarityMaterials; }
        }

        public Color[] rarityColours
        {
            get { return m_RarityColours; }
        }

        public RenderTexture arenaRender
        {
            get { return m_ArenaRender; }
        }

        public RenderTexture detailCrateRender
        {
            get { return m_DetailCrateRender; }
        }

        /// <summary>
        /// Casts the rarity to its underlying int and indexes the material array, so a rarity whose
        /// value is 2 returns the third material.
        /// </summary>
        public Material GetRarityMaterial(Data.RarityType rarity)
        {
            return m_RarityMaterials[(int)rarity];
        }

        /// <summary>
        /// The flag picks the enabled or disabled array, and both arrays are indexed by the same
        /// event id.
        /// </summary>
        public Sprite GetEventBackground(int eventId, bool eventEnable)
        {
            if(eventEnable)
            {
                return m_EventEnable[eventId];
            }
            return m_EventDisable[eventId];
        }

        /// <summary>
        /// The act id picks one of four mission-background arrays and the mission id indexes into
        /// it. Act ids such as 7 or -1 fall through to the first act, but the mission id is still
        /// used unchecked.
        /// </summary>
        public Sprite GetActMissionBackground(int actid, int missionid)
        {
            switch (actid)
            {
                case 0:
                    return m_FirstAct[missionid];
                    
                case 1:
                    return m_SecondAct[missionid];
                    
                case 2:
                    return m_ThirdAct[missionid];
                    
                case 3:
                    return m_FourthAct[missionid];

                default:
                    return m_FirstAct[missionid];
            }
        }

        public Sprite GetCampaignBackground(int id)
        {
            // The clamp keeps the index within 0 and Length-1. With five backgrounds, id 9 gives
            // index 4 and id -3 gives index 0.
            int index = Mathf.Clamp(id, 0, m_CampaignBackgrounds.Length - 1);
            return m_CampaignBackgrounds[index];
        }

        public Color GetRarityColour(Data.RarityType rarity)
        {
            return m_RarityColours[(int)rarity];
        }

        public Color GetTroopColour(int index)
        {
            return m_TroopColour[index];
        }

        public Sprite GetLvlArrowSprite(int index)
        {
            return m_LvlUpArrows[index];
        }

        public RenderTexture GetEventCrateRender(int index)
        {
            return m_EventCrateRender[index];
        }

        public RenderTexture GetCargoCrateRender(int index)
        {
            return m_CargoCrates[index];
        }

        public RenderTexture GetFreeCrateShop(int index)
        {
            return m_ShopFreeCrates[index];
        }

        public Sprite GetAttributeIcon(string attributeName)
        {
            // Linear search using string ==, which compares by value. If two entries share a name,
            // the first one wins.
            for (int i = m_UpgradesImage.Length, j = 0; j < i; j++)
            {
                if (m_UpgradesImage[j].name == attributeName)
                {
                    return m_UpgradesImage[j].image;
                }
            }
            // With no match, including a null name, the method returns the first entry's image
            // rather than null; an empty array throws here.
            return m_UpgradesImage[0].image;
        }

        #region RenderTexture methods.
        /// <summary>
        /// Scans for the first entry whose shipId equals unitId.
        /// </summary>
        public Sprite GetFieldCardBackground(int unitId)
        {
            for(int i = 0; i < m_CardBackgrounds.Length; i++)
            {
                if(m_CardBackgrounds[i].shipId == unitId)
                {
                    return m_CardBackgrounds[i].cardBackground;
                }
            }
            // Unit ids with no entry get the background of entry 0.
            return m_CardBackgrounds[0].cardBackground;
        }

        /// <summary>
        /// Same lookup as GetFieldCardBackground, but over frigate backgrounds, again falling back
        /// to entry 0.
        /// </summary>
        public Sprite GetFrigateCardBackground(int unitId)
        {
            for(int i = 0; i < m_FrigateBackgrounds.Length; i++)
            {
                if(m_FrigateBackgrounds[i].shipId == unitId)
                {
                    return m_FrigateBackgrounds[i].cardBackground;
                }
            }
            return m_FrigateBackgrounds[0].cardBackground;
        }      

        /// <summary>
        /// Unlike the background lookups, the render-texture getters index their arrays directly
        /// with no fallback, so an out-of-range index throws IndexOutOfRangeException.
        /// </summary>
        public RenderTexture GetFieldCardRender(int index)
        {
            return m_FieldCardsRenders[index];
        }

        public RenderTexture GetSlotCrateRender(int index)
        {
            return m_SlotCratesTxtrs[index];
        }        

        public RenderTexture GetSpawnerRender()
        {
            return m_SpawnerPreview;
        }
        
        public RenderTexture GetEnemyFieldCardRender(int index)
        {
            return m_EnemyFieldCards[index];
        }       
        
        public RenderTexture GetFilteredViewRenderer(int index)
        {
            return m_FilteredViewRenderer[index];
        }
        
        public RenderTexture GetFilteredArenaRender(int index)
        {
            return m_FilteredArenasRender[index];
        }       
        
        public RenderTexture GetFrigateSelectorViewRenderer(int index)
        {
            return m_FrigateSelectorViewRenderer[index];
        }

        public RenderTexture GetFrigateCardRender()
        {
            return m_FrigateCardRender;
        }
        
        public RenderTexture GetPlayerFrigatePreview()
        {
            return m_PlayerFrigatePreview;
        }

        public RenderTexture GetEnemyFrigatePreview()
        {
            return m_EnemyFrigatePreview;
        }

        public RenderTexture GetEnemyFrigateRender()
        {
            return m_EnemyFrigateRender;
        }
        
        public RenderTexture GetDetailRender()
        {
            return m_DetailViewRenderer;
        }
        
        public RenderTexture GetCrateRender()
        {
            return m_CrateViewRenderer;
        }
        #endregion

        #region Sprites Methods.
        /// <summary>
        /// The sprite getters in this region also index directly; callers must stay within each
        /// inspector array.
        /// </summary>
        public Sprite GetMorphologySprite(int index)
        {
            return m_MorphologySprites[index];
        }
        
        public Sprite GetMorphologyWhiteSprite(int index)
        {
            return m_MorphologyWhiteSprites[index];
        }

        public Sprite GetBigMorphologySprite(int index)
        {
            return m_BigMorphologySprites[index];
        }
        
        public Sprite GetTurretTypeIcon(int index)
        {
            return m_TurretLayoutSprites[index];
        }

        public Sprite GetBigTurretTypeSprites(int index)
        {
            return m_BigTurretSprites[index];
        }
        
        /// <summary>
        /// Groups ranks into tiers of three: 0–2 give sprite 0, 3–5 give 1, 6–8 give 2, 9–11 give 3
        /// and 12–14 give 4. Rank 7 therefore returns m_RankSprites[2], and ranks below 0 or above
        /// 14 fall back to sprite 0.
        /// </summary>
        public Sprite GetRankSprite(int rank)
        {
            switch (rank)
            {
                case 0:
                case 1:
                case 2:
                    return m_RankSprites[0];
                case 3:
                case 4:
                case 5:
                    return m_RankSprites[1];
                case 6:
                case 7:
                case 8:
                    return m_RankSprites[2];
                case 9:
                case 10:
                case 11:
                    return m_RankSprites[3];
                case 12:
                case 13:
                case 14:
                    return m_RankSprites[4];
                default:
                    return m_RankSprites[0];
            }
        }
              
        public Sprite GetSectorSprite(int index)
        {
            return m_SectorIcons[index];
        }

        public Sprite GetCurrencySprite(int index)
        {
            return m_CurrencyIcons[index];
        }
        #endregion


    }
}
