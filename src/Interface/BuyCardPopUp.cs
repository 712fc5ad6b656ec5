/*
 * Runs the popup for buying units of one ship card with credits. InitBuyCardPopUp stores the card,
 * unit count and price, fills the localized name, rarity, type, icon, units and cost labels, and
 * turns the cost red when the player cannot afford it. It then draws the ship into a 160×160
 * texture. BuyBtnClicked checks coins again when clicked before granting units, using up the deal,
 * hiding the popup and saving.
 */
using UnityEngine;
using UnityEngine.UI;
using Data;
using Game;

namespace Interface
{
    public class BuyCardPopUp : MonoBehaviour
    {
        [SerializeField]
        private Text m_LblCardName;
        [SerializeField]
        private Text m_LblRariry;
        [SerializeField]
        private Text m_LblCardUnits;
        [SerializeField]
        private Text m_LblCardCost;
        [SerializeField]
        private Text m_LblBtnBuy;
        [SerializeField]
        private Text m_LblType;
        [SerializeField]
        private Image m_CardMorphologyIcon;
        [SerializeField]
        private RawImage m_CardRender;
        [SerializeField]
        private Color m_DefaultColor;

        private Card m_Card;
        private CardDefinition m_Definition;

        /// <summary>
        /// Private material copy made in Awake, so setting _GrayscaleAmount here does not affect
        /// other graphics.
        /// </summary>
        private Material m_RenderMaterial;
        private CardRenderer m_CardRenderer;
        private RenderTexture m_RenderTexture;

        private int m_Cost;
        private int m_CardUnits;

        private void Awake()
        {
            m_RenderMaterial = Instantiate(m_CardRender.material) as Material;
            m_CardRender.material = m_RenderMaterial;
        }

        /// <summary>
        /// Must run before RenderCard or any button handler, since they all read m_Card,
        /// m_Definition, m_Cost or m_CardUnits.
        /// </summary>
        public void InitBuyCardPopUp(Card aCard, int units, int price)
        {
            m_Card = aCard;
            m_Definition = DataManager.Instance.gameDatabase.GetCardDefinition(m_Card.id);
            m_Cost = price;
            m_CardUnits = units;

            m_LblCardName.text = Language.Get("CARD_TITLE_" + m_Card.id).ToUpper();

            m_LblRariry.text = Language.Get("RARITY_" + (int)(m_Definition.rarity));
            m_LblRariry.color = BattlePreviewManager.instance.GetRarityColour(m_Definition.rarity);

            int morphology = m_Definition.GetProperty("type").intValue;
            m_LblType.text = Language.Get("TYPE_" + morphology);

            BattlePreviewManager previewManager = BattlePreviewManager.instance;
            m_CardMorphologyIcon.sprite = previewManager.GetBigMorphologySprite(GetRenderTextureIndex());
            
            m_LblCardUnits.text = "X" + units;
            // Colours are reset first so a reused popup does not keep the red from an earlier
            // unaffordable offer.
            m_LblCardCost.color = m_DefaultColor;
            m_LblBtnBuy.color = Color.black;
            // The cost turns red only when the price is strictly above the player's coins; equal
            // coins count as affordable, matching the < check in BuyBtnClicked.
            if (price > PlayerManager.Instance.playerCoins)
            {
                m_LblCardCost.color = Color.red;
                m_LblBtnBuy.color = Color.red;
            }
            m_LblCardCost.text = price.ToString();
            m_LblBtnBuy.text = string.Format(Language.Get("BUY_X_CARDS"), units);

            RenderCard();
        }

        /// <summary>
        /// Replaces any earlier renderer and texture, then instantiates the card's model and draws
        /// it into a new texture shown by m_CardRender.
        /// </summary>
        public void RenderCard()
        {
            if (m_CardRenderer)
            {
                Destroy(m_CardRenderer.gameObject);
            }
            if (m_RenderTexture)
                Destroy(m_RenderTexture);
            RenderTexture rTexture = new RenderTexture(160, 160, 16, RenderTextureFormat.ARGB32);
            m_RenderTexture = rTexture;
            rTexture.Create();
            rTexture.filterMode = FilterMode.Point;

            m_CardRender.texture = rTexture;
            m_CardRenderer = Instantiate(m_Definition.LoadRender()) as CardRenderer;
            // The position comes from the card id rather than a slot: (20·id, 5000, 100·(id+1)).
            // For example, id 4 gives (80, 5000, 500).
            m_CardRenderer.transform.position = Vector3.right * 20f * (float)m_Card.id + new Vector3(0f, 5000f, ((100)*(m_Card.id+1)));
            m_CardRenderer.transform.parent = MenuManager.instance.renders.transform;
            m_CardRenderer.UpdateRenderer(rTexture);

            m_RenderMaterial.SetFloat("_GrayscaleAmount", 0f);
            m_CardRenderer.UpdateRenderer(rTexture);
        }

        /// <summary>
        /// With too few coins, only the error feedback and warning run. Otherwise the purchase
        /// steps run in order and end with SaveAll, so the new units and the used deal are stored,
        /// followed by an analytics event.
        /// </summary>
        public void BuyBtnClicked()
        {
            if (PlayerManager.Instance.playerCoins < m_Cost)
            {
                AudioController.Play("errorBeep");
                MenuManager.instance.CameraArtifact();
                MenuManager.instance.ShowWarningMessage(Language.Get("NOT_ENOUGH_COINS_TO_ACC"), 2f);
            }
            else
            {
                AudioController.Play("soundbeep");
                MenuManager.instance.CameraArtifact();

                PlayerManager.Instance.LogSoftCurrency(m_Cost, "BuyCard");

                PlayerManager.Instance.IncrementUnitsOfCard(m_Card.id, m_CardUnits);
                MenuManager.instance.CreditsAnimation(-m_Cost);
                PlayerManager.Instance.ConsumeCardPackDeal(m_Card.id);
                MenuManager.instance.HideBuyCardPopUp();
                SaveLoadManager.SaveAll();
                Metrics.AnalyticsHelper.instance.LogEvent("Shop", "BuyShipOfferWithCredits", "Ship_" + m_Card.id+"_Units_"+m_CardUnits, m_Cost);
            }
        }

        public void BtnCloseClicked()
        {
            AudioController.Play("soundbeep");
            MenuManager.instance.CameraArtifact();
            MenuManager.instance.HideBuyCardPopUp();
        }

        /// <summary>
        /// Closes this popup and opens the card info view, passing along the card, units and cost.
        /// </summary>
        public void BtnInfoClicked()
        {
            AudioController.Play("soundbeep");
            MenuManager.instance.CameraArtifact();
            MenuManager.instance.HideBuyCardPopUp();
            MenuManager.instance.ShowCardInfoFromBuyPopUp(m_Card, m_CardUnits, m_Cost, 1);
        }

        /// <summary>
        /// Maps the "type" property to a sprite index: 0↔1, 2↔3, and any other type gives -1.
        /// </summary>
        int GetRenderTextureIndex()
        {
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

        /// <summary>
        /// Unity reports the Android back button as Escape; releasing it closes the popup. Update
        /// polls this every frame.
        /// </summary>
        void ProcessBackButtonAndroid()
        {
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                MenuManager.instance.HideBuyCardPopUp();
            }
        }

        void Update()
        {
            ProcessBackButtonAndroid();
        }
    }
}
