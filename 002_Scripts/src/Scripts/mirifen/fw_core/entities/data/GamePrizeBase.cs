/*
 * Abstract record for a prize: its id, the id of a bonus item, unit and currency amounts, and a
 * name.
 */
namespace com.mirifen.fw.entities.data
{
	public abstract class GamePrizeBase
	{
		#region Constructors
		/// <summary>
		/// Every id and amount starts at 0 and the name starts empty.
		/// </summary>
		public GamePrizeBase ()
		{
			this.PrizeId = 0;
			this.BonusItemId = 0;

			this.BonusUnits = 0;
			this.BonusCurrency = 0;

			this.Name = string.Empty;
		}

		/// <summary>
		/// Stores the arguments without checks.
		/// </summary>
		public GamePrizeBase( int prizeId, int bonusItemId, int bonusUnits, int bonusCurrency, string name )
		{
			this.PrizeId = prizeId;

			this.BonusItemId = bonusItemId;
			this.BonusUnits = bonusUnits;
			this.BonusCurrency = bonusCurrency;
			this.Name = name;
		}
		#endregion

		#region Properties
		public int PrizeId { get; set; }

		public int BonusItemId { get; set; }

		public int BonusUnits { get; set; }

		public int BonusCurrency { get; set; }

		public string Name { get; set; }
		#endregion

		#region Methods
		#endregion
	}
}
