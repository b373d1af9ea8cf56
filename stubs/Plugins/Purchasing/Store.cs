// Stands in for Unity IAP (UnityEngine.Purchasing): the billing side. There is no store here, so it
// answers unpaid: the configured products are listed (no price), and every purchase fails with
// PurchasingUnavailable. Only a test's own call to UnityPurchasing.SetTestPurchasesApproved(true) makes
// the stand-in report a purchase as made.
using System;
using System.Collections.Generic;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing.Extension
{
    public interface IPurchasingModule
    {
    }
}

namespace UnityEngine.Purchasing
{
    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void ConfirmPendingPurchase(Product product);
    }

    public interface IStoreExtension
    {
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        private static readonly StandardPurchasingModule _instance = new StandardPurchasingModule();

        public static StandardPurchasingModule Instance()
        {
            return _instance;
        }
    }

    public class ConfigurationBuilder
    {
        private readonly List<ProductDefinition> _products = new List<ProductDefinition>();

        private ConfigurationBuilder()
        {
        }

        internal IEnumerable<ProductDefinition> Products
        {
            get { return _products; }
        }

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            // The modules are ignored in this stub; in Unity IAP they decide which store the
            // purchases go to.
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            _products.RemoveAll(each => each.id == id);
            _products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        private static bool _testPurchasesApproved;

        /// <summary>For tests only: lets the stand-in report purchases as made (default: every purchase fails).</summary>
        public static void SetTestPurchasesApproved(bool approved)
        {
            _testPurchasesApproved = approved;
        }

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (listener == null)
            {
                throw new ArgumentNullException("listener");
            }

            var store = new StandInStore(listener, builder.Products);
            // Called at once, inside Initialize, in this stub; Unity IAP calls back later, once
            // the store has answered.
            listener.OnInitialized(store, store);
        }

        private class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
        {
            private readonly IStoreListener _listener;
            private readonly ProductCollection _products;

            public StandInStore(IStoreListener listener, IEnumerable<ProductDefinition> definitions)
            {
                _listener = listener;
                var products = new Dictionary<string, Product>();
                foreach (var definition in definitions)
                {
                    products[definition.id] = new Product(definition,
                        new ProductMetadata(string.Empty, string.Empty, 0m, string.Empty), true);
                }

                _products = new ProductCollection(products);
            }

            public ProductCollection products
            {
                get { return _products; }
            }

            public void InitiatePurchase(Product product)
            {
                if (!_testPurchasesApproved)
                {
                    _listener.OnPurchaseFailed(product, PurchaseFailureReason.PurchasingUnavailable);
                    return;
                }

                product.transactionID = Guid.NewGuid().ToString("N");
                product.receipt = "{\"Store\":\"StandIn\",\"TransactionID\":\"" + product.transactionID + "\"}";
                // The listener's answer is dropped here. Unity IAP keeps a purchase answered
                // Pending until ConfirmPendingPurchase, which does nothing in this stub.
                _listener.ProcessPurchase(new PurchaseEventArgs(product));
            }

            public void ConfirmPendingPurchase(Product product)
            {
            }

            public T GetExtension<T>() where T : IStoreExtension
            {
                return this is T ? (T)(object)this : default(T);
            }

            /// <summary>
            /// Answers false at once in this stub; on Apple stores, Unity IAP replays each restored
            /// purchase through ProcessPurchase before it reports.
            /// </summary>
            public void RestoreTransactions(Action<bool> callback)
            {
                if (callback != null)
                {
                    callback(false);
                }
            }
        }
    }
}
