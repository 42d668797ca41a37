/*
 * Abstract data holder for a player's experience level and value plus unit and currency balances.
 * The balances are held as long, and all four values start at zero.
 */
namespace JalraNix.Entities
{
    public abstract class UserStatsBase
    {
        public UserStatsBase()
        {
            ExpLevel = 0;
            ExpValue = 0;
            GameUnits = 0;
            GameCurrency = 0;
        }

        public UserStatsBase(int expLevel, int expValue, long gameUnits, long gameCurrency)
        {
            ExpLevel = expLevel;
            ExpValue = expValue;
            GameUnits = gameUnits;
            GameCurrency = gameCurrency;
        }

        public int ExpLevel { get; set; }
        public int ExpValue { get; set; }
        public long GameUnits { get; set; }
        public long GameCurrency { get; set; }
    }
}
