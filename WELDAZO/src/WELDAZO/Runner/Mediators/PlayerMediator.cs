/*
 * Connects the player view to the game's signals. Incoming signals for input actions, collisions,
 * power-ups, track events and the fixed-step update become calls on the view, and events raised by
 * the view go back out as signals. The update handler moves the view forward and copies its
 * position into the shared game state, reporting any change as an old/new pair. Handlers are
 * attached in OnRegister and detached in OnRemove, so the two lists must be kept in step. Stumble
 * handling decides, per side, whether to bounce the player back, record a dodge, play an animation
 * and slow down.
 */
namespace WELDAZO.Runner.Mediators
{
    using System;
    using Commands.Enums;
    using Generic;
    using Generic.Extensions;
    using Level;
    using Model;
    using Params;
    using Signals;
    using UnityEngine;
    using Views;
    using Views.Params;
    using strange.extensions.mediation.impl;

	public class PlayerMediator : Mediator {
		/// <summary>
		/// Action requests passed to the view. None is an alias with the same value as
		/// Unrestricted, so the two names compare equal and cannot both appear as cases in one
		/// switch.
		/// </summary>
		public enum PlayerAction {
			Unrestricted,
			None = Unrestricted,
			Restricted,
			Jump,
			Slide,
			StepLeft,
			StepRight,
			ShieldActivate,
            BounceBack,
            SkipOver
		}
        #region injections

        // Signals
        [Inject] public TrackEventSignal TrackEventSignal { private get; set; }
        [Inject] public CameraSuperballSignal CameraSuperballSignal { get; set; }
        [Inject] public ClearTrackSignal ClearTrackSignal { private get; set; }
        [Inject] public ContinueGameSignal ContinueGameSignal { private get; set; }
        [Inject] public CrashShieldSignal CrashShieldSignal { private get; set; }
        [Inject] public GameOverSignal GameOverSignal { private get; set; }
        [Inject] public IGameState GameState { private get; set; }
        [Inject] public InitializePlayerSignal InitSignal { private get; set; }
        [Inject] public JumpOverObjectSignal JumpOverObjectSignal { private get; set; }
        [Inject] public PlayerActionSignal PlayerActionSignal { private get; set; }
        [Inject] public PlayerCrashSignal PlayerCrashSignal { private get; set; }
        [Inject] public PlayerPickupSignal PlayerPickupSignal { private get; set; }
        [Inject] public PlayerPositionChangedSignal PlayerPositionChangedSignal { private get; set; }
        [Inject] public PlayerStumbleSignal PlayerStumbleSignal { private get; set; }
        [Inject] public ProtectedCrashSignal ProtectedCrashSignal { get; set; }
        [Inject] public SpawnCharacterSignal SpawnCharacter { private get; set; }
        [Inject] public ProgressSignal ProgressSignal { private get; set; }
        [Inject] public RestrictNextActionSignal RestrictNextActionSignal { private get; set; }
        [Inject] public ISpeedController SpeedController { private get; set; }
        [Inject] public StartGameSignal StartGameSignal { private get; set; }
        [Inject] public StartRunSignal StartRunSignal { private get; set; }
        [Inject] public SwitchBootsSignal SwitchBoots { private get; set; }
        [Inject] public SwitchGlovesSignal SwitchGlovesSignal { private get; set; }
        [Inject] public SwitchScooterSignal SwitchScooterSignal { private get; set; }
        [Inject] public SwitchToFlyingSignal SwitchToFlying { private get; set; }
        [Inject] public SwitchShieldSignal SwithShieldSignal { private get; set; }
        [Inject] public UpdatePlayerSignal UpdatePlayerSignal { private get; set; }
        [Inject] public StopRunSignal StopRunSignal { private get; set; }
        [Inject] public SuperballStumbleSignal SuperballStumbleSignal { private get; set; }
        [Inject] public BouncePlayerBackSignal BounceBackSignal { private get; set; }
        [Inject] public BouncePlayerAsideSignal BounceAsideSignal { private get; set; }
        [Inject] public CeilingReachedSignal CeilingReachedSignal { private get; set; }
        [Inject] public BusMenNotVisibleSignal BusMenNotVisibleSignal { private get; set; }

        // Views
        [Inject] public PlayerView View { private get; set; }
        [Inject] public PlaceSuperkickBonusesSignal PlaceSuperkickBonusesSignal { private get; set; }

        #endregion

        #region callbacks

        /// <summary>
        /// Listener for PlayerActionSignal; it passes the action unchanged to the view.
        /// </summary>
        public void OnAction(PlayerAction action)
        {
            View.Act(action);
        }

        private void OnContinueGameSignal()
        {
            View.ContinueGame(true);
        }

        /// <summary>
        /// Runs once per update signal. It moves the view forward by the given time step, speed
        /// factor, animation speed and lane-switch time, then syncs GameState.PlayerPosition with
        /// the view.
        /// </summary>
        public void OnFixedUpdate(UpdatePlayerParams playerParams) {
            // && binds tighter than ||, so this reads IsPaused || (!IsRunning && IsTakingOff).
            // When the step is skipped, the position is not synced and no change signal is sent.
            if (GameState.IsPaused || !GameState.IsRunning && View.IsTakingOff) {
                return;
            }

            View.UpdatePlayer(playerParams.DeltaTime,
                            playerParams.RunningSpeedFactor,
                            playerParams.AnimationSpeedParameter,
                            playerParams.LaneSwitchTime);

            // The old position is read before it is overwritten so the change can be reported. A
            // move from (0,0,10) to (0,0,10.5) dispatches that pair. Unity's Vector3 inequality
            // uses a small tolerance, so a tiny move still updates the state but sends no signal.
            Vector3 currentPosition = GameState.PlayerPosition;
            Vector3 newPosition = View.Position;
            GameState.PlayerPosition = newPosition;
            if (currentPosition != newPosition) {
                PlayerPositionChangedSignal
                    .Dispatch(WELDAZO.Tuple.New(currentPosition, newPosition));
            }
        }

        /// <summary>
        /// Starts the parkour intro at the current running speed. If the tutorial is not finished,
        /// it also restricts the player's next action.
        /// </summary>
        public void OnGameStart(bool skipParkour) {
            View.StartParkour(GameState.TutorialFinished, skipParkour, SpeedController.CurrentRunningSpeed);
            if (!GameState.TutorialFinished) {
                OnRestrictNextAction(PlayerAction.Restricted);
            }
        }

        /// <summary>
        /// The picked-up object is ignored; only the pickup type reaches the view.
        /// </summary>
        private void OnPickup(PlayerCollisionParams.PickupType pickupType, GameObject go) {
            View.OnPickup(pickupType);
        }

        #endregion

        #region implementation

        /// <summary>
        /// Subscribes every handler. Some signals call view methods directly, and some view events
        /// are wired straight to a signal's Dispatch, with no mediator code in between.
        /// </summary>
        public override void OnRegister() {
            TrackEventSignal.AddListener(OnTrackEventSignal);
            PlayerPickupSignal.AddListener(OnPickup);
            PlayerActionSignal.AddListener(OnAction);
            PlayerStumbleSignal.AddListener(OnStumble);
            UpdatePlayerSignal.AddListener(OnFixedUpdate);
            PlayerCrashSignal.AddListener(OnCrash);
            InitSignal.AddListener(OnInit);
            ContinueGameSignal.AddListener(OnContinueGameSignal);
            SwitchScooterSignal.AddListener(OnSwitchScooter);
            SwitchToFlying.AddListener(OnSwitchToSuperman);
            SwitchGlovesSignal.AddListener(OnSwitchGloves);
            SwitchBoots.AddListener(OnSwitchBoots);
            SwithShieldSignal.AddListener(OnSwitchShield);
            CrashShieldSignal.AddListener(OnCrashShield);
            ProtectedCrashSignal.AddListener(OnProtectedCrash);
            SuperballStumbleSignal.AddListener(OnSuperballStumble);
            SpawnCharacter.AddListener(OnSpawnCharacter);
            JumpOverObjectSignal.AddListener(OnJumpOver);
            StartGameSignal.AddListener(OnGameStart);
            GameOverSignal.AddListener(OnGameOver);
            RestrictNextActionSignal.AddListener(OnRestrictNextAction);
            StopRunSignal.AddListener(View.StopRun);
            BounceBackSignal.AddListener(View.BounceBackOnCrash);
            BounceAsideSignal.AddListener(View.BounceAsideOnCrash);
            CeilingReachedSignal.AddListener(View.OnCeilingReached);
            View.SuccessfulJumpOver += OnSuccessfulJumpOver;
            View.DoubleJump += OnDoubleJump;
            View.FlyingToTheSky += OnFlyingToTheSky;
            // Reaching the track start dispatches StartRunSignal with no further logic.
            View.TrackStartReached += StartRunSignal.Dispatch;
	        View.BusMenNotVisible += BusMenNotVisibleSignal.Dispatch;
	        View.PlaceSuperkickBonuses += OnPlaceSuperkickBonuses;
        }

		/// <summary>
		/// Removes the same handlers that OnRegister added. Fresh method-group delegates still
		/// remove correctly, because delegates compare equal by target and method.
		/// </summary>
		public override void OnRemove() {
            TrackEventSignal.RemoveListener(OnTrackEventSignal);
            PlayerPickupSignal.RemoveListener(OnPickup);
			PlayerActionSignal.RemoveListener(OnAction);
			PlayerStumbleSignal.RemoveListener (OnStumble);
			UpdatePlayerSignal.RemoveListener(OnFixedUpdate);
			PlayerCrashSignal.RemoveListener (OnCrash);
			InitSignal.RemoveListener (OnInit);
			ContinueGameSignal.RemoveListener(OnContinueGameSignal);
            SwitchScooterSignal.RemoveListener(OnSwitchScooter);
			SwitchToFlying.RemoveListener (OnSwitchToSuperman);
			SwitchGlovesSignal.RemoveListener (OnSwitchGloves);
			SwitchBoots.RemoveListener (OnSwitchBoots);
			SwithShieldSignal.RemoveListener (OnSwitchShield);
			CrashShieldSignal.RemoveListener(OnCrashShield);
			ProtectedCrashSignal.RemoveListener (OnProtectedCrash);
		    SuperballStumbleSignal.RemoveListener(OnSuperballStumble);
            SpawnCharacter.RemoveListener(OnSpawnCharacter);
		    JumpOverObjectSignal.RemoveListener(OnJumpOver);
			StartGameSignal.RemoveListener(OnGameStart);
			GameOverSignal.RemoveListener(OnGameOver);
			RestrictNextActionSignal.RemoveListener(OnRestrictNextAction);
            StopRunSignal.RemoveListener(View.StopRun);
		    BounceBackSignal.RemoveListener(View.BounceBackOnCrash);
		    BounceAsideSignal.RemoveListener(View.BounceAsideOnCrash);
            CeilingReachedSignal.RemoveListener(View.OnCeilingReached);
			View.SuccessfulJumpOver -= OnSuccessfulJumpOver;
			View.DoubleJump -= OnDoubleJump;
            View.FlyingToTheSky -= OnFlyingToTheSky;
            View.TrackStartReached -= StartRunSignal.Dispatch;
	        View.BusMenNotVisible -= BusMenNotVisibleSignal.Dispatch;
	        View.PlaceSuperkickBonuses -= OnPlaceSuperkickBonuses;
        }

	    /// <summary>
	    /// Lane restriction is forwarded only for lanes -1 and 1; any other lane, such as 0, is
	    /// ignored. Event types other than these two do nothing.
	    /// </summary>
	    private void OnTrackEventSignal(TrackEventTrigger trackEventTrigger)
	    {
	        switch (trackEventTrigger.EventType)
	        {
                case TrackEventType.RestrictLanes:
	                if (trackEventTrigger.Lane == -1 || trackEventTrigger.Lane == 1)
	                {
	                    View.RestrictLane(trackEventTrigger.Lane);
	                }
	                break;
                case TrackEventType.UnrestrictLanes:
	                View.UnrestrictLanes();
	                break;
	        }
	    }

	    private void OnSuperballStumble(GameObject foo)
	    {
	        View.PlaySuperballStumbleFX();
	    }

	    /// <summary>
	    /// Sends the given end value together with the view's current fly height, so listeners get
	    /// both.
	    /// </summary>
	    private void OnPlaceSuperkickBonuses(float end)
	    {
	        PlaceSuperkickBonusesSignal.Dispatch(end, View.FlyHeight);
	    }

        /// <summary>
        /// True unless the player is jumping, falling or sliding. Stumble handlers use it to skip
        /// the side-stumble animation in those states, while the slowdown still applies.
        /// </summary>
        private bool CanPlayStumbleAnimation {
            get { return View.CurrentState != PlayerView.State.Jumping
                      && View.CurrentState != PlayerView.State.Falling
                      && View.CurrentState != PlayerView.State.Sliding; }
        }

        private void OnCrash(PlayerCollisionParams.CrashType crashType) {
            View.Crash(crashType);
        }

        private void OnCrashShield() {
            View.PlayShieldCrash();
		}

		private void OnDoubleJump() {
			// Each double jump adds the view's SuperJumpCoins to the run's coin total in the game
			// state.
			GameState.RunCoins += View.SuperJumpCoins;
		}

	    /// <summary>
	    /// Sends the flight direction to the camera, wrapped in CameraCollisionParams.
	    /// </summary>
	    private void OnFlyingToTheSky(bool flyingUp)
	    {
	        CameraSuperballSignal.Dispatch(new CameraCollisionParams(flyingUp));
	    }

		/// <summary>
		/// Stops the view's coroutines, resets its superball state and shows the player body again.
		/// </summary>
		private void OnGameOver() {
		    View.StopAllCoroutines();
            View.ResetSuperball();
			View.TogglePlayerBody(true);
		}

		/// <summary>
		/// Order matters here. The view is taken off the scooter and re-initialised first, so the
		/// position copied into the game state is the reset one; only then is the body shown.
		/// </summary>
		private void OnInit() {
			View.GetOffScooter();
			View.Init(GameState.TutorialFinished);
			GameState.PlayerPosition = View.Position;
			View.TogglePlayerBody(true);
		}

		private void OnJumpOver(string name, int id)
		{
			View.JumpOver(name, id);
		}

		private void OnProtectedCrash() {
		}

		private void OnRestrictNextAction(PlayerAction playerAction)
		{
			View.RestrictNextAction(playerAction);
		}

		/// <summary>
		/// Marks the player as spawned only after the view has spawned the character, passing
		/// whether a run is in progress.
		/// </summary>
		private void OnSpawnCharacter(GameObject character)
		{
			View.SpawnPlayer(character, GameState.IsRunning);
			GameState.PlayerIsSpawned = true;
		}

		/// <summary>
		/// Maps each stumble type to a response. On side hits, the player bounces back when
		/// steering toward the side that was hit: for Left, a target lane of -1 from previous lane
		/// 0 bounces. Most types then slow the player through DoStumble; None and SkipOver do not.
		/// </summary>
		private void OnStumble(PlayerCollisionParams.StumbleType stumbleType, string objName)
		{
			switch (stumbleType) {
				case PlayerCollisionParams.StumbleType.None:
					break;
				case PlayerCollisionParams.StumbleType.Front:
					SpeedController.DoStumble ();
					break;
				case PlayerCollisionParams.StumbleType.Left:
					if (View.TargetLane < View.PreviuosLane) {
						View.Act (PlayerAction.BounceBack);
					} else {
						// A side hit while not steering into it counts as one Dodge progress event
						// for the object that was hit.
						ProgressSignal.DispatchWithParams(new ProgressParams(GameAction.Dodge, objName, 1));
					}
					if (CanPlayStumbleAnimation) {
                        View.AnimatorWrapper.StumbleLeft ();
						// This coroutine runs on the mediator, not on the view, so the
						// StopAllCoroutines call on the view in OnGameOver does not stop it.
						StartCoroutine (View.AnimatorWrapper.ResetStumbleLeftTrigger (3));
					}
					SpeedController.DoStumble ();
					break;
				case PlayerCollisionParams.StumbleType.Right:
					if (View.TargetLane > View.PreviuosLane) {
						View.Act (PlayerAction.BounceBack);
					} else {
					    ProgressSignal.DispatchWithParams(new ProgressParams(GameAction.Dodge, objName, 1));
                    }
					if (CanPlayStumbleAnimation) {
                        View.AnimatorWrapper.StumbleRight ();
						StartCoroutine (View.AnimatorWrapper.ResetStumbleRightTrigger (3));
					}
					SpeedController.DoStumble ();
					break;
				// The with-bounce variants play the animation first and add the scooter effect
				// while riding. They never record a dodge, and they bounce only when steering into
				// the side.
				case PlayerCollisionParams.StumbleType.LeftWithBounce:
					if (CanPlayStumbleAnimation) {
                        View.AnimatorWrapper.StumbleLeft ();
                        StartCoroutine(View.AnimatorWrapper.ResetStumbleLeftTrigger(3));

                        if (View.OnScooter) {
                            View.PlayScooterStumbleLeftFx();
                        }
					}
					if (View.TargetLane < View.PreviuosLane) {
						View.Act (PlayerAction.BounceBack);
					}
					SpeedController.DoStumble ();
					break;
				case PlayerCollisionParams.StumbleType.RightWithBounce:
					if (CanPlayStumbleAnimation) {
                        View.AnimatorWrapper.StumbleRight ();
						StartCoroutine (View.AnimatorWrapper.ResetStumbleRightTrigger (3));

                        if (View.OnScooter) {
                            View.PlayScooterStumbleRightFx();
                        }
					}
					if (View.TargetLane > View.PreviuosLane) {
						View.Act (PlayerAction.BounceBack);
					}
					SpeedController.DoStumble ();
					break;
				// Back hits never bounce and never record a dodge. They only play the animation,
				// add the scooter effect and slow the player.
				case PlayerCollisionParams.StumbleType.BackLeft:
					if (CanPlayStumbleAnimation) {
                        View.AnimatorWrapper.StumbleLeft ();
						StartCoroutine (View.AnimatorWrapper.ResetStumbleLeftTrigger (3));

                        if (View.OnScooter) {
                            View.PlayScooterStumbleLeftFx();
                        }
					}
					SpeedController.DoStumble ();
					break;
				case PlayerCollisionParams.StumbleType.BackRight:
					if (CanPlayStumbleAnimation) {
                        View.AnimatorWrapper.StumbleRight ();
						StartCoroutine (View.AnimatorWrapper.ResetStumbleRightTrigger (3));

                        if (View.OnScooter) {
                            View.PlayScooterStumbleRightFx();
                        }
					}
					SpeedController.DoStumble ();
					break;
				// Seam hits bounce when steering into the side, and play no animation or dodge.
				case PlayerCollisionParams.StumbleType.LeftOnSeam:
					if (View.TargetLane < View.PreviuosLane) {
						View.Act (PlayerAction.BounceBack);
					}
					SpeedController.DoStumble ();
					break;
				case PlayerCollisionParams.StumbleType.RightOnSeam:
					if (View.TargetLane > View.PreviuosLane) {
						View.Act (PlayerAction.BounceBack);
					}
					SpeedController.DoStumble ();
					break;
                // During a sideways step the player skips over the obstacle; in any other state
                // the player bounces back. No slowdown is applied in either case.
                case PlayerCollisionParams.StumbleType.SkipOver:
			        if (View.CurrentState == PlayerView.State.StepLeft || View.CurrentState == PlayerView.State.StepRight)
			        {
			            View.Act(PlayerAction.SkipOver);
			        }
			        else
			        {
			            View.Act(PlayerAction.BounceBack);
			        }
                    break;
                default:
					// Stumble types not listed above throw instead of being ignored.
					throw new ArgumentOutOfRangeException ("stumbleType");
			}
		}

		/// <summary>
		/// Each jump-over the view reports counts as one JumpOver progress event for that object.
		/// </summary>
		private void OnSuccessfulJumpOver(string objName)
		{
			ProgressSignal.DispatchWithParams(new ProgressParams(GameAction.JumpOver, objName, 1));
		}

		private void OnSwitchBoots(bool enable, int bootsCoins) {
			View.SwitchBoots(enable, bootsCoins);
		}
	    
		private void OnSwitchGloves(bool isOn) {
			View.SwitchGloves(isOn);
		}

        private void OnSwitchScooter(bool enable) {
			View.SwitchScooter (enable);
		}

		private void OnSwitchShield(bool param) {
			View.SwitchShield(param);
		}

		/// <summary>
		/// Clears the track from the player's current z position, then switches the flight mode.
		/// This happens both when enabling and when disabling flight.
		/// </summary>
		private void OnSwitchToSuperman(bool enable) {
			ClearTrackSignal.Dispatch(View.transform.position.z);
			View.SwitchToSuperman(enable);
		}

		#endregion
	}
}
