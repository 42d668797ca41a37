/*
 * Extends the shared item entity with a group number and three combat bonuses that only this class
 * stores. The long constructor hands the other arguments to GameItemBase and sets these four
 * itself.
 */
using JalraNix.Entities;

public class GameItem : GameItemBase
{
	public enum GameItemCategories
	{
		CHIP = 1,
		GAME = 2
	}

	public int ItemGroup { get; set; }

	public int BonusHP { get; set; }

	public int BonusOffense { get; set; }

	public int BonusDefense { get; set; }

	public GameItem()
	{
	}

	public GameItem(int itemId, int category, int itemGroup, int requiredLevel, int requiredMembership, int bonusPoints, int bonusUnits, int bonusHP, int bonusOffense, int bonusDefense, int priceUnits, int priceCurrency, int maxUsage, string itemCode, string itemName, string description, string thumbnail) : base(itemId, category, requiredLevel, requiredMembership, bonusPoints, bonusUnits, priceUnits, priceCurrency, maxUsage, itemCode, itemName, description, thumbnail)
	{
		this.ItemGroup = itemGroup;
		this.BonusHP = bonusHP;
		this.BonusOffense = bonusOffense;
		this.BonusDefense = bonusDefense;
	}
}
