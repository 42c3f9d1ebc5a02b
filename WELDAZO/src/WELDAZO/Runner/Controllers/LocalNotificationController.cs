/*
 * Schedules the game's local push notifications when the app goes to the background and removes
 * them when it returns. After injection completes, a coroutine loads a config table of
 * notification entries and daily fire times, then listens for pause and quit signals. On pause,
 * the current game state is turned into a set of available messages. These are matched against the
 * config entries and laid into a week, day and fire-time grid that starts at the last session
 * start. Each grid slot keeps one random entry and is scheduled as a minutes offset.
 */
namespace WELDAZO.Runner.Controllers
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Linq;
	using Generic;
	using Generic.Extensions;
	using UnityEngine;
	using LocalNotifications;
	using Model;
	using DailyChallenge;
	using Model.Config;
	using Signals;
	using Stats;
	using Controllers;

	internal class LocalNotificationController :  ILocalNotificationController    
    {
        /// <summary>
        /// Start of the last play session; the plan's time offsets are measured from it. Set at
        /// construction and on every resume.
        /// </summary>
        private DateTime _lastStartGameSessionTime = System.DateTime.Now;
        /// <summary>
        /// Times of day for the fire slots; a slot index in a day plan is an index into this list.
        /// </summary>
        private ReadOnlyCollection<TimeSpan> _dayFireTimes;
        private IEnumerable<LocalNotificationsConfigTable.NotificationConfig> _basePlan;
        private ILocalNotifications _notifications;
        /// <summary>
        /// Null until the first pause event, so the first event is always handled; later events
        /// that repeat the current state are ignored.
        /// </summary>
        private bool? _isPause;

#region injects
        [Inject]
        public ContestController ContestController { private get; set; }

        [Inject]
        public IGameState GameState { private get; set; }

        [Inject]
        public IInventory Inventory { private get; set; }

        [Inject]
        public ICharacters Characters { private get; set; }

        [Inject]
        public AppPauseOrFocusChangedSignal AppPauseSignal { private get; set; }

        [Inject]
        public AppQuitSignal AppQuitSignal { private get; set; }

        [Inject]
        public IRunnerFacebookHelper Facebook { private get; set; }

        [Inject]
        public StatsSender StatsSender { private get; set; }

        [Inject]
        public IProgressManager ProgressManager { private get; set; }

        [Inject]
        public IDailyChallengeController DailyChallengeController { private get; set; }

        [Inject]
        public Collections Collections { private get; set; }

        [Inject]
        public AwardsController AwardsController { private get; set; }

        [Inject]
        public Model.Config.IRunnerConfig Config { private get; set; }

        [Inject]
        public IFriendGiftingState FriendGifting { private get; set; }

#endregion

#region bd keys

        private const string ContestTitleKey = "LPN_CONTEST_TITLE";
        private const string CommonTitleKey = "LPN_COMMON_TITLE";

        private const string CommonMissionSetMessageKey = "LPN_COMMON_MISSION_SET_MESSAGE";
        private const string CommonDailyCompleateMessageKey = "LPN_COMMON_DAILY_COMPLEATE_MESSAGE";
        private const string CommonAwardAdviceMessgeKey = "LPN_COMMON_AWARD_ADVICE_MESSAGE";
        private const string CommonBoxOpenAdviceMessageKey = "LPN_COMMON_BOX_OPEN_MESSAGE";
        private const string CommonBoxJeckPotMessageKey = "LPN_COMMON_BOX_JECKPOT_MESSAGE";
        private const string CommonScooterRideMessageKey = "LPN_COMMON_SCOOTER_RIDE_MESSAGE";
        private const string CommonFootbalerAdviceMessageKey = "LPN_COMMON_FOOTBALER_ADVICE_MESSAGE";
        private const string CommonUniformUnlockMessageKey = "LPN_COMMON_UNIFORM_UNLOCK_MESSAGE";

        private const string DefaultSmallIconName = "app_icon_small";
        
        //для запланированных пушей
        private const string FriendGiftingFakeGiftReceivedMessageKey = "FG_FAKE_GIFT_RECEIVED_MESSAGE";
        private const string FriendGiftingGiftAlreadyReceivedMessageKey = "FG_GIFT_ALREADY_RECEIVED_MESSAGE";

#endregion

        /// <summary>
        /// Конструктор
        /// </summary>
        public LocalNotificationController()
        {
            // Android gets the device implementation; every other platform uses the editor one.
            _notifications = Application.platform == RuntimePlatform.Android ? (ILocalNotifications)new LocalNotificationsAndroid() : new LocalNotificationsEditor();
            _notifications.SetDefaultIcons("small_push_icon", "large_push_icon");

            // Injected properties are not yet set inside the constructor, so setup is deferred to
            // a coroutine that polls for them.
            RunnerContext.MonoInstance.StartCoroutine(LazyInit());
        }

        /// <summary>
        /// Lists every injected dependency so LazyInit can wait until all of them are non-null.
        /// </summary>
        private IEnumerable<object> WaitForInit
        {
            get
            {
                yield return ContestController;
                yield return GameState;
                yield return Inventory;
                yield return Characters;
                yield return AppPauseSignal;
                yield return AppQuitSignal;
                yield return Facebook;
                yield return StatsSender;
                yield return ProgressManager;
                yield return DailyChallengeController;
                yield return Collections;
                yield return AwardsController;
                yield return Config;
                yield return FriendGifting;
            }
        }

        private IEnumerator LazyInit()
        {
            // Each wait loop yields one frame per check; the order matters because the config
            // table is only requested after Config reports it is initialized.
            while (WaitForInit.Any(w=>w == null))
                yield return null;
            
            while (!Config.IsInited)
                yield return null;

            LocalNotificationsConfigTable config = null;
            // GetTable is retried each frame until it returns the table; one frame is yielded even
            // after a successful fetch.
            while (config == null)
            {
                config = Config.GetTable<LocalNotificationsConfigTable>();
                yield return null;
            }

            while (!config.IsInited)
                yield return null;

            _dayFireTimes = config.DayFireTimes;
            _basePlan = config;
            // Clears notifications left over from a previous run before pause events start
            // arriving.
            ResetNotifications();
            AppPauseSignal.AddListener(OnAppPause);
            // Quitting is handled as a pause, so the schedule is also written when the app closes.
            AppQuitSignal.AddListener(() => OnAppPause(true));
        }
        
        /// <summary>
        /// Список известных странице нотификаций
        /// </summary>
        public IEnumerable<string> FullNotificationList
        {
            // Before initialization this yields nothing; a key appears once per config entry, so
            // keys with several entries repeat.
            get { return (_basePlan ?? Enumerable.Empty<LocalNotificationsConfigTable.NotificationConfig>()).Select(n=>n.key); }
        }

		public void BeginRetreateStartNotificationCustomInfo(Action<LocalNotificationCustomInfo> callback)
        {
            _notifications.BeginRetreatStartNotificationCustomInfo(callback);
        }

        /// <summary>
        /// Calls SetNotifications directly, without ResetNotifications or the pause-state check.
        /// </summary>
        public void TestSchedulePushes()
        {
            SetNotifications();
        }

        private void OnAppPause(bool pause)
        {
            // Example: two pause=true events in a row schedule only once; the second returns here.
            if (_isPause.HasValue && _isPause.Value == pause)
                return;
            
            _isPause = pause;
            if (pause)
            {
                // Clearing first keeps a new schedule from stacking on one made during an earlier
                // pause.
                ResetNotifications();
                SetNotifications();
            }
            else
            {
                // Resuming starts a new session, so the next schedule is planned from now, and
                // pending notifications are removed while the player is in the game.
                _lastStartGameSessionTime = System.DateTime.Now;
                ResetNotifications();
            }
        }

        /// <summary>
        /// Within this class it runs once after initialization and on every pause and resume; it
        /// removes both shown and pending notifications.
        /// </summary>
        public void ResetNotifications()
        {
            _notifications.DismissNotifications();
            _notifications.CancelScheduledNotifications();
        }

        private void SetNotifications()
        {
            // Keyed by notification key; each tuple holds key, title and message text.
            IDictionary<string, WELDAZO.Tuple<string, string, string>> availableNotification =
                FormAvailableNotifications().ToDictionary(i => i.First);

            // Keeps only config entries whose key has a message available now; an entry with no
            // current message is never scheduled.
            IEnumerable<LocalNotificationsConfigTable.NotificationConfig> fullBasePlan =
                _basePlan.Join(availableNotification.Keys, n => n.key, n => n, (cfg, key) => cfg);

            // With no matching entry the method returns here, before the friend-gifting pushes
            // below are scheduled.
            if (!fullBasePlan.Any())
                return;

            // The plan covers one week more than the highest week number in any entry; entries
            // without a week add nothing, so with none the plan is 7 days. Example: highest week 2
            // gives 21 days.
            TimeSpan fullPlanDuration = TimeSpan.FromDays(7 * (1 + fullBasePlan
				.Where(n=>n.week != null)
				.Select(n=>n.week.Value).DefaultIfEmpty().Max()));
            
            // Offset of the session start from Sunday 00:00 of its week, matching how the plan
            // grid counts time. Example: Wednesday 14:30 gives 3 days 14:30.
            TimeSpan fullPlanStartTime = TimeSpan.FromDays((int) _lastStartGameSessionTime.DayOfWeek) + _lastStartGameSessionTime.TimeOfDay;
            // Builds the empty grid, fills each slot with every matching entry, then keeps one
            // random entry per slot.
            LocalNotificationPlan basePlan = FormNotificationsPlanMock(
                _lastStartGameSessionTime, fullPlanDuration);
            basePlan = GroupLocalNotificationsIntoPlan(basePlan, fullBasePlan.ToList());
            basePlan = ChooseSingleRandomNotifications(basePlan);

            double scheduleInterval = 0;
            foreach (byte weeksNoInPlan in basePlan.OrderBy(w=>w))
            {
                LocalNotificationWeekPlan week = basePlan[weeksNoInPlan];
                if (week == null)
                    continue;

                foreach (DayOfWeek dayNo in week)
                {
                    LocalNotificationDayPlan day = week[dayNo];
                    if (day == null)
                        continue;

                    foreach (int fireTimeNo in day)
                    {
                        List<LocalNotificationsConfigTable.NotificationConfig> notification = day[fireTimeNo];
                        if (notification == null || notification.Count == 0)
                            continue;

                        // ChooseSingleRandomNotifications leaves a single entry per slot, so First
                        // is that entry.
                        var note = notification.First();
                        var noteInfo = availableNotification[note.key];

                        // Slot time from the grid origin minus the session offset gives minutes
                        // after the session start. Example: week 1, Monday, fire time 10:00, start
                        // 3d14:30: 8d10:00 minus 3d14:30 is 4d19:30, which is 6930 minutes.
                        scheduleInterval = (TimeSpan.FromDays(7 * weeksNoInPlan)
								+ TimeSpan.FromDays((int) dayNo) + _dayFireTimes[fireTimeNo]
								- fullPlanStartTime).TotalMinutes;

                        SetScheduledNotification(noteInfo.Second, noteInfo.Third, _lastStartGameSessionTime,
                                                 scheduleInterval, noteInfo.First);
                    }
                }
            }

            //кастомные пуши на разные случаи
            var title = Localization.Get(CommonTitleKey);
            // Friend-gifting pushes are scheduled outside the plan, relative to the current time
            // rather than the session start.
            string key = FriendGiftingFakeGiftReceivedMessageKey;
            var message = Localization.Get(FriendGiftingFakeGiftReceivedMessageKey);
            var specialMessage = string.Empty;
            foreach (var friendResponseTime in FriendGifting.AnsweredFakeFriendGiftingTimes)
            {
                // Second holds the time of the fake friend's response and First is formatted into
                // the message; a time already passed gives a negative interval.
                scheduleInterval = (friendResponseTime.Second - DateTime.Now).TotalMinutes;   
                specialMessage = string.Format(message, friendResponseTime.First);
                SetScheduledNotification(title, specialMessage, DateTime.Now, scheduleInterval, key);
            }

            if (FriendGifting.HasUncollectedGifts)
            {
                key = FriendGiftingGiftAlreadyReceivedMessageKey;
                specialMessage = Localization.Get(FriendGiftingGiftAlreadyReceivedMessageKey);
                // The int overload of Random.Range excludes its upper bound, so the delay is a
                // whole number from 10 to 14 minutes.
                scheduleInterval = TimeSpan.FromMinutes(UnityEngine.Random.Range(10, 15)).TotalMinutes; //10-15 минут
                SetScheduledNotification(title, specialMessage, DateTime.Now, scheduleInterval, key);
            }
        }

        /// <summary>
        /// Выполняет сбор текущих(доступных) нотификаций без учёта минимального интервала
        /// </summary>
        private IEnumerable<WELDAZO.Tuple<string, string, string>> FormAvailableNotifications()
        {
            // Collects only keys that have something to say now; SetNotifications drops config
            // entries whose key is absent from this list.
            List<WELDAZO.Tuple<string, string, string>> list = new List<WELDAZO.Tuple<string, string, string>>();

            string message = String.Empty;
            string key = string.Empty;
            //заголовок лока для пушей
            string commonTitle = Localization.Get(CommonTitleKey);

            // The lambda captures key, message and commonTitle as variables, so each call adds
            // their values at that moment; set both key and message before every call.
            Action addNotificationToOutputList = () => list.Add(new WELDAZO.Tuple<string, string, string>(key, commonTitle, message));

            // Example: three current quests with one accomplished gives 2, which is formatted into
            // the mission message.
            var questsCountToComplete = ProgressManager.CurrentQuests.Where(q => !q.Accomplished).Count();

            if(questsCountToComplete > 0)
            {
                message = string.Format(Localization.Get(CommonMissionSetMessageKey), questsCountToComplete.ToString());
                key = CommonMissionSetMessageKey;
                addNotificationToOutputList();
            }

            var dailyChallenge = DailyChallengeController.GetDailyChallengeInfo();

            if(dailyChallenge != null && dailyChallenge.IsCompleted)
            {
                message = Localization.Get(CommonDailyCompleateMessageKey);
                key = CommonDailyCompleateMessageKey;
                addNotificationToOutputList();
            }

            var dbContests = Inventory.GetAllAwardProgress();
            // Award progress entries with an empty key, a null value or full completion are
            // skipped; one remaining entry is picked at random.
            var uncompletedContest = dbContests.Where(p => !string.IsNullOrEmpty(p.Key) && p.Value != null && !p.Value.IsFullCompleted);

            var firstToCompleteRewards = uncompletedContest.RandomElement();

            // The award message is added only if the picked entry has a value and its key matches
            // an award Id in the collect or common lists.
            if(firstToCompleteRewards.Value != null)
            {
                var allRewards = AwardsController.GetCollectAwards().Select(a => a as Award).
                    Concat(AwardsController.GetCommonAwards().Select(a => a as Award));

                var targetAward = allRewards.FirstOrDefault(a => a.Id == firstToCompleteRewards.Key);                

                if(targetAward != null)
                {
                    var localizedAward = Localization.Get(targetAward.HeaderKey);
                    message = string.Format(Localization.Get(CommonAwardAdviceMessgeKey), localizedAward);
                    key = CommonAwardAdviceMessgeKey;
                    addNotificationToOutputList();
                }
            }

            // These four advice messages do not depend on game state and are added on every call.
            message = Localization.Get(CommonBoxOpenAdviceMessageKey);
            key = CommonBoxOpenAdviceMessageKey;
            addNotificationToOutputList();

            message = Localization.Get(CommonBoxJeckPotMessageKey);
            key = CommonBoxJeckPotMessageKey;
            addNotificationToOutputList();

            message = Localization.Get(CommonScooterRideMessageKey);
            key = CommonScooterRideMessageKey;
            addNotificationToOutputList();

            message = Localization.Get(CommonFootbalerAdviceMessageKey);
            key = CommonFootbalerAdviceMessageKey;
            addNotificationToOutputList();

            Func<string, Uniform> findUniformById = formId => Characters.AvailableUniforms.FirstOrDefault(u => u.Id.ToString() == formId);

            // Returns the smallest shortfall among the collection's items. Example: one item needs
            // 5 and has 2, another needs 4 and has 3, giving min(3, 1) = 1. A null collection or
            // one with no items gives Int32.MaxValue.
            Func<Collection, int> calcRemainsToCollect = collection =>
            {
                if (collection == null)
                    return Int32.MaxValue;
                var info = collection.GetItemsInfo();
                int minCount = Int32.MaxValue;
                foreach (var item in info)
                {
                    var currentCount = Inventory.GetCollectionItemsCount(item.Id);
                    var remain = item.NeededCount - currentCount;
                    minCount = Math.Min(minCount, remain);
                }
                return minCount;
            };

            // Tracks the collection-unlocked uniform closest to unlocking across all available
            // characters.
            WELDAZO.Tuple<string, int, int> leastRemainsUniform = null;//CharacterName, RemainsCount, Uniform No

            foreach (var character in Characters.AvailableCharacters)
            {
                foreach (string formId in character.Uniforms)
                {
                    var uniform = findUniformById(formId);
                    if (uniform == null 
						|| uniform.UnlockCondition != UnlockCondition.Collection
						|| uniform.UnlockName == null)
                        continue;

                    var collection = Collections.GetCollection(uniform.UnlockName);

                    int remainsToCollect = calcRemainsToCollect(collection);

                    // A shortfall of zero or less means at least one item already reached its
                    // count, so the uniform is skipped; the <= comparison keeps the first uniform
                    // found on ties.
                    if(remainsToCollect <= 0
						|| leastRemainsUniform != null && leastRemainsUniform.Second <= remainsToCollect)
                        continue;
                    
                    // Line breaks in the localized character name become spaces so the name reads
                    // on one line in the message.
                    leastRemainsUniform =
                        new WELDAZO.Tuple<string, int, int>(
                            string.Join(" ", Localization.Get(character.Name).Split(new []{'\n'})), 
							remainsToCollect,
                            uniform.No);
                }
            }
            if (leastRemainsUniform != null)
            {
                message = string.Format(Localization.Get(CommonUniformUnlockMessageKey), leastRemainsUniform.First, leastRemainsUniform.Second, leastRemainsUniform.Third);
                key = CommonUniformUnlockMessageKey;
                addNotificationToOutputList();
            }

            //список нотификаций стандартной игровой рассылки
            IEnumerable<LocalNotificationsConfigTable.NotificationConfig> plannedNotes = _basePlan.Where
				(k => k.key.StartsWith("DAYEVENT_"));

            foreach (var g in plannedNotes.GroupBy(k => k.key))
            {
                key = g.Key;
                message = Localization.Get(key);
                commonTitle = Localization.Get(CommonTitleKey);
                addNotificationToOutputList();
            }
            
            return list;
        }

        /// <summary>
        /// Builds an empty grid for the window from start to start plus duration, measured from
        /// Sunday 00:00 of the start's week. Example: start 3d14:30 and 7 days end at 10d14:30.
        /// Week 0 then gets Wednesday to Saturday, week 1 gets Sunday to Wednesday, and week 2 is
        /// never created.
        /// </summary>
        private LocalNotificationPlan FormNotificationsPlanMock(DateTime startTime, TimeSpan duration)
        {
            TimeSpan startPlanTime = startTime.TimeOfDay + TimeSpan.FromDays((int) startTime.DayOfWeek);
            TimeSpan endPlanTime = startPlanTime + duration;
            LocalNotificationPlan plan = new LocalNotificationPlan();
            
            // The week loop has no bound; it ends at the break once a week starts after the
            // window.
            for (byte w = 0;; w++)
            {
                var weekStartTime = TimeSpan.FromDays(7*w);
                var weekEndTime = weekStartTime + TimeSpan.FromDays(7);
                if (weekEndTime < startPlanTime)
                    continue;
                if (weekStartTime > endPlanTime)
                    break;

                var weekPlan = plan[w] = new LocalNotificationWeekPlan();
                
                for (int d = 0; d < 7; d++)
                {
                    DayOfWeek dayNo = (DayOfWeek)d;

                    var dayStartTime = weekStartTime + TimeSpan.FromDays(d);
                    var dayEndTime = dayStartTime + TimeSpan.FromDays(1);
                    if(dayEndTime < startPlanTime)
                        continue;
                    if(dayStartTime > endPlanTime)
                        break;

                    var dayMask = weekPlan[dayNo] = new LocalNotificationDayPlan();
                    
                    for (int f = 0; f < _dayFireTimes.Count; f++)
                    {
                        var fireTime = dayStartTime + _dayFireTimes[f];

                        // Fire times equal to the window's start or end are excluded, so a day can
                        // be created with no slots.
                        if (fireTime > startPlanTime && fireTime < endPlanTime)
                            dayMask[f] = new List<LocalNotificationsConfigTable.NotificationConfig>(4);
                    }
                }
            }

            return plan;
        }

        /// <summary>
        /// Fills each empty slot with every config entry allowed there: matching week or no week,
        /// matching day or no day, and a timeIndexes list containing the slot index.
        /// </summary>
        private LocalNotificationPlan GroupLocalNotificationsIntoPlan(
            LocalNotificationPlan plan, 
            List<LocalNotificationsConfigTable.NotificationConfig> noteList)
        {
            var rollingStartTime = TimeSpan.Zero; //время в plan отсчитывается с 0
            foreach (byte weekNo in plan)
            {
                LocalNotificationWeekPlan week = plan[weekNo];
                foreach (DayOfWeek dayNo in week)
                {
                    // The week compared with an entry's week is the number of day entries visited
                    // so far divided by seven, so it counts from the plan's first day, not from
                    // weekNo. Example: in a plan starting on Wednesday, the eighth day visited is
                    // the first with week 1.
                    byte weekNoSencePlanStartTime = (byte)(rollingStartTime.TotalMilliseconds /TimeSpan.FromDays(7).TotalMilliseconds);
                    
                    rollingStartTime += TimeSpan.FromDays(1);
                    
                    LocalNotificationDayPlan day = week[dayNo];
                    foreach (Int32 timeIndex in day)
                    {
                        var cell = day[timeIndex];
                        var availableNotes = noteList
                            .Where(n => !n.week.HasValue || n.week.Value == weekNoSencePlanStartTime)
                            .Where(n => !n.day.HasValue || n.day.Value == dayNo)
                            .Where(n => n.timeIndexes.Contains(timeIndex))
                            .ToArray();

                        // The same entry can land in many cells; the next step picks one per cell.
                        cell.AddRange(availableNotes);
                    }
                }
            }
            return plan;
        }

        /// <summary>
        /// Builds a new plan holding one randomly picked entry per non-empty slot; empty slots do
        /// not appear in the result.
        /// </summary>
        private LocalNotificationPlan ChooseSingleRandomNotifications(LocalNotificationPlan plan)
        {
            LocalNotificationPlan res = new LocalNotificationPlan();
            // The ToArray snapshots let the loops keep going while RemoveAll changes the source
            // plan.
            foreach (byte weekNo in plan.ToArray())
            {
                LocalNotificationWeekPlan week = plan[weekNo];
                if (week == null)
                    continue;
                
                foreach (DayOfWeek dayNo in week.ToArray())
                {
                    LocalNotificationDayPlan day = week[dayNo];
                    if (day == null)
                        continue;
                    
                    foreach (Int32 fireTimeNo in day.ToArray())
                    {
                        var availableNotifications = day[fireTimeNo];
                        if (availableNotifications == null || availableNotifications.Count == 0)
                            continue;

                        var rundomElement = availableNotifications.RandomElement();
                        // Removes the picked entry, compared by reference, from the source plan,
                        // so slots read after this call see the plan as changed by it.
                        plan.RemoveAll(n => n == rundomElement);

                        // Weeks, days and slot lists in the result are created only when first
                        // needed.
                        var week2 = res[weekNo] ?? (res[weekNo] = new LocalNotificationWeekPlan());
                        var day2 = week2[dayNo] ?? (week2[dayNo] = new LocalNotificationDayPlan());
                        var l = day2[fireTimeNo] ?? (day2[fireTimeNo] = new List<LocalNotificationsConfigTable.NotificationConfig>());
                        l.Add(rundomElement);
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Schedules one push at fromTime plus minutes, handed to the platform layer as minutes
        /// from now. The key, planned time and fire time are recorded in the custom info.
        /// </summary>
        private void SetScheduledNotification(string caption, string message, DateTime fromTime, double minutes, string token)
        {
            bool flag = false;
            string caption2 = null;
            string imagename = null;
            IntPtr buildVersionClass = AndroidJNI.FindClass("android/os/Build$VERSION");
            IntPtr staticFieldID = AndroidJNI.GetStaticFieldID(buildVersionClass, "SDK_INT", "I");
            // Reads Build.VERSION.SDK_INT through JNI; level 21 and above picks the other small
            // icon name.
            flag = AndroidJNI.GetStaticIntField(buildVersionClass, staticFieldID) >= 21;
            //<Android 5.0
            caption2 = ((!flag) ? "small_push_icon" : "app_icon_small");//<Android 5.0
            imagename = "large_push_icon";
            var originalFireTime = fromTime.AddMinutes(minutes);
            // Pushes that would fire before 07:00 move to 07:00 on the same day. Example: 03:20
            // becomes 07:00.
            if (originalFireTime.Hour < 7)
                originalFireTime = new DateTime(originalFireTime.Year, originalFireTime.Month, originalFireTime.Day, 7, 0 , 0);
            LocalNotificationCustomInfo info = new LocalNotificationCustomInfo() {
                Key = token, PlanedTime = fromTime, FireTime = originalFireTime };
            // Converting to minutes from now accounts for time that passed between fromTime and
            // this call.
            _notifications.SetScheduledNotification(caption, message, (originalFireTime - System.DateTime.Now).TotalMinutes, caption2, imagename,
													null, info);
        }
    }
}
