/*
 * Abstract record for a purchasable product: ids, category, membership points, a value and a bonus
 * value, a float price with its currency code, and code, name, type, description and thumbnail
 * strings.
 */
namespace com.mirifen.fw.entities.data
{
	/// Product base
	public abstract class GameProductBase
	{
		#region Constructors
		/// <summary>
		/// ProdId starts at 1 and BaseCurrency at "USD"; ItemId and MembershipPoints are never
		/// assigned here, so they keep the int default of 0.
		/// </summary>
		public GameProductBase()
		{
			this.ProdId = 1;

			this.Category = 0;
			this.Value = 0;
			this.ValueBonus = 0;

			this.Price = 0;

			this.ProdCode = string.Empty;
			this.BaseCurrency = "USD";
			this.ProdName = string.Empty;
			this.ProdType = string.Empty;
			this.Description = string.Empty;
			this.Thumbnail = string.Empty;
		}

		/// <summary>
		/// Unlike the parameterless constructor, this one sets ItemId and MembershipPoints;
		/// baseCurrency comes before prodCode in the argument list.
		/// </summary>
		public GameProductBase( int prodId, int category, int itemId, int membershipPoints, int value, int valueBonus, 
			float price, string baseCurrency, string prodCode, string prodName, string prodType, string description, string thumbnail )
		{
			this.ProdId = prodId;

			this.Category = category;
			this.ItemId = itemId;
			this.MembershipPoints = membershipPoints;		
			this.Value = value;
			this.ValueBonus = valueBonus;

			this.Price = price;

			this.ProdCode = prodCode;
			this.BaseCurrency = baseCurrency;
			this.ProdName = prodName;
			this.ProdType = prodType;
			this.Description = description;
			this.Thumbnail = thumbnail;
		}
		#endregion

		#region Properties
		public int ProdId { get; set; }

		public int Category { get; set; }

		public int ItemId { get; set; }

		public int MembershipPoints { get; set; }

		public int Value { get; set; }

		public int ValueBonus { get; set; }

		/// <summary>
		/// Price is a float, so amounts such as 0.99 are stored only approximately.
		/// </summary>
		public float Price { get; set; }

		public string ProdCode { get; set; }

		public string BaseCurrency { get; set; }

		public string ProdName { get; set; }

		public string ProdType { get; set; }

		public string Description { get; set; }

		public string Thumbnail { get; set; }
		#endregion

		#region Methods
		#endregion

	}
}
