/*
 * Card popup with action buttons. InitBuyCardPopUp fills the card's texts and type icon. It then
 * picks the buttons from whether the card is in the deck, at maximum level, or has enough units to
 * level up, and prices the upgrade. Finally it refreshes the button labels and renders the card
 * model into a new render texture. The handlers for Use and More info log an analytics event, and
 * those two hand the card back to MenuManager with a flag telling which was pressed.
 */
using Core;
using IxbeVo.Audio;
using Game;
using Metrics;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Interface
{
    public class CardReducedInfo : MonoBehaviour {

        [SerializeField] private Text m_LblCardName, m_LblRariry, m_CardDescription, m_LblType;

        [SerializeField] private Image m_CardMorphologyIcon;
        [SerializeField] private RawImage m_CardRender;

        [Header("Buttons")]
        [SerializeField] private GameObject m_UpgradeBtn;
        [SerializeField] private GameObject m_UseBtn;
        [SerializeField] private GameObject m_InfoBtnLeft;
        [SerializeField] private GameObject m_InfoBtnCentered;
        [SerializeField] private GameObject m_UpgradeCenteredBtn;

        [Header("Upgrade")]
        [SerializeField] private Text m_LblUpgradeCost;
        [SerializeField] private Text m_LblUpgradeCenteredCost;

        [Header("Lbls to Refresh")]
        [SerializeField] private Text m_LblInfoLeft;
        [SerializeField] private Text m_LblInfoCentered;

        [SerializeField] private Text m_LblUpgrade;
        [SerializeField] private Text m_LblUpgradeCentered;

        [SerializeField] private Text m_LblUse;

        private Data.Card m_Card;
        private Data.CardDefinition m_Definition;

        private Material m_Material;

        //tmp solution - gambiarra rapida
        private Material m_RenderMaterial;
        private CardRenderer m_CardRenderer;
        private RenderTexture m_RenderTexture;

        //information to build popup dialog
        private int m_UpgradeCost;
        private bool m_EnoughCardsToUpgrade;

        void Awake()
        {
            // A per-popup copy of the material, so the grayscale setting here leaves the shared
            // material unchanged.
            m_RenderMaterial = Instantiate(m_CardRender.material);
            m_CardRender.material = m_RenderMaterial;
        }
        
        /// <summary>
        /// Sets the button labels from the current language each time the popup opens.
        /// </summary>
        private void ForceLblRefresh()
        {
            m_LblUse.text = Language.Get("USE");
            m_LblInfoCentered.text = m_LblInfoLeft.text = Language.Get("CARD_INFO");
            m_LblUpgradeCentered.text = m_LblUpgrade.text = Language.Get("UPGRADE");
        }

        /// <summary>
        /// inDeck selects the centered layout with a single button. Otherwise Use is shown, with
        /// Upgrade or Info in the side slot.
        /// </summary>
        public void InitBuyCardPopUp(Data.Card aCard, bool inDeck)
        {
            this.m_Card = aCard;
            m_Definition = DataManager.Instance.gameDatabase.GetCardDefinition(m_Card.id);
            
            m_LblCardName.text = Language.Get("CARD_TITLE_" + m_Card.id).ToUpper();
            m_LblRariry.text = Language.Get("RARITY_" + (int)m_Definition.rarity);
            m_LblRariry.color = BattlePreviewManager.instance.GetRarityColour(m_Definition.rarity);
            m_CardDescription.text = m_CardDescription.text = Utils.Parse(Language.Get("CARD_DESC_" + m_Definition.id), m_Definition);
            var type = m_Definition.GetProperty("type").intValue;
            m_LblType.text = Language.Get("TYPE_" + type);
            var bpManager = BattlePreviewManager.instance;
            m_CardMorphologyIcon.sprite = bpManager.GetBigMorphologySprite(GetRenderTextureIndex()); 

            // Credits needed for the next level, from rarity and current level. It is worked out
            // even when no upgrade button will be shown.
            m_UpgradeCost = DataManager.Instance.gameDatabase.GetCreditsCostForLvlUp(m_Definition.rarity, m_Card.level);

            if (inDeck)
            {
                m_InfoBtnLeft.SetActive(false);
                m_UpgradeBtn.SetActive(false);
                m_UseBtn.SetActive(false);

                // At maximum level only Info is offered, whatever number of units the card has.
                if (m_Card.level == DataManager.Instance.gameDatabase.GetMaxCardLvl(m_Definition.rarity))
                {
                    m_UpgradeCenteredBtn.SetActive(false);
                    m_InfoBtnCentered.SetActive(true);
                }
                else
                {
                    // Upgrade appears once enough units are owned. The price turns red when coins
                    // fall short, for example a cost of 500 with 400 coins, and stays white when
                    // coins equal the cost.
                    if (m_Card.EnoughUnitsForLvlUp()) 
                    {
                        m_UpgradeCenteredBtn.SetActive(true);
                        m_InfoBtnCentered.SetActive(false);

                        if (m_UpgradeCost > Game.PlayerManager.Instance.playerCoins)
                            m_LblUpgradeCenteredCost.color = Color.red;
                        else
                            m_LblUpgradeCenteredCost.color = Color.white;
                        
                        m_LblUpgradeCenteredCost.text = m_UpgradeCost.ToString();
                    }
                    else
                    {
                        m_UpgradeCenteredBtn.SetActive(false);
                        m_InfoBtnCentered.SetActive(true);
                    }
                }
            }
            else
            {
                // Use is shown and the centered buttons are hidden first. The side slot then
                // follows the same rules as the deck case.
                m_UseBtn.SetActive(true);
                m_UpgradeCenteredBtn.SetActive(false);
                m_InfoBtnCentered.SetActive(false);
                if (m_Card.level == DataManager.Instance.gameDatabase.GetMaxCardLvl(m_Definition.rarity))
                {
                    m_UpgradeBtn.SetActive(false);
                    m_InfoBtnLeft.SetActive(true);
                }
                else
                {
                    if (m_Card.EnoughUnitsForLvlUp())
                    {
                        m_UpgradeBtn.SetActive(true);
                        m_InfoBtnLeft.SetActive(false);
                        if (m_UpgradeCost > PlayerManager.Instance.playerCoins)
                            m_LblUpgradeCost.color = Color.red;
                        else
                            m_LblUpgradeCost.color = Color.white;

                        m_LblUpgradeCost.text = m_UpgradeCost.ToString();
                    }
                    else
                    {
                        m_UpgradeBtn.SetActive(false);
                        m_InfoBtnLeft.SetActive(true);
                    }
                }
            }
            
            ForceLblRefresh();
            RenderCard();
        }

        /// <summary>
        /// Replaces any earlier renderer object and texture. It uses a 160x160 texture and the
        /// card's regular render prefab.
        /// </summary>
        public void RenderCard()
        {
            if (m_CardRenderer)
                Destroy((m_CardRenderer).gameObject);

            if (m_RenderTexture)
            {
                Destroy(m_RenderTexture);
            }
            RenderTexture renderTexture = new RenderTexture(160, 160, 16, RenderTextureFormat.ARGB32);
            m_RenderTexture = renderTexture;

            renderTexture.Create();

            renderTexture.filterMode = FilterMode.Point;

            m_CardRender.texture = renderTexture;
            m_CardRenderer = Instantiate(m_Definition.LoadRender());
            // Keeps each card id's model apart from the others: id 3 goes to (60, 5000, 400).
            m_CardRenderer.transform.position = (Vector3.right * 20.0f * (float)m_Card.id) + new Vector3(0.0f, 5000.0f, (100 * (m_Card.id + 1)));
            m_CardRenderer.transform.parent = MenuManager.instance.renders.transform;
            m_CardRenderer.UpdateRenderer(renderTexture);


            m_RenderMaterial.SetFloat("_GrayscaleAmount", 0.0f);
            m_CardRenderer.UpdateRenderer(renderTexture);
        }

        /// <summary>
        /// Passes the card with false; BtnUsePressed passes true.
        /// </summary>
        public void BtnMoreInfoPressed()
        {
            AudioController.Play("soundbeep");
            MenuManager.instance.CameraArtifact();
            AnalyticsHelper.instance.LogEvent("CardReducedView", "BtnMoreInfoPressed", string.Empty, 0L);
            MenuManager.instance.HideCardReducedInfoPopUp(m_Card, false);
        }

        public void BtnUsePressed()
        {
            AudioController.Play("soundbeep");
            MenuManager.instance.CameraArtifact();
            AnalyticsHelper.instance.LogEvent("CardReducedView", "BtnUsePressed", string.Empty, 0L);
            MenuManager.instance.HideCardReducedInfoPopUp(m_Card, true);
        }
       

        /// <summary>
        /// Closes without handing a card back and without an analytics event.
        /// </summary>
        public void BtnCloseClicked()
        {
            AudioController.Play("soundbeep");
            MenuManager.instance.CameraArtifact();
            MenuManager.instance.HideCardReducedInfoPopUp();
        }

        /// <summary>
        /// Type to icon index: 0 and 1 swap, 2 and 3 swap, and any other type gives -1.
        /// </summary>
        private int GetRenderTextureIndex()
        {
            int type = m_Definition.GetProperty("type").intValue;
            switch (type)
            {
                case 0: return 1; // Obstáculo
                case 1: return 0; // Armadura
                case 2: return 3; // Buff
                case 3: return 2; // Burst
                default: return -1;
            }
        }

        /// <summary>
        /// Escape is also what Unity reports for the Android back key. Either one closes the popup
        /// like the close button, but without the sound or the camera effect.
        /// </summary>
        void ProcessBackButtonAndroid()
        {
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                MenuManager.instance.HideCardReducedInfoPopUp();
            }
        }

        void Update()
        {
            ProcessBackButtonAndroid();
        }
    }
}
