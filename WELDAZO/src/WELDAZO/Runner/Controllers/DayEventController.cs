using System;
using System.Collections.Generic;
using System.Linq;
using WELDAZO.Generic;
using WELDAZO.Generic.Config;
using WELDAZO.Generic.Extensions;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Model.Config;
using WELDAZO.Runner.UI.NGUI;
using WELDAZO.Runner.Views;
using WELDAZO.Unity;
using WELDAZO.Unity.PlayerPrefsParameters;
using UnityEngine;

namespace WELDAZO.Runner.Controllers
{
    /// <summary>
    /// Drives the weekly day-event bonus. The constructor starts LazyInit, which waits for
    /// injection and Init, builds the week plan from config, and activates the bonus for the
    /// current week time once the tutorial is finished. It then runs a one-second loop that shows
    /// the info popup over the main menu.
    /// </summary>
    public class DayEventController : IDayEventController
    {
        /// <summary>
        /// Persisted moment the popup last reached its opened state; only its day of month is
        /// compared with today's.
        /// </summary>
        readonly PlayerPrefsParameter<DateTime> _lastReshowTime = PlayerPrefsParameters.CreateDateTime("DayEventLastReshowTime");

        DayEventWeekPlan _weekPlan;
        DayEventPushPlan _pushPlan;
        /// <summary>
        /// Type and rate of the last dispatched bonus, stamped with the week time at which it was
        /// dispatched rather than the plan entry's start; SwitchNextBonus and SwitchPrevBobus look
        /// it up by type and rate.
        /// </summary>
        Tuple<DayEventBonusType, float, TimeSpan> _currBonus;
        bool _popupsEnabled;
        bool _isInit;
        bool _needToShowNewView;

        Action<DayEventBonusType, float, float> _changeBonusAction;

        public DayEventController()
        {
            // The controller can be built before properties are injected and before Init is
            // called, so LazyInit polls until they are present.
            RunnerContext.MonoInstance.StartCoroutine(LazyInit(InitObjecs));
        }

        public static TimeSpan GetWeekTime(DateTime dateTime)
        {
            // Week time counts from Sunday 00:00 because DayOfWeek.Sunday is 0; Tuesday 13:30
            // gives 2 days 13:30.
            return TimeSpan.FromDays((int)dateTime.DayOfWeek) + dateTime.TimeOfDay;
        }
        public static TimeSpan GetWeekTime(DayOfWeek day, TimeSpan dayTime)
        {
            return TimeSpan.FromDays((int)day) + dayTime;
        }
        public static TimeSpan GetWeekTime(TimeSpan time)
        {
            // Folds a span into one week: 8 days 2 hours gives 1 day 2 hours; a negative span
            // stays negative because % keeps the sign.
            return TimeSpan.FromSeconds(time.TotalSeconds % TimeSpan.FromDays(7).TotalSeconds);
        }
        public static DayOfWeek GetDayOfWeek(TimeSpan time)
        {
            var dayTime = TimeSpan.FromDays(1).TotalSeconds;
            var weekTime = time.TotalSeconds % TimeSpan.FromDays(7).TotalSeconds;
            // Whole days into the folded week pick the day: 2.5 days gives Tuesday.
            return (DayOfWeek)(int)(weekTime / dayTime);
        }

        [Inject]
        public IRootUIViewManager UIManager { private get; set; }

        [Inject]
        public IGameState GameState { private get; set; }

        [Inject]
        public IRunnerConfig Config { private get; set; }

        /// <summary>
        /// Reads the injected properties on every enumeration, so LazyInit sees values assigned
        /// after construction.
        /// </summary>
        System.Collections.IEnumerable InitObjecs
        {
            get
            {
                yield return UIManager;
                yield return GameState;
                yield return Config;
            }
        }

        public IEnumerable<Tuple<string, float>> PushImages
        {
            get
            {
                // Empty until LazyInit has built the push plan; after that, looked up by the
                // current week time.
                return _pushPlan == null ? Enumerable.Empty<Tuple<string, float>>() : _pushPlan[GetWeekTime(DateTime.Now)];
            }
        }

        /// <summary>
        /// Only the first successful call counts; later calls are ignored even with another action.
        /// A null action throws before _isInit is set, so Init can be called again.
        /// </summary>
        public void Init(Action<DayEventBonusType, float, float> setBonusAction)
        {
            if (_isInit)
            {
                return;
            }
            if (setBonusAction == null)
            {
                throw new ArgumentNullException("setBonusAction");
            }
            _changeBonusAction = setBonusAction;
            _isInit = true;
        }
        public void Enable(bool enable)
        {
            _popupsEnabled = enable;
        }

        System.Collections.IEnumerator LazyInit(System.Collections.IEnumerable initObjects)
        {
            //ждем инита игры в целом (так как контроллер могут создать на старте)
            bool isInitAll = false;
            // Each pass yields once per init object, so one check spans several frames; the loop
            // ends only when Init has run and all three properties are non-null.
            while (!isInitAll)
            {
                isInitAll = _isInit;
                foreach (var initOnj in initObjects)
                {
                    isInitAll &= initOnj != null;
                    yield return null;
                }
            }

            while (!Config.IsInited)
            {
                yield return null;
            }

            IEnumerable<DayEventConfigTable.Entry> configs = null;
            // Entries can be null while the table is loading, so it is polled every frame.
            while (configs == null)
            {
                yield return null;
                configs = Config.GetTable<DayEventConfigTable>().Entries;
            }

            // The plan constructor throws on empty entries, which would end this coroutine.
            _weekPlan = new DayEventWeekPlan(configs);

            // Subscribed before the first activation, so bonus changes from then on re-arm the
            // Elapsed chain in OnCurrDayEventChanged.
            GameState.DayEventBonusChanged += OnCurrDayEventChanged;

            while (!GameState.TutorialFinished)
            {
                yield return new WaitForSeconds(0.2f);
            }

            ActivateBonus(_weekPlan, GetWeekTime(DateTime.Now));

            var lastReshowDay = _lastReshowTime.Value.Day;
            // The popup is wanted only when the current bonus has a type and no popup has opened
            // on today's day of month.
            _needToShowNewView = GameState.CurrDayEventBonus.type != DayEventBonusType.None && lastReshowDay != DateTime.Now.Day;

            //для pushes
            IEnumerable<DayEventPushConfigTable.Entry> pushConfigs = null;
            while (pushConfigs == null)
            {
                yield return null;
                pushConfigs = Config.GetTable<DayEventPushConfigTable>().Entries;
            }

            _pushPlan = new DayEventPushPlan(pushConfigs);

            var waitSeconds = new WaitForSeconds(1);
            // ShowView is stepped by hand, one frame per step, so this loop pauses while a popup
            // is up and resumes its one-second checks afterwards.
            while (true) //задерживспр до нужного окна менюшки
            {
                yield return waitSeconds;
                if (_needToShowNewView && IsShowingAcceptable())
                {
                    var itr = ShowView(() =>
                    {
                        // Runs only once the popup has got past Opening; a popup closed earlier
                        // leaves _needToShowNewView set, so it is tried again on a later check.
                        _lastReshowTime.Value = DateTime.Now;
                        _needToShowNewView = false;
                    });
                    while (itr.MoveNext()) yield return null;
                }
            }
        }

        /// <summary>
        /// While the popup is hidden or opening, it is withdrawn as soon as showing stops being
        /// acceptable. Once opened, the coroutine waits until it is hidden, whatever else changes.
        /// </summary>
        System.Collections.IEnumerator ShowView(Action onOpen)
        {
            var popup = UIManager.ShowPopup<DayEventInfoView>();
            while (popup.CurrState == BaseUIView.State.Hidden || popup.CurrState == BaseUIView.State.Opening)
            {
                yield return null;
                if (!IsShowingAcceptable())
                {
                    UIManager.HidePopup<DayEventInfoView>();
                    yield break;
                }
            }
            onOpen();
            while (popup.CurrState != BaseUIView.State.Hidden)
            {
                yield return null;
            }
        }
        /// <summary>
        /// Acceptable only with popups enabled and the main menu as the interactable view, fully
        /// opened.
        /// </summary>
        bool IsShowingAcceptable()
        {
            var fv = FocusableUiView.CurrInteractibleView;
            return _popupsEnabled && fv is MainMenuView && fv.CurrState == BaseUIView.State.Opened;
        }

        /// <summary>
        /// Each new bonus gets its own Elapsed handler that re-reads the plan at the current time,
        /// so every elapsed bonus dispatches the next one. _weekPlan is already built because
        /// subscribing happens after it.
        /// </summary>
        void OnCurrDayEventChanged(IGameState source, DayEventBonus fromValue)
        {
            var bonus = source.CurrDayEventBonus;
            if (bonus != null)
            {
                bonus.Elapsed += bonus_ => 
                {
                    ActivateBonus(_weekPlan, GetWeekTime(DateTime.Now));
                };
            }
            _needToShowNewView = bonus != null && bonus.type != DayEventBonusType.None;
        }

        /// <summary>
        /// Finds the entry covering weekTime and the entry after it, wrapping to the first entry
        /// after the last. The duration runs to that entry's start. Example with Mon 10:00 and Wed
        /// 00:00: at Sat 12:00 (6d12h) the Wed entry applies, and the next start 1d10h minus 6d12h
        /// is negative, so a week is added, giving 1d22h.
        /// </summary>
        void ActivateBonus(DayEventWeekPlan weekPlan, TimeSpan weekTime)
        {
            var bonus = weekPlan[weekTime];
            // The current entry is located by reference, so it must be an instance taken from the
            // plan itself.
            var nextBonus = weekPlan.SkipWhile(b => !ReferenceEquals(b, bonus)).Skip(1).FirstOrDefault() ?? weekPlan.First();
            // Never null for a built plan, so this exit only guards the lookup.
            if (nextBonus == null) return;

            var duration = nextBonus.Third - weekTime; 
            // Adds whole weeks until the remaining time is no longer negative.
            for (; duration < TimeSpan.Zero; duration += TimeSpan.FromDays(7))
            {
            }

            //берем время до конца бонуса, 
            ActivateBonusNow(bonus.First, bonus.Second, duration);

        }

        void ActivateBonusNow(DayEventBonusType type, float rate, TimeSpan duration)
        {
            // The stored tuple is stamped with the current time, even when weekTime was another
            // entry's start.
            var tuple = new Tuple<DayEventBonusType, float, TimeSpan>(type, rate, GetWeekTime(DateTime.Now));
            // The duration goes out as float seconds.
            _changeBonusAction.Dispatch(tuple.First, tuple.Second, (float)duration.TotalSeconds);
            _currBonus = tuple;
        }

        /// <summary>
        /// Activates at the neighbour's own start time, so the dispatched duration is that entry's
        /// full length. Before any activation, _currBonus is null, matches nothing, and the first
        /// entry is used.
        /// </summary>
        void SwitchNextBonus()
        {
            var nextBonus = _weekPlan.GetNext(_currBonus);
            ActivateBonus(_weekPlan, nextBonus.Third);
        }
        void SwitchPrevBobus()
        {
            var prevBonus = _weekPlan.GetPrev(_currBonus);
            ActivateBonus(_weekPlan, prevBonus.Third);
        }

    }

    /// <summary>
    /// Turns config rows into a sorted, gapless weekly cycle of (type, rate, start week time). Each
    /// bonus lasts until the next entry's start, and the last entry wraps into the first.
    /// </summary>
    public class DayEventWeekPlan : IEnumerable<Tuple<DayEventBonusType, float, TimeSpan>>
    {
        readonly LinkedList<Tuple<DayEventBonusType, float, TimeSpan>> _plan;

        public DayEventWeekPlan(IEnumerable<DayEventConfigTable.Entry> config)
        {
            if (config == null)
            {
                throw new ArgumentNullException("config");
            }
            // Count enumerates config once; OrderBy enumerates it again.
            if (config.Count() == 0)
            {
                throw new ArgumentException("config");
            }

            var entries = config.OrderBy(c => (int)c.day).ThenBy(c => c.startOffset);
            var configList = new List<DayEventConfigTable.Entry>(entries);
            //обрезаем бонусы, превышающих границы суток
            for (int i = 0; i < configList.Count; i++)
            {
                var entry = configList[i];
                // Entry is a struct, so an edited copy is written back. Example: Monday with
                // offset 20h and duration 6h ends at 1d26h, past 2d, so the duration becomes 4h.
                if (entry.clamp)
                {
                    var nextDay = DayEventController.GetWeekTime(entry.day, TimeSpan.FromDays(1));
                    var eventEnd = DayEventController.GetWeekTime(entry.day, entry.startOffset + entry.duration);
                    if (eventEnd > nextDay)
                    {
                        entry.duration = nextDay - DayEventController.GetWeekTime(entry.day, entry.startOffset);
                        configList[i] = entry;
                    }
                }
            }

            // Compares the end of the current entry with the next entry's start. An overlap trims
            // the current entry, and a gap gets a None entry with rate 1 inserted after it. The
            // third argument shifts the next start by a week when the last entry wraps to the
            // first: a Sat 20:00 entry of 2h against Mon 10:00 + 7d gets a 1d12h filler from Sat
            // 22:00.
            Action<LinkedListNode<DayEventConfigTable.Entry>, DayEventConfigTable.Entry?, TimeSpan?> correct = 
                (currNode, nextEntry, correctNextTime) =>
            {
                var currEntry = currNode.Value;
                var nextTime = nextEntry.HasValue ? nextEntry.Value : currNode.Next.Value;

                var currEndTime = DayEventController.GetWeekTime(currEntry.day, currEntry.startOffset + currEntry.duration);

                var nextStartTime = DayEventController.GetWeekTime(nextTime.day, nextTime.startOffset);
                if (correctNextTime != null)
                {
                    nextStartTime += correctNextTime.Value;
                }

                if (currEndTime > nextStartTime)
                {
                    currEntry.duration = nextStartTime - DayEventController.GetWeekTime(currEntry.day, currEntry.startOffset);
                    currNode.Value = currEntry;
                }
                else if (currEndTime < nextStartTime)
                {
                    var day = DayEventController.GetDayOfWeek(currEndTime);
                    var startOffset = currEndTime - DayEventController.GetWeekTime(day, default(TimeSpan));
                    var duration = nextStartTime - currEndTime;
                    // The loop moves on to this inserted node next; its end equals the following
                    // start, so it changes nothing.
                    currNode.List.AddAfter(currNode, new DayEventConfigTable.Entry
                    {
                        clamp = true,
                        rate = 1,
                        type = DayEventBonusType.None,
                        day = day,
                        duration = duration,
                        startOffset = startOffset
                    });
                }
            };

            var list = new LinkedList<DayEventConfigTable.Entry>(configList);
            // The list has at least one entry after the Count check. With a single entry the loop
            // is skipped and that entry is compared with its own start a week later.
            var first = list.First;
            var curr = first;
            for (; curr.Next != null; curr = curr.Next)
            {
                correct(curr, null, null);
            }
            correct(curr, first.Value, TimeSpan.FromDays(7));

            // Only start times are kept; durations follow from the next entry's start.
            _plan = new LinkedList<Tuple<DayEventBonusType, float, TimeSpan>>(
                list.Select(c =>
                new Tuple<DayEventBonusType, float, TimeSpan>(
                    c.type, c.rate, DayEventController.GetWeekTime(c.day, c.startOffset))));
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _plan.GetEnumerator();
        }

        /// <summary>
        /// A time before the first start belongs to the last entry, which wraps round from the
        /// previous week: with starts at 1d10h and 3d, 12h returns the 3d entry. Times outside 0 to
        /// 7 days return null.
        /// </summary>
        public Tuple<DayEventBonusType, float, TimeSpan> this[TimeSpan weekTime]
        {
            get
            {
                var curr = _plan.First;
                if (weekTime >= TimeSpan.Zero && weekTime < curr.Value.Third)
                {
                    return _plan.Last.Value; //последний элемент зацикливает начало
                }

                for (; curr.Next != null; curr = curr.Next)
                {
                    if (weekTime >= curr.Value.Third && weekTime < curr.Next.Value.Third)
                    {
                        return curr.Value;
                    }
                }

                //если еще не MaxValue, но перешел сюда, то это зацикленный конец
                if (weekTime >= curr.Value.Third && weekTime < TimeSpan.FromDays(7))
                {
                    return curr.Value;
                }

                return null;
            }
        }

        /// <summary>
        /// Looks the entry up by reference and returns its length. The last entry runs to the first
        /// start plus a week: with starts at 1d10h and 3d, the last lasts 5d10h.
        /// </summary>
        public TimeSpan? this[Tuple<DayEventBonusType, float, TimeSpan> bonus]
        {
            get
            {
                for (var curr = _plan.First; curr.Next != null; curr = curr.Next)
                {
                    if (curr.Value == bonus)
                    {
                        return curr.Next.Value.Third - curr.Value.Third;
                    }
                }

                if (bonus == _plan.Last.Value)
                {
                    return _plan.First.Value.Third + TimeSpan.FromDays(7) - bonus.Third;
                }

                return null;
            }
        }


        public IEnumerator<Tuple<DayEventBonusType, float, TimeSpan>> GetEnumerator()
        {
            return _plan.GetEnumerator();
        }

        /// <summary>
        /// A match on the last entry, or no match at all, returns the first entry.
        /// </summary>
        public Tuple<DayEventBonusType, float, TimeSpan> GetNext(Tuple<DayEventBonusType, float, TimeSpan> from)
        {
            var curr = _plan.First;
            for (; curr.Next != null; curr = curr.Next)
            {
                // Entries match on type and rate only, so each entry of the week plan
                // (DayEvents.TimeConfig) has a type and rate of its own.
                if (IsStructEquals(curr.Value, from))
                {
                    return curr.Next.Value;
                }
            }
            if (IsStructEquals(curr.Value, from))
            {
                return _plan.First.Value;
            }

            //пушто нет
            return _plan.First.Value;
        }
        /// <summary>
        /// Mirror of GetNext: a match on the first entry, or no match, returns the last entry.
        /// </summary>
        public Tuple<DayEventBonusType, float, TimeSpan> GetPrev(Tuple<DayEventBonusType, float, TimeSpan> from)
        {
            var curr = _plan.Last;
            for (; curr.Previous != null; curr = curr.Previous)
            {
                if (IsStructEquals(curr.Value, from))
                {
                    return curr.Previous.Value;
                }
            }
            if (IsStructEquals(curr.Value, from))
            {
                return _plan.Last.Value;
            }

            //пушто нет
            return _plan.Last.Value;
        }

        /// <summary>
        /// Start times are ignored, and rates are compared as exact floats.
        /// </summary>
        bool IsStructEquals(Tuple<DayEventBonusType, float, TimeSpan> first, Tuple<DayEventBonusType, float, TimeSpan> second)
        {
            if (first == null || second == null)
            {
                return false;
            }

            return first.First == second.First && first.Second == second.Second;
        }
    }
}
