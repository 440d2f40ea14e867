// Stand-in for Unity IAP (UnityEngine.Purchasing): a store that answers unpaid. Initialize reports
// the configured products without receipts, every purchase is declined, restore finds nothing.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : class;
    }

    public interface IAppleExtensions
    {
        void RegisterPurchaseDeferredListener(Action<Product> callback);
        Dictionary<string, string> GetIntroductoryPriceDictionary();
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IGooglePlayConfiguration
    {
        void SetPublicKey(string key);
    }

    public class StandardPurchasingModule
    {
        static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

        public static StandardPurchasingModule Instance()
        {
            return instance;
        }
    }

    public class ConfigurationBuilder
    {
        class GooglePlayConfiguration : IGooglePlayConfiguration
        {
            public string publicKey;
            public void SetPublicKey(string key) { publicKey = key; }
        }

        readonly GooglePlayConfiguration googlePlay = new GooglePlayConfiguration();
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        public T Configure<T>()
        {
            return (T)(object)googlePlay;
        }

        public void AddProduct(string id, ProductType type)
        {
            products.Add(new ProductDefinition(id, type));
        }
    }

    public static class UnityPurchasing
    {
        // The one price the stand-in store shows for every product.
        const string PriceString = "¥240";

        static IStoreListener listener;
        static StoreController controller;

        public static void Initialize(IStoreListener storeListener, ConfigurationBuilder builder)
        {
            var products = builder.products.Select(d => new Product(d, new ProductMetadata(d.id, d.type + " product", PriceString)));
            var store = new StoreController(storeListener, new ProductCollection(products.ToArray()));
            listener = storeListener;
            controller = store;
            Engine.Post(() => storeListener.OnInitialized(store, store));
        }

        /// <summary>
        /// Test entry only (the host never calls it): gives the product this receipt and hands the
        /// purchase to the listener of the last Initialize, as a store would after payment.
        /// </summary>
        public static PurchaseProcessingResult DeliverPurchaseForTest(string productId, string receipt)
        {
            var product = controller?.products.WithID(productId)
                ?? throw new InvalidOperationException("no initialized product " + productId);
            product.receipt = receipt;
            return listener.ProcessPurchase(new PurchaseEventArgs(product));
        }

        class StoreController : IStoreController, IExtensionProvider, IAppleExtensions
        {
            readonly IStoreListener listener;

            public ProductCollection products { get; }

            public StoreController(IStoreListener listener, ProductCollection products)
            {
                this.listener = listener;
                this.products = products;
            }

            // Nobody pays here: every purchase is declined on a later frame.
            public void InitiatePurchase(string productId)
            {
                var product = products.WithID(productId);
                var reason = product == null ? PurchaseFailureReason.ProductUnavailable : PurchaseFailureReason.PaymentDeclined;
                Engine.Post(() => listener.OnPurchaseFailed(product, reason));
            }

            public T GetExtension<T>() where T : class
            {
                return this as T;
            }

            // No purchase is ever deferred here, so the callback is never called.
            public void RegisterPurchaseDeferredListener(Action<Product> callback)
            {
            }

            public Dictionary<string, string> GetIntroductoryPriceDictionary()
            {
                return new Dictionary<string, string>();
            }

            // The restore succeeds with nothing restored.
            public void RestoreTransactions(Action<bool> callback)
            {
                Engine.Post(() => callback(true));
            }
        }
    }
}
