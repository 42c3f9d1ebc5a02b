/*
 * Models quests and related records. A Quest wraps a QuestInfo condition whose Count counts down
 * from StartCount, and the quest is complete once Count reaches zero. QuestNamePattern tests
 * object names against AND-joined groups of OR-joined substrings. A leaderboard record type
 * exposes its inherited player and rank through the IScore interface. RealPrize keeps one
 * description per language.
 */
using System;
using System.Collections.Generic;
using RalneVan;
using Leaderboards = RalneVan.Leaderboards;
using Users = RalneVan.Users;
using UnityEngine;

namespace WELDAZO.Runner.Model
{
    // Model of quest
    public class Quest
    {
        public readonly QuestInfo QuestInfo;
        public readonly int ID;
        public bool Accomplished;

        public Quest(QuestInfo questInfo, int id, bool accomplished)
        {
            QuestInfo = questInfo;
            ID = id;
            Accomplished = accomplished;
        }

        public void Reset()
        {
            // Restoring Count to StartCount sets Progress back to zero; the Accomplished flag is
            // left unchanged.
            QuestInfo.Count = QuestInfo.StartCount;
        }
    }

    // Quest condition
    public class QuestInfo
    {
        public GameAction ActionMask { get; set; } // good action
        public int Count { get; set; } // some action count
        public bool InOneRun { get; set; } // action in run
        /// <summary>
        /// Zero or any negative Count counts as complete.
        /// </summary>
        public bool IsComplete { get { return Count <= 0; } } // quest complete
        public List<int> Lanes { get; set; } // lanes number
        public QuestNamePattern NameMask { get; set; } // name pattern
        public bool IsShielded { get; set; } // action on shield or not
        public QuestNamePattern PowerupTypeMask { get; set; } // name pattern for powerup
        /// <summary>
        /// Example: StartCount 5 and Count 2 give Progress 3.
        /// </summary>
        public int Progress { get { return StartCount - Count; } }
        public int Seconds { get; set; } // seconds before good action
        public int StartCount { get; set; } // some action count at start
        public bool WithoutCrash { get; set; } // action without crash

        public QuestInfo Clone()
        {
            // Shallow copy: Lanes, NameMask and PowerupTypeMask are shared with the original, so
            // adding to the cloned Lanes list also changes the original's list.
            var result = new QuestInfo
            {
                ActionMask = ActionMask, 
                InOneRun = InOneRun, 
                Lanes = Lanes, 
                Seconds = Seconds, 
                Count = Count, 
                NameMask = NameMask, 
                WithoutCrash = WithoutCrash,
                IsShielded = IsShielded,
                PowerupTypeMask = PowerupTypeMask,
                StartCount = StartCount
            };
            return result;
        }
    }

    // quest pattern
    public class QuestNamePattern
    {
        private readonly string[][] _conds;

        public QuestNamePattern(string pattern)
        {
            // All spaces are removed, the pattern is split on & into groups, and each group is
            // split on | below. For example, "coin|gem & red" becomes [["coin","gem"],["red"]].
            string[] and = (pattern ?? string.Empty).Trim().Replace(" ", string.Empty).Split('&');

            // A null or empty pattern gives no groups, so Match accepts every name. A
            // whitespace-only pattern instead gives one group holding an empty string, which any
            // name contains.
            if (string.IsNullOrEmpty(pattern))
            {
                _conds = new string[0][];
            }
            else
            {
                _conds = new string[and.Length][];
                for (int i = 0; i < and.Length; ++i)
                {
                    _conds[i] = and[i].Split('|');
                }
            }
        }

        public bool Match(string objName)
        {
            if (_conds.Length == 0)
                return true;

            bool condRes = true;
            // Every group must match, and the loop stops at the first group that fails.
            for (int i = 0; i < _conds.Length && condRes; ++i)
            {
                bool objName2Str = false;
                // A group matches when objName contains at least one of its alternatives, using a
                // case-sensitive substring test. The scan stops at the first hit.
                for (int j = 0; j < _conds[i].Length && !objName2Str; objName2Str = objName.Contains(_conds[i][j]), j++)
                    ;
                condRes &= objName2Str;
            }

            return condRes;
        }
    }
}

namespace WELDAZO.Runner.Model
{
    public class RatingPlaceRecordInfo : PlayerRatingInfo, Leaderboards.IScore
    {
        public float Value { get; set; }

        public DateTime Date { get; set; }

        public bool IsPlayerRecord { get; set; }

        /// <summary>
        /// Explicit IScore members forward to the Player and Rank inherited from PlayerRatingInfo.
        /// </summary>
        Users.IUser Leaderboards.IScore.Player { get { return Player; } }

        long Leaderboards.IScore.Rank { get { return Rank; } }
    }
}

namespace WELDAZO.Runner.Model
{
    public class RealPrize
    {
        private readonly Dictionary<string, string> _descriptionStrings = new Dictionary<string, string>();

        public RealPrize(int id, string iconId, string link)
        {
            Id = id;
            IconId = iconId;
            IconLink = link;
        }

        public int Id { get; private set; }

        public string IconId { get; private set; }

        public Texture2D Icon { set; get; }

        public string IconLink { get; private set; }

        /// <summary>
        /// A later call for the same language replaces the earlier text.
        /// </summary>
        public void AddDescriptionString(string language, string val)
        {
            if (_descriptionStrings.ContainsKey(language))
            {
                _descriptionStrings[language] = val;
            }
            else
            {
                _descriptionStrings.Add(language, val);
            }
        }

        public string GetDescription(string language)
        {
            // An unknown language returns an empty string instead of throwing.
            return _descriptionStrings.ContainsKey(language) ? _descriptionStrings[language] : string.Empty;
        }
    }
}
