/*
 * Animates a batch of sprites flying from a source transform to a destination along a curve pulled
 * toward a magnet, while a source label counts down and optional scale tweens pulse on each
 * departure and arrival. Play stores the parameters and moves the state machine through opening
 * into counting, whose setter builds CountStateCoroutine and drives it through ExecuteStateAction.
 * The coroutine spawns or reuses sprites on a timer read from _internalTime, which Update
 * advances. When the batch finishes, the state passes through closing to idle, which drops the
 * running enumerator and destroys every spawned sprite.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

namespace WELDAZO.Runner.Views
{
    /// <summary>
    /// класс для анимации приёма контестов
    /// </summary>
    public class ContestFlowFXView : MonoBehaviour, IChestFlowFX
    {
        #region inner
        /// <summary>
        /// Immutable snapshot of one Play call; when idle it holds the default value, so the label
        /// is null and the counts are zero.
        /// </summary>
        struct PlayParameters
        {
            public readonly float time;
            public readonly uint startCount;
            public readonly uint addCount;
            public readonly UILabel sourceCountLabel;

            public PlayParameters(float time, uint startCount, uint addCount, UILabel countLabel)
            {
                this.time = time;
                this.startCount = startCount;
                this.addCount = addCount;
                this.sourceCountLabel = countLabel;
            }
        }

        /// <summary>
        /// Opening and closing never persist: their setter cases immediately switch to counting and
        /// idle respectively.
        /// </summary>
        enum State
        {
            idle = 0,
            opening,
            counting,
            closing,
        }
        #endregion

        #region object members
        /// <summary>
        /// Control point that bends each flight path toward itself.
        /// </summary>
        [SerializeField, Header("ссылки на важные компоненты")]
        private Transform _flowMagnet = null;
        /// <summary>
        /// Parent of every spawned sprite; entering idle destroys all of its children.
        /// </summary>
        [SerializeField]
        private Transform _transferRoot = null;

        [SerializeField, Header("настройки самого эффекта")]
        private Transform _flowSource = null;
        [SerializeField]
        private UISprite _flowItem = null;
        /// <summary>
        /// Flight fractions where fade-in ends (x) and fade-out begins (y).
        /// </summary>
        [SerializeField]
        private Vector2 _fadeInOutPoints = new Vector2(0.1f, 0.9f);
        /// <summary>
        /// Base flight time in seconds for one sprite, before squashRate scales it.
        /// </summary>
        [SerializeField]
        private float _playFlowSpeed = 0.1f;
        [SerializeField]
        private int _maxSquashCount = 50;
        /// <summary>
        /// Cap on how many sprites one Play sends, however large addCount is.
        /// </summary>
        [SerializeField]
        private int _maxTarnsferCount = 10;
        /// <summary>
        /// Total duration used by the Play overload that takes no time argument.
        /// </summary>
        [SerializeField]
        private float _playEffectTime = 1.5f;

        [SerializeField]
        private State _state = State.idle;
        private PlayParameters _playParameters;
        /// <summary>
        /// Enumerator of the current state's work; nulling it stops ExecuteStateAction at its next
        /// step.
        /// </summary>
        private IEnumerator _currStateAction = null;
        /// <summary>
        /// Clock advanced only while Update runs, used to space sprite spawns.
        /// </summary>
        private float _internalTime = 0f;

        /// <summary>
        /// Flight target; stays null until assigned, and the coroutine reads its position every
        /// frame.
        /// </summary>
        private Transform _flowDestiny = null;
        #endregion
        #region IChestFlowFX
        public TweenScale sourceIconPulse;
        public TweenScale destinyIconPulse;

        public bool IsPlaying
        {
            get
            {
                return this.CurrState != State.idle;
            }
        }

        public bool IsCounting
        {
            get
            {
                return this.CurrState == State.counting;
            }
        }

        public bool Enabled
        {
            get
            {
                return this.gameObject.activeSelf;
            }

            set
            {
                this.gameObject.SetActive(value);
            }
        }

        public Transform FlowSource
        {
            get
            {
                return this._flowSource;
            }

            set
            {
                // Unity's bool conversion of the object is false for both null and destroyed
                // objects, so either one is rejected.
                if(!value)
                {
                    throw new ArgumentNullException("FlowSource");
                }
                this._flowSource = value;
            }
        }

        public UISprite FlowItem
        {
            get
            {
                return this._flowItem;
            }

            set
            {
                if(!value)
                {
                    throw new ArgumentNullException("FlowItem");
                }
                this._flowItem = value;
            }
        }

        public Vector2 FadeInOutPoints
        {
            get
            {
                return this._fadeInOutPoints;
            }

            set
            {
                // Requires 0 ≤ x ≤ y ≤ 1. This guarantee means the fade divisions in
                // CountStateCoroutine only run with nonzero divisors when values arrive through
                // this setter.
                if(value.x < 0f || value.x > 1f || value.y < 0f || value.y > 1f)
                {
                    throw new ArgumentOutOfRangeException("FadeInOutPoints");
                }
                else if(value.x > value.y)
                {
                    throw new ArgumentException("FadeInOutPoints");
                }
                this._fadeInOutPoints = value;
            }
        }

        public Transform FlowDestiny
        {
            get
            {
                return this._flowDestiny;
            }

            set
            {
                // A null assignment is ignored and the previous destination is kept.
                this._flowDestiny = value ?? this._flowDestiny;
            }
        }


        /// <summary>
        /// Throws if a batch is still running; call Reset first to restart.
        /// </summary>
        public void Play(float time, uint startCount, uint addCount, UILabel sourceCount)
        {
            if(this.IsPlaying)
            {
                throw new InvalidOperationException("Play");
            }
            this._playParameters = new PlayParameters(time, startCount, addCount, sourceCount);
            // Because StartCoroutine runs the coroutine up to its first yield, a zero addCount
            // returns to idle before Play returns.
            this.CurrState = State.opening;
        }

        public void Play(uint startCount, uint addCount, UILabel sourceCount)
        {
            Play(_playEffectTime, startCount, addCount, sourceCount);
        }

        /// <summary>
        /// Cancels a running batch: idle nulls the enumerator and destroys all in-flight sprites.
        /// </summary>
        public void Reset()
        {
            this.CurrState = State.idle;
        }
        #endregion
        #region object
        private State CurrState
        {
            get
            {
                return this._state;
            }

            set
            {
                // Re-setting the current state is a no-op, so the side effects below run only on a
                // real change.
                if(this._state == value)
                {
                    return;
                }

                this._state = value;
                switch(value)
                {
                case State.idle:
                    {
                        this._currStateAction = null;
                        _playParameters = new PlayParameters();
                        // Destroy is deferred to the end of the frame, so childCount stays
                        // constant while this loop indexes children.
                        for(int i = 0; i < _transferRoot.childCount; ++i)
                        {
                            Destroy(_transferRoot.GetChild(i).gameObject);
                        }
                        break;
                    }
                case State.opening:
                    {
                        this.CurrState = State.counting;
                        break;
                    }
                case State.counting:
                    {
                        this._currStateAction = CountStateCoroutine(this._playParameters, this._playFlowSpeed);
                        this.StartCoroutine(this.ExecuteStateAction());
                        break;
                    }
                case State.closing:
                    {
                        this.CurrState = State.idle;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Unity stops coroutines when the object is deactivated; restarting here resumes whatever
        /// enumerator is still stored.
        /// </summary>
        private void OnEnable()
        {
            StartCoroutine(ExecuteStateAction());
        }

        private void Update()
        {
            this._internalTime += Time.deltaTime;
        }

        private IEnumerator ExecuteStateAction()
        {
            // The null check lets Reset or an idle transition end this loop even mid-batch.
            while(this._currStateAction != null && this._currStateAction.MoveNext())
            {
                yield return this._currStateAction.Current;
            }
        }

        private IEnumerator CountStateCoroutine(PlayParameters playPapams, float playSingleItemTime)
        {
            if(playPapams.addCount == 0u) //дополнить счётчик на 0 - это закрыть эффект
            {
                this.CurrState = State.closing;
                yield break;
            }

            var defaultItemAlpha = _flowItem.alpha;
            var transferCount = Math.Min(playPapams.addCount, (uint)this._maxTarnsferCount);
            // squashRate lies in [0.5, 1] because of Clamp01 and scales the per-sprite flight
            // time.
            var squashRate = .5f + .5f * Mathf.Clamp01(1 - transferCount / _maxSquashCount);

            var singleItemTransferTime = squashRate * playSingleItemTime;
            // Spacing spawns so the last sprite lands near the requested time, e.g. time 1.5,
            // flight 0.1, 10 sprites gives (1.5 − 0.1) / 10 = 0.14 s apart.
            var timeBetweenTransfers = (playPapams.time - singleItemTransferTime) / transferCount;

            uint transferedItems = 0u;
            uint noTransferedItems = transferCount;

            var transferList = new Dictionary<UISprite, float>();
            var transferedList = new List<UISprite>();

            // Backdating by one interval makes the first sprite spawn on the first iteration.
            var lastInstantiateTime = this._internalTime - timeBetweenTransfers;
            // Continues until every sprite is counted and none is still in flight.
            while(transferedItems < transferCount || transferList.Any())
            {
                // The small epsilon absorbs float rounding, so a spawn due exactly this frame is
                // not pushed to the next one.
                var elapsedTime = this._internalTime + .001f - lastInstantiateTime;
                if(noTransferedItems > 0u && elapsedTime >= timeBetweenTransfers)
                {
                    // After a frame stall, extra missed intervals are counted as delivered without
                    // flying. For example, 0.5 s elapsed at 0.14 s spacing gives 3.57 − 1 → 2
                    // skipped plus one spawned below.
                    var elapsedCount = (uint)(elapsedTime / timeBetweenTransfers - 1);

                    // At least one pending sprite is kept so this branch still spawns one.
                    elapsedCount = Math.Min(elapsedCount, noTransferedItems - 1u);
                    if(elapsedCount > 0u)
                    {
                        noTransferedItems -= elapsedCount;
                        transferedItems += elapsedCount;
                    }

                    UISprite newItem = null;
                    // Sprites that already arrived are reused before new clones of _flowItem are
                    // made.
                    if(transferedList.Any())
                    {
                        newItem = transferedList.First();
                        transferedList.RemoveAt(0);
                    }
                    if(!newItem)
                    {
                        newItem = NGUITools.AddChild(this._transferRoot.gameObject, _flowItem.gameObject).GetComponent<UISprite>();;
                    }
                    // Hidden until the flight loop positions it and sets its fade alpha.
                    newItem.alpha = 0f;

                    transferList[newItem] = 0f;

                    --noTransferedItems;

                    this.PulseIcon(sourceIconPulse);
                    lastInstantiateTime = this._internalTime;
                }

                // Shows the share of addCount not yet sent, e.g. addCount 100 with 4 of 10 left
                // shows 40.
                playPapams.sourceCountLabel.SetText((uint)(playPapams.addCount * ((float)noTransferedItems / transferCount)));
                // Iterates a snapshot because arrivals remove entries from the dictionary.
                foreach(var item in transferList.Keys.ToArray())
                {
                    var transferTime = transferList[item] + Time.deltaTime;
                    var rate = Mathf.Clamp01(transferTime / singleItemTransferTime);

                    // Clamp01 makes the rate reach exactly 1 once the flight time is used up,
                    // marking arrival.
                    if(rate == 1f)
                    {
                        item.alpha = 0f;

                        transferList.Remove(item);
                        transferedList.Add(item);
                        ++transferedItems;

                        this.PulseIcon(destinyIconPulse);
                    }
                    else
                    {
                        transferList[item] = transferTime;
                        // Blends source toward a point moving from magnet to destination, giving
                        // (1−r)·S + r(1−r)·M + r²·D, a curve that starts at the source and ends at
                        // the destination.
                        item.transform.position = Vector3.Lerp(_flowSource.position, Vector3.Lerp(_flowMagnet.position, _flowDestiny.position, rate), rate); //ужасная костылинга

                        var alphaRate = 1f;
                        // Linear fade-in, e.g. x = 0.1 at rate 0.05 gives alpha 0.5; the fade-out
                        // mirrors it after y.
                        if(rate < this._fadeInOutPoints.x)
                        {
                            alphaRate = rate / this._fadeInOutPoints.x;
                        }
                        else if(rate > this._fadeInOutPoints.y)
                        {
                            alphaRate = (1 - rate) / (1 - this._fadeInOutPoints.y );
                        }
                        else
                        {
                            alphaRate = 1f;
                        }

                        item.alpha = defaultItemAlpha * alphaRate;
                    }
                }

                yield return null;
            }
            // Closing falls straight through to idle, which destroys the spawned sprites.
            this.CurrState = State.closing;
        }

        /// <summary>
        /// Restarts the tween from its first frame so rapid repeated pulses each replay fully; a
        /// missing tween is skipped.
        /// </summary>
        private void PulseIcon(TweenScale iconPulse)
        {
            if(!iconPulse)
            {
                return;
            }

            iconPulse.ResetToBeginning();
            iconPulse.Play(true);
        }

        /// <summary>
        /// Exposed in the component's context menu to preview both pulses from the Inspector.
        /// </summary>
        [ContextMenu("Pulse")]
        void TestPulse()
        {
            this.PulseIcon(destinyIconPulse);
            this.PulseIcon(sourceIconPulse);
        }
        #endregion
    }
}
