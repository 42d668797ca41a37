/*
 * Abstract record of a game item: its id and category, level and membership gates, bonus and price
 * amounts, a usage cap and text fields. Every property is read-write with no validation, and the
 * static DEFAULT supplies the id of a default-built item.
 */
namespace JalraNix.Entities
{
    public abstract class GameItemBase
    {
        #region Constructors
        public GameItemBase()
        {
            // ItemId starts at DEFAULT (-1) rather than 0, so a default-built item cannot be
            // confused with an item whose id is 0.
            ItemId = GameItemBase.DEFAULT;
            Category = 0;
            RequiredLevel = 0;
            RequiredMembership = 0;
            BonusPoints = 0;
            BonusUnits = 0;
            PriceUnits = 0;
            PriceCurrency = 0;
            MaxUsage = 0;
            ItemCode = string.Empty;
            ItemName = string.Empty;
            Description = string.Empty;
            Thumbnail = string.Empty;
        }

        /// <summary>
        /// Arguments are stored in the order the properties are declared. Nine ints in a row mean a
        /// swapped pair still compiles, so named arguments are the safer way to call this.
        /// </summary>
        public GameItemBase(int itemId, int category, int requiredLevel, int requiredMembership, int bonusPoints, int bonusUnits, int priceUnits, int priceCurrency, int maxUsage, 
                            string itemCode, string itemName, string description, string thumbnail)
        {
            ItemId = itemId;
            Category = category;
            RequiredLevel = requiredLevel;
            RequiredMembership = requiredMembership;
            BonusPoints = bonusPoints;
            BonusUnits = bonusUnits;
            PriceUnits = priceUnits;
            PriceCurrency = priceCurrency;
            MaxUsage = maxUsage;
            ItemCode = itemCode;
            ItemName = itemName;
            Description = description;
            Thumbnail = thumbnail;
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


        /// <summary>
        /// This is a static field, not a constant, so the default constructor uses whatever value
        /// it holds when the constructor runs.
        /// </summary>
        public static int DEFAULT = -1;
    }
}
