/*
 * Reads a competition summary from a Java object once at construction: id, name, period, the
 * period and stage ending dates, and their remaining times.
 */
using JetBrains.Annotations;
using RalneVan.Competitions;
using RalneVan.Competitions.Impl;
using UnityEngine;

namespace RalneVan.Android.Competitions
{
    public class CompetitionInfo : CompetitionInfoBase, ICompetitionInfo
    {
        public CompetitionInfo([NotNull] AndroidJavaObject obj)
            : base(obj.Call<string>("getId"),
                   obj.Call<string>("getDisplayName"),
                   obj.Call<int>("getPeriod"),
                   AndroidHelper.ConvertDateTime(obj.Call<AndroidJavaObject>("getPeriodEndingDate")),
                   obj.Call<int>("getPeriodRemainingTime"),
                   AndroidHelper.ConvertDateTime(obj.Call<AndroidJavaObject>("getStageEndingDate")),
                   obj.Call<int>("getStageRemainingTime"))
        {
        }

        #region Implementation of ICompetitionInfo

        /// <summary>
        /// The explicit interface members return the base class values that the constructor read.
        /// </summary>
        int ICompetitionInfo.Period { get { return Period; } }

        int ICompetitionInfo.PeriodRemainingTime
        {
            get { return PeriodRemainingTime; }
        }

        #endregion
    }
}
