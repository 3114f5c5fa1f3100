// Stand-in for Unity IAP's products (UnityEngine.Purchasing: Product, ProductDefinition, ProductType, ProductMetadata, ProductCollection, PurchaseEventArgs): plain values; a product has a receipt only once the store answered its purchase paid.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }

    public class ProductDefinition
    {
        public ProductDefinition(string id, ProductType type)
        {
            this.id = id;
            storeSpecificId = id;
            this.type = type;
        }

        public string id { get; }
        public string storeSpecificId { get; }
        public ProductType type { get; }

        public override bool Equals(object obj) => obj is ProductDefinition other && other.id == id;
        public override int GetHashCode() => id == null ? 0 : id.GetHashCode();
    }

    public class ProductMetadata
    {
        // What a store that sent no product details reports.
        public ProductMetadata()
        {
            localizedPriceString = "";
            localizedTitle = "";
            localizedPrice = 0m;
        }

        public string localizedPriceString { get; }
        public string localizedTitle { get; }
        public decimal localizedPrice { get; }
    }

    public class Product
    {
        /// <summary>
        /// Unity IAP's own Product has no public constructor, so products come only from the store
        /// there; here any code can build one with a receipt already set, and Hold is how this
        /// stub's store attaches a receipt after a paid purchase.
        /// </summary>
        public Product(ProductDefinition definition, ProductMetadata metadata, string receipt = null, string transactionID = null)
        {
            this.definition = definition;
            this.metadata = metadata;
            this.receipt = receipt;
            this.transactionID = transactionID;
        }

        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        public string receipt { get; private set; }
        public string transactionID { get; private set; }
        public bool hasReceipt => !string.IsNullOrEmpty(receipt);

        internal void Hold(string receipt, string transactionID)
        {
            this.receipt = receipt;
            this.transactionID = transactionID;
        }
    }

    public class ProductCollection
    {
        readonly Product[] products;

        internal ProductCollection(Product[] products) { this.products = products; }

        public Product[] all => products.ToArray();

        public Product WithID(string id) => products.FirstOrDefault(p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        public PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }

        public Product purchasedProduct { get; }
    }
}
