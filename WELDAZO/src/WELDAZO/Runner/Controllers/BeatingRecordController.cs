/*
 * Tracks the scores the player can still beat during a run and sends HUD states for them. One
 * track follows a local list of fake, friend and own high scores and counts down to the next one
 * above the run score. The other follows the contest leaderboard, moving a locally kept rank,
 * index and score as contest items are earned and as fresh rates arrive. Init must run first to
 * attach the start, tutorial, game-over and collision handlers. Each run start then resets state
 * and subscribes to HUD and leaderboard events, and game over removes those subscriptions again.
 */
using WELDAZO.Runner.Model;
using UnityEngine;
using System.Linq;
using WELDAZO.Runner.Signals;
using System.Collections.Generic;
using WELDAZO.Runner.Controllers;
using WELDAZO.Runner.Utility;
using WELDAZO.Runner.Views.Params;
using RalneVan;
using RalneVan.Leaderboards;

namespace WELDAZO.Runner.Controllers
{
  public class BeatingRecordController : IBeatingRecordController
  {
    /// <summary>
    /// Value of the next score to beat in the local list, or -1 when no higher score is left.
    /// </summary>
    private int _currentBeatingRecord;
    private long _lastOvertakenRank;
    /// <summary>
    /// Player's contest rank as tracked locally; 0 means it is not known yet, and contest updates
    /// are skipped until it is set.
    /// </summary>
    private long _myRank;
    /// <summary>
    /// Index of the player's entry in _contestRates, so _myIndex - 1 is the entry just above them.
    /// </summary>
    private int _myIndex;
    /// <summary>
    /// Player's contest score, advanced locally by earned multipliers ahead of any server refresh.
    /// </summary>
    private uint _myScore;

    private IScore _playerScore;
    /// <summary>
    /// Last contest leaderboard received, in the order it was delivered; set to null whenever the
    /// stage changes.
    /// </summary>
    private IScore[] _contestRates;

    [Inject]
    public GameOverSignal GameOverSignal { get; set; }

    [Inject]
    public IGameState GameState { get; set; }

    [Inject]
    public HudChangeSignal HudChangeSignal { get; set; }

    [Inject]
    public AddBeatingStateSignal AddBeatingStateSignal { get; set; }

    [Inject]
    public StartGameSignal StartGameSignal { get; set; }

    [Inject]
    public UpdateBeatingRecordSignal UpdateRecordSignal { get; set; }

    [Inject]
    public ILeaderboardController LeaderboardController { private get; set; }

    [Inject]
    public IRunnerFacebookHelper FacebookHelper { private get; set; }

    [Inject]
    public WELDAZO.Runner.Signals.TutorialFinished TutorialFinishedSignal { private get; set; }

    [Inject]
    public WELDAZO.Runner.Commands.PlayerCollisionController PlayerCollisionController { private get; set; }

    [Inject]
    public ContestController ContestController { private get; set; }

    /// <summary>
    /// Registers the entry points only; HUD and leaderboard handlers are attached per run in
    /// InitOnStartRun.
    /// </summary>
    public void Init()
    {
      StartGameSignal.AddListener(OnStartGame);
      GameOverSignal.AddListener(OnGameOver);
      PlayerCollisionController.ContestItemEarned += OnContestItemEarned;
      TutorialFinishedSignal.AddListener(OnTutorialFinished);
    }

    private void OnTutorialFinished(bool finished)
    {
      InitOnStartRun();
    }

    /// <summary>
    /// Detaches the per-run handlers that InitOnStartRun attached.
    /// </summary>
    private void OnGameOver()
    {
      HudChangeSignal.RemoveListener(OnHudChange);
      LeaderboardController.PlayerContestRatesReceived -= OnPlayerContestRatesReceived;
      LeaderboardController.LeaderboardReceived -= OnLeaderboardReceived;
    }

    private void OnHudChange(HudUpdateParams foo)
    {
      // Points still needed to reach the record, never negative. For example, a record of 300 and
      // a run score of 250 gives 50, and a run score of 320 gives 0.
      var nextVal = Mathf.Clamp(_currentBeatingRecord - GameState.RunScore, 0, _currentBeatingRecord);
      UpdateRecordSignal.Dispatch(nextVal);

      if (nextVal <= 0)
      {
        // Once the record is reached, the next target is the smallest listed score above the
        // current run score.
        SetNextRecord(GameState.RunScore);
        // SetNextRecord leaves -1 when nothing higher exists, so the countdown stops.
        if (_currentBeatingRecord < 0)
          HudChangeSignal.RemoveListener(OnHudChange);
      }
    }

    private void OnStartGame(bool skipParkour)
    {
      // Before the tutorial is finished the run is set up from OnTutorialFinished instead.
      if (!GameState.TutorialFinished)
        return;

      InitOnStartRun();
    }

    private void InitOnStartRun()
    {
      _myRank = 0;
      _myScore = 0;
      _lastOvertakenRank = 0;

      // Passing 0 picks the first target and marks it as the run-start ShowScores state.
      SetNextRecord(0);

      if (_currentBeatingRecord > 0)
        HudChangeSignal.AddListener(OnHudChange);

      // Passing true clears any stale contest state and reloads it from the leaderboard
      // controller's current rates.
      OnPlayerContestRatesReceived(true);
      LeaderboardController.PlayerContestRatesReceived += OnPlayerContestRatesReceived;
      LeaderboardController.LeaderboardReceived += OnLeaderboardReceived;
    }

    private void SetNextRecord(int current)
    {
      _currentBeatingRecord = -1;
      // The list is sorted highest first, so the last entry above current is the closest one. For
      // scores 500, 300 and 100 with current 150, this picks 300.
      var nextScore = GetScoreRates().LastOrDefault(score => score.Value > current);

      if (nextScore != null)
      {
        _currentBeatingRecord = (int)nextScore.Value;

        HUDBeatingScoreParams nextRecordParams = new HUDBeatingScoreParams
          ((uint)Mathf.Clamp(_currentBeatingRecord - GameState.RunScore, 0, _currentBeatingRecord),
                              IsPlayerOnline(nextScore));

        if (current == 0)
          AddNextState(new HUDBeatingState(HUDBeatingStateType.ShowScores, nextRecordParams), nextScore);
        else
          AddNextState(new HUDBeatingState(HUDBeatingStateType.ShowNextScores, nextRecordParams), nextScore);
      }
    }

    private void AddNextState(HUDBeatingState nextState, IScore score)
    {
      AddBeatingStateSignal.Dispatch(nextState, score);
    }

    private void OnContestItemEarned()
    {
      // Contest progress is shown only after the rates have been loaded and the player's rank is
      // known.
      if (_contestRates == null || _myRank == 0)
        return;

      ShowContestScores(ContestController.Session.Multiplier);

    }

    /// <summary>
    /// Spends the multiplier on the entries above the player one at a time and recurses after each
    /// overtake. When showScores is true the loop runs once even with a multiplier of 0.
    /// </summary>
    private void ShowContestScores(uint multiplier, bool showScores = false)
    {
      IScore nextScore;

      int leaguesColor = ContestController.GetCurrentLeagueColor();

      HUDBeatingContestScoreParams nextRecordParams = null;

      // At rank 1 there is nobody to chase, so the multiplier is added to the player's own shown
      // score.
      if (_myRank == 1)
      {
        nextScore = _playerScore;

        nextRecordParams = new HUDBeatingContestScoreParams();
        nextRecordParams.Color = leaguesColor;
        nextRecordParams.Rank = 1;
        nextRecordParams.Online = IsPlayerOnline(nextScore);
        nextRecordParams.ShowingScoreFrom = _myScore;
        nextRecordParams.ShowingScore = nextRecordParams.ShowingScoreFrom + multiplier;
        _myScore += multiplier;

        AddNextState(new HUDBeatingState(HUDBeatingStateType.ShowContestScores, nextRecordParams), nextScore);
      }
      else
      {
        while (multiplier > 0 || showScores)
        {
          nextRecordParams = new HUDBeatingContestScoreParams();
          nextRecordParams.Color = leaguesColor;

          showScores = false;

          // The target is the entry just above the player.
          nextScore = _contestRates[_myIndex - 1];

          nextRecordParams.Online = IsPlayerOnline(nextScore);
          // Points needed to pass the target, one more than the gap. For example, at 90 against
          // 100 this gives 11.
          nextRecordParams.ShowingScoreFrom = (uint)Mathf.Clamp(nextScore.Value - _myScore + 1, 0, nextScore.Value + 1);
          // With 11 needed and a multiplier of 20, the else branch runs: the score becomes 101, 9
          // points are carried over, and the rank goes up.
          if (nextRecordParams.ShowingScoreFrom > multiplier)
          {
            nextRecordParams.ShowingScore = nextRecordParams.ShowingScoreFrom - multiplier;
            _myScore += multiplier;
            multiplier = 0;
          }
          else
          {
            nextRecordParams.ShowingScore = 0;
            _myScore += nextRecordParams.ShowingScoreFrom;
            multiplier -= nextRecordParams.ShowingScoreFrom;
          }

          nextRecordParams.Rank = (uint)nextScore.Rank;

          AddNextState(new HUDBeatingState(HUDBeatingStateType.ShowContestScores, nextRecordParams), nextScore);

          // A remaining score of 0 means the target was passed. The player moves up one place, the
          // passed entry is shown one rank lower, and the leftover multiplier is applied against
          // the next entry up.
          if (nextRecordParams.ShowingScore == 0)
          {
            HUDBeatingContestScoreParams upPositionParams = new HUDBeatingContestScoreParams(nextRecordParams);
            _myRank--;
            _myIndex--;
            upPositionParams.Rank++;

            AddNextState(new HUDBeatingState(HUDBeatingStateType.ShowContestScoresUpPosition, upPositionParams), nextScore);

            ShowContestScores(multiplier, true);

            break;
          }
        }
      }
    }

    private List<IScore> GetScoreRates()
    {
      // Local comparison list: fake rates, then friends, or only the local high score when there
      // are no friends.
      var rates = LeaderboardController.FakeRates.ToList();

      if (LeaderboardController.FriendsRates != null && LeaderboardController.FriendsRates.Length > 0)
      {
        if (SdkMain.Accounts.IsAuthenticated)
        {
          // The signed-in player's own friend entry is replaced with the local high score so that
          // their target uses the latest best.
          rates.AddRange(LeaderboardController.FriendsRates.Select(x => x.Player.Id != SdkMain.Accounts.MainAccount.User.Id ? x : new RatingPlaceRecordInfo
          {
            Value = GameState.HighScore,
            PlayerUid = x.Player.Id,
            AvatarURL = x.Player.GetAvatarURL(),
            PlayerLastSeenAt = x.Player.LastSeenAt
          }));
        }
        else
          rates.AddRange(LeaderboardController.FriendsRates);
      }
      else
      {
        rates.Add(new RatingPlaceRecordInfo
        {
          Value = GameState.HighScore,
          PlayerUid = string.Empty,
          AvatarURL = string.Empty
        });
      }
      // Sorted highest first; SetNextRecord relies on this order.
      return rates.OrderByDescending(score => score.Value).ToList();
    }

    private void OnPlayerContestRatesReceived(bool stageChanged)
    {
      if (stageChanged)
      {
        _contestRates = null;
        _myRank = 0;
        _myScore = 0;
      }

      // When no rates are available, the earlier _contestRates are kept, or null if the stage
      // changed.
      var rates = LeaderboardController.PlayerContestRates;

      if (rates == null)
        return;

      if (SdkMain.Accounts.IsAuthenticated)
      { 
        for (int i = 0; i < rates.Length; i++)
        {
          if (rates[i].Player.Id == SdkMain.Accounts.MainAccount.User.Id)
          {
            _playerScore = rates[i];
            // On the first load the rank, index and score come straight from the server entry.
            if (_myRank == 0)
            {
              _myIndex = i;
              _myRank = _playerScore.Rank;
              _myScore = (uint)_playerScore.Value;
            }
            else
            { 
              // Otherwise the locally advanced score is kept. The code walks upward from the
              // player's server position to the first entry that is not below that score and sits
              // just under it. If no such entry exists, the old rank and index stay.
              for (int j = i; j > 0; j--)
              {
                if (_myScore <= rates[j - 1].Value)
                {
                  _myIndex = j;
                  _myRank = rates[j - 1].Rank + 1;
                  break;
                }
              }
            }
            break;
          }
        }

        // Comparing with the previous list finds players who have passed this player since the
        // last update.
        if (_contestRates != null)
        {
          Queue<IScore> remainingRates = new Queue<IScore>();

          for (int i = 0; i < rates.Length; i++)
          {
            // The scan stops at the first entry below the player's score or at the player's own
            // entry; everything before that point is ahead of the player.
            if (rates[i].Value < _myScore || rates[i].Player.Id == SdkMain.Accounts.MainAccount.User.Id)
            {
              if (remainingRates.Count > 0)
              {
                var nextRecordParams = new HUDBeatingContestScoreParams();
                IScore nextScore;

                if (_myRank > 1)
                {
                  nextScore = _contestRates[_myIndex - 1];
                  nextRecordParams.ShowingScoreFrom = (uint)nextScore.Value - _myScore;
                  nextRecordParams.ShowingScore = nextRecordParams.ShowingScoreFrom;
                }
                else
                {
                  nextScore = _contestRates[0];
                  nextRecordParams.ShowingScoreFrom = (uint)nextScore.Value;
                  nextRecordParams.ShowingScore = nextRecordParams.ShowingScoreFrom;
                }

                nextRecordParams.Rank = (uint)nextScore.Rank;
                nextRecordParams.Color = ContestController.GetCurrentLeagueColor();
                nextRecordParams.Online = IsPlayerOnline(nextScore);

                AddNextState(new HUDBeatingState(HUDBeatingStateType.ShowContestScores, nextRecordParams), nextScore);

                // The rank and score are taken from the entry where the scan stopped, and each
                // overtaker is then shown with its lead over that score.
                _myRank = rates[i].Rank;
                _myScore = (uint)rates[i].Value;

                foreach (var remaining in remainingRates)
                {
                  nextRecordParams = new HUDBeatingContestScoreParams();

                  nextRecordParams.Rank = (uint)remaining.Rank;
                  nextRecordParams.ShowingScore = (uint)remaining.Value - _myScore;
                  nextRecordParams.Color = ContestController.GetCurrentLeagueColor();
                  nextRecordParams.Online = nextRecordParams.Online = IsPlayerOnline(remaining);

                  AddNextState(new HUDBeatingState(HUDBeatingStateType.ShowContestScoresDownPosition, nextRecordParams), remaining);

                }
              }

              break;
            }
            else
            {
              bool wasRemoved = false; 
              // An entry counts as an overtaker only if it was at or below the player's position
              // in the previous list.
              for (int j = _myIndex; j < _contestRates.Count(); j++)
              {
                if (_contestRates[j].Player.Id == rates[i].Player.Id)
                {
                  wasRemoved = true;
                  break;
                }
              }

              if (wasRemoved)
                remainingRates.Enqueue(rates[i]);
            }
          }
        }
      }

      // Stored for the next comparison and for ShowContestScores.
      _contestRates = rates;
    }

    private void OnLeaderboardReceived(bool stageChanged)
    {
      // Clears contest state on a stage change only; the next contest rates then load it fresh.
      if (stageChanged)
      {
        _contestRates = null;
        _myRank = 0;
        _myScore = 0;
      }
    }

    private bool IsPlayerOnline(IScore player)
    {
      if(player.Player.Id == SdkMain.Accounts.MainAccount.User.Id)
        return true;

      // Other players count as online if they were seen within the last 600 seconds.
      return (System.DateTime.UtcNow - player.Player.LastSeenAt).TotalSeconds < 600;
    }

  }
}
