// Stand-in for the Facebook SDK for Unity (Facebook.Unity: FB, FB.Canvas, AccessToken): Facebook as the run gives it.
// Init succeeds; login, Graph calls, app requests and shares answer with what the run gave for them (FB.SetAnswer),
// else login, share and app requests come back cancelled and Graph calls with an error; payments always fail.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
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
    /// The session's token: set by a login the run answered, until LogOut.
    /// </summary>
    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }

        public string UserId { get; private set; }

        public IEnumerable<string> Permissions { get; private set; }

        /// <summary>The token of a login answer: {"user_id": ID, "access_token": TOKEN, "permissions": [NAME, ...]}.</summary>
        internal static AccessToken FromLogin(string login)
        {
            JObject answer = JObject.Parse(login);
            return new AccessToken { UserId = (string)answer["user_id"], Permissions = answer["permissions"].ToObject<List<string>>() };
        }
    }

    public static class FB
    {
        private const string NoSessionError = "An active access token must be used to query information about the current user.";

        private static readonly Dictionary<string, string> _answers = new Dictionary<string, string>();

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
            FacebookResult login = Dialog("login");
            if (!login.Cancelled)
            {
                AccessToken.CurrentAccessToken = AccessToken.FromLogin(login.RawResult);
            }
            Answer(callback, login);
        }

        public static void LogInWithPublishPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            Answer(callback, FacebookResult.Cancel());
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
        }

        public static void ShareLink(Uri contentURL = null, string contentTitle = "", string contentDescription = "", Uri photoURL = null, FacebookDelegate<IShareResult> callback = null)
        {
            Answer(callback, Dialog("share"));
        }

        public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
        {
            Answer(callback, Dialog("request"));
        }

        /// <summary>Answers a signed-in call with the JSON given for its path without the query; a picture also with a blank texture.</summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, WWWForm formData = null)
        {
            string path = Key(query);
            string graph = IsLoggedIn ? Given(path) : null;
            Answer(callback, graph != null ? FacebookResult.Succeed(graph, path.EndsWith("/picture") ? new Texture2D(8, 8) : null)
                : FacebookResult.Fail(IsLoggedIn ? "The run gave no answer for " + path : NoSessionError));
        }

        /// <summary>
        /// Stand-in only: the run's answer for WHAT ("login", "request", "share" or a Graph path, its query left out): the
        /// raw JSON handed back for it from now on.
        /// </summary>
        public static void SetAnswer(string what, string answer)
        {
            _answers[Key(what)] = answer;
        }

        /// <summary>Stand-in only: forgets the answers and signs out (a fresh run).</summary>
        public static void ResetStandIn()
        {
            _answers.Clear();
            AccessToken.CurrentAccessToken = null;
        }

        private static string Given(string what)
        {
            string answer;
            return _answers.TryGetValue(what, out answer) ? answer : null;
        }

        /// <summary>A dialog's result: what the run gave for it, else cancelled by the user.</summary>
        private static FacebookResult Dialog(string what)
        {
            string answer = Given(what);
            return answer != null ? FacebookResult.Succeed(answer) : FacebookResult.Cancel();
        }

        /// <summary>A Graph path as "/PATH" without its query; the dialogs by name.</summary>
        private static string Key(string what)
        {
            return what == "login" || what == "request" || what == "share" ? what : "/" + what.Split('?')[0].TrimStart('/');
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
