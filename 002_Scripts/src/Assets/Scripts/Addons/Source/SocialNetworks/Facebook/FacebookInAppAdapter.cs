/*
 * Plain data holders for a Facebook in-app product and a purchase receipt, with constructors that
 * set every field to empty or zero so none starts null.
 */
using UnityEngine;

namespace JalraNix.Addons
{
    public class FacebookInAppProduct
    {
        public FacebookInAppProduct()
        {
            ProductId = string.Empty;
            Title = string.Empty;
            Price = 0.0f;
            CurrencyCode = string.Empty;
        }

        public string ProductId;
        public string Title;
        public float Price;
        public string CurrencyCode;
    }

    public class FacebookInAppReceipt
    {
        public FacebookInAppReceipt()
        {
            // Every receipt field is a string, amounts and quantities included; only StoreId
            // starts with a fixed store name.
            StoreId = "FacebookStore";
            PaymentId = string.Empty;
            PurchaseToken = string.Empty;
            Status = string.Empty;
            Amount = string.Empty;
            Currency = string.Empty;
            Quantity = string.Empty;
            ProductId = string.Empty;
            PurchaseTime = string.Empty;
        }
        public string StoreId;
        public string PaymentId;
        public string PurchaseToken;
        public string Status;
        public string Amount;
        public string Currency;
        public string Quantity;
        public string ProductId;
        public string PurchaseTime;
    }
}
