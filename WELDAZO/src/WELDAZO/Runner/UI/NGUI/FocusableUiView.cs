using System;
using System.Collections;
using System.Collections.Generic;
using WELDAZO.Generic.Extensions;
using UnityEngine;

namespace WELDAZO.Runner.UI.NGUI
{
    /// <summary>
    /// A view the player acts on. The focusable view shown last has the focus until it starts
    /// hiding; then the one shown before it gets the focus back. Only the focused view takes the
    /// native submit and cancel buttons, and its buttons are enabled only while it is focused and
    /// IsButtonsEnabled is set.
    /// </summary>
    public abstract class FocusableUiView : BaseUIView
    {
        /// <summary>
        /// Shown focusable views in the order they were shown; the last one is focused. A view
        /// turned off from outside (the HUD the loader turns off) is dropped at the next update, so
        /// the focus does not pass to it.
        /// </summary>
        private static readonly List<FocusableUiView> _shownViews = new List<FocusableUiView>();

        /// <summary>
        /// The view that had the focus last, kept while no view has it.
        /// </summary>
        private static FocusableUiView _lastFocusedView;

        private bool _isButtonsEnabled = true;

        private NativeButtonsManager.IButtonEventsSource _nativeButtons;

        /// <summary>
        /// Handlers get the view that had the focus last (null before any view had it), also when
        /// the focus passed through no view; the new one is CurrInteractibleView.
        /// </summary>
        public static event Action<FocusableUiView> CurrInteractibleViewChanged;

        public static FocusableUiView CurrInteractibleView { get; private set; }

        public event Action Submitted;

        public event Action Canceled;

        public bool IsFocused { get; private set; }

        public bool IsButtonsEnabled
        {
            get { return _isButtonsEnabled; }
            set
            {
                _isButtonsEnabled = value;
                UpdateButtons();
            }
        }

        protected abstract IEnumerable<UIWidgetContainer> Buttons { get; }

        /// <summary>
        /// Called with true when the buttons come on (focused and enabled) and false when they go
        /// off, after the base has enabled or disabled them.
        /// </summary>
        protected abstract void EnableButtonsActions(bool enable);

        /// <summary>
        /// The view counts as shown before its showing starts, so a popup that its show opens
        /// (a poster over the main menu) is shown after it and keeps the focus.
        /// </summary>
        public override void Show()
        {
            _shownViews.Remove(this);
            _shownViews.Add(this);
            base.Show();

            UpdateFocus();
        }

        public override void Hide(IEnumerator hideCoroutine)
        {
            _shownViews.Remove(this);
            UpdateFocus();

            base.Hide(hideCoroutine);
        }

        public virtual void OnSubmit()
        {
            Submitted.Dispatch();
        }

        public virtual void OnCancel()
        {
            Canceled.Dispatch();
        }

        protected override void OnDestroy()
        {
            _shownViews.Remove(this);
            UpdateFocus();

            base.OnDestroy();
        }

        protected virtual IEnumerator OnApplicationFocus(bool focus)
        {
            yield break;
        }

        private static void UpdateFocus()
        {
            _shownViews.RemoveAll(view => view == null || !view.IsShowing);
            var focused = _shownViews.Count > 0 ? _shownViews[_shownViews.Count - 1] : null;
            if (focused == CurrInteractibleView)
            {
                return;
            }

            var previous = CurrInteractibleView;
            CurrInteractibleView = focused;

            if (previous != null)
            {
                previous.SetFocused(false);
                _lastFocusedView = previous;
            }

            if (focused != null)
            {
                focused.SetFocused(true);
            }

            CurrInteractibleViewChanged.Dispatch(_lastFocusedView);
        }

        private void SetFocused(bool focused)
        {
            IsFocused = focused;

            if (focused)
            {
                _nativeButtons = NativeButtonsManager.GetAgent();
                _nativeButtons.Pressed += OnNativeButtonPressed;
            }
            else if (_nativeButtons != null)
            {
                _nativeButtons.Pressed -= OnNativeButtonPressed;
                _nativeButtons = null;
            }

            UpdateButtons();
        }

        private void UpdateButtons()
        {
            var enable = IsFocused && _isButtonsEnabled;

            var buttons = Buttons;
            if (buttons != null)
            {
                foreach (var button in buttons)
                {
                    if (button != null)
                    {
                        button.enabled = enable;
                    }
                }
            }

            EnableButtonsActions(enable);
        }

        private void OnNativeButtonPressed(NativeButtonsManager.ButtonType button)
        {
            if (!IsFocused || !_isButtonsEnabled)
            {
                return;
            }

            if (button == NativeButtonsManager.ButtonType.SubmitCommon)
            {
                OnSubmit();
            }
            else if (button == NativeButtonsManager.ButtonType.CanselCommon)
            {
                OnCancel();
            }
        }
    }
}
