// Stand-in for Unity IAP (UnityEngine.Purchasing): products and the values the store reports.
namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }

    public enum PurchaseProcessingResult { Complete, Pending }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid,
        UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown
    }

    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    public class ProductDefinition
    {
        public readonly string id;
        public readonly string storeSpecificId;
        public readonly ProductType type;

        internal ProductDefinition(string id, ProductType type)
        {
            this.id = id;
            storeSpecificId = id;
            this.type = type;
        }
    }

    public class ProductMetadata
    {
        public readonly string localizedTitle;
        public readonly string localizedDescription;
        public readonly string localizedPriceString;

        internal ProductMetadata(string title, string description, string priceString)
        {
            localizedTitle = title;
            localizedDescription = description;
            localizedPriceString = priceString;
        }
    }

    /// <summary>
    /// Unlike Unity IAP's Product, this one has no hasReceipt, availableToPurchase or
    /// transactionID, and its metadata has no localizedPrice or isoCurrencyCode.
    /// </summary>
    public class Product
    {
        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        // Null until a purchase is delivered (only a test does that).
        public string receipt { get; internal set; }

        internal Product(ProductDefinition definition, ProductMetadata metadata)
        {
            this.definition = definition;
            this.metadata = metadata;
        }
    }

    public class ProductCollection
    {
        public Product[] all { get; }

        internal ProductCollection(Product[] all)
        {
            this.all = all;
        }

        internal Product WithID(string id)
        {
            return System.Array.Find(all, p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; }

        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }
    }
}
