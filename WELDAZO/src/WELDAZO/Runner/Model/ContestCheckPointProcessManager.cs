/*
 * Steps through a read-only list of checkpoint intervals. Update adds elapsed time, and once the
 * total reaches the current interval, ResetTiming moves to the next interval and zeroes the clock.
 * The index stops at the last entry, so the final interval repeats.
 */
using System;
using System.Collections.ObjectModel;

namespace WELDAZO.Runner.Model
{
    internal class ContestCheckPointProcessManager
    {
        private readonly ReadOnlyCollection<float> _timings;
        private int _lastUsedIndex;

        internal ContestCheckPointProcessManager(ReadOnlyCollection<float> timitngs, uint startIndex)
        {
            // An empty list is rejected, so every later index into _timings is valid.
            if (timitngs.Count == 0)
            {
                throw new ArgumentException();
            }

            _timings = timitngs;
        }

        public float CurrentTime { get; private set; }

        public float ToNextPointTime
        {
            get { return _timings[_lastUsedIndex]; }
        }

        public void ResetTiming()
        {
            // With three timings at index 2, Min(3, 2) keeps the index at 2.
            _lastUsedIndex = Math.Min(_lastUsedIndex + 1, _timings.Count - 1);
            CurrentTime = 0f;
        }

        public float GetNextTiming()
        {
            return _timings[Math.Min(_lastUsedIndex + 1, _timings.Count - 1)];
        }

        internal void Update(float time)
        {
            CurrentTime += time;
            // Overshoot is dropped: with an interval of 5 and CurrentTime 5.3, the clock restarts
            // at 0, not at 0.3.
            if (_timings[_lastUsedIndex] <= CurrentTime)
            {
                ResetTiming();
            }
        }
    }
}
