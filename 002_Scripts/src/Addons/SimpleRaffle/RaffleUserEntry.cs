namespace JalraNix.Addons.SimpleRaffle
{
	/// <summary>
	/// The user's entries in one raffle (Status holds the number of tickets played).
	/// </summary>
	[System.Serializable]
	public class RaffleUserEntry
	{
		public int RaffleId;
		public int Status;

		public RaffleUserEntry()
		{
			RaffleId = 0;
			Status = 0;
		}
	}
}
