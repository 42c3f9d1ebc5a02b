/*
 * Each leaderboard is built from an entry of LeaderboardsServer.Current.Boards, using the key as
 * its id along with its scope, and gets this manager's account manager for default accounts.
 * GetLeaderboards and GetLeaderboardById read only the list that the last RequestLeaderboards
 * stored, and each load replaces that list whole.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalneVan.Accounts;
using RalneVan.Default.Server;
using RalneVan.Leaderboards;

namespace RalneVan.Default.Leaderboards
{
    /// <summary>
    /// The leaderboards of the local server (LeaderboardsServer): the list is loaded by
    /// RequestLeaderboards, and scores are reported for the current period.
    /// </summary>
    internal class LeaderboardManagerDefault : ILeaderboardManager
    {
        private readonly IAccountManager _accounts;
        /// <summary>
        /// Starts empty, so before any load GetLeaderboards gives an empty list and
        /// GetLeaderboardById gives null instead of failing.
        /// </summary>
        private List<ILeaderboard> _leaderboards = new List<ILeaderboard>();

        public LeaderboardManagerDefault(IAccountManager accounts)
        {
            _accounts = accounts;
        }

        public ITask<IEnumerable<ILeaderboard>> RequestLeaderboards(Guid? accountId = null)
        {
            return LocalServer.Answer(() =>
            {
                _leaderboards = LeaderboardsServer.Current.Boards
                    .Select(b => (ILeaderboard)new Leaderboard(b.Key, b.Value.Scope, _accounts))
                    .ToList();
                return _leaderboards.AsEnumerable();
            });
        }

        public IEnumerable<ILeaderboard> GetLeaderboards()
        {
            return _leaderboards;
        }

        public ILeaderboard GetLeaderboardById(string id)
        {
            return _leaderboards.FirstOrDefault(l => l.Identifier == id);
        }

        public ITask ReportScoreToLeaderboards(float score, IEnumerable<ILeaderboard> leaderboards, Guid? accountId = null)
        {
            var account = accountId ?? _accounts.MainAccount.Id;
            // The account and the board ids are fixed when this method is called, not when the
            // server answers. A board that appears twice in the sequence gets the score reported
            // twice.
            var ids = leaderboards.Select(l => l.Identifier).ToList();
            return LocalServer.Answer(() =>
            {
                foreach (var id in ids) { LeaderboardsServer.Report(id, account, score); }
            });
        }
    }
}
