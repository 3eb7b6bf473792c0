// Stand-in for the billing service (UnityEngine.Purchasing, UnityEngine.Purchasing.Security):
// initializing answers with the products, each with a price; a purchase answers unpaid. Only a
// test's own call to UnityPurchasing.ApproveNextPurchase lets the next purchase go through to
// ProcessPurchase, with a receipt. The receipt validator always refuses.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UnityEngine.Purchasing
{
    public enum ProductType { NonConsumable }
    public enum PurchaseProcessingResult { Complete }
    public enum InitializationFailureReason { }
    public enum PurchaseFailureReason { PaymentDeclined }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
    }

    public interface IStoreExtension { }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IPurchasingModule { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ProductDefinition
    {
        public string id { get; internal set; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; internal set; }
        public decimal localizedPrice { get; internal set; }
        public string isoCurrencyCode { get; internal set; }
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; internal set; }
        public string receipt { get; internal set; }
    }

    public class ProductCollection
    {
        internal readonly List<Product> all = new List<Product>();
        public Product WithID(string id) { return all.FirstOrDefault(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; internal set; }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
        public static ConfigurationBuilder Instance(IPurchasingModule module) { return new ConfigurationBuilder(); }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new ProductDefinition { id = id });
            return this;
        }
    }

    public static class UnityPurchasing
    {
        private static bool _approveNext;

        /// <summary> For tests only: the next purchase is paid and goes through to ProcessPurchase. </summary>
        public static void ApproveNextPurchase() { _approveNext = true; }

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new Store(listener);
            var i = 0;
            foreach (var d in builder.products)
            {
                // Prices are invented in the order the products were added: 0.99, then 1.99, then
                // 2.99, all in USD, where a store reports each product's own localized price.
                var price = 0.99m + i++;
                store.products.all.Add(new Product
                {
                    definition = d,
                    metadata = new ProductMetadata { localizedPrice = price, isoCurrencyCode = "USD", localizedPriceString = "$" + price.ToString(System.Globalization.CultureInfo.InvariantCulture) }
                });
            }
            Debug.Log("Billing: initialized with " + i + " products");
            // OnInitialized runs before Initialize returns, while Unity IAP answers later, once
            // the store has replied.
            listener.OnInitialized(store, store);
        }

        private class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            private readonly IStoreListener _listener;
            private int _transactions;
            public ProductCollection products { get; } = new ProductCollection();

            public Store(IStoreListener listener) { _listener = listener; }

            public void InitiatePurchase(string productId)
            {
                var product = products.WithID(productId);
                if (!_approveNext)
                {
                    Debug.Log("Billing: purchase of " + productId + " not paid");
                    _listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    return;
                }
                _approveNext = false;
                Debug.Log("Billing: purchase of " + productId + " paid");
                var payload = "{\"json\":\"{\\\"productId\\\":\\\"" + productId + "\\\"}\",\"signature\":\"unsigned\"}";
                // Transaction ids are counted within this Store, so each Initialize starts again
                // at T1, and the receipt is built here rather than issued by a store.
                product.receipt = "{\"Store\":\"GooglePlay\",\"TransactionID\":\"T" + ++_transactions + "\",\"Payload\":" + System.Text.Json.JsonSerializer.Serialize(payload) + "}";
                _listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
            }

            public T GetExtension<T>() where T : IStoreExtension { return (T)(object)this; }

            /// <summary>
            /// Reports success without restoring anything, whereas Apple's restore replays earlier
            /// purchases through ProcessPurchase.
            /// </summary>
            public void RestoreTransactions(Action<bool> callback)
            {
                Debug.Log("Billing: nothing to restore");
                callback(true);
            }
        }
    }
}

namespace UnityEngine.Purchasing.Security
{
    public class IAPSecurityException : Exception
    {
        public IAPSecurityException(string message) : base(message) { }
    }

    public class CrossPlatformValidator
    {
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId) { }

        public void Validate(string receipt) { throw new IAPSecurityException("receipt refused: no store to check it against"); }
    }

    public static class GooglePlayTangle
    {
        public static byte[] Data() { return new byte[0]; }
    }

    public static class AppleTangle
    {
        public static byte[] Data() { return new byte[0]; }
    }
}
