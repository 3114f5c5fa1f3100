// Stand-in for Unity IAP's store (UnityEngine.Purchasing: UnityPurchasing, StandardPurchasingModule, ConfigurationBuilder, IStoreListener, IStoreController, IExtensionProvider and the store extensions): ready at once with the builder's products, knows no prices, answers every purchase unpaid unless a test sets UnityPurchasing.testAnswersPaid.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine.Purchasing
{
    public enum AppStore { GooglePlay, AppleAppStore }

    public enum FakeStoreUIMode { StandardUser }

    public enum InitializationFailureReason { PurchasingUnavailable }

    public enum PurchaseProcessingResult { Complete }

    public enum PurchaseFailureReason { PurchasingUnavailable, ProductUnavailable, PaymentDeclined }

    public class GooglePlay { public const string Name = "GooglePlay"; }

    public class AppleAppStore { public const string Name = "AppleAppStore"; }

    public class AmazonApps { public const string Name = "AmazonAppStore"; }

    public class MacAppStore { public const string Name = "MacAppStore"; }

    public class StandardPurchasingModule
    {
        static StandardPurchasingModule instance;

        StandardPurchasingModule() { }

        public static StandardPurchasingModule Instance() => instance ??= new StandardPurchasingModule();

        // The game's Android store.
        public AppStore appStore => AppStore.GooglePlay;

        public FakeStoreUIMode useFakeStoreUIMode { get; set; }
    }

    public class ConfigurationBuilder
    {
        ConfigurationBuilder() { }

        /// <summary>
        /// The module argument is ignored here; Unity's builder takes its store configuration from
        /// the module it is given.
        /// </summary>
        public static ConfigurationBuilder Instance(StandardPurchasingModule module) => new ConfigurationBuilder();

        public HashSet<ProductDefinition> products { get; } = new HashSet<ProductDefinition>();

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void ConfirmPendingPurchase(Product product);
    }

    public interface IStoreExtension { }

    public interface IAppleExtensions : IStoreExtension { }

    public interface IGooglePlayStoreExtensions : IStoreExtension
    {
        Dictionary<string, string> GetProductJSONDictionary();
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public static class UnityPurchasing
    {
        // Test switch, set by no src or host code: unset, every purchase is answered unpaid (PaymentDeclined);
        // set, the store answers paid: the product gets a Google Play receipt (no signature) and ProcessPurchase runs.
        public static bool testAnswersPaid;

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new Store(listener, builder.products);
            // The listener hears OnInitialized before Initialize returns and never hears
            // OnInitializeFailed; in Unity IAP, initialization completes asynchronously and can
            // fail.
            listener.OnInitialized(store, store);
        }

        sealed class Store : IStoreController, IExtensionProvider, IAppleExtensions, IGooglePlayStoreExtensions
        {
            readonly IStoreListener listener;
            int transactions;

            public Store(IStoreListener listener, IEnumerable<ProductDefinition> definitions)
            {
                this.listener = listener;
                products = new ProductCollection(definitions.Select(d => new Product(d, new ProductMetadata())).ToArray());
            }

            public ProductCollection products { get; }

            public void InitiatePurchase(Product product)
            {
                if (product == null)
                {
                    Debug.LogWarning("Trying to purchase null Product");
                    return;
                }
                if (products.WithID(product.definition.id) == null)
                {
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
                    return;
                }
                if (!testAnswersPaid)
                {
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    return;
                }
                string transactionID = "GPA.0000-" + ++transactions;
                product.Hold(GooglePlayReceipt(product, transactionID), transactionID);
                // The ProcessPurchase result is ignored, so every paid purchase counts as finished
                // at once.
                listener.ProcessPurchase(new PurchaseEventArgs(product));
            }

            /// <summary>
            /// This does nothing here, whereas Unity IAP uses it to finish a pending transaction
            /// with the store.
            /// </summary>
            public void ConfirmPendingPurchase(Product product) { }

            public T GetExtension<T>() where T : IStoreExtension => this is T extension ? extension : default;

            // The store holds no product details.
            public Dictionary<string, string> GetProductJSONDictionary() => new Dictionary<string, string>();

            static string GooglePlayReceipt(Product product, string transactionID)
            {
                var developerPayload = new JObject { ["developerPayload"] = "", ["is_free_trial"] = false, ["has_introductory_price_trial"] = false };
                var purchase = new JObject
                {
                    ["orderId"] = transactionID,
                    ["packageName"] = Application.identifier,
                    ["productId"] = product.definition.storeSpecificId,
                    ["purchaseTime"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
                    ["purchaseState"] = 0,
                    ["developerPayload"] = developerPayload.ToString(Formatting.None),
                    ["purchaseToken"] = transactionID,
                    ["autoRenewing"] = product.definition.type == ProductType.Subscription
                };
                var payload = new JObject { ["json"] = purchase.ToString(Formatting.None), ["signature"] = "" };
                return new JObject { ["Store"] = GooglePlay.Name, ["TransactionID"] = transactionID, ["Payload"] = payload.ToString(Formatting.None) }.ToString(Formatting.None);
            }
        }
    }
}
