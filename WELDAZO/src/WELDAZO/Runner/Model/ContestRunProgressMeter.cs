/*
 * Turns the approach to the next checkpoint into a Rate between 0 and 1. Before the checkpoint's
 * trigger exists, the rate grows with elapsed time and stays below 1. After TriggerInstantiated
 * records the trigger position and the player's position at that moment, the rate follows the
 * distance covered, blending from the frozen time rate up to 1. PlayerTriggered replaces the
 * current entry and advances the shared timing manager, so the new entry gets the next interval.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace WELDAZO.Runner.Model
{
    internal class ContestRunProgressMeter : IDisposable
    {
        private readonly List<CheckPointInfo> _points = new List<CheckPointInfo>();
        private ContestCheckPointProcessManager _checkPointProgressManager;
        private float _lastPlayerPosition;

        public ContestRunProgressMeter(ContestCheckPointProcessManager checkPointProgressManager)
        {
            _checkPointProgressManager = checkPointProgressManager;
            _points.Add(new CheckPointInfo
            {
                timeToRespawn = checkPointProgressManager.ToNextPointTime
            });
        }

        private float LastPlayerPosition
        {
            get { return _lastPlayerPosition; }
            // Negative positions are clamped to 0.
            set { _lastPlayerPosition = Mathf.Max(0f, value); }
        }

        public float Rate { get; private set; }

        public void Update(float time, float position)
        {
            LastPlayerPosition = position;
            // After Dispose the list is empty, and only the position is recorded.
            if (!_points.Any())
            {
                return;
            }

            var point = _points[0];
            // Once distance info exists, LeftTime stops growing and the time part of the rate is
            // frozen.
            if (point.HasDistanceInfo)
            {
                point.PlayerPosition = position;
            }
            else
            {
                point.LeftTime += time;
            }

            Rate = point.TotalRate;
        }

        public void PlayerTriggered()
        {
            if (_points.Count > 0)
            {
                // The constructor adds one entry and each trigger removes one and adds one, so the
                // list holds at most one entry.
                _points.RemoveAt(0);
            }

            Rate = 0;
            // ResetTiming is called before ToNextPointTime is read, so the new entry receives the
            // following interval rather than the one just finished.
            _checkPointProgressManager.ResetTiming();
            _points.Add(new CheckPointInfo
            {
                timeToRespawn = _checkPointProgressManager.ToNextPointTime
            });
        }

        public void TriggerInstantiated(float triggerPosition)
        {
            // Only an entry still waiting for its trigger is filled; repeated calls after that are
            // ignored.
            var notInstantiated = _points.FirstOrDefault(p => p.HasDistanceInfo == false);
            if (notInstantiated == null)
            {
                return;
            }

            // Both positions start at the player's current position, so PositionRate starts at 0.
            notInstantiated.PlayerPosition = notInstantiated.PlayerPositionOnTriggerRespawn = LastPlayerPosition;
            notInstantiated.TriggerPosition = triggerPosition;
            notInstantiated.HasDistanceInfo = true;
        }

        public void Dispose()
        {
            _checkPointProgressManager = null;
            _points.Clear();
        }

        public float GetLeftSecondsToNextCheckpoint()
        {
            float leftSeconds = 0;
            if (_points != null)
            {
                if (_points.Count > 0)
                {
                    // The result can go negative once LeftTime exceeds timeToRespawn.
                    leftSeconds = _points[0].timeToRespawn - _points[0].LeftTime;
                }
            }

            return leftSeconds;
        }

        private class CheckPointInfo
        {
            public float PlayerPosition;
            public float PlayerPositionOnTriggerRespawn;
            public float timeToRespawn;
            public float LeftTime;
            public bool HasDistanceInfo;
            public float TriggerPosition;

            private float TimeRate
            {
                // With timeToRespawn 30 and LeftTime 45: Min gives 30, and 30 / 45 ≈ 0.667. Time
                // alone never goes beyond t / (t + 15).
                get { return Mathf.Clamp01(Mathf.Min(LeftTime, timeToRespawn) / (timeToRespawn + 15f)); }
            }

            private float FullDistance
            {
                get { return HasDistanceInfo ? Mathf.Max(TriggerPosition - PlayerPositionOnTriggerRespawn, 0f) : 0f; }
            }

            private float PlayerDistance
            {
                get { return HasDistanceInfo ? Mathf.Max(TriggerPosition - PlayerPosition, 0f) : 0f; }
            }

            private float PositionRate
            {
                get
                {
                    var distance = FullDistance;
                    // With the trigger at 100, the respawn position at 40 and the player at 70:
                    // full distance is 60, remaining distance is 30, and the rate is 0.5. A
                    // trigger at or behind the start gives 0.
                    return distance == 0f ? 0f : Mathf.Clamp01((distance - PlayerDistance) / distance);
                }
            }

            public float TotalRate
            {
                // With TimeRate 0.4 and PositionRate 0.5: 0.4 + 0.6 × 0.5 = 0.7. A PositionRate of
                // 1 always gives 1.
                get { return Mathf.Lerp(TimeRate, 1f, PositionRate); }
            }
        }
    }
}
