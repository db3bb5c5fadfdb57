using System;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Sets up Unity IAP with three consumable coin packs and one non-consumable no-ads product, and
/// applies purchases to GameManager.
/// </summary>
public class IAPManager : MonoBehaviour, IStoreListener
{

    public static IAPManager instance;

    private GameManager GM;

    /// <summary>
    /// These IDs must match the store product IDs exactly; ProcessPurchase compares them ordinally,
    /// which is case-sensitive.
    /// </summary>
    public static string PRODUCT_1000_COINS = "1000coins";
    public static string PRODUCT_5000_COINS = "5000coins";
    public static string PRODUCT_10000_COINS = "10000coins";
    public static string PRODUCT_NO_ADS = "noads";


    /// <summary>
    /// Static, so a store initialized once is kept across scene reloads and Start does not
    /// initialize it again.
    /// </summary>
    private static IStoreController m_StoreController;
    private static IExtensionProvider m_StoreExtensionProvider;

    void Start()
    {
        // If we haven't set up the Unity Purchasing reference
        if(m_StoreController == null)
        {
            InitializePurchasing();
        }
    }

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }

        // ProcessPurchase reads GameManager.instance at call time instead of this cached GM.
        GM = GameManager.instance;
    }

    public void InitializePurchasing()
    {
        if(IsInitialized())
        {
            return;
        }

        // Consumables can be bought repeatedly. The NonConsumable no-ads product is what restoring
        // can deliver again.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        builder.AddProduct(PRODUCT_1000_COINS, ProductType.Consumable);
        builder.AddProduct(PRODUCT_5000_COINS, ProductType.Consumable);
        builder.AddProduct(PRODUCT_10000_COINS, ProductType.Consumable);

        builder.AddProduct(PRODUCT_NO_ADS, ProductType.NonConsumable);

        // Asynchronous. The outcome arrives in OnInitialized or OnInitializeFailed, and purchases
        // fail with a log until then.
        UnityPurchasing.Initialize(this, builder);
    }

    private bool IsInitialized()
    {
        // Only say we are initialized if both the Purchasing references are set.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    public void Buy1000coins()
    {
        BuyProductID(PRODUCT_1000_COINS);
    }

    public void Buy5000coins()
    {
        BuyProductID(PRODUCT_5000_COINS);
    }

    public void Buy10000coins()
    {
        BuyProductID(PRODUCT_10000_COINS);
    }

    public void BuyNoAds()
    {
        // Buy the non-consumable product using its general identifier. Expect a response either
        // through ProcessPurchase or OnPurchaseFailed asynchronously.
        BuyProductID(PRODUCT_NO_ADS);
    }

    void BuyProductID(string productId)
    {
        // If Purchasing has been initialized ...
        if (IsInitialized())
        {
            // ... look up the Product reference with the general product identifier and the Purchasing system's products collection.
            Product product = m_StoreController.products.WithID(productId);

            // If the look up found a product for this device's store and that product is ready to be sold ... 
            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                // asynchronously.
                m_StoreController.InitiatePurchase(product);
            }
            // Otherwise ...
            else
            {
                // ... report the product look-up failure situation  
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        // Otherwise ...
        else
        {
            // ... report the fact Purchasing has not succeeded initializing yet. Consider waiting longer or retrying initialization.
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }

    // Restore purchases previously made by this customer. Some platforms automatically restore purchases, like Google. 
    // Apple currently requires explicit purchase restoration for IAP, conditionally displaying a password prompt.
    public void RestorePurchases()
    {
        // If Purchasing has not yet been set up ...
        if(!IsInitialized())
        {
            // ... report the situation and stop restoring. Consider either waiting longer, or retrying initialization.
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        // If we are running on an Apple device ...
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer)
        {
            // ... begin restoring purchases
            Debug.Log("RestorePurchases started ...");

            // Fetch the Apple store-specific subsystem.
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
            // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
            apple.RestoreTransactions((result) => {
                // The first phase of restoration. If no more responses are received on ProcessPurchase then 
                // no purchases are available to be restored.
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
        // Otherwise ...
        else
        {
            // We are not running on an Apple device. No work is necessary to restore purchases.
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

    // --- IStoreListener

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Purchasing has succeeded initializing. Collect our Purchasing references.
        Debug.Log("OnInitialized: PASS");

        // Overall Purchasing system, configured with products for this application.
        m_StoreController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        m_StoreExtensionProvider = extensions;
    }


    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }


    /// <summary>
    /// Each branch saves to PlayerPrefs before Complete is returned, so a granted purchase is
    /// already stored when the store finishes the transaction.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // A consumable product has been purchased by this user.
        if (String.Equals(args.purchasedProduct.definition.id, PRODUCT_1000_COINS, StringComparison.Ordinal))
        {
            Debug.Log("Buy 1000 coins");
            GameManager.instance.incrementCoinsReward(1000);
        }
        else if (String.Equals(args.purchasedProduct.definition.id, PRODUCT_5000_COINS, StringComparison.Ordinal))
        {
            Debug.Log("Buy 5000 coins");
            GameManager.instance.incrementCoinsReward(5000);
        }
        else if (String.Equals(args.purchasedProduct.definition.id, PRODUCT_10000_COINS, StringComparison.Ordinal))
        {
            Debug.Log("Buy 10000 coins");
            GameManager.instance.incrementCoinsReward(10000);
        }
        else if (String.Equals(args.purchasedProduct.definition.id, PRODUCT_NO_ADS, StringComparison.Ordinal))
        {
            // The static flag applies to the current session. The saved pref is read back into
            // adsActivate by GameManager.Start on later launches.
            GameManager.adsActivate = 1;
            AdManager.instance.CloseAds();
            PlayerPrefs.SetInt("NoAds", 1);
        }
        // Or ... an unknown product has been purchased by this user. Fill in additional products here....
        else
        {
            Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
        }

        // Return a flag indicating whether this product has completely been received, or if the application needs 
        // to be reminded of this purchase at next app launch. Use PurchaseProcessingResult.Pending when still 
        // saving purchased products to the cloud, and when that save is delayed. 
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
        // this reason with the user to guide their troubleshooting actions.
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
    }
}
