// Stand-in for Unity IAP (UnityEngine.Purchasing, UnityEngine.Purchasing.Extension): an unpaid store.
// A purchase fails unless a test's own call has set TestStore.pays; restoring finds nothing.
using System;
using System.Collections.Generic;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing.Extension {
    public interface IPurchasingModule { }
}

namespace UnityEngine.Purchasing {
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

    public class ProductDefinition {
        public string id, storeSpecificId;
    }

    public class Product {
        public ProductDefinition definition;
        /// <summary>
        /// Starts true and nothing here changes it, where Unity IAP takes it from the store's
        /// product data.
        /// </summary>
        public bool availableToPurchase = true;
    }

    public class ProductCollection {
        internal List<Product> all = new List<Product>();
        public Product WithID (string id) => all.Find(p => p.definition.id == id);
    }

    public class PurchaseEventArgs {
        public Product purchasedProduct;
    }

    public interface IStoreListener {
        void OnInitialized (IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed (InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase (PurchaseEventArgs e);
        void OnPurchaseFailed (Product product, PurchaseFailureReason failureReason);
    }

    public interface IStoreController {
        ProductCollection products { get; }
        void InitiatePurchase (Product product);
    }

    public interface IStoreExtension { }

    public interface IAppleExtensions : IStoreExtension {
        void RestoreTransactions (Action<bool> callback);
    }

    public interface IExtensionProvider {
        T GetExtension<T> () where T : IStoreExtension;
    }

    public class StandardPurchasingModule : IPurchasingModule {
        public static StandardPurchasingModule Instance () => new StandardPurchasingModule();
    }

    public class ConfigurationBuilder {
        internal ProductCollection products = new ProductCollection();
        /// <summary>
        /// The modules are ignored; each call gives a new, empty builder.
        /// </summary>
        public static ConfigurationBuilder Instance (IPurchasingModule first, params IPurchasingModule[] rest) => new ConfigurationBuilder();
        public ConfigurationBuilder AddProduct (string id, ProductType type) {
            products.all.Add(new Product { definition = new ProductDefinition { id = id, storeSpecificId = id } });
            return this;
        }
    }

    /// <summary>Not Unity's: the store pays only where a test has set this.</summary>
    public static class TestStore {
        public static bool pays;
    }

    public static class UnityPurchasing {
        /// <summary>
        /// OnInitialized is called inside Initialize, before it returns, where Unity IAP answers
        /// later, once the store replies.
        /// </summary>
        public static void Initialize (IStoreListener listener, ConfigurationBuilder builder) {
            var store = new Store { listener = listener, products = builder.products };
            listener.OnInitialized(store, store);
        }

        private class Store : IStoreController, IExtensionProvider, IAppleExtensions {
            internal IStoreListener listener;
            public ProductCollection products { get; internal set; }

            public void InitiatePurchase (Product product) {
                if (TestStore.pays)
                    listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
                else
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
            }

            public T GetExtension<T> () where T : IStoreExtension => (T)(object)this;
            public void RestoreTransactions (Action<bool> callback) => callback(false);
        }
    }
}
