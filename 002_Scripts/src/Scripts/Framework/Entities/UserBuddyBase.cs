/*
 * Abstract data holder for another player shown as a buddy: id, experience level and value,
 * membership, unit and currency balances, name, avatar and online flag.
 */
namespace JalraNix.Entities
{
    public abstract class UserBuddyBase
    {
        public UserBuddyBase()
        {
            BuddyId = 0;
            ExpLevel = 0;
            ExpValue = 0;
            Membership = 0;
            GameUnits = 0;
            GameCurrency = 0;
            // Strings start empty, not null, so display code can read a default buddy without null
            // checks.
            Name = string.Empty;
            Avatar = string.Empty;
            IsOnline = false;
        }

        /// <summary>
        /// Balances are taken as long, as in UserStatsBase, while level, experience and membership
        /// stay int. Every value, including a null name or avatar, is stored exactly as passed.
        /// </summary>
        public UserBuddyBase(int buddyId, int expLevel, int expValue, int membership, 
                            long gameUnits, long gameCurrency, string name, string avatar, bool isOnline)
        {
            BuddyId = buddyId;
            ExpLevel = expLevel;
            ExpValue = expValue;
            Membership = membership;
            GameUnits = gameUnits;
            GameCurrency = gameCurrency;
            Name = name;
            Avatar = avatar;
            IsOnline = isOnline;
        }

        public int BuddyId { get; set; }
        public int ExpLevel { get; set; }
        public int ExpValue { get; set; }
        public int Membership { get; set; }
        public long GameUnits { get; set; }
        public long GameCurrency { get; set; }
        public string Name { get; set; }
        public string Avatar { get; set; }
        public bool IsOnline { get; set; }
    }
}
