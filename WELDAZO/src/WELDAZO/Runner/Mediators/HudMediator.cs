/*
 * Connects HudView to game signals during a run: score and coin values, power-up countdowns,
 * stumble cards, the beating-record panel, the contest panel, the pause button and the headstart
 * buttons. OnRegister subscribes to these and resets the view, and OnRemove detaches them.
 * Headstart button presses set flags in _usedPowerups. HeadStartCoroutine, started on run start,
 * polls these flags for ShowHeadStartsTime seconds, activates each pressed type once and then
 * switches the view to its main part. The coroutine's enumerator is kept so that OnEnable can
 * continue it, and ResetView, run on InitRunSignal, clears the flags and drops the stored
 * enumerator.
 */
using System;
using System.Collections;
using RalneVan.Leaderboards;
using RalneVan.Users;
using WELDAZO.Generic;
using WELDAZO.Runner.Level;
using WELDAZO.Runner.Signals;
using System.Collections.Generic;
using WELDAZO.Runner.Controllers;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Model.Enums;
using WELDAZO.Runner.Stats;
using WELDAZO.Runner.Utility;
using WELDAZO.Runner.Views;
using WELDAZO.Runner.Views.Enums;
using WELDAZO.Runner.Views.Params;
using WELDAZO.Unity.ObjectPool;
using UnityEngine;

namespace WELDAZO.Runner.Mediators
{
    class HudMediator : FocusableUiViewMediator<HudView>
    {
        [Inject] public PauseGameSignal PauseGameSignal { get; set; }
        [Inject] public StopRunSignal StopRunSignal { get; set; }
        [Inject] public HudChangeSignal HudChangeSignal { get; set; }
        [Inject] public DebugInfoSignal DebugSignal { get; set; }
        [Inject] public ActivatePowerupSignal ActivatePowerupSignal { private get; set; }
        [Inject] public PowerupPickedUpSignal PowerupPickedUpSignal { get; set; }
        [Inject] public PowerupIsOverSignal PowerupIsOverSignal { get; set; }
        [Inject] public ProgressSignal ProgressSignal { get; set; }
        [Inject] public ShowTutorialHintSignal ShowTutorialHintSignal { get; set; }
        [Inject] public TutorialFinished TutorialFinished { get; set; }
        [Inject] public StartRunSignal StartRunSignal { get; set; }
        [Inject] public InitRunSignal InitRunSignal { private get; set; }
        [Inject] public TapToRunSignal TapToRunSignal { private get; set; }
        [Inject] public AddBeatingStateSignal AddBeatingStateSignal { get; set; }
        [Inject] public UpdateBeatingRecordSignal UpdateBeatingRecordSignal { get; set; }
        [Inject] public StumbleStatusChangedSignal StumbleStatusChanged { private get; set; }
        [Inject] public StopShowingHeadstartSignal StopShowingHeadstartSignal { private get; set; }

        [Inject] public IPowerUpsManager PowerupsManager { get; set; }
        [Inject] public IPowerUpsSettings PowerupsSettings { get; set; }
        [Inject] public IInventory Inventory { get; set; }
        [Inject] public IGameState GameState { get; set; }
        [Inject] public ContestController ContestController { private get; set; }
        [Inject] public StatsSender StatsSender { private get; set; }
        [Inject] public ILevelController LevelController { private get; set; }
        [Inject] public ILeaderboardController LeaderboardController { private get; set; }
        [Inject] public GameOverSignal GameOverSignal { private get; set; }
        [Inject] public ContinueGameSignal ContinueGameSignal { private get; set; }
        [Inject] public IPoolManager PoolManager { private get; set; }

        /// <summary>
        /// Holds one flag per PowerupType index, set by a headstart press and cleared by ResetView.
        /// </summary>
        private readonly bool[] _usedPowerups = new bool[EnumUtils.GetMaxValue<PowerupType>()];
        private HudDebugView _hudDebugView;
        /// <summary>
        /// Counts every press, so pressing the same headstart twice gives 2 while only one flag is
        /// set.
        /// </summary>
        private int _usedPowerupsCount;
        /// <summary>
        /// Holds the enumerator of the headstart coroutine started in OnStartRun, so OnEnable can
        /// continue the same instance.
        /// </summary>
        private IEnumerator _currHeadStartCoroutine;

        public override void OnRegister()
        {
            View.PoolManager = PoolManager;
            View.HudButtonClicked += OnHudButtonClicked;
            View.HeadStartButtonPressed += OnHudViewHeadStartPressed;
            HudChangeSignal.AddListener(OnChange);

            PauseGameSignal.AddListener(OnPauseGameSignal);
            PowerupPickedUpSignal.AddListener(OnPowerUpPickUp);
            PowerupIsOverSignal.AddListener(OnPowerupIsOver);
            ShowTutorialHintSignal.AddListener(View.ShowTutorialHint);
            StartRunSignal.AddListener(OnStartRun);
            UpdateBeatingRecordSignal.AddListener(OnUpdateBeatingRecord);
            AddBeatingStateSignal.AddListener(OnAddBeatingStateSignal);
            InitRunSignal.AddListener(ResetView);
            GameOverSignal.AddListener(OnGameOver);
            StopRunSignal.AddListener(OnStopRunSignal);
            ContinueGameSignal.AddListener(OnContinueGameSignal);
            // The bool argument is ignored, and the view switches to showing headstarts only.
            TapToRunSignal.AddListener(b => View.CurrShowingState = HudView.ShowingState.Headstarts);

            LeaderboardController.LastPeriodRankChanged += OnLastPeriodRankChanged;

            // The money panel starts with the current whistle count and 0.
            View.UpdateMoneyPanel(Inventory.Whistles, 0);

            TutorialFinished.AddListener(View.ActivateTutorialHints);

            base.OnRegister();

            // The view is reset after base registration and before it is shown.
            ResetView();

            View.Show();
            View.ActivateTutorialHints(GameState.TutorialFinished);
            StumbleStatusChanged.AddListener(OnStumbleStatusChanged);

            // Calling the handler once with a null previous session applies the session that
            // exists at registration, before later changes are subscribed to.
            OnContestSessionChanged(null, ContestController.Session);
            ContestController.SessionChanged += OnContestSessionChanged;
        }

        public override void OnRemove()
        {
            base.OnRemove();
            View.HudButtonClicked -= OnHudButtonClicked;
            View.HeadStartButtonPressed -= OnHudViewHeadStartPressed;
            HudChangeSignal.RemoveListener(OnChange);

            PauseGameSignal.RemoveListener(OnPauseGameSignal);
            PowerupPickedUpSignal.RemoveListener(OnPowerUpPickUp);
            PowerupIsOverSignal.RemoveListener(OnPowerupIsOver);
            ShowTutorialHintSignal.RemoveListener(View.ShowTutorialHint);
            StartRunSignal.RemoveListener(OnStartRun);
            ContinueGameSignal.RemoveListener(OnContinueGameSignal);

            LeaderboardController.LastPeriodRankChanged -= OnLastPeriodRankChanged;

            TutorialFinished.RemoveListener(View.ActivateTutorialHints);

            UpdateBeatingRecordSignal.RemoveListener(OnUpdateBeatingRecord);
            AddBeatingStateSignal.RemoveListener(OnAddBeatingStateSignal);
            InitRunSignal.RemoveListener(ResetView);
            GameOverSignal.RemoveListener(OnGameOver);
            StopRunSignal.RemoveListener(OnStopRunSignal);
            StumbleStatusChanged.RemoveListener(OnStumbleStatusChanged);
            ContestController.SessionChanged -= OnContestSessionChanged;
        }

        private void Update()
        {
            if(PowerupsManager != null)
            {
                View.FillCountdowns(PowerupsManager.PowerupTimers);
            }
        }

        private void OnEnable()
        {
            // Unity's bool conversion is false for a null or destroyed View, so nothing runs in
            // that case.
            if(!View)
            {
                return;
            }

            // Disabling a GameObject stops its coroutines. Wrapping the stored enumerator
            // continues it from where it stopped, because MoveNext resumes from the enumerator's
            // own state. With no stored enumerator, the wrapper ends at once.
            StartCoroutine(CoroutineExecutor(_currHeadStartCoroutine));

            if(ContestController != null)
            {
                // The contest panel is visible only while a contest session exists.
                View.ContestPanel.SetActive(ContestController.Session != null);
            }
        }

        private void OnStartRun()
        {
            View.CurrShowingState = HudView.ShowingState.Headstarts | HudView.ShowingState.MainPart;
            // The enumerator is stored before it starts, so a later OnEnable can resume this same
            // instance.
            _currHeadStartCoroutine = HeadStartCoroutine(View.ShowHeadStartsTime);
            StartCoroutine(_currHeadStartCoroutine);
            View.BeatingRecord.StartRun();
        }


        void UpdateHudDebugView()
        {
            if(_hudDebugView != null)
                _hudDebugView.UpdateState();
        }



        void OnChange(HudUpdateParams vals)
        {
            View.OnChangeValues(vals);
            UpdateHudDebugView();
        }

        private void OnHudButtonClicked(HudEventType btn)
        {
            switch(btn)
            {
                case HudEventType.Pause:
                    // The pause button only pauses, and only logs the stat, while a run is active
                    // and not already paused.
                    if(GameState.IsRunning && !GameState.IsPaused)
                    {
                        PauseGameSignal.Dispatch(true);
                        StatsSender.OnUserPressedButton(Stats.Name.Pause, "HUD");
                    }
                    break;
                // All three of these button types activate the Medal power-up.
                case HudEventType.MedalUse:
                case HudEventType.IncreaseMulti:
                case HudEventType.DecreaseMulti:
                    ActivatePowerupSignal.Dispatch(PowerupType.Medal);
                    break;
                case HudEventType.ElletraLogoUse:
                    ActivatePowerupSignal.Dispatch(PowerupType.ElletraLogo);
                    break;
            }
        }

        private void OnPowerUpPickUp(PowerupType powerup)
        {
            string icon;
            Color iconColor;
            PowerupsSettings.GetCountdownIconAndColor(powerup, out icon, out iconColor);
            View.ShowPowerUpCountdown(powerup, icon, iconColor);
        }

        private void OnPowerupIsOver(PowerupType powerup)
        {
            View.OnPowerupIsOver(powerup);
        }

        private void OnAddBeatingStateSignal(HUDBeatingState state, IScore score)
        {
            // The view's default texture is passed as the fallback avatar for the beaten player.
            state.Params.Avatar = LeaderboardController.GetAvatar(score.Player.Id,
                score.Player.GetAvatarURL(), (Texture2D)View.BeatingRecord.DefaultTexture);
            View.BeatingRecord.AddBeatingState(state);
        }

        private void OnUpdateBeatingRecord(float score)
        {
            View.BeatingRecord.UpdateScore(score);
        }

        private void OnGameOver()
        {
            View.BeatingRecord.Stop();
        }

        private void OnStopRunSignal()
        {
            View.BeatingRecord.StopRun();
        }

        private void OnStumbleStatusChanged(HUDCardsView.StumbleStatus status, float time)
        {
            switch(status)
            {
                case HUDCardsView.StumbleStatus.none:
                    // With none, HideCards receives true only when the run is not active, while
                    // noneHard always passes true.
                    View.HideCards(!GameState.IsRunning);
                    break;
                case HUDCardsView.StumbleStatus.noneHard:
                    View.HideCards(true);
                    break;
                case HUDCardsView.StumbleStatus.yellow1:
                    View.ShowYellowCard(time);
                    break;
                case HUDCardsView.StumbleStatus.yellow2:
                    View.ShowYellowThanRedCard();
                    break;
                case HUDCardsView.StumbleStatus.red:
                    View.ShowQuickRedCard();
                    break;
            }
        }

        private void OnContestSessionChanged(IContestSession previous, IContestSession current)
        {
            View.InitContestInfo(current, LevelController);
        }

        private IEnumerator HeadStartCoroutine(float duration)
        {
            // These local copies record which flags this coroutine has already handled, so each
            // pressed type is activated at most once per coroutine.
            bool[] usedPowerups = new bool[EnumUtils.GetMaxValue<PowerupType>()];
            int usedPowerupsCount = 0;
            while(duration >= 0.0f)
            {
                // When the run is not active, the coroutine waits one frame and then continues the
                // same iteration, so the countdown below still runs.
                if(!GameState.IsRunning)
                {
                    yield return null;
                }

                duration -= Time.deltaTime;
                // When no new presses have arrived since the last handled one, the coroutine waits
                // a frame before scanning the flags again.
                if(usedPowerupsCount == _usedPowerupsCount)
                {
                    yield return null;
                }

                // Each flag that was pressed but not yet handled is marked, counted, reported as
                // used and activated. The coroutine then yields a frame, so several pressed types
                // activate one per frame.
                for(int i = 0; i < _usedPowerups.Length; ++i)
                {
                    if(!_usedPowerups[i])
                    {
                        continue;
                    }

                    if(usedPowerups[i])
                    {
                        continue;
                    }

                    usedPowerups[i] = true;
                    ++usedPowerupsCount;
                    switch((PowerupType)i)
                    {
                        case PowerupType.Medal:
                            ProgressSignal.Dispatch(new[] { new ProgressParams(GameAction.Use, Stats.Name.Medal, 1) });
                            ActivatePowerupSignal.Dispatch(PowerupType.Medal);
                            break;
                        case PowerupType.ElletraLogo:
                            ProgressSignal.Dispatch(new[] { new ProgressParams(GameAction.Use, Stats.Name.Headstart, 1) });
                            ActivatePowerupSignal.Dispatch(PowerupType.ElletraLogo);
                            break;
                        default:
                            // Only Medal and ElletraLogo head starts are handled. Any other type
                            // set in _usedPowerups throws here.
                            throw new NotImplementedException("HudMediator.OnHudViewHeadStartPressed: обработка сообщения о нажатии кнопки хедстарта типа " + (PowerupType)i + " не реализована");
                    }

                    yield return null;
                }
            }

            // After the headstart window ends, the view shows only its main part and the other
            // listeners are told to stop showing headstarts.
            View.CurrShowingState = HudView.ShowingState.MainPart;
            StopShowingHeadstartSignal.Dispatch();
        }

        private void OnHudViewHeadStartPressed(HudView source, PowerupType headstartType)
        {
            // The enum value is used directly as the array index, and the counter rises on every
            // press, including repeats.
            _usedPowerups[(int)headstartType] = true;
            ++_usedPowerupsCount;
        }

        private void ResetView()
        {
            View.BeatingRecord.Reset();

            // Clearing the flags, the count and the stored enumerator means a later OnEnable has
            // nothing to resume, and a new run starts with no headstarts pressed.
            Array.Clear(_usedPowerups, 0, _usedPowerups.Length);
            _usedPowerupsCount = 0;
            _currHeadStartCoroutine = null;

            // Passing !TutorialFinished lets the inventory choose which power-ups to show while
            // the tutorial is unfinished.
            View.Reset(Inventory.GetPowerups(!GameState.TutorialFinished));
            View.FinishAllCountdowns();
        }

        private IEnumerator CoroutineExecutor(IEnumerator coroutine)
        {
            if(coroutine == null)
            {
                yield break;
            }

            // Each value the inner coroutine yields is forwarded, so Unity waits exactly as the
            // inner coroutine requests.
            while(coroutine.MoveNext())
            {
                yield return coroutine.Current;
            }
        }

        private void OnPauseGameSignal(bool pause)
        {
            // The beating-record panel pauses and resumes together with the game.
            View.BeatingRecord.Pause(pause);
        }

        private void OnContinueGameSignal()
        {
            // Continuing after game over restarts the beating-record run that OnGameOver stopped.
            View.BeatingRecord.StartRun();
        }

        private void OnLastPeriodRankChanged()
        {
            // A change in last period's rank makes the view show the start of a new event.
            View.OnStartNewEvent();
        }
    }
}
