/*
 * Drives a runner camera that follows the player. Each UpdateView call builds a target offset from
 * the player's lane and a vertical correction, smooths it per axis with SmoothDamp, and moves a
 * separate moving group to it. A state (normal, tunnel, scooter, flying) picks which CameraParams
 * and screen borders are used. In start mode the camera sits in a start segment's camera slot,
 * which a coroutine finds one frame after SetUpdateModeStart. Lerp mode blends from that slot back
 * to the run pose, and run mode pins the camera to its captured run pose. Awake and Start must
 * both run before UpdateView, and splash effects stop on their own after 2.5 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Assets.Scripts.Views;
using Assets.Scripts.Views.Enums;
using WELDAZO.FX;
using WELDAZO.Runner.Utils;
using WELDAZO.Runner.Views.Params;
using UnityEngine;
using strange.extensions.mediation.impl;

namespace WELDAZO.Runner.Views
{
    [SuppressMessage("StyleCop.CSharp.OrderingRules", "SA1201:UseFieldPropertyEvent", Justification = "No more fields")]
    [SuppressMessage("StyleCop.CSharp.OrderingRules", "SA1202:ElementsMustBeOrderedByAccess", Justification = "Pesecution")]
    public class GameCameraView : View
    {
        [SerializeField]
        [SuppressMessage("StyleCop.CSharp.DocumentationRules", "SA1650:ElementDocumentationMustBeSpelledCorrectly", Justification = "Pesecution")]
        private BackgroundTrackAndScroll _backgroundTrackAndScroll;
        [SerializeField]
        private Vector2 _cameraLerpDictance = new Vector2(0.5f, 3);
        [SerializeField]
        [SuppressMessage("StyleCop.CSharp.DocumentationRules", "SA1650:ElementDocumentationMustBeSpelledCorrectly", Justification = "Pesecution")]
        private CameraParams _flyingParams;
        /// <summary>
        /// When false, UpdateView sets the background scroll speed to 0. Otherwise the speed is
        /// BackGroundSpeed times the level's DistortionRate.
        /// </summary>
        [System.NonSerialized]
        [SuppressMessage("StyleCop.CSharp.DocumentationRules", "SA1650:ElementDocumentationMustBeSpelledCorrectly", Justification = "Pesecution")]
        public bool BackGroundSwitch;
        [System.NonSerialized]
        [SuppressMessage("StyleCop.CSharp.DocumentationRules", "SA1650:ElementDocumentationMustBeSpelledCorrectly", Justification = "Pesecution")]
        public float BackGroundSpeed = 1;
        /// <summary>
        /// The object UpdateView moves each frame. The camera transform itself only gets local
        /// offset and rotation changes.
        /// </summary>
        [SerializeField]
        private GameObject _movingGroup;
        [SerializeField]
        private CameraPlayerBorders _normalBorders;
        [SerializeField]
        [SuppressMessage("StyleCop.CSharp.DocumentationRules", "SA1650:ElementDocumentationMustBeSpelledCorrectly", Justification = "Pesecution")]
        private CameraParams _normalParams;
        [SerializeField]
        [SuppressMessage("StyleCop.CSharp.DocumentationRules", "SA1650:ElementDocumentationMustBeSpelledCorrectly", Justification = "Pesecution")]
        private PlayerView _player;
        [SerializeField]
        private CameraPlayerBorders _scooterBorders;
        [SerializeField]
        private CameraParams _scooterParams;
        /// <summary>
        /// Recomputed every UpdateView. When true, the vertical SmoothDamp uses a quarter of the y
        /// motion time, so the camera catches up faster.
        /// </summary>
        private bool _accelerateYMotion;
        private CameraPlayerBorders _borders;
        private Camera _camera;
        private CameraAnimator _cameraAnimator;
        private float _cameraInitFOV;
        private CameraParams _currentParams;
        private float _fovMotionVelocity;
        /// <summary>
        /// When false, ComputeNextPosition takes the target y as is, with no smoothing.
        /// </summary>
        private bool _interpolateHeight;
        /// <summary>
        /// Smoothed offset carried between frames. Start seeds it and both Compute methods
        /// overwrite it.
        /// </summary>
        private Vector3 _lastFramePosition;
        private LevelView _levelView;
        private float _playerPrevScreenY;
        private float _playerPrevWorldY;
        /// <summary>
        /// SmoothDamp velocities per axis. The y entry is shared by both Compute methods, so
        /// switching into or out of crash smoothing keeps vertical motion continuous.
        /// </summary>
        private Vector3 _positionMotionVelocities = Vector3.zero;
        private float _runFarClipPlane;
        /// <summary>
        /// Run parent, rotation and far clip plane are captured in Awake, before any reparenting.
        /// Run mode and ResetCamera restore them.
        /// </summary>
        private Transform _runParent;
        private Quaternion _runRotation;
        /// <summary>
        /// Read once in Start and used to turn the fractional borders into pixels.
        /// </summary>
        private int _screenHeight;
        private StartSegmentView _startSegmentView;
        private State _state;
        private CameraUpdateMode _updateMode;
        /// <summary>
        /// Kept between frames. In the double-jump branch neither condition may match, and the
        /// previous value then stays.
        /// </summary>
        private float _yCorrection;
        private EventToEffectsBinder _effects;
        /// <summary>
        /// At most one pending auto-stop coroutine per effect name. A null entry means nothing is
        /// pending.
        /// </summary>
        private Dictionary<string, Coroutine> _coroutinesSplashFX = new Dictionary<string, Coroutine>();

        /// <summary>
        /// Entering maps Normal to RunInTunnel and Scooter to ScooterInTunnel, and leaving reverses
        /// this. Any other state, including Flying, is left unchanged, so repeated calls do
        /// nothing.
        /// </summary>
        public void OnTunnelCollision(bool enter)
        {
            if (enter)
            {
                switch (CurrentState)
                {
                    case State.Normal:
                        CurrentState = State.RunInTunnel;
                        break;
                    case State.Scooter:
                        CurrentState = State.ScooterInTunnel;
                        break;
                }
            }
            else
            {
                switch (CurrentState)
                {
                    case State.RunInTunnel:
                        CurrentState = State.Normal;
                        break;
                    case State.ScooterInTunnel:
                        CurrentState = State.Scooter;
                        break;
                }
            }
        }

        /// <summary>
        /// Playing first runs the stop path, so replaying a name restarts its 2.5 second timer
        /// instead of stacking coroutines. Stopping only acts when a non-null coroutine is stored,
        /// so stopping a name that was never played does nothing.
        /// </summary>
        public void SwitchSplashFX(string name, bool play)
        {
            if (play)
            {
                SwitchSplashFX(name, false);
                _effects.Play(name);
                if (!_coroutinesSplashFX.ContainsKey(name))
                {
                    _coroutinesSplashFX.Add(name, null);
                }
                _coroutinesSplashFX[name] = StartCoroutine(DisableSplashFX(name));

            }
            else
            {
                Coroutine current = null;
                if (_coroutinesSplashFX.TryGetValue(name, out current) && current != null)
                {
                    StopCoroutine(current);
                    _coroutinesSplashFX[name] = null;
                    _effects.Stop(name, false);
                }
            }

        }

        /// <summary>
        /// After 2.5 seconds it runs the stop path, which clears the entry and stops the effect.
        /// </summary>
        private IEnumerator DisableSplashFX(string name)
        {
            yield return new WaitForSeconds(2.5f);
            SwitchSplashFX(name, false);
        }

        /// <summary>
        /// SetFlying(false) sets Normal from any state, so the following SetScooter(false) and
        /// OnTunnelCollision(false) find Normal and leave it. The explicit assignments afterwards
        /// give the same normal params and borders.
        /// </summary>
        public void ResetCamera()
        {
            SetFlying(false);
            SetScooter(false);
            OnTunnelCollision(false);

            _borders = _normalBorders;
            _currentParams = _normalParams;

            // Start mode may have reparented the camera to a segment slot, so the run parent is
            // restored here.
            transform.parent = _runParent;
            transform.rotation = _runRotation;
            _camera.farClipPlane = _runFarClipPlane;

            CurrentState = State.Normal;
            // The animator is looked up in Start among the moving group's children and may be
            // missing.
            if (_cameraAnimator)
            {
                _cameraAnimator.Reset();
            }
            SetUpdateModeStart();
            SwitchSplashFX("ContinueSplash", false);
            SwitchSplashFX("SupermanSplash", false);
            SwitchSplashFX("ProtectedCrashSplash", false);
        }


        /// <summary>
        /// Disabling sets Normal from any state, which also drops scooter or tunnel states.
        /// </summary>
        public void SetFlying(bool enable)
        {
            CurrentState = enable ? State.Flying : State.Normal;
        }


        /// <summary>
        /// Enabling from Flying or from a scooter state does nothing. Disabling outside the scooter
        /// states does nothing.
        /// </summary>
        public void SetScooter(bool enable)
        {
            if (enable)
            {
                switch (CurrentState)
                {
                    case State.Normal:
                        CurrentState = State.Scooter;
                        break;
                    case State.RunInTunnel:
                        CurrentState = State.ScooterInTunnel;
                        break;
                }
            }
            else
            {
                switch (CurrentState)
                {
                    case State.Scooter:
                        CurrentState = State.Normal;
                        break;
                    case State.ScooterInTunnel:
                        CurrentState = State.RunInTunnel;
                        break;
                }
            }
        }


        /// <summary>
        /// StopCoroutine by name works because the search was started by name. Local position and
        /// rotation are kept, so UpdateView blends from wherever the camera is.
        /// </summary>
        public void SetUpdateModeLerp()
        {
            StopCoroutine("FindStartSegmentCoroutine");
            transform.parent = _runParent;
            _updateMode = CameraUpdateMode.lerp;
        }


        /// <summary>
        /// Also cancels a pending start-segment search and snaps the camera to its run pose.
        /// </summary>
        public void SetUpdateModeRun()
        {
            StopCoroutine("FindStartSegmentCoroutine");
            transform.parent = _runParent;
            transform.localPosition = Vector3.zero;
            transform.rotation = _runRotation;
            _camera.farClipPlane = _runFarClipPlane;
            _updateMode = CameraUpdateMode.run;
        }


        /// <summary>
        /// Does not change the update mode itself. The mode becomes start only if the coroutine
        /// finds a segment.
        /// </summary>
        public void SetUpdateModeStart()
        {
            StartCoroutine("FindStartSegmentCoroutine");
        }

        
        /// <summary>
        /// Uses the animator found in Start without a null check.
        /// </summary>
        public void ShakeCamera(CameraShakeType shakeType)
        {
            _cameraAnimator.Shake(shakeType);
        }
        

        /// <summary>
        /// time is the frame delta passed to every SmoothDamp.
        /// </summary>
        public void UpdateView(float time)
        {
            // The background speed is updated even in start mode, before the early return.
            _backgroundTrackAndScroll.UpdateSpeed(BackGroundSwitch ? BackGroundSpeed * _levelView.DistortionRate : 0);
            if (_updateMode == CameraUpdateMode.start)
            {
                return;
            }

            // The player's screen y is compared with borders given as fractions of screen height.
            var playerScreenY = _camera.WorldToScreenPoint(_player.transform.localPosition).y;
            var playerWorldY = _player.transform.localPosition.y;

            // A screen y outside the screen falls back to last frame's value, so the border checks
            // below do not trigger on it.
            if (playerScreenY < -0.1 || playerScreenY > _screenHeight)
            {
                // NGUI перемещает поиграться с камерой ГГ выходит за пределы слежения и камера падает
                playerScreenY = _playerPrevScreenY;
            }

            _interpolateHeight = true;
            _accelerateYMotion = false;
            // Outside run mode, and while flying, the camera follows the player's Position.y
            // directly.
            if (_updateMode != CameraUpdateMode.run)
            {
                _yCorrection = _player.Position.y;
            }
            else
            {
                if (_player.IsFlying)
                {
                    _yCorrection = _player.Position.y;
                    _interpolateHeight = true;
                    _accelerateYMotion = true;
                }
                else
                {
                    // With DownBorder 0.2 and a screen 1000 pixels high, the player dropping below
                    // 200 pixels re-targets the camera with fast smoothing.
                    if (playerScreenY < _borders.DownBorder * _screenHeight)
                    {
                        _yCorrection = playerWorldY + _borders.DownCorrection;
                        _interpolateHeight = true;
                        _accelerateYMotion = true;
                    }
                    else if (playerScreenY > _borders.UpBorder * _screenHeight)
                    {
                        // Above the up border, y snaps without smoothing so the player cannot
                        // leave the top of the screen.
                        _yCorrection = playerWorldY + _borders.UpCorrection;
                        _interpolateHeight = false;
                        _accelerateYMotion = false;
                    }
                    else if (_player.InDoubleJump)
                    {
                        // While rising in a double jump the up correction applies. While falling,
                        // a correction applies only below the double-jump down border.
                        if (_playerPrevWorldY < playerWorldY)
                        {
                            _yCorrection = playerWorldY + _borders.DJumpUpCorrection;
                        }
                        else if (playerScreenY < _borders.DJumpDownBorder * _screenHeight)
                        {
                            _yCorrection = playerWorldY + _borders.DJumpDownCorrection;
                        }
                    }
                    else
                    {
                        // Otherwise the camera keeps the height of the last ground position, so
                        // ordinary jumps do not move it vertically.
                        _yCorrection = _player.LastGroundPosition.y;
                    }
                }
            }

            var idealPosition = GetIdealPosition(_currentParams, _player.transform.position.x);
            idealPosition.y += _yCorrection;

            // While crashing only y is smoothed, and x and z stay at last frame's values.
            idealPosition = _player.IsCrashing ? ComputeNextYPosition(idealPosition, time) : ComputeNextPosition(idealPosition, time);
            // z follows the player plus the params offset. x comes from the lane offset inside
            // idealPosition, not from the player position.
            var playerPosition = new Vector3(0f, 0f, _player.Position.z + _currentParams.Offset);
            _movingGroup.transform.position = playerPosition + idealPosition;

            _playerPrevWorldY = playerWorldY;
            _playerPrevScreenY = playerScreenY;

            if (_updateMode == CameraUpdateMode.run)
            {
                transform.localPosition = Vector3.zero;
                transform.rotation = _runRotation;
                // The w component of PositionMotionTime is the smoothing time for field of view.
                _camera.fieldOfView = Mathf.SmoothDamp(_camera.fieldOfView, _currentParams.FieldOfView, ref _fovMotionVelocity, _currentParams.PositionMotionTime.w, float.PositiveInfinity, time);
            }
            else if (_startSegmentView != null)
            {
                // The distance between the player's transform and its head transform drives the
                // blend from the start slot pose to the run pose.
                var distanceToStart = Vector3.Distance(_player.transform.position, _player.HeadTransform.position);
                // Normalizes into 0 to 1 across the range. With range 0.5 to 3, a distance of 2
                // gives (2 - 0.5) / 2.5 = 0.6.
                var lerpNormalizedValue = Mathf.Clamp01((distanceToStart - _cameraLerpDictance.x) / (_cameraLerpDictance.y - _cameraLerpDictance.x));

                float angle = Quaternion.Angle(_runRotation, _startSegmentView.CameraSlotTransform.rotation);
                // Turns from the run rotation toward the slot rotation by the blend fraction of
                // the angle between them.
                transform.rotation = Quaternion.RotateTowards(_runRotation, _startSegmentView.CameraSlotTransform.rotation, lerpNormalizedValue * angle);

                Vector3 difference = _startSegmentView.CameraSlotTransform.position - transform.parent.position;
                transform.localPosition = difference * lerpNormalizedValue;
                // Field of view and far plane go from run values at blend 0 to the segment's
                // values at blend 1.
                _camera.fieldOfView = Mathf.Lerp(_currentParams.FieldOfView, _startSegmentView.CameraFov, lerpNormalizedValue);
                _camera.farClipPlane = Mathf.Lerp(_runFarClipPlane, _startSegmentView.CameraFarPlane, lerpNormalizedValue);
            }
        }


        /// <summary>
        /// If the AssetSwitcher asset is not found in Resources, no background child is enabled.
        /// Otherwise the child named by LastAppliedPrefix is activated when it exists.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            _camera = GetComponent<Camera>();
            _runParent = transform.parent;
            _runRotation = transform.rotation;
            _runFarClipPlane = _camera.farClipPlane;
            _levelView = FindObjectOfType<LevelView>();
            _effects = GetComponent<EventToEffectsBinder>();
            var assetDb = Resources.Load<AssetSwitcherDb>("AssetSwitcher");
            if (assetDb == null)
            {
                return;
            }
            var lastAppliedBg = transform.FindChild(assetDb.LastAppliedPrefix);
            if (lastAppliedBg != null)
            {
                lastAppliedBg.gameObject.SetActive(true);
            }

        }

        /// <summary>
        /// Setting the state here also picks the normal params, which GetIdealPosition needs to
        /// seed the smoothed position.
        /// </summary>
        protected override void Start()
        {
            base.Start();
            if (_player == null)
            {
                _player = FindObjectOfType<PlayerView>();
            }
            _screenHeight = Screen.height;

            CurrentState = State.Normal;
            _lastFramePosition = GetIdealPosition(_currentParams, _player.transform.position.x);

            _cameraAnimator = _movingGroup.GetComponentInChildren<CameraAnimator>();
        }

        /// <summary>
        /// Each state swap replaces both the params and the borders. Tunnel states use the same
        /// sets as their non-tunnel states, and Flying pairs flying params with normal borders.
        /// </summary>
        private State CurrentState
        {
            get
            {
                return _state;
            }

            set
            {
                _state = value;
                switch (_state)
                {
                    case State.Normal:
                    case State.RunInTunnel:
                        _currentParams = _normalParams;
                        _borders = _normalBorders;
                        break;
                    case State.Scooter:
                        _currentParams = _scooterParams;
                        _borders = _scooterBorders;
                        break;
                    case State.ScooterInTunnel:
                        _borders = _scooterBorders;
                        _currentParams = _scooterParams;
                        break;
                    case State.Flying:
                        _borders = _normalBorders;
                        _currentParams = _flyingParams;
                        break;
                }
                
            }
        }

        /// <summary>
        /// Same smoothing as the inline field-of-view update in UpdateView, sharing the same
        /// velocity.
        /// </summary>
        private float ComputeFieldOfView(float targetFOV, float deltaTime)
        {
            return Mathf.SmoothDamp(_camera.fieldOfView, targetFOV, ref _fovMotionVelocity, _currentParams.PositionMotionTime.w, float.PositiveInfinity, deltaTime);
        }

        /// <summary>
        /// Each axis is smoothed with its own time from PositionMotionTime x, y and z. A y time of
        /// 0.4 becomes 0.1 when accelerated.
        /// </summary>
        private Vector3 ComputeNextPosition(Vector3 position, float deltaTime)
        {
            _lastFramePosition =
                new Vector3(
                    Mathf.SmoothDamp(_lastFramePosition.x,
                                     position.x,
                                     ref _positionMotionVelocities.x,
                                     _currentParams.PositionMotionTime.x,
                                     float.PositiveInfinity,
                                     deltaTime),
                    _interpolateHeight ?
                        Mathf.SmoothDamp(_lastFramePosition.y,
                                     position.y,
                                     ref _positionMotionVelocities.y,
                                         _accelerateYMotion ? (_currentParams.PositionMotionTime.y/4.0f) : _currentParams.PositionMotionTime.y,
                                     float.PositiveInfinity,
                                     deltaTime)
                        :position.y,
                    Mathf.SmoothDamp(_lastFramePosition.z,
                                     position.z,
                                     ref _positionMotionVelocities.z,
                                     _currentParams.PositionMotionTime.z,
                                     float.PositiveInfinity,
                                     deltaTime));
            return _lastFramePosition;
        }

        /// <summary>
        /// Smooths only y toward the target and keeps the last x and z.
        /// </summary>
        private Vector3 ComputeNextYPosition(Vector3 position, float deltaTime)
        {
            var y = Mathf.SmoothDamp(_lastFramePosition.y,
                                 position.y,
                                 ref _positionMotionVelocities.y,
                                 _currentParams.PositionMotionTime.y,
                                 float.PositiveInfinity,
                                 deltaTime);
            _lastFramePosition =
                    new Vector3(_lastFramePosition.x,
                       y,
                       _lastFramePosition.z);
            return _lastFramePosition;
        }
        /// <summary>
        /// Waits one frame before searching. If no StartSegmentView exists, the parent and update
        /// mode stay unchanged.
        /// </summary>
        private IEnumerator FindStartSegmentCoroutine()
        {
            yield return null;

            _startSegmentView = FindObjectOfType<StartSegmentView>();
            if (_startSegmentView != null)
            {
                transform.parent = _startSegmentView.CameraSlotTransform;
                // Zeroing the local angles and position seats the camera exactly on the slot.
                transform.localEulerAngles = transform.localPosition = Vector3.zero;
                _camera.fieldOfView = _startSegmentView.CameraFov;
                _camera.farClipPlane = _startSegmentView.CameraFarPlane;
                _updateMode = CameraUpdateMode.start;
            }
        }

        /// <summary>
        /// Starts Distance behind the origin on z and rotates it by Angle, which raises it.
        /// Distance 10 and Angle 30 give about (0, 5, -8.66). Then x = LaneOffset times playerX /
        /// 0.2, so playerX 0.4 with LaneOffset 1.5 gives x = 3.
        /// </summary>
        private static Vector3 GetIdealPosition(CameraParams param, float playerX)
        {
            var idealPosition = new Vector3(0f, 0f, -param.Distance);
            idealPosition = Quaternion.AngleAxis(-param.Angle, Vector3.left) * idealPosition;

            var laneNumber = (playerX / 0.2f);
            idealPosition.x = param.LaneOffset * laneNumber;

            return idealPosition;
        }
        /// <summary>
        /// start keeps the camera parked on a segment slot, lerp blends toward the run pose, and
        /// run follows the player.
        /// </summary>
        private enum CameraUpdateMode : byte
        {
            start,
            lerp,
            run
        }
        /// <summary>
        /// Picks which CameraParams and borders the CurrentState setter applies.
        /// </summary>
        private enum State
        {
            Normal,
            RunInTunnel,
            Scooter,
            ScooterInTunnel,
            Flying
        }
    }
}
