/*
 * Relays the Java score-query callbacks to an IScoreListener. On success, the Java collection in
 * the first argument becomes an array of Score objects; on failure, that argument's text becomes
 * the message.
 */
using System;
using RalneVan.Android.Users;
using RalneVan.Leaderboards;
using UnityEngine;

namespace RalneVan.Android.Leaderboards
{
  internal class ScoreListenerProxy : RalneVanJavaProxy
  {
    private readonly IScoreListener _listener;
    private readonly UserProvider _userProvider;

    public ScoreListenerProxy (IScoreListener listener, UserProvider userProvider) : base ("net.ralnevan.androidsdk.leaderboards.ScoreListener", true)
    {
      _listener = listener;
      _userProvider = userProvider;
    }

    protected override Action GetCallback (string methodName, AndroidJavaObject[] javaArgs)
    {
      switch (methodName)
      {
        case "onQuerySucceeded":
          // Conversion happens here rather than inside the lambda, because the base proxy may
          // dispose javaArgs as soon as this returns.
          IScore[] scores = javaArgs[0].Call<AndroidJavaObject> ("toArray").ConvertArray<IScore> (j => new Score (j, _userProvider));
          return () => _listener.OnRequestSucceeded (scores);
        case "onQueryFailed":
          var errorMessage = javaArgs[0].Call<string> ("toString");
          return () => _listener.OnRequestFailed (errorMessage);
        default:
          return null;
      }
    }
  }
}
