/*
 * Abstract record for a catalog item: an id, category, required level and membership, bonus and
 * price amounts, a usage cap, and code, name, description and thumbnail strings.
 */
namespace com.mirifen.fw.entities.data
{
	public abstract class GameItemBase
	{
		#region Constants
		/// <summary>
		/// Item identifier DEFAULT
		/// </summary>
		public static int DEFAULT = -1;
		#endregion

		#region Constructors
		/// <summary>
		/// ItemId starts at DEFAULT (-1), so a default item differs from one with id 0; all other
		/// numbers start at 0 and all strings start empty.
		/// </summary>
		public GameItemBase ()
		{
			// DEFAULT is a mutable static field read at construction, so reassigning it later
			// changes only items created afterwards.
			this.ItemId = DEFAULT;

			this.Category = 0;
			this.RequiredLevel = 0;
			this.RequiredMembership = 0;
			this.BonusPoints = 0;
			this.BonusUnits = 0;
			this.PriceUnits = 0;
			this.PriceCurrency = 0;
			this.MaxUsage = 0;

			this.ItemCode = string.Empty;
			this.ItemName = string.Empty;
			this.Description = string.Empty;
			this.Thumbnail = string.Empty;
		}

		/// <summary>
		/// The thirteen arguments map one to one onto the properties in declared order, nine ints
		/// and then four strings, with no validation.
		/// </summary>
		public GameItemBase( int itemId, int category, int requiredLevel, int requiredMembership,
			int bonusPoints, int bonusUnits, int priceUnits, int priceCurrency, int maxUsage,
			string itemCode, string itemName, string description, string thumbnail )
		{
			this.ItemId = itemId;

			this.Category = category;
			this.RequiredLevel = requiredLevel;
			this.RequiredMembership = requiredMembership;
			this.BonusPoints = bonusPoints;
			this.BonusUnits = bonusUnits;
			this.PriceUnits = priceUnits;
			this.PriceCurrency = priceCurrency;
			this.MaxUsage = maxUsage;

			this.ItemCode = itemCode;
			this.ItemName = itemName;
			this.Description = description;
			this.Thumbnail = thumbnail;
		}

		#endregion

		#region Properties
		public int ItemId { get; set; }

		public int Category { get; set; }

		public int RequiredLevel { get; set; }

		public int RequiredMembership { get; set; }

		public int BonusPoints { get; set; }

		public int BonusUnits { get; set; }

		public int PriceUnits { get; set; }

		public int PriceCurrency { get; set; }

		public int MaxUsage { get; set; }

		public string ItemCode { get; set; }

		public string ItemName { get; set; }

		public string Description { get; set; }

		public string Thumbnail { get; set; }
		#endregion

		#region Methods
		#endregion
	}
}
