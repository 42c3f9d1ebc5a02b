// ReSharper disable Unity.InefficientPropertyAccess
namespace WELDAZO.Runner.Views
{
    using System.Collections;
    using Generic;
    using Level;
    using System.Collections.Generic;
    using System.Linq;
    using Controllers;
    using UnityEngine;

    /// <summary>
    /// In-run contest panel that shows the current item count, the multiplier and a progress bar
    /// scaled by the level controller's checkpoint rate. It also queues chest-flow animations that
    /// play one at a time. The Session and LevelController setters wire up the events that drive
    /// these displays.
    /// </summary>
    public class ContestPanelView : MonoBehaviour
    {
        [SerializeField]
        private UILabel _multiplier;
        [SerializeField]
        private UILabel _count;
        [SerializeField]
        private GameObject _multiplierGroup;
        [SerializeField]
        private GameObject _chestFlowFXPrefab;
        [SerializeField]
        private Transform _chestFXMountPoint;
        [SerializeField]
        private Transform _chestFlowSourcePoint;
        [SerializeField]
        private Transform _progressTransform;
        UIPlayTween _startNewEventTweener;

        /// <summary>
        /// A queue of (saved count, current count) pairs recorded on each SavedItemsWillBeChanged
        /// event. CheckForPlayChestFlow consumes them oldest first.
        /// </summary>
        private readonly List<Tuple<uint, uint>> _toPlay = new List<Tuple<uint, uint>>();
        private IChestFlowFX _cloverChestFx;
        private Coroutine _chestFlowRoutine;
        private IContestSession _session;
        private ILevelController _levelController;
        internal IContestSession Session
        {
            get { return _session; }
            // Assigning the same session does nothing. A new session immediately pushes its count
            // and multiplier to the labels, subscribes and shows the panel. Null clears the queue,
            // resets the effect and hides the panel, which relies on Awake having created the
            // effect.
            set
            {
                if (_session == value)
                {
                    return;
                }

                if (_session != null)
                {
                    _session.CurrItemsChanged -= OnCurrItemsChanged;
                    _session.MultiplierChanged -= OnMultiplierChanged;
                    _session.SavedItemsWillBeChanged -= OnSaveItemsWillBeChanged;
                }

                _session = value;

                if (_session != null)
                {
                    OnCurrItemsChanged();
                    OnMultiplierChanged();
                    _session.CurrItemsChanged += OnCurrItemsChanged;
                    _session.MultiplierChanged += OnMultiplierChanged;
                    _session.SavedItemsWillBeChanged += OnSaveItemsWillBeChanged;
                    gameObject.SetActive(true);
                }
                else
                {
                    _toPlay.Clear();
                    _cloverChestFx.Reset();
                    gameObject.SetActive(false);
                }
            }
        }
        internal ILevelController LevelController
        {
            get { return _levelController; }
            // The handler runs with the new value even when it is null, and null draws a full bar
            // at scale 1.
            set
            {
                if (_levelController == value)
                {
                    return;
                }

                if (_levelController != null)
                {
                    _levelController.ToNextContestCheckPointRateChanged -= OnToNextContestCheckPointRateChanged;
                }

                _levelController = value;
                OnToNextContestCheckPointRateChanged(value);

                if (value != null)
                {
                    _levelController.ToNextContestCheckPointRateChanged += OnToNextContestCheckPointRateChanged;
                }
            }
        }

        public void OnStartNewEvent()
        {
            _startNewEventTweener.PlayForward();
        }

        private void Awake()
        {
            // Only a tween whose group name is "Show_ContResult" is used, and OnStartNewEvent
            // plays it.
            _startNewEventTweener = GetComponents<UIPlayTween>().FirstOrDefault(t => t.tweenGroupName == "Show_ContResult");
            _multiplierGroup.SetActive(false);
            _multiplier.SetText(0);
            _count.SetText(0);
            var nguiChestFXInstance = NGUITools.AddChild(_chestFXMountPoint.gameObject, _chestFlowFXPrefab);
            // The effect prefab is instantiated under the mount point, and the first of its
            // components implementing IChestFlowFX drives every chest animation.
            _cloverChestFx = (IChestFlowFX)nguiChestFXInstance.GetComponents<MonoBehaviour>().FirstOrDefault(c => c is IChestFlowFX);
            _cloverChestFx.FlowSource = _chestFlowSourcePoint;
        }

        private void OnEnable()
        {
            // Stop the running loop by its handle so only one loop works on the queue.
            if (_chestFlowRoutine != null)
            {
                StopCoroutine(_chestFlowRoutine);
            }
            _chestFlowRoutine = StartCoroutine(CheckForPlayChestFlow(_cloverChestFx));
        }

        /// <summary>
        /// Plays the queue head with its saved and current counts, passing the count label to the
        /// effect. It waits for the counting phase to start and end, refreshes the count, then
        /// waits for playback to end. Finally it dequeues and restarts itself, storing the new
        /// handle so OnEnable can stop it. An empty queue disables the effect and ends the loop.
        /// </summary>
        private IEnumerator CheckForPlayChestFlow(IChestFlowFX fx)
        {
            SetCount();

            if (null == fx || !_toPlay.Any())
            {
                fx.Enabled = false;
                yield break;
            }

            var playng = _toPlay[0];
            // If a restart happens mid-animation, the effect is not started again, and the loop
            // just waits for the current playback.
            if (!fx.IsPlaying)
            {
                fx.Enabled = true;
                fx.Play(playng.First, playng.Second, _count);
            }

            while (fx.IsPlaying && !fx.IsCounting)
            {
                yield return null;
            }

            while (fx.IsCounting)
            {
                yield return null;
            }

            SetCount();
            while (fx.IsPlaying)
            {
                yield return null;
            }

            // The entry leaves the queue only after its playback finishes, so it stays at index 0
            // the whole time it plays.
            _toPlay.RemoveAt(0);
            fx.Enabled = false;
            _chestFlowRoutine = StartCoroutine(CheckForPlayChestFlow(fx));
        }

        private void SetCount()
        {
            _count.SetText(Session == null ? 0 : Session.CurrItemCount);
        }

        private void OnCurrItemsChanged()
        {
            SetCount();
        }

        private void OnMultiplierChanged()
        {
            // The multiplier group is hidden only at exactly 1, so 1 is hidden and 2 is shown.
            _multiplierGroup.SetActive(Session.Multiplier != 1);
            _multiplier.SetText(Session.Multiplier);
        }

        private void OnSaveItemsWillBeChanged()
        {
            // Records both counts as they stand when the event fires, then restarts the play loop
            // through OnEnable.
            _toPlay.Add(new Tuple<uint, uint>(Session.SavedItemCount, Session.CurrItemCount));
            OnEnable();
        }

        private void OnToNextContestCheckPointRateChanged(ILevelController source)
        {
            if(!_progressTransform)
            {
                return;
            }

            // The rate is used directly as the bar's x scale, so 0.25 gives a quarter-width bar.
            var value = source == null ? 1 : source.ToNextContestCheckPointRate;
            _progressTransform.localScale = new Vector3(value, _progressTransform.localScale.y, _progressTransform.localScale.z);

        }
    }
}
