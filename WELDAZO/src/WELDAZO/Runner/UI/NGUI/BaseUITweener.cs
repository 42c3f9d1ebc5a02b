/*
 * Wraps an NGUI UITweener together with a delay and direction, so the combination can be
 * serialized, set in the inspector and replayed.
 */
using System.Collections.Generic;
using UnityEngine;

namespace WELDAZO.Runner.UI.NGUI
{
    [System.Serializable]
    public class BaseUITweener
    {
        [SerializeField]
        private UITweener _tweener;
        [SerializeField]
        public bool Reversed;
        [SerializeField]
        public float Delay;

        public BaseUITweener(UITweener tweener, float delay, bool reversed)
        {
            _tweener = tweener;
            this.Reversed = reversed;
            this.Delay = delay;
        }

        public UITweener Tweener
        {
            get { return _tweener; }
            set { _tweener = value; }
        }

        public List<EventDelegate> OnFinished
        {
            // This accesses the wrapped tweener's list directly, so it needs _tweener to be
            // assigned.
            get { return _tweener.onFinished; }
            set { _tweener.onFinished = value; }
        }

        public bool IsPlaying
        {
            get { return Tweener.playing; }
        }

        public void Play()
        {
            // Delay is written onto the tweener on every Play, because the tweener may be shared
            // and its delay changed elsewhere.
            _tweener.delay = Delay;
            // Reversed false plays forward (Play(true)), and Reversed true plays backward.
            _tweener.Play(!Reversed);
        }
    }
}
