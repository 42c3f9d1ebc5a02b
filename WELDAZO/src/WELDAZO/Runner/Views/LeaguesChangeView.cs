/*
 * Plays the contest and league popup sequences: contest finalizing, the player's contest result, a
 * league change and a new contest starting. Awake finds each UIPlayTween on this object by its
 * tween group name. Each Show method raises ViewShowing with true, chooses which items are
 * visible, fills colors and labels, rewinds its tween group and plays it. Only the new-contest and
 * league-change groups raise ViewShowing with false when they finish. ShowContestResult stores the
 * current league color that ShowNewContestStarted later uses. DisableAll stops the groups, rewinds
 * the tweeners and hides every item.
 */
using System;
using System.Linq;
using WELDAZO.Generic.Extensions;
using WELDAZO.Runner.UI.NGUI;
using WELDAZO.Runner.Utility;
using UnityEngine;

namespace WELDAZO.Runner.Views
{
    public class LeaguesChangeView : BaseUIView
    {
        [SerializeField]
        private GameObject _newContestItem;

        [SerializeField]
        private GameObject _leaguePlaceItem;

        [SerializeField]
        private GameObject _prevLeagueItem;

        [SerializeField]
        private GameObject _currLeagueItem;

        [SerializeField]
        private UILabel _playerPlace;

        [SerializeField]
        private UILabel _playerName;

        [SerializeField]
        private UITexture _playerAvatar;

        [SerializeField]
        private UILabel _prevLeagueName;

        [SerializeField]
        private UILabel _currLeagueName;

        [SerializeField]
        private ColorSwitcher _playerRankColorSwicher;

        [SerializeField]
        private ColorSwitcher _prevLeagueColorSwicher;

        [SerializeField]
        private ColorSwitcher _currLeagueColorSwicher;

        [SerializeField]
        private Texture2D _defaultAvatar;

        [SerializeField]
        private GameObject _leagueFinalizingObject;

        private UIPlayTween _leagueFinalizing;
        private UIPlayTween _leagueResult;
        private UIPlayTween _newContestStarted;
        private UIPlayTween _changeLeague;
        private UIPlayTween _hideAll;

        /// <summary>
        /// Zero-based color index stored by ShowContestResult and read by ShowNewContestStarted; it
        /// stays 0 if no result has been shown.
        /// </summary>
        private int _currLeagueColor;

        /// <summary>
        /// Public delegate field, raised with true when a sequence starts and with false from
        /// OnFinish.
        /// </summary>
        public Action<bool> ViewShowing;

        private UITweener[] _tweeners; 

        public Texture2D DefaultAvatar
        {
            get { return _defaultAvatar; }
        }

        /// <summary>
        /// A group name with no matching UIPlayTween leaves that field null.
        /// GetComponentsInChildren without true collects only tweeners on active objects at Awake
        /// time, and DisableAll later rewinds those.
        /// </summary>
        private void Awake()
        {
            var tweens = GetComponents<UIPlayTween>();
            _leagueFinalizing = tweens.FirstOrDefault(t =>t.tweenGroupName == "Show_ContEnd");
            _leagueResult = tweens.FirstOrDefault(t =>t.tweenGroupName == "Show_ContRezult");
            _newContestStarted = tweens.FirstOrDefault(t => t.tweenGroupName == "Show_ContNew");
            _changeLeague = tweens.FirstOrDefault(t =>t.tweenGroupName == "Show_LeagueChange");
            _hideAll = tweens.FirstOrDefault(t => t.tweenGroupName == "Hide_All");

            // Only these two sequences report their end through OnFinish.
            _newContestStarted.onFinished.Add(new EventDelegate(() => { OnFinish(); }));
            _changeLeague.onFinished.Add(new EventDelegate(() => { OnFinish(); }));
            _tweeners = gameObject.GetComponentsInChildren<UITweener>();
        }

        public void ShowContestFinalizing()
        {
            ViewShowing.Dispatch(true);
            _leagueFinalizingObject.SetActive(true);
            _leagueFinalizing.PlayForward();
        }

        public void ShowContestResult(long playerRank, string playerName, int prevColor, int currColor, string currName, Texture2D avatar)
        {
            ViewShowing.Dispatch(true);
            // Reverses the finalizing tween to hide it before the result appears.
            _leagueFinalizing.PlayReverse();
            _newContestItem.SetActive(false);
            _prevLeagueItem.SetActive(false);
            _currLeagueItem.SetActive(false);
            _leaguePlaceItem.SetActive(true);
            // Colors arrive one-based, so color 1 selects index 0. Every ColorSwitcher under the
            // rank switcher, including itself, is set.
            foreach (var colorSwitcher in _playerRankColorSwicher.GetComponentsInChildren<ColorSwitcher>())
            {
                colorSwitcher.SetColor(prevColor - 1);
            }
            _playerPlace.SetText(playerRank);
            _playerName.SetText(playerName);
            _playerAvatar.mainTexture = avatar;
            // Saved for ShowNewContestStarted; the league name label is filled now so the next
            // sequence already shows it.
            _currLeagueColor = currColor - 1;
            _currLeagueName.SetText(currName);
            // Resetting to the start values lets the sequence replay from the beginning on each
            // call.
            _leagueResult.SetCurrentValueToStart();
            _leagueResult.PlayForward();
        }

        public void ShowChangeLeague(int prevColor, int currColor, string prevName, string currName)
        {
            ViewShowing.Dispatch(true);
            _newContestItem.SetActive(false);
            _prevLeagueItem.SetActive(true);
            _currLeagueItem.SetActive(true);
            _leaguePlaceItem.SetActive(false);
            foreach (var colorSwitcher in _prevLeagueColorSwicher.GetComponentsInChildren<ColorSwitcher>())
            {
                colorSwitcher.SetColor(prevColor - 1);
            }
            // The current league uses its own switchers with the same one-based to zero-based
            // shift.
            foreach (var colorSwitcher in _currLeagueColorSwicher.GetComponentsInChildren<ColorSwitcher>())
            {
                colorSwitcher.SetColor(currColor - 1);
            }
            _prevLeagueName.SetText(prevName);
            _currLeagueName.SetText(currName);
            _changeLeague.SetCurrentValueToStart();
            _changeLeague.PlayForward();
        }

        public void ShowNewContestStarted()
        {
            ViewShowing.Dispatch(true);
            _newContestItem.SetActive(true);
            _prevLeagueItem.SetActive(false);
            _currLeagueItem.SetActive(true);
            _leaguePlaceItem.SetActive(false);
            foreach (var colorSwitcher in _currLeagueColorSwicher.GetComponentsInChildren<ColorSwitcher>())
            {
                // Uses the color saved by ShowContestResult instead of taking a parameter.
                colorSwitcher.SetColor(_currLeagueColor);
            }
            _newContestStarted.SetCurrentValueToStart();
            _newContestStarted.PlayForward();
        }

        private void OnFinish()
        {
            ViewShowing.Dispatch(false);
        }

        /// <summary>
        /// Stops the four sequence groups, rewinds the tweeners collected in Awake and hides all
        /// items, leaving nothing visible.
        /// </summary>
        public void DisableAll()
        {
            _leagueFinalizing.Stop(true);
            _leagueResult.Stop(true);
            _newContestStarted.Stop(true);
            _changeLeague.Stop(true);
            foreach (var tweener in _tweeners)
            {
                tweener.ResetToBeginning();
            }
            _leagueFinalizingObject.SetActive(false);
            _newContestItem.SetActive(false);
            _prevLeagueItem.SetActive(false);
            _currLeagueItem.SetActive(false);
            _leaguePlaceItem.SetActive(false);
        }
    }
}
