/*
 * Drives the running tutorial by reacting to game signals. When the track reports a tutorial
 * trigger, the matching player action becomes the only one allowed, the hint is shown, and the
 * view starts slowing the game. When the player performs that action during the slowdown, the step
 * is logged, the restriction and hint are cleared, and the view speeds back up. Pause, game over
 * and run start also keep the slowdown, the run sound and the shield count in line with the
 * tutorial state. Shared state is `_nextAction` together with `GameState.TutorialSlowdown`, which
 * only the view's `SlowdownActive` event sets.
 */
using System.Linq;
using com.adjust.sdk;
using strange.extensions.mediation.impl;
using WELDAZO.Runner.Commands.Enums;
using WELDAZO.Runner.Controllers;
using WELDAZO.Runner.Level;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Model.Enums;
using WELDAZO.Runner.Sound;
using WELDAZO.Runner.Model.Config;
using WELDAZO.Runner.Signals;
using WELDAZO.Runner.Stats;
using WELDAZO.Runner.Views;
using UnityEngine;

namespace WELDAZO.Runner.Mediators
{
    public class TutorialMediator : Mediator
    {
        [Inject]
        public TutorialView View { private get; set; }

        [Inject]
        public TrackEventSignal TrackEventSignal { private get; set; }

        [Inject]
        public PlayerActionSignal PlayerActionSignal { private get; set; }

        [Inject]
        public RestrictNextActionSignal RestrictNextActionSignal { private get; set; }

        [Inject]
        public ShowTutorialHintSignal ShowTutorialHintSignal { private get; set; }

        [Inject]
        public PauseGameSignal PauseGameSignal { get; set; }

        [Inject]
        public GameOverSignal GameOverSignal { get; set; }

        [Inject]
        public ISpeedController SpeedController { get; set; }

        [Inject]
        public TutorialFinished TutorialFinished { get; set; }

        [Inject]
        public IRunnerSounds RunnerSounds { get; set; }

        [Inject]
        public IGameState GameState { get; set; }

        [Inject]
        public IInventory Inventory { private get; set; }

        [Inject]
        public InitRunSignal InitRun { private get; set; }

        [Inject]
        public StatsSender StatsSender { private get; set; }

        /// <summary>
        /// Holds the action the current tutorial step requires. It is set to Restricted once that
        /// action is done, which keeps a later unpause from resuming the slowdown.
        /// </summary>
        private PlayerMediator.PlayerAction _nextAction;

        private TrackEventTrigger _currentEventTrigger;

        /// <summary>
        /// Counts completed tutorial actions and is sent with each stats report. It is reset only
        /// on register, not when a new run starts.
        /// </summary>
        private int _step;

        public override void OnRegister()
        {
            View.SlowdownActive += OnSlowdownActive;

            TrackEventSignal.AddListener(OnTrackEvent);
            PlayerActionSignal.AddListener(OnPlayerAction);
            PauseGameSignal.AddListener(OnGamePause);
            GameOverSignal.AddListener(OnGameOver);
            // Runs once here before subscribing, so the shield rule also covers a run that was
            // already set up before this mediator registered.
            OnInitRun();
            InitRun.AddListener(OnInitRun);

            _step = 0;
        }

        /// <summary>
        /// Removes every subscription made in OnRegister, so signals raised afterwards no longer
        /// reach this mediator.
        /// </summary>
        public override void OnRemove()
        {
            View.SlowdownActive -= OnSlowdownActive;

            TrackEventSignal.RemoveListener(OnTrackEvent);
            PlayerActionSignal.RemoveListener(OnPlayerAction);
            PauseGameSignal.RemoveListener(OnGamePause);
            GameOverSignal.RemoveListener(OnGameOver);
            InitRun.RemoveListener(OnInitRun);
        }

        private void OnSlowdownActive(bool slowdownActive)
        {
            GameState.TutorialSlowdown = slowdownActive;
        }

        private void OnTrackEvent(TrackEventTrigger trackEvent)
        {
            // `_nextAction` is reset before the switch, so any trigger, including one that is not
            // part of the tutorial, leaves it Unrestricted. Non-tutorial triggers dispatch
            // nothing.
            _nextAction = PlayerMediator.PlayerAction.Unrestricted;
            _currentEventTrigger = trackEvent;

            TutorialHint hint = TutorialHint.none;
            switch (_currentEventTrigger.EventType)
            {
                case TrackEventType.TutorialLeft:
                    _nextAction = PlayerMediator.PlayerAction.StepLeft;
                    hint = TutorialHint.left;
                    break;
                case TrackEventType.TutorialRight:
                    _nextAction = PlayerMediator.PlayerAction.StepRight;
                    hint = TutorialHint.right;
                    break;
                case TrackEventType.TutorialJump:
                    _nextAction = PlayerMediator.PlayerAction.Jump;
                    hint = TutorialHint.up;
                    break;
                case TrackEventType.TutorialSlide:
                    _nextAction = PlayerMediator.PlayerAction.Slide;
                    hint = TutorialHint.down;
                    break;
                case TrackEventType.TutorialDoubleTap:
                    _nextAction = PlayerMediator.PlayerAction.ShieldActivate;
                    hint = TutorialHint.doubleTap;
                    break;
                case TrackEventType.TutorialFinish:
                    // The finish trigger dispatches the restriction while `_nextAction` is still
                    // Unrestricted, which lifts any limit on player input. It then returns before
                    // any hint or slowdown is started.
                    TutorialFinished.Dispatch(true);
                    // Reports tutorial completion as an event through the Adjust SDK.
                    Adjust.trackEvent(new AdjustEvent("ADJUST_EVENT_TOKEN"));
                    RestrictNextActionSignal.Dispatch(_nextAction);
                    return;
                default:
                    return;
            }

            ShowTutorialHintSignal.Dispatch(hint);
            RestrictNextActionSignal.Dispatch(_nextAction);
            // The slowdown lasts 0.3 of the time needed to run the trigger's length at the current
            // speed. For example, a length of 20 at speed 10 gives 0.3 * 20 / 10 = 0.6.
            float duration = 0.3f * _currentEventTrigger.Length / SpeedController.CurrentRunningSpeed;
            View.StartSlowdown(duration);

            RunnerSounds.StopRun();
        }

        private void OnPlayerAction(PlayerMediator.PlayerAction playerAction)
        {
            // An action only counts while the view reports an active slowdown and it matches the
            // required one. Any other input, or input outside the slowdown, is ignored here.
            if (GameState.TutorialSlowdown && playerAction == _nextAction)
            {
                StatsSender.OnTutorialActionCompleted(_step, playerAction);
                _step++;

                _nextAction = PlayerMediator.PlayerAction.Restricted;
                ShowTutorialHintSignal.Dispatch(TutorialHint.none);

                View.Speedup();
                RunnerSounds.StartRun();
            }
        }

        private void OnGamePause(bool pause)
        {
            // Pausing stops this mediator's own coroutines first, whatever the tutorial state.
            if (pause)
            {
                StopAllCoroutines();
            }

            // Pausing during the slowdown freezes it by stopping the view's coroutines. Unpausing
            // resumes it only if the required action has not been done yet.
            if (GameState.TutorialSlowdown && pause)
            {
                View.StopAllCoroutines();
            }
            else if (GameState.TutorialSlowdown && _nextAction != PlayerMediator.PlayerAction.Restricted)
            {
                View.ResumeSlowdown();
            }
            else
            {
                // This branch is also reached when pausing with no slowdown active. In that case
                // it still restarts the run sound if the tutorial is unfinished and the game is
                // running.
                if (!GameState.TutorialFinished && GameState.IsRunning)
                {
                    RunnerSounds.StartRun();
                }
            }
        }

        private void OnGameOver()
        {
            View.CancelSlowdown();
            RestrictNextActionSignal.Dispatch(PlayerMediator.PlayerAction.Unrestricted);
            ShowTutorialHintSignal.Dispatch(TutorialHint.none);
        }

        private void OnInitRun()
        {
            // Until the tutorial is finished, each run starts with at least one shield, since the
            // double-tap step expects to activate one. For example, 0 shields becomes 1, while 3
            // stays 3.
            if (!GameState.TutorialFinished)
            {
                Inventory.Shields = Mathf.Max(Inventory.Shields, 1);
            }
        }
    }
}
