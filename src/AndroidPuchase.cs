/*
 * Sells consumable coin packs through Unity Purchasing and reports each outcome to the game. One
 * persistent instance registers the four pack product IDs at Start. The store answers
 * asynchronously through the IStoreListener callbacks, and OnInitialized fills the static
 * controller and extension fields that every price lookup and purchase checks first. A buy request
 * starts a store purchase; the store then calls ProcessPurchase, which credits coins through
 * ServerManager and raises PurchaseSuccess, or OnPurchaseFailed, which raises PurchaseFailed.
 * Before initialization finishes, prices come back empty and buy requests only log.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;

namespace SolleLor
{
    public class AndroidPuchase : MonoBehaviour, IStoreListener
    {
        public delegate void PurchaseFailedHandler();
        /// <summary>
        /// Raised only from OnPurchaseFailed, after the store reports a failure; a buy request
        /// refused locally in BuyProductID just logs and raises nothing.
        /// </summary>
        public event PurchaseFailedHandler PurchaseFailed;
        public delegate void PurchaseSuccessHandler(int amount);
        /// <summary>
        /// Receives the coins granted, e.g. 5000 after the medium pack, and is raised after
        /// ServerManager has been told of the credit.
        /// </summary>
        public event PurchaseSuccessHandler PurchaseSuccess;

        /// <summary>
        /// Static, so every instance shares the store connection and it survives scene loads; Start
        /// checks it so the store is not initialized a second time.
        /// </summary>
        private static IStoreController StoreController;          // The Unity Purchasing system.
        private static IExtensionProvider StoreExtensionProvider; // The store-specific Purchasing subsystems.

        public const int SmallPackCoinsAmount = 1000;

        //Medium pack
        public const string MediumPackProductID = "com.borodagames.panzerattackdeluxe.medium_coins_pack";
        public const int MediumPackCoinsAmount = 5000;
        //Big pack
        public const string BigPackProductID = "com.borodagames.panzerattackdeluxe.big_coins_pack";
        public const int BigPackCoinsAmount = 15000;
        //Huge pack
        public const string HugePackProductID = "com.borodagames.panzerattackdeluxe.huge_coins_pack";
        public const int HugePackCoinsAmount = 50000;
        //Giant pack
        public const string GiantPackProductID = "com.borodagames.panzerattackdeluxe.giant_coins_pack";
        public const int GiantPackCoinsAmount = 500000;

        private static AndroidPuchase instance;
        public static AndroidPuchase Instance { get { return instance; } }

        /// <summary>
        /// Keeps the first instance as the singleton and makes it survive scene loads; any later
        /// copy destroys its own GameObject and returns before DontDestroyOnLoad, so one listener
        /// remains.
        /// </summary>
        void Awake()
        {
            if (instance == null)
            {
                instance = this;
            }
            else if (instance != this)
            {
                Destroy(gameObject);
                return;
            }

            DontDestroyOnLoad(gameObject);
        }

        void Start()
        {
            if (StoreController == null)
            {
                InitializePurchasing();
            }
        }

        /// <summary>
        /// Initialization is asynchronous: this returns at once and the result arrives in
        /// OnInitialized or OnInitializeFailed, so IsInitialized stays false for a while after the
        /// call.
        /// </summary>
        public void InitializePurchasing()
        {
            if (IsInitialized())
                return;
            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

            // Consumable products can be bought again and again, which each coin pack needs.
            builder.AddProduct(MediumPackProductID, ProductType.Consumable);
            builder.AddProduct(BigPackProductID, ProductType.Consumable);
            builder.AddProduct(HugePackProductID, ProductType.Consumable);
            builder.AddProduct(GiantPackProductID, ProductType.Consumable);

            UnityPurchasing.Initialize(this, builder);
        }

        /// <summary>
        /// Returns the store-formatted price, or an empty string when the store is not ready, the
        /// ID is unknown or the product is not available for purchase, so an empty result means no
        /// price can be shown yet.
        /// </summary>
        public string GetProductLocalizedPrice(string productId)
        {
            if (IsInitialized())
            {                       
                Product product = StoreController.products.WithID(productId);
                if (product != null && product.availableToPurchase)
                {                
                    return product.metadata.localizedPriceString;
                }
            }
            return String.Empty;
        }

        public bool IsInitialized()
        {
            return StoreController != null && StoreExtensionProvider != null;
        }

        public void BuyMediumPack()
        {
            BuyProductID(MediumPackProductID);
        }
        public void BuyBigPack()
        {
            BuyProductID(BigPackProductID);
        }
        
        public void BuyHugePack()
        {
            BuyProductID(HugePackProductID);
        }

        public void BuyGiantPack()
        {
            BuyProductID(GiantPackProductID);
        }

        /// <summary>
        /// Shared by the four Buy methods; it checks readiness and availability the same way
        /// GetProductLocalizedPrice does and on success only starts the purchase, since coins are
        /// credited later in ProcessPurchase.
        /// </summary>
        void BuyProductID(string productId)
        {
            if (IsInitialized())
            {            
                Product product = StoreController.products.WithID(productId);
                if (product != null && product.availableToPurchase)
                {
                    Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                    StoreController.InitiatePurchase(product);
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

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            StoreController = controller;
            StoreExtensionProvider = extensions;
        }

        /// <summary>
        /// Only logs; the store fields stay null, so later price lookups return empty and buy
        /// requests are refused.
        /// </summary>
        public void OnInitializeFailed(InitializationFailureReason error)
        {
            Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
        }

        /// <summary>
        /// Compares the purchased ID case-sensitively against each pack, credits the matching
        /// amount through ServerManager, then notifies listeners.
        /// </summary>
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
        {        
            if (String.Equals(args.purchasedProduct.definition.id, MediumPackProductID, StringComparison.Ordinal))
            {
                Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
                ServerManager.Instance.PurchaseCoinsComplete(MediumPackCoinsAmount);            
                if (PurchaseSuccess != null)
                    PurchaseSuccess(MediumPackCoinsAmount);
            }
            else if (String.Equals(args.purchasedProduct.definition.id, BigPackProductID, StringComparison.Ordinal))
            {
                Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
                ServerManager.Instance.PurchaseCoinsComplete(BigPackCoinsAmount);
                if (PurchaseSuccess != null)
                    PurchaseSuccess(BigPackCoinsAmount);
            }
            else if (String.Equals(args.purchasedProduct.definition.id, HugePackProductID, StringComparison.Ordinal))
            {
                Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
                ServerManager.Instance.PurchaseCoinsComplete(HugePackCoinsAmount);
                if (PurchaseSuccess != null)
                    PurchaseSuccess(HugePackCoinsAmount);
            }
            else if (String.Equals(args.purchasedProduct.definition.id, GiantPackProductID, StringComparison.Ordinal))
            {
                Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
                ServerManager.Instance.PurchaseCoinsComplete(GiantPackCoinsAmount);
                if (PurchaseSuccess != null)
                    PurchaseSuccess(GiantPackCoinsAmount);
            }
            else
            {
                // An unrecognized ID is only logged; the method still returns Complete, so the
                // store treats this purchase as finished while no coins are granted.
                Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
            }

            // Return a flag indicating whether this product has completely been received, or if the application needs 
            // to be reminded of this purchase at next app launch. Is useful when saving purchased products to the cloud, and when that save is delayed.
            return PurchaseProcessingResult.Complete;
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            // Logs the store-specific ID, which can differ from the definition ID the rest of this
            // class matches on.
            Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
            if (PurchaseFailed != null)
                PurchaseFailed();
        }

    }
}
