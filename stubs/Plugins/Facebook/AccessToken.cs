// Stands in for the Facebook SDK for Unity's AccessToken: the token of the local test user that the FB
// stand-in signs in (null while nobody is logged in).
using System.Collections.Generic;

namespace Facebook.Unity
{
    public class AccessToken
    {
        internal AccessToken(string tokenString, string userId, IEnumerable<string> permissions)
        {
            TokenString = tokenString;
            UserId = userId;
            Permissions = permissions;
        }

        public static AccessToken CurrentAccessToken { get; internal set; }

        public string TokenString { get; private set; }

        public string UserId { get; private set; }

        internal IEnumerable<string> Permissions { get; private set; }
    }
}
