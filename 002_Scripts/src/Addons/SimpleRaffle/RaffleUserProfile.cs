namespace JalraNix.Addons.SimpleRaffle
{
	/// <summary>
	/// The player as the raffle server knows them, sent when the raffle is initialized.
	/// </summary>
	[System.Serializable]
	public class RaffleUserProfile
	{
		public string AcctId;
		public string UserName;
		public string FirstName;
		public string LastName;
		public string Avatar;
		public string GeoCity;
		public string GeoCountry;
		public string AccessToken;

		public RaffleUserProfile()
		{
			AcctId = string.Empty;
			UserName = string.Empty;
			FirstName = string.Empty;
			LastName = string.Empty;
			Avatar = string.Empty;
			GeoCity = string.Empty;
			GeoCountry = string.Empty;
			AccessToken = string.Empty;
		}
	}
}
