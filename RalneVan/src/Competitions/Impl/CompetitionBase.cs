/*
 * Holds a competition's id, name, leaderboard id, period timing and stages. The stages are copied
 * and sorted by Number once, at construction. CurrentStage picks the first stage flagged current,
 * and ToString writes everything as JSON.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using RalneVan.Impl;

namespace RalneVan.Competitions.Impl
{
	internal class CompetitionBase
	{
		private readonly List<ICompetitionStage> _stages;

		protected CompetitionBase([NotNull] string id, [NotNull] string displayeName,
		                          [NotNull] string leaderboardId,
		                          [NotNull] IEnumerable<ICompetitionStage> stages,
		                          int period, DateTime periodEndingDate, int periodRemainingTime)
		{
			Id = id;
			DisplayName = displayeName;
			LeaderboardId = leaderboardId;

			Period = period;
			PeriodEndingDate = periodEndingDate;
			PeriodRemainingTime = periodRemainingTime;

			// ToList makes a new list, so later changes to the caller's sequence don't reach
			// _stages; the sort is ascending by Number, e.g. stages numbered 3, 1, 2 become 1, 2,
			// 3.
			_stages = stages.ToList();
			_stages.Sort((x, y) => x.Number - y.Number);
		}

		[NotNull]
		public string Id { get; private set; }

		[NotNull]
		public string DisplayName { get; private set; }

		[NotNull]
		public string LeaderboardId { get; private set; }

		public int Period { get; private set; }
		public DateTime PeriodEndingDate { get; private set; }
		public int PeriodRemainingTime { get; private set; }

		public ICompetitionStage CurrentStage
		{
			// Null when no stage is flagged current; if several are, the lowest-numbered one wins
			// because of the sort.
			get { return _stages.FirstOrDefault(x => x.IsCurrent); }
		}

		[NotNull]
		public IEnumerable<ICompetitionStage> Stages
		{
			get { return _stages; }
		}

		public override string ToString()
		{
			// Stages are written as their ToString strings, and the ending date goes in as a raw
			// DateTime rather than through DateHelper.
			return new JsonBuilder()
				.Dictionary()
				.Value("friendly_id", Id)
				.Value("name", DisplayName)
				.Value("period", Period)
				.Value("current_period_ends_on", PeriodEndingDate)
				.Value("current_period_ends_on_sec", PeriodRemainingTime)
				.Value("leaderboard_id", LeaderboardId)
				.Value("stages", _stages.Select(x => x.ToString()))
				.EndDictionary()
				.ToString();
		}
	}
}
