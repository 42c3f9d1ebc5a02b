/*
 * Holds quest conditions and a countdown of remaining steps, and matches object names against
 * small AND/OR patterns. QuestInfo counts Count down from StartCount; the quest is complete once
 * Count reaches zero or below, and Progress is the difference. QuestNamePattern splits a pattern
 * into groups joined by "&", each group holding alternatives joined by "|". A name matches when
 * every group has an alternative that occurs in it as a substring.
 */
using System.Collections.Generic;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Level;

namespace WELDAZO.Runner.Models.Quest
{
    public class QuestInfo
    {
        public GameAction ActionMask { get; set; }

        /// <summary>
        /// Remaining count; it counts down toward zero, and Quest.Reset sets it back to StartCount.
        /// </summary>
        public int Count
        {
            get;set;
        }

        public bool InOneRun { get; set; }
        /// <summary>
        /// Also true when Count has gone below zero.
        /// </summary>
        public bool IsComplete{ get{ return Count <= 0;} }
        public List<Lane> Lanes { get; set; }

        public QuestNamePattern NameMask { get; set; }

        public bool IsShielded { get; set; }
		public QuestNamePattern PowerupTypeMask { get; set; }

        /// <summary>
        /// Steps done so far; StartCount 5 with Count 2 gives 3.
        /// </summary>
        public int Progress {get {return StartCount - Count;}}
        public int Seconds { get; set; }
        public int StartCount { get; set; }
        public bool WithoutCrash { get; set; }
        
        /// <summary>
        /// Shallow copy: Lanes and both pattern objects are shared with the source, so changing the
        /// list affects both.
        /// </summary>
        public QuestInfo Clone() 
        { 
            QuestInfo Res = new QuestInfo();
            
            Res.ActionMask = ActionMask;
            Res.InOneRun = InOneRun;
            Res.Lanes = Lanes;
            Res.Seconds = Seconds;
            Res.Count = Count;
            Res.NameMask = NameMask;
            Res.WithoutCrash = WithoutCrash;
            Res.IsShielded = IsShielded;
            Res.PowerupTypeMask = PowerupTypeMask;
            Res.StartCount = StartCount;
            return Res;
        }
    }

    public class QuestNamePattern
    {
        /// <summary>
        /// Outer list is ANDed and each inner list is ORed.
        /// </summary>
        private readonly List<List<string>> _conds;

        public QuestNamePattern(string pattern)
        {
            // The pattern must not be null, since Trim runs first. Spaces are removed, so "coin |
            // gem & gold" becomes [[coin, gem], [gold]].
            var strings = pattern.Trim().Replace(" ", string.Empty).Split('&');
            _conds = new List<List<string>>();
            // An empty pattern leaves no groups, so Match accepts every name.
            if (string.IsNullOrEmpty(pattern)) { return; }
            for (int i = 0; i < strings.Length; i++)
            {
                var subs = strings[i].Split('|');
                _conds.Add(new List<string>());
                foreach (var sub in subs)
                {
                    _conds[i].Add(sub);
                }
            }
        }

        /// <summary>
        /// "coin|gem&amp;gold" matches "big_gem_gold" because "gem" satisfies the first group and
        /// "gold" the second.
        /// </summary>
        public bool Match(string objName)
        {
            if (_conds.Count == 0)
            {
                return true;
            }
            bool all = true;
            // Stops at the first group with no matching alternative.
            for (int i = 0; i < _conds.Count && all; i++)
            {
                bool any = false;
                // Contains is called in the iterator with the current j, before j increments, and
                // the loop stops at the first hit. Matching is case-sensitive, and an empty
                // alternative, as in "a||b", matches any name.
                for (int j = 0; j < _conds[i].Count && !any; any = objName.Contains(_conds[i][j]), j++);
                all &= any;
            }
            return all;
        }
    }
}
