/// <summary>
/// Plain jackpot record. The parameterless constructor sets the strings to empty instead of null,
/// while the full constructor stores whatever it is given, null included.
/// </summary>
public class GameJackpot
{
	public int JackpotId { get; set; }

	public string JackpotCode { get; set; }

	public string JackpotName { get; set; }

	public string Thumbnail { get; set; }

	public int JackpotPrize { get; set; }

	public GameJackpot()
	{
		this.JackpotId = 0;
		this.JackpotCode = string.Empty;
		this.JackpotName = string.Empty;
		this.Thumbnail = string.Empty;
		this.JackpotPrize = 0;
	}

	public GameJackpot(int jackpotId, string jackpotCode, string jackpotName, string thumbnail, int prize)
	{
		this.JackpotId = jackpotId;
		this.JackpotCode = jackpotCode;
		this.JackpotName = jackpotName;
		this.Thumbnail = thumbnail;
		this.JackpotPrize = prize;
	}
}
