/*
 * Membership tier that adds four per-tier limits to GameMembershipBase. The full constructor sends
 * the shared fields, factors and texts to the base and keeps the four limits here.
 */
using JalraNix.Entities;

public class GameMembership : GameMembershipBase
{
	public enum GameMembershipCategories
	{
		VIP = 2
	}

	public int MaxReferrals { get; set; }

	public int MaxGifts { get; set; }

	public int MaxJar { get; set; }

	public int MaxGiftChipId { get; set; }

	public GameMembership()
	{
		// Without data, all four limits start at zero.
		this.MaxReferrals = 0;
		this.MaxGifts = 0;
		this.MaxJar = 0;
		this.MaxGiftChipId = 0;
	}

	public GameMembership(int membershipId, int category, int requiredPoints, float scoreFactor, float bonusFactor, float discountFactor, int maxReferrals, int maxGifts, int maxJar, int maxGiftChipId, string name, string description, string thumbnail) : base(membershipId, category, requiredPoints, scoreFactor, bonusFactor, discountFactor, name, description, thumbnail)
	{
		this.MaxReferrals = maxReferrals;
		this.MaxGifts = maxGifts;
		this.MaxJar = maxJar;
		this.MaxGiftChipId = maxGiftChipId;
	}
}
