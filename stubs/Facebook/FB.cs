// Stand-in for the Facebook SDK for Unity (Facebook.Unity: FB, FB.Canvas, AccessToken): a signed-out Facebook.
// Init succeeds; login, share and app requests come back cancelled; Graph calls and payments come back with an error.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod
    {
        GET,
        POST
    }

    /// <summary>
    /// The session's token. Nobody signs in to the stand-in, so there is never a current token.
    /// </summary>
    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; private set; }

        public string UserId { get; private set; }

        public IEnumerable<string> Permissions { get; private set; }
    }

    public static class FB
    {
        private const string NoSessionError = "An active access token must be used to query information about the current user.";

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null)
        {
            IsInitialized = true;
            if (onInitComplete != null)
            {
                onInitComplete();
            }
        }

        /// <summary>Marks an app launch for Facebook's app events; the stand-in has no app events to send.</summary>
        public static void ActivateApp()
        {
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            Answer(callback, FacebookResult.Cancel());
        }

        public static void LogInWithPublishPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            Answer(callback, FacebookResult.Cancel());
        }

        public static void LogOut()
        {
        }

        public static void ShareLink(Uri contentURL = null, string contentTitle = "", string contentDescription = "", Uri photoURL = null, FacebookDelegate<IShareResult> callback = null)
        {
            Answer(callback, FacebookResult.Cancel());
        }

        public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
        {
            Answer(callback, FacebookResult.Cancel());
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, WWWForm formData = null)
        {
            Answer(callback, FacebookResult.Fail(NoSessionError));
        }

        public static class Canvas
        {
            public static void PayWithProductId(string productId, string action = "purchaseiap", int quantity = 1, int? quantityMin = null, int? quantityMax = null, string requestId = null, string pricepointId = null, string testCurrency = null, FacebookDelegate<IPayResult> callback = null)
            {
                Answer(callback, FacebookResult.Fail(NoSessionError));
            }
        }

        private static void Answer<T>(FacebookDelegate<T> callback, FacebookResult result) where T : IResult
        {
            if (callback != null)
            {
                callback((T)(IResult)result);
            }
        }
    }
}
