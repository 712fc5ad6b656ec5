using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using Data;
using Game;
using Interface;

/// <summary>
/// The game's store manager on Unity IAP. A Buy... call only shows the in-app warning; the
/// purchase starts when the player continues (MenuManager.ContinueWithThePurchase), and the
/// product is granted when the store reports it paid.
/// </summary>
public class Purchaser : MonoBehaviour, IStoreListener
{
    // Products in the order of Database.defaultInAppProducts and of the shop's product views:
    // 0..5 credit packs, 6 the welcome pack, 7..13 the limited crate of arenas 1..7
    // (LimitedCrateOffer reads arena + 7). Their store ids are the entries' inAppId.
    const int k_WelcomePack = 6;
    const int k_FirstLimitedCrate = 7;

    static Purchaser s_Instance;
    public static Purchaser Instance {
        get {
            if (s_Instance == null) {
                s_Instance = FindObjectOfType<Purchaser>();
            }
            return s_Instance;
        }
    }

    IStoreController m_StoreController;
    List<RecoveryInAppProduct> m_RetrivedProducts;
    bool m_ProductInfoReceived;
    int m_PendingProduct = -1;

    public bool productInfoReceived { get { return m_ProductInfoReceived; } }
    public List<RecoveryInAppProduct> retrivedProducts { get { return m_RetrivedProducts; } }

    void Awake() {
        if (s_Instance == null) {
            s_Instance = this;
            DontDestroyOnLoad(this);
        } else if (this != s_Instance) {
            Destroy(gameObject);
        }
    }

    void Start() {
        if (m_StoreController == null) {
            InitializePurchasing();
        }
    }

    static StoreCrateProduct[] inAppProducts { get { return DataManager.Instance.gameDatabase.defaultInAppProducts; } }

    void InitializePurchasing() {
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        for (int i = 0; i < inAppProducts.Length; i++) {
            // The welcome pack can come back after lost battles; a limited crate is bought once.
            builder.AddProduct(inAppProducts[i].inAppId, i < k_FirstLimitedCrate ? ProductType.Consumable : ProductType.NonConsumable);
        }
        UnityPurchasing.Initialize(this, builder);
    }

    #region Buy

    public void BuyFistFulOfCredits() { RequestPurchase(0); }
    public void BuyPileOfCredits() { RequestPurchase(1); }
    public void BuySmallCrateOfCredits() { RequestPurchase(2); }
    public void BuyBigBucketOfCredits() { RequestPurchase(3); }
    public void BuyContainerOfCredits() { RequestPurchase(4); }
    public void BuyPileOfContainers() { RequestPurchase(5); }
    public void BuyWelcomePack() { RequestPurchase(k_WelcomePack); }
    public void BuyLimitedArena1Crate() { RequestPurchase(k_FirstLimitedCrate); }
    public void BuyLimitedArena2Crate() { RequestPurchase(k_FirstLimitedCrate + 1); }
    public void BuyLimitedArena3Crate() { RequestPurchase(k_FirstLimitedCrate + 2); }
    public void BuyLimitedArena4Crate() { RequestPurchase(k_FirstLimitedCrate + 3); }
    public void BuyLimitedArena5Crate() { RequestPurchase(k_FirstLimitedCrate + 4); }
    public void BuyLimitedArena6Crate() { RequestPurchase(k_FirstLimitedCrate + 5); }
    public void BuyLimitedArena7Crate() { RequestPurchase(k_FirstLimitedCrate + 6); }

    void RequestPurchase(int product) {
        m_PendingProduct = product;
        MenuManager.instance.ShowInAppWarningPopUp();
    }

    public void ProceedWithThePurchase() {
        MenuManager.instance.HideInAppWarningPopUp();
        if (m_PendingProduct < 0) {
            return;
        }
        string productId = inAppProducts[m_PendingProduct].inAppId;
        m_PendingProduct = -1;

        Product product = m_StoreController != null ? m_StoreController.products.WithID(productId) : null;
        if (product != null && product.availableToPurchase) {
            Debug.Log("Purchasing product: " + productId);
            m_StoreController.InitiatePurchase(product);
        } else {
            Debug.Log("Purchase not started, store not initialized or product not available: " + productId);
            MenuManager.instance.ShowWarningMessage(Language.Get("PURCHASES_NOT_AVAILABLE"), 0);
        }
    }

    #endregion

    #region IStoreListener

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions) {
        m_StoreController = controller;

        m_RetrivedProducts = new List<RecoveryInAppProduct>();
        for (int i = 0; i < inAppProducts.Length; i++) {
            Product product = controller.products.WithID(inAppProducts[i].inAppId);
            RecoveryInAppProduct item = new RecoveryInAppProduct();
            item.productCode = product.definition.id;
            item.credits = inAppProducts[i].defaultCredits;
            item.title = product.metadata.localizedTitle;
            item.price = (float)product.metadata.localizedPrice;
            item.currency = product.metadata.isoCurrencyCode;
            m_RetrivedProducts.Add(item);
        }
        m_ProductInfoReceived = true;
    }

    public void OnInitializeFailed(InitializationFailureReason error) {
        Debug.Log("Store initialization failed: " + error);
    }

    /// <summary>
    /// Credits are granted at once and saved, not through the status bar animation, so a paid
    /// purchase is never lost. The welcome pack and the limited crates open their crate in the
    /// crate view and retire their offer.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args) {
        int product = Array.FindIndex(inAppProducts, p => p.inAppId == args.purchasedProduct.definition.id);
        Debug.Log("Purchase paid: " + args.purchasedProduct.definition.id);

        if (product < 0) {
            Debug.Log("Unrecognized product: " + args.purchasedProduct.definition.id);
        } else if (product < k_WelcomePack) {
            PlayerManager.Instance.UpdatePlayerCoins(inAppProducts[product].defaultCredits);
            MenuManager.instance.UpdatePlayerCurrencies();
        } else if (product == k_WelcomePack) {
            MenuManager.instance.DisableWelcomeOffer();
            MenuManager.instance.ShowOpenCrate(CrateType.Legendary, true);
        } else {
            MenuManager.instance.DisableLimitedCrateOffer();
            MenuManager.instance.ShowOpenCrate(CrateType.Limited, true);
        }
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason) {
        Debug.Log("Purchase failed: " + product.definition.id + ", " + failureReason);
        MenuManager.instance.ShowWarningMessage(Language.Get("PURCHASES_NOT_AVAILABLE"), 0);
    }

    #endregion
}
