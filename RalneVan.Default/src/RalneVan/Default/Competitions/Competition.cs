using System;
using System.Collections.Generic;
using System.Linq;
using RalneVan.Competitions;
using RalneVan.Competitions.Impl;
using RalneVan.Default.Leaderboards;
using RalneVan.Default.Server;
using RalneVan.Leaderboards;

namespace RalneVan.Default.Competitions
{
    /// <summary>
    /// A competition of the local server in one period (a week of its leaderboard), with one stage:
    /// the period's league of every account that reported to it.
    /// </summary>
    internal class Competition : CompetitionBase, ICompetition
    {
        private readonly Guid _account;

        public Competition(string id, int period, Guid account)
            : base(id, id, id, new ICompetitionStage[] { new CompetitionStage(id, period, account) }, period,
                   LeaderboardsServer.PeriodEnd(LeaderboardsServer.CompetitionScope, period),
                   LeaderboardsServer.RemainingTime(LeaderboardsServer.CompetitionScope, period))
        {
            _account = account;
        }

        /// <summary>
        /// The score goes to the competition's leaderboard, for the current period.
        /// </summary>
        public ITask ReportScore(float score, int period = -1, Guid? accountId = null)
        {
            var account = accountId ?? _account;
            return LocalServer.Answer(() => LeaderboardsServer.Report(Id, account, score));
        }
    }

    /// <summary>
    /// The league of a period: the current period's is active and ends with it; a past period's is
    /// won by the first place, which passes on.
    /// </summary>
    internal class CompetitionStage : CompetitionStageBase, ICompetitionStage
    {
        private const int FirstPlace = 1;

        private readonly int _period;
        private readonly Guid _account;

        public CompetitionStage(string leaderboardId, int period, Guid account)
            : this(leaderboardId, period, account, period == LeaderboardsServer.CurrentPeriod(LeaderboardsServer.CompetitionScope),
                   Leaderboard.PlayerScore(leaderboardId, period, account, false))
        {
        }

        private CompetitionStage(string leaderboardId, int period, Guid account, bool current, IScore score)
            : base(leaderboardId, 1,
                   current ? CompetitionStageState.Active : score != null && score.Rank <= FirstPlace ? CompetitionStageState.Won : CompetitionStageState.Lost,
                   current, true, !current && score != null && score.Rank <= FirstPlace,
                   score != null ? (int)score.Rank : 0, score != null ? (int)score.Value : 0, FirstPlace,
                   LeaderboardsServer.PeriodEnd(LeaderboardsServer.CompetitionScope, period),
                   LeaderboardsServer.RemainingTime(LeaderboardsServer.CompetitionScope, period))
        {
            _period = period;
            _account = account;
        }

        /// <summary>
        /// The stage's own period is asked when none is given; an account without a score is
        /// placed last, at 0.
        /// </summary>
        public ITask<IScore> RequestPlayerScore(int period = -1, Guid? accountId = null)
        {
            var account = accountId ?? _account;
            var asked = period < 0 ? _period : period;
            return LocalServer.Answer(() => Leaderboard.PlayerScore(LeaderboardId, asked, account, true));
        }

        /// <summary>
        /// The league's players, best first; the asking account is one of them, placed last at 0
        /// while it has no score.
        /// </summary>
        public ITask<IEnumerable<IScore>> RequestScores(int period = -1, Guid? accountId = null)
        {
            var account = accountId ?? _account;
            var asked = period < 0 ? _period : period;
            return LocalServer.Answer(() =>
            {
                var scores = LeaderboardsServer.Ranking(LeaderboardId, asked)
                    .Select((e, i) => (IScore)new Score(e.Value, i + 1, e.Date, e.Account)).ToList();
                if (scores.All(s => s.Player.Id != account.ToString())) { scores.Add(Leaderboard.PlayerScore(LeaderboardId, asked, account, true)); }
                return scores.AsEnumerable();
            });
        }
    }

    internal class CompetitionInfo : CompetitionInfoBase, ICompetitionInfo
    {
        public CompetitionInfo(string id, int period)
            : base(id, id, period,
                   LeaderboardsServer.PeriodEnd(LeaderboardsServer.CompetitionScope, period),
                   LeaderboardsServer.RemainingTime(LeaderboardsServer.CompetitionScope, period),
                   LeaderboardsServer.PeriodEnd(LeaderboardsServer.CompetitionScope, period),
                   LeaderboardsServer.RemainingTime(LeaderboardsServer.CompetitionScope, period))
        {
        }
    }
}
