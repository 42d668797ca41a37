namespace JalraNix.Addons.SimpleRaffle
{
	/// <summary>
	/// A raffle draw's winner (DateId is the draw date as yyyymmdd; Status 0 means the prize is not claimed yet).
	/// </summary>
	[System.Serializable]
	public class RaffleWinner
	{
		public int RaffleId;
		public int WinnerId;
		public int DateId;
		public int Status;
		public string AcctId;
		public string Avatar;
		public string Name;
		public long Prize;

		public RaffleWinner()
		{
			RaffleId = 0;
			WinnerId = 0;
			DateId = 0;
			Status = 0;
			AcctId = string.Empty;
			Avatar = string.Empty;
			Name = string.Empty;
			Prize = 0;
		}
	}
}
