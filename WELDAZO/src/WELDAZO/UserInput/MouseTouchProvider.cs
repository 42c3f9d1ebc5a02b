/*
 * Emulates a single touch from the left mouse button. Each Update advances a phase machine:
 * Canceled goes to Began on press, then to Moved or Stationary while held, then to Ended on
 * release, and back to Canceled on the following frame. Canceled means no touch, so TouchesCount
 * is then 0 and otherwise 1. GetTouch ignores its index. _currTouch is static, so all instances
 * share the current touch but keep their own previous touch and time.
 */
using UnityEngine;

namespace WELDAZO.UserInput
{
    public class MouseTouchProvider : ITouchProvider
    {
        private static Touch _currTouch;
        private Touch _prevTouch;
        private float _prevTime;

        public MouseTouchProvider()
        {
            // Starting in Canceled reports no touch until the first press.
            _currTouch.Phase = _prevTouch.Phase = TouchPhase.Canceled;
            _prevTouch.FingerId = _currTouch.FingerId = 0;
            _prevTime = 0.0f;
            ProvideTouches = true;
        }

        public bool ProvideTouches { get; set; }

        public Touch GetTouch(int idx)
        {
            return _currTouch;
        }

        public int TouchesCount
        {
            get { return _currTouch.Phase == TouchPhase.Canceled ? 0 : 1; }
        }

        public int TrackedFingersCount
        {
            get { return 1; }
        }

        public void Update()
        {
            if (!ProvideTouches)
            {
                return;
            }
            var mouseInput = Input.GetMouseButton(0);

            // The last frame's state is saved first so the phase switch and the deltas compare
            // against it.
            _prevTouch = _currTouch;
            if (mouseInput)
            {
                switch (_prevTouch.Phase)
                {
                    case TouchPhase.Canceled:
                        _currTouch.Phase = TouchPhase.Began;
                        _currTouch.Position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
                        _currTouch.DeltaPosition = new Vector2(0, 0);
                        _currTouch.Time = Time.time;
                        _currTouch.DeltaTime = 0.0f;
                        // TapCount is 1 only on the Began frame and 0 afterwards.
                        _currTouch.TapCount = 1;
                        break;
                    case TouchPhase.Began:
                    case TouchPhase.Moved:
                    case TouchPhase.Stationary:
                        _currTouch.Position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
                        _currTouch.DeltaPosition = _currTouch.Position - _prevTouch.Position;
                        _currTouch.Time = Time.time;
                        _currTouch.DeltaTime = Time.time - _prevTime;
                        _currTouch.TapCount = 0;
                        // The touch counts as moved only when the squared delta exceeds 0.1, about
                        // 0.32 pixels; smaller movement reads as Stationary.
                        _currTouch.Phase = _currTouch.DeltaPosition.sqrMagnitude > 0.1f
                            ? TouchPhase.Moved
                            : TouchPhase.Stationary;
                        break;
                }
            }
            else
            {
                switch (_prevTouch.Phase)
                {
                    // Ended lasts exactly one frame before the touch drops to Canceled.
                    case TouchPhase.Ended:
                        _currTouch.Phase = TouchPhase.Canceled;
                        break;
                    case TouchPhase.Began:
                    case TouchPhase.Moved:
                    case TouchPhase.Stationary:
                        _currTouch.Phase = TouchPhase.Ended;
                        _currTouch.Position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
                        _currTouch.Time = Time.time;
                        _currTouch.DeltaTime = Time.time - _prevTime;
                        _currTouch.TapCount = 0;
                        break;
                }
            }
            // Recorded on every enabled frame, so DeltaTime is the time since the previous Update.
            _prevTime = Time.time;
        }
    }
}
