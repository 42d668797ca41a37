/// <summary>
/// Opponent profile made of strings plus an item id. The default constructor sets each string to
/// empty and ItemId to zero, so a blank object holds no null strings. The second constructor copies
/// its nine arguments in the order given, with no checks.
/// </summary>
public class GameOpponent
{
	public string AcctId { get; set; }

	public string ShortName { get; set; }

	public string AkaName { get; set; }

	public string FullName { get; set; }

	public string Description { get; set; }

	public string Location { get; set; }

	public string AvatarKey { get; set; }

	public string ThumbnailKey { get; set; }

	public int ItemId { get; set; }

	public GameOpponent()
	{
		this.AcctId = string.Empty;
		this.ShortName = string.Empty;
		this.AkaName = string.Empty;
		this.FullName = string.Empty;
		this.Description = string.Empty;
		this.Location = string.Empty;
		this.AvatarKey = string.Empty;
		this.ThumbnailKey = string.Empty;
		this.ItemId = 0;
	}

	public GameOpponent(string acctId, string shortName, string akaName, string fullName, string description, string location, string avatarKey, string thumbnailKey, int itemId)
	{
		this.AcctId = acctId;
		this.ShortName = shortName;
		this.AkaName = akaName;
		this.FullName = fullName;
		this.Description = description;
		this.Location = location;
		this.AvatarKey = avatarKey;
		this.ThumbnailKey = thumbnailKey;
		this.ItemId = itemId;
	}
}
