/*
 * Records one jackpot win: who won, which jackpot, the amount and when. The default constructor
 * sets strings empty, numbers to zero and WonDate to default(DateTime). The other constructor
 * stores its arguments unchanged, with firstName going to Firstname.
 */
using System;

public class GameWinner
{
	public int Id { get; set; }

	public string AcctId { get; set; }

	public int JackpotId { get; set; }

	public int JackpotPrize { get; set; }

	public string FacebookId { get; set; }

	public string Firstname { get; set; }

	public DateTime WonDate { get; set; }

	public GameWinner()
	{
		this.Id = 0;
		this.AcctId = string.Empty;
		this.JackpotId = 0;
		this.JackpotPrize = 0;
		this.FacebookId = string.Empty;
		this.Firstname = string.Empty;
		this.WonDate = default(DateTime);
	}

	public GameWinner(int id, string acctId, int jackpotId, int jackpotPrize, string facebookId, string firstName, DateTime wonDate)
	{
		this.Id = id;
		this.AcctId = acctId;
		this.JackpotId = jackpotId;
		this.JackpotPrize = jackpotPrize;
		this.FacebookId = facebookId;
		this.Firstname = firstName;
		this.WonDate = wonDate;
	}
}
