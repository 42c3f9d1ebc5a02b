/*
 * Builds a competition from a Java object, reading its fields and stages once. Each stage's
 * availability is derived from the stage before it. Score reports go through a leaderboard request
 * for the competition's leaderboard and account, and the explicit interface members expose the
 * base values.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using RalneVan.Accounts;
using RalneVan.Android.Leaderboards;
using RalneVan.Competitions;
using RalneVan.Competitions.Impl;
using RalneVan.Leaderboards;
using RalneVan.Leaderboards.Impl;
using UnityEngine;

namespace RalneVan.Android.Competitions
{
    internal class Competition : CompetitionBase, ICompetition
    {
        private readonly LeaderboardManager _leaderboardManager;

        /// <summary>
        /// Reads the competition and its stages from the Java object once. Without a leaderboard
        /// manager the stages cannot request scores, nor the competition report one.
        /// </summary>
        public Competition([NotNull] AndroidJavaObject obj, LeaderboardManager leaderboardManager = null)
            : base(obj.Call<string>("getId"),
                   obj.Call<string>("getDisplayName"),
                   FetchLeaderboardId(obj),
                   FetchStages(obj, FetchLeaderboardId(obj), leaderboardManager),
                   obj.Call<int>("getPeriod"),
                   AndroidHelper.ConvertDateTime(obj.Call<AndroidJavaObject>("getPeriodEndingDate")),
                   obj.Call<int>("getPeriodRemainingTime"))
        {
            _leaderboardManager = leaderboardManager;
        }

        private static string FetchLeaderboardId(AndroidJavaObject obj)
        {
            return obj.Call<string>("getLeaderboardId");
        }

        private static IEnumerable<ICompetitionStage> FetchStages(AndroidJavaObject        obj,
                                                                  string                   leaderboardId,
                                                                  LeaderboardManager leaderboardManager)
        {
            // A null stage array from Java gives an empty stage list.
            AndroidJavaObject[] stageObjs = obj == null
                                                ? null
                                                : AndroidHelper.ConvertArray(obj.Call<AndroidJavaObject>("getStages"),
                                                                             x => x);

            if (stageObjs == null)
            {
                return new ICompetitionStage[] { };
            }

            // First stage must be available.
            var stages = new CompetitionStage[stageObjs.Length];

            // A stage is available if it is the first one or the stage before it is Completed.
            // Example: with stages S0 Completed, S1 not completed and S2, the flags are true, true
            // and false.
            for (int i = 0; i < stageObjs.Length; i++)
            {
                stages[i] = new CompetitionStage(stageObjs[i],
                                                 leaderboardId,
                                                 i == 0 ||
                                                 stages[i - 1].State == CompetitionStageState.Completed,
                                                 leaderboardManager: leaderboardManager);
            }

            return stages;
        }

        public ITask ReportScore(float score, 
                                 int period = -1,
                                 Guid? accountId = null)
        {
            // A negative period uses the competition's own Period. For example, the default of -1
            // reports to Period, while 2 reports to period 2. The account is resolved from
            // accountId before the request is built.
            var reportTask = new LeaderboardRequestHelper(_leaderboardManager,
                                                    LeaderboardId,
                                                    SdkAndroid.GetAccount(accountId),
                                                    leaderboard => _leaderboardManager.ReportCompetitionScore(
                                                                                                              score,
                                                                                                              leaderboard,
                                                                                                              period < 0 ? Period : period));

            // The task is started before it is returned, so callers only attach to its result.
            reportTask.Start();
            return reportTask;
        }

        #region Implementation of ICompetition

        string ICompetition.Id { get { return Id; } }

        string ICompetition.DisplayName { get { return DisplayName; } }

        string ICompetition.LeaderboardId { get { return LeaderboardId; } }

        int ICompetition.Period { get { return Period; } }

        int ICompetition.PeriodRemainingTime { get { return PeriodRemainingTime; } }

        ICompetitionStage ICompetition.CurrentStage { get { return CurrentStage; } }

        IEnumerable<ICompetitionStage> ICompetition.Stages { get { return Stages; } }

        #endregion
    }
}
