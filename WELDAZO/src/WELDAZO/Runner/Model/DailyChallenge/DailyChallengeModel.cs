/*
 * Holds the daily challenge state: the current word ID, how many of its letters are done, the
 * consecutive-days streak and the last check time, plus the reward table. Configure must run
 * first, because it fills Words and the reward list that the word and reward queries read.
 * LoadData and SaveData move the four values between these properties and PlayerPrefs, and
 * GetSavingData reports the stored values as key and string pairs. Setting the streak raises
 * ConsecutiveDaysChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELDAZO.Generic;
using WELDAZO.Generic.Config;
using WELDAZO.Generic.Extensions;
using WELDAZO.Generic.Monads;
using WELDAZO.Runner.Model.Config;
using UnityEngine;

namespace WELDAZO.Runner.Model.DailyChallenge
{
    public class DailyChallengeModel : IConfigurable, IDailyChallengeModel
    {
        public const string IDKey = "Daily_challenge_id";
        public const string DailyProgressKey = "Daily_challenge_daily_progress";
        public const string ConsecutiveDaysCountKey = "Daily_challenge_consecutive_days";
        /// <summary>
        /// These strings are PlayerPrefs keys, so changing any of them, including this spelling,
        /// makes existing stored values unreachable.
        /// </summary>
        public const string LastDailyCheckTimeKey = "Daily_challegne_last_check_timestamp";

        private int _dailyProgress;
        private List<DailyChallengeRewardInfo> _rewards;

        #region Events

        public event Action<int> ConsecutiveDaysChanged;

        #endregion Events

        #region Properties

        public int ConsecutiveDaysCount { get; private set; }

        /// <summary>
        /// Raises the event on every call, even when the value is unchanged.
        /// </summary>
        public void SetConsecutiveDaysCount(int value)
        {
            ConsecutiveDaysCount = value;
            ConsecutiveDaysChanged.Dispatch(value);
        }

        /// <summary>
        /// With an unknown word ID, CurrentWord is empty, so any progress counts as completed.
        /// </summary>
        public bool CurrentChallengeCompleted { get { return DailyProgress >= CurrentWord.Length; } }

        public string CurrentWord { get { string result; Words.TryGetValue(CurrentWordID, out result); return result ?? string.Empty; } }
        public int CurrentWordID { get; set; }

        /// <summary>
        /// Values above the current word length are dropped silently, with no lower bound. Because
        /// the check reads CurrentWord, CurrentWordID must be set before progress, as LoadData
        /// does.
        /// </summary>
        public int DailyProgress { get { return _dailyProgress; } set { if (value > CurrentWord.Length) return; _dailyProgress = value; } }

        public DateTime LastCheckTime { get; set; }

        /// <summary>
        /// Example: word "CAT" with progress 1 gives 'A'; once progress reaches the length, '\0' is
        /// returned.
        /// </summary>
        public char NextLetter { get { return CurrentWord.Length > DailyProgress ? char.ToUpperInvariant(CurrentWord[DailyProgress]) : '\0'; } }

        /// <summary>
        /// Looks up the reward for the day after the current streak, so a streak of 0 asks for ID
        /// 1.
        /// </summary>
        public int NextRewardID { get { return GetReward(ConsecutiveDaysCount + 1).ID; } }

        /// <summary>
        /// Clamps the streak to the number of rewards; with 7 rewards, a streak of 9 gives 7.
        /// </summary>
        public int NextRewardIndex { get { return ConsecutiveDaysCount > _rewards.Count ? _rewards.Count : ConsecutiveDaysCount; } }

        public IEnumerable<DailyChallengeRewardInfo> Rewards { get { return _rewards; } }

        public ImmutableDictionary<int, string> Words { get; private set; }

        #endregion Properties

        #region Methods
        /// <summary>
        /// Column 0 is the word ID and column 1 the word, which is uppercased. A duplicate ID makes
        /// Add throw. A reward is added only when the row has at least 6 columns and columns 3
        /// through 5 are filled. Column 3 is the reward ID and column 4 the type. Column 5 holds
        /// the coin amount for Coins, or a comma-separated list of box IDs with spaces removed for
        /// SuperMysteryBox; other types get neither.
        /// </summary>
        public void Configure(params IConfigTable[] configTables)
        {
            var configTable = configTables.OfType<DailyChallengeConfigTable>().FirstOrDefault().CheckNull("Couldn't find DailyChallengeConfigTable");
            var words = new Dictionary<int, string>();
            _rewards = new List<DailyChallengeRewardInfo>();
            foreach (var row in configTable.Rows)
            {
                words.Add(int.Parse(row[0]), row[1].ToUpperInvariant());
                if (row.Length < 6) continue;
                if (!3.EnumerateTo(5).All(i => !string.IsNullOrEmpty(row[i]))) continue;
                var rewardType = (DailyChallengeRewardType)int.Parse(row[4]);
                _rewards.Add(new DailyChallengeRewardInfo(int.Parse(row[3]), rewardType, rewardType == DailyChallengeRewardType.Coins ? int.Parse(row[5]) : 0, rewardType == DailyChallengeRewardType.SuperMysteryBox ? row[5].Replace(" ", string.Empty).Split(',') : null));
            }
            Words = new ImmutableDictionary<int, string>(words);
        }

        /// <summary>
        /// An exact ID match comes first. Otherwise, a count beyond the last reward's ID gets that
        /// last reward; with IDs 1 to 7, a count of 10 returns reward 7 and a count of 0 throws. An
        /// empty reward list throws when indexed.
        /// </summary>
        public DailyChallengeRewardInfo GetReward(int consecutiveDaysCount)
        {
            var reward = _rewards.FirstOrDefault(r => r.ID == consecutiveDaysCount);
            if (reward != null)
            {
                return reward;
            }
            var lastReward = _rewards[_rewards.Count - 1];
            if (consecutiveDaysCount > lastReward.ID)
            {
                return lastReward;
            }
            throw new ArgumentOutOfRangeException(string.Format("Couldn't find reward for '{0}' consecutive days!", consecutiveDaysCount));
        }

        public void LoadData()
        {
            // The word ID is loaded before progress because the progress setter checks against the
            // current word's length.
            CurrentWordID = PlayerPrefs.GetInt(IDKey, -1);
            DailyProgress = PlayerPrefs.GetInt(DailyProgressKey, 0);
            SetConsecutiveDaysCount(PlayerPrefs.GetInt(ConsecutiveDaysCountKey, 0));
            // Date is written and parsed with the current culture, so a culture change between
            // save and load can make it unreadable; it then falls back to DateTime.MinValue.
            DateTime lastCheckTime;
            LastCheckTime = DateTime.TryParse(PlayerPrefs.GetString(LastDailyCheckTimeKey, DateTime.MinValue.ToString()), out lastCheckTime)
                ? lastCheckTime
                : DateTime.MinValue;
        }

        public void SaveData()
        {
            PlayerPrefs.SetInt(IDKey, CurrentWordID);
            PlayerPrefs.SetInt(DailyProgressKey, DailyProgress);
            PlayerPrefs.SetInt(ConsecutiveDaysCountKey, ConsecutiveDaysCount);
            PlayerPrefs.SetString(LastDailyCheckTimeKey, LastCheckTime.ToString());
        }

        /// <summary>
        /// Reads from PlayerPrefs rather than from the properties, so changes not yet passed to
        /// SaveData are missing. The ID falls back to 0 here.
        /// </summary>
        public IEnumerable<Tuple<string, string>> GetSavingData()
        {
            return new List<Tuple<string, string>>
            {
                Tuple.New(IDKey, PlayerPrefs.GetInt(IDKey, 0).ToString()),
                Tuple.New(DailyProgressKey, PlayerPrefs.GetInt(DailyProgressKey, 0).ToString()),
                Tuple.New(ConsecutiveDaysCountKey, PlayerPrefs.GetInt(ConsecutiveDaysCountKey, 0).ToString()),
                Tuple.New(LastDailyCheckTimeKey, PlayerPrefs.GetString(LastDailyCheckTimeKey, DateTime.MinValue.ToString())),
            };
        }
        #endregion Methods

    }

    /// <summary>
    /// Configure sets only CoinsQuantity for Coins rewards and only BoxIDs for SuperMysteryBox
    /// rewards; the other field stays 0 or null.
    /// </summary>
    public class DailyChallengeRewardInfo
    {
        public DailyChallengeRewardInfo(int id, DailyChallengeRewardType type, int coinsQuantity, IEnumerable<string> boxIDs)
        {
            ID = id;
            BoxIDs = boxIDs;
            CoinsQuantity = coinsQuantity;
            Type = type;
        }

        public IEnumerable<string> BoxIDs { get; set; }

        public int ID { get; set; }

        public int CoinsQuantity { get; set; }

        public DailyChallengeRewardType Type { get; set; }

        public string GetRandomBoxID()
        {
            // Picks one of BoxIDs through the RandomElement extension.
            return BoxIDs.RandomElement();
        }
    }
}
