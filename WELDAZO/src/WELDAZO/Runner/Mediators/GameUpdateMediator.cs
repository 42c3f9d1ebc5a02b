/*
 * Runs the per-frame game loop from the Unity callbacks that GameUpdateView raises. Update
 * advances speed, input, gameplay, the level and the HUD only while a run is active, unpaused and
 * allowed. FixedUpdate sends moving-trigger, player and camera updates through signals, and
 * LateUpdate pumps the stats queue. App pause and quit save PlayerPrefs and forward signals, and a
 * pause during an active run either pauses the game or cancels a running pause countdown. The HUD
 * score rises in steps as the player's z position grows, and one HudUpdateParams instance is
 * reused for every HUD dispatch.
 */
using System.Collections;
using strange.extensions.mediation.impl;
using WELDAZO.Runner.Controllers;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Signals;
using UnityEngine;
using WELDAZO.Runner.Params;
using WELDAZO.Runner.Stats;
using WELDAZO.Runner.Views;
using WELDAZO.Runner.Views.Params;

namespace WELDAZO.Runner.Mediators
{
    public class GameUpdateMediator : Mediator
    {
        [Inject] public GameUpdateView UpdateView { get; set; }
        [Inject] public InputController InputController { get; set; }
        [Inject] public IGameState GameState { get; set; }
        [Inject] public ISpeedController SpeedController { get; set; }
        [Inject] public IGameplayController GameplayController { get; set; }
        [Inject] public IInventory Inventory { get; set; }
        
        [Inject] public PlayerCollisionSignal PlayerCollisionSignal { get; set; }
        [Inject] public UpdatePlayerSignal UpdatePlayerSignal { get; set; }
        [Inject] public UpdatePlayerCameraSignal UpdatePlayerCameraSignal { get; set; }
        [Inject] public UpdateLevelSignal UpdateLevelSignal { get; set; }
        [Inject] public UpdateMovingTriggersSignal UpdateMovingTriggersSignal { get; set; }
        [Inject] public HudChangeSignal HudChangeSignal { get; set; }
        
        [Inject] public PlayerActionSignal PlayerActionSignal { private get; set; }
        [Inject] public PauseGameSignal PauseGameSignal { get; set; }
        [Inject] public CancelPauseCountdownSignal CancelPauseCountdownSignal { get; set; }
        [Inject] public ProgressSignal ProgressSignal { get; set; }
        [Inject] public AppPauseOrFocusChangedSignal AppPauseSignal { get; set; }
        [Inject] public AppQuitSignal AppQuitSignal { get; set; }
        [Inject] public StatsSender StatsSender { get; set; }

        private HudUpdateParams _hudParams;

        public override void OnRegister()
        {
            UpdateView.OnPause += OnPause;
            UpdateView.OnQuit += OnAppQuit;
            UpdateView.OnUpdate += OnUpdate;
            UpdateView.OnFixedUpdate += OnFixedUpdate;
            UpdateView.OnLateUpdate += OnLateUpdate;

            // This single instance is filled and dispatched on each HUD update, so listeners
            // receive the same object every time and any values they hold from earlier dispatches
            // change later.
            _hudParams = new HudUpdateParams();
        }

        void OnAppQuit()
        {
            // PlayerPrefs are written to disk before the quit signal goes out.
            PlayerPrefs.Save();
            AppQuitSignal.Dispatch();
        }

        public override void OnRemove()
        {
            UpdateView.OnUpdate -= OnUpdate;
            UpdateView.OnFixedUpdate -= OnFixedUpdate;
            UpdateView.OnPause -= OnPause;
            UpdateView.OnQuit -= OnAppQuit;
            UpdateView.OnLateUpdate -= OnLateUpdate;
        }

        private void UpdatePlayer(float deltaTime)
        {
            // The player update is dispatched on every fixed step that passes the CanRun check,
            // but its running factor is 0 whenever the run is not active.
            float runningSpeedFactor = GameState.IsRunning ? SpeedController.CurrentRunningSpeed : 0.0f;
            UpdatePlayerSignal.Dispatch(new UpdatePlayerParams
            {
                DeltaTime = deltaTime,
                AnimationSpeedParameter = SpeedController.CurrentAnimationSpeed,
                RunningSpeedFactor = runningSpeedFactor,
                LaneSwitchTime = SpeedController.CurrentSpeedSettings.LaneSwitchTime
            });

            if(GameState.IsRunning)
            {
                // Dropping below y = -1 during a run is reported as a full collision with a null
                // object and with no pickup or stumble type.
                if(GameState.PlayerPosition.y < -1.0f)
                {
                    PlayerCollisionSignal.Dispatch(new PlayerCollisionParams(null,PlayerCollisionParams.TriggerType.FullCollision,PlayerCollisionParams.PickupType.None,PlayerCollisionParams.StumbleType.None));
                }
            }
        }

        private void OnUpdate(float deltaTime)
        {
            // The checks run in order: paused or not running, then not allowed to run. RunTime
            // only accumulates on frames that pass all three, so paused time is not counted.
            if(GameState.IsPaused || !GameState.IsRunning)
                return;

            if(!GameState.CanRun)
            {
                return;
            }

            // Speed is updated first, so input, gameplay and HUD code later in the same frame see
            // the new speed.
            SpeedController.Update(deltaTime);
            UpdateInput();
            UpdateGameplay();
            UpdateLevelSignal.Dispatch();        
            UpdateHud();

            GameState.RunTime += deltaTime;
        }

        private void OnFixedUpdate(float fixedDeltaTime)
        {
            // Only CanRun is checked here. The player and camera keep updating while paused or not
            // running, and moving triggers update only during an active, unpaused run.
            if(!GameState.CanRun)
            {
                return;
            }

            if(GameState.IsRunning && !GameState.IsPaused)
            {
                UpdateMovingTriggersSignal.Dispatch(SpeedController.CurrentRunningSpeed, GameState.PlayerPosition.z);
            }

            UpdatePlayer(fixedDeltaTime);
            UpdatePlayerCameraSignal.Dispatch(fixedDeltaTime);


        }

        private void OnLateUpdate(float deltaTime)
        {
            // The stats queue sends one step a frame, paused or not.
            StatsSender.Process();
        }

        void OnPause(bool pause)
        {
            // AppPauseSignal is sent for both true and false. Saving and the game pause happen
            // only when pause is true.
            AppPauseSignal.Dispatch(pause);

            if(pause)
            {
                PlayerPrefs.Save();

                if(GameState.IsRunning)
                {
                    // If the game is already paused, the pause countdown is cancelled rather than
                    // a second pause being dispatched.
                    if(GameState.IsPaused)
                    {
                        CancelPauseCountdownSignal.Dispatch();
                    }
                    else
                    {
                        PauseGameSignal.Dispatch(true);
                    }
                }
            }
        }

        private void UpdateHud()
        {
            var gameState = GameState;
            var inv = Inventory;
            var speedController = SpeedController;

            float playerOffset = gameState.PlayerPosition.z; // Need distance made player has covered, not how far Player has gone

            // Score advances once per frame in which z is at least 0.1 past RunMeters. For
            // example, with RunMeters 10.0, z 10.05 returns early, while z 10.12 adds
            // ScoreMultiplier × BasePointsPerCell and sets RunMeters to 10.12. A frame that covers
            // a larger distance still adds only one increment.
            if(playerOffset - gameState.RunMeters < 0.1f)
                return;

            gameState.RunScore += gameState.ScoreMultiplier * gameState.BasePointsPerCell;
            gameState.RunMeters = playerOffset;

            _hudParams.Score = gameState.RunScore;
            _hudParams.Coins = gameState.RunCoins;
            _hudParams.Toots = inv.Whistles;
            _hudParams.ScoreMultiplier = gameState.ScoreMultiplier;
            _hudParams.CoinsMultiplier = gameState.CoinsMultiplier;
            _hudParams.AnimSpeedCoeff = speedController.CurrentAnimationSpeed;
            _hudParams.RunningSpeedCoeff = speedController.CurrentRunningSpeed;
            _hudParams.ScooterCount = inv.Shields;
            _hudParams.MedalCount = inv.ScoreBoosts;
            _hudParams.ElletraLogoCount = inv.Superballs;
            _hudParams.ShieldCount = inv.Shields;

            HudChangeSignal.Dispatch(_hudParams);

            // Progress is reported with the same amount that was just added to RunScore.
            ProgressSignal.DispatchWithParams(new ProgressParams(GameAction.Collect, "Points",
                    gameState.ScoreMultiplier * gameState.BasePointsPerCell));
        }

        void Dummy1()
        {
        }
        InputController.InputValue Dummy2(InputController.InputValue val)
        {
            return val;
        }


        void UpdateInput()
        {
            // ProcessInput yields one value per frame, and each swipe maps to a single player
            // action.
            var inputVal = InputController.ProcessInput();

            switch(inputVal)
            {
            case InputController.InputValue.Idle:
                break;
            case InputController.InputValue.SwipeLeft:
                PlayerActionSignal.Dispatch(PlayerMediator.PlayerAction.StepLeft);
                break;
            case InputController.InputValue.SwipeRight:
                PlayerActionSignal.Dispatch(PlayerMediator.PlayerAction.StepRight);
                break;
            case InputController.InputValue.SwipeUp:
                PlayerActionSignal.Dispatch(PlayerMediator.PlayerAction.Jump);
                break;
            case InputController.InputValue.SwipeDown:
                PlayerActionSignal.Dispatch(PlayerMediator.PlayerAction.Slide);
                break;
            case InputController.InputValue.DoubleClick:
                StartCoroutine(TryActivateShield());
                break;
            }
        }

        private IEnumerator TryActivateShield()
        {
            // Yielding null resumes on the next frame, so the shield action is dispatched one
            // frame after the double-click was read.
            yield return null;
            PlayerActionSignal.Dispatch(PlayerMediator.PlayerAction.ShieldActivate);
        }

        void UpdateGameplay()
        {
            GameplayController.Update();
        }
    }
}
