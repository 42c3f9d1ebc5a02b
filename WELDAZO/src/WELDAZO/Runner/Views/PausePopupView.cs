/*
 * Runs the in-game pause popup: it shows the mission and daily-challenge panels and, on close,
 * runs a real-time countdown before play resumes. Awake instantiates both panels before the base
 * setup, and SetValues fills them afterwards. CloseButtonClick, also reached through OnCancel,
 * locks the buttons, swaps the tweeners and starts DoCountdown. The countdown ends either through
 * CancelCountdown, which restores the menu, or by running out, which raises CountdownFinished.
 * _buttonPressed, set by OnContest, makes the next OnEnable and Show leave the main tweener
 * untouched.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using WELDAZO.Generic.Extensions;
using WELDAZO.Generic.Monads;
using WELDAZO.Runner.Controllers.DailyChallenge;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.UI.NGUI;
using WELDAZO.Unity;
using UnityEngine;

namespace WELDAZO.Runner.Views
{
    public class PausePopupView : FocusableUiView
    {
        #region Fields

        /// <summary>
        /// Countdown length in seconds read by DoCountdown; a value of 3 shows 3, 2, 1.
        /// </summary>
        [SerializeField]
        private int _closingTime;

        [SerializeField]
        private UILabel _pauseLabel;

        [SerializeField]
        private UIButton _pauseButton;

        [SerializeField]
        private UIButton[] _buttons;

        [SerializeField]
        private Transform _missionsPanelTransform;

        [SerializeField]
        private Transform _dailyChallengePanelTransform;

        [SerializeField]
        private GameObject _missionsPanelPrefab;

        [SerializeField]
        private GameObject _dailyChallengePanelPrefab;

        [SerializeField]
        private UIPlayTween _mainTweener;

        [SerializeField]
        private UIPlayTween _countDownTweener;

        [SerializeField]
        private UIButton _contestButton;

        [SerializeField]
        private Color _disabledButtonColor;

        [SerializeField]
        private Color _enabledButtonColor;

        /// <summary>
        /// Number of missions counted as shown when SetValues works out how many more to announce.
        /// </summary>
        private const int _displayedMissions = 3;

        #endregion

        #region Events

        /// <summary>
        /// These callbacks are public Action fields, raised through Dispatch by the handlers below.
        /// </summary>
        public Action SettingsButtonClicked;

        public Action ContestButtonClicked;

        public Action MainMenuButtonClicked;

        public Action CountdownFinished;

        #endregion

        private MissionPartView[] _missions;

        private DailyChallengePausePanelView _dailyChallenge;

        private MissionStandalonePanel _missionPanel;

        /// <summary>
        /// Set by OnContest and cleared by Show, so the popup skips resetting and replaying its
        /// main tweener when it opens again after a contest press.
        /// </summary>
        private bool _buttonPressed;

        /// <summary>
        /// Polled every frame by DoCountdown; CancelCountdown sets it, and DoCountdown clears it
        /// when it starts.
        /// </summary>
        private bool _cancelCountdown;

        /// <summary>
        /// Handle of the running DoCountdown, kept so that a later CloseButtonClick can stop it.
        /// </summary>
        private Coroutine _countdownCoroutine;

        #region Overrides of BaseUIView

        public override bool IsFullScreen
        {
            get { return true; }
        }

        protected override IEnumerable<UIWidgetContainer> Buttons
        {
            get { return _buttons; }
        }

        protected override bool HasStandartCameraDisablerBehavior { get { return true; } }

        /// <summary>
        /// Back or cancel input resumes play the same way as the close button, then lets the base
        /// handle the rest.
        /// </summary>
        public override void OnCancel()
        {
            CloseButtonClick();

            base.OnCancel();
        }

        /// <summary>
        /// Scene cameras are switched back on before the base hide runs.
        /// </summary>
        public override void Hide(IEnumerator hideCoroutine)
        {
            CameraDisabler.Disable = false;

            base.Hide(hideCoroutine);
        }

        /// <summary>
        /// Resets the tweeners so each opening starts from the beginning, except the main tweener
        /// after a contest press.
        /// </summary>
        protected override void OnEnable()
        {
            if (!_buttonPressed)
            {
                _mainTweener.Stop(true);
            }

            _countDownTweener.Stop(true);

            base.OnEnable();
        }

        public override void Show()
        {
            base.Show();

            // After a contest press the main tweener is not replayed, and the flag is cleared so
            // the next opening behaves normally.
            if (!_buttonPressed)
            {
                _mainTweener.Play(true);
            }
            else
            {
                _buttonPressed = false;
            }
        }

        protected override void OnShowFinished()
        {
            IsButtonsEnabled = true;

            base.OnShowFinished();
        }

        protected override void EnableButtonsActions(bool enable)
        {
        }

        protected override void Awake()
        {
            // The mission panel is built once in Awake, before base.Awake registers the mediator,
            // whose first refresh fills its MissionPartView slots through SetValues.
            _missionPanel =
                GameObjectUtils.InstantiatePrefab(_missionsPanelPrefab, _missionsPanelTransform)
                    .GetComponent<MissionStandalonePanel>();

            _missions = _missionPanel.GetComponentsInChildren<MissionPartView>();

            if (_missions.Length == 0)
            {
                Debug.LogError("Missions widgets can not be found!");
            }

            _dailyChallenge =
                GameObjectUtils.InstantiatePrefabAndGetComponent<DailyChallengePausePanelView>(
                    _dailyChallengePanelPrefab, _dailyChallengePanelTransform).CheckNull(
                        "Couldn't find DailyChallengePausePanelView!");

            base.Awake();
        }
        #endregion

        #region Callbacks

        /// <summary>
        /// Starts resuming: the buttons are locked, the main panel tweens out and the countdown
        /// panel tweens in.
        /// </summary>
        public void CloseButtonClick()
        {
            CameraDisabler.Disable = false;

            IsButtonsEnabled = false;
            _mainTweener.Play(false);
            _countDownTweener.Play(true);
            // Each call stops any running countdown coroutine before starting a new one.
            if (_countdownCoroutine != null)
            {
                StopCoroutine(_countdownCoroutine);
            }
            _countdownCoroutine = StartCoroutine(DoCountdown());
        }
        #endregion

        /// <summary>
        /// Отменяет полностью анимацию каунтдауна и закрывает паузу.
        /// </summary>
        public void CancelCountdown()
        {
            // Only sets flags; DoCountdown sees the cancel on its next frame and plays the
            // tweeners back.
            IsButtonsEnabled = _cancelCountdown = true;
        }

        /// <summary>
        /// Fills the mission slots, the more-missions note, the progress bar and the set number.
        /// Example: with 5 quests and 1 done, extraMissions is 5 - 1 - 3 = 1, so the note shows 1.
        /// </summary>
        public void SetValues(Quest[] quests, IDailyChallengeInfo dailyChallengeInfo, ushort missionSet)
        {
            int missionsDone = quests.Count(quest => quest.Accomplished);
            int extraMissions = quests.Length - missionsDone - _displayedMissions;

            // OrderBy puts unfinished quests first and keeps their relative order, so the slots
            // take the unfinished ones in turn.
            quests = quests.OrderBy(quest => quest.Accomplished).ToArray();

            for (int i = 0; i < _missions.Length; ++i)
            {
                // Slots past the quest count, or landing on an accomplished quest, are hidden.
                if (i >= quests.Length || quests[i].Accomplished)
                    _missions[i].gameObject.SetActive(false);
                else
                {
                    _missions[i].gameObject.SetActive(true);
                    _missions[i].Description = Localization.Get("MISSION" + quests[i].ID);
                    // Only unfinished quests get here, so Progress always has a value: the quest
                    // count, clamped so it is never below zero.
                    _missions[i].Progress = quests[i].Accomplished ? null : (uint?) Convert.ToUInt32(Math.Max(0, quests[i].QuestInfo.Count));
                    _missions[i].ProgressText = Localization.Get("MISSION_PROGRESS");
                }
            }

            _dailyChallenge.SetValues(dailyChallengeInfo);

            if (extraMissions > 0)
            {
                _missionPanel.MissionMore.SetActive(true);
                var text = Localization.Get("MISSIONS_MORE");
                _missionPanel.MoreMissionsCount.SetText(string.Format(text, extraMissions));
            }
            else
                _missionPanel.MissionMore.SetActive(false);

            _missionPanel.ProgressBarLabel.SetText( String.Format("{0}/{1}", missionsDone, quests.Length));
            // Integer math divides before it multiplies: a parent width of 301 with 5 quests and 2
            // done gives 301 / 5 = 60, times 2 = 120.
            _missionPanel.ProgressBarFill.width = _missionPanel.ProgressBarFill.parent.GetComponent<UIWidget>().width / quests.Length * missionsDone;

            _missionPanel.MissionSetNumberText.text = String.Format(Localization.Get("MISSION_SET"), missionSet);
        }

        #region Callbacks

        public void OnSettings()
        {
            SettingsButtonClicked.Dispatch();
        }

        public void OnMainMenu()
        {
            MainMenuButtonClicked.Dispatch();
        }

        public void ShowContestButton(bool show)
        {
            _contestButton.gameObject.SetActive(show);
        }

        public void ContestButtonEnable(bool value)
        {
            // Returns early when the button is already in the requested state, so the colors
            // change only when the state changes.
            if (_contestButton.isEnabled == value)
            {
                return;
            }

            // Takes the first child sprite that is not on the button's own GameObject.
            UISprite contestButtonSprite =
                _contestButton.GetComponentsInChildren<UISprite>()
                    .FirstOrDefault(x => x.gameObject != _contestButton.gameObject);

            UILabel contestButtonLabel = _contestButton.GetComponentInChildren<UILabel>();

            if (value)
            {
                contestButtonSprite.Do(x => x.color = _enabledButtonColor);
                contestButtonLabel.Do(x => x.color = _enabledButtonColor);

                _contestButton.isEnabled = true;
            }
            else
            {
                contestButtonSprite.Do(x => x.color = _disabledButtonColor);
                contestButtonLabel.Do(x => x.color = _disabledButtonColor);

                _contestButton.isEnabled = false;
            }
        }

        public void OnContest()
        {
            // Marks the press so the popup keeps its main tweener state when it is shown again.
            _buttonPressed = true;
            ContestButtonClicked.Dispatch();
        }

        #endregion

        /// <summary>
        /// Waits one frame, then turns the scene cameras off.
        /// </summary>
        public IEnumerator TurnOffSceneCams()
        {
            yield return null;
            CameraDisabler.Disable = true;
        }

        /// <summary>
        /// Times itself with realtimeSinceStartup, so the countdown does not depend on
        /// Time.timeScale. Example: with _closingTime 3 and 0.2 s gone, 2.8 remains and the label
        /// shows 3.
        /// </summary>
        private IEnumerator DoCountdown()
        {
            _pauseLabel.gameObject.SetActive(true);
            var startTime = Time.realtimeSinceStartup;

            _cancelCountdown = false;

            while (!_cancelCountdown)
            {
                var remainingTime = _closingTime - (Time.realtimeSinceStartup - startTime);
                // Ends once the remaining time has reached zero.
                if (remainingTime < Mathf.Epsilon)
                {
                    break;
                }

                _pauseLabel.text = Mathf.Ceil(remainingTime).ToString();

                yield return null;
            }

            // A cancel brings back the pause menu by playing the tweeners the other way; otherwise
            // the pause button is enabled again and CountdownFinished is raised.
            if (_cancelCountdown)
            {
                _mainTweener.Play(true);
                _countDownTweener.Play(false);
            }
            else
            {
                _pauseButton.isEnabled = true;
                CountdownFinished.Dispatch();
            }
        }
    }
}
