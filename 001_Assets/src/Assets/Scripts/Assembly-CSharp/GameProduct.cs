/*
 * Store product that adds promo text and classification tests on the base product code and
 * category. Most tests look for fixed text inside ProdCode, so they depend on how codes are named,
 * while IsItem and IsVipClub read the numeric Category.
 */
using JalraNix.Entities;
using System;

public class GameProduct : GameProductBase
{
	public enum StoreTypes
	{
		DEFAULT = 1,
		WOOT,
		FACEBOOK
	}

	public enum GameProductStoreIds
	{
		STORE_REGULAR = 1
	}

	public enum GameProductCategories
	{
		VIP = 3,
		SERVICE = 4
	}

	public enum Categories
	{
		IAP = 2
	}

	public string PromoText;

	public GameProduct()
	{
		this.PromoText = string.Empty;
	}

	public GameProduct(int prodID, int category, int storeId, int itemId, int membershipPoints, int value, int valueBonus, float price, string baseCurrency, string prodCode, string prodName, string prodType, string description, string thumbnail, string promoText) : base(prodID, category, storeId, itemId, membershipPoints, value, valueBonus, price, baseCurrency, prodCode, prodName, prodType, description, thumbnail)
	{
		this.PromoText = promoText;
	}

	public bool IsTongJar()
	{
		return base.ProdCode == "tongjar" || base.ProdCode == "tongjarpromo";
	}

	public bool IsHitterSpin()
	{
		return this.IsNormalHitterSpin() || this.IsSpecialHitterSpin() || this.IsFreeHitterSpin();
	}

	public bool IsNormalHitterSpin()
	{
		return base.ProdCode.IndexOf("normalhitterspin") >= 0;
	}

	public bool IsSpecialHitterSpin()
	{
		return base.ProdCode.IndexOf("specialhitterspin") >= 0;
	}

	public bool IsFreeHitterSpin()
	{
		return base.ProdCode.IndexOf("freehitterspin") >= 0;
	}

	public bool IsItem()
	{
		// Needs both category 5 and a positive ItemId, so an ItemId of 0 never counts.
		return base.Category == 5 && base.ItemId > 0;
	}

	public bool IsSidekick()
	{
		// Matches any code that contains the two letters anywhere, not only as a prefix.
		return base.ProdCode.IndexOf("sk") >= 0;
	}

	public bool IsVipClub()
	{
		return base.Category == 3;
	}

	public bool IsVipOnDemand()
	{
		// True for every category-3 product except the one coded exactly vipclub.
		return this.IsVipClub() && base.ProdCode != "vipclub";
	}
}
