/*
 * Answers the game's competition requests from the local leaderboards server, each through
 * LocalServer.Answer. Asking for one competition or its info first passes the id to
 * AddCompetition, which registers it so that later player listings include it. The listing builds
 * every registered id for the current period. When no account is given, the account manager's main
 * account is used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalneVan.Accounts;
using RalneVan.Competitions;
using RalneVan.Default.Server;

namespace RalneVan.Default.Competitions
{
    /// <summary>
    /// The competitions of the local server (LeaderboardsServer): a competition the game asks about
    /// by id becomes known to the server and one of the player's.
    /// </summary>
    internal class CompetitionManagerDefault : ICompetitionManager
    {
        private readonly IAccountManager _accounts;

        public CompetitionManagerDefault(IAccountManager accounts)
        {
            _accounts = accounts;
        }

        public ITask<IEnumerable<ICompetition>> RequestPlayerCompetitions(Guid? accountId = null)
        {
            // The account is read when the call is made, not later when the answer runs.
            var account = accountId ?? _accounts.MainAccount.Id;
            // ToList builds every Competition inside the answer, so each stage reads its score
            // then, not when the caller enumerates.
            return LocalServer.Answer(() => LeaderboardsServer.Current.Competitions
                .Select(id => (ICompetition)new Competition(id, LeaderboardsServer.CurrentPeriod(LeaderboardsServer.CompetitionScope), account))
                .ToList().AsEnumerable());
        }

        /// <summary>
        /// A period below 0 is the current one.
        /// </summary>
        public ITask<ICompetition> RequestCompetition(string id, int period = -1, Guid? accountId = null)
        {
            var account = accountId ?? _accounts.MainAccount.Id;
            return LocalServer.Answer<ICompetition>(() =>
            {
                // Registering comes before building, so the id is included in later
                // RequestPlayerCompetitions results.
                LeaderboardsServer.AddCompetition(id);
                return new Competition(id, LeaderboardsServer.Resolve(LeaderboardsServer.CompetitionScope, period), account);
            });
        }

        public ITask<ICompetitionInfo> RequestComptetitionInfo(string id, Guid? accountId = null)
        {
            return LocalServer.Answer<ICompetitionInfo>(() =>
            {
                LeaderboardsServer.AddCompetition(id);
                // Info always describes the current period.
                return new CompetitionInfo(id, LeaderboardsServer.CurrentPeriod(LeaderboardsServer.CompetitionScope));
            });
        }
    }
}
