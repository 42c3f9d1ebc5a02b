/*
 * Shows one popup message at a time from a first-in, first-out queue, sliding it in and out with a
 * tween. Each public Show method packs its arguments into a PopupInfo and enqueues it.
 * EnqueueMessage then calls TryToShow, which does nothing while a popup is up, while showing is
 * disabled or while the queue is empty. Otherwise TryToShow dequeues the request, picks the upper
 * panel for new quests and the lower one for every other type, fills the matching child view and
 * starts the ShowPopup coroutine. When that coroutine ends it clears the showing flag and calls
 * TryToShow again, or dispatches Finished once the queue is empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Runner = WELDAZO.Runner;
using WELDAZO.Generic.Extensions;
using WELDAZO.Generic.Monads;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Model.DailyChallenge;
using WELDAZO.Runner.UI.NGUI;
using WELDAZO.Runnerunner.Views;
using UnityEngine;

namespace WELDAZO.Runner.Views
{
    public class MessageQueueView : BaseUIView
    {
        [SerializeField] private GameObject _parentUp;
        [SerializeField] private GameObject _parentDown;
        [SerializeField] private MissionCompleteView _missionCompleteView;
        [SerializeField] private WELDAZO.Runnerunner.Views.NewQuestView _newQuestView;
        [SerializeField] private QuestCompleteView _questCompleteView;
        [SerializeField] private WELDAZO.Runnerunner.Views.AwardCompleteView _awardCompleteView;
        [SerializeField] private WELDAZO.Runnerunner.Views.AwardCollectionCompleteView _awardCollectionCompleteView;
        [SerializeField] private DailyCompleteView _dailyCompleteView;
        [SerializeField] private DailyInProgressView _dailyInProgressView;
        [SerializeField] private ContestRewardReceivedView _contestRewardView;
        [SerializeField] private GameObject _earnCoinsAwardView;
        [SerializeField] private TimeRewardCollectedView _timeRewardCollectedView;
        [SerializeField] private GameObject _tutorFinishedObject;
        [SerializeField] private TweenPosition _tweenerUp;
        [SerializeField] private TweenPosition _tweenerDown;
        /// <summary>
        /// Tweener of the panel chosen for the current popup. TryToShow sets it and ShowPopup
        /// drives it, so it must be assigned before the coroutine starts.
        /// </summary>
        private TweenPosition _tweener;
        /// <summary>
        /// While true, TryToShow leaves requests in the queue. DisableMessageShowing clears it and
        /// resumes showing.
        /// </summary>
        private bool _dontShow;
        public Action<bool> IsShowing;
        public Action Finished;

        /// <summary>
        /// Handle to the running ShowPopup, kept so HideMissionsPopup can stop it mid-animation.
        /// </summary>
        private Coroutine _showPopUpCoroutine;
        private PopupInfo _currentPopupInfo;
        /// <summary>
        /// Pending requests in arrival order. 16 is only the starting capacity; the queue grows
        /// past it.
        /// </summary>
        private readonly Queue<PopupInfo> _requests = new Queue<PopupInfo>(16);
        private bool _isShowingPopup;

        [Inject]
        public IGameState GameState
        {
            private get; set;
        }

        /// <summary>
        /// The setter returns early when the value is unchanged, so IsShowing subscribers see each
        /// transition once. BlockAd is called on true and ReleaseAd on false.
        /// </summary>
        private bool IsShowingPopup
        {
            get
            {
                return _isShowingPopup;
            }

            set
            {
                if (_isShowingPopup == value)
                {
                    return;
                }

                _isShowingPopup = value;
                this.IsShowing.Dispatch(value);

                if (value)
                {
                    BlockAd(this);
                }
                else
                {
                    ReleaseAd(this);
                }
            }
        }

        protected override void Start()
        {
            base.Start();

            // Both panels stay hidden until TryToShow activates one for a popup.
            _parentUp.SetActive(false);
            _parentDown.SetActive(false);
        }

        public override void Close(Action actionOnHidden)
        {
            // ReleaseAd runs whatever the showing flag is, so closing the view mid-popup still
            // follows the BlockAd call made when that popup began.
            ReleaseAd(this);

            base.Close(actionOnHidden);
        }

        public void ShowNewQuest(String questInfoText)
        {
            EnqueueMessage(PopupType.NewQuest, questInfoText);
        }

        public void ShowQuestComplete(String questInfoText)
        {
            EnqueueMessage(PopupType.QuestCompleted, questInfoText);
        }

        public void ShowDailyInProgress(String word, int progress, bool isComplete)
        {
            EnqueueMessage(PopupType.DailyInProgress, word, progress, isComplete);
        }

        public void ShowDailyComplete(DailyChallengeRewardType rewardType, int count)
        {
            EnqueueMessage(PopupType.DailyComplete, rewardType, count);
        }

        /// <summary>
        /// The empty string becomes Args[1], which TryToShow never reads for this type; only
        /// Args[0] is used.
        /// </summary>
        public void ShowMissionComplete(int scoreMultiplier)
        {
            EnqueueMessage(PopupType.Mission, scoreMultiplier, string.Empty);
        }

        /// <summary>
        /// This method and ShowAwardCollectionComplete are the only senders that pass an Action.
        /// They therefore resolve to the EnqueueMessage overload with a callback, and their popups
        /// carry an OnComplete; every other request gets null.
        /// </summary>
        public void ShowAwardComplete(string awardInfoText, int level, Action action)
        {
            EnqueueMessage(PopupType.AwardCompleted, action, awardInfoText, level);
        }

        public void ShowAwardCollectionComplete(string[] sprites, int level, Action action)
        {
            EnqueueMessage(PopupType.AwardCollectionCompleted, action, sprites, level);
        }

        public void ShowTimeRewardCollected(TimeRewardType rewardType, uint amount)
        {
            EnqueueMessage(PopupType.TimeRewardCollected, rewardType, amount);
        }

        public void ShowTutorialFinished()
        {
            EnqueueMessage(PopupType.Tutorial);
        }

        public void ShowGetEarnCoinsAward()
        {
            EnqueueMessage(PopupType.GetEarnCoinsAward);
        }

        /// <summary>
        /// Invokes OnComplete of each queued request and of _currentPopupInfo, then empties the
        /// queue. It also drops the showing flag, which calls ReleaseAd through the setter, and
        /// hides both panels. It does not stop a running ShowPopup; HideMissionsPopup does that
        /// before calling it.
        /// </summary>
        public void Reset()
        {
            _requests.ForEach(info =>
            {
                if(info.OnComplete != null)
                    info.OnComplete();
            });

            if(_currentPopupInfo != null)
            {
                if(_currentPopupInfo.OnComplete != null)
                    _currentPopupInfo.OnComplete();
                _currentPopupInfo = null;
            }


            _requests.Clear();
            IsShowingPopup = false;
            _parentUp.SetActive(false);
            _parentDown.SetActive(false);
        }

        /// <summary>
        /// Each early return leaves the queue untouched. A request is dequeued only when showing is
        /// allowed, no popup is up and the queue is not empty.
        /// </summary>
        private void TryToShow()
        {
            try
            {
                if (_dontShow)
                {
                    return;
                }

                if (IsShowingPopup)
                {
                    return;
                }

                if (_requests.Count == 0)
                {
                    return;
                }

                var request = _requests.Dequeue();

                // Only new-quest popups use the upper panel and tweener; every other type slides
                // in on the lower one.
                if(request.PopupType == PopupType.NewQuest)
                {
                    _tweener = _tweenerUp;
                    _parentUp.SetActive(true);
                }
                else
                {
                    _tweener = _tweenerDown;
                    _parentDown.SetActive(true);
                }


                // Each of the eleven PopupType members has its own line there, so exactly the
                // child view for this type is active and the other ten are hidden.
                SwitchGameObject(request.PopupType);

                // Args are read by position, in the order the Show method passed them. A value of
                // the wrong type throws InvalidCastException at its unboxing cast.
                switch (request.PopupType)
                {
                    case PopupType.NewQuest:
                        _newQuestView.SetValues((string)request.Args[0]);
                        break;

                    case PopupType.QuestCompleted:
                        _questCompleteView.SetValues((string)request.Args[0]);
                        break;

                    case PopupType.Mission:
                        _missionCompleteView.SetValues((int)request.Args[0]);
                        break;

                    case PopupType.DailyInProgress:
                        _dailyInProgressView.SetValues((string)request.Args[0], (int)request.Args[1], (bool)request.Args[2]);
                        break;

                    case PopupType.DailyComplete:
                        // Args[0] was boxed as DailyChallengeRewardType. Unboxing it as int
                        // succeeds only because an enum unboxes to its underlying type, which must
                        // therefore be int.
                        _dailyCompleteView.SetValues((DailyChallengeRewardType)((int)request.Args[0]), (int)request.Args[1]);
                        break;

                    case PopupType.ContestReward:
                        var lots = (List<ShopLot>)request.Args[0];
                        if(lots == null)
                            return;
                        _contestRewardView.SetValues(lots);
                        break;

                    case PopupType.GetEarnCoinsAward:
                        break;

                    case PopupType.Tutorial:
                        break;

                    case PopupType.AwardCollectionCompleted:
                        _awardCollectionCompleteView.SetValues((string[])request.Args[0], (int)request.Args[1]);
                        break;

                    case PopupType.AwardCompleted:
                        _awardCompleteView.SetValues((string)request.Args[0], (int)request.Args[1]);
                        break;

                    case PopupType.TimeRewardCollected:
                        // Same pattern: the boxed TimeRewardType is unboxed as byte, which
                        // succeeds only if byte is its underlying type. The amount was passed as
                        // uint and is unboxed as uint.
                        _timeRewardCollectedView.SetValues((TimeRewardType)((byte)request.Args[0]), (uint)request.Args[1]);
                        break;

                    default:
                        // Every PopupType member has a case above, so this is reached only for a
                        // value outside the enum.
                        throw new NotImplementedException("MessageQueueView.TryToShow: " + request.PopupType);
                }

                _currentPopupInfo = request;
                // StartCoroutine runs ShowPopup up to its first yield before it returns.
                // IsShowingPopup is therefore already true afterwards, and a nested EnqueueMessage
                // queues its request instead of showing a second popup.
                _showPopUpCoroutine = StartCoroutine(ShowPopup(request));
            }
            finally
            {
            }
        }

        /// <summary>
        /// Form without a callback, used by most Show methods; the request gets a null OnComplete.
        /// </summary>
        private void EnqueueMessage(PopupType type, params object[] args)
        {
            EnqueueMessage(type, null, args);
        }

        private void EnqueueMessage(PopupType type, Action action, params object[] args)
        {
            // Showing is attempted at once, so when the view is idle the popup starts within this
            // call.
            _requests.Enqueue(new PopupInfo(type, action, args));

            TryToShow();
        }

        /// <summary>
        /// Timeline for one popup: slide in and wait until the tweener disables itself, then one
        /// more frame, then a 2 s hold. Award popups add 2 s more, with ShowStars first for a
        /// single award. The popup then slides out, followed by the callback and a 2 s gap, or by a
        /// 0.3 s gap when there is no callback. For example, a quest-complete message holds for 2 s
        /// and leaves 0.3 s before the next one.
        /// </summary>
        private IEnumerator ShowPopup(PopupInfo popup)
        {
            _tweener.PlayForward();
            IsShowingPopup = true;

            while (_tweener.enabled)
            {
                yield return null;
            }
            yield return null;

            if (popup != null && popup.PopupType == PopupType.Tutorial)
            {
                // Tutorial completion is recorded only after the slide-in has finished, not when
                // the request is enqueued.
                GameState.TutorialFinished = true;
            }

            yield return StartCoroutine(WaitForRealSeconds(2.0f));

            if (popup.PopupType == PopupType.AwardCompleted)
            {
                _awardCompleteView.ShowStars();
                yield return StartCoroutine(WaitForRealSeconds(2.0f));
            }

            if (popup.PopupType == PopupType.AwardCollectionCompleted)
            {
                yield return StartCoroutine(WaitForRealSeconds(2.0f));
            }

            _tweener.PlayReverse();
            while (_tweener.enabled)
            {
                yield return null;
            }

            // The callback runs only after the slide-out has finished, and it is followed by the
            // longer gap.
            if(popup.OnComplete != null)
            {
                popup.OnComplete();
                yield return StartCoroutine(WaitForRealSeconds(2.0f));
            }
            else
            {
                yield return StartCoroutine(WaitForRealSeconds(0.3f));
            }

            // The flag is cleared first so TryToShow passes its showing guard. Finished fires only
            // when no further request is waiting.
            IsShowingPopup = false;
            if (_requests.Count > 0)
            {
                TryToShow();
            }
            else
            {
                Finished.Dispatch();
            }
        }

        /// <summary>
        /// Polls Time.realtimeSinceStartup each frame, so the wait ignores Time.timeScale and still
        /// runs when it is 0. The wait ends on the first frame at or past the deadline.
        /// </summary>
        private IEnumerator WaitForRealSeconds(float seconds)
        {
            float finishingTime = Time.realtimeSinceStartup + seconds;
            while (Time.realtimeSinceStartup < finishingTime)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Only child views are toggled here; TryToShow decides which panel is active.
        /// </summary>
        private void SwitchGameObject(PopupType type)
        {
            _newQuestView.gameObject.SetActive(type == PopupType.NewQuest);
            _questCompleteView.gameObject.SetActive(type == PopupType.QuestCompleted);
            _missionCompleteView.gameObject.SetActive(type == PopupType.Mission);
            _dailyCompleteView.gameObject.SetActive(type == PopupType.DailyComplete);
            _dailyInProgressView.gameObject.SetActive(type == PopupType.DailyInProgress);
            _tutorFinishedObject.SetActive(type == PopupType.Tutorial);
            _contestRewardView.gameObject.SetActive(type == PopupType.ContestReward);
            _awardCompleteView.gameObject.SetActive(type == PopupType.AwardCompleted);
            _awardCollectionCompleteView.gameObject.SetActive(type == PopupType.AwardCollectionCompleted);
            _earnCoinsAwardView.SetActive(type == PopupType.GetEarnCoinsAward);
            _timeRewardCollectedView.gameObject.SetActive(type == PopupType.TimeRewardCollected);
        }

        /// <summary>
        /// Immutable request. Args holds the Show method's arguments in the order TryToShow reads
        /// them.
        /// </summary>
        private class PopupInfo
        {
            public readonly Action OnComplete;
            public readonly object[] Args;
            public readonly PopupType PopupType;

            public PopupInfo(PopupType popupType, Action action, params object[] args)
            {
                PopupType = popupType;
                Args = args;
                OnComplete = action;
            }
        }

        private enum PopupType
        {
            NewQuest,
            QuestCompleted,
            Mission,
            DailyInProgress,
            DailyComplete,
            Tutorial,
            ContestReward,
            GetEarnCoinsAward,

            AwardCompleted,
            AwardCollectionCompleted,
            TimeRewardCollected,
        }

        internal void ShowContestReward(List<ShopLot> lots)
        {
            EnqueueMessage(PopupType.ContestReward, lots);
        }

        /// <summary>
        /// Opens only the upper panel, and only while GameState.IsRunning; it queues nothing.
        /// </summary>
        internal void ShowMissionsPopup()
        {
            if(GameState.IsRunning)
                _parentUp.SetActive(true);
        }

        /// <summary>
        /// Stops the running ShowPopup before Reset so the coroutine's remaining steps, including
        /// its OnComplete and TryToShow calls, never run. It then samples the upper tween at factor
        /// 0 to put it back at its start position.
        /// </summary>
        internal void HideMissionsPopup()
        {
            if(_showPopUpCoroutine != null)
            {
                StopCoroutine(_showPopUpCoroutine);
                _showPopUpCoroutine = null;
            }

            Reset();
            _tweenerUp.tweenFactor = 0.0f;
            _tweenerUp.Sample(0.0f, false);
            _parentUp.SetActive(false);
        }

        /// <summary>
        /// Disabling does not interrupt a popup already on screen; it only holds back the queue.
        /// Re-enabling tries at once, so held requests start without waiting for a new
        /// EnqueueMessage.
        /// </summary>
        public void DisableMessageShowing(bool disable)
        {
            _dontShow = disable;
            if(!_dontShow)
                TryToShow();
        }
    }
}
