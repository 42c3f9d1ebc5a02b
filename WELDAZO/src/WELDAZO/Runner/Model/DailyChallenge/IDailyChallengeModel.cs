using System;
using System.Collections.Generic;
using WELDAZO.Generic;
using WELDAZO.Generic.Config;

namespace WELDAZO.Runner.Model.DailyChallenge
{
	/// <summary>
	///   Daily challenge model.
	/// </summary>
	public interface IDailyChallengeModel : IConfigurable
	{
		/// <summary>
		///   consecutiveDaysCount updating event
		/// </summary>
		event Action<int> ConsecutiveDaysChanged;

		/// <summary>
		///   Post properties of daily challenge
		/// </summary>
		int ConsecutiveDaysCount { get; }

		/// <summary>
		/// Custom setter of _consecutiveDaysCount.
		/// Make decision if daily challenge is started, in progress or cancelled
		/// depending on value.
		/// </summary>
		/// <param name="value">IF 0 - cancelled, 1 - started, > 1 - in progress</param>
		void SetConsecutiveDaysCount(int value);

		/// <summary>
		/// If true - reward is already collected, no collecting of daily challenge events
		/// nor beeing counted. Beeing reset to false on next timeframe
		/// </summary>
		bool CurrentChallengeCompleted { get; }

		/// <summary>
		/// Read-only here. Of the word state, only CurrentWordID can be assigned through this
		/// interface.
		/// </summary>
		string CurrentWord { get; }

		int CurrentWordID { get; set; }

		/// <summary>
		///   Count of current dates of challenge - reaches 5 - rewards are applied
		///   Set to 0, if not in prices list.
		/// </summary>
		int DailyProgress { get; set; }

		/// <summary>
		/// DateTime does not enforce its Kind. Comparing a local value with a UTC one, such as
		/// IDateTimeProvider.UtcNow, shifts day boundaries by the offset.
		/// </summary>
		DateTime LastCheckTime { get; set; }

		/// <summary>
		/// Next letter that will appear after 
		/// on-run word get by player. Changing on collecting prize
		/// </summary>
		char NextLetter { get; }

		/// <summary>
		/// Rewards are listed per day count. GetReward picks one entry by that count.
		/// </summary>
		IEnumerable<DailyChallengeRewardInfo> Rewards { get; }

		/// <summary>
		/// Words existing in daily challenge
		/// </summary>
		ImmutableDictionary<int, string> Words { get; }

		/// <summary>
		/// Takes a count on the same scale as ConsecutiveDaysCount: 0 cancelled, 1 started, more
		/// than 1 in progress.
		/// </summary>
		DailyChallengeRewardInfo GetReward(int consecutiveDaysCount);
		void SaveData();
		/// <summary>
		/// Each item pairs two strings.
		/// </summary>
		IEnumerable<Tuple<string, string>> GetSavingData();
		void LoadData();
	}
}
