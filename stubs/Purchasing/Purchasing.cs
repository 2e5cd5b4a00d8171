// Stand-in for Unity IAP (UnityEngine.Purchasing): a billing stand-in that answers unpaid.
// UnityPurchasing.Initialize answers the listener on a later frame with the products the builder asked for
// (prices from FakeStore's table). EVERY PURCHASE FAILS AS UNPAID: InitiatePurchase answers
// OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined) on a later frame. Only a test's own call,
// FakeStore.ApproveNextPurchase() (nothing in src/ or player/ calls it), makes the next purchase go through:
// the listener's ProcessPurchase then gets the product with a receipt, and if it answers Pending the purchase
// stays pending (and is handed to ProcessPurchase again at the next Initialize) until ConfirmPendingPurchase.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum FakeStoreUIMode { Default, StandardUser, DeveloperUser }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
    public enum PurchaseProcessingResult { Complete, Pending }

    public interface IExtensionProvider { }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void InitiatePurchase(string productId);
        void ConfirmPendingPurchase(Product product);
    }

    public class StandardPurchasingModule
    {
        public FakeStoreUIMode useFakeStoreUIMode { get; set; }
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder
    {
        readonly List<ProductDefinition> list = new List<ProductDefinition>();
        ConfigurationBuilder() { }
        public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }
        public IEnumerable<ProductDefinition> products { get { return list; } }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            if (string.IsNullOrEmpty(id)) throw new ArgumentException("Product id must not be empty");
            if (!list.Any(d => d.id == id)) list.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public class ProductDefinition
    {
        public string id { get; }
        public ProductType type { get; }
        public ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; }
        public ProductMetadata(string localizedPriceString) { this.localizedPriceString = localizedPriceString; }
    }

    public class Product
    {
        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        public bool availableToPurchase { get; }
        public string receipt { get; internal set; }
        public string transactionID { get; internal set; }
        internal Product(ProductDefinition definition, bool available)
        {
            this.definition = definition;
            metadata = new ProductMetadata(FakeStore.PriceString(definition.id));
            availableToPurchase = available;
        }
    }

    public class ProductCollection
    {
        public Product[] all { get; }
        internal ProductCollection(Product[] all) { this.all = all; }
        public Product WithID(string id) { return all.FirstOrDefault(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; }
        public PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            Product[] products = builder.products.Select(d => new Product(d, true)).ToArray();
            UnityHost.AtNextFrame(() =>
            {
                if (products.Length == 0) { listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable); return; }
                FakeStore.Controller controller = new FakeStore.Controller(listener, new ProductCollection(products));
                listener.OnInitialized(controller, new FakeStore.Extensions());
                controller.RedeliverPending();
            });
        }
    }

    /// <summary>The store behind the stand-in: its price table, its pending purchases, and the tests' approval.</summary>
    public static class FakeStore
    {
        /// <summary>Yen per product id; an id not here is priced by the number it ends with (when 100 or more), else ¥120.</summary>
        public static readonly Dictionary<string, int> PriceTable = new Dictionary<string, int>
        {
            { "diamond1", 120 }, { "diamond2", 480 }, { "diamond3", 980 }, { "diamond4", 1960 },
            { "diamond5", 3060 }, { "diamond6", 4900 }, { "diamond7", 9800 },
        };

        static bool approveNext;
        static int transactions;
        // product id -> the transaction the listener left pending
        static readonly Dictionary<string, (string receipt, string transactionID)> pending = new Dictionary<string, (string, string)>();

        /// <summary>For tests only: the next purchase is paid (ProcessPurchase) instead of declined.</summary>
        public static void ApproveNextPurchase() { approveNext = true; }

        /// <summary>For tests only: forgets the approval and the pending purchases.</summary>
        public static void Reset() { approveNext = false; pending.Clear(); transactions = 0; }

        internal static string PriceString(string id)
        {
            if (!PriceTable.TryGetValue(id, out int yen))
            {
                Match m = Regex.Match(id, @"(\d+)$");
                yen = m.Success && int.TryParse(m.Groups[1].Value, out int n) && n >= 100 ? n : 120;
            }
            return "¥" + yen.ToString("N0", CultureInfo.InvariantCulture);
        }

        internal class Extensions : IExtensionProvider { }

        internal class Controller : IStoreController
        {
            readonly IStoreListener listener;
            bool busy;
            public ProductCollection products { get; }

            internal Controller(IStoreListener listener, ProductCollection products) { this.listener = listener; this.products = products; }

            public void InitiatePurchase(string productId) { InitiatePurchase(products.WithID(productId)); }

            public void InitiatePurchase(Product product)
            {
                if (product == null || !product.availableToPurchase) { UnityHost.AtNextFrame(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable)); return; }
                if (busy || pending.ContainsKey(product.definition.id)) { UnityHost.AtNextFrame(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending)); return; }
                bool paid = approveNext;
                approveNext = false;
                busy = true;
                UnityHost.AtNextFrame(() =>
                {
                    busy = false;
                    if (!paid) { listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined); return; }
                    product.transactionID = "fake-transaction-" + (++transactions);
                    product.receipt = "{\"Store\":\"fake\",\"TransactionID\":\"" + product.transactionID + "\",\"Payload\":\"ThisIsFakeReceiptData\"}";
                    Deliver(product);
                });
            }

            void Deliver(Product product)
            {
                if (listener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Pending)
                    pending[product.definition.id] = (product.receipt, product.transactionID);
            }

            public void ConfirmPendingPurchase(Product product)
            {
                if (product != null && pending.TryGetValue(product.definition.id, out var t) && t.transactionID == product.transactionID)
                    pending.Remove(product.definition.id);
            }

            /// <summary>As Unity IAP does at initialization: purchases left pending go to ProcessPurchase again.</summary>
            internal void RedeliverPending()
            {
                foreach (Product p in products.all)
                {
                    if (!pending.TryGetValue(p.definition.id, out var t)) continue;
                    pending.Remove(p.definition.id);
                    p.receipt = t.receipt;
                    p.transactionID = t.transactionID;
                    Deliver(p);
                }
            }
        }
    }
}
