/*
 * Builds a scrollable contest leaderboard: a header row of contest weeks, then one bar per league,
 * each bar with its own list of rating rows. Fill clears the pooled views, lays out the header and
 * league bars, and picks the current league, which holds the player's rating rows.
 * UpdateContestPlayerRates can run again later and reuses the row views it already has.
 * RepositionNextFrame starts a three-frame layout sequence in LateUpdate, which ends in
 * UpdateScroll. UpdateScroll scrolls the view to the player's row.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using WELDAZO.Unity.ObjectPool;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Model.Contests;

namespace WELDAZO.Runner.Views
{

    public class ContestLeaderboardList : MonoBehaviour {
        /// <summary>
        /// Number of rows kept on each side of the player's record when a gap in ranks lets the
        /// list jump to the player.
        /// </summary>
        private const int ContestRatesPlayerWindow = 10;

        [SerializeField] private UITable _headerTable;
        [SerializeField] private EnvelopContent _headerEnvelop;
        [SerializeField] private UITable _scrollContentTable;

        [SerializeField] private GameObject _leagueBarPrefab;
        [SerializeField] private GameObject _itemListPrefab;

        [SerializeField] private GameObject _dotsPrefab;

        [SerializeField] private UIScrollView _scrollView;
        [SerializeField] private UIPlayTween _headerTween;

        private UITable _currentLeague;
        private GameObject _currentPlayer;

        private ContestLeagueInfo _currentLeagueInfo;
        private bool _needCentered = true;
        /// <summary>
        /// Index of the last rating row view used in the current pass; -1 means none has been used
        /// yet.
        /// </summary>
        private int _ratingPlaceViewIndex = -1;

        private readonly List<LeagueBarView> _leagueBarsView = new List<LeagueBarView>();
        private readonly List<LeagueRatingPlaceView> _leagueRatingsView = new List<LeagueRatingPlaceView>();

        private LeagueBarView _currentLeagueBarView;
        /// <summary>
        /// Layout step for LateUpdate: 1, 2 and 3 run successive repositioning steps on successive
        /// frames, and 0 means idle.
        /// </summary>
        private int _reposition;
        /// <summary>
        /// Colour passed to every rating row; it comes from the league above the current one.
        /// </summary>
        private int _rewardedRankColor;

        /// <summary>
        /// Returns every pooled child of the current league table, the header and the scroll
        /// content to the pool, then forgets all per-fill state. The while loops only end because
        /// each Push takes the child out from under that transform.
        /// </summary>
        public void Clear() {
            if (_currentLeague != null) {
                while (_currentLeague.transform.childCount > 0) {
                    PoolManagerSingleton.Push(_currentLeague.transform.GetChild(0).gameObject);
                }
            }
            foreach (var item in _leagueBarsView) {
                item.Clear();
            }

            while (_headerTable.transform.childCount > 0) {
                PoolManagerSingleton.Push(_headerTable.transform.GetChild(0).gameObject);
            }
            while (_scrollContentTable.transform.childCount > 0) {
                PoolManagerSingleton.Push(_scrollContentTable.transform.GetChild(0).gameObject);
            }
            _currentLeague = null;
            _currentPlayer = null;
            _currentLeagueInfo = null;
            _currentLeagueBarView = null;
            _leagueRatingsView.Clear();
            _ratingPlaceViewIndex = -1;
            _leagueBarsView.Clear();
        }

        private void LateUpdate() {
            // Each step needs the layout from the step before it, so the steps run one per frame:
            // first the header table and its envelope, then every league bar, then the current bar
            // alone, and last the scroll update.
            if (_reposition == 1) {
                _headerTable.Reposition();
                _headerEnvelop.Execute();
                _reposition = 2;
            } else if (_reposition == 2 ) {
                foreach (var item in _leagueBarsView)
                {
                    item.Reposition();
                }
                _reposition = 3;
            } else if (_reposition == 3) {
                _currentLeagueBarView.Reposition();
                if (gameObject.activeInHierarchy) {
                    StartCoroutine(UpdateScroll());
                }
                _reposition = 0;
            }

            if (_reposition == 1 && gameObject.activeInHierarchy) {
                StartCoroutine(UpdateScroll());
            }
        }
        
        public void Fill(SortedDictionary<int, ContestLeagueInfo> leaguesInfo,
                         List<RatingPlaceRecordInfo> contestRates, IEnumerable<ContestWeekInfo> contestWeeks, string[] skinData, uint multiplier) {
            // Both views stay hidden while the children are rebuilt, and they are shown again at
            // the end of Fill.
            _scrollView.gameObject.SetActive(false);
            _headerTable.gameObject.SetActive(false);

            Clear();
            
            // The skinData entries are resource paths: [0] is the header lead cell, [1] and [2]
            // are week cells without and with a prize to claim, and [3] is the optional multiplier
            // info row.
            Pop(skinData[0], _headerTable.transform);
            foreach (var w in contestWeeks) {
                GameObject gw = Pop(skinData[w.ClaimPrizeNeed ? 2 : 1], _headerTable.transform);
                LeagueHeaderWeekView c = gw.GetComponent<LeagueHeaderWeekView>();
                c.SetData(w);
            }
            
            // The multiplier info row is shown only when there is exactly one rating record.
            if (contestRates != null && contestRates.Count == 1 && !string.IsNullOrEmpty(skinData[3])) {
                var gw = Pop(skinData[3], _scrollContentTable.transform);
                LeaguesAdditionalInfoView c = gw.GetComponent<LeaguesAdditionalInfoView>();
                c.SetInfo(multiplier.ToString());
            }

            // The keys in the SortedDictionary come out in ascending order. Key 0 is the unranked
            // league; it is skipped here and added last, below all ranked leagues.
            foreach (var league in leaguesInfo) {
                if (league.Key == 0) {
                    continue;
                }
                var o = PoolManagerSingleton.Pop(_leagueBarPrefab, Vector3.zero, _scrollContentTable.transform);

                LeagueBarView leagueBar = o.Instance.GetComponent<LeagueBarView>();
                if (league.Value.Current) {
                    _currentLeagueInfo = league.Value;
                    _currentLeague = leagueBar.GetItemListTable();
                    _currentLeagueBarView = leagueBar;

                    // The reward colour comes from the next league up. For the top league it comes
                    // from the unranked entry. With keys 0 to 3, current league 2 takes the colour
                    // of 3, and current league 3 takes the colour of 0.
                    ContestLeagueInfo nextLeagueInfo;
                    leaguesInfo.TryGetValue(league.Key + 1, out nextLeagueInfo);
                    if (nextLeagueInfo == null) {
                        leaguesInfo.TryGetValue(0, out nextLeagueInfo);
                    }
                    if (nextLeagueInfo != null) {
                        _rewardedRankColor = nextLeagueInfo.Color;
                    }
                }

                ContestLeagueInfo prevLeagueIndfo;
                leaguesInfo.TryGetValue(league.Key - 1, out prevLeagueIndfo);

                // The previous league (key - 1) is passed along. For key 1 it is the unranked
                // entry, or null when there is none.
                leagueBar.SetData(league.Value, false, prevLeagueIndfo);
                _leagueBarsView.Add(leagueBar);
            }

            ContestLeagueInfo unrankedInfo;
            if (leaguesInfo.TryGetValue(0, out unrankedInfo)) {
                var o = PoolManagerSingleton.Pop(_leagueBarPrefab, Vector3.zero, _scrollContentTable.transform);
                LeagueBarView leagueBar = o.Instance.GetComponent<LeagueBarView>();

                // The unranked bar becomes the current league only when no ranked league is marked
                // current, and it then uses its own colour.
                if (_currentLeagueInfo == null) {
                    _currentLeagueInfo = unrankedInfo;
                    _currentLeague = leagueBar.GetItemListTable();
                    _currentLeagueBarView = leagueBar;
                    _rewardedRankColor = unrankedInfo.Color;
                }

                // Last() is the highest key because key 0 sorts first. When only key 0 exists, it
                // is the unranked entry itself.
                leagueBar.SetData(unrankedInfo, true, leaguesInfo.Last().Value);
                _leagueBarsView.Add(leagueBar);
            }

            if (_currentLeague != null && contestRates != null) {
                UpdateContestPlayerRates(contestRates);
            }

            // UpdateContestPlayerRates clears this flag at its end. Setting it again here makes
            // only the scroll after a full Fill centre on the player, while later rate updates
            // leave the scroll where it is.
            _needCentered = true;

            RepositionNextFrame();
            _scrollView.gameObject.SetActive(true);
            _headerTable.gameObject.SetActive(true);
        }

        /// <summary>
        /// Fills the current league's rows from rates sorted by rank. It reuses existing row views
        /// in order, and toggle alternates row striping, with dot rows included.
        /// </summary>
        public void UpdateContestPlayerRates(List<RatingPlaceRecordInfo> contestRates) {
            if (_currentLeague == null || contestRates == null) {
                return;
            }
            bool toggle = false;
            _ratingPlaceViewIndex = -1;

            for (int i = 0, e = contestRates.Count; i < e; i++) {
                LeagueRatingPlaceView item = GetNextRatingPlaceView();
                
                // A break in consecutive ranks adds a dots row before the next record.
                if (i > 0 && contestRates[i - 1].Rank != contestRates[i].Rank - 1) {
                    toggle = !toggle;
                    item.SetDots(toggle);
                    item = GetNextRatingPlaceView();

                    int playerIndex = i;
                    for (;playerIndex < contestRates.Count; playerIndex++) {
                        if (contestRates[playerIndex].IsPlayerRecord) {
                            break;
                        }
                    }
                    
                    // The jump happens only if the player's record lies ahead and the ten records
                    // before it have consecutive ranks. Example: the ranks are 1–3 and then 30–70,
                    // with the player at rank 50 (index 23) and 44 records in all. At i = 3 the
                    // gap adds dots, i becomes 13 (rank 40) and e becomes 34. The list then shows
                    // ranks 40–60, skips 30–39 and drops everything after 60.
                    if (playerIndex < contestRates.Count &&
                        contestRates[playerIndex].IsPlayerRecord && 
                        playerIndex - ContestRatesPlayerWindow >= 0 &&
                        contestRates[playerIndex - ContestRatesPlayerWindow].Rank == contestRates[playerIndex].Rank - ContestRatesPlayerWindow) {
                        i = playerIndex - ContestRatesPlayerWindow;
                        e = playerIndex + ContestRatesPlayerWindow >= contestRates.Count ? contestRates.Count : playerIndex + ContestRatesPlayerWindow + 1;
                    }
                }

                // The rank counts as rewarded when it falls inside the current league's inclusive
                // winning range.
                var isRewardedRank = (contestRates[i].Rank >= _currentLeagueInfo.PosToWinFrom) &&
                                     (contestRates[i].Rank <= _currentLeagueInfo.PosToWinTo);

                toggle = !toggle;
                item.SetData(contestRates[i], _rewardedRankColor, isRewardedRank, toggle);
                // Only the first view holding a player record is kept as the scroll target.
                if (_currentPlayer == null && contestRates[i].IsPlayerRecord) {
                    _currentPlayer = item.gameObject;
                }
            }
            // Views left over from a longer earlier list go back to the pool. Example: with 30
            // views held and index 21 used last, views 22–29 are pushed and 8 entries are removed.
            // When there are no rates, every view is released.
            if (_ratingPlaceViewIndex < _leagueRatingsView.Count - 1) {
                for (var i = _ratingPlaceViewIndex + 1; i < _leagueRatingsView.Count; i++)
                {
                    PoolManagerSingleton.Push(_leagueRatingsView[i].gameObject);
                }
                _leagueRatingsView.RemoveRange(_ratingPlaceViewIndex + 1, _leagueRatingsView.Count - _ratingPlaceViewIndex - 1);
            }
            _needCentered = false;
        }

        /// <summary>
        /// Advances the shared index and returns the view at that index. Beyond the list it pops a
        /// new view into the current league table and schedules a relayout, because the table has
        /// grown.
        /// </summary>
        private LeagueRatingPlaceView GetNextRatingPlaceView() {
            ++_ratingPlaceViewIndex;
            LeagueRatingPlaceView leagueRatingView;
            if (_ratingPlaceViewIndex >= _leagueRatingsView.Count) {
                var o = PoolManagerSingleton.Pop(_itemListPrefab, Vector3.zero, _currentLeague.transform);
                leagueRatingView = o.Instance.GetComponent<LeagueRatingPlaceView>();
                _leagueRatingsView.Add(leagueRatingView);
                RepositionNextFrame();
            } else {
                leagueRatingView = _leagueRatingsView[_ratingPlaceViewIndex];
            }
            return leagueRatingView;
        }

        /// <summary>
        /// Loads a prefab from Resources by path and spawns it from the pool under t. It returns
        /// null when the path is empty or nothing is found there.
        /// </summary>
        private GameObject Pop(string prefab, Transform t) {
            if (string.IsNullOrEmpty(prefab)) {
                return null;
            }
            var load = Resources.Load<GameObject>(prefab);
            if (load != null) {
                return PoolManagerSingleton.Pop(load, Vector3.zero, t).Instance;
            }
            return null;
        }

        private void OnEnable()
        {
            _headerTween.PlayForward();
        }

        private IEnumerator UpdateScroll() {
            // The table's parent panel is made transparent while the layout settles, so the jump
            // to the player does not show.
            UIPanel panel = _scrollContentTable.transform.parent.GetComponent<UIPanel>();
            panel.alpha = 0f;

            while (!_scrollView.enabled || !_scrollView.gameObject.activeInHierarchy) {
                yield return null;
            }

            _scrollContentTable.Reposition();
            // One frame passes so the table reposition is applied before the scroll position is
            // reset.
            yield return null;

            _scrollView.ResetPosition();

            // The view centres only when centring was requested, the content overflows the panel
            // vertically and a player row exists, and it is then kept within the scroll bounds.
            if (_needCentered && ShouldMove(panel) && _currentPlayer) {
                CenterOn(_currentPlayer.transform);
                _scrollView.RestrictWithinBounds(true, false, true);
            }
            panel.alpha = 1f;
        }

        public void RepositionNextFrame() {
            _reposition = 1;
        }

        /** Обработка позицинирования СкроллВью */

        private void CenterOn(Transform target) {
            if ((_scrollView != null) && (_scrollView.panel != null)) {
                // The panel centre is the midpoint of two opposite world corners of the panel.
                Vector3[] corners = _scrollView.panel.worldCorners;
                Vector3 panelCenter = (corners[2] + corners[0]) * 0.5f;
                CenterOn(target, panelCenter);
            }
        }

        /// <summary>
        /// Moves the panel by the target's offset from the centre, in panel-local space, along the
        /// axes the scroll view can move. The clip offset moves by the same amount the other way,
        /// so the visible area stays on screen while the content shifts under it.
        /// </summary>
        private void CenterOn(Transform target, Vector3 panelCenter, bool immediately = false) {
            if ((target != null) && (_scrollView != null) && (_scrollView.panel != null)) {
                Transform panelTransform = _scrollView.panel.cachedTransform;
                Vector3 targetPosition = panelTransform.InverseTransformPoint(target.position);
                Vector3 panelPosition = panelTransform.InverseTransformPoint(panelCenter);
                Vector3 delta = targetPosition - panelPosition;

                if (!_scrollView.canMoveHorizontally) {
                    delta.x = 0f;
                }

                if (!_scrollView.canMoveVertically) {
                    delta.y = 0f;
                }
                delta.z = 0f;

                panelTransform.localPosition = panelTransform.localPosition - delta;

                Vector4 clip = _scrollView.panel.clipOffset;
                clip.x += delta.x;
                clip.y += delta.y;
                _scrollView.panel.clipOffset = clip;
            }
        }

        /// <summary>
        /// Reports whether the scroll content extends past the top or bottom of the clip region.
        /// Example: a clip centre y of 0 and height 400 give hy = 200, and bounds from -350 to 150
        /// return true. A clip height of 0 falls back to the screen height.
        /// </summary>
        private bool ShouldMove(UIPanel panel) {
            Vector4 clip = panel.finalClipRegion;
            Bounds b = panel.GetComponent<UIScrollView>().bounds;

            float hy = (clip.w == 0.0f) ? UnityEngine.Screen.height : (clip.w * 0.5f);

            return (b.min.y < (clip.y - hy)) || (b.max.y > (clip.y + hy));
        }
    }
}
