// Stand-in for the Facebook SDK for Unity (Facebook.Unity): the results handed to FB's callbacks.
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Facebook.Unity
{
    public interface IResult
    {
        string Error { get; }

        string RawResult { get; }

        bool Cancelled { get; }
    }

    /// <summary>
    /// Unlike the SDK's login result, this one carries no AccessToken property.
    /// </summary>
    public interface ILoginResult : IResult
    {
    }

    public interface IGraphResult : IResult
    {
        Texture2D Texture { get; }
    }

    public interface IShareResult : IResult
    {
    }

    public interface IAppRequestResult : IResult
    {
    }

    public interface IPayResult : IResult
    {
    }

    /// <summary>
    /// One answer: the raw JSON the run gave, or cancelled by the user, or failed with an error.
    /// </summary>
    internal class FacebookResult : ILoginResult, IGraphResult, IShareResult, IAppRequestResult, IPayResult
    {
        private static int _lastCallbackId;

        public string Error { get; private set; }

        public string RawResult { get; private set; }

        public bool Cancelled { get; private set; }

        public Texture2D Texture { get; private set; }

        public static FacebookResult Succeed(string raw, Texture2D texture = null)
        {
            return new FacebookResult { RawResult = raw, Texture = texture };
        }

        public static FacebookResult Cancel()
        {
            JObject raw = new JObject();
            raw["cancelled"] = true;
            raw["callback_id"] = NextCallbackId();
            return new FacebookResult { Cancelled = true, RawResult = raw.ToString(Newtonsoft.Json.Formatting.None) };
        }

        public static FacebookResult Fail(string error)
        {
            JObject raw = new JObject();
            raw["error"] = error;
            raw["callback_id"] = NextCallbackId();
            return new FacebookResult { Error = error, RawResult = raw.ToString(Newtonsoft.Json.Formatting.None) };
        }

        private static string NextCallbackId()
        {
            _lastCallbackId++;
            return _lastCallbackId.ToString();
        }
    }
}
