namespace JalraNix.Addons
{
    /// <summary>
    /// Which friends an app request may be sent to.
    /// </summary>
    public enum FriendFilter
    {
        NONE = 0,
        APP_USERS,
        NON_APP_USERS
    }
}
