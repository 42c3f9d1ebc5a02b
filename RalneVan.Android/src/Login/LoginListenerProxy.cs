/*
 * Receives LoginListener events from Java and forwards them to a LoginListeners collection that C#
 * code fills through Add and Remove. GetCallback converts the user profile when the call arrives
 * and returns a closure for login or logout; other method names yield null.
 */
using RalneVan.Impl.Login;
using RalneVan.Login;
using UnityEngine;

namespace RalneVan.Android.Login
{
  /// <summary>
  /// Proxy login events from android code 
  /// </summary>
  internal class LoginListenerProxy : RalneVanJavaProxy
  {
    public LoginListenerProxy() : base("net.ralnevan.androidsdk.login.LoginListener")
    {
    }

    protected override System.Action GetCallback(string methodName, AndroidJavaObject[] javaArgs)
    {
      switch (methodName)
      {
        case "onLoginSucceeded":
          // A login event must carry the profile object as its first argument.
          Assert.Is(javaArgs[0] != null, "No user profile after authentication");
          var profile = LoginManagerAndroid.ConvertUserProfile(javaArgs[0]);
          return () => _listeners.OnUserAuthenticated(profile);


        case "onLogout":
          return () => _listeners.OnUserSignedOut();
      }
      return null;
    }

    public void Add(ILoginListener listener)
    {
      _listeners.Add(listener);
    }

    public void Remove(ILoginListener listener)
    {
      _listeners.Remove(listener);
    }

    private readonly LoginListeners _listeners = new LoginListeners();
  }
}
