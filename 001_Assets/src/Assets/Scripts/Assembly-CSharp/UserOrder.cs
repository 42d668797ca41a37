/*
 * Purchase order record whose status is a string. The four constants give the status texts, and
 * the constructor forwards every date and field to UserOrderBase.
 */
using JalraNix.Entities;
using System;

public class UserOrder : UserOrderBase
{
	public const string PENDING = "PENDING";

	public const string DISPUTED = "DISPUTED";

	public const string REFUNDED = "REFUNDED";

	public const string COMPLETED = "COMPLETED";

	public UserOrder()
	{
	}

	public UserOrder(int id, int productId, DateTime placeDate, DateTime disputeDate, DateTime refundDate, DateTime purchaseDate, string externalId, string orderStatus) : base(id, productId, placeDate, disputeDate, refundDate, purchaseDate, externalId, orderStatus)
	{
	}
}
