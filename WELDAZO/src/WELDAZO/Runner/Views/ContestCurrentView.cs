/*
 * Drives the panel for a running contest. Initialize fills the annotation, main prize, item count,
 * rating place and next-reward plate, then sets a flag that lets Update count down to the contest
 * end. Update redraws the timer every frame. Whenever the display switches between showing days
 * and not, Update runs a coroutine that re-lays out the label and its background over two frames.
 * OnLoggedIn and UpdateRateDependedElems refresh the rating place later, and the reward plate
 * shows either clover progress or a rating rank band with its prize.
 */
using System;
using System.Collections;
using WELDAZO.Runner.Model.Contests;
using WELDAZO.Utils;
using UnityEngine;

namespace WELDAZO.Runner.Views
{
    public class ContestCurrentView : MonoBehaviour
    {
        [SerializeField] private string _itemsPrizeLocKey;
        [SerializeField] private string _ratingPrizeLocKey;
        [SerializeField] private UILabel _annotation;
        [SerializeField] private GameObject _fbLoggingButton;
        [SerializeField] private UILabel _itemsCount;
        [SerializeField] private UITexture _mainPrize;
        [SerializeField] private UILabel _ratingPlace;
        [SerializeField] private RateIconView _ratingPlaceIcon;
        [SerializeField] private GameObject _rewardPlate;
        [SerializeField] private GameObject _rewardGroup;
        [SerializeField] private GameObject _noRankInfoLabel;

        [SerializeField] private GameObject _rewardCloverIcon;
        [SerializeField] private UILabel _rewardCounter;
        [SerializeField] private UILabel _rewardHeader;
        [SerializeField] private UILabel _rewardLeftCounter;
        [SerializeField] private UILabel _rewardPrizeCount;
        [SerializeField] private UISprite _rewardPrizeIcon;
        [SerializeField] private RateIconView _rewardRatingIcon;
        [SerializeField] private UITexture _rewardUniquePrizeIcon;

        [SerializeField] private UILabel _timer;
        [SerializeField] private UIWidget _timerBack;

        /// <summary>
        /// Compared against the local clock in Update; once it has passed, the timer stops being
        /// redrawn and keeps its last text.
        /// </summary>
        private DateTime _contestEndDate;
        private bool _initialized;
        private bool _timePositionSet;
        /// <summary>
        /// Saved in Awake unless already non-zero, and restored by FixTimerBackground on every
        /// layout pass.
        /// </summary>
        private Vector3 _timerInitialPos;
        private bool _isTimeWithDays;

        public void OnLoggedIn()
        {
            InitRate();
        }

        /// <summary>
        /// Passes 0 as the item count, which the rating branch of InitRewardGroup does not read;
        /// clover rewards leave the plate as it was.
        /// </summary>
        public void UpdateRateDependedElems(ContestRewardBase nextReward, long? rank, bool loggedIn)
        {
            InitRate(rank);
            if (nextReward is ContestRatingRewardInfo)
            {
                InitRewardGroup(nextReward, 0, rank, loggedIn);
            }
        }

        private void Awake()
        {
            if (_timerInitialPos == Vector3.zero)
            {
                _timerInitialPos = _timer.transform.localPosition;
            }
        }

        private void ActivateNextRewardObjects(bool isItemReward)
        {
            _rewardCloverIcon.SetActive(isItemReward);
            _rewardPrizeCount.gameObject.SetActive(isItemReward);
            _rewardUniquePrizeIcon.gameObject.SetActive(!isItemReward);
        }

        /// <summary>
        /// Centres the label's pivot and makes the background re-anchor every frame, waits a frame,
        /// moves the label back to its saved position, waits again, then restores the left pivot
        /// and on-enable anchoring.
        /// </summary>
        private IEnumerator FixTimerBackground()
        {
            _timer.GetComponent<UIWidget>().pivot = UIWidget.Pivot.Center;
            _timerBack.updateAnchors = UIRect.AnchorUpdate.OnUpdate;
            yield return null;

            _timer.transform.localPosition = _timerInitialPos;
            yield return null;

            _timer.GetComponent<UIWidget>().pivot = UIWidget.Pivot.Left;
            _timerBack.updateAnchors = UIRect.AnchorUpdate.OnEnable;
        }

        /// <summary>
        /// With no rank the label reads N/A and the icon is shown without a rank; it always hides
        /// the Facebook login button, which is how OnLoggedIn removes it.
        /// </summary>
        private void InitRate(long? rank = null)
        {
            _ratingPlace.gameObject.SetActive(true);
            if (!rank.HasValue)
            {
                _ratingPlace.SetText("N/A");
                _ratingPlaceIcon.Show();
            }
            else
            {
                _ratingPlace.SetText(rank);
                _ratingPlaceIcon.Show(rank);
            }

            _fbLoggingButton.SetActive(false);
        }

        /// <summary>
        /// itemsCount is only used by the clover branch, to compute how many items are still
        /// missing.
        /// </summary>
        private void InitRewardGroup(ContestRewardBase reward, int itemsCount, long? rank, bool loggedIn)
        {
            var isItemReward = reward is ContestCloverRewardInfo;
            // Rating rewards need a login, while clover rewards are shown regardless of login or
            // rank.
            if (!loggedIn && !isItemReward)
            {
                _rewardPlate.SetActive(false);
                return;
            }
            
            // A logged-in player without a rank sees the plate with only the no-rank label.
            if (!rank.HasValue && !isItemReward)
            {
                _rewardPlate.SetActive(true);
                _rewardGroup.SetActive(false);
                _noRankInfoLabel.SetActive(true);
                return;
            }

            _rewardPlate.SetActive(true);
            _rewardGroup.SetActive(true);
            _noRankInfoLabel.SetActive(false);

            ActivateNextRewardObjects(isItemReward);

            if (isItemReward)
            {
                _rewardHeader.SetText(Localization.Get(_itemsPrizeLocKey));
                _rewardRatingIcon.Hide();

                var rewardCloverInfo = reward as ContestCloverRewardInfo;
                _rewardCounter.SetText(rewardCloverInfo.NeededCloverCount);
                // Remaining count, e.g. 10 needed with 7 collected shows 3.
                _rewardLeftCounter.SetText(rewardCloverInfo.NeededCloverCount - itemsCount);
                _rewardPrizeIcon.spriteName = reward.Lot.IconName;
                _rewardPrizeCount.SetText(reward.Lot.Amount);
            }
            else
            {
                _rewardHeader.SetText(Localization.Get(_ratingPrizeLocKey));
                _rewardLeftCounter.gameObject.SetActive(false);

                var rewardRatingInfo = reward as ContestRatingRewardInfo;

                _rewardRatingIcon.Show(rank);
                
                if (rewardRatingInfo.RealPrize != null)
                {
                    _rewardUniquePrizeIcon.gameObject.SetActive(true);
                    _rewardPrizeCount.gameObject.SetActive(false);
                    _rewardPrizeIcon.gameObject.SetActive(false);
                    if (rewardRatingInfo.RealPrize.Icon != null)
                    {
                        _rewardUniquePrizeIcon.mainTexture = rewardRatingInfo.RealPrize.Icon;
                    }
                }
                else
                {
                    _rewardUniquePrizeIcon.gameObject.SetActive(false);
                    _rewardPrizeCount.gameObject.SetActive(true);
                    _rewardPrizeIcon.gameObject.SetActive(true);
                    _rewardPrizeIcon.spriteName = rewardRatingInfo.Lot.IconName;
                    // A lot with an amount of zero or less shows only its icon.
                    if (rewardRatingInfo.Lot.Amount > 0) {
                        _rewardPrizeCount.gameObject.SetActive(true);
                        _rewardPrizeCount.SetText(rewardRatingInfo.Lot.Amount);
                    } else {
                        _rewardPrizeCount.gameObject.SetActive(false);
                    }
                }
                
                // A single-rank band shows one number, e.g. 1; a band from 4 to 10 shows "4 - 10".
                if (rewardRatingInfo.StartRank == rewardRatingInfo.EndRank)
                {
                    _rewardCounter.SetText(rewardRatingInfo.StartRank);
                }
                else
                {
                    _rewardCounter.SetText(rewardRatingInfo.StartRank + " - " + rewardRatingInfo.EndRank);
                }
            }
        }

        private void Update()
        {
            // Nothing is drawn before Initialize has run.
            if (!_initialized || _contestEndDate < DateTime.Now)
            {
                return;
            }

            var remainingTime = _contestEndDate - DateTime.Now;
            TimeDisplay.AsTimer(_timer, remainingTime, Localization.Get("DATE_DAY_SHORT"));

            // Detects a format change in either direction, e.g. remaining time dropping from 1 day
            // to under 24 hours, and forces a new layout pass below.
            if (_isTimeWithDays && remainingTime.Days == 0 ||
                !_isTimeWithDays && remainingTime.Days > 0)
            {
                _timePositionSet = false;
            }

            // Stored after the comparison so that the next frame compares against this frame's
            // format.
            _isTimeWithDays = remainingTime.Days > 0;

            if (_timePositionSet)
            {
                return;
            }

            // Starts at most once per format change, and once after each Initialize, because both
            // clear _timePositionSet.
            StartCoroutine(FixTimerBackground());
            _timePositionSet = true;
        }

        /// <summary>
        /// Without a Facebook login the rating place is hidden and the login button is shown. The
        /// reward plate is filled either way, using the separate loggedIn flag.
        /// </summary>
        internal void Initialize(ContestInfo contestInfo, int itemsCount, bool facebookLoggedIn, ContestRewardBase nextReward, long? rank, bool loggedIn)
        {
            _contestEndDate = contestInfo.EndDate;
            _annotation.SetText(Localization.Get(contestInfo.AnnotationKey));
            if (contestInfo.MainPrizeImage != null)
            {
                _mainPrize.mainTexture = contestInfo.MainPrizeImage;
            }
            _itemsCount.SetText(itemsCount);

            if (facebookLoggedIn)
            {
                InitRate(rank);
            }
            else
            {
                _fbLoggingButton.SetActive(true);
                _ratingPlace.gameObject.SetActive(false);
            }

            InitRewardGroup(nextReward, itemsCount, rank, loggedIn);

            // Clearing this makes the first Update after initialization re-run the timer layout.
            _timePositionSet = false;
            _initialized = true;
        }
    }
}
