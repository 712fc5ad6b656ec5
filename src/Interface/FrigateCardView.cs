/*
 * Shows one frigate as a UI card: a live 3D render of the frigate drawn into a RenderTexture, a
 * background sprite, and, on extended cards, a name, level, lock grayscale and turret slot icons.
 * Init or InitFrigateFromDeckView must run before the card is clicked, since both set the frigate
 * data, the definition looked up from MenuManager and the spawned CardRenderer that later calls
 * and the click handler read. Which texture the render goes to and what a click does both depend
 * on MenuManager's current menu at that moment. Each re-init destroys the previous renderer object
 * before spawning a new one.
 */
namespace Interface
{
    using UnityEngine.UI;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using Core;
    using Data;
    using System;
    using Metrics;
    using Game;

    public class FrigateCardView : MonoBehaviour, IPointerClickHandler
    {
        private FrigateData m_Frigate;
        private FrigateDefinition m_Definition;

        [SerializeField] private Image m_CardBck;

        [SerializeField] private RawImage m_Render;
        [SerializeField] private Text m_CardName;
        [SerializeField] private Image m_NameBackground;
        /// <summary>
        /// When false, the card skips name, level, lock state and turret icons, and its render is
        /// always shown in full colour.
        /// </summary>
        [SerializeField] private bool m_ExtendedInfo;

        [Header("Type")]
        [SerializeField] private GameObject m_TypeBack;
        [SerializeField] private Image m_MorphologyBack;

        [Header("Level stuff")]
        [SerializeField] private Text m_CardLvl;
        [SerializeField] private Image m_Frame;
        [SerializeField] private Image m_LvlBar;
        [SerializeField] private Text m_UnitsForLvlUp;
        [SerializeField] private GameObject m_LvlArrow;
        [SerializeField] private GameObject m_LvlAnim;


        [Header("Level Bar Stuff")]
        [SerializeField] private bool m_RenderLvlBar = true;

        [Header("Turret set layout")]
        [SerializeField] private Image[] m_TurretSetLayout;

        [SerializeField] private Image m_BattleBackground;
        [SerializeField] private Text m_ExtraMessage;
        [SerializeField] private Toggle m_Toggle;


        private Material m_Material;
        private Material m_RenderMaterial;
        private CardRenderer m_FrigateRenderer;
        private int m_UnlockedPosIndex;
        private int m_FrigateLvl;
        /// <summary>
        /// Set only by InitFrigateFromDeckView; in the Collection menu it makes a click open the
        /// reduced pop-up in deck mode regardless of lock state.
        /// </summary>
        private bool m_SwapScreenUnit;



        private void Awake()
        {
            // Copies the RawImage material so the grayscale values set per card affect only this
            // card and not every image sharing the asset.
            m_RenderMaterial = Instantiate(m_Render.material);
            m_Render.material = m_RenderMaterial;
        }

        /// <summary>
        /// filteredIndex picks the shared selector render texture in the Collection, FrigateDetail
        /// and PlayerLvlUpView menus; unlockedIndex is stored and defaults to -1, which is what
        /// locked cards receive.
        /// </summary>
        public void Init(FrigateData frigate, int frigateLvl, PlayerType player = PlayerType.Human, int filteredIndex = 0, int unlockedIndex = -1)
        {
            m_Frigate = frigate;
            m_FrigateLvl = frigateLvl;
            m_UnlockedPosIndex = unlockedIndex;
            m_SwapScreenUnit = false;

            m_Definition = MenuManager.instance.GetFrigateDefinition(m_Frigate.frigateId);

            // Destroying the old renderer keeps a re-initialised card from leaving an extra
            // spawned frigate model under the renders object on each call.
            if (m_FrigateRenderer)
            {
                Destroy(m_FrigateRenderer.gameObject);
            }

            RenderTexture renderTex;
            // The render target comes from BattlePreviewManager: the player or enemy texture in
            // the event preview, an indexed selector texture in the list menus.
            switch (MenuManager.instance.currentMenu)
            {
                case MenuType.EventPreview:
                    if (player == PlayerType.Human)
                    {
                        renderTex = BattlePreviewManager.instance.GetFrigateCardRender();
                    }
                    else
                    {
                        renderTex = BattlePreviewManager.instance.GetEnemyFrigateRender();
                    }
                    break;

                case MenuType.FrigateDetail:
                case MenuType.Collection:
                case MenuType.PlayerLvlUpView:

                    renderTex = BattlePreviewManager.instance.GetFrigateSelectorViewRenderer(filteredIndex);
                    break;

                // In any other menu the image gets no texture, and the renderer is still updated
                // with null.
                default:
                    renderTex = null;
                    break;
            }

            m_Render.texture = renderTex;

            m_FrigateRenderer = Instantiate(m_Definition.LoadRender());
            // Spaces renderers by frigate id along x, raised 100 on y; frigate 3 sits at (600,
            // 100, 0), frigate 4 at (800, 100, 0).
            m_FrigateRenderer.transform.position = Vector3.right * 200 * m_Frigate.frigateId + new Vector3(0, 100, 0);
            m_FrigateRenderer.transform.parent = MenuManager.instance.renders.transform;
            m_FrigateRenderer.UpdateRenderer(renderTex);

            // Locked frigates share one locked background sprite; unlocked ones get a sprite
            // chosen by frigate id.
            if (m_CardBck != null)
            {
                if (m_Frigate.unlocked)
                {
                    m_CardBck.sprite = BattlePreviewManager.instance.GetFrigateCardBackground(m_Frigate.frigateId);
                }
                else
                {
                    m_CardBck.sprite = BattlePreviewManager.instance.frigateCardLockedBck;
                }



            }

            if (m_ExtendedInfo)
            {
                if (m_Frigate.unlocked)
                {
                    RenderFrigateUnlockedInfo();
                }
                else
                {
                    RenderFrigateLockecInfo();
                }
                UpdateTurretSetLayout();
                UpdateCardName();

            }
            else
            {
                // Non-extended cards always show the render in colour, even for locked frigates.
                m_RenderMaterial.SetFloat("_GrayscaleAmount", 0);
            }

            if (m_MorphologyBack != null)
            {
                m_MorphologyBack.material = BattlePreviewManager.instance.GetRarityMaterial(m_Definition.rarity);

            }
        }

        /// <summary>
        /// Same setup as Init, but renders into a new 146 by 60 texture made for this card instead
        /// of a shared one, also tints the frame by rarity, and marks the card as a deck swap unit
        /// for click handling.
        /// </summary>
        public void InitFrigateFromDeckView(FrigateData frigate, int frigateLvl, PlayerType player = PlayerType.Human)
        {
            m_Frigate = frigate;
            m_FrigateLvl = frigateLvl;
            m_UnlockedPosIndex = 0;
            m_SwapScreenUnit = true;

            m_Definition = MenuManager.instance.GetFrigateDefinition(m_Frigate.frigateId);

            if (m_FrigateRenderer)
            {
                Destroy(m_FrigateRenderer.gameObject);
            }

            RenderTexture renderTex = new RenderTexture(146, 60, 16, RenderTextureFormat.ARGB32);
            renderTex.Create();
            // Point filtering keeps the low-resolution render pixel-sharp when it is scaled up on
            // the card.
            renderTex.filterMode = FilterMode.Point;

            m_Render.texture = renderTex;

            m_FrigateRenderer = Instantiate(m_Definition.LoadRender());
            m_FrigateRenderer.transform.position = Vector3.right * 200 * m_Frigate.frigateId + new Vector3(0, 100, 0);
            m_FrigateRenderer.transform.parent = MenuManager.instance.renders.transform;
            m_FrigateRenderer.UpdateRenderer(renderTex);

            if (m_CardBck != null)
            {
                if (m_Frigate.unlocked)
                {
                    m_CardBck.sprite = BattlePreviewManager.instance.GetFrigateCardBackground(m_Frigate.frigateId);
                }
                else
                {
                    m_CardBck.sprite = BattlePreviewManager.instance.frigateCardLockedBck;
                }



            }

            // Unlike in Init, m_Frame must be assigned for cards set up this way, since it is used
            // without a null check.
            m_Frame.material = BattlePreviewManager.instance.GetRarityMaterial(m_Definition.rarity);

            if (m_ExtendedInfo)
            {
                if (m_Frigate.unlocked)
                {
                    RenderFrigateUnlockedInfo();
                }
                else
                {
                    RenderFrigateLockecInfo();
                }
                UpdateTurretSetLayout();
                UpdateCardName();

            }
            else
            {
                m_RenderMaterial.SetFloat("_GrayscaleAmount", 0);
            }

            if (m_MorphologyBack != null)
            {
                m_MorphologyBack.material = BattlePreviewManager.instance.GetRarityMaterial(m_Definition.rarity);

            }

        }

        private void RenderFrigateLvl()
        {
            // Shows the player level plus one, zero-padded to two digits: playerLvl 4 displays
            // "05".
            m_CardLvl.text = (PlayerManager.Instance.playerLvl + 1).ToString("00");
        }

        private void RenderFrigateUnlockedInfo()
        {
            m_RenderMaterial.SetFloat("_GrayscaleAmount", 0);
            RenderFrigateLvl();
        }
        private void RenderFrigateLockecInfo()
        {
            // Locked frigates are drawn fully grayscale and any extra message is hidden.
            m_RenderMaterial.SetFloat("_GrayscaleAmount", 1);
            if (m_ExtraMessage != null)
            {
                m_ExtraMessage.gameObject.SetActive(false);
            }
        }

        private void UpdateTurretSetLayout()
        {
            // Resets all five slot icons to the empty icon, then marks each turret of the
            // frigate's layout whose position maps to a slot.
            TurretSetLayout layout = MenuManager.instance.GetTurretSetLayout(m_Frigate.turretLayoutId);

            // Assumes m_TurretSetLayout holds at least five images.
            for (int i = 0; i < 5; i++)
            {
                m_TurretSetLayout[i].sprite = BattlePreviewManager.instance.GetTurretTypeIcon(0);
            }


            foreach (var turretLayout in layout.turrets)
            {
                int convertedIndex = IndexConversion(turretLayout.GetPositionIndex());
                if (convertedIndex != -1)
                {
                    m_TurretSetLayout[convertedIndex].sprite = BattlePreviewManager.instance.GetTurretTypeIcon(1);
                }
            }
        }

        /// <summary>
        /// Maps turret positions onto the five layout images: 0 to 0, 2..4 to 1..3, 6 to 4, so
        /// position 3 becomes image 2. Positions 1, 5 and any other value return -1 and are not
        /// drawn.
        /// </summary>
        private int IndexConversion(int turretPositionIndex)
        {
            switch (turretPositionIndex)
            {
                case 0:
                    return 0;

                case 2:
                case 3:
                case 4:
                    return turretPositionIndex - 1;

                case 6:
                    return 4;
            }

            return -1;
        }

        private void UpdateCardName()
        {
            m_CardName.text = Language.Get("FRIGATE_" + m_Frigate.frigateId).ToUpper();
            m_NameBackground.color = BattlePreviewManager.instance.GetRarityColour(m_Definition.rarity);
        }



        public void ToggleState(bool state)
        {
            // Setting isOn also raises the toggle's onValueChanged listeners when the value
            // changes.
            m_Toggle.isOn = state;
        }


        /// <summary>
        /// Plays the beep and camera effect on every click, then acts on the current menu; in any
        /// menu not listed the click does nothing more.
        /// </summary>
        void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
        {
            AudioController.Play("soundbeep");

            MenuManager.instance.CameraArtifact();
            switch (MenuManager.instance.currentMenu)
            {
                case MenuType.EventPreview:
                    // In the event preview only extended cards open the detail view.
                    if (m_ExtendedInfo)
                        MenuManager.instance.ShowFrigateDetailView(m_Frigate, PlayerManager.Instance.playerLvl, false);
                    break;
                case MenuType.FrigateDetail:
                    // In the detail view a click refreshes the player's current deck with this
                    // frigate before redrawing the detail view at the card's stored level.
                    PlayerManager.Instance.RefreshFrigateCurrentDeck(m_Frigate.frigateId);
                    MenuManager.instance.UpdateFrigateDetailView(m_Frigate, m_FrigateLvl);
                    break;

                case MenuType.Collection:

                    // Deck swap cards open the pop-up in deck mode and set Collection as the menu
                    // to return to; other unlocked cards open it in normal mode, and locked ones
                    // open the overview with -1.
                    if (m_SwapScreenUnit)
                    {
                        MenuManager.instance.returningMenu = MenuType.Collection;
                        MenuManager.instance.ShowFrigateReducedInfoPopUp(m_Frigate, true);
                    }
                    else if (m_Frigate.unlocked)
                    {
                        MenuManager.instance.ShowFrigateReducedInfoPopUp(m_Frigate, false);
                    }
                    else
                    {
                        MenuManager.instance.ShowFrigateOverview(m_Frigate, -1);
                    }

                    break;

                case MenuType.PlayerLvlUpView:
                    MenuManager.instance.ShowSelectedFrigateStats(m_Frigate);
                    break;


            }
        }
    }

}
