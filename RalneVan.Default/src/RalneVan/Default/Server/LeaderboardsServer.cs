// Stands in for the maker's leaderboard and competition server: the leaderboards and competitions it
// runs for the game (setup.json: each competition has a weekly leaderboard of its own id) and those the
// game has asked about, and, per leaderboard and period, the best score each account reported (the sum
// of its reports on a leaderboard of totals), kept in the file leaderboards.json beside the other
// server files. Ranks are counted from those scores.
using System;
using System.Collections.Generic;
using System.Linq;
using RalneVan.Leaderboards;

namespace RalneVan.Default.Server
{
    internal static class LeaderboardsServer
    {
        internal class Entry
        {
            public Guid Account;
            public float Value;
            public DateTime Date;
        }

        internal class Board
        {
            public TimeScope Scope;
            /// <summary>
            /// Each report adds to the account's score instead of replacing a lower one.
            /// </summary>
            public bool Total;
            public Dictionary<int, List<Entry>> Periods = new Dictionary<int, List<Entry>>();
        }

        /// <summary>
        /// What the server runs for the game: leaderboards with their scopes, which of them keep
        /// totals, and competitions.
        /// </summary>
        internal class Setup
        {
            public Dictionary<string, TimeScope> Leaderboards = new Dictionary<string, TimeScope>();
            public List<string> Totals = new List<string>();
            public List<string> Competitions = new List<string>();
        }

        internal class State
        {
            public List<string> Competitions = new List<string>();
            public Dictionary<string, Board> Boards = new Dictionary<string, Board>();
        }

        /// <summary>
        /// A competition's period is a week of its leaderboard.
        /// </summary>
        public const TimeScope CompetitionScope = TimeScope.Weekly;

        private const string FileName = "leaderboards";

        /// <summary>
        /// Periods are counted from this Monday.
        /// </summary>
        private static readonly DateTime Epoch = new DateTime(1970, 1, 5, 0, 0, 0, DateTimeKind.Utc);

        private static State _state;
        private static string _folder;

        public static State Current
        {
            get
            {
                if (_state == null || _folder != LocalServer.Folder)
                {
                    _folder = LocalServer.Folder;
                    _state = LocalServer.Load<State>(FileName);
                    var setup = LocalServer.Setup<Setup>();
                    foreach (var board in setup.Leaderboards.Where(b => !_state.Boards.ContainsKey(b.Key)))
                    {
                        _state.Boards[board.Key] = new Board { Scope = board.Value, Total = setup.Totals.Contains(board.Key) };
                    }
                    setup.Competitions.ForEach(AddCompetition);
                }
                return _state;
            }
        }

        /// <summary>
        /// Makes the competition known to the server (with its leaderboard), once.
        /// </summary>
        public static void AddCompetition(string id)
        {
            if (Current.Competitions.Contains(id)) { return; }
            Current.Competitions.Add(id);
            if (!Current.Boards.ContainsKey(id)) { Current.Boards[id] = new Board { Scope = CompetitionScope }; }
            LocalServer.Save(FileName, _state);
        }

        public static Board GetBoard(string id)
        {
            Board board;
            if (!Current.Boards.TryGetValue(id, out board)) { throw new Refusal("Leaderboard '" + id + "' not found"); }
            return board;
        }

        /// <summary>
        /// Keeps the account's best score (or total) of the current period.
        /// </summary>
        public static void Report(string boardId, Guid account, float value)
        {
            var board = GetBoard(boardId);
            var period = CurrentPeriod(board.Scope);
            List<Entry> entries;
            if (!board.Periods.TryGetValue(period, out entries)) { board.Periods[period] = entries = new List<Entry>(); }
            var entry = entries.FirstOrDefault(e => e.Account == account);
            if (entry == null) { entries.Add(new Entry { Account = account, Value = value, Date = DateTime.UtcNow }); }
            else if (board.Total) { entry.Value += value; entry.Date = DateTime.UtcNow; }
            else if (value > entry.Value) { entry.Value = value; entry.Date = DateTime.UtcNow; }
            LocalServer.Save(FileName, _state);
        }

        /// <summary>
        /// The period's scores, best first (an earlier one first on a tie); rank n is at index n-1.
        /// A period below 0 is the current one.
        /// </summary>
        public static List<Entry> Ranking(string boardId, int period)
        {
            var board = GetBoard(boardId);
            List<Entry> entries;
            if (!board.Periods.TryGetValue(Resolve(board.Scope, period), out entries)) { return new List<Entry>(); }
            return entries.OrderByDescending(e => e.Value).ThenBy(e => e.Date).ToList();
        }

        public static int Resolve(TimeScope scope, int period)
        {
            return period < 0 ? CurrentPeriod(scope) : period;
        }

        public static int CurrentPeriod(TimeScope scope)
        {
            return PeriodAt(scope, DateTime.UtcNow);
        }

        public static int PeriodAt(TimeScope scope, DateTime time)
        {
            var since = time - Epoch;
            switch (scope)
            {
                case TimeScope.TenMinute: return (int)(since.TotalMinutes / 10);
                case TimeScope.Hourly: return (int)since.TotalHours;
                case TimeScope.Daily: return (int)since.TotalDays;
                case TimeScope.Weekly: return (int)(since.TotalDays / 7);
                case TimeScope.Monthly: return (time.Year - Epoch.Year) * 12 + time.Month - Epoch.Month;
                default: return 0;
            }
        }

        /// <summary>
        /// The end of the period; an overall leaderboard never ends.
        /// </summary>
        public static DateTime PeriodEnd(TimeScope scope, int period)
        {
            switch (scope)
            {
                case TimeScope.TenMinute: return Epoch.AddMinutes(10.0 * (period + 1));
                case TimeScope.Hourly: return Epoch.AddHours(period + 1);
                case TimeScope.Daily: return Epoch.AddDays(period + 1);
                case TimeScope.Weekly: return Epoch.AddDays(7.0 * (period + 1));
                case TimeScope.Monthly: return new DateTime(Epoch.Year, Epoch.Month, 1, 0, 0, 0, DateTimeKind.Utc).AddMonths(period + 1);
                default: return DateTime.MaxValue;
            }
        }

        /// <summary>
        /// Whole seconds left in the period, 0 once it is over.
        /// </summary>
        public static int RemainingTime(TimeScope scope, int period)
        {
            var end = PeriodEnd(scope, period);
            return end == DateTime.MaxValue ? int.MaxValue : Math.Max(0, (int)(end - DateTime.UtcNow).TotalSeconds);
        }
    }
}
