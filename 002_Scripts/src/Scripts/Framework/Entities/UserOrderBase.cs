/*
 * Abstract data holder for one purchase order: id, product id, four lifecycle dates for placing,
 * dispute, refund and purchase, an external id, and an order status kept as text.
 */
using System;

namespace JalraNix.Entities
{
    public abstract class UserOrderBase
    {
        public UserOrderBase()
        {
            Id = 0;
            ProductId = 0;
            // All four dates start at DateTime.MinValue, which is the only marker the class
            // provides for a date that has not occurred.
            PlaceDate = default(DateTime);
            DisputeDate = default(DateTime);
            RefundDate = default(DateTime);
            PurchaseDate = default(DateTime);
            ExternalId = string.Empty;
            OrderStatus = string.Empty;
        }

        public UserOrderBase(int id, int productId, DateTime placeDate, DateTime disputeDate, DateTime refundDate,
            DateTime purchaseDate, string externalId, string orderStatus)
        {
            Id = id;
            ProductId = productId;
            PlaceDate = placeDate;
            DisputeDate = disputeDate;
            RefundDate = refundDate;
            PurchaseDate = purchaseDate;
            ExternalId = externalId;
            OrderStatus = orderStatus;
        }

        public int Id { get; set; }
        public int ProductId { get; set; }
        public DateTime PlaceDate { get; set; }
        public DateTime DisputeDate { get; set; }
        public DateTime RefundDate { get; set; }
        public DateTime PurchaseDate { get; set; }
        public string ExternalId { get; set; }
        /// <summary>
        /// OrderStatus is a string, unlike the integer Status fields of the other user records.
        /// </summary>
        public string OrderStatus { get; set; }
    }
}
