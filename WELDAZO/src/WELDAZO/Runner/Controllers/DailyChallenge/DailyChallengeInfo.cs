/*
 * Holds the state of a daily challenge as plain settable properties behind IDailyChallengeInfo,
 * with no logic of its own.
 */
namespace WELDAZO.Runner.Controllers.DailyChallenge
{
	using System.Collections.Generic;
	using WELDAZO.Runner.Model.DailyChallenge;

	public class DailyChallengeInfo : IDailyChallengeInfo
	{
		#region Properties
		#region IDailyChallengeInfo

		public int ConsecutiveDaysCount { get; set; }

		public bool IsCompleted { get; set; }

		public int Progress { get; set; }

		public int RewardID { get; set; }

		public int IssuedRewardID { get; set; }

		public IEnumerable<DailyChallengeRewardInfo> Rewards { get; set; }

		public long SecondsToNextChallenge { get; set; }

		public string Word { get; set; }

		#endregion IDailyChallengeInfo
		#endregion Properties

		#region Methods
		#region internal

		/// <summary>
		/// Puts the word, progress, completion, consecutive days, seconds to the next challenge and
		/// reward ID on one line; IssuedRewardID and Rewards are left out.
		/// </summary>
		public override string ToString()
		{
			return string.Format("Word: {0}, Progress: {1}, IsComplete: {2}, Consecutive Days: {3}, SecondsToNext: {4}, RewardID: {5}",
				Word, Progress, IsCompleted, ConsecutiveDaysCount, SecondsToNextChallenge, RewardID);
		}
		#endregion internal
		#endregion Methods
	}
}
