// Stand-in for Unity IAP (UnityEngine.Purchasing): the controls of the stand-in store, and the receipts it issued.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace UnityEngine.Purchasing
{
    public static class StandInStore
    {
        /// <summary>The store the stand-in plays; products take their id for this store.</summary>
        public const string StoreName = GooglePlay.Name;

        /// <summary>The price every product is listed at (the stand-in knows no real prices).</summary>
        public static decimal LocalizedPrice = 1m;

        public static string IsoCurrencyCode = "USD";

        private static int _approvals;
        private static int _lastTransaction;
        private static readonly Dictionary<string, IssuedReceipt> _receipts = new Dictionary<string, IssuedReceipt>();

        internal class IssuedReceipt
        {
            public string Receipt;
            public string ProductId;
            public string TransactionId;
            public DateTime PurchaseDate;
        }

        /// <summary>
        /// For tests only: the next purchase is paid (ProcessPurchase gets a receipt that validates).
        /// Nothing else can make a purchase pass.
        /// </summary>
        public static void ApproveNextPurchase()
        {
            _approvals++;
        }

        /// <summary>For tests only: forgets approvals not yet used and every receipt issued.</summary>
        public static void Reset()
        {
            _approvals = 0;
            _lastTransaction = 0;
            _receipts.Clear();
        }

        internal static bool TakeApproval()
        {
            if (_approvals == 0)
            {
                return false;
            }
            _approvals--;
            return true;
        }

        /// <summary>A receipt in Unity IAP's shape: {"Store", "TransactionID", "Payload"}.</summary>
        internal static string IssueReceipt(Product product)
        {
            _lastTransaction++;
            string transactionId = "STANDIN." + _lastTransaction.ToString("D6");
            JObject payload = new JObject();
            payload["productId"] = product.definition.storeSpecificId;
            payload["orderId"] = transactionId;
            JObject receipt = new JObject();
            receipt["Store"] = StoreName;
            receipt["TransactionID"] = transactionId;
            receipt["Payload"] = payload.ToString(Newtonsoft.Json.Formatting.None);
            string text = receipt.ToString(Newtonsoft.Json.Formatting.None);
            _receipts[transactionId] = new IssuedReceipt
            {
                Receipt = text,
                ProductId = product.definition.storeSpecificId,
                TransactionId = transactionId,
                PurchaseDate = DateTime.UtcNow,
            };
            return text;
        }

        internal static IssuedReceipt FindReceipt(string receipt)
        {
            foreach (IssuedReceipt issued in _receipts.Values)
            {
                if (issued.Receipt == receipt)
                {
                    return issued;
                }
            }
            return null;
        }
    }
}
