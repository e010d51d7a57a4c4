// Stand-in for the Unity engine's in-app purchasing (billing): no store is reached and every purchase fails unpaid, unless a test's own call approved it; a restore finishes on the next frame with nothing to restore.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable
    }

    public enum InitializationFailureReason
    {
    }

    public enum PurchaseFailureReason
    {
        PaymentDeclined
    }

    public enum PurchaseProcessingResult
    {
        Complete
    }

    public class ProductDefinition
    {
        internal ProductDefinition(string id)
        {
            this.id = id;
        }

        public string id { get; }
        public string storeSpecificId { get { return id; } }
    }

    public class Product
    {
        internal Product(string id)
        {
            definition = new ProductDefinition(id);
        }

        public ProductDefinition definition { get; }
        public bool availableToPurchase { get { return true; } }
    }

    public class ProductCollection
    {
        private readonly List<Product> all = new List<Product>();

        internal ProductCollection(IEnumerable<string> ids)
        {
            foreach (string id in ids)
            {
                all.Add(new Product(id));
            }
        }

        // Null for an id the builder did not declare.
        public Product WithID(string id)
        {
            return all.Find(p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product product)
        {
            purchasedProduct = product;
        }

        public Product purchasedProduct { get; }
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IAppleExtensions
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>();
    }

    public class StandardPurchasingModule
    {
        private StandardPurchasingModule()
        {
        }

        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<string> productIds = new List<string>();

        private ConfigurationBuilder()
        {
        }

        public static ConfigurationBuilder Instance(StandardPurchasingModule first)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            if (!productIds.Contains(id))
            {
                productIds.Add(id);
            }
            return this;
        }
    }

    public static class UnityPurchasing
    {
        private static readonly List<string> approvals = new List<string>();

        static UnityPurchasing()
        {
            Host.OnReset += () => approvals.Clear();
        }

        // Host call, for tests only: the next purchase of this product is approved (ProcessPurchase)
        // instead of failing. Only a test's own call may approve; the game and the example never call this.
        public static void ApproveNextPurchase(string productId)
        {
            approvals.Add(productId);
        }

        // Answers at once: the listener gets a store holding the declared products.
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            listener.OnInitialized(new Store(listener, new ProductCollection(builder.productIds)), new Extensions());
        }

        private class Store : IStoreController
        {
            private readonly IStoreListener listener;

            public Store(IStoreListener listener, ProductCollection products)
            {
                this.listener = listener;
                this.products = products;
            }

            public ProductCollection products { get; }

            public void InitiatePurchase(Product product)
            {
                if (approvals.Remove(product.definition.id))
                {
                    listener.ProcessPurchase(new PurchaseEventArgs(product));
                }
                else
                {
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                }
            }
        }

        private class Extensions : IExtensionProvider, IAppleExtensions
        {
            public T GetExtension<T>()
            {
                return this is T extension ? extension : default(T);
            }

            // As a store does, answers after the call has returned, on the next frame: the restore
            // finished. Nothing was bought, so nothing is restored and no purchase is processed.
            public void RestoreTransactions(Action<bool> callback)
            {
                Loop.pendingLoads.Add(() => callback(true));
            }
        }
    }
}
