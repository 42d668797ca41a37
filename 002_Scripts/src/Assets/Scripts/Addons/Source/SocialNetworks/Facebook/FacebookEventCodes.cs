/*
 * Names kinds of Facebook results by number from DEFAULT at 0 in declared order, so INIT is 1 and
 * FB_PAYMENT is 9.
 */
namespace JalraNix.Addons
{
    /// <summary>
    /// What a FacebookResponseData answers.
    /// </summary>
    public enum FacebookEventCodes
    {
        DEFAULT = 0,
        INIT,
        LOGIN,
        GET_APP_FRIEND_USERS,
        GET_USER_LIKES,
        LINK_SHARED,
        PHOTO_SHARED,
        APP_REQUEST_SENT,
        INITIALIZED_INAPP,
        FB_PAYMENT
    }
}
