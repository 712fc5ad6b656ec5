/*
 * Drives the store screen. InitShopView fills every section from PlayerManager, DataManager and
 * Purchaser when the screen opens. Update then runs each frame to count down the daily-deal
 * refresh, the welcome offer and the limited arena crate offer. When either offer expires, the
 * expiry is written to PlayerPrefs under "welcomeOfferExpired" or "crateOfferExpired" and read
 * back by the next InitShopView, so the state survives restarts. Button handlers change player
 * state through the managers and then redraw the affected widgets. Awake must run before
 * RenderOfferCrate, because it creates the material copy that method writes to.
 */
using UnityEngine;
using UnityEngine.UI;
using Core;
using Data;
using Game;
using System.Collections.Generic;
using System.Collections;
using System;
using Metrics;

namespace Interface
{
    public class ShopViewManager : Singleton<ShopViewManager>
    {
        //-----------------------------------
        // Variables
        //-----------------------------------
        #region Variables
        //Objects - Free Crate section
        [Header("Objects - Free Crates section")]
        [SerializeField]
        private GameObject m_FreeCratesHeader;
        [SerializeField]
        private GameObject m_FreeCratesContainer;
        //Objects - Cargo crates section
        [Header("Objects - Cargo crates section")]
        [SerializeField]
        private GameObject m_CargoCratesHeader;
        [SerializeField]
        private GameObject m_CargoCratesContainer;

        //Objects - Credits section
        [Header("Objects - Credits section")]
        [SerializeField]
        private GameObject m_CreditsHeader;
        [SerializeField]
        private GameObject m_CreditsContainer;


        [Header("Free Crates")]
        [SerializeField]
        private RawImage m_Render;
        [SerializeField]
        private Text m_LblColletTimer;
        [SerializeField]
        private Text m_LblFreeCrates;
        [SerializeField]
        private Text m_LblCapsuleHeader;
        [SerializeField]
        private Text m_CratesHint;
        [SerializeField]
        private Color m_ColorNotReady;
        [SerializeField]
        private Color m_ColorReady;

        [Header("Cargo crates")]
        [SerializeField]
        private Text m_LblCargoCrates;
        /// <summary>
        /// One view per cargo crate slot; InitShopView passes each one the campaign sector and its
        /// own index.
        /// </summary>
        [SerializeField]
        private CargoCrateView[] m_CargoCrates;

        [Header("Card Store")]
        [SerializeField]
        private Text m_LblCardRefreshTime;
        [SerializeField]
        private CardStoreView[] m_CardStore;
        /// <summary>
        /// RefreshDailyDeals reads indices 0 to 5, so this array needs at least six entries.
        /// </summary>
        [SerializeField]
        private DailyDealView[] m_DailyDeal;

        [Header("Exchange section")]
        [SerializeField]
        private CreditsStoreView[] m_CreditsPack;

        //InApp Purchases
        [Header("InAPP Products")]
        [SerializeField]
        private InAppView[] m_InAppProducts;

        //Store MASK
        [Header("Store MASK")]
        [SerializeField]
        private GameObject m_StoreMask;

        [Header("Local Notifications")]
        [SerializeField]
        private GameObject m_CheckBox;

        //Block Section

        [Header("Blocked")]
        [SerializeField]
        private GameObject m_Gate;

        [Header("Welcome Offer")]
        [SerializeField]
        private GameObject m_OfferHeader;
        [SerializeField]
        private GameObject m_OfferObject;

        [SerializeField]
        private Text m_WelcomeOfferPrice;
        [SerializeField]
        private Text m_WelcomeOfferTitle;
        [SerializeField]
        private Text m_WelcomeOfferHeaderTitle;
        [SerializeField]
        private Text m_OfferRemainingTime;

        [SerializeField]
        private RawImage m_OfferRender;
        private Material m_OfferMaterial;
        /// <summary>
        /// Per-instance copy made in Awake, so setting _GrayscaleAmount on it does not change the
        /// shared material used by other RawImages.
        /// </summary>
        private Material m_OfferRenderMaterial;
        /// <summary>
        /// Owned by this view: RenderOfferCrate destroys the previous renderer and texture before
        /// creating new ones.
        /// </summary>
        private CrateBoxRenderer m_OfferCrateRenderer;
        private RenderTexture m_OfferRenderTexture;

        [Header("Scroll container")]
        [SerializeField]
        private ScrollRect m_StoreScroll;

        [Header("Labels")]
        [SerializeField]
        private Text m_StoreTitle;
        [SerializeField]
        private Text m_SpecialOfferTitle;
        [SerializeField]
        private Text m_RemainingTime;
        [SerializeField]
        private Text m_LblDailyDeals;
        [SerializeField]
        private Text m_LblCrateDeals;
        [SerializeField]
        private Text m_LblCristalStore;
        [SerializeField]
        private Text m_LblCreditsStore;

        [Header("Limited crate offers")]
        [SerializeField]
        private GameObject m_CrateOfferHeader;
        [SerializeField]
        private GameObject m_CrateOfferObject;
        /// <summary>
        /// Indexed by campaign sector; ActiveLimitedCrateOffer hides indices 0 to 5, so it needs at
        /// least six entries and a sector inside that range.
        /// </summary>
        [SerializeField]
        private LimitedCrateOffer[] m_ArenaLimitedCrates;

        [Header("Refresh daily deals")]
        [SerializeField]
        private Text m_LblRefreshCost;
        [SerializeField]
        private Text m_LblRefreshBtn;

        private System.TimeSpan m_FreeCrateTime;
        private string m_EventTimeFormatted;
        private Material m_Material;
        private Material m_RenderMaterial;
        /// <summary>
        /// UpdateCratesVisualState returns without changes while this is null.
        /// </summary>
        private CrateRenderer m_CratesRenderers;
        /// <summary>
        /// Set once the retrieved products have been pushed into the in-app views, so Update does
        /// that only once in the component's lifetime.
        /// </summary>
        private bool m_RefreshedProductMatrix;

        //--------------------------
        private System.TimeSpan m_StoreCardTime;
        /// <summary>
        /// Last countdown text; Update writes it to the label every frame, so on a frame where the
        /// timer resets the label keeps its previous value.
        /// </summary>
        private string storeTimeFormatted;

        //-----------------------
        private System.TimeSpan m_WelcomePackTime;
        /// <summary>
        /// Cached copy of the persisted "welcomeOfferExpired" flag; Update stops ticking the
        /// welcome offer once it is true.
        /// </summary>
        private bool m_WelcomeOfferExpired;

        private System.TimeSpan m_LimitedArenaCrateTime;
        /// <summary>
        /// Cached copy of the persisted "crateOfferExpired" flag; Update stops ticking the limited
        /// crate offer once it is true.
        /// </summary>
        private bool m_LimitedTimeOfferExpired;

        //------------------
        private int m_RefreshCost;
        /// <summary>
        /// Set by RefreshStoreBtnClicked so the daily-deal views are rebuilt on the next Update,
        /// which then clears it.
        /// </summary>
        bool m_RefreshDailyDeals;


        #endregion

        /// <summary>
        /// Gives each RawImage its own material instance so later property changes affect only this
        /// view; m_Render and m_OfferRender must both be assigned.
        /// </summary>
        private void Awake()
        {
            m_RenderMaterial = Instantiate(m_Render.material);
            m_Render.material = m_RenderMaterial;

            m_OfferRenderMaterial = Instantiate(m_OfferRender.material);
            m_OfferRender.material = m_OfferRenderMaterial;

        }


        /// <summary>
        /// Shows or hides both parts of the welcome offer; activating it also rebuilds the 3D crate
        /// preview.
        /// </summary>
        public void ActiveWelcomeOffer(bool active)
        {
            m_OfferHeader.SetActive(active);
            m_OfferObject.SetActive(active);

            if (active)
                RenderOfferCrate();
        }

        /// <summary>
        /// The current campaign sector indexes refreshDailyDealsCost. Labels turn red when the
        /// player cannot afford the refresh, e.g. a cost of 50 with 30 gems gives red text.
        /// </summary>
        public void DetermineDailyDealsRefreshCost()
        {
            m_RefreshCost = DataManager.Instance.gameDatabase.refreshDailyDealsCost[PlayerManager.Instance.campaignSector];
            m_LblRefreshCost.text = m_RefreshCost.ToString();

            if (m_RefreshCost > PlayerManager.Instance.playerGems)
            {
                m_LblRefreshCost.color = Color.red;
                m_LblRefreshBtn.color = Color.red;
            }
            else
            {
                m_LblRefreshCost.color = Color.white;
                m_LblRefreshBtn.color = Color.black;
            }
        }



        /// <summary>
        /// Spends gems to reroll the daily deals. The gem check uses m_RefreshCost, so
        /// DetermineDailyDealsRefreshCost must have run first; InitShopView calls it last.
        /// </summary>
        public void RefreshStoreBtnClicked()
        {
            //--Check if player has gems.
            if (PlayerManager.Instance.playerGems >= m_RefreshCost)
            {
                AudioController.Play("soundbeep");
                Core.Singleton<MenuManager>.instance.CameraArtifact();

                Core.Singleton<AnalyticsHelper>.instance.LogEvent("Shop", "RefreshDailyDeals", "EnoughGems");
                // The deduction is handed to MenuManager.GemsAnimation as a negative amount.
                Core.Singleton<MenuManager>.instance.GemsAnimation(-m_RefreshCost);

                // Resets the timer, regenerates the deals and saves before anything is redrawn;
                // the view rebuild is deferred to Update through m_RefreshDailyDeals.
                DataManager.Instance.ResetCardRefreshTimer();
                PlayerManager.Instance.RegenerateDailyDeals();
                SaveLoadManager.SaveAll();

                // Reapplies the price and its colors after the purchase.
                DetermineDailyDealsRefreshCost();

                m_RefreshDailyDeals = true;
                
            }
            else
            {
                AudioController.Play("errorBeep");
                Core.Singleton<MenuManager>.instance.CameraArtifact();

                Core.Singleton<AnalyticsHelper>.instance.LogEvent("Shop", "RefreshDailyDeals", "NotEnoughGems");
                Core.Singleton<MenuManager>.instance.ShowWarningMessage(Language.Get("NOT_ENOUGH_GEMS_TO_REFRESH"), 0);
            }
        }

        /// <summary>
        /// Remaining time is the stored end time minus UnbiasedTime. While it is positive the label
        /// is updated; otherwise the offer is hidden and the expiry is persisted, so InitShopView
        /// keeps it hidden later.
        /// </summary>
        private void UpdateWelcomeOffer()
        {
            m_WelcomePackTime = DataManager.Instance.welcomePackTime - UnbiasedTime.Instance.Now();

            if (m_WelcomePackTime.TotalSeconds > 0)
            {
                m_OfferRemainingTime.text = Utils.FormatTimeString(m_WelcomePackTime);


            }
            else
            {
                m_WelcomeOfferExpired = true;

                ActiveWelcomeOffer(!m_WelcomeOfferExpired);

                PlayerPrefsX.SetBool("welcomeOfferExpired", m_WelcomeOfferExpired);
                PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// Builds a fresh render target, points the offer RawImage at it, and instantiates crate
        /// render 4 under MenuManager's render root to draw into it.
        /// </summary>
        public void RenderOfferCrate()
        {
            if (m_OfferCrateRenderer)
                Destroy(m_OfferCrateRenderer.gameObject);

            if (m_OfferRenderTexture != null)
            {
                Destroy(m_OfferRenderTexture);
            }

            // 56x52 texture with a 16-bit depth buffer; point filtering keeps pixels sharp when
            // the small texture is scaled up in the UI.
            RenderTexture renderTexture = new RenderTexture(56, 52, 16, RenderTextureFormat.ARGB32);
            m_OfferRenderTexture = renderTexture;
            renderTexture.Create();
            renderTexture.filterMode = FilterMode.Point;

            m_OfferRender.texture = renderTexture;

            m_OfferCrateRenderer = Instantiate(Utils.LoadCrateRender(4));
            // Vector3.right * -2000 plus (0, 5000, 100) places the preview crate at (-2000, 5000,
            // 100).
            m_OfferCrateRenderer.transform.position = Vector3.right * -2000 + new Vector3(0, 5000, 100);
            m_OfferCrateRenderer.transform.parent = MenuManager.instance.renders.transform;
            m_OfferCrateRenderer.UpdateRenderer(renderTexture);

            // A grayscale amount of 0 shows the preview in full color.
            m_OfferRenderMaterial.SetFloat("_GrayscaleAmount", 0);
            m_OfferCrateRenderer.UpdateRenderer(renderTexture);

        }

        /// <summary>
        /// Hides all six sector views first, then shows and initializes only the one for the
        /// current campaign sector, so at most one limited crate is visible.
        /// </summary>
        public void ActiveLimitedCrateOffer(bool active)
        {
            m_CrateOfferHeader.SetActive(active);
            m_CrateOfferObject.SetActive(active);

            for (int i = 0; i < 6; i++)
            {
                m_ArenaLimitedCrates[i].gameObject.SetActive(false);
            }

            if (active)
            {
                m_ArenaLimitedCrates[PlayerManager.Instance.campaignSector].gameObject.SetActive(active);
                m_ArenaLimitedCrates[PlayerManager.Instance.campaignSector].InitLimitedCrateOffer(PlayerManager.Instance.campaignSector);
            }

        }

        /// <summary>
        /// Same pattern as UpdateWelcomeOffer, but for arena crate time. The countdown text goes to
        /// the current sector's view, and the expiry is persisted under "crateOfferExpired".
        /// </summary>
        private void UpdateLimitedCrateOffer()
        {
            m_LimitedArenaCrateTime = DataManager.Instance.arenaCrateTime - UnbiasedTime.Instance.Now();

            if (m_LimitedArenaCrateTime.TotalSeconds > 0)
            {
                m_ArenaLimitedCrates[PlayerManager.Instance.campaignSector].UpdateRemainingTime(Utils.FormatTimeString(m_LimitedArenaCrateTime));

            }
            else
            {
                m_LimitedTimeOfferExpired = true;

                ActiveLimitedCrateOffer(!m_LimitedTimeOfferExpired);

                PlayerPrefsX.SetBool("crateOfferExpired", m_LimitedTimeOfferExpired);
                PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// Called when the shop opens. It resets the deferred refresh flag, sets which sections are
        /// shown, scrolls to the top, fills every section, and restores offer visibility from
        /// PlayerPrefs.
        /// </summary>
        public void InitShopView()
        {
            Language.FontRefresh();

            m_RefreshDailyDeals = false;

			// The free crate section is hidden and the credits section shown on every open.
			SetVisibilityFreeCrateSection(false);
            SetVisibilityOfCreditsSection(true);
            ScrollToTop();

            // Sector is zero-based but shown one-based with two digits: sector 0 becomes "01".
            m_CratesHint.text = string.Format(Language.Get("CARGO_CRATES_HINT"), (PlayerManager.Instance.campaignSector + 1).ToString("00"));
            m_LblCargoCrates.text = Language.Get("CARGO_CRATES");
            for (int i = 0; i < m_CargoCrates.Length; i++)
            {
                m_CargoCrates[i].InitCargoCrateView(PlayerManager.Instance.campaignSector, i);
            }

            // Retrieved store products take priority; otherwise the database defaults fill the
            // same views index by index.
            if (Purchaser.Instance.retrivedProducts != null)
            {
                RefreshStoreProducts(Purchaser.Instance.retrivedProducts);
            }
            else
            {
                for (int i = 0; i < m_InAppProducts.Length; i++)
                {
                    m_InAppProducts[i].InitStoreItem(DataManager.Instance.gameDatabase.defaultInAppProducts[i]);
                }
            }

            //Unlock Store Mask
            if (PlayerManager.Instance.storeUnlocked)
            {
                m_StoreMask.SetActive(false);
            }
            else
            {
                m_StoreMask.SetActive(true);
            }

            //Local Notifications
            SetVisualStateCheckBox();

            //Refresh and stablish timer for Card Pack
            m_StoreCardTime = DataManager.Instance.refreshCardsTime - UnbiasedTime.Instance.Now();

            // Hours:MM:SS, e.g. 1 h 5 min 3 s gives "1:05:03"; Update replaces this text with
            // Utils.FormatTimeString on the next frame. If the timer has already run out, the
            // deals are regenerated before RefreshCardStore draws them.
            if (m_StoreCardTime.TotalSeconds > 0)
            {
                storeTimeFormatted = string.Format("{0}:{1:D2}:{2:D2}", m_StoreCardTime.Hours, m_StoreCardTime.Minutes, m_StoreCardTime.Seconds);
            }
            else
            {
                DataManager.Instance.ResetCardRefreshTimer();
                PlayerManager.Instance.RegenerateDailyDeals();
            }

            RefreshCardStore();
            RefreshExchangeGemsSection();

            // During the tutorial the gate covers the store; outside it, the welcome offer may be
            // unlocked.
            if (PlayerManager.Instance.inTutorial)
            {
                m_Gate.SetActive(true);
            }
            else
            {
                m_Gate.SetActive(false);

                if (PlayerManager.Instance.UnlockWelcomeOffer())
                {
                    PlayerManager.Instance.ActiveWelcomeOffer();
                }

            }

            // The welcome offer is shown only if either key exists and the persisted expiry flag
            // is false.
            if (PlayerPrefs.HasKey("unlockedWelcomeOffer") || PlayerPrefs.HasKey("reactiveWelcomeOffer"))
            {
                m_WelcomeOfferExpired = PlayerPrefsX.GetBool("welcomeOfferExpired", false);
                ActiveWelcomeOffer(!m_WelcomeOfferExpired);
            }
            else
            {
                ActiveWelcomeOffer(false);
            }

            // The limited crate offer has no unlock key; it shows unless its expiry flag is set.
            m_LimitedTimeOfferExpired = PlayerPrefsX.GetBool("crateOfferExpired", false);
            ActiveLimitedCrateOffer(!m_LimitedTimeOfferExpired);

            ForceLabelRefresh();
            DetermineDailyDealsRefreshCost();
        }

        /// <summary>
        /// Reapplies the localized section titles after Language.FontRefresh at the start of
        /// InitShopView.
        /// </summary>
        private void ForceLabelRefresh()
        {
            m_StoreTitle.text = Language.Get("STORE_INTRO_TEXT");
            m_SpecialOfferTitle.text = Language.Get("SPECIAL_OFFER_TITLE");
            m_RemainingTime.text = Language.Get("NEW_CARDS_WILL_APPEAR");
            m_LblDailyDeals.text = Language.Get("DAILY_DEALS");
            m_LblCrateDeals.text = Language.Get("CARGO_CRATES");
            m_LblCristalStore.text = Language.Get("CRISTAL_BUNDLES");
            m_LblCreditsStore.text =Language.Get("CREDIT_BUNDLES");
        }


        /// <summary>
        /// Called after the welcome pack is bought. It hides the offer and persists the expiry, so
        /// neither Update nor the next InitShopView shows it again.
        /// </summary>
        public void WelcomeOfferConsumed()
        {
            m_WelcomeOfferExpired = true;
            ActiveWelcomeOffer(false);

            PlayerPrefsX.SetBool("welcomeOfferExpired", true);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Same pattern as WelcomeOfferConsumed for the arena crate, and also tells PlayerManager
        /// about the purchase.
        /// </summary>
        public void LimitedArenaCratePurchased()
        {
            m_LimitedTimeOfferExpired = true;
            ActiveLimitedCrateOffer(false);
            PlayerManager.Instance.PurchasedLimitedCrateActive();

            PlayerPrefsX.SetBool("crateOfferExpired", true);
            PlayerPrefs.Save();
        }


        //Card Store
        public void RefreshCardStore()
        {
            RefreshDailyDeals();

        }

        /// <summary>
        /// Rebuilds the six daily deal slots, passing each one its slot index.
        /// </summary>
        private void RefreshDailyDeals()
        {
            for (int i = 0; i < 6; i++)
            {
                    m_DailyDeal[i].InitStoreDailyDeal(i);
            }
        }
            

        /// <summary>
        /// Initializes the three credit packs by index.
        /// </summary>
        private void RefreshExchangeGemsSection()
        {
            for (int i = 0; i < 3; i++)
            {
                m_CreditsPack[i].InitCreditStore(i);
            }

        }

        private void SetVisualStateCheckBox()
        {
            m_CheckBox.SetActive(PlayerManager.Instance.AreCratesNotificationsEnabled());
        }

        /// <summary>
        /// Pushes each retrieved product into the in-app view at the same index; an empty list
        /// changes nothing.
        /// </summary>
        public void RefreshStoreProducts(List<RecoveryInAppProduct> productInfo)
        {
            int counter = productInfo.Count;

            for (int i = 0; i < counter; i++)
            {
                m_InAppProducts[i].InitStoreItem(productInfo[i]);
            }
        }

        /// <summary>
        /// Opens one banked free crate, if there is any. It decrements the count, refreshes badges
        /// and the label, then shows a Capsule3 opening.
        /// </summary>
        public void OpenFreeCrate()
        {

            if (PlayerManager.Instance.accumulatedCrates > 0)
            {
                Core.Singleton<AnalyticsHelper>.instance.LogEvent("Shop", "OpenCrate", "FreeCrate");

                PlayerManager.Instance.UpdateAccumulatedCrates(-1);

                MenuManager.instance.RefreshShopBadges();
                UpdateCratesVisualState();
                m_LblFreeCrates.text = "x" + PlayerManager.Instance.accumulatedCrates.ToString();

                // Compares the count after the decrement, e.g. 2 crates become 1, which restarts
                // the free crate timer and its notification.
                if (PlayerManager.Instance.accumulatedCrates == 1)
                {
                    DataManager.Instance.ResetFreeCrateTimer();
                    DataManager.Instance.SetLocalNotificationForCrates();
                }

                MenuManager.instance.ShowOpenCrate(CrateType.Capsule3, true);


            }

        }

        /// <summary>
        /// Toggles crate notifications. Turning them on shows the tooltip only the first time. It
        /// also schedules a notification for the seconds left on the free crate timer when that is
        /// in the future, e.g. 90 s left schedules one at 90.
        /// </summary>
        public void AskUserPermission()
        {
            AudioController.Play("soundbeep");

            if (PlayerManager.Instance.AreCratesNotificationsEnabled())
            {
                PlayerManager.Instance.RemoveFreeCratesNotifications();
                m_CheckBox.SetActive(false);
            }
            else
            {
                if (!PlayerManager.Instance.showedOrbExPopUp)
                {
                    PlayerManager.Instance.showedOrbExPopUp = true;

                    MenuManager.instance.ShowStatusBarTooltip((int)TooltipsType.FreeCrates);
                }

                PlayerManager.Instance.EnableFreeCratesNotifications();
                m_CheckBox.SetActive(true);

                System.TimeSpan crateTime = DataManager.Instance.GetFreeCrateTimer() - UnbiasedTime.Instance.Now();

                if (crateTime.TotalSeconds > 0)
                {
                    DataManager.Instance.SetLocalNotificationForCrates((int)crateTime.TotalSeconds);
                }
            }

        }

        //--------------------------------------------------------------
        //--------------------EACH SECTION VISIBILITY-------------------
        //--------------------------------------------------------------
        private void SetVisibilityOfCreditsSection(bool visibility)
        {
            m_CreditsHeader.SetActive(visibility);
            m_CreditsContainer.SetActive(visibility);
        }


        private void SetVisibilityFreeCrateSection(bool visibility)
        {
            m_FreeCratesHeader.SetActive(visibility);
            m_FreeCratesContainer.SetActive(visibility);
        }

        public void InAppPurchasesClicked()
        {
            MenuManager.instance.ShowWarningMessage(Language.Get("COMING_SOON"), 0);
        }

        public void ShowErrorMessage()
        {
            MenuManager.instance.ShowWarningMessage(Language.Get("PURCHASES_NOT_AVAILABLE"), 0);
        }

        /// <summary>
        /// Maps the button id to a purchase: 0 to 5 are the credit packs in the order listed and 6
        /// is the welcome pack; any other id only plays the sound and the camera effect.
        /// </summary>
        public void InAppProductClicked(int id)
        {
            AudioController.Play("soundbeep");
            Core.Singleton<MenuManager>.instance.CameraArtifact();

            switch (id)
            {
                case 0:
                    Purchaser.Instance.BuyFistFulOfCredits();
                    break;
                case 1:
                    Purchaser.Instance.BuyPileOfCredits();
                    break;
                case 2:
                    Purchaser.Instance.BuySmallCrateOfCredits();
                    break;
                case 3:
                    Purchaser.Instance.BuyBigBucketOfCredits();
                    break;
                case 4:
                    Purchaser.Instance.BuyContainerOfCredits();
                    break;
                case 5:
                    Purchaser.Instance.BuyPileOfContainers();
                    break;
                case 6: //Offer Pack

                    Purchaser.Instance.BuyWelcomePack();
                    break;
            }

        }

        public void LimitedArenaCrateClicked()
        {
            AudioController.Play("soundbeep");
            Core.Singleton<MenuManager>.instance.CameraArtifact();

            // The sector is clamped to 0..sectors.Count; a value with no matching case buys
            // nothing.
            switch (Mathf.Clamp(PlayerManager.Instance.campaignSector, 0, DataManager.Instance.gameDatabase.sectors.Count))
            {
                case 0:
                    Purchaser.Instance.BuyLimitedArena1Crate();
                    break;
                case 1:
                    Purchaser.Instance.BuyLimitedArena2Crate();
                    break;
                case 2:
                    Purchaser.Instance.BuyLimitedArena3Crate();
                    break;
                case 3:
                    Purchaser.Instance.BuyLimitedArena4Crate();
                    break;
                case 4:
                    Purchaser.Instance.BuyLimitedArena5Crate();
                    break;
                case 5:
                    Purchaser.Instance.BuyLimitedArena6Crate();
                    break;
                case 6:
                    Purchaser.Instance.BuyLimitedArena7Crate();
                    break;
            }
        }

        /// <summary>
        /// Every frame it updates the deal countdown and regenerates the deals when it reaches
        /// zero. It applies retrieved products once, ticks both offers while they are live, and
        /// performs any refresh requested by RefreshStoreBtnClicked.
        /// </summary>
        void Update()
        {
            m_StoreCardTime = DataManager.Instance.refreshCardsTime - UnbiasedTime.Instance.Now();

            if (m_StoreCardTime.TotalSeconds > 0)
            {
                storeTimeFormatted = Utils.FormatTimeString(m_StoreCardTime);
            }
            else
            {
                DataManager.Instance.ResetCardRefreshTimer();
                PlayerManager.Instance.RegenerateDailyDeals();
                RefreshCardStore();
            }

            m_LblCardRefreshTime.text = storeTimeFormatted;

            //InAppProduct Info Retrieval
            if (Purchaser.Instance.productInfoReceived && !m_RefreshedProductMatrix)
            {
                // Runs once, on the first frame Purchaser reports that product info has arrived.
                RefreshStoreProducts(Purchaser.Instance.retrivedProducts);

                m_RefreshedProductMatrix = true;
            }


            //Check Offer Expiration
            if (PlayerPrefs.HasKey("unlockedWelcomeOffer") || PlayerPrefs.HasKey("reactiveWelcomeOffer"))
            {
                // Both an unlock key and the cached flag must allow it; UpdateWelcomeOffer may
                // then set the flag and hide the offer.
                if (!m_WelcomeOfferExpired)
                {
                    ActiveWelcomeOffer(!m_WelcomeOfferExpired);
                    UpdateWelcomeOffer();
                }
            }

            //Check Limited Time Offer Expiration
            if (!m_LimitedTimeOfferExpired)
            {
                UpdateLimitedCrateOffer();
            }



            // Deferred rebuild requested by RefreshStoreBtnClicked after the deals were
            // regenerated.
            if (m_RefreshDailyDeals)
            {
                RefreshDailyDeals();
                m_RefreshDailyDeals = false;
            }
         }

        /// <summary>
        /// Slots 0 and 1 are enabled one per banked crate: with one crate, slot 0 is on and slot 1
        /// is off.
        /// </summary>
        private void UpdateCratesVisualState()
        {
            if (m_CratesRenderers == null)
                return;

            for (int i = 0; i < 2; i++)
            {
                if (i < PlayerManager.Instance.accumulatedCrates)
                {
                    m_CratesRenderers.EnableCrate(i);
                }
                else
                {
                    m_CratesRenderers.DisableCrate(i);
                }
            }
        }

        /// <summary>
        /// Loads the prefab at Entities/Capsules/FreeRenders/&lt;id&gt; from Resources, which
        /// returns null when none exists.
        /// </summary>
        public CrateRenderer LoadFreeCapsulesRender(int id)
        {
            return Resources.Load<CrateRenderer>("Entities/Capsules/FreeRenders/" + id);
        }


        public void StoreMaskPressed()
        {
            MenuManager.instance.ShowWarningMessage(Language.Get("STORE_UNLOCKED_INFO"), 0);
        }

        /// <summary>
        /// Runs as a coroutine so the scroll is set after the layout for this frame is built.
        /// </summary>
        public void ScrollToBottom()
        {
            StartCoroutine(ForceScrollDown());
        }

        public void ScrollToTop()
        {
            StartCoroutine(ForceScrollTop());
        }

        /// <summary>
        /// Waits for the end of the frame and forces a canvas update so the content size is final;
        /// 0 is the bottom of a vertical ScrollRect.
        /// </summary>
        IEnumerator ForceScrollDown()
        {
            //  Wait for end of frame AND force update all canvases before setting to bottom.
            yield return new WaitForEndOfFrame();
            Canvas.ForceUpdateCanvases();
            m_StoreScroll.verticalNormalizedPosition = 0f;
            Canvas.ForceUpdateCanvases();
        }

        IEnumerator ForceScrollTop()
        {
            yield return new WaitForEndOfFrame();
            Canvas.ForceUpdateCanvases();
            // 1 is the top of the vertical scroll range.
            m_StoreScroll.verticalNormalizedPosition = 1f;
            Canvas.ForceUpdateCanvases();


        }

    }
}
