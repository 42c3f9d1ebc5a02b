using System;
using System.Collections;
using System.Collections.Generic;
using strange.extensions.mediation.impl;
using WELDAZO.Generic.Extensions;
using UnityEngine;

namespace WELDAZO.Runner.UI.NGUI
{
    /// <summary>
    /// Base of every screen and popup. Show plays the show tweeners and Hide the hide tweeners;
    /// the view is opened (or hidden) when all of them have finished, at once when it has none.
    /// A view is on from its creation (the loader makes views early and turns them off itself)
    /// until its hiding ends, and Show turns it on again.
    /// </summary>
    public abstract class BaseUIView : View
    {
        /// <summary>
        /// Closed and Hidden are one state: a closed popup is a hidden one.
        /// </summary>
        public enum State
        {
            Hidden,
            Closed = Hidden,
            Opening,
            Opened,
            Hiding
        }

        /// <summary>
        /// Views that keep ads from being shown while they are on screen.
        /// </summary>
        private static readonly HashSet<BaseUIView> _adBlockers = new HashSet<BaseUIView>();

        [SerializeField]
        private List<BaseUITweener> _tweenersOnShow = new List<BaseUITweener>();

        [SerializeField]
        private List<BaseUITweener> _tweenersOnHide = new List<BaseUITweener>();

        /// <summary>
        /// Counts show and hide requests, so the tweens of an interrupted one finish nothing.
        /// </summary>
        private int _transition;

        private Action _actionOnHidden;

        private bool _closing;

        public event Action<BaseUIView> StartShowing;

        public event Action<BaseUIView> UIShown;

        public event Action<BaseUIView> UIHidden;

        public event Action<BaseUIView> StartHiding;

        public State CurrState { get; protected set; }

        /// <summary>
        /// A view turned off from outside (as the loader turns off the views it made early) is not
        /// showing, whatever its state.
        /// </summary>
        public bool IsShowing
        {
            get { return (CurrState == State.Opening || CurrState == State.Opened) && gameObject.activeSelf; }
        }

        public virtual bool IsFullScreen
        {
            get { return false; }
        }

        /// <summary>
        /// Views that cover the whole scene turn the main camera off while they are opened.
        /// </summary>
        protected virtual bool HasStandartCameraDisablerBehavior
        {
            get { return false; }
        }

        protected IEnumerable<BaseUITweener> TweenersOnShow
        {
            get { return _tweenersOnShow; }
        }

        protected override void OnDestroy()
        {
            ReleaseAd(this);
            if (HasStandartCameraDisablerBehavior)
            {
                MainCameraDisabler.SetDisabledBy(this, false);
            }

            base.OnDestroy();
        }

        public virtual void Show()
        {
            _closing = false;
            _actionOnHidden = null;

            // Opening is set first, so a view woken by the activation is not turned off again.
            CurrState = State.Opening;
            var transition = ++_transition;

            if (!gameObject.activeSelf)
            {
                gameObject.SetActive(true);
            }

            StartShowing.Dispatch(this);
            if (transition != _transition)
            {
                return;
            }

            PlayTweeners(_tweenersOnShow, () =>
            {
                if (transition == _transition)
                {
                    OnShowFinished();
                }
            });
        }

        public void Hide()
        {
            Hide(null);
        }

        /// <summary>
        /// The coroutine, when given, runs before the hide tweeners are played. A view that is
        /// hiding, or hidden and off, is left as it is; one made and not shown yet is turned off.
        /// </summary>
        public virtual void Hide(IEnumerator hideCoroutine)
        {
            if (CurrState == State.Hidden && !gameObject.activeSelf || CurrState == State.Hiding)
            {
                return;
            }

            CurrState = State.Hiding;
            var transition = ++_transition;

            if (HasStandartCameraDisablerBehavior)
            {
                MainCameraDisabler.SetDisabledBy(this, false);
            }

            StartHiding.Dispatch(this);

            if (transition != _transition)
            {
                return;
            }

            if (hideCoroutine != null && gameObject.activeInHierarchy)
            {
                StartCoroutine(HideAfter(hideCoroutine, transition));
            }
            else
            {
                PlayHideTweeners(transition);
            }
        }

        /// <summary>
        /// Hides the view and destroys it; the action runs once it is hidden.
        /// </summary>
        public virtual void Close(Action actionOnHidden = null)
        {
            _closing = true;
            _actionOnHidden = actionOnHidden;

            if (CurrState == State.Hidden)
            {
                FinishClosing();
                return;
            }

            Hide();
        }

        /// <summary>
        /// Destroys the view's object (at the end of the frame).
        /// </summary>
        public void Destroy()
        {
            Destroy(gameObject);
        }

        protected virtual void OnShowFinished()
        {
            CurrState = State.Opened;

            if (HasStandartCameraDisablerBehavior)
            {
                MainCameraDisabler.SetDisabledBy(this, true);
            }

            UIShown.Dispatch(this);
        }

        protected virtual void OnHideFinished()
        {
            CurrState = State.Hidden;
            gameObject.SetActive(false);

            UIHidden.Dispatch(this);

            if (_closing)
            {
                FinishClosing();
            }
        }

        protected static void BlockAd(BaseUIView view)
        {
            _adBlockers.Add(view);
        }

        protected static void ReleaseAd(BaseUIView view)
        {
            _adBlockers.Remove(view);
        }

        private void FinishClosing()
        {
            _closing = false;
            var action = _actionOnHidden;
            _actionOnHidden = null;
            action.Dispatch();
            Destroy(gameObject);
        }

        private IEnumerator HideAfter(IEnumerator hideCoroutine, int transition)
        {
            yield return StartCoroutine(hideCoroutine);

            if (transition == _transition)
            {
                PlayHideTweeners(transition);
            }
        }

        private void PlayHideTweeners(int transition)
        {
            PlayTweeners(_tweenersOnHide, () =>
            {
                if (transition == _transition)
                {
                    OnHideFinished();
                }
            });
        }

        /// <summary>
        /// Plays every tweener that has a tween and calls finished once all of them have finished.
        /// Tweens only run on an active view, so an inactive one finishes at once.
        /// </summary>
        private void PlayTweeners(List<BaseUITweener> tweeners, Action finished)
        {
            var playing = new List<BaseUITweener>();
            if (tweeners != null && gameObject.activeInHierarchy)
            {
                foreach (var tweener in tweeners)
                {
                    if (tweener != null && tweener.Tweener != null)
                    {
                        playing.Add(tweener);
                    }
                }
            }

            var left = playing.Count;
            if (left == 0)
            {
                finished();
                return;
            }

            foreach (var tweener in playing)
            {
                EventDelegate.Add(tweener.OnFinished, () =>
                {
                    if (--left == 0)
                    {
                        finished();
                    }
                }, true);
                tweener.Play();
            }
        }
    }
}
