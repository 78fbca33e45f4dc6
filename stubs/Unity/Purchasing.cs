// Stand-in for the app store (billing) behind the game's UnityPurchaser, written for this project.
// It lists no products and answers every purchase unpaid; only a test's own call to
// AnswerPaidForTests may change that. No key, start, setting or date passes it.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Tests")]

namespace UnityEngine.Purchasing
{
    public class Product
    {
        public string id;
        public string localizedPriceString;
    }

    public static class Store
    {
        static bool paid;

        public static List<Product> Products
        {
            get { return new List<Product>(); }
        }

        public static void InitiatePurchase(string productId, Action<string, bool> onResult)
        {
            Debug.Log("[Store] purchase " + productId + ": " + (paid ? "paid" : "not paid"));
            onResult(productId, paid);
        }

        // For tests only.
        internal static void AnswerPaidForTests(bool value)
        {
            paid = value;
        }
    }
}
