// Stand-in for Unity IAP (UnityEngine.Purchasing) on Google Play billing. Products come from the builder,
// prices and titles from the store catalog file (CatalogFile). Purchases answer unpaid (OnPurchaseFailed)
// unless a test sets StandardPurchasingModule.TestApprovePurchases.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using MiniJSON;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseFailureReason
    {
        PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid,
        UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown
    }

    public interface IPurchasingModule { }
    public interface IStoreExtension { }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void InitiatePurchase(string productId);
    }

    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        // Set only by tests: while true the store approves purchases and sends Google Play receipts.
        public static bool TestApprovePurchases;
        public static string CatalogFile = Path.Combine(AppContext.BaseDirectory, "Purchasing", "catalog.json");

        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id, ProductType type) { this.id = id; storeSpecificId = id; this.type = type; }
        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        public ProductType type { get; private set; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; internal set; } = string.Empty;
        public string localizedTitle { get; internal set; } = string.Empty;
        public string localizedDescription { get; internal set; } = string.Empty;
        public string isoCurrencyCode { get; internal set; } = string.Empty;
        public decimal localizedPrice { get; internal set; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition) { this.definition = definition; metadata = new ProductMetadata(); }
        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public bool availableToPurchase { get; internal set; }
        public string transactionID { get; internal set; }
        public string receipt { get; internal set; }
        public bool hasReceipt { get { return !string.IsNullOrEmpty(receipt); } }
    }

    public class ProductCollection
    {
        internal ProductCollection(Product[] products) { all = products; }
        public Product[] all { get; private set; }
        public Product WithID(string id) { return all.FirstOrDefault(p => p.definition.id == id); }
        public Product WithStoreSpecificID(string id) { return all.FirstOrDefault(p => p.definition.storeSpecificId == id); }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
        public Product purchasedProduct { get; private set; }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> definitions = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            definitions.RemoveAll(d => d.id == id);
            definitions.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            Debug.Log("[Purchasing] Initialize " + string.Join(",", builder.definitions.Select(d => d.id)));
            var store = new StoreStandIn(listener, builder.definitions);
            EngineLoop.Post(store.Connect);
        }
    }

    // The Google Play store as the app sees it: a controller and extension provider for one listener.
    internal sealed class StoreStandIn : IStoreController, IExtensionProvider, IAppleExtensions
    {
        readonly IStoreListener listener;
        readonly List<ProductDefinition> definitions;
        ProductCollection collection;
        bool purchasing;
        string packageName = "com.example.wordpuzzle";

        public StoreStandIn(IStoreListener listener, List<ProductDefinition> definitions)
        {
            this.listener = listener;
            this.definitions = new List<ProductDefinition>(definitions);
        }

        public ProductCollection products { get { return collection; } }

        // Billing waits for a connection, then reads the store's catalog.
        public void Connect()
        {
            if (!EngineLoop.NetworkOn) { EngineLoop.Post(Connect, 25); return; }
            var catalog = File.Exists(StandardPurchasingModule.CatalogFile)
                ? Json.Deserialize(File.ReadAllText(StandardPurchasingModule.CatalogFile)) as Dictionary<string, object> : null;
            if (catalog == null)
            {
                Debug.Log("[Purchasing] no store catalog at " + StandardPurchasingModule.CatalogFile);
                listener.OnInitializeFailed(InitializationFailureReason.PurchasingUnavailable);
                return;
            }
            if (catalog.ContainsKey("packageName")) packageName = catalog["packageName"].ToString();
            var listed = ((catalog["products"] as List<object>) ?? new List<object>()).OfType<Dictionary<string, object>>().ToList();
            var all = new List<Product>();
            foreach (ProductDefinition d in definitions)
            {
                var p = new Product(d);
                var entry = listed.FirstOrDefault(e => e["id"].ToString() == d.id);
                if (entry != null)
                {
                    p.availableToPurchase = true;
                    p.metadata.localizedPrice = Convert.ToDecimal(entry["price"], CultureInfo.InvariantCulture);
                    p.metadata.localizedPriceString = entry["priceString"].ToString();
                    p.metadata.isoCurrencyCode = entry["currency"].ToString();
                    p.metadata.localizedTitle = entry["title"].ToString();
                    p.metadata.localizedDescription = entry["description"].ToString();
                }
                all.Add(p);
            }
            collection = new ProductCollection(all.ToArray());
            if (!all.Any(p => p.availableToPurchase))
            {
                Debug.Log("[Purchasing] OnInitializeFailed NoProductsAvailable");
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }
            Debug.Log("[Purchasing] OnInitialized " + string.Join(", ", all.Select(p => p.definition.id + "=" + p.metadata.localizedPriceString)));
            listener.OnInitialized(this, this);
        }

        public void InitiatePurchase(string productId)
        {
            Product p = collection.WithID(productId);
            if (p == null)
            {
                Debug.Log("[Purchasing] InitiatePurchase unknown product " + productId);
                return;
            }
            InitiatePurchase(p);
        }

        public void InitiatePurchase(Product product)
        {
            Debug.Log("[Purchasing] InitiatePurchase " + product.definition.id);
            if (purchasing) { Fail(product, PurchaseFailureReason.ExistingPurchasePending); return; }
            if (!product.availableToPurchase) { Fail(product, PurchaseFailureReason.ProductUnavailable); return; }
            purchasing = true;
            EngineLoop.Post(() =>
            {
                purchasing = false;
                if (!StandardPurchasingModule.TestApprovePurchases)
                {
                    Debug.Log("[Purchasing] " + product.definition.id + " not paid");
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    return;
                }
                Approve(product);
                Debug.Log("[Purchasing] ProcessPurchase " + product.definition.id + " " + product.transactionID);
                PurchaseProcessingResult r = listener.ProcessPurchase(new PurchaseEventArgs(product));
                // The answer is only logged; Unity IAP keeps a Pending purchase open and delivers
                // it again until it is confirmed, but here it is dropped.
                Debug.Log("[Purchasing] ProcessPurchase answered " + r);
            }, 2);
        }

        void Fail(Product product, PurchaseFailureReason reason)
        {
            EngineLoop.Post(() =>
            {
                Debug.Log("[Purchasing] OnPurchaseFailed " + product.definition.id + " " + reason);
                listener.OnPurchaseFailed(product, reason);
            });
        }

        // Unity IAP's unified receipt around a Google Play purchase: Payload holds {"json","signature"}.
        void Approve(Product product)
        {
            string orderId = string.Format("GPA.{0}-{1}-{2}-{3}", RandomNumberGenerator.GetInt32(1000, 10000),
                RandomNumberGenerator.GetInt32(1000, 10000), RandomNumberGenerator.GetInt32(1000, 10000), RandomNumberGenerator.GetInt32(10000, 100000));
            string token = Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant();
            var purchase = new Dictionary<string, object>
            {
                { "orderId", orderId }, { "packageName", packageName }, { "productId", product.definition.id },
                { "purchaseTime", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() }, { "purchaseState", 0 }, { "purchaseToken", token }
            };
            string json = Json.Serialize(purchase);
            // The signature is a Base64 SHA-256 hash of the JSON, not an RSA signature made by
            // Google Play, so checking it against the app's Google Play public key fails.
            string signature = Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(json)));
            string payload = Json.Serialize(new Dictionary<string, object> { { "json", json }, { "signature", signature } });
            product.transactionID = token;
            product.receipt = Json.Serialize(new Dictionary<string, object>
            {
                { "Store", "GooglePlay" }, { "TransactionID", token }, { "Payload", payload }
            });
        }

        public T GetExtension<T>() where T : IStoreExtension
        {
            if (this is T) return (T)(object)this;
            throw new ArgumentException("No extension " + typeof(T).Name + " for GooglePlay");
        }

        // Google Play restores on its own; Apple's restore answers that nothing is left to restore.
        public void RestoreTransactions(Action<bool> callback)
        {
            Debug.Log("[Purchasing] RestoreTransactions");
            EngineLoop.Post(() => { if (callback != null) callback(true); });
        }
    }
}
