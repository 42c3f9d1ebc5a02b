/*
 * Drives a "save me" popup with a countdown. SetData starts a timer shown as five progress-bar
 * segments that together last the auto-close time. Update then runs down a short guard, during
 * which Continue is ignored, and the auto-close time, raising CountdownFinished once it runs out.
 * In contest mode SetContestData fills points, whistles and a rank bar. An OnClose while the
 * segment counter is still 0 and the guard is active skips the intro tween, starts the timer and
 * counts the multiplier, points and rank up. Each later OnClose advances the bar one segment, and
 * the one after the last segment finishes the countdown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using WELDAZO.Generic.Extensions;
using WELDAZO.Runner.UI.NGUI;
using WELDAZO.Utils;
using UnityEngine;

namespace WELDAZO.Runner.Views
{
    /// <summary>
    /// Carries the contest numbers SetContestData shows. The rank animation counts CurRank down
    /// toward NewRank and changes CurRank in place.
    /// </summary>
    public class SaveMePopupInfo
    {
        public uint Multiplier { get; set; }
        public uint CurPoints { get; set; }
        public uint CurRank { get; set; }
        public uint NewRank { get; set; }

        public uint SavedPoints { get; set; }
        public int Whistles { get; set; }
        public float Progress { get; set; }

        public Texture2D Avatar { get; set; }
        public string AvatarUid { get; set; }

        public string AvatarUrl { get; set; }
        public bool Online { get; set; }
    }

    public class SaveMePopupView : FocusableUiView
    {
        /// <summary>
        /// The default of 4.95 seconds, split over five segments, gives 0.99 seconds per segment.
        /// </summary>
        [SerializeField]
        private float _secsTillAutoclose = 4.95f;

        /// <summary>
        /// After the timer starts, Continue is ignored for this long, so a tap meant for an earlier
        /// screen is not taken as a continue.
        /// </summary>
        private const float CanCloseDelay = .5f;

        [SerializeField]
        private UILabel _labelTootCost;

        [SerializeField]
        private UIButton[] _buttons = new UIButton[0];

        [SerializeField]
        private GameObject _regularPanel;

        [SerializeField]
        private GameObject _eventPanel;

        [SerializeField]
        private UITweener _countdown;
        
        [SerializeField]
        private UILabel _clovers;
        
        [SerializeField]
        private UILabel _multiplier;

        [SerializeField]
        private UILabel _savedClovers;
        
        [SerializeField]
        private UILabel _contestWhistles;
        
        [SerializeField]
        private UILabel _whistles;

        [SerializeField]
        private Transform _nextCheckpointProgress;

        [SerializeField]
        private GameObject _positionBar;

        [SerializeField]
        private UILabel _newRank;

        [SerializeField]
        private UITexture _avatarPlace;

        [SerializeField]
        private Texture2D _defaultAvatar;

        [SerializeField]
        private GameObject _onlineMark;

        /**
         * Regular Game
         **/
        [SerializeField]
        private UITweener _progressBarTweenerFirst;

        [SerializeField]
        private UITweener _progressBarTweenerRight;

        [SerializeField]
        private UITweener _progressBarTweenerMiddle;

        [SerializeField]
        private UITweener _progressBarTweenerLeft;

        [SerializeField]
        private UITweener _progressBarTweenerLast;

        private UITweener _scoresTelebonkalkaTweener;
        private UITweener _scoresFinalTelebonkalkaTweener;

        private UIPlayTween _playTween;

        /// <summary>
        /// Remaining guard time; it counts down only once _startTimer is set.
        /// </summary>
        private float _canClose;
        /// <summary>
        /// Remaining auto-close time. The value -1 marks that CountdownFinished has already been
        /// raised.
        /// </summary>
        private float _autoCloseTimer;
        private bool _startTimer;
        /// <summary>
        /// Index of the next progress-bar step for OnClose. StartTimer sets it to 1, and
        /// ProgressBarSegmentFinished also advances it.
        /// </summary>
        private int _progressBarSegmentNum;

        /// <summary>
        /// How many places the rank label drops per run of the rank tween, worked out in
        /// SetContestData.
        /// </summary>
        private uint _rankIncrement;

        /// <summary>
        /// Count-up time in seconds for the multiplier and points, and the time per rank step the
        /// rank animation aims for.
        /// </summary>
        private float _encountTime = .5f;
        private float _encountRankTime = .3f;

        private SaveMePopupInfo _info;

        public event Action CountdownFinished;

        public event Action HideFinished;

        public event Action ContinueButtonClicked;
        
        public Texture2D DefaultAvatar
        {
            get { return _defaultAvatar; }
        }

        protected override IEnumerable<UIWidgetContainer> Buttons
        {
            get { return _buttons; }
        }

        protected override void Awake()
        {
            base.Awake();
            // Both timers start full here and only begin counting down once StartTimer sets
            // _startTimer.
            _canClose = CanCloseDelay;
            _autoCloseTimer = _secsTillAutoclose;
            _playTween = GetComponent<UIPlayTween>();
            // The two rank tweens on _newRank are picked by their tween group values. The step
            // tween must exist, because its finish callback is registered on the next line.
            _scoresTelebonkalkaTweener = _newRank.GetComponents<UITweener>().FirstOrDefault(tw => tw.tweenGroup == 66);
            _scoresFinalTelebonkalkaTweener = _newRank.GetComponents<UITweener>().FirstOrDefault(tw => tw.tweenGroup == 666);
            _scoresTelebonkalkaTweener.AddOnFinished(OnFinished);
        }

        private void Update()
        {
            if (_startTimer)
            {
                // The guard and the auto-close time count down on the same frames but are
                // independent of each other.
                if (_canClose > 0f)
                {
                    _canClose -= Time.deltaTime;
                }
                if (_autoCloseTimer > 0f)
                {
                    _autoCloseTimer -= Time.deltaTime;
                }
                else if (_autoCloseTimer > -1f)
                {
                    // Setting -1 stops this branch from running again, so CountdownFinished fires
                    // only once per timer run.
                    _autoCloseTimer = -1f;
                    OnCountdownFinished();
                }
            }
        }

        public void ToggleContestPanel(bool enable)
        {
            _regularPanel.SetActive(!enable);
            _eventPanel.SetActive(enable);

            if (!enable)
            {
                // In regular mode the countdown is moved to a fixed small world-space offset above
                // the regular panel's position.
                _countdown.transform.position = new Vector3(_regularPanel.transform.position.x, _regularPanel.transform.position.y + 0.038f, _regularPanel.transform.position.z);
            }
        }

        public void SetContestData(SaveMePopupInfo info)
        {
            _info = info;
            _savedClovers.SetText(info.SavedPoints);
            _contestWhistles.SetText(info.Whistles);
            _onlineMark.SetActive(info.Online);
            // Progress sets the checkpoint bar's x scale directly, so 0.4 draws the bar at 40% of
            // its full width.
            _nextCheckpointProgress.localScale = new Vector3(info.Progress, _nextCheckpointProgress.localScale.y, _nextCheckpointProgress.localScale.z);
            // The multiplier label starts at 0, and the count-up started from OnClose raises it.
            _multiplier.SetText(0);
            _clovers.SetText(_info.CurPoints);
            // When the rank does not change, the position bar is hidden and no rank step is worked
            // out.
            if (info.NewRank == info.CurRank)
            {
                _positionBar.SetActive(false);
            }
            else
            {
                _positionBar.SetActive(true);
                _avatarPlace.mainTexture = info.Avatar;
                // The drop is split into steps. With CurRank 50, NewRank 20, a tween duration of
                // 0.1 and _encountRankTime 0.3, it computes 30 * 0.1 / 0.3 + 0.5 = 10.5, which is
                // clamped to 1–30 and truncated to 10. The unsigned subtraction requires NewRank
                // below CurRank.
                _rankIncrement = (uint)Mathf.Clamp(((_info.CurRank - _info.NewRank) * _scoresTelebonkalkaTweener.duration / _encountRankTime) + 0.5f, 1, _info.CurRank - _info.NewRank);
                _newRank.SetText(_info.CurRank);
            }
        }

        public void SetData(int whistles)
        {
            _whistles.SetText(whistles);
            // Clearing the delay makes the countdown tween start at once.
            _countdown.delay = 0f;
            _countdown.PlayForward();
            StartTimer();
        }

        public void OnCountdownFinished()
        {
            // Buttons are disabled before the event is raised, so no late tap can count once the
            // countdown is over.
            IsButtonsEnabled = false;
            CountdownFinished.Dispatch();
        }

        public void OnClose()
        {
            // The post-increment means each case runs once. Case 0 is reached only if OnClose
            // comes before StartTimer has set the counter to 1.
            switch (_progressBarSegmentNum++)
            {
                case 0:
                    // The skip happens only while the guard is still active. Otherwise this call
                    // just advances the counter.
                    if (_canClose > 0)
                    {
                        _playTween.Stop(false);
                        _playTween.SetCurrentValueToEnd();
                        _canClose = 0;
                        StartTimer();
                        StartMultiplierInc();
                        StartPointsInc();
                        StartPlaceInc();
                    }

                    break;

                case 1:
                    // Each segment case stops the current segment's tween, empties its sprite fill
                    // and plays the next segment.
                    _progressBarTweenerFirst.enabled = false;
                    _progressBarTweenerFirst.GetComponent<UISprite>().fillAmount = 0f;
                    _progressBarTweenerRight.PlayForward();
                    break;

                case 2:
                    _progressBarTweenerRight.enabled = false;
                    _progressBarTweenerRight.GetComponent<UISprite>().fillAmount = 0f;
                    _progressBarTweenerMiddle.PlayForward();
                    break;

                case 3:
                    _progressBarTweenerMiddle.enabled = false;
                    _progressBarTweenerMiddle.GetComponent<UISprite>().fillAmount = 0f;
                    _progressBarTweenerLeft.PlayForward();
                    break;

                case 4:
                    _progressBarTweenerLeft.enabled = false;
                    _progressBarTweenerLeft.GetComponent<UISprite>().fillAmount = 0f;
                    _progressBarTweenerLast.PlayForward();
                    break;

                // A call after the last segment, or any higher value, ends the countdown.
                default:
                    OnCountdownFinished();
                    break;
            }
        }

        protected override void OnHideFinished()
        {
            base.OnHideFinished();

            HideFinished.Dispatch();
        }

        protected override void EnableButtonsActions(bool enable)
        {
            // not implemented
        }

        public void OnContinueButtonClicked()
        {
            // Taps during the guard time are ignored and leave the buttons enabled.
            if (_canClose > 0)
            {
                return;
            }

            IsButtonsEnabled = false;
            ContinueButtonClicked.Dispatch();
        }

        public void SetRetryCost(int cost)
        {
            _labelTootCost.SetText(cost.ToString());
        }

        public void StartTimer()
        {
            // Each of the five segments lasts one fifth of the remaining auto-close time. At the
            // default 4.95 seconds that is 0.99 seconds each, but it is less if the timer has
            // already run for a while.
            _progressBarTweenerFirst.duration = _progressBarTweenerRight.duration = _progressBarTweenerMiddle.duration = _progressBarTweenerLeft.duration = _progressBarTweenerLast.duration = _autoCloseTimer / 5;
            _progressBarTweenerFirst.PlayForward();
            _progressBarSegmentNum = 1;
            _startTimer = true;
        }

        public void ProgressBarSegmentFinished()
        {
            // Called on its own, this moves OnClose's next step forward by one without playing a
            // segment.
            _progressBarSegmentNum++;
        }

        public void StartMultiplierInc()
        {
            StartCoroutine(MultiplierInc());
        }

        private IEnumerator MultiplierInc()
        {
            float completion = 0f;

            while (true)
            {
                // Completion grows by deltaTime / 0.5 each frame, so the count reaches the target
                // in about half a second. For example, a multiplier of 8 shows 4 after 0.25
                // seconds. A target of 0 shows 0 and stops at once.
                float val = _info.Multiplier * completion;
                _multiplier.SetText((uint)Mathf.Clamp(val, val, _info.Multiplier));
                if (val >= _info.Multiplier)
                {
                    break;
                }

                completion += Time.deltaTime / _encountTime;
                yield return null;
            }
        }

        public void StartPointsInc()
        {
            StartCoroutine(PointsInc());
        }

        private IEnumerator PointsInc()
        {
            float completion = 0f;

            while (true)
            {
                float val = _info.CurPoints * completion;
                // Works the same way as the multiplier count-up, reaching CurPoints in about half
                // a second.
                _clovers.SetText((uint)Mathf.Clamp(val, val, _info.CurPoints));
                if (val >= _info.CurPoints)
                {
                    break;
                }

                completion += Time.deltaTime / _encountTime;
                yield return null;
            }
        }

        public void StartPlaceInc()
        {
            // Each finish of this tween calls OnFinished, which either replays the tween for the
            // next rank step or plays the final tween.
            _scoresTelebonkalkaTweener.PlayForward();
        }

        private void OnFinished()
        {
            // With CurRank 50, NewRank 20 and a step of 10, the label shows 40, then 30, and then
            // the check below is true and it shows 20 and plays the final tween.
            _info.CurRank -= _rankIncrement;
            // Stops once less than one full step remains above NewRank, so the label lands exactly
            // on NewRank instead of going past it.
            if (_info.CurRank < _info.NewRank + _rankIncrement)
            {
                _newRank.SetText(_info.NewRank);
                _scoresFinalTelebonkalkaTweener.PlayForward();
            }
            else
            {
                _newRank.SetText(_info.CurRank);
                _scoresTelebonkalkaTweener.ResetToBeginning();
                _scoresTelebonkalkaTweener.PlayForward();

            }
        }
    }
}
