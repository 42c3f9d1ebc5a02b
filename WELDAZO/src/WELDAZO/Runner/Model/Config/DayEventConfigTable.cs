using System;
using System.Collections.Generic;
using System.Linq;
using WELDAZO.Generic.Config;

namespace WELDAZO.Runner.Model.Config {
    /// <summary>
    /// The week's day events (DayEvents.TimeConfig): day of week, start hour, length in hours,
    /// clamp flag (any text: cut at midnight), bonus type and rate.
    /// </summary>
    public class DayEventConfigTable : ConfigTable {
        public struct Entry {
            public DayOfWeek day;
            public TimeSpan startOffset;
            public TimeSpan duration;
            public bool clamp;
            public DayEventBonusType type;
            public float rate;
        }

        /// <summary>
        /// Null until the table is processed.
        /// </summary>
        public IEnumerable<Entry> Entries { get; private set; }

        public override bool Validate() {
            var res = true;
            for (int row = 0; row < _table.Length; row++) {
                res &= Validation(row, 0, ValidateEnum<DayOfWeek>);
                res &= Validation(row, 1, ValidateFloat);
                res &= Validation(row, 2, ValidateFloat);
                res &= Validation(row, 4, ValidateEnum<DayEventBonusType>);
                res &= Validation(row, 5, ValidateFloat);
            }
            return res;
        }

        public override void Process() {
            Entries = Enumerable.Range(0, RowsCount)
                .Select(row => new Entry {
                    day = GetEnum<DayOfWeek>(row, 0),
                    startOffset = TimeSpan.FromHours(GetFloat(row, 1)),
                    duration = TimeSpan.FromHours(GetFloat(row, 2)),
                    clamp = !CellIsEmpty(row, 3),
                    type = GetEnum<DayEventBonusType>(row, 4),
                    rate = GetFloat(row, 5)
                })
                .ToList();
        }
    }
}
