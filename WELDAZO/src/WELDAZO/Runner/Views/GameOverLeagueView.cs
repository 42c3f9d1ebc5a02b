/*
 * Shows the league rating after a run as a timed animation. Setup takes the league info, the
 * rating list holding the player's record, an optional best-players list, and the player's rank
 * and score from before the run. Resetup then pulls row views from a pool into best, top,
 * overtaken and bottom panels, plus a separate row for the player, all showing the ranks and score
 * from before the run. AnimateAsync plays timed steps: it counts the gained score, lifts the rows,
 * writes the real ranks back while springs slide the player's row past the rows it overtook, flies
 * the points into that row, and finally unlocks scrolling and buttons. While scrolling is locked,
 * LateUpdate holds the player's row at a vertical rate of the scroll panel, and the animation
 * interpolates that rate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using WELDAZO.Generic.Extensions;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Model.Contests;
using WELDAZO.Runner.UI;
using WELDAZO.Runner.UI.Extensions;
using WELDAZO.Runner.UI.NGUI;
using WELDAZO.Runner.Utility;
using WELDAZO.Unity.ObjectPool;
using UnityEngine;

namespace WELDAZO.Runner.Views
{
	public class GameOverLeagueView : FocusableUiView
	{
		#region Fields

		/// <summary>
		/// Raised from Show through the Dispatch extension, after the common visuals are reset.
		/// </summary>
		public event Action StartShow;

		/// <summary>
		/// On every Show, RunTweeners restarts each entry from its start value after that entry's
		/// own delay.
		/// </summary>
		[SerializeField]
		private Tweener[] _tweenersOnShow;
		/// <summary>
		/// Shows the gained points: counted up from zero early in the animation, then back down to
		/// zero while the points fly into the player's row.
		/// </summary>
		[SerializeField]
		private UILabel _deltaScoreLabel;
		/// <summary>
		/// Plays while the gained score counts up; EncountDeltaScore then waits for it to finish
		/// and resets it to its start.
		/// </summary>
		[SerializeField]
		private UIPlayTween _deltaScoreGrowFx;
		[SerializeField]
		private UILabel _leagueName;
		[SerializeField]
		private UILabel _finishPlaceLabel;
		[SerializeField]
		private UILabel _timerLabel;
		/// <summary>
		/// Pooled prefab for every row, including the dots row.
		/// </summary>
		[SerializeField]
		private GameObject _recordPrefab;
		/// <summary>
		/// Children are sorted by panel depth, highest first, so a change of panel depths changes
		/// their vertical order on the next Reposition.
		/// </summary>
		[SerializeField]
		private UITable _scrollTable;
		/// <summary>
		/// Deactivated while ScrollLocked is set, which stops drag input on the rating.
		/// </summary>
		[SerializeField]
		private UIDragScrollView _dragScrollView;
		[SerializeField]
		private Texture2D _defaultAvatar;
		[SerializeField]
		private UIPanel _bestPanel;
		[SerializeField]
		private UIPanel _topPanel;
		/// <summary>
		/// Holds the rows the player passes, or the rows that pass the player; its SpringPosition
		/// is used for the swap animation.
		/// </summary>
		[SerializeField]
		private UIPanel _overtakenPanel;
		/// <summary>
		/// Holds only the player's own row, and only when the rank changed; its SpringPosition
		/// moves that row.
		/// </summary>
		[SerializeField]
		private UIPanel _outrunningPanel;
		[SerializeField]
		private UIPanel _bottomPanel;
		[SerializeField]
		private TweenScale _pullTween;
		[SerializeField]
		private TweenAlpha _tapToContinueTween;
		/// <summary>
		/// Handed to the flow effect in Start.
		/// </summary>
		[SerializeField]
		private TweenScale _sourceIconPulse;

		/// <summary>
		/// Задержка перед подсчётом набранных очков.
		/// </summary>
		[SerializeField]
		private float _delayAfterShow = 0.7f;

		/// <summary>
		/// Задержка после подсчёта набранных очков.
		/// </summary>
		[SerializeField]
		private float _delayAfterEncountDeltaScore = 0.5f;

		/// <summary>
		/// Время, затрачиваемое на подсчёт набранных очков.
		/// </summary>
		[SerializeField]
		private float _encountDeltaScoreTime = 0.5f;

		/// <summary>
		/// Задержка перед сдвигом блоков рейтинга вниз.
		/// </summary>
		[SerializeField]
		private float _pullUpDelay = 0.5f;

		/// <summary>
		/// Задержка перед выплывом рейтинга игрока.
		/// </summary>
		[SerializeField]
		private float _outrunDelay = 1f;

		/// <summary>
		/// Задержка перед обратным сдвигом блоков рейтинга.
		/// </summary>
		[SerializeField]
		private float _pullDownDelay = 2.5f;

		/// <summary>
		/// Задержка перед полётом очков.
		/// </summary>
		[SerializeField]
		private float _flowDelay = 2f;

		/// <summary>
		/// Задержка перед появлением надписи tap to continue.
		/// </summary>
		[SerializeField]
		private float _tapToContinueDelay = 3f;

		/// <summary>
		/// Время выплыва рейтинга.
		/// </summary>
		[SerializeField]
		private float _outRunTime = 1.4f;

		/// <summary>
		/// Время попадания в фокус.
		/// </summary>
		[SerializeField]
		private float _focusLerpTime = 1f;

		[SerializeField]
		private float _curveRange = 3f;

		/// <summary>
		/// Height of one row in panel units, used to fit the view to whole rows and to offset the
		/// centering.
		/// </summary>
		[SerializeField]
		private float _itemHeight = 84f;

		/// <summary>
		/// Extra height allowed when counting how many whole rows fit, so a view a few units short
		/// of one more row still counts that row.
		/// </summary>
		[SerializeField]
		private float _adjustScrollViewHeightTolerance = 5f;

		/// <summary>
		/// All ColorSwitcher children, inactive ones included; Resetup gives each one the league
		/// color.
		/// </summary>
		private ColorSwitcher[] _colorSwicher;
		/// <summary>
		/// Set when the league is current; Update then starts the countdown coroutine.
		/// </summary>
		private bool _showTime;
		private Coroutine _timerUpdateCoroutine;
		private DateTime _endingDate;
		/// <summary>
		/// Written by AsTwoComponentString on each tick and used as the wait before the next tick.
		/// </summary>
		private float _timerUpdateDelay;
		private string _leftSufix;
		/// <summary>
		/// Depth of the scroll panel, read in Start; the group panels are stacked above it.
		/// </summary>
		private int _scrollViewDepth;
		private UIScrollView _scrollView;
		private SpringPosition _overtakenSpring;
		private SpringPosition _outrunningSpring;
		private ContestLeagueInfo _leagueInfo;
		/// <summary>
		/// Maps every record passed to Setup to its row view; an entry stays null until a row is
		/// created, and FinishTranslate skips null entries.
		/// </summary>
		private Dictionary<RatingPlaceRecordInfo, LeagueRatingPlaceView> _ratings;
		private Dictionary<RatingPlaceRecordInfo, LeagueRatingPlaceView> _bestRatings;
		/// <summary>
		/// Each of these sets holds the views popped for one panel; the next Resetup returns them
		/// to the pool.
		/// </summary>
		private readonly HashSet<LeagueRatingPlaceView> _bestRatingRecords = new HashSet<LeagueRatingPlaceView>();
		private readonly HashSet<LeagueRatingPlaceView> _topRecords = new HashSet<LeagueRatingPlaceView>();
		private readonly HashSet<LeagueRatingPlaceView> _overtakenRecords = new HashSet<LeagueRatingPlaceView>();
		private readonly HashSet<LeagueRatingPlaceView> _bottomRecords = new HashSet<LeagueRatingPlaceView>();
		private int _startRank;
		private int _startScore;
		/// <summary>
		/// Index of the player's record in the list given to Setup; the window of shown rows is
		/// centered on it.
		/// </summary>
		private int _lastIndex;
		private bool _finalLeague;
		/// <summary>
		/// Extra row added after the best records.
		/// </summary>
		private LeagueRatingPlaceView _dotsView;
		/// <summary>
		/// The player's row: a separate row in the outrunning panel when the rank changed,
		/// otherwise the player's row inside the top panel.
		/// </summary>
		private LeagueRatingPlaceView _ourRecord;
		/// <summary>
		/// Real ranks taken in Setup, before Resetup renumbers the same record objects for the
		/// display before the run.
		/// </summary>
		private Dictionary<RatingPlaceRecordInfo, long> _finalRanks;
		/// <summary>
		/// Rows kept on each side of the player, so at most 2 * 10 + 1 = 21 rows of the main rating
		/// are shown.
		/// </summary>
		private const int ContestRatesPlayerWindow = 10;
		private ContestFlowFXView _flowFx;
		/// <summary>
		/// Start rank minus final rank, positive when the player moved up: going from 8 to 5 gives
		/// 3.
		/// </summary>
		private int _deltaPosition;
		private int _deltaScore;
		[SerializeField]
		private Vector2 _scrollBounds;
		[SerializeField]
		private float _centerVerticalRate;
		private int _finalRank;
		private int _finalScore;
		/// <summary>
		/// Passed to every row view; by the Setup doc, 0 means there is no rewarded color.
		/// </summary>
		private int _rewardedRankColor;
		private bool _scrollLocked;
		/// <summary>
		/// Number of whole rows that fit the scroll view, set by AdjustScrollViewHeight.
		/// </summary>
		private int _visibleItemsCount;
		private UIPanel _scrollPanelCache;

		#endregion

		#region Properties

		// Залочена ли прокрутка рейтинга.
		private bool ScrollLocked
		{
			get
			{
				return _scrollLocked;
			}

			set
			{
				_scrollLocked = value;
				// Hiding the drag area stops user drags while the animation drives the scroll
				// position.
				_dragScrollView.gameObject.SetActive(!_scrollLocked);
			}
		}

		public Texture2D DefaultAvatar
		{
			get
			{
				return _defaultAvatar;
			}
		}

		protected override IEnumerable<UIWidgetContainer> Buttons
		{
			get
			{
				// Inactive children are included, so buttons hidden at this moment are still
				// covered.
				return GetComponentsInChildren<UIWidgetContainer>(true);
			}
		}

		public override bool IsFullScreen
		{
			get
			{
				return true;
			}
		}

		protected override bool HasStandartCameraDisablerBehavior
		{
			// Вызывает проблемы с анимацией UIScrollView пропуск входных событий.
			get
			{
				return true;
			}
		}

		#endregion

		#region Methods

		// Сбросить общее оформление.
		private void ResetCommonVisual()
		{
			// Buttons stay off until AnimateAsync finishes, the tap hint goes back to the start of
			// its tween, and the focus rate returns to the panel bottom.
			IsButtonsEnabled = false;
			_tapToContinueTween.Sample(0f, true);
			_centerVerticalRate = 0f;
		}

		/// <summary>
		/// Empty override, so turning the buttons on or off runs no extra actions in this view.
		/// </summary>
		protected override void EnableButtonsActions(bool enable)
		{
		}

		public override void Show()
		{
			base.Show();
			ResetCommonVisual();
			StartShow.Dispatch();
			StopCoroutine("RunTweeners");
			RunTweeners(_tweenersOnShow);
		}

		// Проиграть анимации твинов.
		private static void RunTweeners(Tweener[] tweeners)
		{
			// Each tween is set to its start, stopped, then PlayForward is invoked by name after
			// the entry's delay in seconds, so the entries start in a staggered order.
			foreach (var tweener in tweeners)
			{
				tweener.Tween.SetCurrentValueToStart();
				tweener.Tween.Stop(false);
				tweener.Tween.Invoke("PlayForward", tweener.delay);
			}
		}

		protected override void Awake()
		{
			// Suffix added after the remaining time in the timer label.
			_leftSufix = Localization.Get("LEFT_SHORT");
			// Sorts table children by the depth of their UIPanel, highest first: for depths 5 and
			// 7 the comparer returns 7 - 5 = 2, which puts the depth-7 panel first. A child
			// without a panel sorts ahead of the other child.
			_scrollTable.onCustomSort = (a, b) =>
			                            {
				                            var panelA = a.GetComponent<UIPanel>();
				                            if (!panelA)
				                            {
					                            return int.MinValue;
				                            }
				                            var panelB = b.GetComponent<UIPanel>();
				                            if (!panelB)
				                            {
					                            return int.MaxValue;
				                            }
				                            return panelB.depth - panelA.depth;
			                            };
			_colorSwicher = GetComponentsInChildren<ColorSwitcher>(true);
			_scrollView = GetComponentInChildren<UIScrollView>();
			// Both springs are cached once; StartTranslate and FinishTranslate need them on these
			// two panels.
			_overtakenSpring = _overtakenPanel.GetComponent<SpringPosition>();
			_outrunningSpring = _outrunningPanel.GetComponent<SpringPosition>();
			base.Awake();
		}

		protected override void OnHideFinished()
		{
			base.OnHideFinished();
			if (_timerUpdateCoroutine != null)
			{
				StopCoroutine(_timerUpdateCoroutine);
				_timerUpdateCoroutine = null;
			}
		}

		protected override void Start()
		{
			// Base depth for the group panels in each Resetup; Start also wires the flow effect,
			// which Resetup later gives the player's icon.
			_scrollViewDepth = _scrollView.panel.depth;
			_flowFx = GetComponentInChildren<ContestFlowFXView>();
			_flowFx.sourceIconPulse = _sourceIconPulse;
			base.Start();
		}

		/// <summary>
		/// Настроить.
		/// </summary>
		/// <param name="leagueInfo">Информация о лиге.</param>
		/// <param name="ratings">Список рейтинга с нашим игроком в нём и, если невозможно дать точную информацию, помеченный неполный рейтинг.</param>
		/// <param name="startRank">Начальное место.</param>
		/// <param name="startScore">Начальный счёт.</param>
		/// <param name="rewardedColor">Цвет лиги, открытой за текущий заезд. 0 == нет такого цвета.</param>
		/// <param name="finalLeague">Последняя лига ли.</param>
		public void Setup(ContestLeagueInfo leagueInfo, List<RatingPlaceRecordInfo> ratings, List<RatingPlaceRecordInfo> bestRatings, int startRank, int startScore, int rewardedColor, bool finalLeague = false)
		{
			if (leagueInfo == null)
			{
				throw new ArgumentNullException("leagueInfo");
			}
			RatingPlaceRecordInfo ourInfo = null;
			_lastIndex = -1;
			// Only the first record flagged as the player's is used; its index becomes _lastIndex,
			// and a list with no such record is rejected below.
			for (var i = 0; i < ratings.Count; i++)
			{
				if (ratings[i].IsPlayerRecord)
				{
					_lastIndex = i;
					ourInfo = ratings[i];
					break;
				}
			}
			if (ourInfo == null)
			{
				throw new ArgumentException("ratings не содержит нашего игрока");
			}

			_leagueInfo = leagueInfo;
			// Every record starts with no view; duplicate records make ToDictionary throw.
			_ratings = ratings.ToDictionary(r => r, r => (LeagueRatingPlaceView)null);
			if (bestRatings != null)
			{
				_bestRatings = bestRatings.ToDictionary(r => r, r => (LeagueRatingPlaceView)null);
			}
			else
			{
				_bestRatings = null;
			}
			// Copies the real ranks before Resetup overwrites them on the same objects.
			_finalRanks = ratings.ToDictionary(r => r, r => r.Rank);
			_startScore = startScore;
			_startRank = startRank;
			_finalLeague = finalLeague;
			_rewardedRankColor = rewardedColor;
			// Resetup rebuilds the rows and also starts the animation.
			Resetup();
		}

		private void Update()
		{
			// The countdown coroutine starts once and starts again only after OnHideFinished
			// clears its handle.
			if (_showTime && _timerUpdateCoroutine == null)
			{
				_timerUpdateCoroutine = StartCoroutine(TimerUpdate());
			}
		}

		private void LateUpdate()
		{
			// While the animation owns the scroll, content that fits without scrolling is reset to
			// its origin. Otherwise the player's row is placed at _centerVerticalRate every frame,
			// after the other updates.
			if (ScrollLocked)
			{
				if (!_scrollView.shouldMoveVertically)
				{
					_scrollView.ResetPosition();
				}
				else
				{
					CenterAndRestrictScroll(_centerVerticalRate);
				}
			}
		}

		private void ShowTime(TimeSpan remainingTime)
		{
			// AsTwoComponentString also returns, through its out parameter, the delay until the
			// text next changes; TimerUpdate waits for that delay.
			string formatted = remainingTime.AsTwoComponentString(out _timerUpdateDelay, "0", "0");
			if (_timerLabel)
			{
				_timerLabel.SetText(formatted + " " + _leftSufix);
			}
		}

		private IEnumerator TimerUpdate()
		{
			// Runs while the component is enabled and recomputes the remaining time from UTC on
			// each tick.
			while (enabled)
			{
				ShowTime(_endingDate - DateTime.UtcNow);
				yield return new WaitForSeconds(_timerUpdateDelay);
			}
		}

		/// <summary>
		/// Can also be run as "Reset" from the component's context menu in the editor.
		/// </summary>
		[ContextMenu("Reset")]
		private void Resetup()
		{
			// Locks scrolling so LateUpdate drives the position, and fits the view height to whole
			// rows before the rows are built.
			ScrollLocked = true;
			AdjustScrollViewHeight();
			ResetCommonVisual();
			// Генерация рейтинга

			// Создание ячеек
			Func<GameObject, Transform, RatingPlaceRecordInfo, LeagueRatingPlaceView> popRatingView = (prefab, parent, info) =>
				                                                                          {
					                                                                          // Pops a pooled row, fills it and records it in
					                                                                          // _ratings. With PosToWinFrom 1 and PosToWinTo 3,
					                                                                          // rank 3 gives winning true and the even flag false.
					                                                                          LeagueRatingPlaceView view = prefab.Pop(Vector3.zero, parent, true).Instance.GetComponent<LeagueRatingPlaceView>();
					                                                                          bool winning = info.Rank >= _leagueInfo.PosToWinFrom && info.Rank <= _leagueInfo.PosToWinTo;
					                                                                          view.SetData(info, _rewardedRankColor, winning, info.Rank % 2 == 0);
					                                                                          var widget = view.GetComponent<UIWidget>();
					                                                                          widget.SetDirty();
					                                                                          _ratings[info] = view;
					                                                                          return view;
				                                                                          };
			// Creates rows in list order, adds them to the given set, then repositions the
			// parent's table if it has one.
			Action<GameObject, Transform, List<RatingPlaceRecordInfo>, HashSet<LeagueRatingPlaceView>> layoutViews = (prefab, parent, infos, save) =>
			                                                                                                       {
				                                                                                                       foreach (var info in infos)
				                                                                                                       {
					                                                                                                       save.Add(popRatingView(prefab, parent, info));
				                                                                                                       }
				                                                                                                       var table = parent.GetComponent<UITable>();
				                                                                                                       if (table)
				                                                                                                       {
					                                                                                                       table.Reposition();
				                                                                                                       }
			                                                                                                       };
			// Clears the prize rank on each row, returns the row to the pool and empties the set.
			Action<HashSet<LeagueRatingPlaceView>> freeViews = @set =>
				                                                 {
					                                                 foreach (var leagueRatingPlaceView in @set)
					                                                 {
						                                                 leagueRatingPlaceView.ResetPrizeRank();
						                                                 leagueRatingPlaceView.gameObject.Push(true);
					                                                 }
					                                                 @set.Clear();
				                                                 };
			{
				freeViews(_bestRatingRecords);
				if (_dotsView != null)
				{
					_dotsView.gameObject.Push(true);
					_dotsView = null;
				}
				freeViews(_topRecords);
				freeViews(_overtakenRecords);
				freeViews(_bottomRecords);
				// Uses the previous run's _deltaPosition: with no rank change the player's row was
				// in _topRecords and has already been pushed, so only a separate row is pushed
				// here.
				if (_ourRecord && _deltaPosition != 0)
				{
					_ourRecord.gameObject.Push(true);
				}
			}
			_ourRecord = null;
			// Теперь разберёмся, в какие панели разногрупповые данные поскладывать
			List<RatingPlaceRecordInfo> allData = _ratings.Keys.OrderBy(r => r.Rank).ToList();
			List<RatingPlaceRecordInfo> bestData = null;
			if (_bestRatings != null)
			{
				bestData = _bestRatings.Keys.OrderBy(r => r.Rank).ToList();
			}
			// Setup guarantees a player record, so ourInfo is not null here.
			RatingPlaceRecordInfo ourInfo = allData.FirstOrDefault(r => r.IsPlayerRecord);
			_finalRank = (int)ourInfo.Rank;
			_finalScore = (int)ourInfo.Value;
			// Start rank 8 and final rank 5 give 3; a start score of 100 and a value of 250 give a
			// delta score of 150.
			_deltaPosition = _startRank - _finalRank;
			_deltaScore = (int)ourInfo.Value - _startScore;
			// If the player is at index 25, our is 15: the first 15 records are removed, the
			// player sits at index 10, and at most 21 records are kept.
			int our = _lastIndex - ContestRatesPlayerWindow;
			if (our < 0)
			{
				our = 0;
			}
			int limit = ContestRatesPlayerWindow * 2 + 1;
			allData.RemoveRange(0, our);
			int currentOur = _lastIndex - our;
			if (limit < allData.Count)
			{
				allData.RemoveRange(limit, allData.Count - limit);
			}
			// With no rank change every row in the window, the player's included, goes to the top
			// panel, and the other lists stay empty.
			List<RatingPlaceRecordInfo> top = allData;
			var overtaken = new List<RatingPlaceRecordInfo>(0);
			var bottom = overtaken;
			if (_deltaPosition > 0)
			{
				// Moving up from 8 to 5: top holds ranks below 5, overtaken holds ranks 6 to 8,
				// bottom holds ranks above 8, and the player's rank 5 is in none of them.
				top = allData.Where(r => r.Rank < ourInfo.Rank).ToList();
				overtaken = allData.Where(r => r.Rank > _finalRank && r.Rank <= _startRank).ToList();
				bottom = allData.Where(r => r.Rank > _startRank).ToList();
			}
			else if (_deltaPosition < 0)
			{
				// Moving down from 5 to 8: top holds ranks below 5, overtaken holds ranks 5 to 7,
				// bottom holds ranks above 8, and rank 8 is the player.
				top = allData.Where(r => r.Rank < _startRank).ToList();
				overtaken = allData.Where(r => r.Rank >= _startRank && r.Rank < _finalRank).ToList();
				bottom = allData.Where(r => r.Rank > _finalRank).ToList();
			}
			// While the overtaking plays, the rows must show the ranks from before the run: the
			// player goes back to its slot and the window is renumbered from its first rank. FinishTranslate
			// later restores the real ranks from _finalRanks.
			if (_deltaPosition != 0)
			{
				long firstRank = allData[0].Rank;
				allData.Remove(ourInfo);
				// With a first rank of 16 and the player at index 10, the rows read 16, 17, and so
				// on, and the player's row reads 26.
				allData.Insert(currentOur, ourInfo);
				ourInfo.Rank = _startRank;
				// Перенумеруем
				for (int i = 0; i < allData.Count;)
				{
					// The renumbering starts at the rank of the first row of the window, so the
					// ranks shown before the overtaking match the real places.
					allData[i].Rank = firstRank + i++;
				}
			}
			// Rows are built with the score from before the run; the real rank and score are
			// written back once the rows exist.
			ourInfo.Value = _startScore;
			// Назначим отображение там, где можно
			_bottomPanel.depth = _scrollViewDepth + 1;
			_outrunningPanel.depth = _bottomPanel.depth + (_deltaPosition >= 0 ? 1 : 2);
			_overtakenPanel.depth = _bottomPanel.depth + (_deltaPosition >= 0 ? 2 : 1);
			_topPanel.depth = Mathf.Max(_overtakenPanel.depth, _outrunningPanel.depth) + 1;
			_bestPanel.depth = _topPanel.depth + 1;
			// Установка основного цвета лиги
			foreach (var colorSwitcher in _colorSwicher)
			{
				// Each switcher receives the league color shifted down by one.
				colorSwitcher.SetColor(_leagueInfo.Color - 1);
			}
			_leagueName.SetText(Localization.Get(_leagueInfo.Name));
			if (_leagueInfo.Finished)
			{
				// Finished leagues show their own text for places 1 to 5, a generic text for any
				// other place, and hide the timer.
				switch (_leagueInfo.FinishedRank)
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
				if (_finalLeague && !_leagueInfo.Current)
				{
					_finishPlaceLabel.gameObject.SetActive(false);
				}
				// Only the current league shows the countdown; with no ending date, _endingDate
				// keeps its earlier value.
				if (_leagueInfo.Current)
				{
					if (_leagueInfo.EndingDate.HasValue)
					{
						_endingDate = _leagueInfo.EndingDate.Value;
					}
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
			if (bestData != null)
			{
				// Best records go into their own panel followed by a dots row, and that panel's
				// table is repositioned once more to include the dots row.
				layoutViews(_recordPrefab, _bestPanel.transform, bestData, _bestRatingRecords);
				_dotsView = _recordPrefab.Pop(Vector3.zero, _bestPanel.transform, true).Instance.GetComponent<LeagueRatingPlaceView>();
				_dotsView.SetDots(bestData.Count % 2 != 0);
				_dotsView.GetComponent<UIWidget>().SetDirty();
				UITable table = _bestPanel.transform.GetComponent<UITable>();
				if (table)
				{
					table.Reposition();
				}
			}
			layoutViews(_recordPrefab, _topPanel.transform, top, _topRecords);
			layoutViews(_recordPrefab, _overtakenPanel.transform, overtaken, _overtakenRecords);
			layoutViews(_recordPrefab, _bottomPanel.transform, bottom, _bottomRecords);
			// A changed rank gets a separate row in the outrunning panel, which the springs move;
			// otherwise the row made for the top panel is reused.
			if (_deltaPosition != 0)
			{
				_ourRecord = popRatingView(_recordPrefab, _outrunningPanel.transform, ourInfo);
			}
			else
			{
				_ourRecord = _ratings[ourInfo];
			}
			// The flow effect pulses the player's row icon as the points arrive.
			_flowFx.destinyIconPulse = _ourRecord.DestinyIconPulse;
			_ourRecord.Points = _startScore;
			// The real values go back on the record after its row was built with the earlier ones;
			// FinishTranslate restores every row's rank from _finalRanks.
			ourInfo.Rank = _finalRank;
			ourInfo.Value = _finalScore;
			_scrollTable.Reposition();
			StartCoroutine(AnimateAsync());
		}

		/// <summary>
		/// Запускает анимацию подъёма выше/возврата ниже.
		/// </summary>
		/// <param name="up"><c>true</c> - подъём; <c>false</c> - возврат.</param>
		private void Pull(bool up)
		{
			if (!_pullTween)
			{
				return;
			}
			_pullTween.Sample(!up ? 0 : 1, true);
			_pullTween.Play(up);
			// Затемнения
			var sets = new[]
			           {
				           _bestRatingRecords,
				           _topRecords,
				           _overtakenRecords,
				           _bottomRecords
			           };
			// All rows in the four sets and the player's row fade together, in the direction given
			// by up.
			foreach (var set in sets)
			{
				foreach (var record in set)
				{
					record.FadeForTranslate(up);
				}
			}
			_ourRecord.FadeForTranslate(up);
		}

		/// <summary>
		/// Запустить перемещение.
		/// </summary>
		private void StartTranslate()
		{
			// Panel positions are saved before the depth swap.
			Vector3 overtakenPos = _overtakenSpring.transform.localPosition;
			Vector3 outrunningPos = _outrunningSpring.transform.localPosition;
			// Назначим отображение там, где можно.
			_bottomPanel.depth = _scrollViewDepth + 1;
			// Сначала двигается занявший с обгоняющим игроком, скрываясь под отставшим, потом приближаясь к нему сзади, поэтому первый должен скрываться ПОД вторым
			_outrunningPanel.depth = _bottomPanel.depth + (_deltaPosition >= 0 ? 2 : 1);
			_overtakenPanel.depth = _bottomPanel.depth + (_deltaPosition >= 0 ? 1 : 2);
			_topPanel.depth = Mathf.Max(_overtakenPanel.depth, _outrunningPanel.depth) + 1;

			// The new depths reorder the panels through the custom sort, and Reposition moves them
			// at once. The new positions become the spring targets and the old positions are put
			// back, so the springs enabled in FinishTranslate glide from the old places to the new
			// ones.
			_scrollTable.Reposition();
			_overtakenSpring.target = _overtakenSpring.transform.localPosition;
			_outrunningSpring.target = _outrunningSpring.transform.localPosition;
			_overtakenSpring.transform.localPosition = overtakenPos;
			_outrunningSpring.transform.localPosition = outrunningPos;
			_centerVerticalRate = 0f;
		}

		/// <summary>
		/// Завершить перемещение.
		/// </summary>
		private void FinishTranslate()
		{
			// Применим окончательные значения ранковых индексов
			foreach (var pair in _finalRanks.OrderBy(p => p.Value))
			{
				RatingPlaceRecordInfo playerInfo = pair.Key;
				long finalRank = pair.Value;
				LeagueRatingPlaceView view = _ratings[playerInfo];
				// Records outside the shown window never got a row and keep their ranks. The
				// others get back their real rank, win flag and parity: the row that read 26 shows
				// its real place again.
				if (view == null)
				{
					continue;
				}
				playerInfo.Rank = finalRank;
				bool winning = playerInfo.Rank >= _leagueInfo.PosToWinFrom && playerInfo.Rank <= _leagueInfo.PosToWinTo;
				view.SetData(playerInfo, _rewardedRankColor, winning, playerInfo.Rank % 2 == 0);
			}
			// Enabling the springs starts the slide toward the targets set in StartTranslate.
			_overtakenSpring.enabled = _outrunningSpring.enabled = true;
		}

		private IEnumerator AnimateAsync()
		{
			ResetCommonVisual();
			// Установка начальной позиции и глубины
			if (_deltaPosition != 0)
			{
				// Depths are swapped and spring targets set before any wait.
				StartTranslate();
			}
			float start = Time.realtimeSinceStartup;
			// One flag per timed step, in order: pull up, overtake, pull down, point flow, tap
			// hint. Each step fires once.
			var runs = new bool[5];
			int count = _ratings.Count();
			// Gives a focus rate by rank: ranks 0 and 1 use _scrollBounds.x, ranks above count - 2
			// use _scrollBounds.y, and all others use 0.5. With 21 records, rank 1 gives x, rank
			// 20 gives y and rank 10 gives 0.5.
			Func<uint, float> curve = x => x < 2 ? _scrollBounds.x : x > count - 2 ? _scrollBounds.y : 0.5f;
			float from = curve.Invoke((uint)_startRank);
			float through = curve.Invoke((uint)(_finalRank - 1));
			_centerVerticalRate = from;
			// These two waits use WaitForSeconds, while the step delays below are compared with
			// real time measured from start, which was taken before these waits.
			yield return new WaitForSeconds(_delayAfterShow);
			// Анимация подсчёта заработанных очков
			StartCoroutine(EncountDeltaScore(0, _deltaScore, _encountDeltaScoreTime, _deltaScoreGrowFx));
			yield return new WaitForSeconds(_delayAfterEncountDeltaScore);
			while (true)
			{
				yield return null;
				float elapsed = Time.realtimeSinceStartup - start;
				// Подъём
				if (!runs[0] && elapsed >= _pullUpDelay)
				{
					if (_deltaPosition != 0)
					{
						Pull(true);
					}
					runs[0] = true;
				}
				// Обгон
				if (!runs[1] && elapsed >= _outrunDelay)
				{
					if (_deltaPosition != 0)
					{
						FinishTranslate();
					}
					// Moves the focus rate from its start value to its end value over
					// _focusLerpTime; LateUpdate applies the rate.
					StartCoroutine(EncountValue(from, through, _focusLerpTime, value => _centerVerticalRate = value));
					runs[1] = true;
				}
				// Возврат сдвинутых обратно
				if (!runs[2] && elapsed >= _pullDownDelay)
				{
					if (_deltaPosition != 0)
					{
						Pull(false);
					}
					runs[2] = true;
				}
				// Перелёт жетонов
				if (!runs[3] && elapsed >= _flowDelay)
				{
					_flowFx.FlowDestiny = _ourRecord.PointsIcon;
					// Flies the delta score from the label toward the player's row icon over
					// _outRunTime, starting from the score before the run.
					_flowFx.Play(_outRunTime, (uint)_startScore, (uint)_deltaScore, _deltaScoreLabel);
					_ourRecord.PlayScoreGrowing(_outRunTime);
					// Счёт округляется при записи в Label, так что можно не задумываться о плавающих долях жетонов
					// Про пропадание прошлого значения
					StartCoroutine(EncountDeltaScore(_deltaScore, 0, _outRunTime, null));
					// The total in the player's row counts from the start score to the final score
					// over the same time as the flight.
					StartCoroutine(EncountTotalScore(_startScore, _finalScore, _outRunTime));
					runs[3] = true;
				}
				// Появление надписи про клик
				if (!runs[4] && elapsed >= _tapToContinueDelay)
				{
					// Полноценно включить интерфейс
					_tapToContinueTween.Play(true);
					// Unlocking also re-enables the drag area, so the user can scroll.
					ScrollLocked = false;
					runs[4] = true;
				}
				// The loop ends only after every step has fired, that is after the longest delay:
				// 3 s with the defaults.
				if (runs.Any(t => !t))
				{
					continue;
				}
				break;
			}
			yield return new WaitForSeconds(0.2f);
			// Buttons come on 0.2 s after the last step.
			IsButtonsEnabled = true;
		}

		private IEnumerator EncountDeltaScore(int from, int to, float time, UIPlayTween tween)
		{
			// Passes withSign false, so the label shows only the absolute value.
			IEnumerator enumerator = EncountData(from, to, time, _deltaScoreLabel, false);
			if (tween != null)
			{
				// The optional tween plays while counting; after counting, the coroutine waits for
				// the tween to end, then stops it and resets it to its start.
				tween.PlayForward();
			}
			while (enumerator.MoveNext())
			{
				yield return enumerator.Current;
			}
			if (tween != null)
			{
				// Ждём конца анимации
				while (tween.IsPlaying())
				{
					yield return null;
				}
				tween.Stop(false);
				tween.SetCurrentValueToStart();
			}
		}

		private IEnumerator EncountTotalScore(int from, int to, float time)
		{
			// Counts on the player's row label, which Resetup sets before it starts the animation.
			IEnumerator enumerator = EncountData(from, to, time, _ourRecord.PointsLabel, false);
			while (enumerator.MoveNext())
			{
				yield return enumerator.Current;
			}
		}

		private IEnumerator EncountData(int from, int to, float time, UILabel dataLabel, bool withSign)
		{
			// A do-while over scaled time, so at least one value is written. From 0 to 150 over
			// 0.5 s, the label shows 75 after 0.25 s; the loop ends the frame after the elapsed
			// time passes time, and the last text is 150.
			float start = 0f;
			do
			{
				start += Time.deltaTime;
				int power = Mathf.RoundToInt(Mathf.Lerp(from, to, Mathf.Min(start / time, 1f)));
				// With withSign true, a positive value gets "+", a negative one "-" and zero no
				// sign, followed by the absolute value; with false, -30 reads "30".
				string text = string.Format("{0}{1}", !withSign ? string.Empty : power == 0 ? string.Empty : power > 0 ? "+" : "-", Mathf.Abs(power));
				dataLabel.text = text;
				yield return null;
			}
			while (start <= time);
		}

		private IEnumerator EncountValue(float from, float to, float time, Action<float> saveAction)
		{
			// Same timing as EncountData, but each frame hands the float to saveAction; the last
			// value equals to.
			float elapsed = 0f, value = 0f;
			do
			{
				elapsed += Time.deltaTime;
				value = Mathf.Lerp(from, to, Mathf.Min(elapsed / time, 1f));
				saveAction(value);
				yield return null;
			}
			while (elapsed <= time);
		}

		private void AdjustScrollViewHeight()
		{
			// Настройка видимой области рейтинга
			float panelHeight = _scrollView.panel.GetViewSize().y;
			// A 500-high view with tolerance 5 and 84-high rows: floor(505 / 84) = 6 rows, 504
			// used, moveAmount -4, which is added to the bottom anchor.
			_visibleItemsCount = Mathf.Max(Mathf.FloorToInt((panelHeight + _adjustScrollViewHeightTolerance) / _itemHeight), 0);
			float heightForUse = _visibleItemsCount * _itemHeight;
			float moveAmount = panelHeight - heightForUse;
			var scrollViewRect = _scrollView.GetComponent<UIRect>();
			scrollViewRect.bottomAnchor.absolute += Mathf.RoundToInt(moveAmount);
			if (_scrollView.centerOnChild != null)
			{
				// With an even row count no row sits in the middle, so centering aims between two
				// rows.
				_scrollView.centerOnChild.centerBetween = _visibleItemsCount % 2 == 0;
			}
		}

		/// <summary>
		/// Установить нашу запись в указанную позицию экрана прокруткой
		/// панели с верхней и нижней границами
		/// </summary>
		/// <param name="centerVerticalRate">Значение по вертикали (от 0 до 1), на
		/// которую нужно поставить объект</param>
		private void CenterAndRestrictScroll(float centerVerticalRate)
		{
			// Does nothing until the player's row exists.
			if (!_ourRecord)
			{
				return;
			}
			CenterOn(_ourRecord.transform, centerVerticalRate);
			// Scrollbars and scroll state are refreshed after the panel is moved directly.
			_scrollView.UpdateScrollbars();
			_scrollView.UpdatePosition();
		}
		
		private void CenterOn(Transform target, float centerVerticalRate)
		{
			if (_scrollView != null && _scrollView.panel != null)
			{
				var corners = _scrollView.panel.worldCorners;
				// The point is centred horizontally, and the rate picks its height between the
				// bottom and top edges of the panel.
				Vector3 panelCenter = (corners[2] + corners[0]) * 0.5f;
				panelCenter.y = Mathf.Lerp(corners[0].y, corners[2].y, centerVerticalRate);
				Vector2 clipSize = _scrollView.panel.GetViewSize();
				// For a 504-high view and 84-high rows: (252 - 42) % 84 = 42, which the other
				// overload adds to the vertical shift.
				float antiPanelClipingOffset = (clipSize.y * 0.5f - _itemHeight * 0.5f) % _itemHeight;
				CenterOn(target, panelCenter, antiPanelClipingOffset);
			}
		}

		private void CenterOn(Transform target, Vector3 panelCenter, float antiLcippingOffset, bool immediately = false)
		{
			if (target != null && _scrollView != null && _scrollView.panel != null)
			{
				Transform panelTransform = _scrollView.panel.cachedTransform;
				// Both points are taken into panel-local space, so delta is the content shift that
				// puts the target on the center point.
				Vector3 localPoint = panelTransform.InverseTransformPoint(target.position);
				Vector3 localCenter = panelTransform.InverseTransformPoint(panelCenter);
				Vector3 delta = localPoint - localCenter;

				// Глубина не нужна, и она может быть нарушена произвольным выравниванием
				if (!_scrollView.canMoveHorizontally)
				{
					delta.x = 0f;
				}
				if (!_scrollView.canMoveVertically)
				{
					delta.y = 0f;
				}
				// Depth and any axis the scroll view cannot move along are zeroed before the extra
				// vertical offset is added.
				delta.z = 0f;
				delta.y += antiLcippingOffset;
				panelTransform.localPosition -= delta;
				// Физическое перемещение содержимого относительно маски даётся
				// смещением маски абстрактной прокрутки
				var offsetWrap = (Vector4)_scrollView.panel.clipOffset;
				offsetWrap.x += delta.x;
				offsetWrap.y += delta.y;
				// The clip offset moves by the same delta the panel moved back, so the visible
				// window stays put on screen while the content shifts.
				_scrollView.panel.clipOffset = offsetWrap;
			}
		}
		#endregion

		#region Nested data

		/// <summary>
		/// Inspector entry: PlayForward is invoked on Tween after delay seconds.
		/// </summary>
		[Serializable]
		private struct Tweener
		{
			#region Fields

			public float delay;
			public UIPlayTween Tween;

			#endregion
		}

		#endregion
	}
}
