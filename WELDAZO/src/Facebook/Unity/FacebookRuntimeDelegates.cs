/*
 * Shared Facebook SDK types: result interfaces that all extend IResult, callback delegates, and
 * the enums for platform, HTTP verb, action type and share dialog mode. Each specific result
 * interface adds only its own fields, such as a token, request id, post id or group id, to the
 * common error, cancel flag, raw text and parsed dictionary.
 */
namespace Facebook.Unity
{
    /// <summary>
    /// The constraint means only IResult types can be delivered through this delegate.
    /// </summary>
    public delegate void FacebookDelegate<T>(T result) where T: IResult;

    public enum FacebookUnityPlatform
    {
        Unknown,
        Android,
        IOS,
        WebGL,
        WebPlayer
    }

    public delegate void HideUnityDelegate(bool isUnityShown);

    public enum HttpMethod
    {
        GET,
        POST,
        DELETE
    }

    public interface IAccessTokenRefreshResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public interface IAppLinkResult : IResult
    {
        string Url { get; }

        string TargetUrl { get; }

        string Ref { get; }

        System.Collections.Generic.IDictionary<string, object> Extras { get; }
    }

    public interface IAppRequestResult : IResult
    {
        string RequestID { get; }

        System.Collections.Generic.IEnumerable<string> To { get; }
    }

    public interface IGraphResult : IResult
    {
        System.Collections.Generic.IList<object> ResultList { get; }

        UnityEngine.Texture2D Texture { get; }
    }

    public interface IGroupCreateResult : IResult
    {
        string GroupId { get; }
    }

    /// <summary>
    /// Internal-only result type that adds a callback id, which lets responses be matched to the
    /// call that started them.
    /// </summary>
    internal interface IInternalResult : IResult
    {
        string CallbackId { get; }
    }

    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    /// <summary>
    /// Every result type in this file inherits these four members, so a handler can check the error
    /// and cancel flag without knowing the concrete type.
    /// </summary>
    public interface IResult
    {
        string Error { get; }

        System.Collections.Generic.IDictionary<string, object> ResultDictionary { get; }

        string RawResult { get; }

        bool Cancelled { get; }
    }

    public interface IShareResult : IResult
    {
        string PostId { get; }
    }

    public delegate void InitDelegate();

    public enum OGActionType
    {
        SEND,
        ASKFOR,
        TURN
    }

    public enum ShareDialogMode
    {
        AUTOMATIC,
        NATIVE,
        WEB,
        FEED
    }
}
