// Stand-in for Prime31's IAP plugin (the app store): it lists the products the host sets and
// answers every purchase unpaid, unless a test's own call has set it to pay.

using System;
using System.Collections.Generic;

namespace Prime31
{
    public static class IAP
    {
        private static readonly List<IAPProduct> storeProducts = new List<IAPProduct>();
        private static bool paysForTests;

        /// <summary>The receipt of the last paid purchase; null before one.</summary>
        public static IAPPurchase lastPurchasedProduct { get; private set; }

        /// <summary>Stand-in hook: the store lists a product (replacing one with the same id).</summary>
        public static void StandInAddProduct(string productId, string price, string currencyCode)
        {
            storeProducts.RemoveAll(p => p.productId == productId);
            storeProducts.Add(new IAPProduct { productId = productId, price = price, currencyCode = currencyCode });
        }

        /// <summary>
        /// Test-only hook: with true, purchases of listed products are paid. Only a test's own call
        /// sets it; the host and its start options never do.
        /// </summary>
        public static void StandInSetPaysForTests(bool pays)
        {
            paysForTests = pays;
        }

        /// <summary>Stand-in hook: no products listed, purchases unpaid, no last purchase.</summary>
        public static void StandInReset()
        {
            storeProducts.Clear();
            paysForTests = false;
            lastPurchasedProduct = null;
        }

        public static void init(string androidPublicKey)
        {
        }

        /// <summary>
        /// Answers the listed products whose id is one of the requested ids (either list, matched
        /// exactly: Android SKUs come lower-case from the game).
        /// </summary>
        public static void requestProductData(string[] iosProductIdentifiers, string[] androidSkus,
            Action<List<IAPProduct>> completionHandler)
        {
            var requested = new HashSet<string>();
            if (iosProductIdentifiers != null)
                requested.UnionWith(iosProductIdentifiers);
            if (androidSkus != null)
                requested.UnionWith(androidSkus);

            var result = new List<IAPProduct>();
            foreach (IAPProduct p in storeProducts)
            {
                if (requested.Contains(p.productId))
                    result.Add(new IAPProduct { productId = p.productId, price = p.price, currencyCode = p.currencyCode });
            }

            completionHandler(result);
        }

        /// <summary>Answers (false, message) unless a test has set the store to pay.</summary>
        public static void purchaseConsumableProduct(string productId, Action<bool, string> completionHandler)
        {
            if (!paysForTests)
            {
                completionHandler(false, "Purchase not paid");
                return;
            }

            if (!storeProducts.Exists(p => p.productId == productId))
            {
                completionHandler(false, "Unknown product " + productId);
                return;
            }

            string orderId = "STANDIN." + Guid.NewGuid().ToString("N");
            lastPurchasedProduct = new IAPPurchase
            {
                originalJson = "{\"orderId\":\"" + orderId + "\",\"productId\":\"" + productId + "\"}",
                signature = string.Empty
            };
            completionHandler(true, string.Empty);
        }
    }

    public class IAPProduct
    {
        public string productId;
        public string price;
        public string currencyCode;
    }

    /// <summary>The receipt fields of a purchase that the game passes on to analytics.</summary>
    public class IAPPurchase
    {
        public string originalJson;
        public string signature;
    }
}
