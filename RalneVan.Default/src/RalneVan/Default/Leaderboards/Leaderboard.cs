using System;
using System.Collections.Generic;
using System.Linq;
using RalneVan.Accounts;
using RalneVan.Default.Server;
using RalneVan.Leaderboards;

namespace RalneVan.Default.Leaderboards
{
    /// <summary>
    /// A leaderboard of the local server (LeaderboardsServer); its scores are asked from the server
    /// at each request.
    /// </summary>
    internal class Leaderboard : ILeaderboard
    {
        private readonly IAccountManager _accounts;

        public Leaderboard(string identifier, TimeScope scope, IAccountManager accounts)
        {
            Identifier = identifier;
            Scope = scope;
            _accounts = accounts;
        }

        public string Identifier { get; private set; }

        public TimeScope Scope { get; private set; }

        public DateTime CurrentPeriodEnd
        {
            get { return LeaderboardsServer.PeriodEnd(Scope, LeaderboardsServer.CurrentPeriod(Scope)); }
        }

        /// <summary>
        /// Null when the account reported no score in the period.
        /// </summary>
        public ITask<IScore> RequestBestPlayerScore(int period = -1, Guid? accountId = null)
        {
            var account = accountId ?? _accounts.MainAccount.Id;
            return LocalServer.Answer(() => PlayerScore(Identifier, period, account, false));
        }

        /// <summary>
        /// Ranks count from 1; a bound below 1 leaves that side open. The player window is not kept
        /// apart: the range holds every player in it.
        /// </summary>
        public ITask<IEnumerable<IScore>> RequestScores(long rankFrom = -1, long rankTo = -1, int period = -1, long player_window = -1, Guid? accountId = null)
        {
            return LocalServer.Answer(() =>
            {
                var ranking = LeaderboardsServer.Ranking(Identifier, period);
                return ranking.Select((e, i) => (IScore)new Score(e.Value, i + 1, e.Date, e.Account))
                    .Where(s => (rankFrom < 1 || s.Rank >= rankFrom) && (rankTo < 1 || s.Rank <= rankTo))
                    .ToList()
                    .AsEnumerable();
            });
        }

        /// <summary>
        /// The account's score and rank in the period; with orZero, an account without a score is
        /// placed after those with one, at 0.
        /// </summary>
        public static IScore PlayerScore(string boardId, int period, Guid account, bool orZero)
        {
            var ranking = LeaderboardsServer.Ranking(boardId, period);
            var index = ranking.FindIndex(e => e.Account == account);
            if (index >= 0) { return new Score(ranking[index].Value, index + 1, ranking[index].Date, account); }
            return orZero ? new Score(0, ranking.Count + 1, DateTime.UtcNow, account) : null;
        }
    }
}
