/*
 * Builds a league bar from a ContestLeagueInfo and keeps its countdown running. SetData colours
 * and names the bar. It then adds pooled child views to the header table: a claim-prize button for
 * a finished league with unclaimed rewards, or a promotion or win-positions notice for an
 * unfinished one. A current league turns on _showTime, and Update then starts the TimerUpdate
 * coroutine, which redraws the remaining time once a second. Clear, which also runs when the pool
 * initialises or deactivates the bar, unsubscribes, stops the timer and returns every pooled
 * child. After filling the bar, callers need to call Reposition to lay out the tables.
 */
using System;
using System.Collections;
using WELDAZO.Generic;
using WELDAZO.Generic.Extensions;
using WELDAZO.Runner.Model.Contests;
using WELDAZO.Runner.Utility;
using WELDAZO.Unity.ObjectPool;
using UnityEngine;

namespace WELDAZO.Runner.Views
{
    public class LeagueBarView : PoolBehaviour
    {
        [SerializeField]
        private UILabel _leagueName;
        
        [SerializeField]
        private UILabel _finishPlaceLabel;

        [SerializeField]
        private UILabel _timerLabel;

        [SerializeField]
        private UITable _itemListTable;

        [SerializeField]
        private EnvelopContent _envelop;

        [SerializeField] 
        private UITable _itemParentTable;

        [SerializeField]
        private ColorSwitcher[] _colorSwicher;

        [SerializeField]
        private GameObject _securePositionToWinPrefab;

        [SerializeField]
        private GameObject _securePositionToBePromoutedPrefab;

        [SerializeField]
        private GameObject _claimYourPrizePrefab;

        [SerializeField]
        private UITable _inHeadTable;
        [SerializeField]
        private EnvelopContent _inHeadEnvelop;

        /// <summary>
        /// Set by SetData for a current league; Update uses it to start the timer coroutine lazily.
        /// </summary>
        private bool                        _showTime;
        private Coroutine                   _timerUpdateCoroutine;
        /// <summary>
        /// Kept so that Reposition and Clear can reach the pooled win-positions view. The promotion
        /// view is not kept, and Clear removes it only by emptying the head table.
        /// </summary>
        private SecurePositionToWinView     _securePositionToWin;
        private DateTime                    _endingDate;
        private ClaimYourPrizeView          _claimYourPrizeView;
        private ContestLeagueInfo           _leagueInfo;
        private int                         _timerUpdatePeriod = 1;

        /// <summary>
        /// Static, so a single listener receives claim presses from every league bar.
        /// </summary>
        public static Action<ContestLeagueInfo> ClaimPrizePressed;

        /// <summary>
        /// Only the coroutine is stopped. _showTime stays set, so Update restarts the timer when
        /// the bar is enabled again.
        /// </summary>
        private void OnDisable()
        {
            if (_timerUpdateCoroutine != null)
            {
                StopCoroutine(_timerUpdateCoroutine);
                _timerUpdateCoroutine = null;
            }
        }

        /// <summary>
        /// Resets the bar for reuse from the pool. The claim handler is removed before the view is
        /// pushed back, so a pooled button cannot call into this bar later.
        /// </summary>
        public void Clear()
        {
            _showTime = false;
            _leagueInfo = null;

            if (_claimYourPrizeView != null)
            {
                _claimYourPrizeView.ClaimPrizePressed -= OnClaimPrizePressed;
                
                PoolManagerSingleton.Push(_claimYourPrizeView.gameObject);
                _claimYourPrizeView = null;
            }

            if (_securePositionToWin)
            {
                _securePositionToWin.Clear();
                _securePositionToWin = null;
            }

            if (_timerUpdateCoroutine != null)
            {
                StopCoroutine(_timerUpdateCoroutine);
                _timerUpdateCoroutine = null;
            }

            // Always removes child 0 until the count reaches zero, so each Push must take the
            // child out of this table; otherwise the loop would not end.
            while (_itemListTable.transform.childCount > 0)
            {
                PoolManagerSingleton.Push(_itemListTable.transform.GetChild(0).gameObject);
            }

            while (_inHeadTable.transform.childCount > 0)
            {
                PoolManagerSingleton.Push(_inHeadTable.transform.GetChild(0).gameObject);
            }
        }

        public UITable GetItemListTable()
        {
            return _itemListTable;
        }

        /// <summary>
        /// leagueInfo.Color is one-based, as in the rating rows: Color 2 selects index 1. The bar
        /// does not clear itself here, so any earlier contents need Clear (or pool deactivation)
        /// first.
        /// </summary>
        public void SetData(ContestLeagueInfo leagueInfo, bool finalLeague = false, ContestLeagueInfo prevLeague = null)
        {
            _leagueInfo = leagueInfo;

            foreach (ColorSwitcher t in _colorSwicher)
            {
                t.SetColor(leagueInfo.Color - 1);
            }

            _leagueName.SetText(Localization.Get(_leagueInfo.Name));
            
            if (leagueInfo.Finished)
            {
                // A finished league gets a claim button only while its reward is unclaimed and it
                // has at least one reward lot.
                if (!leagueInfo.RewardReceived && leagueInfo.RewardLots.Count > 0)
                {
                    var claimYourPrize = PoolManagerSingleton.Pop(_claimYourPrizePrefab, Vector3.zero, _inHeadTable.transform);
                    _claimYourPrizeView = claimYourPrize.Instance.GetComponent<ClaimYourPrizeView>();
                    _claimYourPrizeView.ClaimPrizePressed += OnClaimPrizePressed;
                }

                // Ranks 1 to 5 each have their own text key, and any other rank, including 0 or 6,
                // uses the UNKNOWN key.
                switch (leagueInfo.FinishedRank)
                {
                    case 1:
                        _finishPlaceLabel.text = Localization.Get("RVL_FINISHED_1");
                        break;
                    case 2:
                        _finishPlaceLabel.text = Localization.Get("RVL_FINISHED_2");
                        break;
                    case 3:
                        _finishPlaceLabel.text = Localization.Get("RVL_FINISHED_3");
                        break;
                    case 4:
                        _finishPlaceLabel.text = Localization.Get("RVL_FINISHED_4");
                        break;
                    case 5:
                        _finishPlaceLabel.text = Localization.Get("RVL_FINISHED_5");
                        break;
                    default:
                        _finishPlaceLabel.text = Localization.Get("RVL_FINISHED_UNKNOWN");
                        break;
                }

                _timerLabel.gameObject.SetActive(false);
                _finishPlaceLabel.gameObject.SetActive(true);
            }
            else
            {
                // An unfinished, non-current league that has a previous league shows the promotion
                // notice. Otherwise, unless it is the final league, it shows the reward list and
                // win positions.
                if (!leagueInfo.Current && prevLeague != null)
                {
                    var securityForPromotion = PoolManagerSingleton.Pop(_securePositionToBePromoutedPrefab, Vector3.zero, _inHeadTable.transform);
                    securityForPromotion.Instance.GetComponent<SecurePositionToBePromoutedView>().SetData(leagueInfo, prevLeague);
                    _finishPlaceLabel.gameObject.SetActive(false);
                }
                
                else if(!finalLeague)
                {
                    var securePositionToWin = PoolManagerSingleton.Pop(_securePositionToWinPrefab, Vector3.zero, _inHeadTable.transform);
                    _securePositionToWin = securePositionToWin.Instance.GetComponent<SecurePositionToWinView>();
                    _securePositionToWin.SetData(leagueInfo);
                }

                if (leagueInfo.Current)
                {
                    // If the league has no ending date, _endingDate is left unchanged.
                    if (leagueInfo.EndingDate.HasValue)
                        _endingDate = leagueInfo.EndingDate.Value;

                    _showTime = true;
                    _timerLabel.gameObject.SetActive(true);
                    _finishPlaceLabel.gameObject.SetActive(false);
                }
                else
                {
                    _timerLabel.gameObject.SetActive(false);
                    _finishPlaceLabel.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Inner layouts are laid out before the ones that hold them: the prize table, then the
        /// head table and its envelope, then the item list and its envelope, and last the parent
        /// table. This way each container measures children that are already placed.
        /// </summary>
        public void Reposition()
        {
            if (_securePositionToWin != null)
                _securePositionToWin.Reposition();

            _inHeadTable.Reposition();
            _inHeadEnvelop.Execute();

            _itemListTable.Reposition();
            _envelop.Execute();
            _itemParentTable.Reposition();
        }

        /// <summary>
        /// Starting from Update means the coroutine begins only while the object is active and
        /// enabled, even if SetData ran earlier.
        /// </summary>
        private void Update()
        {
            if (_showTime && _timerUpdateCoroutine == null)
            {
                _timerUpdateCoroutine = StartCoroutine(TimerUpdate());
            }
        }

        /// <summary>
        /// Seconds are shown only when there are no whole days, and hours are shown whenever days
        /// are. For example, 1 day 0 h 5 min 9 s gives "1&lt;days&gt; 0&lt;hours&gt;
        /// 5&lt;minutes&gt; &lt;time left&gt;", and 0 h 0 min 9 s gives " 9&lt;seconds&gt; &lt;time
        /// left&gt;" with a leading space. A negative span shows the finalizing text.
        /// </summary>
        private void ShowTime(TimeSpan remainingTime)
        {
            string timeString = String.Empty;
            if (remainingTime.TotalSeconds < 0)
            {
                timeString = Localization.Get("RVL_FINALIZING");
            }
            else
            {
                bool showSeconds = true;
                if (remainingTime.Days > 0)
                {
                    timeString += remainingTime.Days + Localization.Get("DAYEVENT_DAYS_SHORT");
                    showSeconds = false;
                }
                if (remainingTime.Hours > 0 || remainingTime.Days > 0)
                {
                    timeString += " " + remainingTime.Hours + Localization.Get("DAYEVENT_HOURS_SHORT");
                }
                if (remainingTime.Hours > 0 || remainingTime.Days > 0 || remainingTime.Minutes > 0)
                {
                    timeString += " " + remainingTime.Minutes + Localization.Get("DAYEVENT_MINUTES_SHORT");
                }
                if (showSeconds)
                {
                    timeString += " " + remainingTime.Seconds + Localization.Get("DAYEVENT_SECONDS_SHORT");
                }

                timeString += " " + Localization.Get("RVL_LEAGUEBAR_TIME_LEFT");
            }
            
            _timerLabel.text = timeString;
        }

        /// <summary>
        /// Loops until the coroutine is stopped. Remaining time is measured against UtcNow, so
        /// _endingDate must be in UTC. The one-second pause uses wall-clock DateTime.Now rather
        /// than scaled game time, so it is not affected by the time scale.
        /// </summary>
        private IEnumerator TimerUpdate()
        {
            while (true)
            {
                ShowTime(_endingDate - DateTime.UtcNow);

                DateTime now = DateTime.Now;
                while ((DateTime.Now - now).TotalSeconds < _timerUpdatePeriod)
                {
                    yield return null;
                }
            }
        }

        protected override void OnInitialize()
        {
            Clear();
        }

        protected override void OnActivate()
        {
        }

        protected override void OnDeactivate()
        {
            Clear();
        }

        /// <summary>
        /// The button is unsubscribed and pooled before the layout is rebuilt, so Reposition runs
        /// without it. The league is then passed to the static listener; _leagueInfo is still set
        /// at that point.
        /// </summary>
        private void OnClaimPrizePressed()
        {
            _claimYourPrizeView.ClaimPrizePressed -= OnClaimPrizePressed;

            PoolManagerSingleton.Push(_claimYourPrizeView.gameObject);

            Reposition();

            _claimYourPrizeView = null;

            ClaimPrizePressed.Dispatch(_leagueInfo);
        }
    }
}
