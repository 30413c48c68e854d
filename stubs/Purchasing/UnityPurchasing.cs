// Stand-in for Unity IAP (UnityEngine.Purchasing.UnityPurchasing): a store that initializes with the configured products and answers every purchase unpaid.
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine.Purchasing
{
    public abstract class UnityPurchasing
    {
        // Knobs a test or the host sets (cleared at StandIn.Engine.Reset).
        // The next purchase is paid: ProcessPurchase with a receipt instead of OnPurchaseFailed (used once).
        internal static bool PayNextPurchase;
        // The reason an unpaid purchase fails with.
        internal static PurchaseFailureReason FailureReason = PurchaseFailureReason.PaymentDeclined;
        // When set, Initialize answers OnInitializeFailed with it.
        internal static InitializationFailureReason? InitializeFailure;
        // When true, Initialize never answers (Unity IAP keeps waiting for the network).
        internal static bool Offline;
        // Price per product id; DefaultPrice for the rest. Read when Initialize runs.
        internal static readonly Dictionary<string, decimal> Prices = new Dictionary<string, decimal>();
        internal const decimal DefaultPrice = 0.99m;

        // What happened, for tests to read.
        internal static readonly List<string> InitiatedPurchases = new List<string>();
        internal static int InitializeCount;

        static UnityPurchasing()
        {
            StandIn.Engine.Resetting += Reset;
        }

        private static void Reset()
        {
            PayNextPurchase = false;
            FailureReason = PurchaseFailureReason.PaymentDeclined;
            InitializeFailure = null;
            Offline = false;
            Prices.Clear();
            InitiatedPurchases.Clear();
            InitializeCount = 0;
            StandInStore.TransactionCount = 0;
        }

        // Answers the listener on a later frame: OnInitialized with a new controller holding the builder's products.
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            InitializeCount++;
            List<Product> products = new List<Product>();
            foreach (KeyValuePair<string, ProductType> p in builder.Products)
            {
                decimal price;
                if (!Prices.TryGetValue(p.Key, out price))
                    price = DefaultPrice;
                string priceString = "$" + price.ToString("0.00", CultureInfo.InvariantCulture);
                products.Add(new Product(new ProductDefinition(p.Key, p.Value), new ProductMetadata(priceString, p.Key, p.Key, "USD", price)));
            }
            StandInStore store = new StandInStore(listener, new ProductCollection(products));
            Debug.Log("UnityPurchasing: Initialize with " + products.Count + " products");

            if (Offline)
                return;
            InitializationFailureReason? failure = InitializeFailure;
            SdkLater.Run(1, delegate
            {
                if (failure.HasValue)
                    listener.OnInitializeFailed(failure.Value);
                else
                    listener.OnInitialized(store, store);
            });
        }
    }

    // The controller one Initialize call made: it answers the listener given to that call.
    internal class StandInStore : IStoreController, IExtensionProvider
    {
        internal static int TransactionCount;

        private readonly IStoreListener listener;

        internal StandInStore(IStoreListener listener, ProductCollection products)
        {
            this.listener = listener;
            this.products = products;
        }

        public ProductCollection products { get; private set; }

        public void InitiatePurchase(Product product)
        {
            UnityPurchasing.InitiatedPurchases.Add(product.definition.id);
            bool pay = UnityPurchasing.PayNextPurchase;
            UnityPurchasing.PayNextPurchase = false;
            PurchaseFailureReason reason = UnityPurchasing.FailureReason;
            Debug.Log("UnityPurchasing: InitiatePurchase " + product.definition.id);

            SdkLater.Run(1, delegate
            {
                if (pay)
                {
                    TransactionCount++;
                    product.transactionID = "standin." + TransactionCount;
                    product.receipt = "{\"Store\":\"StandInStore\",\"TransactionID\":\"" + product.transactionID + "\",\"Payload\":\"\"}";
                    Debug.Log("UnityPurchasing: purchase paid " + product.definition.id);
                    listener.ProcessPurchase(new PurchaseEventArgs(product));
                }
                else
                {
                    Debug.Log("UnityPurchasing: purchase failed " + product.definition.id + " " + reason);
                    listener.OnPurchaseFailed(product, reason);
                }
            });
        }
    }
}
