/*
 * Holds a leaderboard's descriptive settings, which callers can only read and subclasses fill in
 * through protected setters. It also passes score avatars to the avatars manager given to the
 * constructor. Subclasses call RegisterAvatars themselves with the scores they load, so that each
 * player's avatar URL and timestamp are recorded. ToString joins every property into one log line.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using RalneVan.Impl.Users;
using RalneVan.Leaderboards;

namespace RalneVan.Impl.Leaderboards
{
	internal class LeaderboardBase
	{
		// Managers
		[NotNull]
		private readonly IUsersAvatarsManager _avatarsManager;

		// Properties: new
		public string Identifier { get; protected set; }
		public string Title { get; protected set; }
		public TimeScope Scope { get; protected set; }
		public DateTime StartDate { get; protected set; }
		public int CurrentPeriod { get; protected set; }
		public DateTime CurrentPeriodEnd { get; protected set; }
		public SortOrder SortOrder { get; protected set; }
		public bool FriendsOnly { get; protected set; }
		public int SafeTime { get; protected set; }
		public string TimeZone { get; protected set; }

		// C-tor
		protected LeaderboardBase([NotNull] IUsersAvatarsManager avatarsManager)
		{
			_avatarsManager = avatarsManager;
		}

		public override string ToString()
		{
			// Dates are converted to UTC before "u" formatting because that pattern only adds a
			// "Z" suffix and does not convert the value itself.
			return
				"Leaderboard: " + Title +
				", Id: " + Identifier +
				", SortOrder: " + SortOrder +
				", Scope: " + Scope +
				", Start: " + StartDate.ToUniversalTime().ToString("u") +
				", Period: " + CurrentPeriod +
				", PeriodEnd: " + CurrentPeriodEnd.ToUniversalTime().ToString("u") +
				", FriendsOnly: " + FriendsOnly +
				", SafeTime: " + SafeTime +
				", TimeZone: " + TimeZone;
		}

		/// <summary>
		/// A null sequence registers nothing.
		/// </summary>
		protected void RegisterAvatars(IEnumerable<IScore> scores)
		{
			if (scores == null)
				return;

			// Iterate over scores and register players avatars
			foreach (var score in scores)
				_avatarsManager.RegisterUserAvatarUrl(score.PlayerUid, score.AvatarURL, score.AvatarTimestamp);
		}
	}
}
