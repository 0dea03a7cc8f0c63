// Stand-in for the Facebook Unity SDK's delegates, HttpMethod, AccessToken, Constants and result interfaces.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod { GET, POST, DELETE }

    public static class Constants
    {
        public static string GraphUrl { get { return FB.GraphBase; } }
    }

    /// <summary>
    /// Tokens here have no expiration time, so a token never lapses, unlike the SDK's AccessToken,
    /// which carries ExpirationTime.
    /// </summary>
    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }

        public AccessToken(string tokenString, string userId, IEnumerable<string> permissions)
        {
            TokenString = tokenString;
            UserId = userId;
            Permissions = new List<string>(permissions);
        }

        public string TokenString { get; private set; }
        public string UserId { get; private set; }
        public IEnumerable<string> Permissions { get; private set; }
    }

    public interface IResult
    {
        string Error { get; }
        IDictionary<string, object> ResultDictionary { get; }
        string RawResult { get; }
        bool Cancelled { get; }
    }

    public interface IGraphResult : IResult { }

    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public interface IAppRequestResult : IResult
    {
        string RequestID { get; }
        IEnumerable<string> To { get; }
    }

    public interface IShareResult : IResult
    {
        string PostId { get; }
    }

    // One answer of the stand-in service; RawResult is the JSON text, ResultDictionary its parsed form.
    internal sealed class FacebookResult : IGraphResult, ILoginResult, IAppRequestResult, IShareResult
    {
        public FacebookResult(Dictionary<string, object> raw, string error = null, bool cancelled = false)
        {
            RawResult = MiniJSON.Json.Serialize(raw);
            ResultDictionary = (IDictionary<string, object>)MiniJSON.Json.Deserialize(RawResult);
            Error = error;
            Cancelled = cancelled;
        }

        public static FacebookResult Failure(string message, int code)
        {
            var err = new Dictionary<string, object> { { "message", message }, { "type", "OAuthException" }, { "code", code } };
            return new FacebookResult(new Dictionary<string, object> { { "error", err } }, message);
        }

        public string Error { get; private set; }
        public IDictionary<string, object> ResultDictionary { get; private set; }
        public string RawResult { get; private set; }
        public bool Cancelled { get; private set; }
        public AccessToken AccessToken { get; set; }
        public string RequestID { get; set; }
        public IEnumerable<string> To { get; set; }
        public string PostId { get; set; }
    }
}
