/*
 * Holds summary timing for a competition: its id, name, current period number, and when the
 * current period and stage end, each given both as a date and as a remaining-time count. Values
 * are set once by the protected constructor and exposed read-only. ToString renders them as JSON,
 * with dates formatted by DateHelper.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using RalneVan.Impl;

namespace RalneVan.Competitions.Impl
{
	public class CompetitionInfoBase
	{
		/// <summary>
		/// The NotNull marks are annotations only; this constructor checks none of its arguments.
		/// </summary>
		protected CompetitionInfoBase(
			[NotNull] string id, [NotNull] string displayName,
			int period, DateTime periodEndingDate, int periodRemainingTime,
			DateTime stageEndingDate, int stageRemainingTime)
		{
			Id = id;
			DisplayName = displayName;

			Period = period;
			PeriodEndingDate = periodEndingDate;
			PeriodRemainingTime = periodRemainingTime;

			StageEndingDate = stageEndingDate;
			StageRemainingTime = stageRemainingTime;
		}

		[NotNull]
		public string Id { get; private set; }

		[NotNull]
		public string DisplayName { get; private set; }

		public int Period { get; private set; }
		public DateTime PeriodEndingDate { get; private set; }
		public int PeriodRemainingTime { get; private set; }

		public DateTime StageEndingDate { get; private set; }
		public int StageRemainingTime { get; private set; }

		public override string ToString()
		{
			// Its keys current_period and current_stage_ends_at differ from the period key
			// CompetitionBase writes, so the two JSON shapes are not interchangeable.
			return new JsonBuilder()
				.Dictionary()
				.Value("friendly_id", Id)
				.Value("name", DisplayName)
				.Value("current_period", Period)
				.Value("current_period_ends_on", DateHelper.StringFromDate(PeriodEndingDate))
				.Value("current_period_ends_on_sec", PeriodRemainingTime)
				.Value("current_stage_ends_at", DateHelper.StringFromDate(StageEndingDate))
				.Value("current_stage_ends_at_sec", StageRemainingTime)
				.EndDictionary()
				.ToString();
		}
	}
}
