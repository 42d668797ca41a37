/*
 * Abstract record for a membership tier: an id, category and required points, three float factors
 * for score, bonus and discount, and name, description and thumbnail strings.
 */
namespace com.mirifen.fw.entities.data
{
	public abstract class GameMembershipBase
	{
		#region Constructors
		/// <summary>
		/// Every number defaults to zero, including all three factors, and every string defaults to
		/// empty.
		/// </summary>
		public GameMembershipBase ()
		{
			this.MembershipId = 0;
			this.Category = 0;
			this.RequiredPoints = 0;
			this.ScoreFactor = 0.0f;
			this.BonusFactor = 0.0f;
			this.DiscountFactor = 0.0f;
			this.Name = string.Empty;
			this.Description = string.Empty;
			this.Thumbnail = string.Empty;
		}

		/// <summary>
		/// Arguments are stored in order without range checks, so a discountFactor above 1 or below
		/// 0 is kept exactly as given.
		/// </summary>
		public GameMembershipBase( int membershipId, int category, int requiredPoints, 
			float scoreFactor, float bonusFactor, float discountFactor, string name, string description, string thumbnail )
		{
			this.MembershipId = membershipId;
			this.Category = category;
			this.RequiredPoints = requiredPoints;
			this.ScoreFactor = scoreFactor;
			this.BonusFactor = bonusFactor;
			this.DiscountFactor = discountFactor;

			this.Name = name;
			this.Description = description;
			this.Thumbnail = thumbnail;
		}
		#endregion

		#region Properties
		public int MembershipId { get; set; }

		public int Category { get; set; }

		public int RequiredPoints { get; set; }

		public float ScoreFactor { get; set; }

		public float BonusFactor { get; set; }

		public float DiscountFactor { get; set; }

		public string Name { get; set; }

		public string Description { get; set; }

		public string Thumbnail { get; set; }
		#endregion

		#region Methods
		#endregion
	}
}
