/*
 * Base for awards whose reward amounts are fixed per level by a subclass-supplied array. Levels
 * beyond the array reuse its last reward.
 */
using System.Collections.Generic;
using UnityEngine;

namespace WELDAZO.Runner.Model
{
    public class Award
    {
        public string Id { get; set; }

        public string HeaderKey { get; set; }

        public string[] AchievmentKeysIos { get; set; }
        public string[] AchievmentKeysAndroid { get; set; }

        readonly int[] _rewards;

        public virtual int MaxRewardLevel
        {
            get
            {
                return _rewards.Length;
            }
        }

        protected Award(int[] rewards)
        {
            _rewards = rewards;
        }

        public int GetReward(int level)
        {
            // Levels past the end are clamped to the last entry. For example, with rewards {10,
            // 20, 30}, level 5 reads index min(5, 2) = 2 and returns 30.
            return _rewards[Mathf.Min(level, _rewards.Length - 1)];
        }

        public IEnumerable<int> GetRewards()
        {
            return _rewards;
        }
    }
}
