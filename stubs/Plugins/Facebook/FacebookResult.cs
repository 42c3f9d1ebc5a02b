// Stands in for the Facebook SDK for Unity's result classes: one answer type for the FB stand-in's
// callbacks, implementing the in-tree result interfaces (login, graph, share) and IAppInviteResult.
using System.Collections.Generic;

namespace Facebook.Unity
{
    internal sealed class FacebookResult : ILoginResult, IGraphResult, IShareResult, IAppInviteResult
    {
        public FacebookResult(string error, IDictionary<string, object> resultDictionary, string rawResult)
        {
            Error = error;
            ResultDictionary = resultDictionary;
            RawResult = rawResult;
        }

        public string Error { get; private set; }

        public IDictionary<string, object> ResultDictionary { get; private set; }

        public string RawResult { get; private set; }

        public bool Cancelled
        {
            get { return false; }
        }

        public AccessToken AccessToken { get; set; }

        public IList<object> ResultList
        {
            get { return null; }
        }

        public UnityEngine.Texture2D Texture
        {
            get { return null; }
        }

        public string PostId { get; set; }
    }
}
