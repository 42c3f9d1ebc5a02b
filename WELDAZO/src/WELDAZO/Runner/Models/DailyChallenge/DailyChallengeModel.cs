/*
 * Holds the daily word challenge: the word list and reward schedule read from config, plus the
 * player's current word, letter progress, streak and last check time kept in PlayerPrefs.
 * Configure fills Words and the rewards and must run before anything reads CurrentWord or rewards.
 * LoadData then restores progress and SaveData writes it back. NextLetter and
 * CurrentChallengeCompleted are derived from the current word and DailyProgress, while advancing
 * words and streaks is left to callers through the public setters.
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

namespace WELDAZO.Runner.Models.DailyChallenge
{
    public class DailyChallengeModel : IConfigurable, IDailyChallengeModel
    {

        #region IDailyChallengeModel Impementaion

        public string CurrentWord
        {
            // An id of 0 or less, such as the -1 LoadData uses when nothing is saved, gives an
            // empty word.
            get { return CurrentWordID > 0 ? Words[CurrentWordID] : string.Empty; }
        }

        public char NextLetter
        {
            // For the word "CAT", progress 1 gives 'A'; at progress 3 the word is finished and
            // '\0' is returned.
            get { return CurrentWord.Length > DailyProgress ? Char.ToUpperInvariant(CurrentWord[DailyProgress]) : '\0'; }
        }

        public IEnumerable<DailyChallengeRewardInfo> Rewards { get { return _rewards; } }

        #endregion
        #region IConfigurable Impementaion

        public void Configure(params IConfigTable[] configTables)
        {
            // Column 0 is the word id and column 1 the word, stored upper-cased. Columns 3 to 5
            // optionally hold the reward's day id, type number and value.
            var table = configTables.OfType<DailyChallengeConfigTable>().FirstOrDefault().CheckNull("Couldn't find DailyChallengeConfigTable");
            var words = new Dictionary<int, string>();
            _rewards = new List<DailyChallengeRewardInfo>();

            foreach (var row in table.Rows)
            {
                // A duplicate word id makes Dictionary.Add throw.
                words.Add(int.Parse(row[0]), row[1].ToUpperInvariant());

                // Rewards
                if (row.Length < 6 || !3.EnumerateTo(5).All(i => !string.IsNullOrEmpty(row[i])))
                    continue;

                var typeVal = int.Parse(row[4]);
                var type = (DailyChallengeRewardType)typeVal;
                // Coins rewards take row[5] as the amount. SuperMysteryBox rewards split row[5] on
                // commas after removing spaces, so "a, b" becomes ["a","b"]. Other types get 0 and
                // null.
                _rewards.Add(new DailyChallengeRewardInfo(int.Parse(row[3]),
                    type,
                    type == DailyChallengeRewardType.Coins ? int.Parse(row[5]) : 0,
                    type == DailyChallengeRewardType.SuperMysteryBox ? row[5].Replace(" ", string.Empty).Split(',') : null));
            }
            Words = new ImmutableDictionary<int, string>(words);
        }

        #endregion

        private const string IDKey = "Daily_challenge_id";
        private const string DailyProgressKey = "Daily_challenge_daily_progress";
        private const string ConsecutiveDaysCountKey = "Daily_challenge_consecutive_days";
        private const string LastDailyCheckTimeKey = "Daily_challegne_last_check_timestamp";

        private int _dailyProgress;
        private List<DailyChallengeRewardInfo> _rewards;

        #region IDailyChallengeModel implementation

        public int ConsecutiveDaysCount { get; set; }

        public bool CurrentChallengeCompleted
        {
            // With no current word this is true, since progress 0 is not less than length 0.
            get { return DailyProgress >= CurrentWord.Length; }
        }

        public int CurrentWordID { get; set; }

        public int DailyProgress
        {
            get { return _dailyProgress; }
            set
            {
                // Values past the word's length are ignored, so CurrentWordID must be set first;
                // LoadData keeps that order.
                if (value > CurrentWord.Length)
                    return;

                _dailyProgress = value;
            }
        }

        public DateTime LastCheckTime { get; set; }

        /// <summary>
        /// The reward for tomorrow's streak day, using the fallback in GetReward.
        /// </summary>
        public int NextRewardID { get { return GetReward(ConsecutiveDaysCount + 1).ID; } }

        /// <summary>
        /// Clamped to the reward count: with 7 rewards and a streak of 9, this gives 7.
        /// </summary>
        public int NextRewardIndex { get { return ConsecutiveDaysCount > _rewards.Count ? _rewards.Count : ConsecutiveDaysCount; } }

        /// <summary>
        /// An exact id match wins. Otherwise the last reward in table order covers any day beyond
        /// its id: with ids 1 to 7, day 10 returns reward 7. Day 0 with no id 0 throws, and an
        /// empty list throws when indexing.
        /// </summary>
        public DailyChallengeRewardInfo GetReward(int consecutiveDaysCount)
        {
            var reward = _rewards.FirstOrDefault(r => r.ID == consecutiveDaysCount);
            if (reward != null)
                return reward;

            var backUp = _rewards[_rewards.Count - 1];
            if (consecutiveDaysCount > backUp.ID)
                return backUp;

            throw new ArgumentOutOfRangeException("Couldn't find reward for '" + consecutiveDaysCount + "' consecutive days!");
        }

        public void LoadData()
        {
            CurrentWordID = PlayerPrefs.GetInt(IDKey, -1);
            DailyProgress = PlayerPrefs.GetInt(DailyProgressKey, 0);
            ConsecutiveDaysCount = PlayerPrefs.GetInt(ConsecutiveDaysCountKey, 0);
            // Both the parse and the format use the current culture, so a change of device culture
            // can make the stored value unreadable; it then falls back to DateTime.MinValue.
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

            // Flushes the preferences to storage now rather than at application quit.
            PlayerPrefs.Save();
        }

        public ImmutableDictionary<int, string> Words { get; private set; }

        #endregion
    }
}
