/*
 * Authenticates through Google Play Games in two stages: it requests an access token and an ID
 * token from two data providers, then, once both have arrived, runs
 * AuthenticationTask.ByGooglePlayGames and finishes with that task's success flag and error
 * message. The received flags and tokens persist across retries, so StartTask only re-requests
 * tokens not yet received. Like AuthenticationTask, it adds itself to AuthTaskRegistry on Start
 * and Retry and removes itself when finished.
 */
using System;
using JetBrains.Annotations;
using RalneVan.Impl;
using RalneVan.Login;
using RalneVan.Login.Impl;
using UnityEngine;
using RalneVan.src;

namespace RalneVan.Android.Login
{
  /// <summary>
  /// Google play games authentication task. 
  /// </summary>
  internal class GooglePlayGamesAuthenticationTask : TaskBase, IAuthenticationInternalTask
  {
    public GooglePlayGamesAuthenticationTask([NotNull] AndroidJavaObject manager, [NotNull] IDataProvider<string> accessTokenProvider, [NotNull] IDataProvider<string> idTokenProvider, AccountsMergeStrategy mergeStrategy = AccountsMergeStrategy.Manual)
    {
      Assert.Is(manager != null);
      Assert.Is(accessTokenProvider != null);
      Assert.Is(idTokenProvider != null);

      _manager = manager;
      _accessTokenProvider = accessTokenProvider;
      _idTokenProvider = idTokenProvider;
      _mergeStrategy = mergeStrategy;

      NotifyWhenFinished(t => AuthTaskRegistry.Instance.Remove(((GooglePlayGamesAuthenticationTask) t)._authMethod));
    }

    public IAuthenticationTask Start()
    {
      AuthTaskRegistry.Instance.Add(_authMethod, this);
      base.Start();
      return this;
    }

    public override void Retry(float waitSeconds)
    {
      AuthTaskRegistry.Instance.Add(_authMethod, this);
      base.Retry(waitSeconds);
    }

    protected override void StartTask()
    {
      // Each missing token subscribes its handler before calling Request, so a provider that
      // answers synchronously still reaches the handler.
      if (!_accessTokenReceived)
      {
        Log.D("Start fetching Access Token");
        _accessTokenProvider.DataReceived += AccessTokenReceived;
        _accessTokenProvider.Request();
      }

      if (!_idTokenReceived)
      {
        Log.D("Start fetching Id Token");
        _idTokenProvider.DataReceived += IdTokenReceived;
        _idTokenProvider.Request();
      }

      // This covers the case where both tokens came from an earlier attempt; otherwise it does
      // nothing until a handler calls it again.
      StartAuthentication();
    }

    private void AccessTokenReceived(string token)
    {
      // An empty or null token finishes the whole task as failed and unsubscribes both handlers, so
      // a retry subscribes them afresh.
      if (!string.IsNullOrEmpty(token))
      {
        Log.V("Access Token received");
        _accessTokenReceived = true;
        _accessTokenProvider.DataReceived -= AccessTokenReceived;
        _accessToken = token;
        StartAuthentication();
      }
      else
      {
        _accessTokenProvider.DataReceived -= AccessTokenReceived;
        _idTokenProvider.DataReceived -= IdTokenReceived;
        Finish(false, "Can't get Access Token");
      }
    }

    /// <summary>
    /// Mirrors AccessTokenReceived for the ID token, and whichever token arrives second triggers
    /// the authentication call.
    /// </summary>
    private void IdTokenReceived(string token)
    {
      if (!string.IsNullOrEmpty(token))
      {
        Log.V("Id Token received");
        _idTokenReceived = true;
        _idTokenProvider.DataReceived -= IdTokenReceived;
        _idToken = token;
        StartAuthentication();
      }
      else
      {
        _accessTokenProvider.DataReceived -= AccessTokenReceived;
        _idTokenProvider.DataReceived -= IdTokenReceived;
        Finish(false, "Can't get Id Token");
      }
    }

    private void StartAuthentication()
    {
      // For example, if the access token arrives first, this check fails and nothing happens; when
      // the ID token then arrives, the check passes and the inner task starts.
      if (_accessTokenReceived && _idTokenReceived)
      {
        _authenticationTask = AuthenticationTask.ByGooglePlayGames(_manager, _accessToken, _idToken, _mergeStrategy);
        // The outer result copies the inner one, so a failed server authentication finishes this
        // task as failed with the same message.
        _authenticationTask.NotifyWhenFinished(t => Finish(((AuthenticationTask) t).Success, ((AuthenticationTask) t).ErrorMessage));
        _authenticationTask.Start();
      }
    }

    private readonly AccountsMergeStrategy _mergeStrategy;
    private readonly AndroidJavaObject _manager;
    private readonly IDataProvider<string> _accessTokenProvider;
    private readonly IDataProvider<string> _idTokenProvider;
    private bool _accessTokenReceived;
    private bool _idTokenReceived;
    private String _accessToken;
    private String _idToken;
    private AuthenticationTask _authenticationTask;
    private readonly AuthMethod _authMethod = AuthMethod.GooglePlayGames;
  }
}
