// Stands in for Google Play Games for Unity's local user: without a device it never signs in.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesLocalUser : ILocalUser
    {
        public string userName
        {
            get { return string.Empty; }
        }

        public string id
        {
            get { return string.Empty; }
        }

        public bool isFriend
        {
            get { return false; }
        }

        public UserState state
        {
            get { return UserState.Offline; }
        }

        public Texture2D image
        {
            get { return null; }
        }

        public void Authenticate(Action<bool> callback)
        {
            Debug.Log("Google Play Games: no Play Games service here, not signed in");
            // The callback runs at once, within this call, with false; in the plugin it runs
            // later, once the sign-in attempt ends.
            if (callback != null) callback(false);
        }

        public void LoadFriends(Action<bool> callback)
        {
            if (callback != null) callback(false);
        }

        public IUserProfile[] friends
        {
            get { return new IUserProfile[0]; }
        }

        public bool authenticated
        {
            get { return false; }
        }

        public bool underage
        {
            get { return false; }
        }
    }
}
