/*
 * Wraps an in-app store behind static delegates and keeps purchase counts in a local file. The
 * config, named store_1.0 by Reset, is parsed into a StoreConfig whose products are keyed by
 * identifier. Setup then opens the counter file, registers the configured plugin and calls
 * _SetupStore. The wrapper delegates are called without null checks, so they must be set before
 * Setup and before any store call. The private On methods update counters and raise the static
 * events.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Lanroro
{
    public enum EProductType
    {
        Consumable,
        Permanent
    }

    public class Product
    {
        public string identifier;
        public EProductType type;

        /// <summary>
        /// Returns null for input that is not a dictionary. Enum.Parse is case-sensitive, so "type"
        /// must be exactly "Consumable" or "Permanent"; anything else throws ArgumentException.
        /// </summary>
        public static object FromDict(object obj)
        {
            var dict = obj as Dictionary<string, object>;
            if (dict == null)
                return null;

            var product = new Product();
            product.identifier = (string)dict["identifier"];
            product.type = (EProductType)Enum.Parse(typeof(EProductType), (string)dict["type"]);
            return product;
        }
    }

    public class StoreConfig
    {
        public string plugin;
        public Dictionary<string, Product> products;

        public static object FromDict(object obj)
        {
            var dict = obj as Dictionary<string, object>;
            if (dict == null)
                return null;

            var cfg = new StoreConfig();
            cfg.plugin = (string)dict["plugin"];
            cfg.products = new Dictionary<string, Product>();
            // Products are keyed by identifier, so a repeated identifier keeps the last entry.
            foreach (var product in SerializeUtils.DeserializeArray<Product>(dict["products"] as System.Collections.IList, Product.FromDict))
                cfg.products[product.identifier] = product;
            return cfg;
        }
    }

    [Serializable]
    public class StoreFile
    {
        /// <summary>
        /// Counts per key; a missing key reads as 0 through GetProductCount.
        /// </summary>
        public Dictionary<string, int> products = new Dictionary<string, int>();
    }

    public class StoreManager : Config<StoreManager, StoreConfig>
    {
        // Wrapper
        public static Action _SetupStore;
        public static Func<bool> _CanMakePayments;
        public static Func<string, bool> _IsProductReady;
        public static Action<string[]> _FetchProducts;
        public static Action<string> _Purchase;
        public static Action _RestorePurchases;
        public static Func<bool> _CanRestore;

        // Store results
        public static event Action<string> onPurchased;
        public static event Action<string, string> onPurchasedError;
        public static event Action onProductsFetched;
        public static event Action<string> onProductsFetchedError;
        public static event Action onRestored;
        public static event Action<string> onRestoredError;

        /// <summary>
        /// Static and created in Setup, so every counter method needs Setup to have run first.
        /// </summary>
        public static FastSecurityFile<StoreFile> storeFile;

        /// <summary>
        /// Holds the identifier of the last Purchase call. OnPurchased() and OnPurchasedError
        /// report against it, so if a second purchase starts before the first reports, both results
        /// are credited to the second identifier.
        /// </summary>
        private string purchasing;

        private void Reset()
        {
            configName = "store_1.0";
        }

        protected override bool ParseContent(object obj)
        {
            // A null config, or one that throws while parsing, returns false; the exception is
            // logged, not rethrown.
            if (obj == null) return false;

            try {
                content = SerializeUtils.DeserializeObject<StoreConfig>(obj, StoreConfig.FromDict);
            }
            catch (Exception exception) {
                Debug.LogError(exception);
                return false;
            }
            return true;
        }

        protected override void Setup()
        {
            storeFile = new FastSecurityFile<StoreFile>("store_1.0.bin");
            RegisterPlugin(content.plugin);
            _SetupStore();
        }

        public Product GetProductFromIdentifier(string identifier)
        {
            Product product = null;
            // TryGetValue leaves product null for an unknown identifier.
            content.products.TryGetValue(identifier, out product);
            return product;
        }

        public bool CanMakePayments()
        {
            return _CanMakePayments();
        }

        public bool CanRestore()
        {
            return _CanRestore();
        }

        public bool IsProductReady(string identifier)
        {
            return _IsProductReady(identifier);
        }

        public void FetchProducts()
        {
            // Requests every identifier listed in the config.
            _FetchProducts(new List<string>(content.products.Keys).ToArray());
        }

        public void Purchase(string identifier)
        {
            purchasing = identifier;
            _Purchase(identifier);
        }

        public void RestorePurchases()
        {
            _RestorePurchases();
        }

        //
        // Product counters
        //

        public int GetProductCount(string key)
        {
            // TryGetValue sets count to 0 when the key is absent, so unknown keys count as zero.
            int count = 0;
            storeFile.content.products.TryGetValue(key, out count);
            return count;
        }

        public void BonuseProduct(string key, int count)
        {
            // Saved immediately; for example, a count of 2 plus 1 stores 3.
            storeFile.content.products[key] = GetProductCount(key) + count;
            storeFile.Save();
        }

        public bool CanConsumeProduct(string key, int count)
        {
            return GetProductCount(key) >= count;
        }

        public bool ConsumeProduct(string key, int count)
        {
            // For example, with 3 held, consuming 2 stores 1 and returns true, while consuming 4
            // returns false and changes nothing.
            if (!CanConsumeProduct(key, count))
                return false;

            storeFile.content.products[key] = GetProductCount(key) - count;
            storeFile.Save();
            return true;
        }

        public bool IsPurchased(string identifier)
        {
            return GetProductCount(identifier) > 0;
        }

        //
        // Callbacks
        //

        void OnProductsFetched(string products)
        {
            // The products string is not read; listeners get no data.
            if (onProductsFetched != null) onProductsFetched();
        }

        void OnProductsFetchedError(string error)
        {
            if (onProductsFetchedError != null) onProductsFetchedError(error);
        }

        void OnPurchased()
        {
            OnPurchased(purchasing);
        }

        void OnPurchased(string identifier)
        {
            BonuseProduct(identifier, 1);
            if (onPurchased != null) onPurchased(identifier);
        }

        void OnPurchasedError(string error)
        {
            if (onPurchasedError != null) onPurchasedError(purchasing, error);
        }

        void OnRestored(string identifiers)
        {
            // Expects a JSON array of identifiers; null or empty means nothing was restored,
            // though onRestored still fires. Each element is cast to string in the loop.
            var ids = string.IsNullOrEmpty(identifiers) ? new List<object>() : SerializeUtils.DeserializeArrayFromJson(identifiers);
            foreach (string id in ids)
            {
                var product = GetProductFromIdentifier(id);
                // Unknown identifiers are skipped. A consumable gains 1 on every restore, while a
                // permanent product gains 1 only if its count is 0, so a permanent product at 1
                // stays at 1.
                if (product != null && (product.type == EProductType.Consumable || !IsPurchased(id)))
                    BonuseProduct(id, 1);
            }
            if (onRestored != null) onRestored();
        }

        void OnRestoredError(string error)
        {
            if (onRestoredError != null) onRestoredError(error);
        }
    }
}
