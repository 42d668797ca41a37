/*
 * Abstract prize record holding a prize id, a bonus item id, unit and currency amounts, and a
 * name. The default constructor sets every number to zero and leaves the name empty.
 */
namespace JalraNix.Entities
{
    public abstract class GamePrizeBase
    {
        #region Constructors
        public GamePrizeBase()
        {
            PrizeId = 0;
            BonusItemId = 0;
            BonusUnits = 0;
            BonusCurrency = 0;
            Name = string.Empty;
        }

        /// <summary>
        /// Arguments are stored unchanged, and no amount is checked for sign.
        /// </summary>
        public GamePrizeBase(int prizeId, int bonusItemId, int bonusUnits, int bonusCurrency, string name)
        {
            PrizeId = prizeId;
            BonusItemId = bonusItemId;
            BonusUnits = bonusUnits;
            BonusCurrency = bonusCurrency;
            Name = name;
        }
        #endregion


        #region Properties
        public int PrizeId { get; set; }
        public int BonusItemId { get; set; }
        public int BonusUnits { get; set; }
        public int BonusCurrency { get; set; }
        public string Name { get; set; }
        #endregion
    }
}
