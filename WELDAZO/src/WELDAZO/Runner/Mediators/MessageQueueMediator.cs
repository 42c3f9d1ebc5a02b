/*
 * Connects game-wide signals and progress events to a MessageQueueView, turning each one into a
 * popup or message call on the view. OnRegister subscribes the handlers and OnRemove removes
 * exactly the same set, so the two lists must change together. A private _isRunning flag is set on
 * run start or continue and cleared on stop or game over. It decides whether unpausing asks the
 * progress manager for the next quests. The view's IsShowing event is relayed outward through
 * MessageQueueShowing, and DisableMessageQueueShowing is passed straight into the view.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using WELDAZO.Generic.Monads;
using WELDAZO.Runner.Model.DailyChallenge;
using WELDAZO.Runner.Signals;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Views;

using UnityEngine;

namespace WELDAZO.Runner.Mediators
{
    /// <summary>
    /// Strange mediator for MessageQueueView; most injected properties have private getters, so
    /// outside code can only assign them.
    /// </summary>
    public class MessageQueueMediator : strange.extensions.mediation.impl.Mediator
    {
        #region Inections
        [Inject]
        public DailyChallengeStateChangedSignal DailyChallengeStateChangedSignal
        {
            private get;
            set;
        }

        [Inject]
        public AwardCompleatedSignal AwardCompleatedSignal
        {
            private get;
            set;
        }

        [Inject]
        public AwardCollectionCompletedSignal AwardCollectionCompletedSignal
        {
            private get;
            set;
        }

        [Inject]
        public IProgressManager ProgressManager
        {
            private get;
            set;
        }

        [Inject]
        public StartRunSignal StartRunSignal
        {
            private get;
            set;
        }

        [Inject]
        public StopRunSignal StopRunSignal
        {
            private get;
            set;
        }

        [Inject]
        public MessageQueueView View
        {
            private get;
            set;
        }

        [Inject]
        public TutorialFinished TutorialFinished
        {
            private get;
            set;
        }

        [Inject]
        public GameOverSignal GameOverSignal
        {
            get;
            set;
        }

        [Inject]
        public PauseGameSignal PauseGameSignal
        {
            private get;
            set;
        }

        [Inject]
        public ContinueGameSignal ContinueGameSignal
        {
            private get;
            set;
        }

        [Inject]
        public Controllers.TimeRewardController TimeRewardController
        {
            private get;
            set;
        }

        [Inject]
        public IGameState GameState
        {
            private get;
            set;
        }

        [Inject]
        public GetEarnCoinsAwardSignal GetEarnCoinsAwardSignal
        {
            private get;
            set;
        }

        [Inject]
        public DisableMessageQueueShowing DisableMessageQueueShowing
        {
            private get;
            set;
        }

        [Inject]
        public MessageQueueShowing MessageQueueShowing
        {
            private get;
            set;
        }
        #endregion

        #region Override
        /// <summary>
        /// ProgressManager, TimeRewardController and View are hooked through C# events, the rest
        /// through signal listeners; each subscription here needs a matching removal in OnRemove,
        /// or the handler keeps firing after the mediator is gone.
        /// </summary>
        public override void OnRegister()
        {
            this.ProgressManager.QuestCompleted += OnQuestCompleted;
            this.ProgressManager.MissionCompleted += OnMissionCompleted;
            this.ProgressManager.NewQuest += OnNewQuest;
            this.StartRunSignal.AddListener(OnStartRun);
            this.StopRunSignal.AddListener(OnStopRun);
            this.AwardCompleatedSignal.AddListener(OnAwardCompleted);
            this.AwardCollectionCompletedSignal.AddListener(OnAwardCollectionCompleted);
            this.DailyChallengeStateChangedSignal.AddListener(OnDailyChallengeStateChanged);
            this.TutorialFinished.AddListener(OnTutorialFinished);
            this.GameOverSignal.AddListener(OnGameOver);
            this.PauseGameSignal.AddListener(OnGamePause);
            this.ContinueGameSignal.AddListener(OnContinueGame);
            this.GetEarnCoinsAwardSignal.AddListener(OnGetEarnCoinsAward);

            this.TimeRewardController.RewardClaimed += OnTimeRewardCollected;
            this.DisableMessageQueueShowing.AddListener(DisableMessageShowing);
            this.View.IsShowing += IsShowing;

        }

        /// <summary>
        /// Removes the same subscriptions added in OnRegister; the order differs, which does not
        /// matter for removal.
        /// </summary>
        public override void OnRemove()
        {
            this.DailyChallengeStateChangedSignal.RemoveListener(OnDailyChallengeStateChanged);
            this.StartRunSignal.RemoveListener(OnStartRun);
            this.StopRunSignal.RemoveListener(OnStopRun);
            this.AwardCompleatedSignal.RemoveListener(OnAwardCompleted);
            this.AwardCollectionCompletedSignal.RemoveListener(OnAwardCollectionCompleted);
            this.ProgressManager.QuestCompleted -= OnQuestCompleted;
            this.ProgressManager.MissionCompleted -= OnMissionCompleted;
            this.ProgressManager.NewQuest -= OnNewQuest;
            this.TutorialFinished.RemoveListener(OnTutorialFinished);
            this.GameOverSignal.RemoveListener(OnGameOver);
            this.PauseGameSignal.RemoveListener(OnGamePause);
            this.ContinueGameSignal.RemoveListener(OnContinueGame);
            this.GetEarnCoinsAwardSignal.RemoveListener(OnGetEarnCoinsAward);

            this.TimeRewardController.RewardClaimed -= OnTimeRewardCollected;
            this.DisableMessageQueueShowing.RemoveListener(DisableMessageShowing);
            this.View.IsShowing-=  IsShowing;
        }
        #endregion

        #region Hendlers
        void OnContestReward(List<ShopLot> lots)
        {
            this.View.ShowContestReward(lots);
        }

        private void OnDailyChallengeStateChanged(Controllers.DailyChallenge.IDailyChallengeInfo info)
        {

            // Progress is always shown, whether or not the challenge is complete.
            this.View.ShowDailyInProgress(info.Word, info.Progress, info.IsCompleted);

            // On completion, the reward whose ID equals IssuedRewardID is looked up among the
            // rewards and, through CheckNull and Do, its type and coin quantity go to the
            // completion popup.
            if (info.IsCompleted)
                info.Rewards.FirstOrDefault(i => i.ID == info.IssuedRewardID)
                    .CheckNull("Can't find reward!")
                    .Do(r => View.ShowDailyComplete(r.Type, r.CoinsQuantity));
        }

        private void OnMissionCompleted(int score)
        {
            View.ShowMissionComplete(score);
        }

        private void OnAwardCompleted(string awardInfo, int level, Action action)
        {
            View.ShowAwardComplete(awardInfo, level, action);
        }

        private void OnAwardCollectionCompleted(String[] sprites, int level, Action action)
        {
            View.ShowAwardCollectionComplete(sprites, level, action);
        }
        void OnNewQuest(int questID)
        {
            // The text is a localization key built from the quest ID, e.g. quest 7 looks up
            // "MISSION7".
            this.View.ShowNewQuest(Localization.Get("MISSION" + questID));
        }

        void OnQuestCompleted(int questID)
        {
            // Uses the same "MISSION" + ID key as OnNewQuest, so both messages show the same
            // mission text.
            this.View.ShowQuestComplete(Localization.Get("MISSION" + questID));
        }

        private void OnGetEarnCoinsAward()
        {
            this.View.ShowGetEarnCoinsAward();
        }

        void OnStartRun()
        {
            // Marks a run as active so a later unpause refreshes quests.
            this._isRunning = true;
            this.View.ShowMissionsPopup();
        }

        private void OnContinueGame()
        {
            this._isRunning = true;
            // Unlike a fresh start, continuing asks for the next three quests before showing the
            // popup.
            this.ProgressManager.ShowNextQuests(3);
            this.View.ShowMissionsPopup();
        }

        void OnStopRun()
        {
            this._isRunning = false;
            this.View.HideMissionsPopup();
        }

        /// <summary>
        /// Pausing only hides the popup. Unpausing shows it again and, only during a run after the
        /// tutorial, first asks for three quests; e.g. unpausing with _isRunning false just shows
        /// the popup.
        /// </summary>
        private void OnGamePause(bool pause)
        {
            if (pause)
                this.View.HideMissionsPopup();
            else
            {
                if (_isRunning && GameState.TutorialFinished)
                {
                    this.ProgressManager.ShowNextQuests(3);
                }

                this.View.ShowMissionsPopup();
            }
        }

        private void OnGameOver()
        {
            // Clears the run flag just like OnStopRun, so unpausing afterwards no longer requests
            // quests.
            this._isRunning = false;
            this.View.HideMissionsPopup();
        }

        /// <summary>
        /// A false argument is ignored; true shows the tutorial-finished message, then requests
        /// three quests, then shows the missions popup, in that order.
        /// </summary>
        private void OnTutorialFinished(bool finished)
        {
            if (!finished)
                return;

            this.View.ShowTutorialFinished();
            this.ProgressManager.ShowNextQuests(3);
            this.View.ShowMissionsPopup();
        }
        #endregion

        #region Callbacks
        private void OnTimeRewardCollected(TimeReward reward)
        {
            // A null reward produces no message.
            if (reward == null)
                return;

            this.View.ShowTimeRewardCollected(reward.type, reward.amount);
        }
        #endregion

        private void DisableMessageShowing(bool disable)
        {
            this.View.DisableMessageShowing(disable);
        }

        private void IsShowing(bool showing)
        {
            // Re-dispatches the view's showing state so other parts of the game can react to it.
            MessageQueueShowing.Dispatch(showing);
        }

        #region Fields
        /// <summary>
        /// True from StartRun or ContinueGame until StopRun or GameOver; read only by OnGamePause.
        /// </summary>
        private bool _isRunning;
        #endregion
    }
}
