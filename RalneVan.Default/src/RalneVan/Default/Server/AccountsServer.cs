// Stands in for the maker's account server: the accounts it knows (each with its metadata), the
// account this device signs in to, and the identities (a Facebook token, a Google Play Games id token)
// linked to accounts, kept in the file accounts.json beside the other server files. The device's own
// account is made at the first run and kept across runs. The names of the game's Facebook test users
// (setup.json) stand for what Facebook tells the server of a linked token.
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalneVan.Default.Server
{
    internal static class AccountsServer
    {
        internal class State
        {
            public Guid DeviceId;
            public Guid DeviceAccount;
            public Dictionary<Guid, string> Metadata = new Dictionary<Guid, string>();
            public Dictionary<string, Guid> Links = new Dictionary<string, Guid>();
            /// <summary>
            /// The link key of the identity the player signed in with (SdkMain.Login), or null.
            /// </summary>
            public string SignedInWith;
        }

        /// <summary>
        /// The game's Facebook test users (the Facebook stand-in signs in one): each one's name by its
        /// access token.
        /// </summary>
        internal class Setup
        {
            public Dictionary<string, string> FacebookTestUsers = new Dictionary<string, string>();
        }

        private const string FileName = "accounts";
        private const string Facebook = "facebook:";

        private static Setup _setup;

        private static State _state;
        private static string _folder;

        /// <summary>
        /// Read again when the data folder changes.
        /// </summary>
        public static State Current
        {
            get
            {
                if (_state == null || _folder != LocalServer.Folder)
                {
                    _folder = LocalServer.Folder;
                    _state = LocalServer.Load<State>(FileName);
                    if (_state.DeviceAccount == Guid.Empty)
                    {
                        _state.DeviceId = Guid.NewGuid();
                        _state.DeviceAccount = Guid.NewGuid();
                        _state.Metadata[_state.DeviceAccount] = "{}";
                        Save();
                    }
                }
                return _state;
            }
        }

        public static void Save()
        {
            LocalServer.Save(FileName, _state);
        }

        public static bool Exists(Guid accountId)
        {
            return Current.Metadata.ContainsKey(accountId);
        }

        public static void MustExist(Guid accountId)
        {
            if (!Exists(accountId)) { throw new Refusal("Account " + accountId + " not found"); }
        }

        /// <summary>
        /// The account that is the user: a user's id is its account's.
        /// </summary>
        public static Guid UserAccount(string uid)
        {
            Guid id;
            if (!Guid.TryParse(uid, out id) || !Exists(id)) { throw new Refusal("User " + uid + " not found"); }
            return id;
        }

        /// <summary>
        /// Links the identity to the account and gives null; when another account holds it already,
        /// gives that account, and takes the identity over from it only with relink.
        /// </summary>
        public static Guid? Link(string identity, Guid accountId, bool relink)
        {
            MustExist(accountId);
            Guid holder;
            if (Current.Links.TryGetValue(identity, out holder) && holder != accountId && Exists(holder))
            {
                if (!relink) { return holder; }
                Log.D("Relink " + identity.Split(':')[0] + " from account " + holder + " to " + accountId);
            }
            Current.Links[identity] = accountId;
            Save();
            return null;
        }

        public static void LinkDevice(Guid accountId)
        {
            MustExist(accountId);
            Current.DeviceAccount = accountId;
            Save();
        }

        /// <summary>
        /// The name of the Facebook user whose token is linked to the account, or null.
        /// </summary>
        public static string ProfileName(Guid accountId)
        {
            _setup = _setup ?? LocalServer.Setup<Setup>();
            var token = Current.Links.Where(l => l.Value == accountId && l.Key.StartsWith(Facebook))
                .Select(l => l.Key.Substring(Facebook.Length))
                .FirstOrDefault(t => _setup.FacebookTestUsers.ContainsKey(t));
            return token == null ? null : _setup.FacebookTestUsers[token];
        }

        public static void SetMetadata(Guid accountId, string metadata)
        {
            MustExist(accountId);
            Current.Metadata[accountId] = metadata;
            Save();
        }
    }
}
