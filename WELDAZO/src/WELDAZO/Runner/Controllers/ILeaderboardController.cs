/*
 * Declares the leaderboard service. Its events signal when best, contest, friends and leaderboard
 * scores arrive or fail to arrive. Its properties expose the competition, its current and previous
 * stages, the period dates and several score arrays. Its methods refresh or send scores and turn a
 * score into a rating place record with an avatar.
 */
using System;
using RalneVan.Competitions;
using RalneVan.Leaderboards;
using WELDAZO.Generic.Config;
using WELDAZO.Runner.Model;
using UnityEngine;

namespace WELDAZO.Runner.Controllers
{
	/// <summary>
	/// The friends leaderboard and the contest's competition, periods, stages and scores.
	/// </summary>
	public interface ILeaderboardController : IConfigurable
	{
		event Action BestScoreReceived;

		event Action BestScoreReceiveFailed;

		event Action ContestScoreRecieved;

		event Action<bool> PlayerContestRatesReceived;

		event Action FriendsRatesReceived;

		event Action<bool> LeaderboardReceived;

		event Action LastPeriodRankChanged;

		bool NewPeriodStarted { get; }

		DateTime CurrentPeriodStartDate { get; }

		DateTime CurrentStageEndingTime { get; }

		DateTime CurrentPeriodEndingTime { get; }

		ICompetitionStage CurrentStage { get; }

		ICompetitionStage PrevStage { get; }

		ICompetition Competition { get; }

		IScore ContestScore { get; }

		IScore[] FakeRates { get; }

		IScore[] FriendsRates { get; }

		IScore[] PlayerContestTopRates { get; }

		IScore[] PlayerContestRates { get; }

		void Init();

		void RefreshBestScore();

		void RefreshFriendsRates();

		void AddToOverallContestScore(uint score);

		void SendScoreToServer();

		/// <summary>
		/// Only uid is required; url defaults to an empty string and placeholder to null.
		/// </summary>
		Texture2D GetAvatar(string uid, string url = "", Texture2D placeholder = null);

		RatingPlaceRecordInfo ToRatingPlaceRecord(IScore score, bool reachability, Texture2D defaultAvatar = null);

		bool IsContestLeaderbordReceived();

		bool StageGeneratingInProgress();
	}
}
