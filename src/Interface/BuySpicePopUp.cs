/*
 * Runs the popup that sells a pack of elixir for credits. InitBuySpicePopUp stores units, price
 * and pack id, fills the title from the localized pack name and the units and cost labels, then
 * RenderSpice draws the elixir model into a 160×160 texture. BuyBtnClicked spends the coins, adds
 * the elixir, refreshes the shown currencies, hides the popup and saves.
 */
using UnityEngine;
using UnityEngine.UI;
using Game;

namespace Interface
{
    public class BuySpicePopUp : MonoBehaviour
    {
        [SerializeField]
        private Text m_PopUpTitle;
        [SerializeField]
        private Text m_LblSpiceUnits;
        [SerializeField]
        private Text m_LblSpiceCost;
        [SerializeField]
        private RawImage m_SpiceRender;

        private Material m_Material;
        /// <summary>
        /// Private material copy from Awake; RenderSpice sets _GrayscaleAmount on it.
        /// </summary>
        private Material m_RenderMaterial;
        private CrateBoxRenderer m_SpiceRenderer;
        private RenderTexture m_RenderTexture;

        private int m_Cost;
        private int m_SpiceUnits;
        private int m_PackId;

        private void Awake()
        {
            m_RenderMaterial = Instantiate(m_SpiceRender.material) as Material;
            m_SpiceRender.material = m_RenderMaterial;
        }

        void Start()
        {
        }

        public void InitBuySpicePopUp(int units, int price, int packId)
        {
            m_Cost = price;
            m_SpiceUnits = units;
            m_PackId = packId;
            // The title pattern gets the pack's localized name, looked up by "ELIXIR_CARDS_"
            // followed by the pack id.
            m_PopUpTitle.text = string.Format(Language.Get("ELIXIR_POPUP_TITLE"), Language.Get("ELIXIR_CARDS_" + m_PackId));
            m_LblSpiceUnits.text = "X" + units;
            m_LblSpiceCost.text = price.ToString(); 

            RenderSpice();
        }

        public void RenderSpice()
        {
            if (m_SpiceRenderer)
            {
                Destroy(m_SpiceRenderer.gameObject);
            }
            if (m_RenderTexture)
                Destroy(m_RenderTexture);
            RenderTexture rTexture = new RenderTexture(160, 160, 16, RenderTextureFormat.ARGB32);
            m_RenderTexture = rTexture;
            rTexture.Create();
            rTexture.filterMode = FilterMode.Point;

            m_SpiceRender.texture = rTexture;
            
            m_SpiceRenderer = Instantiate(Utils.LoadSpiceRender()) as CrateBoxRenderer;
            // Fixed position (400, -4000, 200), below the y = 5000 used by the card and reward
            // previews.
            m_SpiceRenderer.transform.position = Vector3.right * 20f * 20f + new Vector3(0, -4000f, 200);
            m_SpiceRenderer.transform.parent = MenuManager.instance.renders.transform;
            m_SpiceRenderer.UpdateRenderer(rTexture);

            m_RenderMaterial.SetFloat("_GrayscaleAmount", 0f);
            m_SpiceRenderer.UpdateRenderer(rTexture);
        }

        public void BuyBtnClicked()
        {
            // Having exactly the cost is enough to buy; only fewer coins shows the warning.
            if (PlayerManager.Instance.playerCoins < m_Cost)
            {
                MenuManager.instance.ShowWarningMessage(Language.Get("NOT_ENOUGH_COINS_FOR_ELIXIR"), 2f);
            }
            else
            {
                // Coins are deducted and elixir added before UpdatePlayerCurrencies refreshes the
                // shown totals and SaveAll stores them.
                PlayerManager.Instance.UpdatePlayerCoins(-m_Cost);
                PlayerManager.Instance.UpdatePlayerElixir(m_SpiceUnits);
                
                MenuManager.instance.UpdatePlayerCurrencies();

                MenuManager.instance.HideBuySpicePopUp();

                SaveLoadManager.SaveAll();
                Metrics.AnalyticsHelper.instance.LogEvent("Shop", "BuySpiceWithCredits", "Spice_" + m_SpiceUnits, m_Cost);
            }
        }
    }
}
