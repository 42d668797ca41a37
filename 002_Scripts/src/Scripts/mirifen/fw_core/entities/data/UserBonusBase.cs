/*
 * Abstract record of a bonus granted to a user: an entry id, a date, a bonus id, a status, and the
 * unit and currency amounts.
 */
using System;

namespace com.mirifen.fw.entities.data
{
	public abstract class UserBonusBase
	{
		#region Constructors
		public UserBonusBase ()
		{
			this.Id = 0;
			// An unset bonus date equals DateTime.MinValue.
			this.BonusDate = new DateTime();
			this.BonusId = 0;
			this.Status = 0;
			this.BonusUnits = 0;
			this.BonusCurrency = 0;
		}

		/// <summary>
		/// The parameter list puts status last, after the amounts, while the properties declare
		/// Status before them.
		/// </summary>
		public UserBonusBase( int id, DateTime bonusDate, int bonusId, int bonusUnits, int bonusCurrency, int status )
		{
			this.Id = id;
			this.BonusDate = bonusDate;
			this.BonusId = bonusId;
			this.Status = status;
			this.BonusUnits = bonusUnits;
			this.BonusCurrency = bonusCurrency;
		}
		#endregion

		#region Properties
		public int Id { get; set; }

		public DateTime BonusDate { get; set; }

		public int BonusId { get; set; }

		public int Status { get; set; }

		public int BonusUnits { get; set; }

		public int BonusCurrency { get; set; }
		#endregion

		#region Methods
		#endregion

	}
}
