// Stand-in for Unity IAP (UnityEngine.Purchasing): Product, ProductDefinition, ProductMetadata and ProductCollection.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public class ProductDefinition
    {
        /// <summary>
        /// Internal here, while Unity IAP's ProductDefinition constructors are public and can take
        /// a separate store-specific id; here it always equals id.
        /// </summary>
        internal ProductDefinition(string id, ProductType type)
        {
            this.id = id;
            this.storeSpecificId = id;
            this.type = type;
        }

        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        public ProductType type { get; private set; }
    }

    public class ProductMetadata
    {
        internal ProductMetadata(string priceString, string title, string description, string currencyCode, decimal localizedPrice)
        {
            localizedPriceString = priceString;
            localizedTitle = title;
            localizedDescription = description;
            isoCurrencyCode = currencyCode;
            this.localizedPrice = localizedPrice;
        }

        public string localizedPriceString { get; private set; }
        public string localizedTitle { get; private set; }
        public string localizedDescription { get; private set; }
        public string isoCurrencyCode { get; private set; }
        public decimal localizedPrice { get; private set; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition, ProductMetadata metadata)
        {
            this.definition = definition;
            this.metadata = metadata;
            // Every product starts purchasable here; in Unity IAP the store sets this from its own
            // product data.
            availableToPurchase = true;
        }

        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public bool availableToPurchase { get; internal set; }
        // The unified receipt of the last purchase the store reported for this product; null before.
        public string receipt { get; internal set; }
        public string transactionID { get; internal set; }
        public bool hasReceipt { get { return !string.IsNullOrEmpty(receipt); } }
    }

    public class ProductCollection
    {
        private readonly List<Product> products;
        private readonly Dictionary<string, Product> byId = new Dictionary<string, Product>();

        internal ProductCollection(List<Product> products)
        {
            this.products = products;
            foreach (Product p in products)
                byId[p.definition.id] = p;
        }

        public Product[] all { get { return products.ToArray(); } }

        // null when no product has that id, as in Unity IAP.
        public Product WithID(string id)
        {
            Product p;
            return id != null && byId.TryGetValue(id, out p) ? p : null;
        }
    }
}
