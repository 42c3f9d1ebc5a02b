using System;
using System.Collections.ObjectModel;
using System.Linq;
using WELDAZO.Generic.Config;

namespace WELDAZO.Runner.Model.Config {
    /// <summary>
    /// Time rewards in the order they are given (TimeRewards): reward type, amount and the
    /// minutes to wait for it.
    /// </summary>
    public class TimeRewardsConfigTable : ConfigTable {
        public class Entry {
            public TimeRewardType type;
            public uint amount;
            public TimeSpan timeToClaim;
        }

        /// <summary>
        /// Null until the table is processed.
        /// </summary>
        public ReadOnlyCollection<Entry> Rewards { get; private set; }

        public override bool Validate() {
            var res = true;
            for (int row = 0; row < _table.Length; row++) {
                res &= Validation(row, 0, ValidateEnum<TimeRewardType>);
                res &= Validation(row, 1, v => ValidateInt(v) && ParseInt(v) >= 0);
                res &= Validation(row, 2, ValidateFloat);
            }
            return res;
        }

        public override void Process() {
            Rewards = Enumerable.Range(0, RowsCount)
                .Select(row => new Entry {
                    type = GetEnum<TimeRewardType>(row, 0),
                    amount = (uint)GetInt(row, 1),
                    timeToClaim = TimeSpan.FromMinutes(GetFloat(row, 2))
                })
                .ToList()
                .AsReadOnly();
        }
    }
}
