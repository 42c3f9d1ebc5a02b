/*
 * Declares competitions made of numbered stages, each with a lifecycle state, the player's rank
 * and score, and leaderboard score queries, plus a manager that fetches competitions by id or for
 * a player.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using RalneVan;

namespace RalneVan.Competitions
{
	public enum CompetitionStageState
	{
		None = 0,
		
		Preparing = 1,
		Active = 2,
		Finalizing = 3,
		
		Won = 4,
		Lost = 5,

		// The names the game and the Android part use for the states above.
		Generating = Preparing,
		Completed = Won,
		Finished = Won,
		Closed = Won
	}
	
	public interface ICompetition
	{
		[NotNull]	string		Id				{ get; }
		[NotNull]	string		DisplayName		{ get; }
		[NotNull]	string		LeaderboardId	{ get; }
					/// <summary>
					/// The period argument defaults to -1 in ReportScore and in the request
					/// methods, where it is passed through unchanged.
					/// </summary>
					int			Period			{ get; }
		
					int			PeriodRemainingTime { get; }
		
		ICompetitionStage	CurrentStage	{	get	;	}
		
		[NotNull] IEnumerable<ICompetitionStage> Stages { get; }
		
		ITask ReportScore(float score, int period = -1, Guid? accountId = null);
	}
	
	public interface ICompetitionManager
	{
		[NotNull] ITask<IEnumerable<ICompetition>> RequestPlayerCompetitions(Guid? accountId = null);
		[NotNull] ITask<ICompetition> RequestCompetition(string id, int period = -1, Guid? accountId = null);
		[NotNull] ITask<ICompetitionInfo> RequestComptetitionInfo(string id, Guid? accountId = null);
	}
	
	public interface ICompetitionStage
	{
		int Number { get; }
		
		CompetitionStageState State { get; }
		bool IsCurrent { get; }
		
		bool PassedToNextStage { get; }
		
		int PlayerRank { get; }
		int PlayerScore { get; }
		int RequiredRank { get; }
		
		DateTime? EndingDate { get; }
		
		int RemainingTime { get; }
		
		ITask<Leaderboards.IScore> RequestPlayerScore(int period = -1, Guid? accountId = null);
		ITask<IEnumerable<Leaderboards.IScore>> RequestScores(int period = -1, Guid? accountId = null);
	}
}
