// Stand-in for Unity IAP (UnityEngine.Purchasing): the types of the usual "Purchaser" sample and
// a billing stand-in behind them. No store is reached: initialization succeeds at once with the
// products the builder lists (with no price, as no store tells one), every purchase answers
// unpaid (OnPurchaseFailed, PaymentDeclined) and nothing is ever restored. Only a test may make
// it pay (BillingStandIn.PayForTests): then ProcessPurchase runs.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public static class BillingStandIn
    {
        /// Tests only: purchases are paid instead of failing.
        public static bool PayForTests;
    }

    public enum ProductType { Consumable, NonConsumable }
    public enum PurchaseProcessingResult { Complete }
    public enum PurchaseFailureReason { PaymentDeclined }
    public enum InitializationFailureReason { NoProductsAvailable }

    public class ProductDefinition
    {
        public string id { get; private set; }
        public ProductDefinition(string id) { this.id = id; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; private set; }
        public ProductMetadata(string priceString) { localizedPriceString = priceString; }
    }

    public class Product
    {
        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public bool availableToPurchase { get; private set; }

        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
            metadata = new ProductMetadata("");
            // Every listed product is offered as purchasable, since no store is asked, while in
            // Unity IAP availability comes from the store's answer.
            availableToPurchase = true;
        }
    }

    public class ProductCollection
    {
        readonly List<Product> products;
        internal ProductCollection(List<Product> products) { this.products = products; }
        public Product WithID(string id) { return products.Find(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; private set; }
        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreExtension { }
    public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }
    public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }
    public interface IPurchasingModule { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        static readonly StandardPurchasingModule instance = new StandardPurchasingModule();
        StandardPurchasingModule() { }
        public static StandardPurchasingModule Instance() { return instance; }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
        ConfigurationBuilder() { }

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            // The product type is dropped, as definitions here keep only the id, unlike Unity IAP,
            // whose definition keeps its type.
            products.RemoveAll(p => p.id == id);
            products.Add(new ProductDefinition(id));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var products = builder.products.ConvertAll(d => new Product(d));
            var store = new StandInStore(listener, new ProductCollection(products));
            Debug.Log("[Billing] store ready: " + products.Count + " products");
            listener.OnInitialized(store, store);
        }
    }

    /// The billing stand-in: the controller, the extension provider and the Apple extension.
    class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        readonly IStoreListener listener;
        public ProductCollection products { get; private set; }

        public StandInStore(IStoreListener listener, ProductCollection products) { this.listener = listener; this.products = products; }

        public void InitiatePurchase(Product product)
        {
            if (!BillingStandIn.PayForTests)
            {
                Debug.Log("[Billing] purchase of " + product.definition.id + ": unpaid");
                listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                return;
            }
            Debug.Log("[Billing] purchase of " + product.definition.id + ": paid (test)");
            // The result ProcessPurchase returns is ignored, unlike Unity IAP, which finishes the
            // transaction only on Complete and otherwise keeps it pending.
            listener.ProcessPurchase(new PurchaseEventArgs(product));
        }

        public T GetExtension<T>() where T : IStoreExtension { return this is T t ? t : default(T); }

        /// Nothing was ever bought, so nothing is restored; the restore itself succeeds.
        public void RestoreTransactions(Action<bool> callback)
        {
            Debug.Log("[Billing] restore: nothing to restore");
            callback?.Invoke(true);
        }
    }
}
