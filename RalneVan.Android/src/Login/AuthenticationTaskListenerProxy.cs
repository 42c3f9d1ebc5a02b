/*
 * Maps AuthenticationTaskListener calls from Java onto an AuthenticationTask: GetCallback converts
 * the arguments at once and returns a closure reporting success with the status code or failure
 * with the message text.
 */
using JetBrains.Annotations;
using RalneVan.Login.Impl;
using UnityEngine;

namespace RalneVan.Android.Login
{
  internal class AuthenticationTaskListenerProxy : RalneVanJavaProxy
  {
    public AuthenticationTaskListenerProxy([NotNull] AuthenticationTask task) : base("net.ralnevan.androidsdk.login.AuthenticationTaskListener")
    {
      _task = task;
    }

    protected override System.Action GetCallback(string methodName, AndroidJavaObject[] javaArgs)
    {
      switch (methodName)
      {
        case "onTaskSucceeded":
          var code = AndroidHelper.FromAndroidEnum<AuthenticationStatusCode>(javaArgs[0]);
          return () => _task.OnTaskSucceeded(code);

        case "onTaskFailed":
          var message = javaArgs[0].Call<string>("toString");
          return () => _task.OnTaskFailed(message);
      }
      
      // Any other method name yields null, so no callback is produced.
      return null;
    }

    private readonly AuthenticationTask _task;
  }
}
