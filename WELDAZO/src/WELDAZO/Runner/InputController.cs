using WELDAZO.UserInput;
using UnityEngine;
using Touch = WELDAZO.UserInput.Touch;

namespace WELDAZO.Runner
{
    /// <summary>
    /// Turns touches into the run's moves: a finger moved far enough is one swipe in its main
    /// direction (once per touch), and two short taps close together are a double click. Touches
    /// come from the device, or from the mouse where there is no touch screen.
    /// </summary>
    public class InputController
    {
        public enum InputValue
        {
            Idle,
            SwipeLeft,
            SwipeRight,
            SwipeUp,
            SwipeDown,
            DoubleClick
        }

        /// <summary>
        /// Swipe length as a share of the screen's shorter side.
        /// </summary>
        private const float SwipeScreenShare = 0.05f;
        private const float DoubleClickTime = 0.3f;

        private readonly ITouchProvider _touchProvider;
        private readonly Vector2[] _startPositions;
        private readonly bool[] _tracked;
        private readonly bool[] _swiped;
        private float _lastTapTime = float.MinValue;

        public InputController()
        {
            _touchProvider = Application.isMobilePlatform ? (ITouchProvider)new UnityTouchProvider() : new MouseTouchProvider();
            _startPositions = new Vector2[_touchProvider.TrackedFingersCount];
            _tracked = new bool[_touchProvider.TrackedFingersCount];
            _swiped = new bool[_touchProvider.TrackedFingersCount];
        }

        /// <summary>
        /// The move made since the last call; Idle when none.
        /// </summary>
        public InputValue ProcessInput()
        {
            _touchProvider.Update();

            var result = InputValue.Idle;
            for (var i = 0; i < _touchProvider.TouchesCount; ++i)
            {
                var value = ProcessTouch(_touchProvider.GetTouch(i));
                if (result == InputValue.Idle)
                {
                    result = value;
                }
            }
            return result;
        }

        /// <summary>
        /// Forgets the touches under way and the last tap, so none of them makes a move later.
        /// </summary>
        public void ResetPrevInput()
        {
            for (var i = 0; i < _tracked.Length; ++i)
            {
                _tracked[i] = false;
            }
            _lastTapTime = float.MinValue;
        }

        private InputValue ProcessTouch(Touch touch)
        {
            var finger = touch.FingerId;
            if (finger < 0 || finger >= _tracked.Length)
            {
                return InputValue.Idle;
            }

            if (touch.Phase == TouchPhase.Began)
            {
                _tracked[finger] = true;
                _swiped[finger] = false;
                _startPositions[finger] = touch.Position;
                return InputValue.Idle;
            }

            if (!_tracked[finger])
            {
                return InputValue.Idle;
            }

            var delta = touch.Position - _startPositions[finger];
            if (!_swiped[finger] && delta.magnitude >= SwipeLength)
            {
                _swiped[finger] = true;
                _lastTapTime = float.MinValue;
                if (Mathf.Abs(delta.x) > Mathf.Abs(delta.y))
                {
                    return delta.x < 0 ? InputValue.SwipeLeft : InputValue.SwipeRight;
                }
                return delta.y < 0 ? InputValue.SwipeDown : InputValue.SwipeUp;
            }

            if (touch.Phase == TouchPhase.Ended || touch.Phase == TouchPhase.Canceled)
            {
                _tracked[finger] = false;
                if (!_swiped[finger] && touch.Phase == TouchPhase.Ended)
                {
                    if (touch.Time - _lastTapTime <= DoubleClickTime)
                    {
                        _lastTapTime = float.MinValue;
                        return InputValue.DoubleClick;
                    }
                    _lastTapTime = touch.Time;
                }
            }
            return InputValue.Idle;
        }

        private static float SwipeLength
        {
            get { return Mathf.Min(Screen.width, Screen.height) * SwipeScreenShare; }
        }
    }
}
