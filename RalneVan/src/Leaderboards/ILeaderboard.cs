/*
 * A leaderboard with an identifier, a time scope and a period end, which requests a best score or
 * ranked scores as tasks.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;

namespace RalneVan.Leaderboards {
    public interface ILeaderboard {
        string Identifier { get; }

        TimeScope Scope { get; }
        
        DateTime CurrentPeriodEnd { get; }
        
        /// <summary>
        /// Numeric parameters default to -1 and the account id to null.
        /// </summary>
        [NotNull]
        ITask<IScore> RequestBestPlayerScore(int period = -1, Guid? accountId = null);

        // indexexing is human-friendly, starts from 1
        [NotNull]
        ITask<IEnumerable<IScore>> RequestScores(long rankFrom = -1, long rankTo = -1, int period = -1, long player_window = -1, Guid? accountId = null);
    }
}
