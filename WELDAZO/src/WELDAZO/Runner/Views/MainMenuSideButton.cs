/*
 * Base class for main-menu side buttons that slide in and out one at a time. EnableWithFade
 * requests go into a static queue shared by all buttons, which keeps one entry per button, sorted
 * by TweenOrder. A single coroutine on RunnerContext.MonoInstance takes each entry in turn, starts
 * its fade, and waits until the tween's finish callback moves the button to In or Out before it
 * goes on. Each state change sets whether the GameObject is active and the button is enabled,
 * repositions the parent grid, and then calls the subclass's UpdateStateActions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace WELDAZO.Runner.Views
{
    public abstract class MainMenuSideButton : MonoBehaviour
    {
        /// <summary>
        /// FadeIn and FadeOut last until the position tween finishes and its callback sets In or
        /// Out.
        /// </summary>
        protected enum State : byte
        {
            In = 0
            , Out
            , FadeIn
            , FadeOut
        }

        private class TweenEntry
        {
            public bool enable;
            public MainMenuSideButton button;
        }

        private readonly static List<TweenEntry> _tweenQueue = new List<TweenEntry>();

        protected abstract short TweenOrder { get; }

        private static IEnumerator _tweenEnumerator;
        /// <summary>
        /// Each call restarts the queue coroutine. Entries for destroyed buttons and any older
        /// entry for the same button are removed, so the latest request per button wins. The queue
        /// is sorted ascending, so order 0 fades before 10, and 10 before 40.
        /// </summary>
        private static void AddToTweenQueue(MainMenuSideButton button, bool enable)
        {
            if (!button)
                return;

            if (_tweenEnumerator != null)
                RunnerContext.MonoInstance.StopCoroutine(_tweenEnumerator);

            _tweenQueue.RemoveAll(t => !t.button || (t.button == button));
            _tweenQueue.Add(new TweenEntry()
                            {
                                button = button,
                                enable = enable
                            });
            _tweenQueue.Sort((x, y) =>
                x == null || y == null || !x.button || !y.button ? 0 : x.button.TweenOrder - y.button.TweenOrder);

            _tweenEnumerator = TweenQueueUpdateCoroutine();
            RunnerContext.MonoInstance.StartCoroutine(_tweenEnumerator);
        }

        /// <summary>
        /// The first yield lets requests made in the same frame join the queue before any fade
        /// starts. Entries whose button is gone are removed without waiting.
        /// </summary>
        private static IEnumerator TweenQueueUpdateCoroutine()
        {
            yield return null;
            while (_tweenQueue.Count > 0)
            {
                var entryToTween = _tweenQueue.First();
                if (entryToTween.button)
                {
                    var buttonToTween = entryToTween.button;

                    if (entryToTween.enable)
                    {
                        // A button already In, or already fading in, keeps its state, and the wait
                        // below ends at once when it is In.
                        if ((buttonToTween.CurrState == State.Out) || (buttonToTween.CurrState == State.FadeOut))
                            buttonToTween.CurrState = State.FadeIn;
                        while (buttonToTween.CurrState != State.In)
                            yield return null;
                    }
                    else
                    {
                        if ((buttonToTween.CurrState == State.In) || (buttonToTween.CurrState == State.FadeIn))
                            buttonToTween.CurrState = State.FadeOut;
                        while (buttonToTween.CurrState != State.Out)
                            yield return null;
                    }
                }

                _tweenQueue.Remove(entryToTween);
                yield return null;
            }
            _tweenEnumerator = null;
        }

        private TweenPosition _tweener;
        public TweenPosition Tweener
        {
            get { return _tweener; }
        }
        private UIButton _button;
        private UIGrid _parentGrid;
        private UIGrid ParentGrid
        {
            get
            {
                if (!_parentGrid)
                    _parentGrid = GetComponentInParent<UIGrid>();

                return _parentGrid;
            }
        }

        protected abstract void UpdateStateActions(State state);
        /// <summary>
        /// Starts Out, so a button stays hidden until it is asked to fade in.
        /// </summary>
        private State _currState = State.Out;
        protected State CurrState
        {
            get { return _currState; }
            private set
            {
                // Repeating the same state does nothing, so UpdateState runs only on a real
                // change.
                if (_currState == value)
                    return;

                _currState = value;
                UpdateState(value);
            }
        }
        private void UpdateState(State state)
        {
            // The object is inactive only when Out, so it stays active while FadeOut plays.
            gameObject.SetActive(state != State.Out);
            _button.enabled = (state == State.In);
            ParentGrid.repositionNow = true;
            // Removes the callback of any fade still running, so a cut-short fade cannot report
            // the opposite finish.
            _tweener.onFinished.Clear();
            switch (state)
            {
                case State.FadeIn:
                    {
                        _tweener.onFinished.Add(new EventDelegate(() =>
                                                                  {
                                                                      OnFadeInFinished();
                                                                  }));
                        _tweener.PlayForward();
                        // Reset after setting the direction, so the tween starts from the
                        // beginning of that direction and not from where it stopped.
                        _tweener.ResetToBeginning();
                    }
                    break;
                case State.FadeOut:
                    {
                        _tweener.onFinished.Add(new EventDelegate(() =>
                                                                  {
                                                                      OnFadeOutFinished();
                                                                  }));
                        _tweener.PlayReverse();
                        _tweener.ResetToBeginning();
                    }
                    break;
            }

            UpdateStateActions(state);
        }

        protected void EnableWithFade(bool on)
        {
            AddToTweenQueue(this, on);
        }

        protected virtual void Awake()
        {
            // The first TweenPosition and UIButton in the children, inactive ones included, are
            // used; UpdateState then applies Out and hides the object.
            _tweener = GetComponentsInChildren<TweenPosition>(true).FirstOrDefault();
            _button = GetComponentsInChildren<UIButton>(true).FirstOrDefault();
            UpdateState(CurrState);
        }

        private void OnFadeInFinished()
        {
            // Cleared before the state changes, so this callback cannot run again for the same
            // tween.
            _tweener.onFinished.Clear();
            CurrState = State.In;
        }

        private void OnFadeOutFinished()
        {
            _tweener.onFinished.Clear();
            CurrState = State.Out;
        }
    }
}
