/*
 * Wraps a Java competition manager behind ICompetitionManager. Each request starts an AsyncTask
 * whose action calls a Java query method with a listener proxy. The proxy finishes the task with
 * either an error or a converted result. Player competitions are cached in a field. After the Java
 * query succeeds, the Java side's current list is read back and wrapped in Competition objects
 * that share the leaderboard manager, so stages can request scores later.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using RalneVan.Competitions;
using RalneVan.Competitions.Impl;
using RalneVan.Leaderboards;
using RalneVan.Leaderboards.Impl;
using RalneVan.Impl;
using UnityEngine;

namespace RalneVan.Android.Competitions
{
    internal class CompetitionManager : ICompetitionManager
    {
        readonly AndroidJavaObject _manager;
        readonly Leaderboards.LeaderboardManager _leaderboardManager;
        /// <summary>
        /// Starts as an empty array, so the cached list is never null before the first successful
        /// query.
        /// </summary>
        ICompetition[] _competitions = new ICompetition[0];

        public CompetitionManager(AndroidJavaObject manager, Leaderboards.LeaderboardManager leaderboardManager)
        {
            // Checked up front because every request is sent through this Java object.
            Assert.Is(manager != null);
            _manager = manager;
            _leaderboardManager = leaderboardManager;
        }

        public ITask<IEnumerable<ICompetition>> RequestPlayerCompetitions(Guid? accountId)
        {
            var task = new AsyncTask<IEnumerable<ICompetition>>
            {
                LogErrorMessage = "Player competitions request failed",
                Action = t =>
                {
                    // The listener carries no data. On success the list is pulled from the Java
                    // manager by a separate call, so the cache is refreshed before the task
                    // completes.
                    _manager.Call("queryPlayerCompetitions", accountId.ConvertUid(), new AsyncTaskListenerProxy(() =>
                    {
                        t.FinishSuccessfully(UpdatePlayerCompetitionsList());
                    }, error =>
                    {
                        t.Finish(false, error);
                    }));
                }
            };

            task.Start();

            return task;
        }

        #region GetCompetition

        public ITask<ICompetition> RequestCompetition(string id, int period = -1, Guid? accountId = null)
        {
            var task = new AsyncTask<ICompetition>
            {
                LogErrorMessage = "Player competition '" + id + "' request failed",
                Action = t =>
                {
                    // The proxy converts the returned Java object into a Competition bound to the
                    // same leaderboard manager as the cached competitions.
                    _manager.Call("queryCompetition", id, period, accountId.ConvertUid(), new AsyncTaskListenerProxy<ICompetition>(t, obj => new Competition(obj, _leaderboardManager)));
                }
            };

            task.Start();

            return task;
        }

        #endregion

        public ITask<ICompetitionInfo> RequestComptetitionInfo(string id, Guid? accountId = null)
        {
            var task = new AsyncTask<ICompetitionInfo>
            {
                LogErrorMessage = "Competition '" + id + "' info request failed",
                Action = t =>
                {
                    _manager.Call("queryCompetitionInfo", id, accountId.ConvertUid(), new AsyncTaskListenerProxy<ICompetitionInfo>(t, obj => new CompetitionInfo(obj)));
                }
            };

            task.Start();

            return task;
        }
			
        public IEnumerable<ICompetition> UpdatePlayerCompetitionsList()
        {
            AndroidJavaObject jo = _manager.Call<AndroidJavaObject>("getPlayerCompetitions");
            // Converts the Java array into Java object handles, wraps each one as a Competition
            // and replaces the whole cache in one assignment rather than merging with earlier
            // results.
            _competitions = AndroidJNIHelper.ConvertFromJNIArray<AndroidJavaObject[]>(jo.GetRawObject()).Select(x => new Competition(x, _leaderboardManager)).Cast<ICompetition>().ToArray();
            jo.Dispose();
            return _competitions;
        }
    }
}
