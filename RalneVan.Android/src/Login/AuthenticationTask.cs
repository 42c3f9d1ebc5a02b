/*
 * Builds AsyncTask wrappers that call the Java login manager's Facebook or Google Play Games
 * authentication method, passing a listener proxy that reports back into the task. Each task is
 * keyed in AuthTaskRegistry by its AuthMethod: Start and Retry register it before running, and a
 * finish callback set in the factory removes that entry. OnTaskSucceeded, reached through the
 * proxy, stores the status code and finishes the task successfully.
 */
using JetBrains.Annotations;
using RalneVan.Login;
using RalneVan.Android;
using RalneVan.Login.Impl;
using UnityEngine;

namespace RalneVan.Android.Login
{
  /// <summary>
  /// Wrapper over the authentication task in Android SDK
  /// </summary>
  internal class AuthenticationTask : AsyncTask, IAuthenticationInternalTask
  {
    public static AuthenticationTask ByFacebook(AndroidJavaObject manager, string accessToken, AccountsMergeStrategy mergeStrategy = AccountsMergeStrategy.Manual)
    {
      var task = new AuthenticationTask() { _authMethod = AuthMethod.Facebook };
      var proxy = new AuthenticationTaskListenerProxy(task);
      
      // The merge strategy is converted to the named Java enum class before the Action is built,
      // so the lambda captures the converted Java object, not the C# value.
      var mergeStrategyAndroid = AndroidHelper.ToAndroidEnum<AccountsMergeStrategy>(
        "net.ralnevan.androidsdk.login.AccountsMergeStrategy", mergeStrategy);
      task.Action = t => manager.Call("authenticateByFacebook", accessToken, mergeStrategyAndroid, proxy);

      // The callback reads _authMethod from the finished task, which the object initializer above
      // has already set.
      task.NotifyWhenFinished(t => AuthTaskRegistry.Instance.Remove(((AuthenticationTask) t)._authMethod));
      return task;
    }

    public static AuthenticationTask ByGooglePlayGames(AndroidJavaObject manager, string accessToken, string idToken, AccountsMergeStrategy mergeStrategy = AccountsMergeStrategy.Manual)
    {
      var task = new AuthenticationTask() { _authMethod = AuthMethod.GooglePlayGames };
      var proxy = new AuthenticationTaskListenerProxy(task);
      
      var mergeStrategyAndroid = AndroidHelper.ToAndroidEnum<AccountsMergeStrategy>(
        "net.ralnevan.androidsdk.login.AccountsMergeStrategy", mergeStrategy);
      task.Action = t => manager.Call("authenticateByGooglePlayGames", accessToken, idToken, mergeStrategyAndroid, proxy);

      task.NotifyWhenFinished(t => AuthTaskRegistry.Instance.Remove(((AuthenticationTask) t)._authMethod));
      return task;
    }

    public void OnTaskSucceeded(AuthenticationStatusCode statusCode)
    {
      _statusCode = statusCode;
      FinishSuccessfully();
    }

    public IAuthenticationTask Start()
    {
      // Retry registers again too, because the finish callback removed the entry when the earlier
      // attempt ended.
      AuthTaskRegistry.Instance.Add(_authMethod, this);
      base.Start();
      return this;
    }

    public override void Retry(float waitSeconds)
    {
      AuthTaskRegistry.Instance.Add(_authMethod, this);
      base.Retry(waitSeconds);
    }
    
    private AuthMethod _authMethod;
    private AuthenticationStatusCode _statusCode;
  }
}
