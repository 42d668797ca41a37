/*
 * Buddy record whose constructor forwards nine values, including long unit and currency totals, to
 * UserBuddyBase.
 */
using JalraNix.Entities;

public class UserBuddy : UserBuddyBase
{
	public UserBuddy()
	{
	}

	public UserBuddy(int buddyId, int expLevel, int expValue, int membership, long gameUnits, long gameCurrency, string name, string avatar, bool isOnline) : base(buddyId, expLevel, expValue, membership, gameUnits, gameCurrency, name, avatar, isOnline)
	{
	}
}
