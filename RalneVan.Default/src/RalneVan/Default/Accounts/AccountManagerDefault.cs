/*
 * Answers account requests from the local AccountsServer, wrapping each operation in
 * LocalServer.Answer to give back a task. Authentication is whatever the initialized callback
 * reports. Social links key the identity as a prefixed string, and every account returned is a new
 * Account object built from an id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using RalneVan.Accounts;
using RalneVan.Default.Server;

namespace RalneVan.Default.Accounts
{
    /// <summary>
    /// The device's account on the local server (AccountsServer): signed in once the SDK is
    /// initialized; links and metadata go to the server.
    /// </summary>
    internal class AccountManagerDefault : IAccountManager
    {
        /// <summary>
        /// Supplied by the creator and read again on every IsAuthenticated call.
        /// </summary>
        private readonly Func<bool> _initialized;

        public AccountManagerDefault(Func<bool> initialized)
        {
            _initialized = initialized;
        }

        public IAccount MainAccount
        {
            // A new Account on each read, so two reads give two distinct objects.
            get { return new Account(AccountsServer.Current.DeviceAccount); }
        }

        public bool IsAuthenticated
        {
            get { return _initialized(); }
        }

        public ITask<ILinkAccountResult> LinkDeviceToAccount(Guid accountId)
        {
            return LocalServer.Answer<ILinkAccountResult>(() =>
            {
                AccountsServer.LinkDevice(accountId);
                // A device link always reports no other account.
                return new LinkAccountResult(null);
            });
        }

        public ITask<ILinkAccountResult> LinkFacebookToAccount(Guid accountId, string userAccessToken)
        {
            // The identity key is "facebook:" plus the token, e.g. token "abc" gives
            // "facebook:abc".
            return LocalServer.Answer<ILinkAccountResult>(() => new LinkAccountResult(AccountsServer.Link("facebook:" + userAccessToken, accountId, false)));
        }

        public ITask<ILinkAccountResult> LinkGooglePlayGamesToAccount(Guid accountId, string accessToken, string idToken)
        {
            // The key is "googleplaygames:" followed by the id token.
            return LocalServer.Answer<ILinkAccountResult>(() => new LinkAccountResult(AccountsServer.Link("googleplaygames:" + idToken, accountId, false)));
        }

        /// <summary>
        /// The metadata given replaces the account's; only the device's own account may change it.
        /// </summary>
        public ITask<IAccount> UpdateAccountMetadata(Guid accountId, IEnumerable<KeyValuePair<string, object>> metadata)
        {
            return LocalServer.Answer<IAccount>(() =>
            {
                // Any account other than the current device's is refused before anything is
                // stored.
                if (accountId != AccountsServer.Current.DeviceAccount) { throw new Refusal("Not signed in to account " + accountId); }
                // Null metadata is stored as an empty JSON object; a repeated key makes
                // ToDictionary throw ArgumentException.
                var values = (metadata ?? Enumerable.Empty<KeyValuePair<string, object>>()).ToDictionary(p => p.Key, p => p.Value);
                AccountsServer.SetMetadata(accountId, JsonConvert.SerializeObject(values));
                return new Account(accountId);
            });
        }

        public void InvalidateDeviceCredentials()
        {
            // Only logs; nothing on the local server changes.
            Log.D("Device credentials invalidated");
        }
    }
}
