using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using RalneVan.Impl;
using RalneVan.Impl.Users;

namespace RalneVan.Leaderboards.Impl
{
	/// <summary>
	/// Defines base interface for all leaderboards
	/// </summary>
	internal class LeaderboardBase
	{
		[NotNull]
		private readonly IUsersAvatarsManager _avatarsManager;

		/// <summary>
		/// Initializes a new instance of LeaderboardBase
		/// </summary>
		protected LeaderboardBase([NotNull] IUsersAvatarsManager avatarsManager)
		{
			_avatarsManager = avatarsManager;
		}
		
		/// <summary>
		/// Gets the leaderboards identifier
		/// </summary>
		/// <value>The identifier</value>
		public string Identifier { get; protected set; }
		
		/// <summary>
		/// Gets the leaderboards title
		/// </summary>
		/// <value>The title</value>
		public string Title { get; protected set; }
		
		/// <summary>
		/// Gets the time scope for the leaderboards
		/// </summary>
		/// <value>The scope.</value>
		public TimeScope Scope { get; protected set; }

		/// <summary>
		/// Gets the start date for the leaderboards.
		/// </summary>
		/// <value>The start date.</value>
		public DateTime StartDate { get; protected set; }
		
		/// <summary>
		/// Gets the period index for current period
		/// </summary>
		/// <value>The period.</value>
		public int CurrentPeriod { get; protected set; }

		/// <summary>
		/// Gets the date for end of the current period
		/// </summary>
		/// <value>The date end.</value>
		public DateTime CurrentPeriodEnd { get; protected set; }
		
		/// <summary>
		/// Gets the time left before end of the period
		/// </summary>
		/// <value>The remaining time sec.</value>
		public int CurrentPeriodRemainingTime { get; protected set; }
		
		/// <summary>
		/// Gets the sorting order
		/// </summary>
		/// <value>The type.</value>
		public SortOrder SortOrder { get; protected set;}

		/// <summary>
		/// Gets a value indicating whether this is friends only.
		/// </summary>
		/// <value><c>true</c> if friends only; otherwise, <c>false</c>.</value>
		public bool FriendsOnly { get; protected set; }

		public int SafeTime { get; protected set; }
		
		public string TimeZone { get; protected set;}
		
		public override string ToString()
		{
			// sort_type is 1 for Descending and -1 for any other order.
			return new JsonBuilder()
				.Dictionary()
					.Value("friendly_id", Identifier)
					.Value("name", Title)
					.Value("sort_type", SortOrder == SortOrder.Descending ? 1 : -1)
					.Value("interval", TimeScopeHelper.TimeScopeToString(Scope))
					.Value("starts_on", StartDate)
					.Value("current_period", CurrentPeriod)
					.Value("current_period_ends_on", CurrentPeriodEnd)
					.Value("current_period_ends_on_sec", CurrentPeriodRemainingTime)
					.Value("safe_time", SafeTime)
					.Value("friends_only", FriendsOnly)
					.Value("timezone", TimeZone)
				.EndDictionary()
				.ToString();
		}

		/// <summary>
		/// Registration is posted, so the scores are enumerated when the action runs, not at this
		/// call. A null sequence and entries without a player are skipped.
		/// </summary>
		protected void RegisterAvatars(IEnumerable<IScore> scores)
		{
			MessageQueue.Instance.PostAction(() => {

				if(scores != null)
				{
					foreach(var score in scores)
					{
						if(score.Player != null)
						{
							_avatarsManager.RegisterUserAvatarUrl(score.Player.Id, score.Player.AvatarURL, score.Player.AvatarTimestamp);
						}
					}
				}
			});
		}
	}
}
