namespace WELDAZO.Runner.Controllers.DailyChallenge
{
	using System.Collections.Generic;
	using WELDAZO.Runner.Model.DailyChallenge;

	/// <summary>
	/// The state of the day's challenge: its word, the letters found, and its rewards.
	/// </summary>
	public interface IDailyChallengeInfo
	{
		int ConsecutiveDaysCount { get; }

		bool IsCompleted { get; }

		int Progress { get; }

		int RewardID { get; }

		int IssuedRewardID { get; }

		IEnumerable<DailyChallengeRewardInfo> Rewards { get; }

		long SecondsToNextChallenge { get; }

		string Word { get; }
	}
}
