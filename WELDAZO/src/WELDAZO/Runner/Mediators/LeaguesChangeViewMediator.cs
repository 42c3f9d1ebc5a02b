/*
 * Queues league-change notices and shows them one at a time on the view, but only while a run is
 * active and unpaused and no other message queue is showing. A coroutine started in OnRegister
 * polls every half second. On each poll it either dequeues the next notice or, when _notShowed is
 * set, reuses _currentInfo, then calls the view method that matches the notice's concrete type.
 * Visibility reported by the view's ViewShowing event is stored in _viewShowing and forwarded
 * through DisableMessageQueueShowing. Game over hides the view and empties the queue, while pause
 * and stop only hide the view.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using RalneVan;
using strange.extensions.mediation.impl;
using WELDAZO.Runner.Controllers;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Model.Contests;
using WELDAZO.Runner.Signals;
using WELDAZO.Runner.Utility;
using WELDAZO.Runner.Views;
using UnityEngine;

namespace WELDAZO.Runner.Mediators
{
    public class LeaguesChangeViewMediator : Mediator
    {
        /// <summary>
        /// Pending notices in arrival order, filled by OnLeaguesChange. Execute removes one per
        /// poll, and OnGameOver clears it.
        /// </summary>
        private readonly Queue<LeaguesChangeInfo> _queue = new Queue<LeaguesChangeInfo>();

        /// <summary>
        /// The notice most recently taken for display. Execute checks its type to decide whether a
        /// new notice may replace a view that is still showing.
        /// </summary>
        private LeaguesChangeInfo _currentInfo;
        private bool _messageQueueShowing;

        /// <summary>
        /// Mirrors the view's ViewShowing event. While true, it blocks the next notice unless the
        /// current one is a finalizing notice.
        /// </summary>
        private bool _viewShowing;

        private Coroutine _executeCoroutine;

        /// <summary>
        /// When true, the next eligible poll shows _currentInfo again instead of dequeuing. Game
        /// over resets it.
        /// </summary>
        private bool _notShowed;

        [Inject]
        public LeaguesChangeSignal LeaguesChangeSignal { private get; set; }

        [Inject]
        public LeaguesChangeView View { private get; set; }

        [Inject]
        public ILeaderboardController LeaderboardController { get; set; }

        [Inject]
        public IGameState GameState { private get; set; }

        [Inject]
        public GameOverSignal GameOverSignal { private get; set; }

        [Inject]
        public PauseGameSignal PauseGameSignal { get; set; }

        [Inject]
        public StopRunSignal StopRunSignal { private get; set; }

        [Inject]
        public MessageQueueShowing MessageQueueShowing { private get; set; }

        [Inject]
        public DisableMessageQueueShowing DisableMessageQueueShowing { private get; set; }

        public override void OnRegister()
        {
            View.ViewShowing += OnViewShowing;
            LeaguesChangeSignal.AddListener(OnLeaguesChange);
            GameOverSignal.AddListener(OnGameOver);
            PauseGameSignal.AddListener(OnPauseGame);
            StopRunSignal.AddListener(OnStopRunSignal);
            MessageQueueShowing.AddListener(OnMessageQueueShowing);

            // The handle is kept so OnRemove can stop this endless loop.
            _executeCoroutine = StartCoroutine(Execute());
        }

        public override void OnRemove()
        {
            View.ViewShowing -= OnViewShowing;
            LeaguesChangeSignal.RemoveListener(OnLeaguesChange);
            GameOverSignal.RemoveListener(OnGameOver);
            PauseGameSignal.RemoveListener(OnPauseGame);
            StopRunSignal.RemoveListener(OnStopRunSignal);
            MessageQueueShowing.RemoveListener(OnMessageQueueShowing);

            if (_executeCoroutine != null)
            {
                StopCoroutine(_executeCoroutine);
            }
        }

        private IEnumerator Execute()
        {
            while (true)
            {
                // Polling rather than reacting to the signal means a newly queued notice can
                // appear up to 0.5 s after it arrives.
                yield return new WaitForSeconds(0.5f);

                if (!GameState.IsRunning || GameState.IsPaused || _messageQueueShowing)
                {
                    continue;
                }

                // A finalizing message may be replaced at once by whatever follows it, such as the
                // contest result. Any other visible notice holds the queue until the view reports
                // it hidden.
                if (_viewShowing && _currentInfo.GetType() != typeof(ShowContestFinalizingInfo))
                {
                    continue;
                }

                if (!_notShowed && !_queue.Any())
                {
                    continue;
                }

                if (_notShowed)
                {
                    _notShowed = false;
                }
                else
                {
                    // This is reached only when the queue is non-empty, because the check above
                    // already skipped the empty case with _notShowed false.
                    _currentInfo = _queue.Dequeue();
                }

                // The types are compared exactly. A notice of any other type has already been
                // dequeued, so it is dropped without being shown.
                var type = _currentInfo.GetType();
                if (type == typeof(ShowContestFinalizingInfo))
                {
                    View.ShowContestFinalizing();
                }
                else if (type == typeof(ShowContestResultInfo))
                {
                    var res = (ShowContestResultInfo)_currentInfo;

                    // The avatar shown with the result comes from the local main account, not from
                    // the notice.
                    var user = RalneVan.SdkMain.Accounts.MainAccount.User;
                    View.ShowContestResult(res.PlayerRank,
                        res.PlayerName,
                        res.PrevColor,
                        res.CurrColor,
                        res.CurrName,
                        LeaderboardController.GetAvatar(user.Id, user.GetAvatarURL(), View.DefaultAvatar));
                }
                else if (type == typeof(ShowChangeLeagueInfo))
                {
                    var res = (ShowChangeLeagueInfo)_currentInfo;
                    View.ShowChangeLeague(res.PrevColor, res.CurrColor, res.PrevName, res.CurrName);
                }
            }
        }

        private void OnLeaguesChange(LeaguesChangeInfo leaguesChangeInfo)
        {
            _queue.Enqueue(leaguesChangeInfo);
        }

        private void OnGameOver()
        {
            if (_viewShowing)
            {
                View.DisableAll();
            }

            _queue.Clear();
            _notShowed = false;
            _viewShowing = false;
            // Resets the local flag directly and sends false, so the other message queue is
            // released even though the view was hidden here.
            DisableMessageQueueShowing.Dispatch(false);
        }

        private void OnPauseGame(bool pause)
        {
            // Only pausing hides the view. Resuming does not bring the notice back, because it was
            // already taken off the queue.
            if (pause && _viewShowing)
            {
                View.DisableAll();
            }
        }

        private void OnStopRunSignal()
        {
            if (_viewShowing)
            {
                View.DisableAll();
            }
        }

        private void OnMessageQueueShowing(bool showing)
        {
            // Set from outside. While true, Execute skips every poll without touching the queue.
            _messageQueueShowing = showing;
        }

        private void OnViewShowing(bool value)
        {
            _viewShowing = value;
            // Relays visibility so the other message queue can hold off while a league notice is
            // on screen.
            DisableMessageQueueShowing.Dispatch(value);
        }
    }
}
