/// <summary>
/// One leaderboard row holding a rank, an account and display text. The default constructor starts
/// each string empty and the rank at zero, and the other constructor copies its six arguments
/// without checks.
/// </summary>
public class GameLeaderboard
{
	public int Rank { get; set; }

	public string AcctId { get; set; }

	public string Name { get; set; }

	public string Avatar { get; set; }

	public string Title { get; set; }

	public string Details { get; set; }

	public GameLeaderboard()
	{
		this.Rank = 0;
		this.AcctId = string.Empty;
		this.Name = string.Empty;
		this.Avatar = string.Empty;
		this.Title = string.Empty;
		this.Details = string.Empty;
	}

	public GameLeaderboard(int rank, string acctId, string name, string avatar, string title, string details)
	{
		this.Rank = rank;
		this.AcctId = acctId;
		this.Name = name;
		this.Avatar = avatar;
		this.Title = title;
		this.Details = details;
	}
}
