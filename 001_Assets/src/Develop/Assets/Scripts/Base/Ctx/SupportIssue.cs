/// <summary>
/// A record of a support request's fields, all strings. The constructor sets each one to empty so
/// that none starts null.
/// </summary>
[System.Serializable]
public class SupportIssue
{
    public string Email;
    public string AcctId;
    public string TableId;
    public string RoundNumber;
    public string Title;
    public string Category;
    public string Description;

    public SupportIssue()
    {
        Email = string.Empty;
        AcctId = string.Empty;
        TableId = string.Empty;
        RoundNumber = string.Empty;
        Title = string.Empty;
        Category = string.Empty;
        Description = string.Empty;
    }
}
