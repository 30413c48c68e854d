// Stand-in for Unity IAP (UnityEngine.Purchasing): ConfigurationBuilder and StandardPurchasingModule.
using System.Collections.Generic;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing
{
    public class ConfigurationBuilder
    {
        internal readonly List<KeyValuePair<string, ProductType>> Products = new List<KeyValuePair<string, ProductType>>();

        private ConfigurationBuilder()
        {
        }

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            // Both module arguments are ignored here, while Unity IAP builds its purchasing setup
            // from the modules passed in.
            return new ConfigurationBuilder();
        }

        public bool useCatalogProvider { get; set; }

        // A second AddProduct with the same id replaces the first, as in Unity IAP.
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            Products.RemoveAll(p => p.Key == id);
            Products.Add(new KeyValuePair<string, ProductType>(id, type));
            return this;
        }
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        private static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

        private StandardPurchasingModule()
        {
        }

        public static StandardPurchasingModule Instance()
        {
            return instance;
        }
    }
}
