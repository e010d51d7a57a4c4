using UnityEngine;
using UnityEngine.Purchasing;
using System.Linq;

/// <summary>
/// Store controller references are static, so every instance shares one initialized purchasing
/// system across scene reloads.
/// </summary>
public class IAPController : MonoBehaviour, IStoreListener
{
    private static IStoreController m_StoreController;          // Reference to the Purchasing system.
    private static IExtensionProvider m_StoreExtensionProvider; // Reference to store-specific Purchasing subsystems.
    /// <summary>
    /// Registers skin001 through skin009 as non-consumable products.
    /// </summary>
    private int skinCount = 9;

    /// <summary>
    /// The controller passed in is null until OnInitialized has run.
    /// </summary>
    public void UseStoreController(System.Action<IStoreController> action)
    {
        action(m_StoreController);
    }

  

    public static IAPController Instance { get; set; }
    private void Awake()
    {
        // The most recent Awake wins when several instances exist.
        Instance = this;
    }

    private void Start()
    {
        // A controller left by an earlier instance skips a second initialization.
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

        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        builder.AddProduct(PRODUCT_COINS_10, ProductType.Consumable);
        builder.AddProduct(PRODUCT_REMOVE_ADS, ProductType.NonConsumable);

        for (int i = 0; i < skinCount; i++)
        {
            // i = 0 gives "skin001", i = 8 gives "skin009".
            builder.AddProduct(string.Format("skin{0}", (i + 1).ToString("000")), ProductType.NonConsumable);
        }

        // Runs once, with i = 1, so only "tour02" is registered.
        for (int i = 1; i < 2; i++)
        {
            builder.AddProduct(string.Format("tour{0}", (i + 1).ToString("00")), ProductType.NonConsumable);
        }

        // Asynchronous; the result arrives later through OnInitialized or OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }


    private bool IsInitialized()
    {
        // Both references are assigned together in OnInitialized.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }



    /// <summary>
    /// ProcessPurchase compares purchased ids against these fields, so they must equal the ids
    /// registered in InitializePurchasing.
    /// </summary>
    public static string PRODUCT_COINS_10 = "10coins";
    public static string PRODUCT_REMOVE_ADS = "removetheads";

    public void BuyCoins10()
    {
        BuyProductID(PRODUCT_COINS_10);
    }

    public void BuyRemoveAds()
    {
        BuyProductID(PRODUCT_REMOVE_ADS);
    }

    public void BuySkin(string iapId)
    {
        BuyProductID(iapId);
    }

    /// <summary>
    /// tourId is zero-based: 1 gives "tour02", and ProcessPurchase subtracts 1 to get the index
    /// back.
    /// </summary>
    public void BuyTourUnlock(int tourId)
    {
        var productId = string.Format("tour{0}", (tourId + 1).ToString("00"));
        BuyProductID(productId);
    }

    /// <summary>
    /// Does nothing, with no callback, when purchasing is not initialized, the id is unknown or the
    /// product is unavailable.
    /// </summary>
    private void BuyProductID(string productId)
    {
        // If Purchasing has been initialized ...
        if (IsInitialized())
        {
            // ... look up the Product reference with the general product identifier and the Purchasing 
            // system's products collection.
            Product product = m_StoreController.products.WithID(productId);

            // If the look up found a product for this device's store and that product is ready to be sold ... 
            if (product != null && product.availableToPurchase)
            {
                // ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed asynchronously.
                m_StoreController.InitiatePurchase(product);
            }
        }
    }

    public void RestorePurchases()
    {             
        if (!IsInitialized())
        {
            return;
        }

        // Restoring applies only to iOS and macOS players; on other platforms no message is shown.
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            IAppleExtensions apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            int success = 0;
            int fail = 0;
            apple.RestoreTransactions((bool result) => {

                if (result)
                {
                    success++;
                }
                else
                {
                    fail++;
                }
            });


            if (success > 0 && fail == 0)
            {
                MCGIAPUtility.PurchasesRestored.Value = true;
                QUARENEXBaseMonoBehaviour<StartGameController>.Instance.ShowPurchaseRestoreSuccess("In App Purchases have been successfully restored!");

            }
            else if (success > 0 && fail > 0)
            {
                MCGIAPUtility.PurchasesRestored.Value = true;
                QUARENEXBaseMonoBehaviour<StartGameController>.Instance.ShowPurchaseRestoreSuccess(string.Format("{0} out of {1} In App Purchases were successfully restored.",success,success+fail));

            }

            if (success == 0 && fail == 0)
            {
                MCGIAPUtility.PurchasesRestored.Value = true;
                QUARENEXBaseMonoBehaviour<StartGameController>.Instance.ShowPurchaseRestoreSuccess("In App Purchases have been successfully restored!");

            }
            else
            {
                QUARENEXBaseMonoBehaviour<StartGameController>.Instance.ShowPurchaseRestoreError("In App Purchases attempt to restore has failed. Please try again.");

            }

        }
    }

    /// <summary>
    /// After this, IsInitialized is true and buying and restoring are enabled.
    /// </summary>
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Purchasing has succeeded initializing. Collect our Purchasing references.
        Debug.Log("OnInitialized: PASS");

        // Overall Purchasing system, configured with products for this application.
        m_StoreController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        m_StoreExtensionProvider = extensions;
    }


    /// <summary>
    /// References stay null, so purchases and restores do nothing until InitializePurchasing
    /// succeeds on a later call.
    /// </summary>
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }


    /// <summary>
    /// Every path returns Complete, including unknown ids and unparsable tour suffixes, so the
    /// store does not deliver the purchase again.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {

        // Ordinal comparison: ids must match exactly, including case.
        if (string.Equals(args.purchasedProduct.definition.id, PRODUCT_COINS_10, System.StringComparison.Ordinal))
        {
            // coins 10
            GameSettings.preferences.coins += 10;
            // Saving right after each grant keeps it even if the app closes before the next save.
            GameSettings.preferences.Save();
            Debug.Log("10 COINS");
        }
        else if (string.Equals(args.purchasedProduct.definition.id, PRODUCT_REMOVE_ADS, System.StringComparison.Ordinal))
        {
            // no ads
            GameSettings.preferences.showAds = 1;
            GameSettings.preferences.Save();
            Debug.Log("NO ADS");
        }
        else if (args.purchasedProduct.definition.id.StartsWith("skin"))
        {
            // skin
            var skins = GameSettings.preferences.skins;
            skins.Add(args.purchasedProduct.definition.id);
            // Distinct keeps the list free of duplicates when the same skin is delivered again,
            // such as on restore.
            GameSettings.preferences.skins = skins.Distinct().ToList();
            GameSettings.preferences.Save();
            Debug.Log(string.Format("SKIN: {0}, Purchased", args.purchasedProduct.definition.id));
        }
        else if (args.purchasedProduct.definition.id.StartsWith("tour"))
        {
            // tour
            int res = 0;
            int tourId = 0;
            // "tour02" leaves "02", which parses to 2 and gives tourId 1; an unparsable suffix
            // unlocks nothing.
            if (int.TryParse(args.purchasedProduct.definition.id.Substring("tour".Length), out res))
            {
                tourId = res - 1;
                MCGIAPUtility.UnlockTour(tourId);
                Debug.Log(string.Format("SKIN: {0}, Purchased", args.purchasedProduct.definition.id));
            }

        }

        // Return a flag indicating whether this product has completely been received, or if the application needs 
        // to be reminded of this purchase at next app launch. Use PurchaseProcessingResult.Pending when still 
        // saving purchased products to the cloud, and when that save is delayed. 
        return PurchaseProcessingResult.Complete;
    }

    /// <summary>
    /// Only logs; no message reaches the player.
    /// </summary>
    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
        // this reason with the user to guide their troubleshooting actions.
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
    }
}
