/*
 * Moves and animates the runner's player character, turning discrete actions (jump, slide, lane
 * step, shield, bounce) into per-frame motion of a CharacterController. A mediator-side caller
 * invokes Act for input and UpdatePlayer each frame, and UpdatePlayer runs ApplyMovement,
 * CorrectPlayerPosition and UpdateCurrentSegment in that order. ApplyMovement blends lane
 * SmoothDamp, forward speed and a jump-curve or gravity vertical term, then moves the controller
 * and advances the State machine. Shared fields such as CurrentState, TargetLane, _fallVelocity
 * and _speedModifier are written by Act, the coroutines and the frame update alike. SpawnPlayer
 * must run before Init or UpdatePlayer, because those use AnimatorWrapper and the effect binders
 * it sets up.
 */
using strange.extensions.mediation.impl;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using WELDAZO.Animation;
using WELDAZO.FX;
using WELDAZO.Generic;
using WELDAZO.Generic.Extensions;
using WELDAZO.Runner.Level;
using WELDAZO.Runner.Mediators;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Model.Config;
using WELDAZO.Runner.Model.Level;
using WELDAZO.Runner.Params;
using WELDAZO.Runner.Sound;
using WELDAZO.Unity.SimpleMinMax;
using WELDAZO.Unity.Exceptions;
using WELDAZO.Unity.Extensions;
using UnityEngine;
using WELDAZO.Runner.Controllers;
using WELDAZO.Runner.Signals;
using PlayerAnimatorWrapper = WELDAZO.Runner.PlayerAnimatorWrapperRio;

namespace WELDAZO.Runner.Views
{
    public class PlayerView : View
    {
        /// <summary>
        /// Movement phase of the player. UpdatePlayer does nothing while in Start, and
        /// ApplyMovement's second switch uses it to decide when to land, fall or return to Running.
        /// </summary>
        public enum State
        {
            Start,
            Running,
            Jumping,
            Falling,
            Sliding,
            StepLeft,
            StepRight,
            CrashingDown
        }

        /// <summary>
        /// Integer values written to the shield Animator's "state" parameter, so the order of
        /// members must match the animator's conditions.
        /// </summary>
        private enum ShieldAnimatorState : byte
        {
            reset,
            show,
            hide,
            crash
        }

        /// <summary>
        /// Two sized shapes for one collider, one for normal running and one for sliding, swapped
        /// by Apply.
        /// </summary>
        [Serializable]
        public class CapsuleColliderValues
        {
            [SerializeField]
            private Collider _collider;
            [SerializeField]
            private Vector3 _normalCenter;
            [SerializeField]
            private float _normalHeight;
            [SerializeField]
            private float _normalRadius;
            [SerializeField]
            private Vector3 _slideCenter;
            [SerializeField]
            private float _slideHeight;
            [SerializeField]
            private float _slideRadius;

            /// <summary>
            /// CharacterController is tested first and returns early, so a controller never reaches
            /// the CapsuleCollider branch. A collider of any other type is left unchanged.
            /// </summary>
            public void Apply(bool slide)
            {
                var characterController = _collider as CharacterController;
                if (characterController != null)
                {
                    characterController.center = slide ? _slideCenter : _normalCenter;
                    characterController.radius = slide ? _slideRadius : _normalRadius;
                    characterController.height = slide ? _slideHeight : _normalHeight;
                    return;
                }

                var capsuleCollider = _collider as CapsuleCollider;
                if (capsuleCollider != null)
                {
                    capsuleCollider.center = slide ? _slideCenter : _normalCenter;
                    capsuleCollider.radius = slide ? _slideRadius : _normalRadius;
                    capsuleCollider.height = slide ? _slideHeight : _normalHeight;
                    return;
                }
            }
        }

        public event Action<string> SuccessfulJumpOver;
        public event Action<bool> FlyingToTheSky;
        public event Action DoubleJump;
        public event Action TrackStartReached;
        public event Action BusMenNotVisible;
        public event Action<float> PlaceSuperkickBonuses;

        [Inject] public ILevelModel LevelModel { private get; set; }
        [Inject] public IRunnerSounds RunnerSounds { private get; set; }
        [Inject] public IGameState GameState { private get; set; }
        [Inject] public ProgressSignal ProgressSignal { private get; set; }
        [Inject] public TryActivateShieldSignal TryActivateShieldSignal { private get; set; }
        [Inject] public IProgressManager ProgressManager { private get; set; }
        [Inject] public ISettings Settings { private get; set; }
        [Inject] public ISpeedController SettingsController { private get; set; }
        [Inject] public ILevelController LevelController { private get; set; }
        [Inject] public IInventory Inventory { private get; set; }

        private const string _shieldAnimatorParameterStateName = "state";

        [SerializeField]
        private CharacterController _characterController;
        [SerializeField]
        private CapsuleColliderValues _physicsColliderValues;
        [SerializeField]
        private CapsuleColliderValues _triggerColliderValues;
        [SerializeField]
        private StorableAnimationCurve _jumpCurve;
        [SerializeField]
        private StorableAnimationCurve _doubleJumpCurve;
        [SerializeField]
        private StorableAnimationCurve _superballSlowdownCurve;
        [SerializeField]
        private float _maxFallSpeed;
        [SerializeField]
        private ScooterView _scooterView;
        [SerializeField]
        [Range(1, 10)]
        private int _stumbleClipTypesCount;
        [SerializeField]
        private CoinMagnetView _magnetView;
        [SerializeField]
        private SuperballView _superballView;
        [SerializeField]
        private float _slideTime = 0.08f;
        [SerializeField]
        private float _gravity = 5f;
        [SerializeField]
        [Range(0.1f, 3f)]
        private float _takeOffTime = 1f;
        [SerializeField]
        private float _fallVelocity;
        [SerializeField]
        private float _BounceAsideDistance;
        [SerializeField]
        private float _superballSpeedModifier = 5f;
        [SerializeField]
        private float _superballDisappearDelay = 0.5f;
        [SerializeField]
        private float _superballDisappearEffectDelay = 0.3f;
        [SerializeField]
        private float _startParkourStepsDelayTutorFinished = 0.7f;
        [SerializeField]
        private float _startParkourStepsDelayTutorNotFinished = 0.3f;
        [SerializeField]
        private float _scooterBounceAsideDistance;
        [Tooltip("сколько прибавить к позиции контроллера, чтобы получить точку, по которой можно проверить, не находится ли контроллер внутри другого коллайдера")]
        [SerializeField]
        private float _inBoundsCheckAddDistance = 0.04f;
        [SerializeField]
        private Animator _shieldAnimator;

        private State _prevState = State.Running;

        /// <summary>
        /// Objects passed by JumpOver during the current jump, as (name without '#' suffix,
        /// instance id). LandPlayer reads and clears it.
        /// </summary>
        private readonly List<Tuple<string, int>> _jumpOverObjects = new List<Tuple<string, int>>(8);

        /// <summary>
        /// Lane that SwitchLane refuses to enter. Init and UnrestrictLanes set it to -1000, the
        /// value that means no lane is restricted.
        /// </summary>
        private int _restrictedLane;
        /// <summary>
        /// True while a BounceBack move is under way. UpdatePlayer clears it once x is within 0.02
        /// of the lane target, and any new step clears it at once.
        /// </summary>
        private bool _inBounce = false;
        private Segment _currentSegment;

        /// <summary>
        /// World x the player is steered toward, always 0.2 times a lane index, e.g. lane -1 gives
        /// -0.2.
        /// </summary>
        private float _laneTargetPosition;
        /// <summary>
        /// SmoothDamp's ref velocity for the x axis. IsInSwipe reads it, and clamping in
        /// CorrectPlayerPosition zeroes it.
        /// </summary>
        private float _laneSwitchVelocity;

        /// <summary>
        /// Multiplies the running speed in UpdatePlayer. Slowdown curves set it, the superball sets
        /// it to _superballSpeedModifier, and resets return it to 1.
        /// </summary>
        private float _speedModifier = 1f;

        private float _flyingVelocity;

        private Vector3 _lastGroundPosition;

        /// <summary>
        /// Seconds since the jump began. ApplyMovement evaluates the jump curve at this time.
        /// </summary>
        private float _jumpTime;
        private float _jumpStartHeight;
        /// <summary>
        /// Id of the object stood on at takeoff. It equals _defaultId when nothing on layer 12 was
        /// below.
        /// </summary>
        private int _jumpFromObjId;
        /// <summary>
        /// Instance id of this view's own GameObject. GetBottomObjectId ignores it and returns it
        /// when no hit is found, so it works as "no object".
        /// </summary>
        private int _defaultId;

        private bool _canAct;

        private bool _superJumpMagnet;
        private bool _glovesMagnet;

        /// <summary>
        /// Time.time when the slide began, or -1 when not sliding. Checks compare it with &gt; 0.
        /// </summary>
        private float _slideStartedTime;
        private float _stepStartedTime;

        private Transform _playerTransform;
        [SerializeField]
        private Vector3 _initPosition;

        private GameObject _character;

        private EventToEffectsBinder _playerEffects;
        private EventToEffectsBinder _commonEffects;

        private PlayerMediator.PlayerAction _tutorialRestrictedAction;

        /// <summary>
        /// Forward speed used during the parkour intro while the caller passes a running speed of
        /// 0. TrackingStartTrackReachCoroutine zeroes it once z reaches 0.
        /// </summary>
        private float _trackReachSpeed = 0f;

        private bool _isTutorialFinished;

        /// <summary>
        /// World z where the superball flight is expected to end. UpdatePlayer uses it to place
        /// bonuses ahead of that point.
        /// </summary>
        private float _superBallEndDistance;
        private bool _superkickBonusesPlaced = false;

        /// <summary>
        /// Character children hidden by TogglePlayerBody(false). Only those are re-enabled later,
        /// so parts that were already inactive stay off.
        /// </summary>
        private List<GameObject> _superballPlayerDisabledParts = new List<GameObject>();

        /// <summary>
        /// Set by hide, crash and reset so that a pending ShieldResetAndShow does not switch to
        /// show after it.
        /// </summary>
        private bool _cancelShieldAnimation = false;

        private AnimationEventReciever _animationEventReciever;

        public float FlyHeight = 0.5f;

        /// <summary>
        /// False whenever the controller is disabled, such as during superball flight, even if the
        /// body touches ground.
        /// </summary>
        private bool IsGrounded
        {
            get { return _characterController.enabled && _characterController.isGrounded; }
        }

        public Vector3 Position
        {
            get { return transform.position; }
        }

        public Position LevelPosition
        {
            get { return transform.position.ToLevelPosition(); }
        }

        public int CurrentDistance
        {
            // Track distance in cells of 0.3 world units, floored. For example z = 1.0 gives 3,
            // and z = -0.1 gives -1.
            get { return Mathf.FloorToInt(transform.position.z / 0.3f); }
        }

        public AnimationCurve JumpCurve
        {
            get { return _jumpCurve.Curve; }
        }

        public AnimationCurve DoubleJumpCurve
        {
            get { return _doubleJumpCurve.Curve; }
        }

        public PlayerAnimatorWrapper AnimatorWrapper { get; private set; }

        public State CurrentState { get; private set; }

        public bool OnScooter { get; private set; }

        public int TargetLane { get; private set; }

        public int PreviuosLane { get; private set; }

        public int MinLane { get; private set; }

        public int MaxLane { get; private set; }

        public int BaseLane { get; private set; }

        public Vector3 LastGroundPosition
        {
            get { return _lastGroundPosition; }
        }

        public bool IsFlying { get; private set; }

        public bool IsCrashing { get; private set; }

        public bool CanDoubleJump { get; private set; }

        public int SuperJumpCoins { get; private set; }

        public bool InDoubleJump { get; private set; }

        /// <summary>
        /// Any lane velocity above 0.001 in magnitude counts as still switching.
        /// </summary>
        public bool IsInSwipe
        {
            get { return Mathf.Abs(_laneSwitchVelocity) > 0.001f; }
        }

        public Transform HeadTransform { get; private set; }

        public bool IsTakingOff { get; private set; }

        protected override void Awake()
        {
            // The child named "Player" is the parent for spawned characters and the root searched
            // for the shadow component.
            _playerTransform = transform.Find("Player");
            _initPosition = transform.position;
            TargetLane = 0;
            PreviuosLane = 0;
            MinLane = 0;
            MaxLane = 0;
            BaseLane = 0;

            _currentSegment = null;

            // A freshly spawned scooter needs its geometry included in the rendered shadow, so the
            // shadow is rebuilt.
            _scooterView.Spawned += OnScooterSpawned;

            base.Awake();
        }

        /// <summary>
        /// Polls once per frame until the player's z is no longer negative, then signals that the
        /// track start is reached. Clearing _trackReachSpeed ends the speed substitution in
        /// UpdatePlayer.
        /// </summary>
        private IEnumerator TrackingStartTrackReachCoroutine()
        {
            var waitEndOfFrame = new WaitForEndOfFrame();
            while (transform.position.z < 0) //пока не достигли начала трассы
            {
                yield return waitEndOfFrame;
            }
            TrackStartReached.Dispatch();
            _trackReachSpeed = 0f;
        }

        public void SpawnPlayer(GameObject character, bool isRunning)
        {
            // The old receiver is detached before the old character is destroyed, so its animation
            // events stop calling into this view.
            if (_character != null)
            {
                AnimationEventReciever = null;
                DestroyCharacter();
            }

            _character = character;
            character.transform.parent = _playerTransform;
            character.transform.localPosition = Vector3.zero;

            var characterAnimator = character.GetComponent<Animator>();

            // The wrapper is rebuilt per character because it is bound to that character's
            // Animator.
            AnimatorWrapper = new PlayerAnimatorWrapper(characterAnimator, RunnerSounds, _stumbleClipTypesCount);

            AnimatorWrapper.Reset(_isTutorialFinished);

            _playerEffects = character.GetComponent<EventToEffectsBinder>();
            _commonEffects = GetComponent<EventToEffectsBinder>();

            // Searched from this view's root, so the mount points may belong to the new character
            // or any other child.
            var mountPoints = GetComponentInChildren<CharacterMountPoints>();

            HeadTransform = mountPoints.Head;

            ReCreateShadow(isRunning);

            // Stored only after spawning, and used as the "no object" id in jump-over checks.
            _defaultId = gameObject.GetInstanceID();

            _physicsColliderValues.Apply(false);
            _triggerColliderValues.Apply(false);

            SetDefaultFallVelocity();

            // Assigning through the property unsubscribes any previous receiver and subscribes the
            // parkour and bus events of the one found now.
            AnimationEventReciever = GetComponentInChildren<AnimationEventReciever>();

            if (!isRunning)
            {
                ResetShield();
            }
        }

        public void StopRun()
        {
            RunnerSounds.StopRun();
        }

        /// <summary>
        /// Collects the character's geometry plus scooter geometry when present, then builds the
        /// shadow from it. It does nothing when no shadow reference exists under the player root.
        /// </summary>
        private void ReCreateShadow(bool show)
        {
            var ref1 = _playerTransform.GetComponentInChildren<RenderedShadowRef>();
            if (ref1 == null)
            {
                return;
            }

            var geometries = new List<GameObject>();
            geometries.AddRange(_character.GetComponent<CharacterGeometryHelper>().GetCharacterGeometry());
            if (_scooterView.Geometry != null)
            {
                geometries.Add(_scooterView.Geometry);
            }

            ref1.CreateRenderShadow(geometries.ToArray());

            ShowShadow(show);
        }

        private void ShowShadow(bool show)
        {
            // Includes inactive children, so a hidden shadow can still be found and shown again.
            var shadowRef = _playerTransform.GetComponentsInChildren<RenderedShadowRef>(true).FirstOrDefault();
            if (shadowRef != null)
            {
                shadowRef.Show = show;
            }
        }

        /// <summary>
        /// The parkour step delay comes from the tutorial state. An unfinished tutorial uses the
        /// not-finished delay whatever skipParkour is, a finished one with skip uses 0, and
        /// otherwise the finished delay applies (0.3, 0 and 0.7 by default).
        /// </summary>
        public void StartParkour(bool isTutorFinished, bool skipParkour, float trackReachSpeed)
        {
            ResetShield();
            _trackReachSpeed = trackReachSpeed;
            float delay = !isTutorFinished ? _startParkourStepsDelayTutorNotFinished : skipParkour ? 0f : _startParkourStepsDelayTutorFinished;
            AnimatorWrapper.ToRoad(skipParkour, delay, this);
        }

        public void RestrictNextAction(PlayerMediator.PlayerAction action)
        {
            _tutorialRestrictedAction = action;
        }

        public void Act(PlayerMediator.PlayerAction action)
        {
            // Tutorial gating. Restricted blocks every action. A specific action allows only that
            // action, once, and then returns to Restricted. Unrestricted allows everything.
            if (_tutorialRestrictedAction == PlayerMediator.PlayerAction.Restricted) return;
            // With a specific action set, any other action is dropped here. A match falls through
            // and re-locks the gate for the next input.
            if (_tutorialRestrictedAction != PlayerMediator.PlayerAction.Unrestricted && _tutorialRestrictedAction != action)
                return;
            if (_tutorialRestrictedAction != PlayerMediator.PlayerAction.Unrestricted)
                _tutorialRestrictedAction = PlayerMediator.PlayerAction.Restricted;

            // This runs after the tutorial gate, so an allowed tutorial action is used up even
            // while acting is disabled.
            if (!_canAct)
                return;
            
            var state = CurrentState;
            switch (action)
            {
                case PlayerMediator.PlayerAction.Jump:
                    // IsGrounded is false while the controller is disabled, so jumps are ignored
                    // during superball flight.
                    if (state != State.Jumping && IsGrounded && !IsTakingOff && !IsFlying)
                    {
                        Jump();
                        AnimatorWrapper.Jump(CanDoubleJump);
                        ProgressSignal.DispatchWithParams(new ProgressParams(GameAction.Jump));
                    }
                    return;
                case PlayerMediator.PlayerAction.Slide:
                    if (!IsTakingOff && !IsFlying && state != State.Sliding)
                    {
                        AnimatorWrapper.Slide();
                        Slide();
                        ProgressSignal.DispatchWithParams(new ProgressParams(GameAction.Tackle));
                    }
                    return;
                case PlayerMediator.PlayerAction.StepLeft:
                    // The lane target changes whenever SwitchLane succeeds. The step animation and
                    // state only follow when not taking off and not mid-air or sliding, or when
                    // flying, which lets the superball steer in the air.
                    if (SwitchLane(true))
                    {
                        if (!IsTakingOff 
                            && ((state != State.Falling && state != State.Jumping && state != State.Sliding) || IsFlying))
                        {
                            AnimatorWrapper.StepLeft();
                            _superballView.FlyLeft();
                            SetCurrentState(State.StepLeft);
                            _stepStartedTime = Time.time;
                        }
                    }
                    _inBounce = false;
                    return;
                case PlayerMediator.PlayerAction.StepRight:
                    if (SwitchLane(false))
                    {
                        if (!IsTakingOff 
                            && ((state != State.Falling && state != State.Jumping && state != State.Sliding) || IsFlying))
                        {
                            AnimatorWrapper.StepRight();
                            _superballView.FlyRight();
                            SetCurrentState(State.StepRight);
                            _stepStartedTime = Time.time;
                        }
                    }
                    _inBounce = false;
                    return;
                case PlayerMediator.PlayerAction.ShieldActivate:
                    // The scale trigger only plays when a shield is owned and the shield is
                    // flagged active. The activation signal is sent either way.
                    if (Inventory.Shields > 0 && GameState.IsShieldActive)
                    {
                        _shieldAnimator.SetTrigger("ScaleTrigger");
                    }

                    TryActivateShieldSignal.Dispatch();
                    break;
                case PlayerMediator.PlayerAction.BounceBack:
                    BounceBack();
                    // Blocks input for 0.05 s so the bounce is not overridden at once by another
                    // step.
                    StartCoroutine(DisableActingForSeconds(0.05f));
                    return;
                case PlayerMediator.PlayerAction.SkipOver:
                    AnimatorWrapper.SkipOver();
                    // Starts the wrapper's coroutine that clears the skip-over trigger, passing 4
                    // as its argument.
                    StartCoroutine(AnimatorWrapper.ResetSkipOverTrigger(4));
                    break;
                default:
                    throw new ArgumentOutOfRangeException("action");
            }
        }

        public void Crash(PlayerCollisionParams.CrashType crashType)
        {
            // Resets the vertical speed so the crash animation does not start with a leftover jump
            // or fall velocity.
            SetDefaultFallVelocity();

            IsCrashing = true;
            switch (crashType)
            {
                case PlayerCollisionParams.CrashType.Default:
                    AnimatorWrapper.CrashingDown();
                    break;
                case PlayerCollisionParams.CrashType.ObstacleMovingForward:
                    if (IsGrounded)
                    {
                        AnimatorWrapper.CrashForward();
                    }
                    else
                    {
                        AnimatorWrapper.CrashingDown();
                    }
                    break;
                case PlayerCollisionParams.CrashType.ObstacleMovingBackward:
                    AnimatorWrapper.CrashBackward();

                    if (_characterController.enabled)
                    {
                        // stepOffset is zeroed for the corrective Move and put back afterwards.
                        var stepOffsetPrev = _characterController.stepOffset;
                        _characterController.stepOffset = 0;
                        var start = Position;
                        // The controller is disabled before the transform is moved, since an
                        // enabled CharacterController would override a direct position change.
                        _characterController.enabled = false;

                        //происходит непонятный хак. выглядит так, что charactercontroller не заполучается оттолкнуться в сторону, потому что он помещается вплотную к ящику. и если просто поднять его на время перемещения чуть выше, можно добиться адекватного перемещения
                        this.transform.position += Vector3.back * 0.2f;

                        _characterController.enabled = true;

                        Debug.DrawLine(start, Position, Color.blue, 10 /*time*/);

                        var startNew = Position;
                        // Trace: the player is teleported 0.2 back, so vec is (0, 0, 0.2) and vec2
                        // is (0, -0.2, 0.2). Move then sweeps forward and down by those amounts
                        // with collisions.
                        var vec = start - startNew;
                        var vec2 = vec + Vector3.down * vec.magnitude;
                        _characterController.Move(vec2);

                        _characterController.stepOffset = stepOffsetPrev;
                        Debug.DrawRay(startNew, vec2, Color.green, 10 /*time*/);
                        Debug.DrawLine(startNew, Position, Color.red, 10 /*time*/);
                    }
                    break;
            }
            SetCurrentState(State.CrashingDown);
        }

        private void PlayEffect(string effect)
        {
            _playerEffects.Play(effect);
            _superballView.PlayEffect(effect);
        }

        /// <summary>
        /// Arms the jump. ApplyMovement then follows the jump curve from _jumpStartHeight, and
        /// LandPlayer later uses the takeoff object id and the cleared jump-over list.
        /// </summary>
        public void Jump()
        {
            _jumpTime = Time.deltaTime;
            _jumpStartHeight = transform.position.y;
            _jumpFromObjId = GetBottomObjectId();
            _jumpOverObjects.Clear();
            SetCurrentState(State.Jumping);

            if (CanDoubleJump)
            {
                // When the magnet is off, a double jump turns it on for this jump only. LandPlayer
                // turns it off again unless the gloves pickup is active.
                if (!_magnetView.enabled)
                {
                    _superJumpMagnet = true;
                    _magnetView.SwitchGloves(true, true);
                }

                InDoubleJump = true;
                DoubleJump.Dispatch();
                _playerEffects.Play("SuperJump");
            }

            // Jumping out of a slide restores the normal collider sizes at once, without
            // restarting the run sound.
            if (_slideStartedTime > 0f)
            {
                ResetSlideChanges(false);
            }
        }

        /// <summary>
        /// Drives _speedModifier along the slowdown curve until its last key time, then computes
        /// where the flight ends. Example: with a powerup duration of 10, a curve lasting 1.5, a
        /// running speed of 2 and a modifier of 5, the end is z + 2*5*8.5, which is z + 85.
        /// </summary>
        private IEnumerator SuperBallSlowdown()
        {
            var curve = _superballSlowdownCurve.Curve;
            float superBallTime = Time.deltaTime;
            while(superBallTime < curve.keys[curve.keys.Length-1].time)
            {
                superBallTime += Time.deltaTime;
                _speedModifier = curve.Evaluate(superBallTime);
                yield return null;
            }

            float effectiveSuperballTime = ProgressManager.GetPowerupDuration(PowerupType.ElletraLogo) - superBallTime;

            _superBallEndDistance = transform.position.z + SettingsController.CurrentRunningSpeed * _superballSpeedModifier * effectiveSuperballTime;

            // The level controller gets the same end distance and remaining time so the next
            // checkpoint can follow the flight.
            LevelController.RecalculateNextCheckpointOnSuperball(_superBallEndDistance, effectiveSuperballTime);

            TogglePlayerBody(false);
            _superballView.FlyEffect();
            _speedModifier = _superballSpeedModifier;
            // This ends the take-off that SwitchToSuperman began, so UpdatePlayer can start the
            // bonus check.
            IsTakingOff = false;
            _superkickBonusesPlaced = false;
        }

        private IEnumerator FlyToTheSky()
        {
            var curve = _superballSlowdownCurve.Curve;
            // Waits until the second key of the slowdown curve, which this coroutine reads as the
            // kick moment, then disables the controller so flight moves the transform directly.
            float end = Time.time + curve.keys[1].time;
            while (Time.time < end)
            {
                yield return null;
            }
            _superballView.KickBall();
            _characterController.enabled = false;
            IsFlying = true;
            FlyingToTheSky.Dispatch(true);
        }

        private IEnumerator SuperballDisappearDelay()
        {
            // Both times are measured from the call. The disappear effect plays once at 0.3 s by
            // default, and control returns at 0.5 s.
            float end = Time.time + _superballDisappearDelay;
            float disappearEffectTime = Time.time + _superballDisappearEffectDelay;
            bool disappearEffectPlayed = false;
            while (Time.time < end)
            {
                if (!disappearEffectPlayed && Time.time >= disappearEffectTime)
                {
                    _superballView.DisappearEffect();
                    disappearEffectPlayed = true;
                }
                yield return null;
            }
            _characterController.enabled = true;
            IsFlying = false;
            _superballView.SwitchToFly(false);
            // Height is snapped back to the last grounded y, because flight raised the player
            // toward FlyHeight with the controller off.
            transform.position = new Vector3(transform.position.x, LastGroundPosition.y, transform.position.z);
            TogglePlayerBody(true);
            FlyingToTheSky.Dispatch(false);
            _speedModifier = 1f;
            // SwitchGloves skips the effects and animator while flying, so they are applied here
            // after landing.
            if (_magnetView.enabled)
            {
                SwitchGloves(true);
            }
        }

        public void JumpOver(string objName, int objId)
        {
            int bracketIndex = objName.IndexOf('#');
            // Keeps only the text before the first '#', e.g. "Crate#2" becomes "Crate", so
            // instances are reported under one name.
            string nameFinal = bracketIndex == -1 ? objName : objName.Substring(0, bracketIndex);
            _jumpOverObjects.Add(Tuple.New(nameFinal, objId));
        }

        public void Init(bool isTutorFinished)
        {
            _commonEffects.StopAll();
            _playerEffects.StopAll();

            // Called with false, it also resets lanes, the animator and any superball flight
            // before the rest of the reset runs.
            ContinueGame(false);
            InDoubleJump = false;
            // The controller is disabled around the teleport to the start position, so the new
            // position is kept.
            _characterController.enabled = false;
            _characterController.transform.Reset();
            _lastGroundPosition = _characterController.transform.position = _initPosition;
            _characterController.enabled = true;

            _isTutorialFinished = isTutorFinished;

            AnimatorWrapper.Reset(isTutorFinished);

            ShowShadow(false);

            _jumpTime = 0f;
            _jumpStartHeight = transform.position.y;
            _jumpFromObjId = _defaultId;
            _jumpOverObjects.Clear();
            InDoubleJump = false;
            _prevState = State.Running;
            CurrentState = State.Start;
            IsCrashing = false;
            _slideStartedTime = -1f;
            IsFlying = false;
            _laneSwitchVelocity = 0f;
            _laneTargetPosition = 0f;
            _speedModifier = 1f;
            _inBounce = false;
            // No lane is restricted after a restart.
            _restrictedLane = -1000;

            // An unfinished tutorial starts with every action blocked until RestrictNextAction
            // opens one.
            if(!isTutorFinished)
            {
                RestrictNextAction(PlayerMediator.PlayerAction.Restricted);
            }

            _canAct = true;
        }

        public void ContinueGame(bool continueGame)
        {
            // Resuming sets Running at once. A fresh start uses Start, which UpdatePlayer skips
            // until parkour finishes.
            CurrentState = continueGame ? State.Running : State.Start;
            _prevState = CurrentState;

            TargetLane = BaseLane;
            IsCrashing = false;
            _laneTargetPosition = 0f;
            _laneSwitchVelocity = 0f;
            _inBounce = false;
            _jumpOverObjects.Clear();

            AnimatorWrapper.Reset(continueGame);

            if (continueGame)
            {
                AnimatorWrapper.Run(true);
            }

            AnimatorWrapper.SwitchGloves(_magnetView.enabled);

            // Only a fresh start cancels flight. Resuming keeps the superball state as it is.
            if (!continueGame)
            {
                ResetSuperball();
            }
        }

        public void UpdatePlayer(float deltaTime, float runningSpeedFactor, float animationSpeedParameter, float laneSwitchTime)
        {
            if (CurrentState == State.Start)
            {
                return;
            }
            GameState.IsGrounded = IsGrounded;
            AnimatorWrapper.Speed = animationSpeedParameter;
            AnimatorWrapper.Random = UnityEngine.Random.value;

            // During the parkour intro the caller's speed can be 0, and the stored track-reach
            // speed keeps the player moving toward z = 0.
            if (runningSpeedFactor == 0f && _trackReachSpeed > 0)
            {
                runningSpeedFactor = _trackReachSpeed;
            }
            // Order matters: movement first, then clamping to the lane range, then reading the
            // segment from the corrected position.
            ApplyMovement(runningSpeedFactor * _speedModifier, laneSwitchTime, deltaTime);
            CorrectPlayerPosition();
            UpdateCurrentSegment();

            if (_slideStartedTime > 0f)
            {
                // The collider shrink lasts _slideTime seconds. The Sliding state itself ends 0.1
                // s later in ApplyMovement.
                if (Time.time - _slideStartedTime >= _slideTime)
                {
                    ResetSlideChanges(true);
                }
            }

            if (_inBounce)
            {
                if (Mathf.Abs(_laneTargetPosition - transform.position.x) < 0.02f)
                {
                    _inBounce = false;
                }
            }

            if (IsFlying && !IsTakingOff && !_superkickBonusesPlaced)
            {
                // Bonuses are placed once, when the player comes within VisibleCellsCount cells of
                // the end. Example: with an end of 100 and 20 visible cells, this fires at z ≥ 94
                // and places them at 99.85.
                if (transform.position.z >= _superBallEndDistance - Settings.VisibleCellsCount * 0.3f)
                {
                    _superkickBonusesPlaced = true;
                    PlaceSuperkickBonuses.Dispatch(_superBallEndDistance - 0.15f);
                }
            }
        }

        public void OnPickup(PlayerCollisionParams.PickupType pickupType)
        {
            if (!GameState.IsRunning)
            {
                return;
            }

            // A coin picks its sound by state: the magnet sound first, then the airborne sound,
            // then the grounded sound.
            if (pickupType == PlayerCollisionParams.PickupType.Coin && _playerEffects != null)
            {
                _playerEffects.Play("PickupCoin");
                if (_magnetView.enabled)
                {
                    RunnerSounds.CoinCollectMagnet();
                }
                else
                {
                    if (!IsGrounded)
                    {
                        RunnerSounds.CoinCollectJump();
                    }
                    else
                    {
                        RunnerSounds.CoinCollect();
                    }
                }
            }
            else
            {
                switch (pickupType)
                {
                    case PlayerCollisionParams.PickupType.Gloves:
                        PlayEffect("PickupGloves");
                        break;
                    case PlayerCollisionParams.PickupType.Whistle:
                        PlayEffect("PickupWhistle");
                        break;
                    case PlayerCollisionParams.PickupType.Boots:
                        PlayEffect("PickupBoots");
                        break;
                    case PlayerCollisionParams.PickupType.ContestItem:
                        PlayEffect("PickupClover");
                        break;
                    case PlayerCollisionParams.PickupType.Shield:
                        PlayEffect("PickupShield");
                        break;
                    case PlayerCollisionParams.PickupType.Bag:
                        PlayEffect("PickupBag");
                        break;
                    case PlayerCollisionParams.PickupType.Cup:
                        PlayEffect("PickupCup");
                        break;
                }

                RunnerSounds.GetItem();
            }
        }
        public void SwitchToSuperman(bool enable)
        {
            // Both directions mark take-off. Enabling clears it at the end of SuperBallSlowdown,
            // and disabling clears it in TogglePlayerBody(true) after the disappear delay.
            IsTakingOff = true;
            AnimatorWrapper.SwitchToSuperman(enable, InDoubleJump);
            if (enable)
            {
                RunnerSounds.StopRun();
                SettingsController.SetElletraLogoSpeed(SettingsController.CurrentRunningSpeed);
                SettingsController.SwitchToElletraLogoSpeed(true);
                _superballView.SwitchToFly(true);
                // The two coroutines run side by side: one eases the speed along the curve, the
                // other kicks the ball and leaves the ground at the curve's second key.
                StartCoroutine(SuperBallSlowdown());
                StartCoroutine(FlyToTheSky());
            }
            else
            {
                SettingsController.SwitchToElletraLogoSpeed(false);
                _superballView.LetItFall();
                StartCoroutine(SuperballDisappearDelay());
            }
        }

        public void ResetSuperball()
        {
            // Puts flight state back without the disappear animation or the height snap used by
            // SuperballDisappearDelay.
            IsFlying = false;
            _superballView.SwitchToFly(false);
            FlyingToTheSky.Dispatch(false);
            _speedModifier = 1f;
        }

        public void TogglePlayerBody(bool enable)
        {
            if (enable)
            {
                // Re-enabling also stops the glove and super-jump effects whose powerups ended
                // during flight.
                IsTakingOff = false;
                foreach (var obj in _superballPlayerDisabledParts)
                {
                    obj.SetActive(true);
                }
                _superballPlayerDisabledParts.Clear();
                if (_playerEffects)
                {
                    if (_magnetView && !_magnetView.enabled)
                    {
                        _playerEffects.Stop("Gloves");
                    }
                    if (!CanDoubleJump)
                    {
                        _playerEffects.Stop("SwitchSuperJump");
                    }
                }
            }
            else
            {
                // Only children that are active now are recorded and hidden, so the later restore
                // brings back exactly these.
                for (int i = 0; i < _character.transform.childCount; i++)
                {
                    Transform child = _character.transform.GetChild(i);
                    if(!child.gameObject.activeSelf)
                    {
                        continue;
                    }
                    _superballPlayerDisabledParts.Add(child.gameObject);
                    child.gameObject.SetActive(false);
                }
            }
        }

        public void PlayScooterStumbleLeftFx()
        {
            _scooterView.PlayStumbleLeftFx();
        }

        public void PlayScooterStumbleRightFx()
        {
            _scooterView.PlayStumbleRightFx();
        }

        public void SwitchScooter(bool enable)
        {
            if (enable)
            {
                // Input is blocked for half a second while the scooter mounts, and the run speed
                // eases along the same curve the superball uses.
                StartCoroutine(DisableActingForSeconds(0.5f));
                StartCoroutine(SlowdownRunByCurve(_superballSlowdownCurve.Curve));
                AnimatorWrapper.SwitchToScooter(_scooterView.Animator);
                RunnerSounds.SwitchScooter(true);
                OnScooter = true;
            }
            else
            {
                StartCoroutine(GetOffScooterCoroutine());
            }
        }

        private IEnumerator GetOffScooterCoroutine()
        {
            // Dismounting waits for ground contact. A disabled controller reads as not grounded,
            // so this keeps waiting until it is enabled again.
            while(!IsGrounded)
            {
                yield return null;
            }
            StartCoroutine(DisableActingForSeconds(0.3f));
            GetOffScooter();
        }

        public void GetOffScooter()
        {
            if (!OnScooter)
                return;

            RunnerSounds.SwitchScooter(false);
            if (AnimatorWrapper != null)
            {
                AnimatorWrapper.ToDefaultAnimation();
            }
            OnScooter = false;
            RunnerSounds.StopRun();
            RunnerSounds.StartRun(0.5f, this);
        }

        /// <summary>
        /// Overlapping calls are not counted: whichever finishes first sets _canAct back to true.
        /// </summary>
        private IEnumerator DisableActingForSeconds(float sec)
        {
            _canAct = false;
            yield return new WaitForSeconds(sec);
            _canAct = true;
        }

        private IEnumerator SlowdownRunByCurve(AnimationCurve curve)
        {
            float time = Time.deltaTime;
            while(time < curve.keys[curve.keys.Length-1].time)
            {
                time += Time.deltaTime;
                _speedModifier = curve.Evaluate(time);
                yield return null;
            }
        }

        public void SwitchGloves(bool isOn)
        {
            _glovesMagnet = isOn;
            _magnetView.SwitchGloves(isOn, false);
            // The magnet view and _glovesMagnet are updated even in flight. Effects and animator
            // are left for SuperballDisappearDelay.
            if (IsFlying)
                return;
            if (isOn)
            {
                _playerEffects.Play("Gloves");
            }
            else
            {
                _playerEffects.Stop("Gloves");
            }
            AnimatorWrapper.SwitchGloves(isOn);
        }

        public void SwitchShield(bool param)
        {
            if (param)
            {
                _commonEffects.Play("ShieldShow");
                StartCoroutine(ShieldResetAndShow());
            }
            else
            {
                _commonEffects.Play("ShieldHide");
                _cancelShieldAnimation = true;
                _shieldAnimator.SetInteger(_shieldAnimatorParameterStateName, (int)ShieldAnimatorState.hide);
            }
        }

        /// <summary>
        /// The reset state is held for one frame so the animator leaves any previous shield state
        /// before show is requested. A hide, crash or reset call in that frame cancels the show.
        /// </summary>
        private IEnumerator ShieldResetAndShow()
        {   
            _cancelShieldAnimation = false;
            _shieldAnimator.SetInteger(_shieldAnimatorParameterStateName, (int)ShieldAnimatorState.reset);
            yield return null; //ждем 1 кадр, чтобы включилась анимация сброса
            if (!_cancelShieldAnimation) //если успели сбросить
            {
                //запускаем анимацию показа щита
                _shieldAnimator.SetInteger(_shieldAnimatorParameterStateName, (int)ShieldAnimatorState.show);
            }
        }

        private void ResetShield()
        {
            _cancelShieldAnimation = true;
            _shieldAnimator.SetInteger(_shieldAnimatorParameterStateName, (int)ShieldAnimatorState.reset);
        }

        public void PlayShieldCrash()
        {
            _cancelShieldAnimation = true;
            _commonEffects.Play("ShieldCrash");
            _shieldAnimator.SetInteger(_shieldAnimatorParameterStateName, (int)ShieldAnimatorState.crash);
        }

        public void SwitchBoots(bool enable, int bootsCoins)
        {
            if (enable)
            {
                _playerEffects.Play("SwitchSuperJump");
            }
            else
            {
                _playerEffects.Stop("SwitchSuperJump");
            }
            CanDoubleJump = enable;
            SuperJumpCoins = bootsCoins;
        }

        public void PlaySuperballStumbleFX()
        {
            _commonEffects.Play("SuperballStumble");
        }

        public void RestrictLane(int lane)
        {
            _restrictedLane = lane;
        }

        public void UnrestrictLanes()
        {
            _restrictedLane = -1000;
        }

        /// <summary>
        /// Moves TargetLane one lane within [MinLane, MaxLane] and returns whether it moved.
        /// PreviuosLane is overwritten even on failure. Example: TargetLane 0, MaxLane 1, right
        /// gives lane 1 and x target 0.2. If lane 1 is restricted, it reverts to 0 and returns
        /// false.
        /// </summary>
        private bool SwitchLane(bool left)
        {
            bool success = true;
            var targetLane = TargetLane;
            PreviuosLane = targetLane;
            if (left)
            {
                if (targetLane > MinLane)
                {
                    --targetLane;
                }
                else
                {
                    success = false;
                }
            }
            else if (targetLane < MaxLane)
            {
                ++targetLane;
            }
            else
            {
                success = false;
            }

            // The target is recomputed below after the restriction check, so only the second
            // assignment takes effect.
            _laneTargetPosition = 0.2f * targetLane;
            TargetLane = targetLane;

            if (TargetLane == _restrictedLane)
            {
                TargetLane = PreviuosLane;
                success = false;
            }

            _laneTargetPosition = 0.2f * TargetLane;
            return success;
        }

        /// <summary>
        /// Steps back toward PreviuosLane by comparing it with the target. Equal lanes give no move
        /// but still enter the bounce state, and a second call is ignored until the bounce ends.
        /// </summary>
        private void BounceBack()
        {
            if (_inBounce)
            {
                return;
            }
            if (TargetLane < PreviuosLane)
            {
                SwitchLane(false);
            }
            else if (TargetLane > PreviuosLane)
            {
                SwitchLane(true);
            }
            _inBounce = true;
        }

        private void Slide()
        {
            SetCurrentState(State.Sliding);

            if(OnScooter)
            {
                _scooterView.PlaySlideFx();
            }

            // The physics and trigger colliders both shrink, so obstacles are tested against the
            // slide shape.
            _physicsColliderValues.Apply(true);
            _triggerColliderValues.Apply(true);
            _slideStartedTime = Time.time;
        }

        private void ResetSlideChanges(bool trySwitchSound)
        {
            // The run sound restarts only when the slide ends naturally, not when it is cut short
            // by a jump.
            if (trySwitchSound && !IsCrashing && !IsTakingOff && !OnScooter)
                RunnerSounds.StartRun(0, null);

            _physicsColliderValues.Apply(false);
            _triggerColliderValues.Apply(false);
            _slideStartedTime = -1f;
        }

        /// <summary>
        /// _prevState lets the Sliding case in ApplyMovement tell a slide started in the air from
        /// one started on the ground.
        /// </summary>
        private void SetCurrentState(State state)
        {
            _prevState = CurrentState;
            CurrentState = state;
        }

        private void UpdateCurrentSegment()
        {
            // Negative z is the parkour intro before the track, where no segment lookup is done.
            if (Position.z < 0)
            {
                return;
            }

            var currentPosition = new Position(TargetLane, CurrentDistance);
            var nextSegment = LevelModel.FindSegmentAt(currentPosition);
            if (_currentSegment != null && nextSegment != null)
            {
                // When moving between segments, the lane index is shifted by the difference of
                // their lane offsets. Example: with a current offset of 2, a TargetLane of 1 and a
                // next offset of 3, the result is 0.
                int targetLane = _currentSegment.Offset.Lane + TargetLane - nextSegment.Offset.Lane;
                TargetLane = targetLane;
            }

            if (nextSegment != null)
            {
                int currentDistanceInSegment = CurrentDistance - nextSegment.Offset.Distance;
                BaseLane = nextSegment.Offset.Lane;
                // Lane limits come from the segment template at the distance inside the segment,
                // shifted by the segment's base lane.
                MinLane = BaseLane + nextSegment.Template.FindMinLaneAt(currentDistanceInSegment);
                MaxLane = BaseLane + nextSegment.Template.FindMaxLaneAt(currentDistanceInSegment);
            }

            // A null segment is stored too, so the next found segment skips the offset shift.
            _currentSegment = nextSegment;
        }

        /// <summary>
        /// Clamps x to the current lane range, e.g. MinLane -1 gives a minimum x of -0.2. It stops
        /// any lane motion and pins both lane fields to the edge, so a narrowing track pushes the
        /// player inward.
        /// </summary>
        private void CorrectPlayerPosition()
        {
            float x = transform.position.x;
            float xMin = MinLane * 0.2f;
            float xMax = MaxLane * 0.2f;

            if (x < xMin)
            {
                transform.SetWorldX(xMin);
                _laneSwitchVelocity = 0f;
                TargetLane = MinLane;
                PreviuosLane = MinLane;

                _laneTargetPosition = 0.2f * MinLane;
                if (IsGrounded)
                {
                    // The ground record is updated only when grounded, so a later landing restore
                    // does not put the player outside the track.
                    _lastGroundPosition.x = xMin;
                }
            }
            else if (x > xMax)
            {
                transform.SetWorldX(xMax);
                _laneSwitchVelocity = 0f;
                TargetLane = MaxLane;
                PreviuosLane = MaxLane;

                _laneTargetPosition = 0.2f * MaxLane;
                if (IsGrounded)
                {
                    _lastGroundPosition.x = xMax;
                }
            }
        }

        public float SuperballSpeedModifier { get { return _superballSpeedModifier; } }

        public void OnCeilingReached()
        {
            SetCurrentState(State.Falling);
        }

        private void ApplyMovement(float runningSpeedFactor, float laneSwitchTime, float deltaTime)
        {
            var movement = Vector3.zero;

            if (!IsCrashing)
            {
                float xPosition = transform.position.x;
                // SmoothDamp returns a new x, and subtracting the current x turns it into this
                // frame's step toward the lane target.
                movement.x = Mathf.SmoothDamp(xPosition, _laneTargetPosition, ref _laneSwitchVelocity,
                laneSwitchTime, float.PositiveInfinity, deltaTime) - xPosition;

                movement.z = runningSpeedFactor * deltaTime;
            }

            // The cap is per-frame distance, e.g. a _maxFallSpeed of 10 allows at most 0.1 units
            // of drop per frame.
            float maxFallSpeed = _maxFallSpeed / 100f;
            if (!IsFlying)
            {
                var fallCurve = InDoubleJump ? DoubleJumpCurve : JumpCurve;
                switch (CurrentState)
                {
                    case State.Jumping:
                        _jumpTime += deltaTime;
                        if(_jumpTime < fallCurve.keys[fallCurve.keys.Length-1].time)
                        {
                            // Here the value is the gap between the current height and the curve
                            // height, so subtracting it moves onto the curve. Example: start 0,
                            // now 0.1, curve 0.3 gives -0.2, which moves up by 0.2.
                            _fallVelocity = _characterController.transform.position.y - _jumpStartHeight - fallCurve.Evaluate(_jumpTime);
                        }
                        else
                        {
                            SetCurrentState(State.Falling);
                            // Gravity adds gravity·dt² each frame, e.g. 5 · 0.02² is an extra
                            // 0.002 units per frame.
                            _fallVelocity += _gravity * deltaTime * deltaTime;
                        }
                        break;

                    case State.Sliding:
                        // Sliding pushes down at the maximum rate, so a slide started in the air
                        // drops quickly.
                        _fallVelocity = maxFallSpeed;
                        break;

                    default:
                        if (IsGrounded)
                        {
                            // A small downward push is kept on the ground, since
                            // CharacterController.isGrounded only reports ground touched during
                            // the last Move.
                            SetDefaultFallVelocity();
                        }
                        else
                        {
                            _fallVelocity += _gravity * deltaTime * deltaTime;
                        }
                        break;
                }

                // Only downward speed is capped. Negative values from the rising part of the jump
                // curve pass unchanged.
                if (_fallVelocity > maxFallSpeed)
                {
                    _fallVelocity = maxFallSpeed;
                }

                movement -= new Vector3(0, _fallVelocity, 0);
            }
            else
            {
                // Flight eases y toward FlyHeight over roughly _takeOffTime, using its own
                // SmoothDamp velocity.
                float yPosition = transform.position.y;
                movement.y = Mathf.SmoothDamp(yPosition, FlyHeight, ref _flyingVelocity, _takeOffTime, float.PositiveInfinity, deltaTime) - yPosition;
            }

            if (_characterController.enabled)
            {
                _characterController.Move(movement);
            }
            else
            {
                // The controller is disabled during flight and some teleports, so the transform is
                // moved without collision.
                transform.position += movement;
            }

            switch (CurrentState)
            {
                case State.Jumping:
                    if (IsGrounded)
                    {
                        LandPlayer();
                    }
                    break;
                case State.Falling:
                case State.CrashingDown:
                    if (IsGrounded)
                    {
                        LandPlayer();
                    }
                    break;
                case State.Running:
                    if(!IsGrounded)
                    {
                        SetCurrentState(State.Falling);
                        AnimatorWrapper.Fall();
                    }
                    break;
                case State.Sliding:
                    // A slide that began in the air lands first. Otherwise the state returns to
                    // Running 0.1 s after the collider shrink ends.
                    if (_prevState == State.Falling || _prevState == State.Jumping)
                    {
                        if (IsGrounded)
                        {
                            LandPlayer();
                            break;
                        }
                        
                    }
                    if (Time.time - _slideStartedTime >= _slideTime + 0.1f)
                    {
                        SetCurrentState(State.Running);
                    }
                    break;
                case State.StepLeft:
                case State.StepRight:
                    if (!IsGrounded)
                    {
                        SetCurrentState(State.Falling);
                        AnimatorWrapper.Fall();
                    }
                    else if (Time.time - _stepStartedTime >= laneSwitchTime * 2)
                    {
                        SetCurrentState(State.Running);
                    }
                    break;
            }

            if (IsGrounded)
            {
                _lastGroundPosition = Position;
            }
        }

        /// <summary>
        /// Reports each jumped-over object only when the jump started on a real object and that
        /// object is neither the takeoff nor the landing surface. It then clears jump data,
        /// restarts the run sound when allowed, and returns to Running.
        /// </summary>
        private void LandPlayer()
        {
            int id = GetBottomObjectId();
            var num = _jumpOverObjects.Count;
            for (int i = 0; i < num; ++i)
            {
                var tuple = _jumpOverObjects[i];
                if (_jumpFromObjId != _defaultId && _jumpFromObjId != tuple.Second && id != tuple.Second)
                {
                    SuccessfulJumpOver.Dispatch(tuple.First);
                }
            }
            _jumpOverObjects.Clear();
            _jumpFromObjId = _defaultId;

            InDoubleJump = false;

            var isCrashing = IsCrashing;
            if (GameState.IsRunning 
                && !GameState.TutorialSlowdown 
                && !isCrashing 
                && !IsTakingOff
                && CurrentState != State.Sliding)
            {
                RunnerSounds.StartRun(0f, null);
            }

            // The state is still the pre-landing one here, so the animator can tell a slide
            // landing from a normal one before it is replaced by Running.
            AnimatorWrapper.Land(isCrashing, CurrentState != State.Sliding);
            SetCurrentState(State.Running);

            if(OnScooter)
            {
                _scooterView.PlayLandedFx();
            }

            // Removes the magnet that a double jump turned on, unless the gloves pickup also holds
            // it.
            if (_superJumpMagnet && !_glovesMagnet)
            {
                _superJumpMagnet = false;
                _magnetView.SwitchGloves(false);
            }
        }

        private int GetBottomObjectId()
        {
            // All hits within 2 units below, on layer 12 only. The nearest hit that is not this
            // view's own object wins.
            var results = Physics.RaycastAll(transform.position, Vector3.down, 2f, 1 << 12);
            
            int minId = _defaultId;
            float minDist = float.MaxValue;
            for(int i=0, num=results.Length; i!=num; ++i)
            {
                var hit = results[i];
                // Objects with a rigidbody are identified by the rigidbody, so every collider of
                // one body gives the same id.
                var idCurr = hit.rigidbody != null ? hit.rigidbody.GetInstanceID() : hit.collider.gameObject.GetInstanceID();
                if (idCurr != _defaultId)
                {
                    if (hit.distance < minDist)
                    {
                        minDist = hit.distance;
                        minId = idCurr;
                    }
                }
            }
            return minId;
        }

        #region Default implementations

        private void SetDefaultFallVelocity()
        {
            // Ten times smaller than the fall cap used in ApplyMovement, giving a light downward
            // push that keeps ground contact.
            _fallVelocity = _maxFallSpeed / 1000f;
        }

        private AnimationEventReciever AnimationEventReciever
        {
            get
            {
                return _animationEventReciever;
            }
            set
            {
                // Assigning the same receiver again does nothing, which avoids double
                // subscriptions.
                if (_animationEventReciever == value)
                {
                    return;
                }

                if (_animationEventReciever != null)
                {
                    TrackOffAnimationEvents(_animationEventReciever);
                }

                _animationEventReciever = value;

                if (_animationEventReciever != null)
                {
                    TrackOnAnimationEvents(_animationEventReciever);
                }
            }
        }

        private void DestroyCharacter()
        {
            AnimatorWrapper = null;
            // Destroyed immediately so a new character's GetComponentInChildren calls in the same
            // frame cannot find parts of the old one.
            DestroyImmediate(_character);
            _character = null;

            Resources.UnloadUnusedAssets();
        }

        private void TrackOnAnimationEvents(AnimationEventReciever reciever)
        {
            if (reciever == null) return;
            reciever.ParkourFinished += OnParkourFinished;
            reciever.LandedOnParkour += OnLandedOnParkour;
            reciever.BusMenNotVisible += OnBusMenNotVisible;
        }

        private void TrackOffAnimationEvents(AnimationEventReciever reciever)
        {
            if (reciever == null) return;
            reciever.ParkourFinished -= OnParkourFinished;
            reciever.LandedOnParkour -= OnLandedOnParkour;
            reciever.BusMenNotVisible -= OnBusMenNotVisible;
        }

        private void OnBusMenNotVisible()
        {
            BusMenNotVisible.Dispatch();
        }

        private void OnParkourFinished()
        {
            // Parkour end switches to normal running and starts watching for z to reach 0.
            SetCurrentState(State.Running);
            AnimatorWrapper.Run(false);
            StartCoroutine(TrackingStartTrackReachCoroutine());
        }

        private void OnLandedOnParkour()
        {
            ShowShadow(true);
        }

        private void OnScooterSpawned()
        {
            ReCreateShadow(true);
        }

        #endregion

        #region Советская разработка

        public void BounceBackOnCrash()
        {
            
        }

        public void BounceAsideOnCrash()
        {
            StartCoroutine(GoAside());
        }

        /// <summary>
        /// Pushes the player sideways by xStep for 10 frames. The step is positive unless the
        /// target is to the right and no bounce is active, or the target is not to the right and a
        /// bounce is active. Example: a _BounceAsideDistance of 1 gives 0.1 per frame, 1 in total.
        /// </summary>
        IEnumerator GoAside()
        {
            float xStep = OnScooter ? _scooterBounceAsideDistance : _BounceAsideDistance/10f;
            if (_laneTargetPosition > transform.position.x)
            {
                if (!_inBounce) //если едем на нужную нам полосу
                {
                    xStep *= -1;
                }
            }
            else 
            {
                if (_inBounce) //если отбрасываемся от нужной нам полосы
                {
                    xStep *= -1;
                }
            }

            for (int i = 0; i < 10; i++)
            {
                Vector3 deltaMove = new Vector3(xStep, 0f, 0f);

                _characterController.Move(deltaMove);
                yield return null;
            }
        }

        #endregion
    }
}
