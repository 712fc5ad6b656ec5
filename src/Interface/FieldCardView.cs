using Game;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Data;

namespace Interface
{
    /// <summary>
    /// Tile for one card. The Init methods pick where its 3D render draws according to the open
    /// menu, and the click handler branches on the same menu value.
    /// </summary>
    public class FieldCardView : MonoBehaviour, IPointerClickHandler
    {
        #region VARIABLES
        #region SERIALIZED

        [SerializeField] private Image m_CardBck;           //Background image.
        [SerializeField] private RawImage m_Render;         //Raw Image which renders the viewer entity
        [SerializeField] private Text m_CardName;           //Name of the card.
        [SerializeField] private Image m_NameBackground;    //Background image of the name.

        [Header("Type")]
        [SerializeField] private GameObject m_TypeBack;     //Type Animated Background
        [SerializeField] private Image m_MorphologyBack;    //Type Background [Static]
        [SerializeField] private Image m_MorphologyIcon;    //Type Icon

        [Header("Cost in chips")]
        [SerializeField] private GameObject m_UnlockWithChips;  //Object that houses the cost and the signal when the program was not unlocked yet.
        [SerializeField] private Text m_CostInChips;            //Text to know how much for unlocking a program.

        [Header("Level stuff")]
        [SerializeField] private Text m_CardLvl;                //Lvl of the Card.
        [SerializeField] private Image m_Frame;                 //Original Card Frame Image.

        [Header("Level Bar Stuff")]
        [SerializeField] private bool m_RenderLvlBar = true;    //Render components about lvl bar.
        [SerializeField] private Image m_LvlBar;                //Image of exp.
        [SerializeField] private Text m_UnitsForLvlUp;          //Units I've got already Q: / 9

        [SerializeField] private Image m_ImgLvlUpArrow;             //Lvl Up Arrow Image.
        [SerializeField] private GameObject m_LvlArrow;             //Lvl Up Arrow.
        [SerializeField] private GameObject m_LvlAnim;              //LvlUp Animation Idle.

        [Header("Rank stuff")]
        [SerializeField] private Toggle m_Toggle;               //Card Toggle.
        [SerializeField] private Text m_Sector;                 //The sector where the card will unlock [For locked cards in Rank View]

        [SerializeField] private BlinkImage m_SelectorBlink;    //Selector blink card for rank

        #endregion

        #region COMPONENTS

        private Material m_Material;
        private Material m_RenderMaterial;

        private CardRenderer m_CardRenderer;

        private BlinkImage m_BlinkComp;

        #endregion

        #region OTHER

        public Card card { get { return m_Card; } }

        Card m_Card;
        CardDefinition m_Definition;

        private int m_FilteredIndex;    //Index depending its rarity
        private int m_UnlockedPosIndex; //Index without the offset due to locked cards

        private bool m_SwapScreenUnit;

        #endregion

        #endregion

        #region BASIC_METHODS

        private void Awake()
        {
            //We make an instance of the material, so each time we modify a field view, we will not modify the whole prefab's.
            m_RenderMaterial = Instantiate(m_Render.material);
            // The copy has to be assigned back, or the grayscale changes made through
            // m_RenderMaterial would not reach this tile.
            m_Render.material = m_RenderMaterial;
        }

        // Use this for initialization
        void Start()
        {
            
        }

        #endregion

        #region GETTERS_SETTERS


        #endregion
        #region OTHER_METHODS

        #region PRIVATE

        /// <summary>
        /// Updates the correct sprite for the card morphology.
        /// </summary>
        private void UpdateMorphologySprite()
        {
            BattlePreviewManager t_Manager = Core.Singleton<BattlePreviewManager>.instance;
            int t_Type = m_Definition.GetProperty("type").intValue;
            //Update the correct morphology
            m_MorphologyIcon.sprite = t_Manager.GetMorphologySprite(GetRenderTextureIndex());

            // The static type background is optional. Without it only the icon is updated.
            if (m_MorphologyBack != null)
            {
                m_MorphologyBack.material = Core.Singleton<BattlePreviewManager>.instance.GetRarityMaterial(m_Definition.rarity);
            }
        }

        /// <summary>
        /// Adjusts the toggle's state.
        /// </summary>
        /// <param name="state"></param>
        public void ToggleState(bool state)
        {
            m_Toggle.isOn = state;
        }

        /// <summary>
        /// Updates card name and the rarity color.
        /// </summary>
        private void UpdateCardName()
        {
            //Update the name and the colour.
            m_CardName.color = Color.black;

            m_CardName.text = Language.Get("CARD_TITLE_" + m_Card.id).ToUpper();
            m_NameBackground.color = Core.Singleton<BattlePreviewManager>.instance.GetRarityColour(m_Definition.rarity);
        }

        /// <summary>
        /// Updates the progression of the card.
        /// Such as the lvl and the progress bar.
        /// Also checks if player has progression to go to the lvl up menu and levelUp the card.
        /// </summary>
        private void UpdateCardLvl()
        {
            // The level is shown one-based with two digits. Level 0 shows "01" and level 9 shows
            // "10".
            m_CardLvl.text = (m_Card.level + 1).ToString("00");
            // This cost is for the card's rarity at its current level. It is compared with the
            // player's coins below.
            int creditsForLvlUp = Game.DataManager.Instance.gameDatabase.GetCreditsCostForLvlUp(m_Definition.rarity, m_Card.level);

            if (m_RenderLvlBar)
            {
                // Any earlier blinking is stopped first, so a tile re-used for another card does
                // not keep blinking.
                if (m_BlinkComp != null)
                    m_BlinkComp.StopBlinking(true);

                //First we set the original Sprite
                m_LvlBar.sprite = Core.Singleton<BattlePreviewManager>.instance.defaultBar;

                //Bar calculations
                m_LvlBar.fillAmount = m_Card.GetCardLvlCoef();

                //Update the text with the number of cards.
                m_UnitsForLvlUp.text = m_Card.GetCardLvlProgression();

                // There are three outcomes. With enough units and coins: animation on, arrow
                // sprite 0, blinking. With enough units but too few coins: animation off,
                // alternative bar sprite, arrow sprite 1. With too few units: animation off, arrow
                // sprite 1, no blinking.
                if (m_Card.EnoughUnitsForLvlUp())
                {
                    m_LvlAnim.SetActive(true);
                    //Updates image coloring if can lvl up.
                    if (creditsForLvlUp <= Game.PlayerManager.Instance.playerCoins)
                    {
                        m_ImgLvlUpArrow.sprite = Core.Singleton<BattlePreviewManager>.instance.GetLvlArrowSprite(0);

                        //Blinking effect for the arrow
                        if (m_BlinkComp != null)
                            m_BlinkComp.StartBlinking();
                    }
                    else
                    {
                        // This turns off the animation that was switched on just above, because
                        // the coins are short.
                        m_LvlAnim.SetActive(false);

                        m_LvlBar.sprite = Core.Singleton<BattlePreviewManager>.instance.barWhenNoMoneyForLvlUp;
                        m_ImgLvlUpArrow.sprite = Core.Singleton<BattlePreviewManager>.instance.GetLvlArrowSprite(1);
                    }
                }
                else
                {
                    m_LvlAnim.SetActive(false);
                    m_ImgLvlUpArrow.sprite = Core.Singleton<BattlePreviewManager>.instance.GetLvlArrowSprite(1);

                    if (m_BlinkComp != null)
                        m_BlinkComp.StopBlinking(true);
                }
            }
        }

        /// <summary>
        /// Sets the tile up for the deck swap screen. It always makes its own texture, and
        /// m_SwapScreenUnit makes a Collection click open the swap pop-up.
        /// </summary>
        public void InitCardForDeckView(Card card)
        {
            m_Card = card;

            m_Definition = Game.DataManager.Instance.gameDatabase.GetCardDefinition(m_Card.id);
            m_UnlockedPosIndex = 0;
            m_SwapScreenUnit = true; //This field view will be used to swap cards in the battle.

            //Destroy previous renderers.
            if (m_CardRenderer)
            {
                // Each init builds a new renderer, so the previous one is destroyed to keep one
                // renderer per tile.
                Destroy(m_CardRenderer.gameObject);
            }

            //We create a new texture for each card
            RenderTexture t_Texture = new RenderTexture(71, 60, 16, RenderTextureFormat.ARGB32);
            t_Texture.Create();
            t_Texture.filterMode = FilterMode.Point;

            m_Render.texture = t_Texture;

            //We create the renderer
            m_CardRenderer = Instantiate(m_Definition.LoadRender());
            // Renders are spread along X by 20 units per card id so they do not overlap in the
            // scene. Id 3 gives x = 60. Two tiles with the same id get the same spot.
            m_CardRenderer.transform.position = Vector3.right * 20 * m_Card.id;
            //Put it as children of the menu manager
            m_CardRenderer.transform.parent = MenuManager.instance.renders.transform;
            m_CardRenderer.UpdateRenderer(t_Texture);

            //We apply the gray scale if neccessary
            float t_ScaleGrey = m_Card.unlocked ? 0 : 1;
            m_RenderMaterial.SetFloat("_GrayscaleAmount", t_ScaleGrey);

            m_CardRenderer.UpdateRenderer(t_Texture);

            //Update common parameters
            UpdateCardName();

            // The background image is optional. When it is absent, the background is left
            // untouched.
            if (m_CardBck != null)
            {
                //The locked backgrounds will be greyscaled that's how it works
                if (m_Card.unlocked)
                {
                    m_CardBck.sprite = Core.Singleton<BattlePreviewManager>.instance.GetFieldCardBackground(m_Card.id);
                }
                else
                {
                    m_CardBck.sprite = Core.Singleton<BattlePreviewManager>.instance.fieldCardLockedBck;
                }
            }

            //Render depending if unlocked or not.
            m_Frame.material = Core.Singleton<BattlePreviewManager>.instance.GetRarityMaterial(m_Definition.rarity);
            if (m_Card.unlocked)
            {
                RenderUnlockedCardInfo();
            }
            else
            {
                RenderLockedCardInfo();
            }
        }

        /// <summary>
        /// The texture depends on the menu. Event preview and battle results share a texture per
        /// card type from BattlePreviewManager. Detail, collection and arenas get a new texture.
        /// Any other menu gets none.
        /// </summary>
        public void Init(Card card, int filteredIndex = 0, int unlockedPos = -1)
        {
            m_Card = card;

            m_Definition = Game.DataManager.Instance.gameDatabase.GetCardDefinition(m_Card.id);
            m_UnlockedPosIndex = unlockedPos;
            m_SwapScreenUnit = false;

            //Destroy previous renderers.
            if (m_CardRenderer)
            {
                Destroy(m_CardRenderer.gameObject);
            }

            RenderTexture texture;

            //Assign commons and set texture
            switch(MenuManager.instance.currentMenu)
            {
                case MenuType.EventPreview:
                case MenuType.BattleResultWin:
                case MenuType.BattleResultDefeat:
                case MenuType.BattleResultSurrender:
                    // Every tile of the same type in these menus draws into the same shared
                    // texture.
                    texture = Core.Singleton<BattlePreviewManager>.instance.GetFieldCardRender(GetRenderTextureIndex());
                    break;
                case MenuType.CardDetail:
                case MenuType.Collection:
                case MenuType.ArenasView:           // create renders for each card in the arenas menu. 
                    texture = new RenderTexture(71, 60, 16, RenderTextureFormat.ARGB32);
                    texture.Create();
                    texture.filterMode = FilterMode.Point;
                    break;
                default:
                    // The renderer below is still created and is handed this null texture.
                    texture = null;
                    break;
            }

            m_Render.texture = texture;
            //We create the renderer
            m_CardRenderer = Instantiate(m_Definition.LoadRender());
            m_CardRenderer.transform.position = Vector3.right * 20 * m_Card.id;
            //Put it as children of the menu manager
            m_CardRenderer.transform.parent = MenuManager.instance.renders.transform;
            m_CardRenderer.UpdateRenderer(texture);

            //We apply the gray scale if neccessary
            float t_ScaleGrey = m_Card.unlocked ? 0 : 1;
            m_RenderMaterial.SetFloat("_GrayscaleAmount", t_ScaleGrey);

            m_CardRenderer.UpdateRenderer(texture);

            //Update common parameters
            UpdateCardName();

            if (m_CardBck != null)
            {
                //The locked backgrounds will be greyscaled that's how it works
                if (m_Card.unlocked)
                {
                    m_CardBck.sprite = Core.Singleton<BattlePreviewManager>.instance.GetFieldCardBackground(m_Card.id);
                }
                else
                {
                    m_CardBck.sprite = Core.Singleton<BattlePreviewManager>.instance.fieldCardLockedBck;
                }
            }

            //Render depending if unlocked or not.
            m_Frame.material = Core.Singleton<BattlePreviewManager>.instance.GetRarityMaterial(m_Definition.rarity);
            if (m_Card.unlocked)
            {
                RenderUnlockedCardInfo();
            }
            else
            {
                RenderLockedCardInfo();
            }
        }

        /// <summary>
        /// Lock state here comes from the campaign sector, not card.unlocked. Because neither
        /// RenderUnlockedCardInfo nor RenderLockedCardInfo is called, the level bar and chip cost
        /// are not touched.
        /// </summary>
        public void InitCardForArenaPreview(Card card, int filteredIndex = 0, int unlockedPos = -1)
        {
            m_Card = card;

            m_Definition = Game.DataManager.Instance.gameDatabase.GetCardDefinition(m_Card.id);
            m_UnlockedPosIndex = unlockedPos;
            m_SwapScreenUnit = false;

            bool isPlayerAtrium = false;

            // The card counts as reached once campaignSector is at least its minNeededSector. Both
            // values are compared as zero-based ints.
            int t_sector = (int)m_Definition.minNeededSector;
            isPlayerAtrium = PlayerManager.Instance.campaignSector >= t_sector;

            //Destroy previous renderers.
            if (m_CardRenderer)
            {
                Destroy(m_CardRenderer.gameObject);
            }

            RenderTexture texture;

            //Assign commons and set texture
            switch (MenuManager.instance.currentMenu)
            {
                case MenuType.EventPreview:
                case MenuType.BattleResultWin:
                case MenuType.BattleResultDefeat:
                case MenuType.BattleResultSurrender:
                    texture = Core.Singleton<BattlePreviewManager>.instance.GetFieldCardRender(GetRenderTextureIndex());
                    break;
                case MenuType.CardDetail:
                case MenuType.Collection:
                    // Detail and collection take a texture by filteredIndex from
                    // BattlePreviewManager instead of making a new one.
                    texture = Core.Singleton<BattlePreviewManager>.instance.GetFilteredViewRenderer(filteredIndex);
                    break;
                case MenuType.ArenasView:           // create renders for each card in the arenas menu. 
                    texture = new RenderTexture(71, 60, 16, RenderTextureFormat.ARGB32);
                    texture.Create();
                    texture.filterMode = FilterMode.Point;
                    break;
                default:
                    texture = null;
                    break;
            }

            m_Render.texture = texture;
            //We create the renderer
            m_CardRenderer = Instantiate(m_Definition.LoadRender());

            //Tweaked the position code so that the cards are further away in arena detail view so that the arrows can fit (for now).
            m_CardRenderer.transform.position = Vector3.right * 20 * m_Card.id + new Vector3(0, t_sector * 100, 200);
            //Put it as children of the menu manager
            m_CardRenderer.transform.parent = MenuManager.instance.renders.transform;
            m_CardRenderer.UpdateRenderer(texture);

            //We apply the gray scale if neccessary
            float t_ScaleGrey = isPlayerAtrium ? 0 : 1;
            m_RenderMaterial.SetFloat("_GrayscaleAmount", t_ScaleGrey);

            m_CardRenderer.UpdateRenderer(texture);

            //Update common parameters
            UpdateCardName();

            if (m_CardBck != null)
            {
                //The locked backgrounds will be greyscaled that's how it works
                if (isPlayerAtrium)
                {
                    m_CardBck.sprite = Core.Singleton<BattlePreviewManager>.instance.GetFieldCardBackground(m_Card.id);
                }
                else
                {
                    m_CardBck.sprite = Core.Singleton<BattlePreviewManager>.instance.fieldCardLockedBck;
                }
            }

            //Render depending if unlocked or not.
            m_Frame.material = Core.Singleton<BattlePreviewManager>.instance.GetRarityMaterial(m_Definition.rarity);

            //Set text for the sector     
            m_Sector.text = ((int)m_Definition.minNeededSector + 1).ToString("00");
        }

        /// <summary>
        /// Shows the level label, the icon that represents the type of card and
        /// the exp bar.
        /// The channel can be turned off.
        /// </summary>
        private void RenderUnlockedCardInfo()
        {
            //Show color of the card
            m_RenderMaterial.SetFloat("_GrayscaleAmount", 0);

            //Updates the lvl and the fill bar for progress
            if (m_RenderLvlBar)
            {
                // These objects are switched on only when the level bar is enabled, and
                // UpdateCardLvl may switch the animation off again. The BlinkImage is read from
                // m_LvlArrow once and cached. If it is absent, blinking is skipped.
                m_LvlBar.gameObject.SetActive(true);
                m_UnitsForLvlUp.gameObject.SetActive(true);
                m_LvlAnim.SetActive(true);

                //We will control the blinking of the arrow as long as the program can lvl up
                if (m_BlinkComp == null)
                    m_BlinkComp = m_LvlArrow.GetComponent<BlinkImage>();
            }

            //Hide unlock with chips
            if (m_UnlockWithChips != null)
            {
                // The chip cost object is optional, and it is hidden for unlocked cards.
                m_UnlockWithChips.SetActive(false);
            }

            //Update level related info.
            UpdateCardLvl();
            //Update Current Sprite of the morphology icon
            UpdateMorphologySprite();
        }
        /// <summary>
        /// Locked cards only get grayscale and the unlock sector label. m_Sector must be assigned
        /// for every tile that can show a locked card.
        /// </summary>
        private void RenderLockedCardInfo()
        {
            //Hide color of the card
            m_RenderMaterial.SetFloat("_GrayscaleAmount", 1);
            m_Sector.text = ((int)m_Definition.minNeededSector + 1).ToString("00");
        }

        private int GetRenderTextureIndex()
        {
            //(0 Tactica, 1 Tecnica, 2 Touch and 3 Shield)
            switch (m_Definition.GetProperty("type").intValue)
            {
                // Maps type 0 to 1, 1 to 0, 2 to 3 and 3 to 2. Any other type gives -1.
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

        #endregion

        #region UI_METHODS

        /// <summary>
        /// Reacts to a click on the card depending on the current menu.
        /// </summary>
        /// <param name="eventData"></param>
        void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
        {
            // The sound and camera call run on every click, even in menus the switch below
            // ignores.
            AudioController.Play("soundbeep");
            MenuManager.instance.CameraArtifact();

            switch (MenuManager.instance.currentMenu)
            {
                case MenuType.EventPreview:
                    MenuManager.instance.ShowCardDetailView(m_Card, m_Definition.GetProperty("type").intValue, false);
                    break;
                // Only an unlocked card goes into the deck, but the detail view refreshes either
                // way.
                case MenuType.CardDetail:
                    //If the card is unlocked, we can put it in the deck.
                    if (m_Card.unlocked)
                    {
                        //Refreshes the current deck with this card.
                        Game.PlayerManager.Instance.RefreshCurrentDeck(m_Definition.GetProperty("type").intValue, m_Card.id);
                    }
                    //Refreshes the view to its new status [LOCKED/UNLOCKED]
                    MenuManager.instance.RefreshDetailView(m_Card);
                    break;
                // The checks run in order. A swap-screen tile opens the swap pop-up whatever its
                // lock state. An unlocked card opens the reduced pop-up. A locked card whose
                // sector is reached opens the overview. Otherwise a warning is shown.
                case MenuType.Collection:
                    int t_minimumSector = (int)m_Definition.minNeededSector;

                    //If its a card from the battle deck.
                    if (m_SwapScreenUnit)
                    {
                        //We add to the extra layer.
                        MenuManager.instance.returningMenu = Data.MenuType.Collection;
                        MenuManager.instance.ShowCardReducedInfoPopUp(m_Card, true);
                    }
                    else if (m_Card.unlocked)
                    {
                        //Show the reduced pop up.
                        MenuManager.instance.ShowCardReducedInfoPopUp(m_Card, false);
                    }
                    else if (t_minimumSector <= PlayerManager.Instance.campaignSector)
                    {
                        MenuManager.instance.ShowCardOverview(m_Card);
                    }
                    else
                    {
                        // The warning shows a one-based sector. A minNeededSector of 4 is shown as
                        // 5.
                        MenuManager.instance.ShowWarningMessage(string.Format(Language.Get("ABOVE_SECTOR"), t_minimumSector + 1));
                    }
                    break;
                // Only the sector is checked here. card.unlocked plays no part in arenas.
                case MenuType.ArenasView:
                    int t_minimumAtriumSector = (int)m_Definition.minNeededSector;

                    // Go to detail view of the card with the arrows.
                    if (t_minimumAtriumSector <= PlayerManager.Instance.campaignSector)
                    {
                        MenuManager.instance.ShowCardFromArenaView(m_Card);
                    }
                    else
                    {
                        MenuManager.instance.ShowWarningMessage(string.Format(Language.Get("ABOVE_SECTOR"), t_minimumAtriumSector + 1));
                    }
                    break;
            }
        }
        #endregion
        #endregion
    }
}
