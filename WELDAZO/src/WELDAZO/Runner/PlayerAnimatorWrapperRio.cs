/*
 * Drives the runner character's Unity Animator, and a second scooter Animator while riding, from
 * gameplay calls, and plays the matching sounds through IRunnerSounds. Parameter names are hashed
 * once in the constructor, and every action goes through the private SetTrigger, ResetTrigger and
 * SetBool helpers. Those helpers always write the character animator, and copy the write to the
 * scooter animator only while the current layer is OnScooter and the caller asks for it.
 * SwitchToScooter must run before ToDefaultAnimation, because the latter uses and then clears the
 * stored scooter animator. The current layer and the gloves flag together decide the hand layer
 * weights.
 */
using System;
using System.Collections;
using System.Linq;
using WELDAZO.FX;
using WELDAZO.Generic;
using WELDAZO.Runner.Sound;
using UnityEngine;

namespace WELDAZO.Runner
{
    public class PlayerAnimatorWrapperRio
    {
        /// <summary>
        /// Each value is cast to int and used directly as an Animator layer index, so the order
        /// must match the controller's layers: Default 0, OnScooter 1, Hands 2, SC_Hands 3.
        /// </summary>
        public enum Layer
        {
            Default,
            OnScooter,
            Hands,
            SC_Hands
        }

        const string DefaultStateName = "run";
        const string StartIdleInBus = "IdleInBus";
        const string StartSkipParkour = "StartSkipParkour";
        const string State_run = "run";
        const string StartDismountState = "StartDismount";
        const string DismountedState = "Dismounted";
        const string DismountPositionName = "DismountPosition";

        readonly Animator _animator;

        readonly int _skipOverFlag;
        readonly int _randomParameter;
        readonly int _landedFlag;
        readonly int _fallFlag;

        readonly int _stepLeftFlag;
        readonly int _stepRightFlag;
        readonly int _scStepLeftFlag;
        readonly int _scStepRightFlag;

        readonly int _stumbleLeftFlag;
        readonly int _stumbleRightFlag;
        readonly int _scStumbleLeftFlag;
        readonly int _scStumbleRightFlag;
        readonly int _stumbleFrontFlag;
        readonly int _stumbleRandomFlag;

        readonly int _slideFlag;
        readonly int _scSlideFlag;
        readonly int _jumpFlag;
        readonly int _scJumpFlag;
        readonly int _superJumpFlag;

        readonly int _crashFlag;
        readonly int _scCrashFlag;
        readonly int _crashForwardFlag;
        readonly int _crashBackwardFlag;

        readonly int _supermanOnFlag;
        readonly int _supermanOffFlag;
        readonly int _supermanOnFastFlag;
        readonly int _startGameFlag;
        readonly int _startRunFlag;

        readonly int _scooterEndFlag;
        readonly int _toScooterStateName;
        readonly int _defaultScooterStateName;
        readonly int _endScooterStateName;

        readonly IRunnerSounds _runnerSounds;

        readonly int _stumbleClipsCount;

        Layer _currentLayer = Layer.Default;
        /// <summary>
        /// Set only between SwitchToScooter and ToDefaultAnimation; null the rest of the time,
        /// which the mirroring helpers rely on by checking the current layer first.
        /// </summary>
        Animator _scooterAnimator;

        /// <summary>
        /// Holds the renderers found under the character animator in the constructor; Reset shows
        /// or hides them.
        /// </summary>
        UnityEngine.Renderer[] _renderers = new UnityEngine.Renderer[0];
        
        /// <summary>
        /// Remembered so SetGloveLayersWeight can reapply the glove state when the layer changes on
        /// entering or leaving the scooter.
        /// </summary>
        bool _withGloves;

        /// <summary>
        /// Parameter hashes are computed once here so later calls avoid hashing strings each time;
        /// stumbleClipsCount is kept as the bound passed to RandomUtils.Next when picking a stumble
        /// variant.
        /// </summary>
        public PlayerAnimatorWrapperRio(Animator animator, IRunnerSounds runnerSounds, int stumbleClipsCount)
        {
            _renderers = animator.GetComponentsInChildren<UnityEngine.Renderer>();

            _skipOverFlag = Animator.StringToHash("SkipOver");
            _randomParameter = Animator.StringToHash("random");
            _landedFlag = Animator.StringToHash("Landed");
            _fallFlag = Animator.StringToHash("Fall");

            _stepLeftFlag = Animator.StringToHash("StepLeft");
            _stepRightFlag = Animator.StringToHash("StepRight");
            _scStepLeftFlag = Animator.StringToHash("SC_StepLeft");
            _scStepRightFlag = Animator.StringToHash("SC_StepRight");
            
            _stumbleLeftFlag = Animator.StringToHash("StumbleLeft");
            _stumbleRightFlag = Animator.StringToHash("StumbleRight");
            _scStumbleLeftFlag = Animator.StringToHash("SC_StumbleLeft");
            _scStumbleRightFlag = Animator.StringToHash("SC_StumbleRight");
            _stumbleFrontFlag = Animator.StringToHash("StumbleFront");

            _slideFlag = Animator.StringToHash("Slide");
            _scSlideFlag = Animator.StringToHash("SC_Slide");
            _jumpFlag = Animator.StringToHash("Jump");
            _scJumpFlag = Animator.StringToHash("SC_Jump");
            _superJumpFlag = Animator.StringToHash("SuperJump");

            _crashFlag = Animator.StringToHash("Crash");
            _scCrashFlag = Animator.StringToHash("SC_Crash");
            _crashForwardFlag = Animator.StringToHash("CrashForward");
            _crashBackwardFlag = Animator.StringToHash("CrashBackward");

            _supermanOnFlag = Animator.StringToHash("SupermanOn");
            _supermanOffFlag = Animator.StringToHash("SupermanOff");
            _supermanOnFastFlag = Animator.StringToHash("SupermanOnFast");
            _startGameFlag = Animator.StringToHash("StartGame");
            _startRunFlag = Animator.StringToHash("StartRun");

            _scooterEndFlag = Animator.StringToHash("SC_End");
            _toScooterStateName = Animator.StringToHash("SC_start");
            _defaultScooterStateName = Animator.StringToHash("SC_run");
            _endScooterStateName = Animator.StringToHash("SC_end");

            _animator = animator;
            _runnerSounds = runnerSounds;
            _stumbleClipsCount = stumbleClipsCount;
            _stumbleRandomFlag = Animator.StringToHash("StumbleRandom");
        }

        public float Random
        {
            set { _animator.SetFloat(_randomParameter, value); }
        }

        /// <summary>
        /// Write-only; keeps both animators in step, and SwitchToScooter also copies the current
        /// speed when the scooter animator is attached.
        /// </summary>
        public float Speed
        {
            set
            {
                // The implicit Unity bool test is false both for null and for a destroyed scooter
                // animator, so neither is touched.
                if (_scooterAnimator) _scooterAnimator.speed = value;
                _animator.speed = value;
            }
        }

        #region Methods

        /// <summary>
        /// The three crash methods fire a crash trigger on the character, mirror SC_Crash to the
        /// scooter, and drop the glove layers; only the direction of the trigger and the sound flag
        /// differ.
        /// </summary>
        public void CrashBackward()
        {
            SetTrigger(_crashBackwardFlag, false);
            _runnerSounds.Crash(false);
            SetTrigger(_scCrashFlag, true);
            TurnOffAdditionalLayers();
        }

        public void CrashForward()
        {
            SetTrigger(_crashForwardFlag, false);
            SetTrigger(_scCrashFlag, true);
            TurnOffAdditionalLayers();
            _runnerSounds.Crash(true);
        }

        public void CrashingDown()
        {
            SetTrigger(_crashFlag, false);
            SetTrigger(_scCrashFlag, true);
            TurnOffAdditionalLayers();
            _runnerSounds.Crash(false);
        }

        /// <summary>
        /// Landed is cleared first so the controller leaves the grounded state; it is written only
        /// when set, and mirrored to the scooter.
        /// </summary>
        public void Fall()
        {
            if (GetBool(_landedFlag))
                SetBool(_landedFlag, false, true);
            SetTrigger(_fallFlag, false);
        }

        public void Jump(bool doubleJump = false)
        {
            if (GetBool(_landedFlag))
                SetBool(_landedFlag, false, true);
            // doubleJump picks SuperJump instead of Jump; the scooter always receives the plain
            // SC_Jump.
            SetTrigger(doubleJump ? _superJumpFlag : _jumpFlag, false);
            SetTrigger(_scJumpFlag, true);
            _runnerSounds.Jump();
        }

        public void Land(bool crash = false, bool playLandSound = true)
        {
            SetBool(_landedFlag, true, true);
            // Clearing a still pending Fall trigger stops it from firing after the character is
            // already on the ground.
            ResetTrigger(_fallFlag, false);
            if (playLandSound)
                _runnerSounds.Landing(crash);
        }

        /// <summary>
        /// Returns both animators to the start pose and clears every action trigger, so no input
        /// queued before the reset fires afterwards; show decides whether the character and its
        /// shadow meshes are visible.
        /// </summary>
        public void Reset(bool show)
        {
            Speed = 1;

            ResetTrigger(_slideFlag, false);
            ResetTrigger(_scSlideFlag, true);

            ResetTrigger(_jumpFlag, false);
            ResetTrigger(_scJumpFlag, true);

            ResetTrigger(_stepLeftFlag, false);
            ResetTrigger(_scStepLeftFlag, true);
            ResetTrigger(_stepRightFlag, false);
            ResetTrigger(_scStepRightFlag, true);

            ResetTrigger(_stumbleLeftFlag, false);
            ResetTrigger(_scStumbleLeftFlag, true);
            ResetTrigger(_stumbleRightFlag, false);
            ResetTrigger(_scStumbleRightFlag, true);

            ResetTrigger(_crashFlag, false);
            ResetTrigger(_scCrashFlag, true);
            ResetTrigger(_crashForwardFlag, false);
            ResetTrigger(_crashBackwardFlag, false);

            ResetTrigger(_skipOverFlag, false);
            ResetTrigger(_fallFlag, false);

            SetBool(_landedFlag, true, true);

            // Layer -1 plays the first state with that name; a normalized time of 1 starts it at
            // its end instead of replaying it.
            _animator.Play(StartIdleInBus, -1, 1);
            _animator.Play(_defaultScooterStateName, 1, 0);
            
            SwitchGloves(false);

            if (_scooterAnimator) _scooterAnimator.Play(_defaultScooterStateName, 0, 0);

            _runnerSounds.StopRun();

            // The null filter uses Unity's null test, which also skips renderers destroyed since
            // construction.
            foreach (var r in _renderers.Where(r => r != null))
                r.enabled = show;

            // Searches inactive children too, and only the first RenderedShadowRef's mesh
            // renderers are toggled.
            var renderedShadowRef = _animator.GetComponentsInChildren<RenderedShadowRef>(true).FirstOrDefault();
            if (renderedShadowRef)
                foreach (var shadowRenderer in renderedShadowRef.GetComponentsInChildren<MeshRenderer>(true))
                    shadowRenderer.enabled = show;
        }

        /// <summary>
        /// Meant to run as a coroutine: each yield null waits one frame, so frameCount 3 clears
        /// SkipOver on the fourth step, while 0 or less clears it on the first step.
        /// </summary>
        public IEnumerator ResetSkipOverTrigger(int frameCount)
        {
            for (var i = 0; i < frameCount; i++)
                yield return null;

            ResetTrigger(_skipOverFlag, false);
        }

        /// <summary>
        /// Same frame wait as ResetSkipOverTrigger, then clears the left stumble on the character
        /// and, while riding, on the scooter.
        /// </summary>
        public IEnumerator ResetStumbleLeftTrigger(int frameCount)
        {
            for (int i = 0; i < frameCount; i++)
                yield return null;

            ResetTrigger(_stumbleLeftFlag, false);
            ResetTrigger(_scStumbleLeftFlag, true);
        }

        public IEnumerator ResetStumbleRightTrigger(int frameCount)
        {
            for (int i = 0; i < frameCount; i++)
                yield return null;

            ResetTrigger(_stumbleRightFlag, false);
            ResetTrigger(_scStumbleRightFlag, true);
        }

        /// <summary>
        /// hard jumps the character straight to the start of the run state rather than waiting for
        /// a StartRun transition.
        /// </summary>
        public void Run(bool hard)
        {
            SetTrigger(_startRunFlag, false);
            if (hard) _animator.Play(DefaultStateName, -1, 0);
            SetTrigger(_startRunFlag, false);
            _runnerSounds.Toot();
        }

        public void SkipOver()
        {
            SetTrigger(_skipOverFlag, false);
        }

        public void Slide()
        {
            SetTrigger(_slideFlag, false);
            SetTrigger(_scSlideFlag, true);
            _runnerSounds.Slide();
        }

        public void StepLeft()
        {
            SetTrigger(_stepLeftFlag, false);
            SetTrigger(_scStepLeftFlag, true);
            _runnerSounds.Swipe();
        }

        public void StepRight()
        {
            SetTrigger(_stepRightFlag, false);
            SetTrigger(_scStepRightFlag, true);
            _runnerSounds.Swipe();
        }

        public void StumbleFront()
        {
            SetTrigger(_stumbleFrontFlag, false);
            _runnerSounds.Stumble();
        }

        public void StumbleLeft()
        {
            // The random stumble index is written before the trigger, so it is already set when
            // the trigger is raised.
            _animator.SetFloat(_stumbleRandomFlag, RandomUtils.Next(_stumbleClipsCount));
            SetTrigger(_stumbleLeftFlag, false);
            SetTrigger(_scStumbleLeftFlag, true);
            _runnerSounds.Stumble();
        }

        public void StumbleRight()
        {
            _animator.SetFloat(_stumbleRandomFlag, RandomUtils.Next(_stumbleClipsCount));
            SetTrigger(_stumbleRightFlag, false);
            SetTrigger(_scStumbleRightFlag, true);
            _runnerSounds.Stumble();
        }
        
        /// <summary>
        /// Stores the flag, then reapplies the hand layer weights for whichever layer is current.
        /// </summary>
        public void SwitchGloves(bool isOn)
        {
            _withGloves = isOn;
            SetGloveLayersWeight();
        }

        /// <summary>
        /// Stale scooter triggers are cleared and Landed is set on the scooter before its start
        /// state plays, so earlier input does not cut into the mount animation.
        /// </summary>
        public void SwitchToScooter(Animator scooterAnimator)
        {
            _currentLayer = Layer.OnScooter;
            _scooterAnimator = scooterAnimator;

            ResetScooterAnimatorTriggers();

            _scooterAnimator.speed = _animator.speed;
            _animator.SetLayerWeight((int)_currentLayer, 1);
            // SC_start is played on the character's OnScooter layer and on the scooter's base
            // layer at time 0, so both begin the mount together.
            _animator.Play(_toScooterStateName, (int)_currentLayer, 0);
            _scooterAnimator.Play(_toScooterStateName, 0, 0);
            // Called after the layer change, so gloves that were on move from the Hands layer to
            // SC_Hands.
            SetGloveLayersWeight();
        }

        /// <summary>
        /// Exactly one of the three superman triggers is left set; the other two are reset, so an
        /// older pending request cannot fire after the new one.
        /// </summary>
        public void SwitchToSuperman(bool enable, bool onFast)
        {
            if (enable)
            {
                SetTrigger(onFast ? _supermanOnFastFlag : _supermanOnFlag, false);
                ResetTrigger(onFast ? _supermanOnFlag : _supermanOnFastFlag, false);
                ResetTrigger(_supermanOffFlag, false);
            }
            else
            {
                SetTrigger(_supermanOffFlag, false);
                ResetTrigger(_supermanOnFastFlag, false);
                ResetTrigger(_supermanOnFlag, false);
            }

            // Entering or leaving superman always clears Landed, as Jump and Fall do.
            if (GetBool(_landedFlag)) SetBool(_landedFlag, false, true);
        }

        /// <summary>
        /// Requires a prior SwitchToScooter, since the stored scooter animator receives SC_End here
        /// and is then released.
        /// </summary>
        public void ToDefaultAnimation()
        {
            // Weight is cleared while _currentLayer still names OnScooter; after the reassignment
            // the index becomes 0.
            _animator.SetLayerWeight((int)_currentLayer, 0);
            _currentLayer = Layer.Default;
            _animator.Play(_endScooterStateName, (int)_currentLayer, 0);
            _scooterAnimator.SetTrigger(_scooterEndFlag);
            _scooterAnimator = null;
            SetGloveLayersWeight();
            
            _runnerSounds.StartRun(0, null);
        }

        /// <summary>
        /// skipParkour plays the StartSkipParkour state directly; otherwise the controller is left
        /// to react to the StartGame trigger.
        /// </summary>
        public void ToRoad(bool skipParkour, float soundDelay, MonoBehaviour coroutineCarrier)
        {
            if (skipParkour)
                _animator.Play(StartSkipParkour, -1, 0);
            else
                SetTrigger(_startGameFlag, false);

            _runnerSounds.StartRun(soundDelay, coroutineCarrier);
        }

        /// <summary>
        /// position is a byte, so 0 to 255 reach the animator; start picks between the begin state
        /// and the finished state, both entered at their end.
        /// </summary>
        public void StartFinishDismount(bool start, byte position)
        {
            _animator.SetInteger(DismountPositionName, position);
            _animator.Play(start ? StartDismountState : DismountedState, -1, 1);
        }

        /// <summary>
        /// Writes the animator directly, so the trigger is never mirrored to the scooter.
        /// </summary>
        public void StartGoAheadSignal()
        {
            _animator.SetTrigger(_startGameFlag);
        }

        /// <summary>
        /// Same as StartFinishDismount but writes -1, a value a byte position can never give.
        /// </summary>
        public void StartFinishDismountRunner(bool start)
        {
            _animator.SetInteger(DismountPositionName, -1);
            _animator.Play(start ? StartDismountState : DismountedState, -1, 1);
        }

        #endregion

        bool GetBool(int hash)
        {
            return _animator.GetBool(hash);
        }

        /// <summary>
        /// Clears the scooter-side triggers and marks the scooter as landed.
        /// </summary>
        void ResetScooterAnimatorTriggers()
        {
            _scooterAnimator.ResetTrigger(_scooterEndFlag);
            _scooterAnimator.ResetTrigger(_scCrashFlag);
            _scooterAnimator.ResetTrigger(_scJumpFlag);
            _scooterAnimator.ResetTrigger(_scSlideFlag);
            _scooterAnimator.ResetTrigger(_scStepLeftFlag);
            _scooterAnimator.ResetTrigger(_scStepRightFlag);
            _scooterAnimator.ResetTrigger(_scStumbleLeftFlag);
            _scooterAnimator.ResetTrigger(_scStumbleRightFlag);
            _scooterAnimator.SetBool(_landedFlag, true);
        }

        /// <summary>
        /// setScooter false keeps a parameter on the character only; true also writes the scooter
        /// animator, but only while the current layer is OnScooter.
        /// </summary>
        void ResetTrigger(int hash, bool setScooter)
        {
            _animator.ResetTrigger(hash);
            if (_currentLayer == Layer.OnScooter && setScooter) _scooterAnimator.ResetTrigger(hash);
        }

        void SetBool(int hash, bool value, bool setScooter)
        {
            _animator.SetBool(hash, value);
            if (_currentLayer == Layer.OnScooter && setScooter) _scooterAnimator.SetBool(hash, value);
        }

        /// <summary>
        /// Example: gloves on while riding sets SC_Hands to 1 and Hands to 0; on foot it is the
        /// reverse; gloves off zeroes both.
        /// </summary>
        void SetGloveLayersWeight()
        {
            if (_withGloves)
            {
                if (_currentLayer == Layer.Default)
                {
                    _animator.SetLayerWeight((int)Layer.SC_Hands, 0);
                    _animator.SetLayerWeight((int)Layer.Hands, 1);
                }
                else
                {
                    _animator.SetLayerWeight((int)Layer.SC_Hands, 1);
                    _animator.SetLayerWeight((int)Layer.Hands, 0);
                }
            }
            else
            {
                _animator.SetLayerWeight((int)Layer.SC_Hands, 0);
                _animator.SetLayerWeight((int)Layer.Hands, 0);
            }
        }

        void SetTrigger(int hash, bool setScooter)
        {
            _animator.SetTrigger(hash);
            if (_currentLayer == Layer.OnScooter && setScooter) _scooterAnimator.SetTrigger(hash);
        }

        /// <summary>
        /// Only the glove layers are switched off here; the scooter layer weight is left as it is.
        /// </summary>
        void TurnOffAdditionalLayers()
        {
            SwitchGloves(false);
        }
    }
}
