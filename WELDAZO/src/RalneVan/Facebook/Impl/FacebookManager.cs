/*
 * Wraps the Facebook Unity SDK in task objects. Init and Login hand back the running task instead
 * of starting a second one. Permission queries and link posts start a new task on every call. When
 * init finishes, an existing Facebook session is passed to the SDK login as a token.
 */
using System.Collections.Generic;
using RalneVan.Impl;
using Facebook.Unity;
using System;

namespace RalneVan.Facebook.Impl {
    internal class FacebookManager : IFacebookManager {
        ITask _initTask;
        ITask _loginTask;
        public FacebookManager() {
        }
        public ITask Init(string appId) {
            // A missing or finished init task is replaced, so calling Init again later starts a
            // new init; appId is not used here.
            if(_initTask == null || _initTask.Finished) {
                _initTask = new InitTask().Start().NotifyWhenFinished(OnInitFinished);
            }
            return _initTask;
        }
        public ITask Login(params string[] permissions) {
            // While a login is running, its task is returned again and only a warning is logged.
            if(_loginTask != null && !_loginTask.Finished) {
                Log.W("Facebook login in progress");
            } else {
                var task = new FacebookLogin(permissions);
                task.Start();
                _loginTask = task;
            }
            return _loginTask;
        }
        public ITask<Dictionary<string, object>> GetAvailablePermissions() {
            var task = new GetPermissionsTask();
            task.Start();
            return task;
        }
        public void Logout() {
            // Each side is signed out only if it reports an active session.
            if(SdkMain.Login.IsAuthenticated) {
                SdkMain.Login.SignOut();
            }
            if(global::Facebook.Unity.FB.IsLoggedIn) {
                global::Facebook.Unity.FB.LogOut();
            }
        }
        public ITask PostLink(string url, string linkName, string linkCaption, string pictureUrl) {
            return new FeedPostTask(url, linkName, linkCaption, pictureUrl).Start();
        }
        void OnInitFinished(ITask task) {
            // Handles a Facebook session already present before init completed; an authentication
            // exception is logged, not rethrown.
            if(global::Facebook.Unity.FB.IsLoggedIn && !SdkMain.Login.IsAuthenticated) {
                //login before init finished, perform auth
                try {
                    SdkMain.Login.AuthenticateByFacebook(AccessToken.CurrentAccessToken.TokenString, RalneVan.Login.AccountsMergeStrategy.UseLocal);
                } catch(Exception e) {
                    Log.E("Facebook login failed: " + e);
                }
            }
        }
    }
}
