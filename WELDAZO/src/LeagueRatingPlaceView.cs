/*
 * Shows one row of a league rating table and switches it between two forms. SetData shows a player
 * record: name, rank, avatar, medal, points, online mark and background highlights. SetDots hides
 * all of that and shows only a dots placeholder. Points caches its value and refreshes the label
 * only when the value changes, and OnEnable refreshes it again. The fade state is kept in
 * _isOutOfFade so that SetData can restore it without animating after the row is refilled.
 * FadeForTranslate animates it instead.
 */
using System.Collections;
using System.Linq;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Utility;
using WELDAZO.Unity.Extensions;
using UnityEngine;

public class LeagueRatingPlaceView : MonoBehaviour
{
    [SerializeField]
    private ColorSwitcher[] _colorSwicher;

    [SerializeField]
    private GameObject _prizeRankBG;

    [SerializeField]
    private GameObject _evenPositionBG;

    [SerializeField]
    private GameObject _oddPositionBG;

    [SerializeField]
    private GameObject _onlineMark;

    [SerializeField]
    private GameObject _dots;

    [SerializeField]
    private GameObject _ballIcon;

    [SerializeField]
    private UILabel _points;

    [SerializeField]
    private UITexture _avatar;

    [SerializeField]
    private UILabel _name;

    [SerializeField]
    private UILabel _rank;

    [SerializeField]
    private GameObject _selectedBG;

    [SerializeField]
    private Transform _pointsIcon;

    [SerializeField]
    private TweenScale _iconPulse;

    [SerializeField]
    private UIPlayTween _scoreGrowing;

    [SerializeField]
    private UIPlayTween _fade;

    [SerializeField]
    private UISprite _medal;

    /// <summary>
    /// The last requested fade direction, which SetData restores so a reused row keeps its faded or
    /// visible look.
    /// </summary>
    private bool _isOutOfFade;

    private int _pointsVal;
    public int Points
    {
        get { return _pointsVal; }
        set
        {
            // Skipping equal values avoids rewriting the label text on every SetData call when the
            // score has not changed.
            if (_pointsVal == value) return;
            _pointsVal = value;
            UpdatePoints();
        }
    }

    public Transform PointsIcon
    {
        get { return _pointsIcon; }
    }

    public UILabel PointsLabel
    {
        get { return _points; }
    }

    public TweenScale DestinyIconPulse
    {
        get { return _iconPulse; }
    }

    private void OnEnable()
    {
        // The label may have been written while disabled, so enabling shows the cached value
        // again.
        UpdatePoints();
    }

    /// <summary>
    /// The ball icon, dots and parity backgrounds are optional, so each is null-checked; name,
    /// rank, points and avatar must be assigned.
    /// </summary>
    public void SetDots(bool oddPosition = false)
    {
        if (_ballIcon != null)
            _ballIcon.SetActive(false);

        _name.gameObject.SetActive(false);
        _rank.gameObject.SetActive(false);
        _points.gameObject.SetActive(false);

        // The avatar's parent is toggled, so any frame around the avatar is hidden along with it.
        _avatar.transform.parent.gameObject.SetActive(false);

        if (_dots != null)
            _dots.SetActive(true);

        if (_oddPositionBG)
            _oddPositionBG.SetActive(oddPosition);

        if (_evenPositionBG)
            _evenPositionBG.SetActive(!oddPosition);
    }

    /// <summary>
    /// The color argument is one-based: 0 or less leaves the switchers as they are, and 3 becomes
    /// index 2 for every ColorSwitcher.
    /// </summary>
    public void SetData(RatingPlaceRecordInfo recordInfo, int color, bool prizeRank = false, bool oddPosition = false)
    {
        if (color > 0)
        {
            color--;

            foreach (ColorSwitcher t in _colorSwicher)
            {
                t.SetColor(color);
            }
        }

        if (_ballIcon != null)
            _ballIcon.SetActive(true);

        _name.gameObject.SetActive(true);
        _rank.gameObject.SetActive(true);
        _points.gameObject.SetActive(true);

        _avatar.transform.parent.gameObject.SetActive(true);

        if (_dots != null)
            _dots.SetActive(false);
            
        _avatar.mainTexture = recordInfo.Avatar;
        _name.text = recordInfo.PlayerName;
        _rank.text = recordInfo.Rank.ToString();
        _onlineMark.SetActive(recordInfo.Online);
        // The first medal name is used as the sprite, and a record with no medals falls back to
        // the "GUI_empty" sprite.
        _medal.spriteName = recordInfo.Medals.FirstOrDefault() ?? "GUI_empty";
        _medal.MakePixelPerfect();
        // The record value is cast to int, so any fraction is dropped, e.g. 12.9 shows as 12.
        Points = (int) recordInfo.Value;
        _prizeRankBG.SetActive(prizeRank);
        _selectedBG.SetActive(recordInfo.IsPlayerRecord);

        if (_oddPositionBG)
            _oddPositionBG.SetActive(oddPosition);

        if (_evenPositionBG)
            _evenPositionBG.SetActive(!oddPosition);

        // Reapplies the current fade state without animating, because the refilled row may come
        // from a pool in another state.
        SetFadeStartState(_isOutOfFade);
    }

    /// <summary>
    /// Unlike SetFadeStartState, this plays the fade tween, and it records the direction so that a
    /// later SetData keeps it.
    /// </summary>
    public void FadeForTranslate(bool Out)
    {
        _isOutOfFade = Out;

        if (_fade)
            _fade.Play(Out);
    }

    /// <summary>
    /// Forces the row back to its visible, non-faded state and removes the prize-rank highlight.
    /// </summary>
    public void ResetPrizeRank()
    {
        SetFadeStartState(false);
        _prizeRankBG.SetActive(false);
    }

    public void PlayScoreGrowing(float duration)
    {
        // The coroutine is stopped by its string name, which only works because it was also
        // started by name. A second call therefore restarts the timing instead of running two
        // loops.
        StopCoroutine("ScoreGrowing");
        StartCoroutine("ScoreGrowing", duration);
    }

    private IEnumerator ScoreGrowing(float duration)
    {
        _scoreGrowing.PlayForward();
        // Waits at least the given duration, then also waits for the tween to finish if it is
        // still running. After that it rewinds the tween to its start values so it can be
        // replayed.
        yield return new WaitForSeconds(duration);

        while (_scoreGrowing.IsPlaying())
            yield return null;

        _scoreGrowing.Stop(false);
        _scoreGrowing.SetCurrentValueToStart();
    }

    /// <summary>
    /// Plays away from the target state and resets at once to that play's beginning, which is the
    /// target state, so it sets the state without animating.
    /// </summary>
    private void SetFadeStartState(bool outOfAlpha)
    {
        _isOutOfFade = outOfAlpha;

        if (_fade)
        {
            _fade.Play(!outOfAlpha);
            _fade.Stop(true);
        }
    }

    /// <summary>
    /// The label is optional here, so points can be set on rows that have none.
    /// </summary>
    private void UpdatePoints()
    {
        if (_points)
            _points.SetText(_pointsVal.ToString());
    }
}
