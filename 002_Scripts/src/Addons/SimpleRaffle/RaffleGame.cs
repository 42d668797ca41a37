namespace JalraNix.Addons.SimpleRaffle
{
	/// <summary>
	/// A raffle as the raffle server lists it: its prize, its ticket rules and the time left to its next draw.
	/// </summary>
	[System.Serializable]
	public class RaffleGame
	{
		public int RaffleId;
		public string Name;
		public long Prize;
		public int VipMultiplier;
		public string Thumbnail;
		public long RemainingSecs;
		public int CooldownMins;
		public int MaxTotalEntry;
		public string Units;

		public RaffleGame()
		{
			RaffleId = 0;
			Name = string.Empty;
			Prize = 0;
			VipMultiplier = 0;
			Thumbnail = string.Empty;
			RemainingSecs = 0;
			CooldownMins = 0;
			MaxTotalEntry = 0;
			Units = string.Empty;
		}

		/// <summary>
		/// Counts one second down to the next draw, stopping at zero.
		/// </summary>
		public void DecrementRemainingSecs()
		{
			if (RemainingSecs > 0)
			{
				RemainingSecs--;
			}
		}
	}
}
