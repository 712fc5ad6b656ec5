/*
 * Displays an arena-specific limited crate offer: credit and gem ranges, rarity odds, guaranteed
 * drops, store price, card count and a live render of the crate. InitLimitedCrateOffer fills the
 * labels from the arena's crate definition and finishes by calling RenderLimitedArenaCrate, which
 * rebuilds a render texture and crate renderer on every call. UpdateRemainingTime is driven from
 * outside and takes an already formatted string. Awake must run before rendering, because
 * rendering sets a value on the private material copy that Awake creates.
 */
using UnityEngine;
using UnityEngine.UI;
using Data;
using Game;
using Core;

namespace Interface
{
    public class LimitedCrateOffer : MonoBehaviour
    {        
        [SerializeField] Text m_CrateOfferPrice;
        [SerializeField] Text m_CrateOfferTitle;
        [SerializeField] Text m_CrateOfferHeaderTitle;
        [SerializeField] Text m_CrateOfferRemainingTime;
        [SerializeField] Text m_CrateOfferCardsNumber;
        [SerializeField] Text m_CommonProb;
        [SerializeField] Text m_RareProb;
        [SerializeField] Text m_EpicProb;
        [SerializeField] Text m_GemsAmount;
        [SerializeField] Text m_CreditsAmount;
        [SerializeField] RawImage m_CrateOfferRender;

        /// <summary>
        /// InitSecureDrops addresses indices 0 to 2 directly, so at least three views are needed.
        /// </summary>
        [SerializeField] SecureDropView[] m_SecureDrops;

        int m_Sector;
        CrateDefinition m_LimitedCrate;
        Material m_ArenaCrateMaterial;
        Material m_ArenaCrateRenderMaterial;
        /// <summary>
        /// The renderer and the texture are kept so the next render can destroy the previous pair
        /// instead of piling up new ones.
        /// </summary>
        CrateBoxRenderer m_ArenaCrateRenderer;
        RenderTexture m_RenderTexture;


        private void Awake()
        {
            // Instantiating the material gives this RawImage its own copy, so setting
            // _GrayscaleAmount later does not change the shared material that other images use.
            m_ArenaCrateRenderMaterial = Instantiate(m_CrateOfferRender.material) as Material;
            m_CrateOfferRender.material = m_ArenaCrateRenderMaterial;
        }

        private void Start()
        {
        }

        public void InitLimitedCrateOffer(int arenaIndex)
        {
            m_Sector = arenaIndex;
            // Indexed by arena. A null entry leaves every label and the render exactly as they
            // were.
            m_LimitedCrate = DataManager.Instance.gameDatabase.specialArenaCrates[m_Sector];
            if(m_LimitedCrate != null)
            {
                int minCredits = m_LimitedCrate.minCredits;
                int maxCredits = m_LimitedCrate.maxCredits;

                // The title key comes from the player's campaign sector, not from arenaIndex;
                // sector 3, for example, reads LIMITED_CRATE_ARENA_3.
                m_CrateOfferTitle.text = Language.Get("LIMITED_CRATE_ARENA_" + (PlayerManager.Instance.campaignSector));
                // Equal bounds show a single number; otherwise the label shows a range, so 100 and
                // 250 give 100-250. Gems below follow the same rule.
                if(minCredits == maxCredits)
                {
                    m_CreditsAmount.text = minCredits.ToString();
                }
                else
                {
                    m_CreditsAmount.text = minCredits.ToString() + "-" + maxCredits.ToString();
                }

                int minGems = m_LimitedCrate.minGems;
                int maxGems = m_LimitedCrate.maxGems;

                if (minGems == maxGems)
                {
                    m_GemsAmount.text = minGems.ToString();
                }
                else
                {
                    m_GemsAmount.text = minGems.ToString() + "-" + maxGems.ToString();
                }

                // cardsRarity holds fractions that are multiplied by 100 and formatted
                // fixed-point. Under the invariant culture, 0.125 becomes 12.50%.
                float probability = m_LimitedCrate.cardsRarity[0] * 100;
                m_CommonProb.text = probability.ToString("F") + "%";

                probability = m_LimitedCrate.cardsRarity[1] * 100; ;
                m_RareProb.text = probability.ToString("F") + "%";

                probability = m_LimitedCrate.cardsRarity[2] * 100; ;
                m_EpicProb.text = probability.ToString("F") + "%";

                InitSecureDrops(m_LimitedCrate);
                if(Purchaser.Instance.productInfoReceived)
                {
                    // The store product sits at arenaIndex plus 7 in the retrieved list, so arena
                    // 2 reads entry 9. Until product info arrives, the price shows as 000 with the
                    // same entry's currency.
                    m_CrateOfferPrice.text = Purchaser.Instance.retrivedProducts[arenaIndex + 7].price.ToString() + " " + Purchaser.Instance.retrivedProducts[arenaIndex + 7].currency;
                }
                else
                {
                    m_CrateOfferPrice.text = "000 " + Purchaser.Instance.retrivedProducts[arenaIndex + 7].currency;
                }
                m_CrateOfferCardsNumber.text = m_LimitedCrate.numberOfCards.ToString();

                RenderLimitedArenaCrate();

            }
            
        }

        public void UpdateRemainingTime(string formattedTime)
        {
            m_CrateOfferRemainingTime.text = formattedTime;
        }
               
        /// <summary>
        /// Hides every drop view first so nothing lingers from a previous crate. It then shows one
        /// view for each of minCardsOfType entries 1, 2 and 3 that is above zero, passing its
        /// count, and entry 0 never gets a view.
        /// </summary>
        private void InitSecureDrops(CrateDefinition aCrate)
        {
            for(int i = 0; i < m_SecureDrops.Length; i++)
            {
                m_SecureDrops[i].gameObject.SetActive(false);
            }
            if(aCrate.minCardsOfType[1] > 0)
            {
                m_SecureDrops[0].gameObject.SetActive(true);
                m_SecureDrops[0].InitDropView(aCrate.minCardsOfType[1]);
            }
            if (aCrate.minCardsOfType[2] > 0)
            {
                m_SecureDrops[1].gameObject.SetActive(true);
                m_SecureDrops[1].InitDropView(aCrate.minCardsOfType[2]);
            }
            if (aCrate.minCardsOfType[3] > 0)
            {
                m_SecureDrops[2].gameObject.SetActive(true);
                m_SecureDrops[2].InitDropView(aCrate.minCardsOfType[3]);
            }
        }

        public void RenderLimitedArenaCrate()
        {
            // Destroys the old renderer object and texture first, so repeated calls keep only one
            // of each.
            if(m_ArenaCrateRenderer)
            {
                Destroy(m_ArenaCrateRenderer.gameObject);
            }

            if (m_RenderTexture)
                Destroy(m_RenderTexture);
            // 56×52 pixels with a 16-bit depth buffer; point filtering keeps the small image sharp
            // when the RawImage scales it.
            RenderTexture crateTexture = new RenderTexture(56, 52, 16, RenderTextureFormat.Default);
            m_RenderTexture = crateTexture;
            crateTexture.Create();
            crateTexture.filterMode = FilterMode.Point;
            m_CrateOfferRender.texture = crateTexture;

            m_ArenaCrateRenderer = Instantiate(Utils.LoadCrateRender(8));
            // Works out to (-2000, 8000, 100), and the renderer is then parented under the menu's
            // renders object.
            m_ArenaCrateRenderer.transform.position = - Vector3.right * 2000 + new Vector3(0, 8000, 100);
            m_ArenaCrateRenderer.transform.parent = Singleton<MenuManager>.instance.renders.transform;

            // The renderer is given the new texture both before and after grayscale is set to 0 on
            // this RawImage's material copy.
            m_ArenaCrateRenderer.UpdateRenderer(crateTexture);
            m_ArenaCrateRenderMaterial.SetFloat("_GrayscaleAmount", 0);
            m_ArenaCrateRenderer.UpdateRenderer(crateTexture);
        }
    }
}
