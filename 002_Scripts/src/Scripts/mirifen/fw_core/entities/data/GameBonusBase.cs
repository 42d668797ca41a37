/*
 * Abstract record for a bonus definition: an id, unit and currency amounts, an interval, a name
 * and a special date.
 */
using System;

namespace com.mirifen.fw.entities.data
{
	public abstract class GameBonusBase
	{
		#region Constructors
		/// <summary>
		/// BonusId defaults to 1, while the amounts and the interval start at 0.
		/// </summary>
		public GameBonusBase ()
		{
			this.BonusId = 1;
			this.BonusUnits = 0;
			this.BonusCurrency = 0;
			this.Interval = 0;
			this.Name = string.Empty;
			// new DateTime() equals DateTime.MinValue, so an unset special date holds that value.
			this.SpecialDate = new DateTime();
		}

		public GameBonusBase( int bonusId, int bonusUnits, int bonusCurrency, int interval,
			string name, DateTime specialDate )
		{
			this.BonusId = bonusId;
			this.BonusUnits = bonusUnits;
			this.BonusCurrency = bonusCurrency;
			this.Interval = interval;
			this.Name = name;
			this.SpecialDate = specialDate;
		}
		#endregion

		#region Properties
		public int BonusId { get; set; }

		public int BonusUnits { get; set; }

		public int BonusCurrency { get; set; }

		public int Interval { get; set; }

		public string Name { get; set; }

		public DateTime SpecialDate { get; set; }
		#endregion

		#region Methods
		#endregion

	}
}
