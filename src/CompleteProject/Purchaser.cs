using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using System;

namespace CompleteProject
{
    /// <summary>
    /// Unity IAP listener for the hint packs; all store state is static, so every instance shares
    /// one controller and one product list.
    /// </summary>
    public class Purchaser : MonoBehaviour, IStoreListener
    {
        private static IStoreController m_StoreController;          // The Unity Purchasing system.
        private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.

        /// <summary>
        /// Filled from User.products in the same order, so a hint-pack index means the same product
        /// here and in the store window.
        /// </summary>
        private static string[] kProductIDConsumables;

        /// <summary>
        /// Calling this again once both store references are set does nothing; before that, each
        /// call rebuilds the product list and starts another initialization.
        /// </summary>
        public void InitializePurchasing()
        {
            if (IsInitialized())
            {
                return;
            }

            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

            // Add each consumable product to sell by way of its identifier.
            kProductIDConsumables = new string[User.products.Count];
            // Every product is registered as consumable, so it can be bought repeatedly and is
            // never restored as owned.
            for (int i = 0; i < User.products.Count; i++)
            {
                kProductIDConsumables[i] = User.products[i].name;
                builder.AddProduct(kProductIDConsumables[i], ProductType.Consumable);
            }

            // Kick off the remainder of the set-up with an asynchrounous call, passing the configuration 
            // and this class' instance. Expect a response either in OnInitialized or OnInitializeFailed.
            UnityPurchasing.Initialize(this, builder);
        }


        private bool IsInitialized()
        {
            // Only say we are initialized if both the Purchasing references are set.
            return m_StoreController != null && m_StoreExtensionProvider != null;
        }


        /// <summary>
        /// productIndex must be within User.products as it stood when InitializePurchasing ran; the
        /// array is null until that method has been called.
        /// </summary>
        public void BuyHints(int productIndex)
        {
            BuyProductID(kProductIDConsumables[productIndex]);
        }

        void BuyProductID(string productId)
        {
            // If Purchasing has been initialized ...
            if (IsInitialized())
            {
                // ... look up the Product reference with the general product identifier and the Purchasing 
                // system's products collection.
                Product product = m_StoreController.products.WithID(productId);

                // The checkout analytics event is logged whenever the product exists, even if it
                // is not available to purchase and no purchase is started.
                if (product != null)
                {
                    AnalyticExtension.LogStartCheckout(product.metadata.localizedPrice, product.metadata.isoCurrencyCode);
                }
                // If the look up found a product for this device's store and that product is ready to be sold ... 
                if (product != null && product.availableToPurchase)
                {
                    Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                    // ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed 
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
                // ... report the fact Purchasing has not succeeded initializing yet. Consider waiting longer or 
                // retrying initiailization.
                Debug.Log("BuyProductID FAIL. Not initialized.");
            }
        }


        // Restore purchases previously made by this customer. Some platforms automatically restore purchases, like Google. 
        // Apple currently requires explicit purchase restoration for IAP, conditionally displaying a password prompt.
        public void RestorePurchases()
        {
            // If Purchasing has not yet been set up ...
            if (!IsInitialized())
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


        //  
        // --- IStoreListener
        //

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            // Purchasing has succeeded initializing. Collect our Purchasing references.
            Debug.Log("OnInitialized: PASS");

            // Overall Purchasing system, configured with products for this application.
            m_StoreController = controller;
            // Store specific subsystem, for accessing device-specific store features.
            m_StoreExtensionProvider = extensions;

            // Prices are read in the controller's product order, and the store window receives
            // them by position.
            string[] priceList = new string[m_StoreController.products.all.Length];
            for (int i = 0; i < m_StoreController.products.all.Length; i++)
            {
                priceList[i] = m_StoreController.products.all[i].metadata.localizedPriceString;
            }

            // The store window receives prices only after initialization succeeds; on failure its
            // IAP panel is never hidden here.
            StoreWindow.instance.GetPriceList(priceList);

            StoreWindow.instance.IAPPanel.SetActive(false);
        }


        public void OnInitializeFailed(InitializationFailureReason error)
        {
            // Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
            Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
        }


        /// <summary>
        /// The receipt is sent to the server and the purchase is marked Complete right away, so the
        /// store will not redeliver it even if the post fails.
        /// </summary>
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
        {
            BestHTTPScript.productID = args.purchasedProduct.definition.id;
            BestHTTPScript.localizedPrice = args.purchasedProduct.metadata.localizedPrice;
            BestHTTPScript.isoCurrencyCode = args.purchasedProduct.metadata.isoCurrencyCode;
            BestHTTPScript.transactionID = args.purchasedProduct.transactionID;
            BestHTTPScript.localizedTitle = args.purchasedProduct.metadata.localizedTitle;
            BestHTTPScript.receipt = args.purchasedProduct.receipt;

            // The receipt is inserted without quotes, so it must already be valid JSON. The price
            // is the currency code joined directly to the amount, e.g. "USD" + 0.99 gives
            // "USD0.99".
            BestHTTPScript.PostRequestOrder("{\"receipt\": " + args.purchasedProduct.receipt + ",\"price\": \"" + args.purchasedProduct.metadata.isoCurrencyCode + args.purchasedProduct.metadata.localizedPrice.ToString() + "\"}");


            Debug.Log("{\"price\": \"" + args.purchasedProduct.metadata.localizedPriceString + "\"}");
            return PurchaseProcessingResult.Complete;
        }


        /// <summary>
        /// Purchase failure only logs and removes the loading screen; no hints or coins change.
        /// </summary>
        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
            GameManager.instance.HideLoadingScreen();
        }
    }
}
