/*
 * Abstract record pairing an item id with the quantity held.
 */
namespace com.mirifen.fw.entities.data
{
	public abstract class UserItemBase
	{
		#region Constructors
		/// <summary>
		/// Both start at 0, and nothing here stops a negative quantity.
		/// </summary>
		public UserItemBase()
		{
			this.ItemId = 0;
			this.Quantity = 0;
		}

		public UserItemBase( int itemId, int quantity )
		{
			this.ItemId = itemId;
			this.Quantity = quantity;
		}
		#endregion

		#region Properties
		public int ItemId { get; set; }

		public int Quantity { get; set; }
		#endregion

		#region Methods
		#endregion
	}
}
