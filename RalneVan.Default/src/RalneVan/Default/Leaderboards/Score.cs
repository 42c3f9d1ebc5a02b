using System;
using RalneVan.Default.Users;
using RalneVan.Leaderboards;
using RalneVan.Leaderboards.Impl;

namespace RalneVan.Default.Leaderboards
{
    /// <summary>
    /// A score on a local server leaderboard, with the account's user as its player.
    /// </summary>
    internal class Score : ScoreBase, IScore
    {
        public Score(float value, long rank, DateTime date, Guid account)
            : base(value, rank, date, new User(account))
        {
        }
    }
}
