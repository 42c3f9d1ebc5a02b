/*
 * Turns Java rank-listener callbacks into deferred calls on an IScoreListener. A returned rank is
 * wrapped in a Score, which resolves its user through the supplied provider.
 */
using RalneVan.Leaderboards;
using System;
using JetBrains.Annotations;
using UnityEngine;

namespace RalneVan.Android.Leaderboards
{
	internal class RankListenerProxy : RalneVanJavaProxy
	{
		private readonly IScoreListener _listener;
		private readonly RalneVan.Android.Users.UserProvider _userProvider;

		public RankListenerProxy([NotNull] IScoreListener listener, RalneVan.Android.Users.UserProvider userProvider)
			: base ("net.ralnevan.androidsdk.leaderboards.RankListener", true)
		{
			_listener = listener;
			_userProvider = userProvider;
		}

		protected override Action GetCallback (string methodName, AndroidJavaObject[] javaArgs)
		{
			switch (methodName)
			{
				case "onQueryRankSucceeded":
					var rank = javaArgs [1];	
					// A null rank becomes an empty array, so success is still reported, just with
					// no score.
					var score = rank != null ? new [] { new Score(rank, _userProvider) } : new Score[0];
				
					return () => _listener.OnRequestSucceeded (score);

				case "onQueryRankFailed":
					// The Java error object's toString text becomes the failure message.
					var message = javaArgs [1].Call<string>("toString");

					return () => _listener.OnRequestFailed(message);
			}

			return null;
		}
	}
}
