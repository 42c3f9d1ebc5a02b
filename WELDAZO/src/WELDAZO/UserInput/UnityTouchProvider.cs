/*
 * Copies Unity's touches for the frame into a fixed 64-slot buffer. It skips canceled and
 * stationary touches and any finger ID outside 0 to 9. TouchesCount and GetTouch reflect only the
 * last Update, and buffer slots are reused from frame to frame.
 */
using UnityEngine;

namespace WELDAZO.UserInput
{
    public class UnityTouchProvider : ITouchProvider
    {
        private const int MaxTrackedFingers = 10;
        private const int MaxTouchesPerFrame = 64;
        private readonly Touch[] _touches = new Touch[MaxTouchesPerFrame];
        private int _touchesCount;

        public UnityTouchProvider()
        {
            ProvideTouches = true;
        }

        public bool ProvideTouches { get; set; }

        public Touch GetTouch(int idx)
        {
            return _touches[idx];
        }

        public int TouchesCount
        {
            get { return _touchesCount; }
        }

        public int TrackedFingersCount
        {
            get { return MaxTrackedFingers; }
        }

        public void Update()
        {
            // While disabled, the previous frame's touches and count stay reported.
            if (!ProvideTouches)
            {
                return;
            }
            var touchesCount = Input.touchCount;
            if (touchesCount > MaxTouchesPerFrame)
            {
                // Touches beyond the 64th are dropped after this warning.
                Debug.LogWarning("Too many touches on frame: " + Input.touchCount);
            }
            _touchesCount = 0;
            for (var i = 0; i < touchesCount && i < MaxTouchesPerFrame; ++i)
            {
                var t = Input.GetTouch(i);
                if (t.phase == TouchPhase.Canceled || t.phase == TouchPhase.Stationary)
                {
                    continue;
                }
                if (t.fingerId < 0 || t.fingerId >= MaxTrackedFingers)
                {
                    continue;
                }
                _touches[_touchesCount].FingerId = t.fingerId;
                _touches[_touchesCount].Position = t.position;
                _touches[_touchesCount].DeltaPosition = t.deltaPosition;
                // Uses the frame's Time.time rather than a per-touch timestamp.
                _touches[_touchesCount].Time = Time.time;
                _touches[_touchesCount].DeltaTime = t.deltaTime;
                _touches[_touchesCount].TapCount = t.tapCount;
                _touches[_touchesCount].Phase = t.phase;
                ++_touchesCount;
            }
        }
    }
}
