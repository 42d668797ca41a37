/*
 * Abstract store product record holding ids, value amounts, a float price with its currency
 * string, and descriptive text. All of these are unchecked read-write properties.
 */
namespace JalraNix.Entities
{
    public abstract class GameProductBase
    {
        #region Constructors
        /// <summary>
        /// The defaults set ProdId and StoreId to 1 and BaseCurrency to "USD". ItemId and
        /// MembershipPoints are not assigned here, so they keep the int default of 0.
        /// </summary>
        public GameProductBase()
        {
            ProdId = 1;
            Category = 0;
            StoreId = 1;
            Value = 0;
            ValueBonus = 0;
            // Price is a float, so a value such as 0.99 is stored only approximately.
            Price = 0f;
            ProdCode = string.Empty;
            BaseCurrency = "USD";
            ProdName = string.Empty;
            ProdType = string.Empty;
            Description = string.Empty;
            Thumbnail = string.Empty;
        }

        /// <summary>
        /// The parameter list puts baseCurrency before prodCode, even though the properties declare
        /// ProdCode first. Both are strings, so passing them in property order compiles but swaps
        /// them.
        /// </summary>
        public GameProductBase(int prodId, int category, int storeId, int itemId, int membershipPoints, int value, int valueBonus, float price, string baseCurrency, string prodCode,
                                string prodName, string prodType, string description, string thumbnail)
        {
            ProdId = prodId;
            Category = category;
            StoreId = storeId;
            ItemId = itemId;
            MembershipPoints = membershipPoints;
            Value = value;
            ValueBonus = valueBonus;
            Price = price;
            ProdCode = prodCode;
            BaseCurrency = baseCurrency;
            ProdName = prodName;
            ProdType = prodType;
            Description = description;
            Thumbnail = thumbnail;
        }
        #endregion


        #region Properties
        public int ProdId { get; set; }
        public int Category { get; set; }
        public int StoreId { get; set; }
        public int ItemId { get; set; }
        public int MembershipPoints { get; set; }
        public int Value { get; set; }
        public int ValueBonus { get; set; }
        public float Price { get; set; }
        public string ProdCode { get; set; }
        public string BaseCurrency { get; set; }
        public string ProdName { get; set; }
        public string ProdType { get; set; }
        public string Description { get; set; }
        public string Thumbnail { get; set; }
        #endregion
    }
}
