/*
 * Abstract record for a buddy: an id, experience level and value, membership, unit and currency
 * balances, a name, an avatar and an online flag.
 */
namespace com.mirifen.fw.entities.data
{
	public abstract class UserBuddyBase
	{
		#region Constructors
		/// <summary>
		/// Every number defaults to 0, both strings default to empty and IsOnline defaults to
		/// false.
		/// </summary>
		public UserBuddyBase ()
		{
			this.BuddyId = 0;
			this.ExpLevel = 0;
			this.ExpValue = 0;
			this.Membership = 0;
			this.GameUnits = 0;
			this.GameCurrency = 0;
			this.Name = string.Empty;
			this.Avatar = string.Empty;
			this.IsOnline = false;
		}

		/// <summary>
		/// gameUnits and gameCurrency are long, unlike the int amounts in the other records, so
		/// balances above int.MaxValue (2147483647) still fit.
		/// </summary>
		public UserBuddyBase( int buddyId, int expLevel, int expValue, int membership, long gameUnits, 
			long gameCurrency, string name, string avatar, bool isOnline )
		{
			this.BuddyId = buddyId;
			this.ExpLevel = expLevel;
			this.ExpValue = expValue;
			this.Membership = membership;
			this.GameUnits = gameUnits;
			this.GameCurrency = gameCurrency;
			this.Name = name;
			this.Avatar = avatar;
			this.IsOnline = isOnline;
		}
		#endregion

		#region Properties
		public int BuddyId { get; set; }

		public int ExpLevel { get; set; }

		public int ExpValue { get; set; }

		public int Membership { get; set; }

		public long GameUnits { get; set; }

		public long GameCurrency { get; set; }

		public string Name { get; set; }

		public string Avatar { get; set; }

		public bool IsOnline { get; set; }
		#endregion

		#region Methods
		#endregion
	}
}
