/*
 * Wraps Unity IAP for four non-consumable products: ad removal and three level packs that all
 * unlock the same world. InitializePurchasing registers each product with its App Store and Google
 * Play ids. OnInitialized keeps the controller in static fields shared by every instance, replays
 * ad removal from receipts and rewrites the world_22_2_BOUGHT flag. Purchases start in
 * BuyProductID and finish in ProcessPurchase, which raises onRemoveAds or onLevelPackBought.
 * Before initialization, FillPrices leaves texts unchanged and HasAdfree returns false.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using System;

public class PurchaseManager : MonoBehaviour, IStoreListener
{
    public Action onRemoveAds;
    public Action<string> onLevelPackBought;
    public Action onWildSubbed;

    /// <summary>
    /// Static, so an instance in a new scene can reuse an already initialized store; Start
    /// initializes only while the controller is null.
    /// </summary>
    private static IStoreController m_StoreController;          // The Unity Purchasing system.
    private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.


    private static string kAdfreeId = "adfree";
    private static string kLP1_1Id = "world_22_2_1";
    private static string kLP1_2Id = "world_22_2_2";
    private static string kLP1_3Id = "world_22_2_3";

    private static string kAdfreeAppleId = "adfree";
    private static string kLP_1_1AppleId = "levelpack_1_1";
    private static string kLP_1_2AppleId = "levelpack_1_2";
    private static string kLP_1_3AppleId = "levelpack_1_3";

    private static string kAdfreeIdPlayStore = "adfree";
    private static string kLP_1_1PlayStore = "levelpack_1_1";
    private static string kLP_1_2PlayStore = "levelpack_1_2";
    private static string kLP_1_3PlayStore = "levelpack_1_3";

    void Start()
    {
        if (m_StoreController == null)
        {
            InitializePurchasing();
        }
    }

    public void InitializePurchasing()
    {
        if (IsInitialized())
        {
            return;
        }

        // Each product has one internal id mapped to a per-store id, and callers only ever pass
        // the internal id.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        builder.AddProduct(kAdfreeId, ProductType.NonConsumable, new IDs
        {
            {kAdfreeAppleId, AppleAppStore.Name},
            {kAdfreeIdPlayStore, GooglePlay.Name}
        });

        builder.AddProduct(kLP1_1Id, ProductType.NonConsumable, new IDs
        {
            {kLP_1_1AppleId, AppleAppStore.Name},
            {kLP_1_1PlayStore, GooglePlay.Name}
        });

        builder.AddProduct(kLP1_2Id, ProductType.NonConsumable, new IDs
        {
            {kLP_1_2AppleId, AppleAppStore.Name},
            {kLP_1_2PlayStore, GooglePlay.Name}
        });

        builder.AddProduct(kLP1_3Id, ProductType.NonConsumable, new IDs
        {
            {kLP_1_3AppleId, AppleAppStore.Name},
            {kLP_1_3PlayStore, GooglePlay.Name}
        });
      

        // Initialization is asynchronous; the outcome arrives in OnInitialized or
        // OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }


    private bool IsInitialized()
    {
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }
   
    public void BuyAdFree()
    {
        BuyProductID(kAdfreeId);
    }

    public void BuyLevelPack(string worldname, int num)
    {
        // The id is built from world and pack number, e.g. world_22_2 and 2 give world_22_2_2,
        // which matches kLP1_2Id.
        BuyProductID(worldname + "_" + num);
    }

    public bool HasAdfree()
    {
        // Returns false until initialization completes, because receipts cannot be read before
        // then.
        if ((m_StoreController != null) && (m_StoreExtensionProvider != null))
            return m_StoreController.products.WithID(kAdfreeId).hasReceipt;
        else
            return false;
    }

    void BuyProductID(string productId)
    {

        // Failures are only logged and callers get no result; a purchase that does start ends
        // later in ProcessPurchase or OnPurchaseFailed.
        try
        {
            if (IsInitialized())
            {
                Product product = m_StoreController.products.WithID(productId);
                if (product != null && product.availableToPurchase)
                {
                    Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                    m_StoreController.InitiatePurchase(product);

                }
                else
                {
                    Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
                }
            }
            else
            {
                Debug.Log("BuyProductID FAIL. Not initialized.");
            }
        }
        catch (Exception e)
        {
            Debug.Log("BuyProductID: FAIL. Exception during purchase. " + e);
        }
    }

    public void RestorePurchases()
    {
        if (!IsInitialized())
        {
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        // Restoring is tried only on iOS and macOS players; on other platforms it only logs.
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            Debug.Log("RestorePurchases started ...");

            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
          
            // The callback only logs the result; restored items reach the game through
            // ProcessPurchase.
            apple.RestoreTransactions((result) => {
               
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
        else
        {
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }


    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("OnInitialized: PASS");

        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;

        // Receipts are checked on every initialization, so an earlier ad-free purchase fires
        // onRemoveAds again, reaching only listeners attached by then.
        if (m_StoreController.products.WithID(kAdfreeId).hasReceipt)
        {
            if (onRemoveAds != null)
                onRemoveAds();
        }

        // Owning any one of the three packs unlocks the world, and the flag is reset to 0
        // otherwise, so after each initialization it matches the store receipts.
        if (m_StoreController.products.WithID(kLP1_1Id).hasReceipt ||
            m_StoreController.products.WithID(kLP1_2Id).hasReceipt ||
            m_StoreController.products.WithID(kLP1_3Id).hasReceipt)
        {
            PlayerPrefs.SetInt("world_22_2_BOUGHT", 1);
        }
        else
        {
            PlayerPrefs.SetInt("world_22_2_BOUGHT", 0);
        }

        PlayerPrefs.Save();
    }

    public void FillPrices(string worldname, UnityEngine.UI.Text levelPack1_1_price, UnityEngine.UI.Text levelPack1_2_price, UnityEngine.UI.Text levelPack1_3_price)
    {
        Debug.Log("Filling prices for " + worldname);

        // Each id is the world name plus _1, _2 or _3; a null text is skipped.
        if (m_StoreController != null)
        {
            if (levelPack1_1_price != null)
                levelPack1_1_price.text = m_StoreController.products.WithID(worldname + "_1").metadata.localizedPriceString;

            if (levelPack1_2_price != null)
                levelPack1_2_price.text = m_StoreController.products.WithID(worldname + "_2").metadata.localizedPriceString;

            if (levelPack1_3_price != null)
                levelPack1_3_price.text = m_StoreController.products.WithID(worldname + "_3").metadata.localizedPriceString;
        }
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }


    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {

        // Ids are compared ordinally, so case must match exactly.
        if (String.Equals(args.purchasedProduct.definition.id, kAdfreeId, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            if (onRemoveAds != null)
                onRemoveAds();
        }

        if (String.Equals(args.purchasedProduct.definition.id, kLP1_1Id, StringComparison.Ordinal) ||
            String.Equals(args.purchasedProduct.definition.id, kLP1_2Id, StringComparison.Ordinal) ||
            String.Equals(args.purchasedProduct.definition.id, kLP1_3Id, StringComparison.Ordinal))
        {

            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

            // Any of the three packs sets the same flag and reports the world name without its
            // pack suffix.
            PlayerPrefs.SetInt("world_22_2_BOUGHT", 1);
            PlayerPrefs.Save();

            if (onLevelPackBought != null)
                onLevelPackBought("world_22_2");
        }
        else
        {
            Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
        }

        // Complete tells Unity IAP the purchase is fully handled, so it is not delivered again.
        return PurchaseProcessingResult.Complete;
    }
  
    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {

        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
    }


    void OnDestroy()
    {
        // With the controller cleared, IsInitialized returns false, so the next instance's Start
        // initializes purchasing again.
        m_StoreController = null;
    }
}
