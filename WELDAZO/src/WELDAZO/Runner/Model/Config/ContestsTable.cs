using System;
using System.Globalization;
using System.Linq;
using WELDAZO.Generic.Config;
using WELDAZO.Runner.Model.Contests;

namespace WELDAZO.Runner.Model.Config {
    /// <summary>
    /// Contests (Events.Events): id, enabled flag (any text), the announcement, start, end and
    /// claim-by dates (local time, "yyyy-MM-dd HH:mm"), title key, annotation key, contest image,
    /// main prize image id, main prize description key, rates update period in seconds, then the
    /// poster, rewards, header, week, claim prize and additional info prefabs.
    /// </summary>
    public class ContestsTable : ConfigTable {
        private const int ColumnCount = 18;

        /// <summary>
        /// True when at least one contest is switched on.
        /// </summary>
        public bool IsContestEnabled() {
            return Enumerable.Range(0, RowsCount).Any(row => !CellIsEmpty(row, 1));
        }

        /// <summary>
        /// The contests that are switched on.
        /// </summary>
        public ContestInfo[] ReadContestInfo() {
            return Enumerable.Range(0, RowsCount)
                .Where(row => !CellIsEmpty(row, 1))
                .Select(row => new ContestInfo {
                    ID = GetString(row, 0),
                    AnnouncementStartDate = GetDate(row, 2),
                    StartDate = GetDate(row, 3),
                    EndDate = GetDate(row, 4),
                    TakeRewardBeforeDate = GetDate(row, 5),
                    TitleKey = GetString(row, 6),
                    AnnotationKey = GetString(row, 7),
                    ContestImage = GetString(row, 8),
                    MainPrizeImageId = GetString(row, 9),
                    MainPrizeDescriptionKey = GetString(row, 10),
                    PlayerRatesUpdatePeriod = GetInt(row, 11),
                    PosterPrefab = GetString(row, 12),
                    RewardsPrefab = GetString(row, 13),
                    HeaderPrefab = GetString(row, 14),
                    WeekPrefab = GetString(row, 15),
                    ClaimPrizePrefab = GetString(row, 16),
                    AdditionalInfoPrefab = GetString(row, 17)
                })
                .ToArray();
        }

        public override bool Validate() {
            var res = true;
            for (int row = 0; row < _table.Length; row++) {
                if (_table[row].Length < ColumnCount) {
                    OnValidationFailed(row, _table[row].Length, "the row has " + _table[row].Length + " cells, " + ColumnCount + " are needed");
                    res = false;
                    continue;
                }
                res &= Validation(row, 0, ValidateString);
                for (int col = 2; col <= 5; col++) {
                    res &= Validation(row, col, ValidateDate);
                }
                res &= Validation(row, 11, ValidateInt);
            }
            return res;
        }

        private static bool ValidateDate(string value) {
            DateTime date;
            return DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out date);
        }

        private DateTime GetDate(int row, int column) {
            var value = GetString(row, column);
            if (!ValidateDate(value)) {
                throw new ConfigValidationException(CellMessage(row, column, "'" + value + "' is not a date"));
            }
            return DateTime.Parse(value, CultureInfo.InvariantCulture);
        }
    }
}
