/*
 * Player profile that adds status, login-type and account tests on top of UserProfileBase. It also
 * holds a UserStats object, created with the profile and returned by GetUserStats.
 */
using JalraNix.Entities;
using System;

public class UserProfile : UserProfileBase
{
	public enum UserStatus
	{
		NEW_USER,
		ACTIVE,
		BARRED = 5,
		BANNED = 10
	}

	private UserStats _userStats;

	public UserProfile()
	{
		this._userStats = new UserStats();
	}

	public UserProfile(string acctId, string userName, string firstName, string lastName, string email, string gender, string fullAddress, string loginType, string connectionType, string deviceType, string geoCity, string geoCountry, DateTime birthDate, DateTime playerSinceDate, DateTime lastLoginDate, DateTime vipExpiryDate, int membership, int allianceId, int status) : base(acctId, userName, firstName, lastName, email, gender, fullAddress, loginType, connectionType, deviceType, geoCity, geoCountry, birthDate, playerSinceDate, lastLoginDate, vipExpiryDate, membership, allianceId, status)
	{
		this._userStats = new UserStats();
	}

	public UserStats GetUserStats()
	{
		return this._userStats;
	}

	public bool IsNewUser()
	{
		return base.Status == 0;
	}

	public bool IsBarred()
	{
		return base.Status == 5;
	}

	public bool IsRestricted()
	{
		// Checks the value of BANNED, 10, not BARRED.
		return base.Status == 10;
	}

	public bool IsLoggedInToFacebook()
	{
		return base.LoginType == "FACEBOOK";
	}

	public bool IsLoggedInToEmail()
	{
		return base.LoginType == "EMAIL";
	}

	public bool IsLoggedInToGoogle()
	{
		return base.LoginType == "GOOGLE";
	}

	public bool IsGuest()
	{
		// Any login type other than the three exact, case-sensitive strings, null included, counts
		// as guest.
		return !this.IsLoggedInToFacebook() && !this.IsLoggedInToEmail() && !this.IsLoggedInToGoogle();
	}

	public string GetCountryFlagKey()
	{
		// Example: GeoCountry US gives FLAG_US.
		return "FLAG_" + base.GeoCountry;
	}

	public bool IsSuperUser()
	{
		// Compares the account id as an exact string against a fixed list; any other id, null
		// included, returns false.
		switch (base.AcctId)
		{
		case "1000":
		case "1001":
		case "1002":
		case "1004":
		case "1005":
		case "1006":
		case "1219":
			return true;
		}
		return false;
	}
}
