/*
 * Drives one panel that shows either a plain score with an avatar or a contest score with a rank,
 * and plays tweens to show, hide, flip and slide it. A caller swaps the shown score through
 * ShowNextScores, which plays the hide tween and parks the new values in fields. OnHideFinished
 * then writes those values and plays the show tweens. IsTweenersStopped lets the caller wait until
 * every animation has ended before it issues the next change.
 */
using System.Linq;
using UnityEngine;

public class BeatingPanelView : MonoBehaviour {
	[SerializeField] private UITexture _avatarTexture;
	[SerializeField] private UILabel _score;
	[SerializeField] private UILabel _contestScore;
	[SerializeField] private UILabel _contestRank;
	[SerializeField] private WELDAZO.Runner.Utility.ColorSwitcher _colorSwicher;
	[SerializeField] private GameObject _contestPlayerOnline;
	[SerializeField] private GameObject _scorePlayerOnline;
	[SerializeField] private UIPlayTween _showTweener;
	[SerializeField] private UIPlayTween _hideTweener;
	[SerializeField] private UIPlayTween _turnScoreTweener;
	[SerializeField] private UIPlayTween _turnContestScoreTweener;
	[SerializeField] private UIPlayTween _placeDownCloseTweener;
	[SerializeField] private UIPlayTween _placeDownOpenTweener;
	[SerializeField] private UIPlayTween _placeUpCloseTweener;
	[SerializeField] private UIPlayTween _placeUpOpenTweener;

	/// <summary>
	/// Looked up in Awake among the contest score label's own tweeners by tween group.
	/// FirstOrDefault leaves them null when no tweener has that group.
	/// </summary>
	private UITweener _scoresTelebonkalkaTweener;
	private UITweener _scoresFinalTelebonkalkaTweener;

	public void Awake() {
		// Registering here ties every completed hide to OnHideFinished, which finishes the
		// deferred swap started by ShowNextScores.
		_hideTweener.onFinished.Add(new EventDelegate(OnHideFinished));
		_scoresTelebonkalkaTweener = _contestScore.GetComponents<UITweener>().FirstOrDefault(tw => tw.tweenGroup == 66);
		_scoresFinalTelebonkalkaTweener = _contestScore.GetComponents<UITweener>().FirstOrDefault(tw => tw.tweenGroup == 666);
	}

	public void UpdateScore(uint val) {
		// While the panel is hiding, incoming updates are dropped, so the label keeps its old
		// value until OnHideFinished writes the parked one.
		if (_hideTweener.IsPlaying())
			return;
		_score.SetText(val);
	}

	public bool IsTweenersStopped() {
		return !_showTweener.IsPlaying() &&
				   !_hideTweener.IsPlaying() &&
				   !_turnScoreTweener.IsPlaying() &&
				   !_turnContestScoreTweener.IsPlaying() &&
				   !_placeDownCloseTweener.IsPlaying() &&
				   !_placeDownOpenTweener.IsPlaying() &&
				   !_placeUpCloseTweener.IsPlaying() &&
					 !_placeUpOpenTweener.IsPlaying();
	}
	
	public void ShowScores(uint score, Texture avatar, bool online, bool show = false) {
		_score.SetText(score);
		_avatarTexture.mainTexture = avatar;
		_scorePlayerOnline.SetActive(online);
		_turnScoreTweener.PlayForward();
		if (show)
			_showTweener.PlayForward();
	}

	/// <summary>
	/// Values parked by ShowNextScores until the hide tween ends. A _nextScore of zero means
	/// nothing is waiting, and the panel stays hidden.
	/// </summary>
	private uint _nextScore;
	private Texture _nextAvatar;
	private bool _online;

	private void OnHideFinished() {
		if (_nextScore > 0) {
			_score.SetText(_nextScore);
			_avatarTexture.mainTexture = _nextAvatar;
			_turnScoreTweener.PlayForward();
			_showTweener.PlayForward();
			_scorePlayerOnline.SetActive(_online);
		}
	}

	public void ShowNextScores(uint score, Texture avatar, bool online) {
		_nextScore = score;
		_nextAvatar = avatar;
		_hideTweener.PlayForward();
		_online = online;
	}

	public void HidePanel() {
		_nextScore = 0;
		// Zeroing _nextScore first means that OnHideFinished shows nothing if it runs after the
		// panel is forced to its hidden end state.
		_hideTweener.SetCurrentValueToEnd();
	}
	
	public void ShowContestScores(WELDAZO.Runner.Controllers.HUDBeatingContestScoreParams param, bool startTweener = true) {
		// Starts the label at ShowingScoreFrom, and the caller then counts it toward the target
		// with UpdateContestScores. Color is lowered by one before it reaches the switcher, so a
		// Color of 1 selects index 0.
		_contestScore.SetText(param.ShowingScoreFrom);
		_contestRank.SetText(param.Rank);
		_contestPlayerOnline.SetActive(param.Online);
		_colorSwicher.SetColor(param.Color - 1);
		_avatarTexture.mainTexture = param.Avatar;
		if (startTweener)
			_turnContestScoreTweener.PlayForward();
	}
	
	public void UpdateContestScores(int value) {
		// Rewinding before playing restarts the tweener on every call, even if its previous run
		// has not ended.
		_scoresTelebonkalkaTweener.ResetToBeginning();
		_scoresTelebonkalkaTweener.PlayForward();
		_contestScore.SetText(value);
	}

	public void ShowLastScoreTweener() {
		_scoresFinalTelebonkalkaTweener.ResetToBeginning();
		_scoresFinalTelebonkalkaTweener.PlayForward();
	}
	
	public void PlaceUpOpen(WELDAZO.Runner.Controllers.HUDBeatingContestScoreParams param) {
		_turnContestScoreTweener.PlayForward();
		// Unlike ShowContestScores, this writes the final ShowingScore directly with no count-up.
		// It plays the open tween on this panel while the caller closes the other one.
		_contestScore.SetText(param.ShowingScore);
		_contestRank.SetText(param.Rank);
		_contestPlayerOnline.SetActive(param.Online);
		_colorSwicher.SetColor(param.Color - 1);
		_avatarTexture.mainTexture = param.Avatar;
		_placeUpOpenTweener.PlayForward();
	}

	public void PlaceUpClose() {
		_placeUpCloseTweener.PlayForward();
	}

	public void PlaceDownOpen(WELDAZO.Runner.Controllers.HUDBeatingContestScoreParams param) {
		_turnContestScoreTweener.PlayForward();
		_contestScore.SetText(param.ShowingScore);
		_contestRank.SetText(param.Rank);
		_contestPlayerOnline.SetActive(param.Online);
		_colorSwicher.SetColor(param.Color - 1);
		_avatarTexture.mainTexture = param.Avatar;
		_placeDownOpenTweener.PlayForward();
	}

	public void PlaceDownClose() {
		_placeDownCloseTweener.PlayForward();
	}
}
