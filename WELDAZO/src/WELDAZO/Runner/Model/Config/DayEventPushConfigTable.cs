/*
 * Turns each push row into an Entry with a day of week, a start and a length converted from hours,
 * an image and its weight. Validate checks each column's format, and Process then builds Entries
 * in row order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELDAZO.Generic.Config;

namespace WELDAZO.Runner.Model.Config {
    /// <summary>
    /// Push images over the week (DayEvents.PushConfig): day of week, start hour, length in hours,
    /// image and its weight.
    /// </summary>
    public class DayEventPushConfigTable : ConfigTable {
        public class Entry {
            public DayOfWeek day;
            public TimeSpan startOffset;
            public TimeSpan duration;
            public string image;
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
                res &= Validation(row, 3, ValidateString);
                // The weight is read as a float, so values such as 0.5 are allowed.
                res &= Validation(row, 4, ValidateFloat);
            }
            return res;
        }

        public override void Process() {
            // Hours may be fractional: 9.5 and 2.25 give a 09:30 start and a 2:15 length. ToList
            // builds the entries once, so Entries does not re-read the table each time it is
            // enumerated.
            Entries = Enumerable.Range(0, RowsCount)
                .Select(row => new Entry {
                    day = GetEnum<DayOfWeek>(row, 0),
                    startOffset = TimeSpan.FromHours(GetFloat(row, 1)),
                    duration = TimeSpan.FromHours(GetFloat(row, 2)),
                    image = GetString(row, 3),
                    rate = GetFloat(row, 4)
                })
                .ToList();
        }
    }
}
