// Stands in for Google Play Games for Unity's PlayGamesPlatform. There is no device or Play Games
// service here: Activate makes it Social.Active as the plugin does, and its user never signs in, so
// sign-in, scores and achievements report failure and the token fetches give null.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames.BasicApi;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        private static PlayGamesPlatform _instance;

        private PlayGamesPlatform()
        {
            localUser = new PlayGamesLocalUser();
        }

        public static PlayGamesPlatform Instance
        {
            get { return _instance ?? (_instance = new PlayGamesPlatform()); }
        }

        /// <summary>
        /// The configuration has nothing to set up without the service.
        /// </summary>
        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            _instance = new PlayGamesPlatform();
        }

        public static void Activate()
        {
            Social.Active = Instance;
        }

        public ILocalUser localUser { get; private set; }

        public void Authenticate(ILocalUser user, Action<bool> callback)
        {
            user.Authenticate(callback);
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (callback != null) callback(false);
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (callback != null) callback(false);
        }

        public void FetchAccessToken(Action<string> callback)
        {
            callback(null);
        }

        public void FetchIdToken(Action<string> callback)
        {
            callback(null);
        }
    }
}
