/*
 * Keeps the local best score, the friends leaderboard and the player's contest standing in step
 * with a remote leaderboard and competition service reached through SdkMain. Init subscribes to
 * signals and, once the SDK has initialized, requests the leaderboards and starts
 * ContestLeaderboardUpdate. That coroutine runs a state machine over ContestStateType: it fetches
 * the competition, the leaderboards, the previous period's league results, the player's contest
 * score and the contest rates, then waits for the next refresh time. Async callbacks move the
 * machine on by assigning ContestState, and each request state yields frame by frame until that
 * happens. Results go out through events and properties, and values in Inventory, GameState and
 * ContestController are overwritten from the server or uploaded to it, depending on which account
 * owns them.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using WELDAZO.Generic.Config;
using WELDAZO.Generic.Extensions;
using WELDAZO.Generic.Routines;
using WELDAZO.Runner;
using WELDAZO.Runner.Controllers;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Model.Config;
using WELDAZO.Runner.Model.Contests;
using WELDAZO.Runner.Signals;
using WELDAZO.Runner.Stats;
using WELDAZO.Runner.Utility;
using UnityEngine;
using RalneVan;
using RalneVan.Leaderboards;
using RalneVan.Users;
using RalneVan.Competitions;
using System;
using strange.extensions.signal.api;

namespace WELDAZO.Runner.Controllers
{
    /// <summary>
    /// Dependencies arrive through the [Inject] properties, so Init must run after injection;
    /// Configure fills FakeRates, which stays null until it is called.
    /// </summary>
    public class LeaderboardController : ILeaderboardController
    {
        public LeaderboardController()
        {
        }

        private const int RateScreenRowCount = 15;

        /// <summary>
        /// Rank threshold for RefreshContestRates: a player ranked above 100 gets the windowed
        /// request handled by OnRequestContestRatesWindowFinished, while rank 100 or better gets
        /// the full list.
        /// </summary>
        private const int MaxContrestRates = 100;

        /// <summary>
        /// Passed to the windowed contest rates request both on its own (25) and as 25 + 12 = 37.
        /// </summary>
        private const int TopContrestRatesCount = 25;

        /// <summary>
        /// Matched against ILeaderboard.Identifier to find the friends leaderboard in every
        /// leaderboard list the SDK returns.
        /// </summary>
        private const string FriendsLeaderboardId = "friends";

        /// <summary>
        /// Matched against ILeaderboard.Identifier to find the overall contest leaderboard that
        /// AddToOverallContestScore reports to.
        /// </summary>
        private const string ContestOverallLeaderboardId = "ContestOverall";

        /// <summary>
        /// PlayerPrefs key under which the FriendsRates setter stores the friends list as JSON;
        /// Init reads it back so FriendsRates has the last known list before any network reply.
        /// </summary>
        private const string FriendsLeaderboardKey = "FirendsLeaderboard";

		private const byte _repostScoreMaxCount = 5;

        /// <summary>
        /// States of the contest coroutine. A *Request state issues one call and yields until its
        /// callback sets another state, and a *Complete state acts on the result. Wait polls the
        /// stage and rate timers. None has no case in the switch, so the coroutine idles in it
        /// until StartContest sets CompetitionRequest.
        /// </summary>
        private enum ContestStateType
        {
            None,
            CompetitionRequest,
            CompetitionRequestComplete,
            LeaderboardsRequest,
            LeaderboardsRequestComplete,
            ContestScoreRequest,
            ContestScoreRequestComplete,
            ContestRatesRequest,
            ContestRatesRequestComplete,
            SendContestItems,
            SendContestItemsComplete,
            PrevPeriodFinalLeagueRequest,
            /// <summary>
            /// Delay state: its case waits 10 seconds and then re-enters
            /// PrevPeriodFinalLeagueRequest.
            /// </summary>
            PrevPeriodLastLeagueRequestRepeat,
            Wait
        }

        private const string CompetitionPeriodKey = "CompetitionPeriod";
        /// <summary>
        /// Period held by ContestController just before a newer period was detected; it feeds the
        /// contest end stats and the day count, and stays -1 until such a change is seen.
        /// </summary>
        private int _lastCompetitionPeriod = -1;
        /// <summary>
        /// Set in CheckScoreOwner, true only when Inventory.CloversOwner equals the current user
        /// id; ContestScoreRequestComplete uses it to decide whether local clovers above the server
        /// value are uploaded or thrown away.
        /// </summary>
        private bool _saveLocalContestPoints;
        /// <summary>
        /// Raised when a competition first arrives or the period or stage changes. It forces a
        /// contest rates request, is passed to LeaderboardReceived and PlayerContestRatesReceived
        /// listeners, blocks the resume restart in OnPauseOrFocusSignal and is cleared in
        /// ContestRatesRequestComplete.
        /// </summary>
        private bool _stageChanged;
        /// <summary>
        /// True only between detecting a move from a known earlier period and sending the stats in
        /// LeaderboardsRequestComplete.
        /// </summary>
        private bool _newPeriodStarted;
        /// <summary>
        /// Set by CheckScoreOwner when the saved score belongs to another account, so the next
        /// best-score reply replaces Inventory.Score even when it is lower.
        /// </summary>
        private bool _overrideLocalScore;

        /// <summary>
        /// Seconds to wait before asking again when the competition reports a current stage that is
        /// not Active.
        /// </summary>
        private const int StageGenerateTimeout = 15;
        /// <summary>
        /// True while waiting for a stage that was not yet Active; the next
        /// CompetitionRequestComplete treats its end as a stage change and clears it.
        /// </summary>
        private bool _newStageGenerating;

        /// <summary>
        /// Pending league start or end stat; ContestScoreRequestComplete sends and clears it.
        /// </summary>
        private bool _sendLeagueStats;
        /// <summary>
        /// True when ContestController had no stored period (-1), so this is the first competition
        /// this device has handled.
        /// </summary>
        private bool _firstCompetition;
        /// <summary>
        /// Whole days between CurrentPeriodStartDate and the moment the period was handled; the
        /// base that the contest end day count and the league stats build on.
        /// </summary>
        private int _leagueDayStart;

        private LeaderboardController.ContestStateType _contestState;

        public event Action BestScoreReceived;

        public event Action BestScoreReceiveFailed;

        public event Action ContestScoreRecieved;

        /// <summary>
        /// The argument is the current _stageChanged value, so listeners can tell a list for a new
        /// stage from a periodic refresh.
        /// </summary>
        public event Action<bool> PlayerContestRatesReceived;

        public event Action TopRatesReceived;

        public event Action FriendsRatesReceived;

        public event Action<bool> LeaderboardReceived;

        public event Action LastPeriodRankChanged;

        /// <summary>
        /// Fires only when IsOnFriendRatesRefresh actually changes value, and passes this
        /// controller as the sender.
        /// </summary>
        public event Action<ILeaderboardController> IsOnFriendRetesRefreshChanged;

        /// <summary>
        /// The injected properties have private getters, so only the container assigns them; they
        /// are null until injection, which is why Init does nothing useful before it.
        /// </summary>
        [Inject]
        public ContestController ContestController { private get; set; }

        [Inject]
        public IRunnerFacebookHelper FacebookHelper { private get; set; }

        [Inject]
		public IInventory Inventory { private get; set; }

        [Inject]
        public StatsSender StatsSender { private get; set; }

        [Inject]
        public IGameState GameState { private get; set; }

		[Inject]
		public AppPauseOrFocusChangedSignal PauseOrFocusSignal { private get; set; }

		[Inject]
		public SaveDataSignal SaveDataSignal { private get; set; }

        [Inject]
        public MainMenuUpdateSignal MainMenuUpdateSignal { get; set; }

        [Inject]
        public LeaguesChangeSignal LeaguesChangeSignal { private get; set; }

        [Inject]
        public BratetorAccountChangedSignal BratetorAccountChangedSignal { private get; set; }

        [Inject]
        public TutorialFinished TutorialFinished { private get; set; }

        [Inject]
        public ContestMedalsRegistry ContestMedalsRegistry { private get; set; }

        [Inject]
        public LanguageSwitchedSignal LanguageSwitchedSignal { private get; set; }

        public bool NewPeriodStarted
        {
            get
            {
                return _newPeriodStarted;
            }
        }

        /// <summary>
        /// Written by the coroutine and by every request callback; the coroutine's yield loops
        /// compare against it to see when a callback has answered.
        /// </summary>
        private LeaderboardController.ContestStateType ContestState
        {
            get
            {
                return _contestState;
            }
            set
            {
                _contestState = value;
            }
        }

        /// <summary>
        /// Derived in LeaderboardsRequestComplete by stepping back one scope length from the
        /// contest leaderboard's CurrentPeriodEnd.
        /// </summary>
        public DateTime CurrentPeriodStartDate { get; private set; }

        /// <summary>
        /// UTC time compared against DateTime.UtcNow in the Wait state; once passed, the
        /// competition is requested again.
        /// </summary>
        public DateTime CurrentStageEndingTime { get; private set; }

        /// <summary>
        /// UTC time from the competition's remaining seconds; when it has passed during play, Wait
        /// also dispatches the finalizing info signal.
        /// </summary>
        public DateTime CurrentPeriodEndingTime { get; private set; }

        public ICompetitionStage CurrentStage
        {
            get
            {
                return _currentStage;
            }
        }

        public ICompetitionStage PrevStage
        {
            get
            {
                return _prevStage;
            }
        }

        public ICompetition Competition { get; private set; }

        private ICompetitionStage _prevStage;

        private ICompetitionStage _currentStage;

        private ILeaderboard _friendsLeaderboard;

        private ILeaderboard _contestLeaderboard;

        private ILeaderboard _overallContestLeaderboard;

        /// <summary>
        /// Left at default(DateTime) until the first successful rates reply, so the first Wait pass
        /// after the score step asks for rates at once.
        /// </summary>
        private DateTime _nextContestRatesUpdateTime;

        /// <summary>
        /// The player's current contest entry. The score request only replaces it with non-null
        /// results, but a full rates reply sets it to null when the player is absent from the list.
        /// </summary>
        public IScore ContestScore { get; private set; }

        /// <summary>
        /// Built from the config table and sorted by descending Value; empty when no table was
        /// supplied.
        /// </summary>
        private IScore[] _fakeRates;
        public IScore[] FakeRates
        {
            get { return _fakeRates; }
        }

        /// <summary>
        /// Every assignment first notifies FriendsRatesReceived and then writes the list to
        /// PlayerPrefs, so listeners run before the cache is updated.
        /// </summary>
        public IScore[] FriendsRates
        {
            get
            {
                return this._friendsRates;
            }
            set
            {
                this._friendsRates = value;
                ActionExtensions.Dispatch(this.FriendsRatesReceived);
                PlayerPrefs.SetString(FriendsLeaderboardKey, JsonLeaderboardSerializer.SerializeEntries(value));
            }
        }

        /// <summary>
        /// Kept in PlayerPrefs rather than a field so an unfinished previous-period lookup resumes
        /// after a restart; set when a new period is detected and cleared in
        /// CommitPrevPeriodResults.
        /// </summary>
        private bool RequestPrevPeriod
        {
            get
            {
                return PlayerPrefs.GetInt("RequestPrevPeriodIncomplete", 0) != 0;
            }
            set
            {
                PlayerPrefs.SetInt("RequestPrevPeriodIncomplete", value ? 1 : 0);
            }
        }

        public IScore[] TopRates
        {
            get { return this._topRates; }
            set
            {
                this._topRates = value;
                ActionExtensions.Dispatch(TopRatesReceived);
            }
        }

        /// <summary>
        /// Holds the entries that come before the first rank gap in a windowed reply; set to null
        /// after a full rates reply.
        /// </summary>
        public IScore[] PlayerContestTopRates { get; set; }

        /// <summary>
        /// Also assigned locally by SendContestItemsToServer with predicted ranks, and every
        /// assignment fires PlayerContestRatesReceived.
        /// </summary>
        public IScore[] PlayerContestRates
        {
            get { return this._playerContestRates; }
            set
            {
                this._playerContestRates = value;
                ActionExtensions.Dispatch(this.PlayerContestRatesReceived, _stageChanged);
            }
        }

        public bool IsOnFriendRatesRefresh
        {
            get
            {
                return _isOnFriendRatesRefresh;
            }
            private set
            {
                if (this._isOnFriendRatesRefresh != value)
                {
                    this._isOnFriendRatesRefresh = value;
                    ActionExtensions.Dispatch(this.IsOnFriendRetesRefreshChanged, this);
                }
            }
        }

        private IScore[] _friendsRates;
        /// <summary>
        /// Makes the friend count stat go out only once per controller instance.
        /// </summary>
        private bool _friendCountSent;

        /// <summary>
        /// Non-null while a friends best-score request is in flight, which blocks a second request;
        /// it is cleared only on success, so a failed request that is retried keeps blocking.
        /// </summary>
        private ITask<IScore> _requestBestScoreTask;

        /// <summary>
        /// In-flight guard for the friends list request; OnRequestFriendsRatesFinished clears it on
        /// every reply, success or failure.
        /// </summary>
        private ITask<IEnumerable<IScore>> _requestFriendsRatesTask;

        private FakeFootballPlayersConfigTable _fakeRatesTable;

        /// <summary>
        /// Takes the first FakeFootballPlayersConfigTable among the given tables; when there is
        /// none, the fake list is rebuilt empty.
        /// </summary>
        public void Configure(params IConfigTable[] configTables)
        {
            _fakeRatesTable = configTables.OfType<FakeFootballPlayersConfigTable>().FirstOrDefault();
            UpdateFakeRates();
        }

        /// <summary>
        /// Names are localized when the fake rows are built, so a language change rebuilds them.
        /// </summary>
        void OnLanguageSwitch(IBaseSignal baseSignal, object[] objects)
        {
            UpdateFakeRates();
        }

        /// <summary>
        /// Reads column 0 as a localization key for the name, column 1 as the avatar path and
        /// column 2 as the score. The uid uses the raw key, so it does not change with the
        /// language: a row with key "p1" and score 500 becomes uid "FAKE_p1" with Value 500.
        /// </summary>
        private void UpdateFakeRates()
        {
            var fakeRates = new System.Collections.Generic.List<IScore>();

            if (_fakeRatesTable != null)
            {
                for (int i = 0; i < _fakeRatesTable.RowsCount; ++i)
                {
                    var name = _fakeRatesTable.GetString(i, 0);
                    var photoUrl = _fakeRatesTable.GetString(i, 1);
                    var score = _fakeRatesTable.GetInt(i, 2);

                    var id = "FAKE_" + name;

                    fakeRates.Add(new RatingPlaceRecordInfo() { PlayerName = Localization.Get(name), PlayerUid = id, Value = score, AvatarURL = photoUrl });
                }
            }

            // OrderByDescending is a stable sort, so rows with equal scores keep their table
            // order.
            _fakeRates = fakeRates.OrderByDescending(score => score.Value).ToArray();
        }

        private IScore[] _playerContestRates;

        private IScore[] _topRates;

        private bool _isOnFriendRatesRefresh;

        /// <summary>
        /// Returns at once outside play mode. Leaderboards the SDK already holds and the cached
        /// friends list are read straight away; every network request waits until
        /// SdkMain.InitializationTask succeeds.
        /// </summary>
        public void Init()
        {
			if (!Application.isPlaying)
			{
				return;
			}

			LanguageSwitchedSignal.AddListener(OnLanguageSwitch);
			PauseOrFocusSignal.AddListener(OnPauseOrFocusSignal);
            this.Inventory.ContestItemsChanged += this.SendContestItemsToServer;

			FacebookHelper.LoggedIn += OnUserLoggedIn;

            // Uses whatever leaderboards the SDK holds before any request, so _friendsLeaderboard
            // may still be null here; OnRequestLeaderboardsFinished sets it again later.
            List<ILeaderboard> leaderboards = SdkMain.Leaderboards.GetLeaderboards().ToList();
            _friendsLeaderboard = leaderboards.FirstOrDefault(l => l.Identifier == FriendsLeaderboardId);

            // Restores the cached list so friends rates can be shown before the first network
            // reply.
            _friendsRates = JsonLeaderboardSerializer.DeserializeEntries(PlayerPrefs.GetString(FriendsLeaderboardKey, null)).ToArray();

            _contestState = ContestStateType.None;

            SdkMain.InitializationTask.NotifyWhenSuccess
				(
	               (t) =>
	               {
		              // OnRequestLeaderboardsFinished is registered first and CheckScoreOwner
		              // second, so the friends leaderboard is resolved before the ownership check
		              // uploads or refetches the score.
		              SdkMain.Leaderboards.RequestLeaderboards().RetryIfFailed().NotifyWhenFinished(OnRequestLeaderboardsFinished)
			              .NotifyWhenFinished(x => CheckScoreOwner());
			              // The coroutine lives on RunnerContext.MonoInstance and starts in None;
			              // it does nothing until StartContest switches it to CompetitionRequest.
			              RunnerContext.MonoInstance.StartCoroutine(ContestLeaderboardUpdate());
			              StartContestIfTutorialFinished();

			              // When the account changes, score ownership is checked again and the
			              // contest restarts, which drops the current Competition and stages.
			              BratetorAccountChangedSignal.AddListener(()=>
			              {
				              CheckScoreOwner();
				              StartContestIfTutorialFinished();
			              });

	                }
				);
        }

        /// <summary>
        /// Runs only for an authenticated account. The friends best score goes through
        /// OnRequestBestScoreFinished behind the in-flight guard; the overall contest best score
        /// has no guard and is written straight to GameState.OverallContestPoints, cast to uint.
        /// </summary>
        public void RefreshBestScore()
        {

            if (SdkMain.Accounts.IsAuthenticated)
            {
                if (_friendsLeaderboard != null && _requestBestScoreTask == null)
                {
                    _requestBestScoreTask = _friendsLeaderboard.RequestBestPlayerScore().NotifyWhenFinished(OnRequestBestScoreFinished);
                }
                if (_overallContestLeaderboard != null)
                {
                    _overallContestLeaderboard.RequestBestPlayerScore().RetryIfFailed().NotifyWhenFinished(delegate(ITask<IScore> task)
                    {
                        if (task.Result != null)
                        {
                            GameState.OverallContestPoints = (uint)task.Result.Value;
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Reports the added amount itself, not the new total, and adds the same amount to the
        /// local total without waiting for the report; does nothing while the overall leaderboard
        /// is unknown.
        /// </summary>
        public void AddToOverallContestScore(uint score)
        {
            if (_overallContestLeaderboard != null)
            {
                SdkMain.Leaderboards.ReportScoreToLeaderboards(score, new ILeaderboard[] { _overallContestLeaderboard });
                GameState.OverallContestPoints += score;
            }
        }

        /// <summary>
        /// Prefers the current stage's player score and falls back to the contest leaderboard's
        /// best score; both replies go to OnRequestContestScoreFinished. With neither available it
        /// issues no request.
        /// </summary>
        public void RefreshContestScore()
        {
            if (_currentStage != null)
            {
                _currentStage.RequestPlayerScore().RetryIfFailed().NotifyWhenFinished(OnRequestContestScoreFinished);
            }
            else if (_contestLeaderboard != null)
            {
                _contestLeaderboard.RequestBestPlayerScore().RetryIfFailed().NotifyWhenFinished(OnRequestContestScoreFinished);
            }
        }

        /// <summary>
        /// After a successful upload the server best score is read back, so local and server values
        /// line up.
        /// </summary>
        private void OnReportScoreFinished(ITask task)
        {
            if (task.Success)
            {
                RefreshBestScore();
            }
        }

        /// <summary>
        /// A missing server score counts as 0. With a local 1200: a server 900 is ignored and a
        /// server 1500 replaces it, sets the owner, saves and refreshes the menu. With the override
        /// flag set, the server value always wins, so no server entry resets the local score to 0.
        /// On failure the guard field stays set while the task retries.
        /// </summary>
        private void OnRequestBestScoreFinished(ITask<IScore> task)
        {
            if (task.Success)
            {
                _requestBestScoreTask = null;

                int foundScore = task.Result != null ? (int)task.Result.Value : 0;
                if (Inventory.Score < foundScore || _overrideLocalScore)
                {
                    _overrideLocalScore = false;
                    Inventory.Score = GameState.HighScore = foundScore;
					Inventory.ScoreOwner = SdkMain.Accounts.MainAccount.User.Id;
					SaveDataSignal.Dispatch();
                    MainMenuUpdateSignal.Dispatch();
                }
                ActionExtensions.Dispatch(this.BestScoreReceived);
            }
            else
            {
                ActionExtensions.Dispatch(this.BestScoreReceiveFailed);
                task.Retry(30);
            }
        }

        /// <summary>
        /// Sets IsOnFriendRatesRefresh before the request; only a successful reply clears it again.
        /// </summary>
        public void RefreshFriendsRates()
        {
            if (_friendsLeaderboard != null && _requestFriendsRatesTask == null)
            {
                this.IsOnFriendRatesRefresh = true;
                _requestFriendsRatesTask = _friendsLeaderboard.RequestScores().NotifyWhenFinished(OnRequestFriendsRatesFinished);
            }
        }

        /// <summary>
        /// Needs a Competition. A current stage is asked for the period's scores. Otherwise it
        /// needs both the contest leaderboard and a known ContestScore: a player at rank 250 gets
        /// the windowed request, and a player at rank 40 gets the full list.
        /// </summary>
        public void RefreshContestRates()
        {
            if (this.Competition != null)
            {
                if (_currentStage != null)
                {
                    this._currentStage.RequestScores(this.Competition.Period).RetryIfFailed().NotifyWhenFinished(OnRequestContestRatesFinished);
                }
                else if (this._contestLeaderboard != null && this.ContestScore != null)
                {
                    if (this.ContestScore.Rank > (long)MaxContrestRates)
                    {
                        this._contestLeaderboard.RequestScores(0L, (long)TopContrestRatesCount, this.Competition.Period, (long)(TopContrestRatesCount + 12)).RetryIfFailed().NotifyWhenFinished(OnRequestContestRatesWindowFinished);
                    }
                    else
                    {
                        this._contestLeaderboard.RequestScores(period: this.Competition.Period).RetryIfFailed().NotifyWhenFinished(OnRequestContestRatesFinished);
                    }
                }
            }
        }

        public void RefreshTopRates()
        {
            long offset = 0L;
            long length = offset + RateScreenRowCount;
        }

        /// <summary>
        /// Tries the URL as a Resources path first, which lets bundled avatars such as the fake
        /// rows' paths load locally, and falls back to the SDK's user avatar with the given
        /// placeholder.
        /// </summary>
        public Texture2D GetAvatar(string uid, string url = "", Texture2D placeholder = null)
        {
            var avatarFile = Resources.Load<Texture2D>(url);
            return avatarFile ?? SdkMain.Users.GetUserAvatar(uid, placeholder);
        }

        /// <summary>
        /// The friend count stat excludes the player's own entry: 6 entries including the player
        /// send 5. Later successful replies only update FriendsRates and clear the refresh flag.
        /// </summary>
        private void OnRequestFriendsRatesFinished(ITask<IEnumerable<IScore>> task)
        {
            _requestFriendsRatesTask = null;

            if (task.Success)
            {
                this.FriendsRates = task.Result.ToArray();

                if (_friendCountSent)
                {
                    this.IsOnFriendRatesRefresh = false;
                    return;
                }

                _friendCountSent = true;

                int count = this._friendsRates.Length;
                if (this._friendsRates.Any((IScore score) => score.Player.Id == SdkMain.Accounts.MainAccount.User.Id))
                {
                    count--;
                }
                StatsSender.OnBratetorFriendsUpdate(count);
                this.IsOnFriendRatesRefresh = false;
            }
            else
            {
                // On failure IsOnFriendRatesRefresh stays true while the task retries.
                task.Retry(30);
            }
        }

        /// <summary>
        /// Shared by Init and the coroutine's LeaderboardsRequest state. The contest leaderboard is
        /// resolved, and the state advanced, only while a Competition is known; every success also
        /// refreshes the best scores.
        /// </summary>
        private void OnRequestLeaderboardsFinished(ITask<IEnumerable<ILeaderboard>> task)
        {
            if (task.Success)
            {
                this._friendsLeaderboard = task.Result.FirstOrDefault((ILeaderboard l) => l.Identifier == FriendsLeaderboardId);
                this._overallContestLeaderboard = task.Result.FirstOrDefault((ILeaderboard l) => l.Identifier == ContestOverallLeaderboardId);
                if (this.Competition != null)
                {
                    // Can be null when the competition's LeaderboardId matches no returned
                    // leaderboard; LeaderboardsRequestComplete then asks for the leaderboards
                    // again.
                    this._contestLeaderboard = task.Result.FirstOrDefault((ILeaderboard l) => l.Identifier == this.Competition.LeaderboardId);
                    this.ContestState = ContestStateType.LeaderboardsRequestComplete;
                }

                this.RefreshBestScore();
            }
            else
            {
                task.Retry(30);
            }
        }

        private void OnUserLoggedIn()
        {

        }

        /// <summary>
        /// Reports Inventory.Score to the friends leaderboard only; OnReportScoreFinished re-reads
        /// the best score on success.
        /// </summary>
        public void SendScoreToServer()
        {
            if (!SdkMain.Accounts.IsAuthenticated)
            {
                return;
            }

            if (_friendsLeaderboard != null)
            {
                SdkMain.Leaderboards.ReportScoreToLeaderboards(this.Inventory.Score, new ILeaderboard[] { _friendsLeaderboard }).NotifyWhenFinished(OnReportScoreFinished);
            }
        }

        /// <summary>
        /// Called on Inventory.ContestItemsChanged and from the SendContestItems state. Clovers for
        /// the nearest contest and current period are reported through Competition.
        /// _triedToPostContestScore blocks further posts until one succeeds. Nothing is posted, and
        /// the flag stays clear, while the contest leaderboard is unknown.
        /// </summary>
        public void SendContestItemsToServer()
        {
            if (_triedToPostContestScore || this.Competition == null)
            {
                return;
            }
            string contestId = this.ContestController.NearestContest != null ? this.ContestController.NearestContest.ID : string.Empty;
            int clovers = Inventory.GetClovers(contestId, this.Competition.Period);
            if (_contestLeaderboard != null)
            {
                _triedToPostContestScore = true;
                Competition.ReportScore(clovers, Competition.Period).RetryIfFailed().NotifyWhenFinished(OnReportContestItemsFinished);
                // Predicts the player's place locally: the player's entry goes before the first
                // other entry with a lower value, and ranks are renumbered from 1. Others at 50,
                // 30 and 10 with 30 clovers give 50 (1), 30 (2), player 30 (3), 10 (4), so a tie
                // places the player after the equal entry.
                if (this.PlayerContestRates != null)
                {
                    IScore ourScore = this.PlayerContestRates.FirstOrDefault((IScore s) => s.Player.Id == SdkMain.Accounts.MainAccount.User.Id);
                    if (ourScore == null)
                    {
                        // Without the player's own entry in the current list, the list is left
                        // unchanged.
                        return;
                    }
                    var fakeScore = new FakeScore(ourScore);
                    fakeScore.Value = clovers;

                    var found = false;
                    long rank = 1L;
                    var newRates = new System.Collections.Generic.List<FakeScore>();
                    foreach (var current in this.PlayerContestRates.Where(s => s != ourScore))
                    {
                        if (!found && current.Value < clovers)
                        {
                            fakeScore.Rank = rank++;
                            newRates.Add(fakeScore);
                            found = true;
                        }
                        var score = new FakeScore(current);
                        score.Rank = rank++;
                        newRates.Add(score);
                    }
                    // When no other entry is lower, the player goes last.
                    if (!found)
                    {
                        fakeScore.Rank = rank++;
                        newRates.Add(fakeScore);
                        found = true;
                    }
                    this.PlayerContestRates = newRates.ToArray();
                }
            }
        }

        /// <summary>
        /// Rank is clamped to at least 1. An unauthenticated player's own row shows the local
        /// Inventory.Score. Online needs reachability and either the player's own row or a
        /// last-seen time under 600 seconds: 5 minutes ago counts as online, 11 minutes does not.
        /// </summary>
        public RatingPlaceRecordInfo ToRatingPlaceRecord(IScore score, bool reachability, Texture2D defaultAvatar = null)
        {
            bool isPlayerRecord = score.Player.Id == SdkMain.Accounts.MainAccount.User.Id;
			return new RatingPlaceRecordInfo
			{
				AvatarURL = score.Player.GetAvatarURL(),
				Date = score.Date,
				PlayerName = BratetorUserExtensions.GetName(score.Player, true),
				PlayerUid = score.Player.Id,
				Rank = Math.Max(score.Rank, 1L),
				Value = (isPlayerRecord && !SdkMain.Accounts.IsAuthenticated) ? Inventory.Score : score.Value,
				IsPlayerRecord = isPlayerRecord,
				Avatar = GetAvatar(score.Player.Id, score.Player.GetAvatarURL(), defaultAvatar),
                PlayerLastSeenAt = score.Player.LastSeenAt,
                Online = reachability && (isPlayerRecord || ((DateTime.UtcNow - score.Player.LastSeenAt).TotalSeconds < 600)),
                Medals = ContestMedalsRegistry.ConvertToSprites(score.Player.GetMedals())
			};
        }

        public bool IsContestLeaderbordReceived()
        {
            return _contestLeaderboard != null;
        }

        /// <summary>
        /// When the tutorial is not done, StartContest is deferred to the TutorialFinished signal
        /// and the signal's status is ignored.
        /// </summary>
        public void StartContestIfTutorialFinished()
        {
            if(GameState.TutorialFinished)
            {
                StartContest();
            }
            else
            {
                TutorialFinished.AddListener((status) =>
                {
                    StartContest();
                });
            }
        }

        /// <summary>
        /// Drops the competition and both stages and sets CompetitionRequest for the coroutine's
        /// next pass; because Competition is null, the next competition reply also marks a stage
        /// change. Does nothing while contests are disabled.
        /// </summary>
        public void StartContest()
        {
            if (this.ContestController.IsContestEnabled)
            {
                this.Competition = null;
                this._prevStage = null;
                this._currentStage = null;
                this.ContestState = ContestStateType.CompetitionRequest;
            }
        }

        /// <summary>
        /// A score with no owner, or owned by the current user, is uploaded, and an unowned one is
        /// claimed and saved. A score owned by another id sets the override and refetches, so the
        /// server value replaces it. Clover ownership is read here for ContestScoreRequestComplete.
        /// </summary>
        public void CheckScoreOwner()
        {
            var user = SdkMain.Accounts.MainAccount.User;

            if (this.Inventory.ScoreOwner == null || this.Inventory.ScoreOwner == user.Id)
            {
                SendScoreToServer();
                if (this.Inventory.ScoreOwner == null)
				    {
					    this.Inventory.ScoreOwner = user.Id;
					    SaveDataSignal.Dispatch();
                    }
            }
            else
            {
                _overrideLocalScore = true;
                RefreshBestScore();
            }
            _saveLocalContestPoints = this.Inventory.CloversOwner != null && this.Inventory.CloversOwner == user.Id;
        }

		public bool StageGeneratingInProgress()
		{
			return _newStageGenerating;
		}

        /// <summary>
        /// Handles one state per pass and yields at least one frame after it. Request states yield
        /// until their callback replaces the state, so each request is issued once per entry into
        /// its state.
        /// </summary>
        IEnumerator ContestLeaderboardUpdate()
        {
            while (true)
            {
                switch (this.ContestState)
                {
                    case ContestStateType.CompetitionRequest:
                    {
                        SdkMain.Competitions.RequestPlayerCompetitions().RetryIfFailed().NotifyWhenFinished(OnRequestCompetitionFinished);
                        while (this.ContestState == ContestStateType.CompetitionRequest)
                        {
                            yield return null;
                        }
                        break;
                    }
                    // With no Competition the state is left as it is, so this case repeats each
                    // frame until another call sets a new state.
                    case ContestStateType.CompetitionRequestComplete:
                    {
                        if (this.Competition != null)
                        {
                            // A stage that exists but is not Active is waited on for
                            // StageGenerateTimeout seconds and then requested again, flagged as
                            // generating.
                            if (this.Competition.CurrentStage != null && this.Competition.CurrentStage.State != CompetitionStageState.Active)
                            {
                                this.ContestState = ContestStateType.Wait;
                                this.CurrentStageEndingTime = DateTime.UtcNow.AddSeconds((double)StageGenerateTimeout);
								this._newStageGenerating = true;
                                break;
                            }

                            this.CurrentPeriodEndingTime = DateTime.UtcNow.AddSeconds((double)this.Competition.PeriodRemainingTime);

                            // Before any stage is known, the stage end falls back to the period
                            // end.
                            if (_currentStage == null)
                            {
                                this.CurrentStageEndingTime = this.CurrentPeriodEndingTime;
                            }

                            _firstCompetition = this.ContestController.CurrentCompetitionPeriod == -1;

                            // On a period change, old league results are cleared. After an earlier
                            // known period, the prize is due only when the new period directly
                            // follows it (stored 7 and new 8 give due; new 9 does not), and the
                            // previous-period lookup is scheduled.
                            if (this.ContestController.CurrentCompetitionPeriod != this.Competition.Period)
                            {
                                this.ContestController.LastPeriodFinalLeague = LeagueResult.Empty;
                                this.ContestController.LastPeriodPrizeLeague = LeagueResult.Empty;
                                if(!_firstCompetition)
                                {
                                    _lastCompetitionPeriod = this.ContestController.CurrentCompetitionPeriod;

                                    this.ContestController.LastPeriodPrizeIsDue = this.Competition.Period - 1 == this.ContestController.CurrentCompetitionPeriod;
                                    this.ContestController.LastPeriodMedalReceived = false;
                                    this.RequestPrevPeriod = true;
                                    _newPeriodStarted = true;
                                }
                                else
                                {
                                    this.ContestController.LastPeriodPrizeIsDue = false;
                                }
                                
                                _stageChanged = true;
                                _sendLeagueStats = true;
                            }

                            this.ContestController.CurrentCompetitionPeriod = this.Competition.Period;

                            // The stage counts as changed after a generating wait, when the
                            // competition now has no stage, or when the held stage ends earlier
                            // than the new one.
                            if (_newStageGenerating)
                            {
                                _stageChanged = true;
                                _sendLeagueStats = true;
                                _newStageGenerating = false;
                            }
                            else if (_currentStage != null)
                            {
								if (this.Competition.CurrentStage == null 
									|| _currentStage.EndingDate < this.Competition.CurrentStage.EndingDate)
								{
									_stageChanged = true;
									_sendLeagueStats = true;
								}   
                            }
                                
                            this._prevStage = _currentStage;
                            this._currentStage = this.Competition.CurrentStage;

                            // A remaining time of 0 or less keeps the earlier stage end, so Wait
                            // may ask for the competition again on its next pass.
                            if (this._currentStage != null && this._currentStage.RemainingTime > 0)
                            {
                                this.CurrentStageEndingTime = DateTime.UtcNow.AddSeconds((double)this._currentStage.RemainingTime);
                            }

                            // Persists the period and prize flags before the leaderboards are
                            // requested.
                            ContestController.Save();

                            this.ContestState = ContestStateType.LeaderboardsRequest;
                        }
                        break;
                    }
                    case ContestStateType.LeaderboardsRequest:
                    {
                        SdkMain.Leaderboards.RequestLeaderboards().RetryIfFailed().NotifyWhenFinished(OnRequestLeaderboardsFinished);
                        while (this.ContestState == ContestStateType.LeaderboardsRequest)
                        {
                            yield return null;
                        }
                        break;
                    }
                    case ContestStateType.LeaderboardsRequestComplete:
                    {
                        // Without the contest leaderboard the state goes back to
                        // LeaderboardsRequest, which repeats until one with the competition's id
                        // arrives.
                        if (this._contestLeaderboard != null)
                        {
                            LeaderboardReceived.Dispatch(_stageChanged);

                            var leaderScope = this._contestLeaderboard.Scope;
                            var currentPeriodEnd = _contestLeaderboard.CurrentPeriodEnd;

                            // Start date is one scope length before the period end; AllTime is
                            // treated as one month. A Weekly board ending at a given midnight
                            // starts 7 days before it.
                            switch (leaderScope)
                            {
                                case TimeScope.AllTime:
                                    this.CurrentPeriodStartDate = currentPeriodEnd.AddMonths(-1); break;
                                case TimeScope.Weekly:
                                    this.CurrentPeriodStartDate = currentPeriodEnd.AddDays(-7); break;
                                case TimeScope.Daily:
                                    this.CurrentPeriodStartDate = currentPeriodEnd.AddDays(-1); break;
                                case TimeScope.Hourly:
                                    this.CurrentPeriodStartDate = currentPeriodEnd.AddHours(-1); break;
                                case TimeScope.TenMinutes:
                                    this.CurrentPeriodStartDate = currentPeriodEnd.AddMinutes(-10); break;
                            }

                            //Stats
                            if (_firstCompetition || _newPeriodStarted)
                            {
                                // Day count at the end of the old period: Daily adds one day per
                                // elapsed period and Weekly adds seven. With _leagueDayStart 0,
                                // last period 7 and current period 9 on a Daily board, this gives
                                // 2.
                                if (_newPeriodStarted)
                                {
                                    int dayEnd = _leagueDayStart;
                                    switch(leaderScope)
                                    {
                                        case TimeScope.AllTime:
                                            dayEnd += (this.CurrentPeriodStartDate - this.CurrentPeriodStartDate.AddMonths(-1 * (Competition.Period - _lastCompetitionPeriod))).Days; break;
                                        case TimeScope.Weekly:
                                            dayEnd += 7 * (Competition.Period - _lastCompetitionPeriod); break;
                                        case TimeScope.Daily:
                                            dayEnd += Competition.Period - _lastCompetitionPeriod; break;
                                        case TimeScope.Hourly:
                                            dayEnd = (Competition.Period - _lastCompetitionPeriod) / 24; break;
                                        case TimeScope.TenMinutes:
                                            dayEnd = (Competition.Period - _lastCompetitionPeriod) / 144; break;
                                    }
                                    StatsSender.SendContestEndStat(Competition.Id, dayEnd, _lastCompetitionPeriod, Competition.DisplayName);
                                }
                                // Whole days from the period start to now; a start 3 days and 5
                                // hours ago gives 3.
                                _leagueDayStart = (DateTime.UtcNow - this.CurrentPeriodStartDate).Days;
                                if (_firstCompetition || _newPeriodStarted)
                                {
                                    StatsSender.SendContestStartStat(Competition.Id, _leagueDayStart, Competition.Period, Competition.DisplayName);
                                }
                            }

                            _newPeriodStarted = false;

                            // A pending previous-period lookup runs before the score request.
                            if (this.RequestPrevPeriod)
                            {
                                this.ContestState = ContestStateType.PrevPeriodFinalLeagueRequest;
                            }
                            else
                            {
                                this.ContestState = ContestStateType.ContestScoreRequest;
                            }
                        }
                        else
                        {
                            this.ContestState = ContestStateType.LeaderboardsRequest;
                        }
                        break;
                    }
                    case ContestStateType.ContestScoreRequest:
                    {
                        this.RefreshContestScore();
                        while (this.ContestState == ContestStateType.ContestScoreRequest)
                        {
                            yield return null;
                        }
                        break;

                    }
                    // Reconciles clovers. A server 40 with a local 25 sets local to 40. A local 60
                    // with a server 40 is uploaded when this account owns the local clovers;
                    // otherwise local drops to 40 and the account claims ownership. A value
                    // outside int range fails TryParse and counts as 0.
                    case ContestStateType.ContestScoreRequestComplete:
                    {
                        if (this.ContestController.NearestContest != null)
                        {
                            var contestId = this.ContestController.NearestContest.ID;
                            int serverClovers = 0;

                            if (this.ContestScore != null)
                            {
                                int.TryParse(this.ContestScore.Value.ToString(), out serverClovers);
                            }

                            int inventoryClovers = this.Inventory.GetClovers(contestId, this.ContestController.CurrentCompetitionPeriod);

                            if (inventoryClovers < serverClovers)
                            {
                                this.Inventory.SetClovers(contestId, serverClovers, this.ContestController.CurrentCompetitionPeriod);
                            }
                            else if (inventoryClovers > serverClovers)
                            {
                                // SendContestItems posts the clovers and, after
                                // SendContestItemsComplete, comes back here through
                                // ContestScoreRequest.
                                if (_saveLocalContestPoints)
                                {
                                    this.ContestState = ContestStateType.SendContestItems;
                                    break;
                                }

                                this.Inventory.SetClovers(contestId, serverClovers, this.ContestController.CurrentCompetitionPeriod);
                                this.Inventory.CloversOwner = SdkMain.Accounts.MainAccount.User.Id;
                                this.SaveDataSignal.Dispatch();
                            }

							// League end stat for the previous league: its id is the current stage
							// number minus one (stage 3 gives league 2), or the highest known
							// league id when there is no stage. A current stage numbered 1 sends
							// none.
							if ((_firstCompetition || _sendLeagueStats) && (Competition.CurrentStage == null ||
								(Competition.CurrentStage != null && Competition.CurrentStage.Number > 1)))
							{
								int lastLeagueId;
								if (Competition.CurrentStage != null)
								{
									lastLeagueId = Competition.CurrentStage.Number - 1;
								}
								else
								{
									lastLeagueId = this.ContestController.LeaguesInfo.Keys.Max();
								}

								ContestLeagueInfo lastLeagueInfo;
								this.ContestController.LeaguesInfo.TryGetValue(lastLeagueId, out lastLeagueInfo);
								if (lastLeagueInfo != null && ContestScore != null)
								{
									StatsSender.SendLeagueEndStat(Competition.Period, DateTime.Now.Hour, _leagueDayStart, 
										lastLeagueId, lastLeagueInfo.Name, (int)ContestScore.Rank, (int)ContestScore.Value);
								}
							}

							// League start stat for the current league, id 0 without a stage; the
							// pending flag clears even when no matching league info or score
							// exists.
							if (_firstCompetition || _sendLeagueStats)
							{
								_sendLeagueStats = false;
								int leagueID = Competition.CurrentStage != null ? Competition.CurrentStage.Number : 0;
								ContestLeagueInfo leagueInfo;
								this.ContestController.LeaguesInfo.TryGetValue(leagueID, out leagueInfo);
								if (leagueInfo != null && ContestScore != null)
								{
									StatsSender.SendLeagueStartStat(Competition.Period, DateTime.Now.Hour, _leagueDayStart, 
										leagueID, leagueInfo.Name, (int)ContestScore.Rank, 
										(int)ContestScore.Value, (byte)this.ContestController.ContestStartMultiplier);
								}
							}

							// Rates are fetched at once after a stage change; otherwise Wait
							// fetches them when the update time passes.
							if (_stageChanged)
                            {
                                this.ContestState = ContestStateType.ContestRatesRequest;
                            }
                            else
                            {
                                this.ContestState = ContestStateType.Wait;
                            }
                        }
                        break;
                    }
                    case ContestStateType.PrevPeriodLastLeagueRequestRepeat:
                    {
                        yield return new WaitForSeconds(10);
                        this.ContestState = ContestStateType.PrevPeriodFinalLeagueRequest;
                        break;
                    }
                    case ContestStateType.PrevPeriodFinalLeagueRequest:
                    {
                        // Looks up the same competition for the period before the current one.
                        SdkMain.Competitions.RequestCompetition(this.Competition.Id, this.Competition.Period - 1).RetryIfFailed().NotifyWhenFinished(OnRequestPrevPeriodLastLeagueFinished);
                        while (this.ContestState == ContestStateType.PrevPeriodFinalLeagueRequest)
                        {
                            yield return null;
                        }

                        break;
                    }
                    case ContestStateType.ContestRatesRequest:
                    {
                        this.RefreshContestRates();
                        while (this.ContestState == ContestStateType.ContestRatesRequest)
                        {
                            yield return null;
                        }
                        break;

                    }
                    // Clearing _stageChanged here ends the stage-change cycle whether the rates
                    // reply succeeded or not.
                    case ContestStateType.ContestRatesRequestComplete:
                    {
                        _stageChanged = false;
                        this.ContestState = ContestStateType.Wait;
                        break;
                    }
                    case ContestStateType.SendContestItems:
                    {
                        SendContestItemsToServer();
                        while (this.ContestState == ContestStateType.SendContestItems)
                        {
                            yield return null;
                        }
                        break;
                    }
                    // Returns to the score request so server and local clovers are compared again
                    // after the upload.
                    case ContestStateType.SendContestItemsComplete:
                    {
                        this.ContestState = ContestStateType.ContestScoreRequest;
                        break;
                    }
                    // Past the stage end, the competition is requested again, with the finalizing
                    // info shown first when the period has also ended during play. Otherwise due
                    // rates are requested. Otherwise the coroutine sleeps one second before the
                    // next check.
                    case ContestStateType.Wait:
                    {
                        if (DateTime.UtcNow > this.CurrentStageEndingTime)
                        {

                            if (DateTime.UtcNow > this.CurrentPeriodEndingTime && GameState.IsRunning)
                            {
                               LeaguesChangeSignal.Dispatch(new ShowContestFinalizingInfo());
                            }

                            this.ContestState = ContestStateType.CompetitionRequest;
                        }
                        else if (DateTime.UtcNow > this._nextContestRatesUpdateTime)
                        {
                            this.ContestState = ContestStateType.ContestRatesRequest;
                        }
                        else
                        {
                            yield return Wait.Seconds(1);
                        }
                        break;
                    }
                }
                // Yields at the end of each pass, so states that set a new state without yielding
                // still take at least one frame each.
                yield return null;
            }
        }

        /// <summary>
        /// On resume (pause false) the state machine restarts from the competition request, keeping
        /// the current Competition, unless a stage change is still being processed or no
        /// competition is known.
        /// </summary>
        private void OnPauseOrFocusSignal(bool pause)
        {
            if (!pause && !_stageChanged && this.Competition != null)
            {
                this.ContestState = ContestStateType.CompetitionRequest;
            }
        }

        /// <summary>
        /// Picks the competition whose Id matches ContestController's compatible contest; with none
        /// it becomes null. A failed reply leaves the state unchanged.
        /// </summary>
        private void OnRequestCompetitionFinished(ITask<IEnumerable<ICompetition>> task)
        {
            if (task.Success)
            {
                if (this.Competition == null)
                {
                    _stageChanged = true;
                }
                var compatibleContest = this.ContestController.GetCompatibleContest();
                string compatibleId = (compatibleContest != null) ? compatibleContest.ID : null;
                this.Competition = task.Result.FirstOrDefault((ICompetition competition) => competition.Id == compatibleId);
                this.ContestState = ContestStateType.CompetitionRequestComplete;
            }
        }

        /// <summary>
        /// Clears last period results first. No competition: commit empty results and wait. Any
        /// generating stage: retry after 10 seconds. Otherwise the final league is the last
        /// finished or lost stage and the prize league the last finished one.
        /// </summary>
        private void OnRequestPrevPeriodLastLeagueFinished(ITask<ICompetition> task)
        {

            ContestController.LastPeriodFinalLeague = LeagueResult.Empty;
            ContestController.LastPeriodPrizeLeague = LeagueResult.Empty;
            if (task.Result == null)
            {
                CommitPrevPeriodResults();
                this.ContestState = ContestStateType.Wait;

            }
            else
            {
                ICompetition competition = task.Result;
                if (competition.Stages.Any(x => x.State == CompetitionStageState.Generating))
                {
                     this.ContestState = ContestStateType.PrevPeriodLastLeagueRequestRepeat;
                     return;
                }
                var lastStage = competition.Stages.LastOrDefault(s => s.State == CompetitionStageState.Finished || s.State == CompetitionStageState.Lost);
                var lastWonStage = competition.Stages.LastOrDefault(s => s.State == CompetitionStageState.Finished);
                // With no current stage and the last won stage passed on, the final standing comes
                // from the contest leaderboard for the previous period and is recorded as league
                // 0; this branch then goes to the score request instead of Wait.
                if (competition.CurrentStage == null && lastWonStage != null && lastWonStage.PassedToNextStage)
                {
                    this._contestLeaderboard.RequestBestPlayerScore(Competition.Period - 1).RetryIfFailed().NotifyWhenFinished(delegate(ITask<IScore> task2)
                    {
                        if (task2.Result == null)
                        {
                            CommitPrevPeriodResults();
                            this.ContestState = ContestStateType.Wait;

                        }
                        else
                        {
                            this.ContestController.LastPeriodFinalLeague = new LeagueResult(0, task2.Result.Rank, task2.Result.Value);
                            if (ContestController.IsPremierLeagueWon(this.Competition.Id, this.Competition.Period - 1, task2.Result.Rank))
                            {
                                this.ContestController.LastPeriodPrizeLeague = new LeagueResult(0, task2.Result.Rank, task2.Result.Value);
                            }
                            else
                            {
                                this.ContestController.LastPeriodPrizeLeague = new LeagueResult(lastWonStage.Number, lastWonStage.PlayerRank, lastWonStage.PlayerScore);
                            }
                            CommitPrevPeriodResults();
                            this.ContestState = ContestStateType.ContestScoreRequest;
                        }
                    });
                    return;
                }
                this.ContestController.LastPeriodFinalLeague = ((lastStage != null) ? new LeagueResult(lastStage.Number, lastStage.PlayerRank, lastStage.PlayerScore) : LeagueResult.Empty);
                this.ContestController.LastPeriodPrizeLeague = ((lastWonStage != null) ? new LeagueResult(lastWonStage.Number, lastWonStage.PlayerRank, lastWonStage.PlayerScore) : LeagueResult.Empty);
                CommitPrevPeriodResults();
                this.ContestState = ContestStateType.Wait;

            }
        }

        /// <summary>
        /// The prize stays due only when LastPeriodPrizeLeague tests true and its prizes for the
        /// previous period are not yet received. A medal is given at most once per period, because
        /// LastPeriodMedalReceived is reset only when a new period is detected. Prizes of the
        /// previous period are cleared, the pending lookup flag is dropped and everything is saved.
        /// </summary>
        private void CommitPrevPeriodResults()
        {
            var prevPeriod = Competition.Period - 1;
            if (ContestController.LastPeriodPrizeLeague)
            {
                if (ContestController.IsLeaguePrizesReceived(ContestController.LastPeriodPrizeLeague.LeagueId, prevPeriod))
                {
                    ContestController.LastPeriodPrizeIsDue = false;
                }
            }
            else
            {
                ContestController.LastPeriodPrizeIsDue = false;
            }
            if (!ContestController.LastPeriodMedalReceived)
            {
                ContestController.GiveMedal(Competition.Id, prevPeriod, ContestController.LastPeriodPrizeLeague);
                ContestController.LastPeriodMedalReceived = true;
            }
            ContestController.ClearReceivedPrizes(prevPeriod);
            RequestPrevPeriod = false;
            ContestController.Save();
            ActionExtensions.Dispatch(LastPeriodRankChanged);
        }

        /// <summary>
        /// A null result keeps the previous ContestScore but still advances the state; a failure
        /// leaves the state as it is.
        /// </summary>
        private void OnRequestContestScoreFinished(ITask<IScore> task)
        {
            if (task.Success)
            {
                if (task.Result != null)
                {
                    this.ContestScore = task.Result;
                }
                this.ContestState = ContestStateType.ContestScoreRequestComplete;
                ActionExtensions.Dispatch(this.ContestScoreRecieved);
            }
        }

        /// <summary>
        /// The player's entry becomes ContestScore, or null when absent, and the next refresh is
        /// scheduled PlayerRatesUpdatePeriod seconds ahead. A failure still advances the state but
        /// keeps the old update time, so Wait asks again on its next pass.
        /// </summary>
        private void OnRequestContestRatesFinished(ITask<IEnumerable<IScore>> task)
        {
            if (task.Success)
            {
                PlayerContestRates = task.Result.ToArray();
                PlayerContestTopRates = null;
                ContestScore = PlayerContestRates.FirstOrDefault(score => score.Player.Id == SdkMain.Accounts.MainAccount.User.Id);
                _nextContestRatesUpdateTime = DateTime.UtcNow.AddSeconds(ContestController.NearestContest.PlayerRatesUpdatePeriod);
            }

            ContestState = ContestStateType.ContestRatesRequestComplete;
        }

        /// <summary>
        /// Splits the reply where ranks stop running one after another. For ranks 1 to 25 followed
        /// by 240 to 252, the first 25 entries become PlayerContestTopRates and the rest
        /// PlayerContestRates. Each later gap overwrites both, and a reply without gaps changes
        /// neither.
        /// </summary>
        private void OnRequestContestRatesWindowFinished(ITask<IEnumerable<IScore>> task)
        {
            if (task.Success && task.Result != null)
            {
                IScore[] all = task.Result.ToArray();
                for (int i = 0; i < all.Count(); i++)
                {
                    if (all[i].Player.Id == SdkMain.Accounts.MainAccount.User.Id)
                    {
                        ContestScore = all[i];
                    }
                    if ((i > 0) && (all[i - 1].Rank != (all[i].Rank - 1)))
                    {
                        PlayerContestTopRates = new IScore[i];
                        Array.Copy(all, 0, PlayerContestTopRates, 0, i);
                        IScore[] final = new IScore[all.Count() - i];
                        Array.Copy(all, i, final, 0, all.Count() - i);
                        PlayerContestRates = final;
                    }
                }
                _nextContestRatesUpdateTime = DateTime.UtcNow.AddSeconds(ContestController.NearestContest.PlayerRatesUpdatePeriod);
            }

            ContestState = ContestStateType.ContestRatesRequestComplete;
        }

        private bool _triedToPostContestScore;
        /// <summary>
        /// Runs after every post, including those triggered by ContestItemsChanged outside the
        /// SendContestItems state, and on success always sets SendContestItemsComplete, which then
        /// leads to a new score request. On failure the post flag stays set.
        /// </summary>
        private void OnReportContestItemsFinished(ITask task)
        {
            if (task.Success)
            {
                _triedToPostContestScore = false;
                this.ContestState = LeaderboardController.ContestStateType.SendContestItemsComplete;
            }
        }
    }
}
