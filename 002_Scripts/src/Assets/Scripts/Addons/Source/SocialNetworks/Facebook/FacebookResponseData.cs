namespace JalraNix.Addons
{
    /// <summary>
    /// Empty class to simply categories Facebook data for clearer code
    /// </summary>
    public abstract class FacebookData
    {
    }
}
