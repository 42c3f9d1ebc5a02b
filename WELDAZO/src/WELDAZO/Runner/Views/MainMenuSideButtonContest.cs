/*
 * Runs a side button with two faces. The league face shows avatar, score, rank, league color,
 * online mark and a countdown. The prize face shows a win or claim button and a gold or silver
 * cup. Switching faces plays the "Show" tween in reverse and sets a stSwitchTo state; when that
 * tween finishes, OnHideFinished swaps the faces and plays it forward again. Requests made while
 * the button is not active and enabled are kept as a deferred state and replayed once it reaches
 * In. While enabled, a one-second timer moves the shown rank step by step toward the new rank and
 * refreshes the countdown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using WELDAZO.Runner.UI.Extensions;
using WELDAZO.Runner.Utility;
using UnityEngine;

namespace WELDAZO.Runner.Views
{
    /// <summary>
    /// Contest data passed into the league face; NewRank minus Rank gives the number of rank steps
    /// the timer animates.
    /// </summary>
    public class MainMenuContestParams
    {
        public UnityEngine.Texture Avatar { get; set; }
        public uint Scores { get; set; }
        public uint Rank { get; set; }
        public uint NewRank { get; set; }
        /// <summary>
        /// Counted from 1; ColorSwitcher gets Color minus 1.
        /// </summary>
        public int Color { get; set; }
        /// <summary>
        /// Compared with DateTime.UtcNow when the countdown is worked out.
        /// </summary>
        public DateTime EndingTime { get; set; }
        public bool Online { get; set; }
    }

    public class MainMenuSideButtonContest : MainMenuSideButton
    {
        private const float _timerUpdatePeriod = 1.0f;

        [SerializeField] private GameObject _cupRenderPrefab;
        [SerializeField] private Material   _cupMaterial;
        [SerializeField] private Texture    _goldTexture;
        [SerializeField] private Texture    _silverTexture;

        [SerializeField] private GameObject _leagueSide;
        [SerializeField] private GameObject _prizeSide;

        [SerializeField] private GameObject _buttonClaim;
        [SerializeField] private GameObject _buttonWin;

        [SerializeField] private GameObject _placeDownArrow;
        [SerializeField] private GameObject _mark;

        [SerializeField] private UITexture _avatarTexture;
        [SerializeField] private UILabel _timerLabel;
        [SerializeField] private UILabel _scoresLabel;
        [SerializeField] private UILabel _rankLabel;
        [SerializeField] private ColorSwitcher _colorSwicher;
        [SerializeField] private GameObject _onlineMark;

        public Texture2D DefaultTexture;   

        private UIPlayTween _showTweener;
        private UIPlayTween _hotspotTweener;

        private int _rankInc;
        private GameObject _cupRender;
        private bool       _claimWeekPrize; 
        /// <summary>
        /// _panelState is the face shown or being switched to; _deferredPanelState is a request
        /// waiting for the button to become active.
        /// </summary>
        private EPanelState _panelState, _deferredPanelState;
        private MainMenuContestParams _lastContestParam;
        private DateTime _leagueEndingTime;
        /// <summary>
        /// stShow values mean a face is shown; stSwitchTo values mean the hide tween is running and
        /// the face changes when it ends.
        /// </summary>
        public enum EPanelState
        {
            stNone,
            stShowContest,
            stShowWinPrize,
            stShowClaimPrize,
            stSwitchToContest,
            stSwitchToWinPrize,
            stSwitchToClaimPrize
        }

        public EPanelState PanelState { get { return _panelState; } }
        private Coroutine _timerUpdateCoroutine;

        protected override short TweenOrder
        {
            // With order 10 this button fades after the day-event button (0) and before the
            // friend-gifting button (40).
            get { return 10; }
        }

        protected override void UpdateStateActions(State state)
        {
            if (state == State.In)
                UpdateAfterEnable();
        }

        protected override void Awake()
        {
            // base.Awake runs first, because it finds the position tweener and button that the
            // state changes use.
            base.Awake();

            var tweeners = GetComponents<UIPlayTween>();
            _showTweener    = tweeners.FirstOrDefault(t => t.tweenGroupName == "Show");
            _hotspotTweener = tweeners.FirstOrDefault(t => t.tweenGroupName == "Blick");
            // The "Show" tween's finish runs OnHideFinished, which drives the face swap.
            _showTweener.onFinished.Add(new EventDelegate(OnHideFinished));

            _cupRender = GameObject.Instantiate(_cupRenderPrefab) as GameObject;
            _cupMaterial.mainTexture = _goldTexture;
            _cupRender.SetActive(true);
        }

        /// <summary>
        /// Runs whenever the "Show" tween finishes, in either direction. Only stSwitchTo states
        /// act, and each moves to its stShow state, so the forward replay ends in the default
        /// branch and does not loop.
        /// </summary>
        private void OnHideFinished()
        {
            switch(_panelState)
            {
                case EPanelState.stSwitchToClaimPrize:
                    // A week prize uses the gold cup texture; any other prize uses silver.
                    if (_claimWeekPrize)
                        _cupMaterial.mainTexture = _goldTexture;
                    else
                        _cupMaterial.mainTexture = _silverTexture;

                    _prizeSide.SetActive(true);
                    _buttonClaim.SetActive(true);
                    _buttonWin.  SetActive(false);
                    _leagueSide.SetActive(false);
                    _mark.SetActive(true);
                    _panelState = EPanelState.stShowClaimPrize;
                    break;
                case EPanelState.stSwitchToContest:
                    _leagueSide.SetActive(true);
                    _prizeSide.SetActive(false);
                    _panelState = EPanelState.stShowContest;
                    break;
                case EPanelState.stSwitchToWinPrize:
                    _prizeSide.SetActive(true);
                    _buttonWin.SetActive(true);
                    _leagueSide.SetActive(false);
                    _buttonClaim.SetActive(false);
                    _panelState = EPanelState.stShowWinPrize;
                    break;

                default:
                    return;
            }

            _showTweener.PlayForward();
        }

        /// <summary>
        /// True while In or fading in; setting it queues a fade through the base class.
        /// </summary>
        public bool IsEnable
        {
            get { return (CurrState == State.In) || (CurrState == State.FadeIn); }
            set
            {
                EnableWithFade(value);
            }
        }

        /// <summary>
        /// Starts the timer only if it is not running, then replays any deferred face request and
        /// clears it. The button is active at this point, so the replayed call takes the tween
        /// path.
        /// </summary>
        private void UpdateAfterEnable()
        {
            if (_timerUpdateCoroutine == null)
                _timerUpdateCoroutine = StartCoroutine(UpdateTimer());

            switch(_deferredPanelState)
            {
                case EPanelState.stShowContest:   ShowContestPanel(_lastContestParam); break;
                case EPanelState.stShowClaimPrize:ShowClaimPrizePanel(_claimWeekPrize); break;
                case EPanelState.stShowWinPrize:  ShowWinPrizePanel(); break;
            }
            _deferredPanelState = EPanelState.stNone;
        }

        /// <summary>
        /// Covers a button that is enabled again while already In; UpdateStateActions covers
        /// reaching In through a fade.
        /// </summary>
        private void OnEnable()
        {
            if (CurrState == State.In)
                UpdateAfterEnable();
        }

        /// <summary>
        /// Nulling the handle lets UpdateAfterEnable start a new timer later.
        /// </summary>
        private void OnDisable()
        {
            if (_timerUpdateCoroutine != null)
            {
                StopCoroutine(_timerUpdateCoroutine);
                _timerUpdateCoroutine = null;
            }
        }

        private void SetContestData(MainMenuContestParams param)
        {
            _avatarTexture.mainTexture = param.Avatar;

            _scoresLabel.SetText(param.Scores);
            _rankLabel.SetText(param.Rank);
            _colorSwicher.SetColor(param.Color - 1);
            _leagueEndingTime = param.EndingTime;
            // The uint difference wraps, and the cast back to int gives the signed step count:
            // Rank 12 and NewRank 9 give -3.
            _rankInc          = (int)(param.NewRank - param.Rank);
            _onlineMark.SetActive(param.Online);
        }

        /// <summary>
        /// If the league face is already shown, only the data is refreshed and no tween plays. When
        /// inactive, the params are kept for the deferred replay.
        /// </summary>
        public void ShowContestPanel(MainMenuContestParams param)
        {
            if (isActiveAndEnabled)
            {
                if (_panelState != EPanelState.stShowContest)
                {   
                    _showTweener.PlayReverse();
                    _deferredPanelState = EPanelState.stNone;
                    _panelState = EPanelState.stSwitchToContest;
                }
                SetContestData(param);
                _lastContestParam = param;
            }
            else
            {
                _deferredPanelState = EPanelState.stShowContest;
                _lastContestParam = param;
            }
        }

        public void ShowWinPrizePanel()
        {
            if (isActiveAndEnabled)
            {
                // Unlike the other two, this replays the hide tween even when the win face is
                // already shown.
                _showTweener.PlayReverse();
                _deferredPanelState = EPanelState.stNone;
                _panelState = EPanelState.stSwitchToWinPrize;
            }
            else
            {
                _deferredPanelState = EPanelState.stShowWinPrize;
            }
        }

        /// <summary>
        /// If the claim face is already shown, only the cup texture changes when the week flag
        /// differs, and no tween plays.
        /// </summary>
        public void ShowClaimPrizePanel(bool weekPrize)
        {
            if (_panelState == EPanelState.stShowClaimPrize)
            {
                if (_claimWeekPrize != weekPrize)
                {
                    if (weekPrize)
                        _cupMaterial.mainTexture = _goldTexture;
                    else 
                        _cupMaterial.mainTexture = _silverTexture;
                    _claimWeekPrize = weekPrize;
                }
                return;
            }

            if (isActiveAndEnabled)
            {
                _showTweener.PlayReverse();
                _deferredPanelState = EPanelState.stNone;
                _panelState = EPanelState.stSwitchToClaimPrize;
            }
            else
            {
                _deferredPanelState = EPanelState.stShowClaimPrize;
            }
            // Saved for OnHideFinished or the deferred replay to pick the cup texture.
            _claimWeekPrize = weekPrize;
        }

        public void SetPlaceDownArrow(bool show)
        {
            _placeDownArrow.SetActive(show);
        }

        /// <summary>
        /// Every second moves Rank one step toward its target and changes _lastContestParam itself.
        /// Example: Rank 12 with _rankInc -3 shows 11, 10, 9 over three ticks. Before any data is
        /// set, the ending time is DateTime's default, so the remaining time is negative and the
        /// finalizing text shows.
        /// </summary>
        private IEnumerator UpdateTimer()
        {
            while (true)
            {
                if (_rankInc != 0 && _lastContestParam != null)
                {
                    if (Math.Sign(_rankInc) > 0)
                    {
                        _lastContestParam.Rank++;
                        _rankInc--;
                    }
                    else
                    {
                        _lastContestParam.Rank--;
                        _rankInc++;
                    }
                    _rankLabel.SetText(_lastContestParam.Rank);
                }

                ShowTime(_leagueEndingTime - DateTime.UtcNow);

                yield return new WaitForSeconds(_timerUpdatePeriod);
            }
        }

        /// <summary>
        /// Shows days and hours when at least a day is left, hours and minutes when under a day,
        /// and minutes (if any) and seconds when under an hour. Each part is a number followed by
        /// its localized suffix. Example: 1 day 5 h 30 min gives the days and hours parts only.
        /// Without days the text starts with a space.
        /// </summary>
        private void ShowTime(TimeSpan remainingTime)
        {
            string s = string.Empty;
            // Once the ending time has passed, the finalizing text replaces the countdown.
            if (remainingTime.TotalSeconds < 0.0)
            {
                s = Localization.Get("RVL_FINALIZING");
            }
            else
            {
                bool b = true;
                bool b1 = false;
                if (remainingTime.Days > 0)
                {
                    s += remainingTime.Days + Localization.Get("DAYEVENT_DAYS_SHORT");
                    b = false;
                }
                if (remainingTime.Days == 0 && remainingTime.Hours == 0)
                    b1 = true;
                if(remainingTime.Hours > 0 || remainingTime.Days > 0)
                    s += " " + remainingTime.Hours + Localization.Get("DAYEVENT_HOURS_SHORT");
                if(b)
                    if(remainingTime.Hours > 0 || remainingTime.Days > 0 || remainingTime.Minutes > 0)
                        s += " " + remainingTime.Minutes + Localization.Get("DAYEVENT_MINUTES_SHORT");
                if (b1)
                    s += " " + remainingTime.Seconds + Localization.Get("DAYEVENT_SECONDS_SHORT");
            }

            _timerLabel.text = s;
        }
    }
}
