/*
 * Represents one stage of a competition, built from a Java stage object. All its values are read
 * once in the constructor and stored in the base class, so later property reads make no Java
 * calls. Score requests go through a LeaderboardRequestHelper, which resolves the stage's
 * leaderboard by id and then asks it for scores limited to this stage's number. The explicit
 * ICompetitionStage members only forward to the stored base class values.
 */
using System;
using System.Collections.Generic;
using RalneVan.Competitions;
using RalneVan.Competitions.Impl;
using RalneVan.Leaderboards;
using RalneVan.Leaderboards.Impl;
using UnityEngine;

namespace RalneVan.Android.Competitions
{
    internal class CompetitionStage : CompetitionStageBase, ICompetitionStage
    {
        /// <summary>
        /// Kept so score requests can look up the leaderboard this stage belongs to by its id.
        /// </summary>
        readonly Leaderboards.LeaderboardManager _leaderboardManager;

        /// <summary>
        /// Reads the stage from the Java object once; whether it is available comes from the
        /// stages before it.
        /// </summary>
        public CompetitionStage(AndroidJavaObject obj, string leaderboardId, bool available,
                                Leaderboards.LeaderboardManager leaderboardManager)
            : base(leaderboardId,
                   obj.Call<int>("getNumber"),
                   obj.Call<AndroidJavaObject>("getState").FromAndroidEnum<CompetitionStageState>(),
                   obj.Call<bool>("isCurrent"),
                   available,
                   obj.Call<bool>("isPassedToNextStage"),
                   obj.Call<int>("getPlayerRank"),
                   obj.Call<int>("getPlayerScore"),
                   obj.Call<int>("getRequiredRank"),
                   obj.Call<bool>("hasEndingDate") ? (DateTime?) AndroidHelper.ConvertDateTime(obj.Call<AndroidJavaObject>("getEndingDate")) : null,
                   obj.Call<int>("getRemainingTime"))
        {
            _leaderboardManager = leaderboardManager;
        }

        public ITask<IScore> RequestPlayerScore(int period = -1, Guid? accountId = null)
        {
            // The helper hands over the resolved leaderboard as its interface type. It is cast to
            // the Android Leaderboard to reach the competition-specific request, and the stage
            // Number selects whose best player score is fetched.
            var helper = new LeaderboardRequestHelper<IScore>(_leaderboardManager, LeaderboardId, accountId.GetAccount(), leaderboard => ((Leaderboards.Leaderboard)leaderboard).RequestBestPlayerCompetitionScore(Number, period));
            // Starting the helper begins the lookup at once, and the returned helper is the task
            // callers wait on.
            helper.Start();
            return helper;
        }

        public ITask<IEnumerable<IScore>> RequestScores(int period = -1, Guid? accountId = null)
        {
            // Uses the same lookup as the player score request but fetches the stage's score list.
            // The two fixed -1 values sit between the stage number and the caller's period, which
            // is forwarded as given.
            var helper = new LeaderboardRequestHelper<IEnumerable<IScore>>(_leaderboardManager, LeaderboardId, accountId.GetAccount(), leaderboard => ((Leaderboards.Leaderboard)leaderboard).RequestCompetitionScores(Number, -1, -1, period));
            helper.Start();
            return helper;
        }

        #region ICompetitionStage implementation

        /// <summary>
        /// Each explicit getter returns the value captured at construction. The interface members
        /// are kept separate from the base class members.
        /// </summary>
        int ICompetitionStage.Number
        {
            get
            {
                return Number;
            }
        }

        CompetitionStageState ICompetitionStage.State
        {
            get
            {
                return State;
            }
        }

        bool ICompetitionStage.IsCurrent
        {
            get
            {
                return IsCurrent;
            }
        }

        bool ICompetitionStage.PassedToNextStage
        {
            get
            {
                return PassedToNextStage;
            }
        }

        int ICompetitionStage.PlayerRank
        {
            get
            {
                return PlayerRank;
            }
        }

        int ICompetitionStage.PlayerScore
        {
            get
            {
                return PlayerScore;
            }
        }

        int ICompetitionStage.RequiredRank
        {
            get
            {
                return RequiredRank;
            }
        }

        DateTime? ICompetitionStage.EndingDate
        {
            get
            {
                return EndingDate;
            }
        }

        int ICompetitionStage.RemainingTime
        {
            get
            {
                return RemainingTime;
            }
        }

        #endregion
    }
}
