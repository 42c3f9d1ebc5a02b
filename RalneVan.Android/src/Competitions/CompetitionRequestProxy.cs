/*
 * Bridges Java's CompetitionQueryListener into C#. Invoke wraps the first argument as a
 * Competition on success, or takes its toString text on failure, then hands the matching callback
 * to MessageQueue.Instance.PostAction rather than calling it directly.
 */
using RalneVan.Competitions;
using UnityEngine;

namespace RalneVan.Android.Competitions
{
  internal class CompetitionRequestProxy : AndroidJavaProxy
  {
    public CompetitionRequestProxy(System.Action<ICompetition> onSuccess,
                                   System.Action<string> onFail)
      : base("net.ralnevan.androidsdk.competitions.CompetitionQueryListener")
    {
      _onSuccess = onSuccess;
      _onFail = onFail;
    }

    public override AndroidJavaObject Invoke(string methodName, AndroidJavaObject[] javaArgs)
    {
      Log.D("Invoke: " + methodName);

      switch (methodName)
      {
        case "onQuerySucceeded":
          Assert.Is(javaArgs.Length > 0);
          Assert.Is(javaArgs[0] != null);
          var competition = new Competition(javaArgs[0]);
          MessageQueue.Instance.PostAction(() => _onSuccess(competition));
          break;
        case "onQueryFailed":
          var message = javaArgs[0].Call<System.String>("toString");
          MessageQueue.Instance.PostAction(() => _onFail(message));
          break;
        default:
          // An unknown method name trips the assertion but still goes on to dispose the arguments
          // and return null.
          Assert.Is(false, "Unknown method called: " + methodName);
          break;
      }

      // Every Java argument is disposed after the switch, whichever method was called; the queued
      // callbacks capture only the already-built competition or message string.
      foreach (var arg in javaArgs)
      {
        arg.Dispose();
      }

      return null;
    }

    private readonly System.Action<ICompetition> _onSuccess;
    private readonly System.Action<string> _onFail;
  }
}
