// Stands in for the Facebook SDK for Unity's FB class (with FB.Mobile). No Facebook here: logging in
// signs in one local test user, the same at each login and in each run (its id, name and access token
// are fixed; the maker's server stand-in knows its name by its token: RalneVan.Default Server/setup.json);
// graph calls answer with that user and otherwise an empty list; sharing and app invites report done.
// Every callback runs on the next frame, as the SDK's answers come later from the native side.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using StandIns;

namespace Facebook.Unity
{
    public static class FB
    {
        private const string UserId = "1000000000000001";
        private const string UserName = "Local Test User";
        private const string UserToken = "local-test-user-access-token";

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            NextFrame.Run(() =>
            {
                IsInitialized = true;
                if (onInitComplete != null) onInitComplete();
            });
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            var granted = permissions == null ? new List<string>() : permissions.ToList();
            NextFrame.Run(() =>
            {
                var token = new AccessToken(UserToken, UserId, granted);
                AccessToken.CurrentAccessToken = token;
                Answer(callback, new Dictionary<string, object>
                {
                    { "user_id", token.UserId },
                    { "access_token", token.TokenString },
                    { "granted_permissions", granted },
                });
            });
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
        }

        /// <summary>
        /// "/me" gives the user's id and name, "/me/permissions" the permissions granted at login,
        /// any other path an empty list. Without a login the call fails.
        /// </summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            NextFrame.Run(() =>
            {
                var token = AccessToken.CurrentAccessToken;
                if (token == null)
                {
                    Fail(callback, "Not logged in");
                    return;
                }
                var path = query.Split('?')[0].Trim('/');
                if (path == "me")
                {
                    Answer(callback, new Dictionary<string, object> { { "id", token.UserId }, { "name", UserName } });
                }
                else if (path == "me/permissions")
                {
                    var data = token.Permissions
                        .Select(p => (object) new Dictionary<string, object> { { "permission", p }, { "status", "granted" } })
                        .ToList();
                    Answer(callback, new Dictionary<string, object> { { "data", data } });
                }
                else
                {
                    Answer(callback, new Dictionary<string, object> { { "data", new List<object>() } });
                }
            });
        }

        public static void FeedShare(string toId = "", Uri link = null, string linkName = "", string linkCaption = "", string linkDescription = "", Uri picture = null, string mediaSource = "", FacebookDelegate<IShareResult> callback = null)
        {
            NextFrame.Run(() => Answer(callback, new Dictionary<string, object> { { "postId", Guid.NewGuid().ToString("N") } }));
        }

        public static class Mobile
        {
            public static void AppInvite(Uri appLinkUrl, Uri previewImageUrl = null, FacebookDelegate<IAppInviteResult> callback = null)
            {
                NextFrame.Run(() => Answer(callback, new Dictionary<string, object> { { "didComplete", true } }));
            }
        }

        private static void Answer<T>(FacebookDelegate<T> callback, Dictionary<string, object> answer) where T : IResult
        {
            if (callback == null) return;
            object postId;
            answer.TryGetValue("postId", out postId);
            var result = new FacebookResult(null, answer, JsonConvert.SerializeObject(answer))
            {
                AccessToken = AccessToken.CurrentAccessToken,
                PostId = (string) postId,
            };
            callback((T) (IResult) result);
        }

        private static void Fail<T>(FacebookDelegate<T> callback, string error) where T : IResult
        {
            if (callback == null) return;
            callback((T) (IResult) new FacebookResult(error, new Dictionary<string, object> { { "error", error } }, null));
        }
    }
}
