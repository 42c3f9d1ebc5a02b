/*
 * Runs a side button that owns its own instance of a prefab, kept across scene loads and destroyed
 * with the button. That instance is active only while the button is active in the hierarchy and
 * not fully Out. Setting IsShowing queues a fade in or out through the base class.
 */
using UnityEngine;

namespace WELDAZO.Runner.Views
{
    public class MainManuSideButtonFriendGifting : MainMenuSideButton
    {
		[SerializeField] private GameObject _prefab;
        private GameObject _renderer;
        private bool _isShowing;
        
        public bool IsShowing
        {
            get { return _isShowing; }
            set
            {
                // Only real changes queue a fade.
                if (_isShowing == value)
                    return;

                _isShowing = value;
                EnableWithFade(value);
            }
        }

        protected override short TweenOrder
        {
            // With order 40 this button fades after the buttons with order 0 and 10.
            get { return 40; }
        }

        protected override void Awake()
        {
            // Created before base.Awake, because base.Awake runs UpdateState, which calls
            // UpdateIsShowing on this instance.
            _renderer = Instantiate(_prefab);
            _renderer.name = _prefab.name;
            DontDestroyOnLoad(_renderer);
            base.Awake();
        }

        private void OnDestroy()
        {
            if (_renderer)
                DestroyImmediate(_renderer);
        }

        private void OnEnable()
        {
            UpdateIsShowing();
        }

        private void OnDisable()
        {
            UpdateIsShowing();
        }

        private void UpdateIsShowing()
        {
            if (_renderer)
                _renderer.SetActive(gameObject.activeInHierarchy && (CurrState != State.Out));
        }

        protected override void UpdateStateActions(State state)
        {
            UpdateIsShowing();
        }
    }
}
