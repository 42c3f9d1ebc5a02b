/*
 * Results screen after a run. SetValues stores the run's score and coins, sets their labels to
 * zero and sets NeedToEncountResults; when OnShowFinished runs, it clears that flag and counts the
 * score and then the coins up from zero, EncountTime seconds each. While the flag is set,
 * UpdateRunCoins only stores the new amount, so the count-up ends on it; after that it writes the
 * label directly. StartDoubleCoinsEncount doubles the stored coins and counts up from the old
 * amount. Each button goes through OnButtonClicked into GameOverButtonClicked with its
 * GameOverEventType, and the buy-boxes button also sets BuyingBoxes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using WELDAZO.Generic.Extensions;
using WELDAZO.Runner.Sound;
using WELDAZO.Runner.UI.NGUI;
using WELDAZO.Runner.Views.Enums;
using WELDAZO.Runner.Views.Params;
using UnityEngine;

namespace WELDAZO.Runner.Views
{
    /// <summary>
    /// The results screen after a run. Once shown it counts up the score and then the run's
    /// coins; its buttons start another run, go to the menu, the shop or the contest, double the
    /// coins (by the bundle or by an ad) or turn the run's coins into boxes.
    /// </summary>
    public class GameOverView : FocusableUiView
    {
        [SerializeField]
        private UILabel _scoreLabel;

        [SerializeField]
        private UILabel _highScoreLabel;

        [SerializeField]
        private GameObject _newRecordMark;

        [SerializeField]
        private UILabel _runCoinsLabel;

        [SerializeField]
        private GameObject _contestInfo;

        [SerializeField]
        private UILabel _contestItemsLabel;

        [SerializeField]
        private UILabel _playerTootsLabel;

        [SerializeField]
        private UILabel _playerCoinsLabel;

        [SerializeField]
        private Transform _characterMount;

        [SerializeField]
        private UIButton _contestButton;

        [SerializeField]
        private GameObject _doubleCoinsButton;

        [SerializeField]
        private GameObject _doubleCoinsMark;

        [SerializeField]
        private GameObject _videoBannerButton;

        [SerializeField]
        private GameObject _earnCoinsMark;

        [SerializeField]
        private GameObject _buyBoxesButton;

        [SerializeField]
        private UILabel _buyBoxesCountLabel;

        /// <summary>
        /// Seconds each count (score, coins) takes.
        /// </summary>
        [SerializeField]
        private float _encountTime = 1f;

        private IRunnerSounds _sounds;

        /// <summary>
        /// Value the score count-up ends on.
        /// </summary>
        private int _score;

        /// <summary>
        /// The coin count-up reads this only when it starts, after the score count, so an
        /// UpdateRunCoins call before then changes where it ends.
        /// </summary>
        private int _runCoins;

        private bool _videoBannerAvailable;

        private bool _doubleCoinsBought;

        private bool _isEarnCoinsMarkShowing;

        public event Action<GameOverEventType> GameOverButtonClicked;

        public override bool IsFullScreen
        {
            get { return true; }
        }

        public float EncountTime
        {
            get { return _encountTime; }
        }

        /// <summary>
        /// Set when the results are new, so the next show counts them up.
        /// </summary>
        public bool NeedToEncountResults { get; set; }

        /// <summary>
        /// From a press on the buy-boxes button until the next results are set.
        /// </summary>
        public bool BuyingBoxes { get; private set; }

        public bool VideoBannerAvailable
        {
            get { return _videoBannerAvailable; }
            set
            {
                // The setter also shows or hides the video banner button to match.
                _videoBannerAvailable = value;
                _videoBannerButton.SetActive(value);
            }
        }

        public bool DoubleCoinsBought
        {
            get { return _doubleCoinsBought; }
            set
            {
                // Once the bundle is bought, the mark takes the place of the offer button.
                _doubleCoinsBought = value;
                _doubleCoinsMark.SetActive(value);
                _doubleCoinsButton.SetActive(!value);
            }
        }

        public bool IsEarnCoinsMarkShowing
        {
            get { return _isEarnCoinsMarkShowing; }
            set
            {
                _isEarnCoinsMarkShowing = value;
                _earnCoinsMark.SetActive(value);
            }
        }

        protected override IEnumerable<UIWidgetContainer> Buttons
        {
            get { return GetComponentsInChildren<UIButton>(true); }
        }

        protected override void EnableButtonsActions(bool enable)
        {
        }

        public void SetValues(GameOverPopupUpdateParams values, IRunnerSounds sounds)
        {
            _sounds = sounds;
            // A box purchase lasts only until new results arrive.
            BuyingBoxes = false;
            // New results are counted up on the next OnShowFinished.
            NeedToEncountResults = true;

            _score = values.TotalScore;
            _runCoins = values.RunCoins;
            // Both labels start at zero, where the count-up begins.
            _scoreLabel.SetText(0);
            _runCoinsLabel.SetText(0);
            // The high score shown includes this run. With a high score of 500, a score of 700
            // shows 700 and the new-record mark; a score of 500 shows no mark, since the test is
            // strictly greater.
            _highScoreLabel.SetText(Mathf.Max(values.HighScore, values.TotalScore));
            _newRecordMark.SetActive(values.TotalScore > values.HighScore);

            _contestInfo.SetActive(values.ShowContestInfo);
            _contestItemsLabel.SetText(values.RunContestItems);

            UpdateMoneyPanel(values.PlayerToots, values.PlayerCoins);
            DoubleCoinsBought = values.HasDoubleCoiner;
            VideoBannerAvailable = values.VideoBannerAvailable;

            // The character is moved under the mount and reset to unit scale, zero position and
            // zero rotation, so it sits at the mount's origin whatever its earlier transform was.
            if (values.Character != null)
            {
                values.Character.transform.SetParent(_characterMount);
                values.Character.transform.localScale = Vector3.one;
                // One chained assignment sets both the position and the rotation to zero.
                values.Character.transform.localPosition = values.Character.transform.localEulerAngles = Vector3.zero;
            }
        }

        public void UpdateMoneyPanel(int whistles, int coins)
        {
            _playerTootsLabel.SetText(whistles);
            _playerCoinsLabel.SetText(coins);
        }

        /// <summary>
        /// Shown at once unless the results are still to be counted up.
        /// </summary>
        public void UpdateRunCoins(int runCoins)
        {
            _runCoins = runCoins;
            if (!NeedToEncountResults)
            {
                _runCoinsLabel.SetText(runCoins);
            }
        }

        public void StartDoubleCoinsEncount()
        {
            var from = _runCoins;
            // With 40 coins, the label counts from 40 to 80 and the stored amount becomes 80.
            _runCoins *= 2;
            StartCoroutine(Encount(_runCoinsLabel, from, _runCoins));
        }

        public void ShowBuyBoxes(int boxesCount)
        {
            // The button is hidden when no boxes can be bought, but the count label is still set.
            _buyBoxesButton.SetActive(boxesCount > 0);
            _buyBoxesCountLabel.SetText(boxesCount);
        }

        public void ShowContestButton(bool show)
        {
            _contestButton.gameObject.SetActive(show);
        }

        public void ContestButtonEnable(bool enable)
        {
            // ShowContestButton shows or hides the button; this keeps it visible and only changes
            // whether it can be pressed.
            _contestButton.isEnabled = enable;
        }

        /// <summary>
        /// Back from a screen opened from here: the buttons work again.
        /// </summary>
        public void Activate()
        {
            // Turns the buttons back on through the base view's IsButtonsEnabled.
            IsButtonsEnabled = true;
        }

        public void OnPlay()
        {
            OnButtonClicked(GameOverEventType.Play);
        }

        public void OnToMenu()
        {
            OnButtonClicked(GameOverEventType.ToMenu);
        }

        public void OnShop()
        {
            OnButtonClicked(GameOverEventType.Shop);
        }

        public void OnContest()
        {
            OnButtonClicked(GameOverEventType.Contest);
        }

        public void OnDoubleCoins()
        {
            OnButtonClicked(GameOverEventType.DoubleCoins);
        }

        public void OnVideoBanner()
        {
            OnButtonClicked(GameOverEventType.VideoBanner);
        }

        public void OnBuyBoxes()
        {
            // Set before the event is raised, so listeners already see it as true.
            BuyingBoxes = true;
            OnButtonClicked(GameOverEventType.BuyBoxes);
        }

        public override void OnCancel()
        {
            // Back or cancel acts like the menu button.
            base.OnCancel();
            OnToMenu();
        }

        protected override void OnShowFinished()
        {
            base.OnShowFinished();

            if (NeedToEncountResults)
            {
                // Cleared before the count starts, so showing the view again does not count again
                // unless SetValues sets the flag anew.
                NeedToEncountResults = false;
                StartCoroutine(EncountResults());
            }
        }

        private void OnButtonClicked(GameOverEventType button)
        {
            GameOverButtonClicked.Dispatch(button);
        }

        /// <summary>
        /// The score first, then the run's coins when there are any.
        /// </summary>
        private IEnumerator EncountResults()
        {
            // Yielding on the started coroutine waits until the score count ends before the coins
            // start.
            yield return StartCoroutine(Encount(_scoreLabel, 0, _score));

            // With no coins the coin count is skipped and the label keeps the zero set by
            // SetValues.
            if (_runCoins > 0)
            {
                yield return StartCoroutine(Encount(_runCoinsLabel, 0, _runCoins));
            }
        }

        private IEnumerator Encount(UILabel label, int from, int to)
        {
            if (_sounds != null)
            {
                // The counter sound plays for the length of one count and is turned off after it.
                _sounds.TotalScoreCoinsCounter(true);
            }

            // Real time is used, so the count runs even while Time.timeScale is zero.
            var start = Time.realtimeSinceStartup;
            float elapsed;
            do
            {
                elapsed = Time.realtimeSinceStartup - start;
                // Lerp clamps its fraction to 1, so the last pass, when elapsed has reached the
                // count time, shows the end value exactly. Counting 0 to 700 over 1 second shows
                // 350 at 0.5 seconds; a count time of zero or less jumps straight to the end
                // value.
                label.SetText(Mathf.RoundToInt(Mathf.Lerp(from, to, _encountTime > 0f ? elapsed / _encountTime : 1f)));
                // Waits one frame; the do-while draws at least one frame even when the count time
                // is zero.
                yield return null;
            }
            while (elapsed < _encountTime);

            if (_sounds != null)
            {
                _sounds.TotalScoreCoinsCounter(false);
            }
        }
    }
}
