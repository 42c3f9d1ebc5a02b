/*
 * Holds one competition stage as a set of values fixed by the protected constructor; every
 * property has a private setter, so once built a stage changes only through a subclass. ToString
 * renders the same values as a JSON object through JsonBuilder, with one key per property.
 */
using System;
using JetBrains.Annotations;
using RalneVan.Impl;

namespace RalneVan.Competitions.Impl
{
	/// <summary>
	/// One stage (league) of a competition as the server reported it; the stage's scores live in
	/// the competition's leaderboard.
	/// </summary>
	internal class CompetitionStageBase
	{
		/// <summary>
		/// Every argument is stored as given, with no checks, so the ranges and the agreement
		/// between State, IsCurrent and Available are whatever the caller passes.
		/// </summary>
		protected CompetitionStageBase([NotNull] string leaderboardId, int number, CompetitionStageState state,
		                               bool isCurrent, bool available, bool passedToNextStage,
		                               int playerRank, int playerScore, int requiredRank,
		                               DateTime? endingDate, int remainingTime)
		{
			LeaderboardId = leaderboardId;
			Number = number;
			State = state;
			IsCurrent = isCurrent;
			Available = available;
			PassedToNextStage = passedToNextStage;
			PlayerRank = playerRank;
			PlayerScore = playerScore;
			RequiredRank = requiredRank;
			EndingDate = endingDate;
			RemainingTime = remainingTime;
		}

		[NotNull]
		public string LeaderboardId { get; private set; }

		public int Number { get; private set; }
		public CompetitionStageState State { get; private set; }
		public bool IsCurrent { get; private set; }

		/// <summary>
		/// True for the first stage and for a stage whose previous stage is completed.
		/// </summary>
		public bool Available { get; private set; }

		public bool PassedToNextStage { get; private set; }
		public int PlayerRank { get; private set; }
		public int PlayerScore { get; private set; }
		public int RequiredRank { get; private set; }
		public DateTime? EndingDate { get; private set; }
		public int RemainingTime { get; private set; }

		public override string ToString()
		{
			// Each property is written once under a snake_case key; EndingDate goes out as ends_at
			// and RemainingTime as ends_at_sec.
			return new JsonBuilder()
				.Dictionary()
				.Value("number", Number)
				.Value("state", State)
				.Value("current", IsCurrent)
				.Value("available", Available)
				.Value("passed_to_next_stage", PassedToNextStage)
				.Value("player_rank", PlayerRank)
				.Value("player_score", PlayerScore)
				.Value("required_rank", RequiredRank)
				.Value("ends_at", EndingDate)
				.Value("ends_at_sec", RemainingTime)
				.Value("leaderboard_id", LeaderboardId)
				.EndDictionary()
				.ToString();
		}
	}
}
