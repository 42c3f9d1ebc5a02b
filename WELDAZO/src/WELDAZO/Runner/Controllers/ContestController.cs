/*
 * Keeps the contest setup read from config tables, matches the current leaderboard competition to
 * a configured contest, and turns leaderboard stages into a per-league view with rewards, colours
 * and deadlines. Init subscribes to run, game and leaderboard events, and Configure fills the
 * league, prize and country tables, so both must run before league data can be built. A contest
 * session opens when a run starts and closes when it ends, with the collision controller's
 * checkpoint and item events wired to it. League, premier and last-period rewards are granted as
 * bag gifts and reported to stats. Medals are kept in PlayerPrefs and sent to account metadata one
 * at a time until each send succeeds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using RalneVan;
using RalneVan.Accounts;
using RalneVan.Competitions;
using RalneVan.Leaderboards;
using WELDAZO.Generic.Config;
using WELDAZO.Generic.Extensions;
using WELDAZO.Generic.Monads;
using WELDAZO.Runner.Commands;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Model.BagGift;
using WELDAZO.Runner.Model.Config;
using WELDAZO.Runner.Model.Contests;
using WELDAZO.Runner.Signals;
using WELDAZO.Runner.Stats;
using WELDAZO.Runner.Utility;
using WELDAZO.Runner.Views;
using UnityEngine;

namespace WELDAZO.Runner.Controllers
{
	public class ContestController : ContestRewardController
	{
	    /// <summary>
	    /// Picks the cup bag used in ClaimPrizes: Gold when the league was finished in first place,
	    /// Silver for other league finishes, Premier for last-period rewards.
	    /// </summary>
	    public enum ContestRewardType
	    {
	        Silver,
	        Gold,
	        Premier
	    }

        [Inject]
		public IRunnerConfig Config { private get; set; }

		[Inject]
        public ContestInitializedSignal Initialized { private get; set; }

        [Inject]
        public IInventory Inventory { get; set; }

        [Inject]
        public IRunnerFacebookHelper FacebookHelper { get; set; }

        [Inject]
        public ILeaderboardController LeaderboardController { get; set; }

	    [Inject("Shop")]
	    public IShopController Shop { private get; set; }

        [Inject]
        public ContestRewardReceivedSignal ContestRewardReceivedSignal { private get; set; }

        [Inject]
        public PlayerCollisionController PlayerCollisionController { private get; set; }

		[Inject]
		public StartRunSignal StartRunSignal { get; set; }

		[Inject]
		public StartGameSignal StartGameSignal { get; set; }

		[Inject]
		public EndRunSignal EndRunSignal { private get; set; }

        [Inject]
        public ICharacters Characters { get; set; }

        [Inject]
        public IGameState GameState { private get; set; }

        [Inject]
        public IBagGiftOpeningController BagGiftOpeningController { private get; set; }

        [Inject]
        public IRootUIViewManager ViewManager { private get; set; }

        [Inject]
        public IGiftGenerator GiftGenerator { private get; set; }

        [Inject]
        public LeaguesChangeSignal LeaguesChangeSignal { private get; set; }

        [Inject]
        public StatsSender StatsSender { private get; set; }

        [Inject]
        public ContestMedalsRegistry MedalsRegistry { private get; set; }

        private const string ContestContentEventsId = "Events.Events";
	    private const string ContestRealPrizesContentId = "contestRealPrizes";
        /// <summary>
        /// PlayerPrefs key holding the comma-joined list of medal IDs that have not yet reached
        /// account metadata.
        /// </summary>
        private const string UnsentMedalsKey = "UnsentMedals";

        /// <summary>
        /// Read live from the inventory, so owning new characters can change it; new sessions and
        /// reward stats both use it.
        /// </summary>
        public uint ContestStartMultiplier
        {
            get { return Inventory.ContestStartMultiplier; }
        }

        /// <summary>
        /// Filled by LoadConfig only when the contests table is valid and enabled.
        /// </summary>
        private ContestInfo[] _contestsInfo;
        private ContestLeagueConfigInfo[] _leagues;
        private ContestLeaguePrizesInfo[] _leaguePrizes;
        private ContestPremierLeaguePrizesInfo _premierLeaguePrizes;
        /// <summary>
        /// The first finished league whose rewards are not yet claimed, as chosen by
        /// UpdateNextLeagueInfo; null when nothing is pending.
        /// </summary>
        private ContestLeagueInfo _nextLeagueInfo;
        /// <summary>
        /// Last result of a successful country lookup, returned when a later lookup finds no match.
        /// </summary>
        private ContestInfo _cachedContestInfo;
        /// <summary>
        /// Maps a contest ID to the country codes that may take part in it.
        /// </summary>
        private Dictionary<string, List<string>> _contestCountries;

        private bool _isContestEnabled;
        private readonly List<ContestCloverRewardInfo> _itemRewards = new List<ContestCloverRewardInfo>();
        private readonly List<ContestRatingRewardInfo> _ratingRewards = new List<ContestRatingRewardInfo>();
        /// <summary>
        /// Keyed by league ID and kept in ascending order, so the premier league at key 0 comes
        /// first when UpdateNextLeagueInfo walks it.
        /// </summary>
        private SortedDictionary<int, ContestLeagueInfo> _current_event_leagues = new SortedDictionary<int, ContestLeagueInfo>();
        /// <summary>
        /// Raised after the last-period prize list is recomputed in StartSession and
        /// OnLastPeriodRankChanged.
        /// </summary>
        public Action LastPeriodLeaguePrizesUpdated;

        public bool IsContestEnabled
        {
            // Needs both the table's enabled flag and a contest for the device country, or one
            // found by an earlier lookup.
            get { return _isContestEnabled && GetCompatibleContest() != null; }
        }
        public SortedDictionary<int, ContestLeagueInfo> LeaguesInfo
        {
            get { return _current_event_leagues; }
        }

        public bool ContestReady
	    {
	        get
	        {
                // A session can only start when this is true, because StartSession checks it.
                return IsContestEnabled && LeaderboardController.IsContestLeaderbordReceived() && NearestContest != null;
	        }
        }
        public bool CanShowAnnounce
        {
            get
            {
	            // The announcement shows from AnnouncementStartDate until the contest starts,
	            // compared against local time.
	            return NearestContest != null &&
	                   NearestContest.AnnouncementStartDate < DateTime.Now &&
	                   DateTime.Now < NearestContest.StartDate;
            }
        }
        public bool CanShowResult
        {
            get
            {
	            // Results show until the reward deadline while the reward is unclaimed, and only
	            // if the player is logged out or has either a contest score or clovers collected
	            // this period.
	            return NearestContest != null &&
	                   NearestContest.TakeRewardBeforeDate > DateTime.Now &&
	                   !Inventory.IsContestRewardClaimed(NearestContest.ID) &&
	                   (!FacebookHelper.IsLoggedIn || LeaderboardController.ContestScore != null || Inventory.GetClovers(NearestContest.ID, CurrentCompetitionPeriod) > 0);
            }   
        }
        /// <summary>
        /// Set by SetNearestContest to the configured contest whose ID matches the current
        /// competition.
        /// </summary>
        public ContestInfo NearestContest { get; private set; }
        /// <summary>
        /// Saved items of the last closed session, captured in CloseSession.
        /// </summary>
        public uint LastRunSavedItems { get; private set; }

	    /// <summary>
	    /// Both stay -1 until OnLeaderboardReceived finds the current league, whether a current
	    /// stage or the premier league.
	    /// </summary>
	    private int _currentLeagueColor = -1;
        private int _currentLeagueId = -1;

        /// <summary>
        /// Shop lot IDs owed for the previous period; null when nothing is due.
        /// </summary>
        private List<int> _lastPeriodLeaguePrizesList = new List<int>();

        public IEnumerable<ContestCloverRewardInfo> GetItemRewards()
        {
            return _itemRewards;
        }
        public IEnumerable<ContestCloverRewardInfo> GetAvailableItemRewards()
        {
			var received = Inventory.GetReceivedContestRewards(NearestContest != null ? NearestContest.ID : string.Empty);
            // A reward counts as already received when its needed clover count, written as a
            // string, is in the inventory's received list for the nearest contest.
            return _itemRewards.Where(r => !received.Contains(r.NeededCloverCount.ToString()));
        }

        public List<ContestRatingRewardInfo> GetRatingRewards()
        {
            // Returns a new list, so callers cannot change the stored rewards.
            return _ratingRewards.ToList();
        }

        public List<PremierLeaguePrizes> GetPremierLeaguePrizesInfo()
        {
            // Premier prize bands for the competition and period the leaderboard currently
            // reports.
            return _premierLeaguePrizes.GetRewardLots(LeaderboardController.Competition.Id, LeaderboardController.Competition.Period);
        }
        /// <summary>
        /// Besides subscribing to events, loads the contests table and queues every medal left
        /// unsent in an earlier session.
        /// </summary>
        public void Init()
		{
			LoadContestPrizes(null);
			StartGameSignal.AddListener(OnStartGameSignal);
			StartRunSignal.AddListener(OnStartRunSignal);
			EndRunSignal.AddListener(OnEndRunSignal);
			Inventory.CharacterOwned += OnCharacterOwned;
			LeaderboardController.LeaderboardReceived += OnLeaderboardReceived;
			LeaderboardController.LastPeriodRankChanged += OnLastPeriodRankChanged;
            LoadDefaultConfig();
            ResentUnsentMedals();
        }

        /// <summary>
        /// Uses the first country entry that contains the device country. For example, with {"c1":
        /// ["US","CA"]} and country "CA", the ID is "c1" and the matching ContestInfo is cached and
        /// returned. With no matching entry, Key comes back null and the cached contest is
        /// returned.
        /// </summary>
        public ContestInfo GetCompatibleContest()
        {
            if (_contestsInfo != null && _contestCountries != null)
            {
                string compatibleId = _contestCountries
                    .FirstOrDefault(pair => pair.Value.Contains(SdkMain.DeviceInfo.Country)).Key;

                if (!string.IsNullOrEmpty(compatibleId))
                {
                    _cachedContestInfo = _contestsInfo.ToList().FirstOrDefault(info => info.ID == compatibleId);
                    
                    return _cachedContestInfo;
                }
            }
            return _cachedContestInfo;
        }
        /// <summary>
        /// Each table type is looked up with First, so each of the four must be among the
        /// arguments.
        /// </summary>
        public void Configure(params IConfigTable[] configTables)
	    {
            LoadLeaguesInfoConfig(configTables.OfType<ContestLeaguesTable>().First());
            LoadLeaguesPrizesConfig(configTables.OfType<ContestLeaguesPrizesTable>().First());
            LoadPremierLeaguePrizesConfig(configTables.OfType<ContestPremierLeaguePrizesTable>().First());
            LoadCountriesConfig(configTables.OfType<ContestCountriesTable>().First());
        }

        private void LoadCountriesConfig(ContestCountriesTable config)
        {
            _contestCountries = config.GetContestCountriesConfig();
        }

        private void LoadConfig(ContestsTable contestTable)
        {
            // An invalid table leaves all earlier contest state unchanged.
            if (contestTable.Validate() == false)
                return;

            _isContestEnabled = contestTable.IsContestEnabled();

            if (_isContestEnabled)
            {
                _contestsInfo = contestTable.ReadContestInfo();
                SetNearestContest();
            }
        }

        private void LoadDefaultConfig()
        {
            LoadConfig(Config.GetTable<ContestsTable>());
        }
        private void LoadLeaguesInfoConfig(ContestLeaguesTable leaguesTbl)
        {
            // The array is sized from the first table loaded. Later calls overwrite rows in place,
            // and a row that reads as null keeps the slot's current value.
            if (_leagues == null)
                _leagues = new ContestLeagueConfigInfo[leaguesTbl.RowsCount];
            for (int i = 0; i < leaguesTbl.RowsCount; ++i)
            {
                ContestLeagueConfigInfo leagueInfo = leaguesTbl.ReadLeagueInfo(i);
                if (leagueInfo != null)
                {
                    _leagues[i] = leagueInfo;
                }
            }
        }

        private void LoadLeaguesPrizesConfig(ContestLeaguesPrizesTable prizesTbl)
        {
            // Same in-place loading as the leagues table: the array is created once, and null rows
            // do not overwrite.
            if (_leaguePrizes == null)
                _leaguePrizes = new ContestLeaguePrizesInfo[prizesTbl.RowsCount];
            for (int i = 0; i < prizesTbl.RowsCount; ++i)
            {
                ContestLeaguePrizesInfo leaguePrize = prizesTbl.ReadLeagueInfo(i);
                if (leaguePrize != null)
                {
                    _leaguePrizes[i] = leaguePrize;
                }
            }
        }

        private void LoadPremierLeaguePrizesConfig(ContestPremierLeaguePrizesTable leaguesTbl)
        {
            _premierLeaguePrizes = leaguesTbl.ReadLeagueInfo();
        }

        //получаем данные об игроках с ранками рядом с нами
        public SaveMePopupInfo GetNotSavedRankInfo()
	    {
	        var ratesNearToPlayer = LeaderboardController.PlayerContestRates;
	        SaveMePopupInfo result = new SaveMePopupInfo();

	        // With no neighbour data, only totals are filled. Ranks stay 0 and the points come
	        // from the stored contest score, not the session.
	        if (ratesNearToPlayer == null || ratesNearToPlayer.Length == 0)
	        {
	            result.NewRank = 0;
	            result.CurRank = 0;
	            result.AvatarUid = string.Empty;
	            result.AvatarUrl = string.Empty;
	            result.Online = false;
	            if (LeaderboardController.ContestScore != null)
	                result.CurPoints = (uint)LeaderboardController.ContestScore.Value;
	            result.Multiplier = Session.Multiplier;
	            result.SavedPoints = Session.SavedItemCount;
	            result.Whistles = Inventory.Whistles;
	            return result;
	        }

	        String playerUid = SdkMain.Accounts.MainAccount.User.Id;

            int positionInArray;
	        long positionInRates;
	        float playerContestScore;

            var score = ratesNearToPlayer.FirstOrDefault(s => s.Player.Id == playerUid);

            // If the player is not among the neighbours, they are placed just below the last entry
            // with a score of 0.
            if (score == null)
            {
                positionInArray = ratesNearToPlayer.Length;
                positionInRates = ratesNearToPlayer[ratesNearToPlayer.Length - 1].Rank + 1;
                playerContestScore = 0;
                result.CurRank = 0;
            }
            else
            {
                // The index comes from rank offsets, so the array is taken as consecutive ranks
                // from its first entry. For example, first rank 40 and player rank 43 give index
                // 3.
                positionInArray = (int)(score.Rank - ratesNearToPlayer[0].Rank);
                positionInRates = score.Rank;
                playerContestScore = score.Value;
                result.CurRank = (uint)positionInRates;
            }

	        // Scanning starts at the entry directly above the player.
	        positionInArray--;

            // Walks upward past entries whose score is below the projected score, then steps back
            // one to the highest entry overtaken. For example, with values [500, 300, 200] above a
            // player at 150 and 100 current items, the projected score is 250. 200 is passed, 300
            // stops the scan, and the result is the index of 200. Reaching -1 means everyone shown
            // would be passed, giving index 0.
            while (positionInArray >= -1)
	        {
	            if (positionInArray < 0 || ratesNearToPlayer[positionInArray].Value >= playerContestScore + Session.CurrItemCount)
	            {
                    positionInArray++;
	                break;
	            }
                positionInArray--;
	        }

	        // Back at the player's own slot means no one is overtaken: new and current rank are
	        // equal, and the avatar fields keep their defaults.
	        if (positionInArray >= ratesNearToPlayer.Length)
	        {
	            result.NewRank = (uint)positionInRates;
	            result.CurRank = (uint)positionInRates;
                return result;
	        }
	        result.NewRank = (uint)ratesNearToPlayer[positionInArray].Rank;
	        result.CurRank = (uint)positionInRates;
	        result.AvatarUid = ratesNearToPlayer[positionInArray].Player.Id;
	        result.AvatarUrl = ratesNearToPlayer[positionInArray].Player.GetAvatarURL();
	        // The overtaken player counts as online only when the service is reachable and they
	        // were seen within the last 600 seconds.
	        result.Online = SdkMain.Reachability.IsBratetorReachable() &&
	                        (DateTime.UtcNow - ratesNearToPlayer[positionInArray].Player.LastSeenAt).TotalSeconds <
	                        600;
	        // Here the points are the session's current items, unlike the empty case, which uses
	        // the leaderboard score.
	        result.CurPoints = Session.CurrItemCount;
	        result.Multiplier = Session.Multiplier;
	        result.SavedPoints = Session.SavedItemCount;
	        result.Whistles = Inventory.Whistles;
	        return result;
	    }

      /// <summary>
      /// Each leaderboard update refreshes the nearest contest and tries to open a session. The
      /// league map is rebuilt only when the stage changed and both the league config and a
      /// competition exist.
      /// </summary>
      private void OnLeaderboardReceived(bool stageChanged)
        {
            SetNearestContest();
            if (Session == null)
            {
                StartSession();
            }
            if(_leagues != null && _leagues.Any() && LeaderboardController.Competition != null && stageChanged)
            {
                // The league-change popup is only raised mid-run, not at the start of a new
                // period, and only when a previous stage is known. A null current stage counts as
                // league 0, the premier league.
                if (!LeaderboardController.NewPeriodStarted && LeaderboardController.PrevStage != null && GameState.IsRunning)
                {
                    var newLeagueId = LeaderboardController.CurrentStage == null ? 0 : LeaderboardController.CurrentStage.Number;
                    var currLeagueId = LeaderboardController.PrevStage.Number;

                    if (newLeagueId != currLeagueId)
                    {
                        var info = new ShowChangeLeagueInfo();

                        var currLeague = _leagues.FirstOrDefault(l => l.EventID == LeaderboardController.Competition.Id && l.LeagueID == currLeagueId);
                        info.PrevColor = currLeague.Color;
                        info.PrevName = Localization.Get(currLeague.Name_Key);

                        var newLeague = _leagues.FirstOrDefault(l => l.EventID == LeaderboardController.Competition.Id && l.LeagueID == newLeagueId);
                        info.CurrName = Localization.Get(newLeague.Name_Key);
                        info.CurrColor = newLeague.Color;
                        LeaguesChangeSignal.Dispatch(info);
                    }
                }
                // The map is rebuilt from scratch, so the Current, Finished and RewardReceived
                // flags always reflect the latest stages.
                _current_event_leagues.Clear();

                ContestLeagueInfo lastLeague = null;
                ContestLeagueInfo currentPremierLeague = null;
                int lastLeagueId = 0;

                foreach (var league in _leagues.Where(l=>l.EventID == LeaderboardController.Competition.Id ))
                {
                    // League ID 0 is the premier league, which has no stage. It is current when
                    // the competition has no current stage, and its winning places span all
                    // premier prize bands. For example, bands 1-3 and 4-10 give 1 to 10.
                    if(league.LeagueID == 0)
                    {
                        currentPremierLeague = new ContestLeagueInfo
                        {
                            Name = league.Name_Key,
                            Color = league.Color
                        };
                        if (LeaderboardController.Competition.CurrentStage == null)
                        {
                            currentPremierLeague.Current = true;
                            _currentLeagueColor = league.Color;
                            _currentLeagueId = 0;
                        }
                        currentPremierLeague.EndingDate = LeaderboardController.CurrentPeriodEndingTime;

                        //получим призы
                        var prizes = GetPremierLeaguePrizesInfo();
                        if (prizes != null && prizes.Count > 0)
                        {
                            currentPremierLeague.PosToWinFrom = prizes.Min(p => p.PlacesFrom);
                            currentPremierLeague.PosToWinTo = prizes.Max(p => p.PlacesTo);
                        }
                        _current_event_leagues.Add(0, currentPremierLeague);
                        continue;
                    }
                    // Every other league is matched to the competition stage with the same Number.
                    // A league with no such stage is left out of the map.
                    foreach (var stage in LeaderboardController.Competition.Stages)
                    {
                        if (league.LeagueID == stage.Number)
                        {
                            ContestLeagueInfo info = new ContestLeagueInfo
                            {
                                RewardLots = new List<ShopLot>(),
                                Name = league.Name_Key,
                            };
                            // Lots from every prize row for this event, league and period are
                            // turned into ShopLot objects through the shop.
                            var rewardConfigs = _leaguePrizes.FindReward(league.EventID, league.LeagueID, LeaderboardController.Competition.Period);
                            foreach (var pr in rewardConfigs)
                            {
                                foreach (var lot in pr.RewardLots)
                                {
                                    info.RewardLots.Add(Shop.GetLot(lot));
                                }

                            }
                            info.ID = league.LeagueID;
                            info.Color = league.Color;
                            info.Current = stage.IsCurrent;
                            if (stage.IsCurrent)
                            {
                                _currentLeagueColor = league.Color;
                                _currentLeagueId = league.LeagueID;
                            }
                            info.Finished = stage.State == CompetitionStageState.Closed;

                            info.RewardReceived = IsLeaguePrizesReceived(league.LeagueID, LeaderboardController.Competition.Period);
                            // In a stage league, ranks 1 through the stage's RequiredRank win.
                            info.PosToWinFrom = 1;
                            info.PosToWinTo = stage.RequiredRank;
                            if (info.Current)
                            {
                                // The current stage uses the controller's live ending time. Other
                                // stages use their own stored date.
                                info.EndingDate = LeaderboardController.CurrentStageEndingTime;
                            }
                            else
                            {
                                info.EndingDate = stage.EndingDate;
                            }
                            info.RemainingTime = stage.RemainingTime;
                            info.FinishedRank = stage.PlayerRank;
                            if (lastLeague == null || league.LeagueID > lastLeagueId)
                            {
                                lastLeagueId = league.LeagueID;
                                lastLeague = info;
                            }
                            _current_event_leagues.Add(league.LeagueID, info);

                            break;
                        }
                    }
                    
                }
                if (stageChanged)
                {
                    // Once the map is rebuilt, works out again which finished league still has
                    // unclaimed rewards.
                    UpdateNextLeagueInfo();
                }
            }
        }

        public int GetCurrentLeagueColor()
        {
            return _currentLeagueColor;
        }

        private void SetNearestContest()
        {
            if (LeaderboardController.Competition == null || _contestsInfo == null)
                return;

		    // If several contests share the competition ID, the last one wins. Initialized is
		    // raised only when NearestContest was null before this assignment.
		    foreach (var contestInfo in _contestsInfo.Where(contestInfo => contestInfo.ID == LeaderboardController.Competition.Id))
		    {
		        var nearestContestConfigNull = NearestContest == null;
			    NearestContest = contestInfo;
			    if (nearestContestConfigNull)
			    {
				    Initialized.Dispatch();
			    }
		    }
        }

        /// <summary>
        /// Does nothing when no league is pending. Only the first three lot IDs are reported to
        /// stats, but every lot is granted.
        /// </summary>
        public void GiveNextContestRewards(Action callback)
        {
            if (_nextLeagueInfo != null)
            {
				int reward1 = 0;
				int reward2 = 0;
				int reward3 = 0;

				var lots = _nextLeagueInfo.RewardLots;
				var i = 0;
				foreach (var lot in lots)
				{
					i++;
					switch (i)
					{
						case 1:
							reward1 = lot.Id;
							break;
						case 2:
							reward2 = lot.Id;
							break;
						case 3:
							reward3 = lot.Id;
							break;
					}
				}

				var league = LeaderboardController.Competition.Stages.FirstOrDefault(st => st.Number == _nextLeagueInfo.ID);
				if (league != null)
				{
					// Whole days since the period started. For example, 2 days and 20 hours gives
					// 2.
					var statReward = (DateTime.UtcNow - LeaderboardController.CurrentPeriodStartDate).Days;
					StatsSender.SendContestRewardStat(
						LeaderboardController.Competition.Period,
						statReward,
						reward1,
						reward2,
						reward3,
						_nextLeagueInfo.ID,
						_nextLeagueInfo.Name,
						league.PlayerRank,
						league.PlayerScore,
						ContestStartMultiplier
					);
				}
                

                // The league is marked received and saved to the received list before
                // UpdateNextLeagueInfo runs, so the next pending league, if any, takes its place.
                _nextLeagueInfo.RewardReceived = true;
                AddLeaguePrizeToReceived(_nextLeagueInfo.ID, LeaderboardController.Competition.Period);
                ClaimPrizes(_nextLeagueInfo.FinishedRank == 1 ? ContestRewardType.Gold : ContestRewardType.Silver, lots, callback);
                UpdateNextLeagueInfo();
                Save();
                ContestRewardReceivedSignal.Dispatch(lots);
            }
        }

        /// <summary>
        /// Same flow as GiveNextContestRewards, but for a league chosen by the caller.
        /// </summary>
        public void GiveContestRewards(ContestLeagueInfo leagueInfo, Action callback)
        {
            int reward1 = 0;
			int reward2 = 0;
			int reward3 = 0;

			var lots = leagueInfo.RewardLots;
			var i = 0;
			foreach (var lot in lots)
			{
			    i++;
			    switch (i)
				{
					case 1:
						reward1 = lot.Id;
						break;
					case 2:
						reward2 = lot.Id;
						break;
					case 3:
						reward3 = lot.Id;
						break;
				}
			}
			
			var league = LeaderboardController.Competition.Stages.FirstOrDefault(st => st.Number == leagueInfo.ID);
			if (league != null)
			{
				var statReward = (DateTime.UtcNow - LeaderboardController.CurrentPeriodStartDate).Days;
				StatsSender.SendContestRewardStat(
					LeaderboardController.Competition.Period,
					statReward,
					reward1,
					reward2,
					reward3,
					leagueInfo.ID,
					leagueInfo.Name,
					league.PlayerRank,
					league.PlayerScore,
					ContestStartMultiplier
				);
			}

            // Gold is used only when the league was finished in first place.
            leagueInfo.RewardReceived = true;
            AddLeaguePrizeToReceived(leagueInfo.ID, LeaderboardController.Competition.Period);
            ClaimPrizes(leagueInfo.FinishedRank == 1 ? ContestRewardType.Gold : ContestRewardType.Silver, lots, callback);
            UpdateNextLeagueInfo();
            Save();
            ContestRewardReceivedSignal.Dispatch(lots);
        }

        public bool GiveLastPeriodLeagueContestRewards(Action callback)
        {
            // Returns false, granting nothing, when no previous-period prizes are due.
            var prizes = GetLastPeriodLeaguePrizes();
            if (prizes == null || prizes.Count == 0)
                return false;
            int reward1 = 0, reward2 = 0, reward3 = 0;

            var lots = new List<ShopLot>();
            var i = 0;
            foreach (var lot in prizes)
            {
                // Prize entries are lot IDs, so each is resolved through the shop. The resolved ID
                // is what goes to stats.
                var temp = Shop.GetLot(lot);
                lots.Add(temp);
                i++;
                switch (i)
                {
                    case 1:
                        reward1 = temp.Id;
                        break;
                    case 2:
                        reward2 = temp.Id;
                        break;
                    case 3:
                        reward3 = temp.Id;
                        break;
                }
            }

            ContestLeagueInfo league;
            // Stats use the current map's entry for the last-period league ID and are skipped when
            // that league is not in the map.
            _current_event_leagues.TryGetValue(LastPeriodPrizeLeague.LeagueId, out league);
            if (league != null)
            {
                var statReward = (DateTime.UtcNow - LeaderboardController.CurrentPeriodStartDate).Days;
                StatsSender.SendContestRewardStat(
                    LeaderboardController.Competition.Period,
                    statReward,
                    reward1,
                    reward2,
                    reward3,
                    league.ID,
                    league.Name,
                    LastPeriodPrizeLeague.Rank,
                    LastPeriodPrizeLeague.Score,
                    ContestStartMultiplier
                );
            }
            // The stored result and due flag are cleared before the grant. The lots gathered above
            // are still used for ClaimPrizes and the signal.
            LastPeriodPrizeLeague = LeagueResult.Empty;
            UpdateLastPeriodLeaguePrizes();
            LastPeriodPrizeIsDue = false;
            ClaimPrizes(ContestRewardType.Premier, lots, callback);

            Save();
            ContestRewardReceivedSignal.Dispatch(lots);
            return true;
        }

        /// <summary>
        /// Premier results (league 0) find their medal through the rank band; other leagues use the
        /// first prize row for that league and period. No medal ID or registry entry means nothing
        /// happens.
        /// </summary>
        public void GiveMedal(string competitionId, int period, LeagueResult result)
        {
            string medalId = null;
            if (result.LeagueId == 0)
            {
                var prize = GetPremierLeaguePrize(competitionId, period, result.Rank);
                if (prize != null)
                    medalId = prize.MedalID;
            }
            else
            {
                var prize = _leaguePrizes.FindReward(competitionId, result.LeagueId, period).FirstOrDefault();
                if (prize != null)
                    medalId = prize.MedalID;
            }

            if(medalId != null)
            {
                var medal = MedalsRegistry.GetMedal(medalId);
                if (medal != null)
                {
                    // The new medal is added only if its priority beats every owned medal. For
                    // example, owned priorities 2 and 5 with a new medal of 4 means it is not
                    // added. With no owned medals, the maximum stays int.MinValue, so any medal
                    // passes.
                    int maxMedalPriority = int.MinValue;
                    var ownedMedals = SdkMain.Accounts.MainAccount.User.GetMedals();
                    foreach (var ownedMedalID in ownedMedals)
                    {
                        var ownedMedal = MedalsRegistry.GetMedal(ownedMedalID);
                        if (ownedMedal != null && ownedMedal.Priority > maxMedalPriority)
                        {
                            maxMedalPriority = ownedMedal.Priority;
                        }
                    }
                    int medalPriority = medal.Priority;
                    if (medalPriority > maxMedalPriority)
                    {
                        AddNewMedal(medalId);
                    }
                    // The medal is persisted as unsent before the send, so a lost session still
                    // re-sends it from Init.
                    UnsentMedals = UnsentMedals.Append(medalId);
                    SendMedal(medalId);
                }
            }
        }
        /// <summary>
        /// Only the head task runs. When a task finishes, it removes itself and starts the next, so
        /// metadata updates go out one at a time in queue order.
        /// </summary>
        private readonly List<BasicTask> _sendMedalTasksQueue = new List<BasicTask>();
        private void SendMedal(string medalID)
        {
            var task = new BasicTask();
            task.Action = () =>
            {
                SdkMain.Accounts.ModifyAccountMetadata(
                    SdkMain.Accounts.MainAccount,
                    data =>
                    {
                        IncrementMedalsCount(medalID, data);
                    }).RetryIfFailed()
                    .NotifyWhenFinished(t =>
                    {
                        // Remove drops only one occurrence, so a medal ID queued twice needs a
                        // successful send for each copy.
                        if (t.Success)
                        {
                            var temp = UnsentMedals.ToList();
                            temp.Remove(medalID);
                            UnsentMedals = temp;
                        }

                        // Finishing the wrapper task with the metadata result lets the queue move
                        // to the next medal.
                        task.Finish(t.Success, t.ErrorMessage);
                    });
            };
            task.NotifyWhenFinished(t =>
            {
                _sendMedalTasksQueue.Remove(task);
                if (_sendMedalTasksQueue.Count > 0)
                    _sendMedalTasksQueue[0].Start();
            });
            _sendMedalTasksQueue.Add(task);
            if (_sendMedalTasksQueue.Count == 1)
                task.Start();
        }

        private void ResentUnsentMedals()
        {
            // Each send removes its ID only on success, so failed sends stay stored for the next
            // Init.
            foreach (var medalID in UnsentMedals)
            {
               SendMedal(medalID);
            }
        }

        private void IncrementMedalsCount(string medalID, IDictionary<string, object> data)
        {
            // A missing "medals" entry, or one that is not a string-to-object dictionary, is
            // replaced by a new dictionary.
            var medals = data.ContainsKey("medals") ? data["medals"] as Dictionary<string, object> : null;

            if (medals == null)
            {
                medals = new Dictionary<string, object>();
            }

            // Convert.ToInt32 accepts whatever numeric type the stored count has. For example, a
            // stored 2 becomes 3.
            var count = medals.ContainsKey(medalID) ? Convert.ToInt32(medals[medalID]) : 0;
            count++;
            medals[medalID] = count;            

            data["medals"] = medals;
        }

        private IEnumerable<string> UnsentMedals
        {
            get
            {
                // IDs are stored joined by commas, and empty pieces are dropped on read. Each
                // write saves PlayerPrefs at once.
                return PlayerPrefs.GetString(UnsentMedalsKey, string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            }
            set
            {
                PlayerPrefs.SetString(UnsentMedalsKey, string.Join(",", value.ToArray()));
                PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// Each lot becomes one bag gift in the cup bag for the reward type. Once all gifts are
        /// queued, the bag opening starts and the callback, if given, runs when it ends.
        /// </summary>
        public void ClaimPrizes(ContestRewardType type, List<ShopLot> shopLots, Action callback)
        {
            foreach (var lot in shopLots)
            {
	            var bagId = string.Empty;
	            switch (type)
	            {
		            case ContestRewardType.Silver:
			            bagId = "CupSilver";
			            break;
		            case ContestRewardType.Gold:
			            bagId = "CupGold";
			            break;
		            case ContestRewardType.Premier:
			            bagId = "CupPremier";
			            break;
	            }

	            var gift = new BagGift
	            {
		            Count = lot.Amount,
		            BagName = bagId,
		            Prefab = bagId
	            };
	            // An ObjId not listed here leaves the gift type at its default value.
	            switch (lot.ObjId)
	            {
		            case "Gold":
			            gift.Gift = BagGiftType.Money;
			            break;
					case "Toot":
						gift.Gift = BagGiftType.Toot;
			            break;
					case "Shields":
						gift.Gift = BagGiftType.Shield;
			            break;
					case "SuperKick":
						gift.Gift = BagGiftType.SuperKick;
			            break;
					case "Scorebonus":
						gift.Gift = BagGiftType.ScoreMultiplierX5;
			            break;
	            }

				// Display colours come from the generator by the gift type's name: the key is the
				// name colour and the value is the count colour.
				var nameAndCountColors = GiftGenerator.GetShowParams(gift.Gift.ToString());
			    gift.NameColor = nameAndCountColors.Key;
			    gift.CountColor = nameAndCountColors.Value;

	            gift.Name = gift.Gift.ToString();

				GameState.AddBagGift(gift);
            }
            BagGiftOpeningController.StartOpening(() =>
            {
                if (callback != null)
                    callback.Dispatch();
            }, false);
        }

        /// <summary>
        /// Handlers produced by the ContestSession constructor. They are kept so CloseSession can
        /// unsubscribe the same delegates.
        /// </summary>
        private Action _sessionSaveAction, _sessionEarnAction;

        public void CloseSession()
        {
            // Removed even with no session, so a start-game wait left by OnStartGameSignal ends
            // with the run.
            SessionChanged -= OnStartGame;
            if (Session == null)
                return;
            LastRunSavedItems = Session.SavedItemCount;
            PlayerCollisionController.ContestCheckPointPassed -= _sessionSaveAction;
            PlayerCollisionController.ContestItemEarned -= _sessionEarnAction;
            // Listeners get the old session and null before the field is cleared.
            SessionChanged.Dispatch(Session, null);
            Session = null;
            _sessionEarnAction = _sessionSaveAction = null;
        }

        /// <summary>
        /// Non-null only between StartSession and CloseSession.
        /// </summary>
        internal IContestSession Session { get; private set; }
        /// <summary>
        /// Arguments are the previous session and the new one, either of which may be null.
        /// </summary>
        internal event Action<IContestSession, IContestSession> SessionChanged;

        private void UpdateLastPeriodLeaguePrizes()
        {
            // The list becomes null unless there is a competition and a due last-period result
            // with a nonzero rank, plus prize config for the league kind of that result.
            if(LeaderboardController.Competition == null || 
                !LastPeriodPrizeLeague ||
                !LastPeriodPrizeIsDue || 
                LastPeriodPrizeLeague.Rank == 0 ||
                (_premierLeaguePrizes == null && LastPeriodPrizeLeague.LeagueId == 0) ||
                (_leaguePrizes == null && LastPeriodPrizeLeague.LeagueId > 0))
            {
                _lastPeriodLeaguePrizesList = null;
                return;
            }
            
            long rank = LastPeriodPrizeLeague.Rank;
            var competition = LeaderboardController.Competition;

            if (LastPeriodPrizeLeague.LeagueId == 0)
            {
                // Prizes come from the previous period. Premier prizes use the rank band, and
                // other leagues use the first matching prize row. A missing prize gives null.
                var r = GetPremierLeaguePrize(competition.Id, competition.Period - 1, rank);
                _lastPeriodLeaguePrizesList = r.Return(x => x.RewardLots, null);
            }
            else
            {
                var leaguePrizes = _leaguePrizes.FindReward(competition.Id, LastPeriodPrizeLeague.LeagueId, competition.Period - 1).FirstOrDefault();
                _lastPeriodLeaguePrizesList = leaguePrizes.Return(x => x.RewardLots, null); 
            }
        }

        public bool IsPremierLeagueWon(string competitionId, int period, long rank)
        {
            // True when the rank falls in any premier prize band for that competition and period.
            return GetPremierLeaguePrize(competitionId, period, rank) != null;
        }

        private PremierLeaguePrizes GetPremierLeaguePrize(string competitionId, int period, long rank)
        {
            var prizes = _premierLeaguePrizes.GetRewardLots(competitionId, period);

            if (prizes != null)
            {
                for(int i = 0; i < prizes.Count; i++)
                {
                    var p = prizes[i];
                    // Bounds are inclusive, and the first matching band wins. For example, with
                    // bands 1-1 and 2-5, rank 3 returns the second band.
                    if (rank >= p.PlacesFrom && rank <= p.PlacesTo)
                        return p;
                }
            }
            return null;
        }    

        public List<int> GetLastPeriodLeaguePrizes()
        {
            return _lastPeriodLeaguePrizesList;
        }

        /// <summary>
        /// Owning a new character can change the inventory's start multiplier, so an open session
        /// picks up the new value.
        /// </summary>
        private void OnCharacterOwned(string characterName)
        {
            if (Session != null)
            {
                Session.ChangeStartMultiplier(Inventory.ContestStartMultiplier);
            }
        }

        private void UpdateNextLeagueInfo()
        {
            bool found = false;
            foreach (var league in _current_event_leagues)
            {
                // Takes the lowest league ID that is finished, unclaimed and has lots. Premier
                // entries carry no RewardLots, so they are never chosen here.
                if (league.Value.Finished && !league.Value.RewardReceived && league.Value.RewardLots != null && league.Value.RewardLots.Count > 0)
                {
                    _nextLeagueInfo = league.Value;
                    found = true;
                    break;
                }
            }
            if (!found)
            {
                _nextLeagueInfo = null;
            }
        }

        public bool CanGetLeaguePrize()
        {
            return _nextLeagueInfo != null;
        }

        public bool CanGetLastPeriodLeaguePrizes()
        {
            return _lastPeriodLeaguePrizesList != null && _lastPeriodLeaguePrizesList.Count > 0;
        }

        private void OnLastPeriodRankChanged()
        {
            // During a run, when a final league is known for the last period, dispatches a
            // league-change popup from that league to the current one. Null current stage counts
            // as league 0.
            if(GameState.IsRunning && LastPeriodFinalLeague)
            {
                var info = new ShowContestResultInfo();
                info.PlayerName = RalneVan.SdkMain.Accounts.MainAccount.User.GetName(true);
                info.PlayerRank = LastPeriodFinalLeague.Rank;
                ContestLeagueConfigInfo league =
                    _leagues.First(l => l.EventID == LeaderboardController.Competition.Id && l.LeagueID == LastPeriodFinalLeague.LeagueId);
                info.PrevColor = league.Color;

                int currLeagueId = LeaderboardController.Competition.CurrentStage == null
                    ? 0
                    : LeaderboardController.Competition.CurrentStage.Number;

                ContestLeagueConfigInfo curLeague =
                    _leagues.First(l => l.EventID == LeaderboardController.Competition.Id && l.LeagueID == currLeagueId);

                info.CurrColor = curLeague.Color;
                info.CurrName = Localization.Get(curLeague.Name_Key);

                LeaguesChangeSignal.Dispatch(info);           
            }
            // The prize list is recomputed on every rank change, whether or not a run is active.
            UpdateLastPeriodLeaguePrizes();
            LastPeriodLeaguePrizesUpdated.Dispatch();
        }

		private void OnStartRunSignal()
        {
			StartSession();
		}

		/// <summary>
		/// If the contest is ready, the run is flagged as a contest run at once. Otherwise
		/// OnStartGame waits for session changes and removes itself once the contest becomes ready.
		/// </summary>
		private void OnStartGameSignal(bool skipParkur)
        {
			if (ContestReady)
            {
                GameState.IsRunContestActive = true;
				return;
			}
			SessionChanged += OnStartGame;
		}

        private void OnStartGame(IContestSession arg1, IContestSession arg2)
        {
            if (ContestReady)
            {
                SessionChanged -= OnStartGame;
                GameState.IsRunContestActive = true;
            }
        }

		private void StartSession()
		{
			// The guard means repeated run starts or leaderboard updates never replace an open
			// session.
			if (ContestReady && Session == null)
			{
			    var multiplier = ContestStartMultiplier;
				Session = new ContestSession(out _sessionEarnAction, out _sessionSaveAction, 0, multiplier, 100);
				SessionChanged.Dispatch(null, Session);
				// Handlers are attached after listeners learn of the new session, so the first
				// checkpoint or item event reaches an announced session.
				PlayerCollisionController.ContestCheckPointPassed += _sessionSaveAction;
				PlayerCollisionController.ContestItemEarned += _sessionEarnAction;
                UpdateLastPeriodLeaguePrizes();
                LastPeriodLeaguePrizesUpdated.Dispatch();
			}
		}


        /// <summary>
        /// Adds the current session's items as clovers for the nearest contest and current period,
        /// and to the leaderboard's overall contest score. Nothing happens without both a contest
        /// and a session.
        /// </summary>
        public void SaveContestItemsCount()
        {
            if(NearestContest != null && Session != null)
            {
                Inventory.AddClovers(NearestContest.ID, (int)Session.CurrItemCount, CurrentCompetitionPeriod, true);
                LeaderboardController.AddToOverallContestScore(Session.CurrItemCount);
            }
        }

		/// <summary>
		/// Each run end closes the session, which also records LastRunSavedItems.
		/// </summary>
		private void OnEndRunSignal()
		{
			CloseSession();
		}
    }
}
