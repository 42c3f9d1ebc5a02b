/*
 * Keeps the run's speed and eases it toward the current settings each frame. Setting
 * CurrentSpeedSettings records the speed at that moment. Update then steps toward the new
 * RunningSpeed, wears off any stumble, and dispatches SpeedChangedSignal only when the reported
 * speed moved. Update reads the current settings, so Configure comes first.
 */
using System.Collections.Generic;
using System.Linq;
using WELDAZO.Generic.Config;
using WELDAZO.Generic.Monads;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Model.Config;
using WELDAZO.Runner.Signals;
using UnityEngine;

namespace WELDAZO.Runner.Controllers
{
    /// <summary>
    /// The run's speed. It follows the speed settings of the segment's difficulty
    /// (GameplayController sets CurrentSpeedSettings), eased over SpeedChangeTime; a stumble drops
    /// it to StumbleSpeedFactor of that speed, regained over StumbleRecoveryTime; while the
    /// superball flies it holds the speed given for it. Speeds are relative to the slowest
    /// settings: that ratio is the speed factor and, within its range, the animation speed.
    /// </summary>
    public class SpeedController : ISpeedController
    {
        private const float SpeedChangeTime = 2f;
        private const float StumbleSpeedFactor = 0.5f;
        private const float StumbleRecoveryTime = 1f;

        /// <summary>
        /// Replaced by Configure and empty until then, which makes BaseSpeed and MaxAnimSpeed fall
        /// back to 1.
        /// </summary>
        private List<SpeedSettings> _speedSettings = new List<SpeedSettings>();
        private SpeedSettings _currentSpeedSettings;
        private float _speed;
        private float _changeFrom;
        private float _stumbleTime;
        private float _elletraLogoSpeed;
        private bool _elletraLogoSpeedOn;

        [Inject]
        public SpeedChangedSignal SpeedChangedSignal { private get; set; }

        public IEnumerable<SpeedSettings> SpeedSettings
        {
            get { return _speedSettings; }
        }

        public SpeedSettings CurrentSpeedSettings
        {
            get { return _currentSpeedSettings; }
            set
            {
                _currentSpeedSettings = value;
                // Fixes the start of this transition, so Update's step rate stays constant until
                // the new target is reached.
                _changeFrom = _speed;
            }
        }

        public float MinAnimSpeed
        {
            get { return 1f; }
        }

        public float MaxAnimSpeed
        {
            // Example: running speeds of 10, 15 and 20 give a base of 10 and a maximum of 2.
            get { return _speedSettings.Count == 0 ? 1f : _speedSettings.Max(s => s.RunningSpeed) / BaseSpeed; }
        }

        public float CurrentRunningSpeed
        {
            get
            {
                // While switched on, the logo speed overrides both the eased speed and any
                // stumble.
                if (_elletraLogoSpeedOn)
                {
                    return _elletraLogoSpeed;
                }
                if (_stumbleTime > 0)
                {
                    // The slowdown fades linearly: right after a stumble the factor is 0.5,
                    // halfway through (0.5 s left) it is 0.75, and then it returns to 1.
                    return _speed * Mathf.Lerp(1f, StumbleSpeedFactor, _stumbleTime / StumbleRecoveryTime);
                }
                return _speed;
            }
        }

        public float CurrentAnimationSpeed
        {
            get { return Mathf.Clamp(CurrentSpeedFactor, MinAnimSpeed, MaxAnimSpeed); }
        }

        public float CurrentSpeedFactor
        {
            get { return CurrentRunningSpeed / BaseSpeed; }
        }

        private float BaseSpeed
        {
            get { return _speedSettings.Count == 0 ? 1f : _speedSettings.Min(s => s.RunningSpeed); }
        }

        public void Configure(params IConfigTable[] configTables)
        {
            _speedSettings = configTables.OfType<SpeedSettingsConfigTable>().FirstOrDefault()
                .CheckNull("Couldn't find SpeedSettingsConfigTable").SpeedSettings.ToList();
            ToSlowestSettings();
        }

        public void Update(float deltaTime)
        {
            // Sampled before the step so the signal fires only on a real change; while the logo
            // speed is on, both samples equal it and no signal is sent.
            var before = CurrentRunningSpeed;

            _stumbleTime = Mathf.Max(_stumbleTime - deltaTime, 0f);
            var target = _currentSpeedSettings.RunningSpeed;
            // The step covers the whole change over SpeedChangeTime, so every change takes 2 s
            // whatever its size; from 10 to 14, the speed moves 2 per second.
            _speed = Mathf.MoveTowards(_speed, target, Mathf.Abs(target - _changeFrom) * deltaTime / SpeedChangeTime);

            if (!Mathf.Approximately(before, CurrentRunningSpeed))
            {
                SpeedChangedSignal.Dispatch();
            }
        }

        public void SetElletraLogoSpeed(float speed)
        {
            // Only stores the value; listeners hear nothing until SwitchToElletraLogoSpeed.
            _elletraLogoSpeed = speed;
        }

        public void SwitchToElletraLogoSpeed(bool enable)
        {
            _elletraLogoSpeedOn = enable;
            SpeedChangedSignal.Dispatch();
        }

        public void DoStumble()
        {
            // A stumble during another one restarts the full second rather than adding to it.
            _stumbleTime = StumbleRecoveryTime;
            SpeedChangedSignal.Dispatch();
        }

        /// <summary>
        /// Back to the slowest settings at their full speed.
        /// </summary>
        public void Reset()
        {
            ToSlowestSettings();
            SpeedChangedSignal.Dispatch();
        }

        private void ToSlowestSettings()
        {
            _currentSpeedSettings = _speedSettings.OrderBy(s => s.RunningSpeed).FirstOrDefault();
            // With no settings, both speeds are 0. No signal is sent here; Reset sends one.
            _speed = _changeFrom = _currentSpeedSettings == null ? 0f : _currentSpeedSettings.RunningSpeed;
            _stumbleTime = 0f;
            _elletraLogoSpeedOn = false;
        }
    }
}
