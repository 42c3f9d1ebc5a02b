/*
 * Declares the daily challenge state and what it exposes: a consecutive-day counter, the current
 * word with its id and the next letter, progress within the day, the last check time, a words
 * table and rewards chosen by streak length. The state is configured from tables and persisted
 * through LoadData and SaveData.
 */
using System.Collections.Generic;
using WELDAZO.Generic;
using WELDAZO.Generic.Config;
using System;

namespace WELDAZO.Runner.Models.DailyChallenge
{
    public interface IDailyChallengeModel : IConfigurable
	{
        int ConsecutiveDaysCount { get; set; }

        bool CurrentChallengeCompleted { get; }

        string CurrentWord { get; }
        int CurrentWordID { get; set; }

        int DailyProgress { get; set; }

        DateTime LastCheckTime { get; set; }

        char NextLetter { get; }

        IEnumerable<DailyChallengeRewardInfo> Rewards { get; }

        ImmutableDictionary<int, string> Words { get; }

        DailyChallengeRewardInfo GetReward(int consecutiveDaysCount);

        void LoadData();
        void SaveData();
    }
}
