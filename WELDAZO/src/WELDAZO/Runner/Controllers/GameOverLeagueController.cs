/*
 * Records the player's contest rank and score at the start of each run, so IsUserMovedUp can tell
 * whether the score has risen since. The constructor starts a coroutine that waits for the
 * injected properties, then listens to the start and end run signals. During a run the controller
 * listens for contest rate updates and keeps the first state it sees for each contest, period and
 * stage as the baseline.
 */
namespace WELDAZO.Runner.Controllers
{
	using RalneVan;
	using RalneVan.Competitions;
	using RalneVan.Leaderboards;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;
	using WELDAZO.Runner.Model;
	using WELDAZO.Runner.Signals;
	using WELDAZO.Runner.Views;

	public class GameOverLeagueController
	{
		/// <summary>
		/// Snapshot of the player's standing; id, period and stage name the contest it belongs to.
		/// </summary>
		private class ContestState
		{
			public string id;
			public int period;
			public int? stage;
			public uint rank;
			public uint score;
		}

		#region Variables

		private ContestState _startContestState;
		private bool _inRun;

		#endregion Variables


		#region Constructors

		public GameOverLeagueController()
		{
			// Property injection can only happen after the constructor returns, so subscribing is
			// left to a coroutine.
			RunnerContext.MonoInstance.StartCoroutine(Init());
		}

		#endregion Constructors


		#region Properties

		[Inject]
		public StartRunSignal StartRun { private get; set; }
		[Inject]
		public EndRunSignal EndRun { private get; set; }
		[Inject]
		public ILeaderboardController Leaderboard { private get; set; }

		private IEnumerable<object> InitObjects
		{
			get
			{
				yield return StartRun;
				yield return EndRun;
				yield return Leaderboard;
			}
		}

		private bool InRun
		{
			get { return _inRun; }
			set
			{
				if (_inRun == value)
				{
					return;
				}
				_inRun = value;
				if (value)
				{
					// Takes a snapshot at once in case rates are already there, then subscribes
					// for later updates.
					OnContestRatesReceived(false);
					Leaderboard.PlayerContestRatesReceived += OnContestRatesReceived;
				}
				else
				{
					Leaderboard.PlayerContestRatesReceived -= OnContestRatesReceived;
				}
			}
		}

		public uint StartRunRank { get; private set; }

		public uint StartRunScore { get; private set; }

		#endregion Properties


		#region Public section

		public bool IsUserMovedUp()
		{
			if (_startContestState == null)
			{
				return false;
			}

			ContestState contestState;
			if (!GetCurrContestState(out contestState))
			{
				return false;
			}

			// True only when the current score is above the score captured at run start; an equal
			// score gives false.
			return contestState.score > StartRunScore;
		}


		#endregion Public section


		#region Private methods

		private IEnumerator Init()
		{
			// Checks once per frame until every injected property is set.
			while (InitObjects.Any(o => o == null))
			{
				yield return null;
			}
			StartRun.AddListener(OnStartRun);
			EndRun.AddListener(() => InRun = false);
		}

		private bool GetCurrContestState(out ContestState contestState)
		{
			contestState = null;
			// Fails when the leaderboard, the competition or the rates are missing, when the rates
			// are empty, or when no account is authenticated.
			if (Leaderboard == null || Leaderboard.Competition == null || Leaderboard.PlayerContestRates == null
				|| Leaderboard.PlayerContestRates.Length == 0 || !SdkMain.Accounts.IsAuthenticated)
			{
				return false;
			}

			var playerScore = Leaderboard.PlayerContestRates.FirstOrDefault(s => s.Player != null &&
																				 s.Player.Id == SdkMain.Accounts.MainAccount.User.Id);
			if (playerScore == null)
			{
				return false;
			}

			// Falls back to the first stage flagged as current; the stage stays null when there is
			// none.
			var contestStage = Leaderboard.Competition.CurrentStage ?? Leaderboard.Competition.Stages.FirstOrDefault(s => s.IsCurrent);
			contestState = new ContestState
				{
					id = Leaderboard.Competition.Id,
					period = Leaderboard.Competition.Period,
					stage = contestStage?.Number,
					rank = (uint)playerScore.Rank,
					score = (uint)playerScore.Value
				};

			return true;
		}

		private void OnStartRun()
		{
			// Cleared first so the next rates received become the new baseline.
			_startContestState = null;
			InRun = true;
		}

		private void OnContestRatesReceived(bool stageChanged)
		{
			ContestState contestState;
			if (GetCurrContestState(out contestState))
			{
				// Later updates in the same contest, period and stage leave the baseline alone,
				// while a move from stage 2 to stage 3 replaces it.
				if (_startContestState == null || _startContestState.id != contestState.id ||
					_startContestState.period != contestState.period || _startContestState.stage != contestState.stage)
				{
					_startContestState = contestState;
					StartRunRank = contestState.rank;
					StartRunScore = contestState.score;
				}
			}
		}

		#endregion Private methods
	}
}
