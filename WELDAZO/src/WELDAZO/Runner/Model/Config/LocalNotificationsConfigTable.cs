using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using WELDAZO.Generic.Config;

namespace WELDAZO.Runner.Model.Config {
    /// <summary>
    /// The plan of local notifications (LocalNotifications): text key, week number (empty for
    /// any), day of week (empty for any), then one column per fire time of day, headed by the
    /// time ("10:00"); a cell with any text lets the notification fire at that time.
    /// </summary>
    public class LocalNotificationsConfigTable : ConfigTable, IEnumerable<LocalNotificationsConfigTable.NotificationConfig> {
        private const int FirstTimeColumn = 3;

        public class NotificationConfig {
            public string key;
            public byte? week;
            public DayOfWeek? day;
            public int[] timeIndexes;
        }

        private List<NotificationConfig> _notifications = new List<NotificationConfig>();

        /// <summary>
        /// Set once the table is processed.
        /// </summary>
        public bool IsInited { get; private set; }

        /// <summary>
        /// The fire times of day, in column order; a notification's time indexes point into it.
        /// </summary>
        public ReadOnlyCollection<TimeSpan> DayFireTimes { get; private set; }

        public override bool Validate() {
            var res = true;
            for (int col = FirstTimeColumn; col < _header.Length; col++) {
                if (!ValidateTime(_header[col])) {
                    OnValidationFailed(-1, col, "'" + _header[col] + "' is not a time of day");
                    res = false;
                }
            }
            for (int row = 0; row < _table.Length; row++) {
                res &= Validation(row, 0, ValidateString);
                res &= Validation(row, 1, v => v == string.Empty || ValidateInt(v) && ParseInt(v) >= 0 && ParseInt(v) <= byte.MaxValue);
                res &= Validation(row, 2, v => v == string.Empty || ValidateEnum<DayOfWeek>(v));
            }
            return res;
        }

        public override void Process() {
            DayFireTimes = _header.Skip(FirstTimeColumn)
                .Select(h => TimeSpan.Parse(h, CultureInfo.InvariantCulture))
                .ToList()
                .AsReadOnly();
            _notifications = Enumerable.Range(0, RowsCount)
                .Select(row => new NotificationConfig {
                    key = GetString(row, 0),
                    week = CellIsEmpty(row, 1) ? (byte?)null : (byte)GetInt(row, 1),
                    day = CellIsEmpty(row, 2) ? (DayOfWeek?)null : GetEnum<DayOfWeek>(row, 2),
                    timeIndexes = Enumerable.Range(0, DayFireTimes.Count)
                        .Where(i => !CellIsEmpty(row, FirstTimeColumn + i))
                        .ToArray()
                })
                .ToList();
            IsInited = true;
        }

        public IEnumerator<NotificationConfig> GetEnumerator() {
            return _notifications.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() {
            return GetEnumerator();
        }

        private static bool ValidateTime(string value) {
            TimeSpan time;
            return TimeSpan.TryParse(value, CultureInfo.InvariantCulture, out time) && time >= TimeSpan.Zero && time < TimeSpan.FromDays(1);
        }
    }
}
