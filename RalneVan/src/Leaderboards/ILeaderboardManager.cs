/*
 * Fetches leaderboards through a task or returns them directly, finds one by id, and reports a
 * single float score to several leaderboards as one task.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;

namespace RalneVan.Leaderboards {
    public interface ILeaderboardManager {
        [NotNull]
        ITask <IEnumerable<ILeaderboard>> RequestLeaderboards(Guid? accountId = null);

        [NotNull]
        IEnumerable<ILeaderboard> GetLeaderboards();

        ILeaderboard GetLeaderboardById(String id);

        [NotNull]
        ITask ReportScoreToLeaderboards(float score,
            IEnumerable<ILeaderboard> leaderboards,
            Guid? accountId = null);
    }
}
