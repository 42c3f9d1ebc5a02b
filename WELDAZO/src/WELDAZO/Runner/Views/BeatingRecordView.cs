/*
 * Plays a queue of HUD states one at a time on two alternating panels from a single coroutine.
 * Callers enqueue states with AddBeatingState. UpdateBeatingState waits until the current panel's
 * tweens are idle, the queue is non-empty and three seconds have passed since the last change,
 * then dequeues and applies the next state. Some states skip that wait. When the contest view has
 * been idle with an empty queue, the coroutine enqueues a return to the plain score.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using WELDAZO.Runner.Controllers;

namespace WELDAZO.Runner.Views {
	public class BeatingRecordView : MonoBehaviour {
		private const float _stateChangeDelay = 3.0f;
		/// <summary>
		/// _scoresIncDelay is roughly how long a long contest count-up should take. _timer1 and
		/// _timer2 are the step intervals for long and short count-ups.
		/// </summary>
		private const float _scoresIncDelay = 1.0f;
		private const float _timer1 = 0.12f;
		private const float _timer2 = 0.2f;

		[SerializeField] private BeatingPanelView _panel01;
		[SerializeField] private BeatingPanelView _panel02;
		public Texture DefaultTexture;

		private HUDBeatingState _currentState;
		private PanelType _panelType;
		private DateTime _lastStateChanged;
		private Coroutine _updateBeatingCoroutine;

		private BeatingPanelView _currentPanel;
		private uint _nextScore;
		private bool _online;
		private Texture _nextAvatar;
		private bool _paused;

		//Hide	Show	TurnScore	TurnContestScore	PlaceDownClose	PlaceDownOpen	PlaceUpClose	PlaceUpOpen
		private enum AnimType { Hide = -1, Show = 0, TurnScore = 11, TurnContestScore = 12, PlaceDownClose = -20, PlaceDownOpen = 20, PlaceUpClose = -22, PlaceUpOpen = 22 }
		private enum PanelType { None, ScorePanel, ContestPanel }
		private readonly Queue<HUDBeatingState> _beatingStates = new Queue<HUDBeatingState>(8);

		private readonly WaitForSeconds _waitOneSecond = new WaitForSeconds(1.0f);
		private readonly WaitForSeconds _waitHalfSecond = new WaitForSeconds(0.5f);
		private readonly WaitForSeconds _waitTimer1 = new WaitForSeconds(_timer1);
		private readonly WaitForSeconds _waitTimer2 = new WaitForSeconds(_timer2);

		public void Awake() {
			_currentPanel = _panel01;
		}

		public void Reset() {
		}

		public void StartRun() {
			_panelType = PanelType.ScorePanel;
			if (_updateBeatingCoroutine == null)
				_updateBeatingCoroutine = StartCoroutine(UpdateBeatingState());
		}

		public void StopRun() {
			if (_updateBeatingCoroutine != null) {
				// Marking paused makes OnEnable restart the coroutine, which then replays
				// _currentState instead of dequeuing a new one.
				_paused = true;
				StopCoroutine(_updateBeatingCoroutine);
				_updateBeatingCoroutine = null;
			}
		}

		public void Stop() {
			// Unlike StopRun, this drops both the queue and the current state, so a restarted
			// coroutine finds nothing to replay.
			_beatingStates.Clear();
			_currentState = null;
			_currentPanel.HidePanel();
			if (_updateBeatingCoroutine != null) {
				StopCoroutine(_updateBeatingCoroutine);
				_updateBeatingCoroutine = null;
			}
		}

		private void OnEnable() {
			if (_paused)
				_updateBeatingCoroutine = StartCoroutine(UpdateBeatingState());
		}
		
		public void Pause(bool pause) {
			// Only a true argument has any effect. Resuming happens through OnEnable or StartRun.
			if (pause && _updateBeatingCoroutine != null) {
				_paused = true;
				StopCoroutine(_updateBeatingCoroutine);
				_updateBeatingCoroutine = null;
			}
		}

		public void UpdateScore(float val) {
			// The float is truncated to a whole score. It is also kept as the value used when the
			// coroutine returns to the score panel.
			_nextScore = (uint)val;
			_currentPanel.UpdateScore(_nextScore);
		}

		public void AddBeatingState(HUDBeatingState state) {
			_beatingStates.Enqueue(state);
		}

		private bool CanShowNextState() {
			return _currentPanel.IsTweenersStopped() && (_beatingStates.Count > 0 && DateTime.UtcNow >= _lastStateChanged.AddSeconds(_stateChangeDelay));
		}

		private void SwichPanels() {
			_currentPanel = _currentPanel == _panel01 ? _panel02 : _panel01;
		}

		public IEnumerator UpdateBeatingState() {
			while (true) {
				while (!CanShowNextState()) {
					if (_paused)
						break;
					// Entries whose ShowingScore reads as negative when cast to int are discarded
					// before they can be shown.
					if (_beatingStates.Count > 0 && (int)_beatingStates.Peek().Params.ShowingScore < 0) {
						_beatingStates.Dequeue();
						continue;
					}
					// A next score while already on the score panel, or a contest score while
					// already on the contest panel, is applied at once without waiting for tweens
					// or the delay.
					if ((_panelType == PanelType.ScorePanel && _beatingStates.Count > 0 && _beatingStates.Peek().State == HUDBeatingStateType.ShowNextScores) ||
					    (_panelType == PanelType.ContestPanel && _beatingStates.Count > 0 && _beatingStates.Peek().State == HUDBeatingStateType.ShowContestScores))
						break;
					// A move up in the contest view waits only one second instead of the full
					// delay.
					if (_panelType == PanelType.ContestPanel && _beatingStates.Count > 0 && _beatingStates.Peek().State == HUDBeatingStateType.ShowContestScoresUpPosition) {
						yield return _waitOneSecond;
						break;
					}
					// Outside score mode, with the queue empty and the delay passed, this queues a
					// ShowNextScores built from the last known score, avatar and online flag.
					if (_panelType != PanelType.ScorePanel && _beatingStates.Count == 0 && DateTime.UtcNow >= _lastStateChanged.AddSeconds(_stateChangeDelay)) {
						var param = new HUDBeatingScoreParams(_nextScore, _online) {Avatar = _nextAvatar};
						var state = new HUDBeatingState(HUDBeatingStateType.ShowNextScores, param);
						AddBeatingState(state);
						break;
					}
					yield return null;
				}

				// After a pause the dequeue is skipped and the flag is cleared, so the state that
				// was current when paused is applied again.
				if (!_paused)
					_currentState = _beatingStates.Dequeue();
				else
					_paused = false;
				_lastStateChanged = DateTime.UtcNow;
				if (_currentState == null)
					continue;
				switch (_currentState.State) {
					case HUDBeatingStateType.ShowScores:
						_panelType = PanelType.ScorePanel;
						_nextScore = _currentState.Params.ShowingScore;
						_nextAvatar = _currentState.Params.Avatar;
						_online = _currentState.Params.Online;
						_currentPanel.ShowScores(_nextScore, _nextAvatar, _online, true);
						break;
					case HUDBeatingStateType.ShowNextScores:
						// Coming from the contest panel, the score is flipped in directly. Within
						// the score panel it goes through the hide-then-show swap.
						var changePanel = _panelType != PanelType.ScorePanel;
						_panelType = PanelType.ScorePanel;
						_nextScore = _currentState.Params.ShowingScore;
						_nextAvatar = _currentState.Params.Avatar;
						_online = _currentState.Params.Online;
						if (changePanel)
							_currentPanel.ShowScores(_nextScore, _nextAvatar, _online);
						else
							_currentPanel.ShowNextScores(_nextScore, _nextAvatar, _online);
						break;
					case HUDBeatingStateType.ShowContestScores:
						var showFirstTweener = _panelType != PanelType.ContestPanel;
						_panelType = PanelType.ContestPanel;
						var param = _currentState.Params as HUDBeatingContestScoreParams;
						_currentPanel.ShowContestScores(param, showFirstTweener);
						// A first entry into contest mode waits half a second for the turn tween
						// before counting.
						var firstDelay = showFirstTweener;
						var scoresCount = (uint)Mathf.Abs((int)(param.ShowingScore - param.ShowingScoreFrom));
						var inc = 1;
						WaitForSeconds waitTimer;
						// Long count-ups use the 0.12 s step with a larger increment. For 100 to
						// 150 the count is 50, and 50 × 0.12 = 6 is over 1, so inc is 6: the label
						// shows 100, 106 … 142, then 150. For 10 to 15, 0.6 is not over 1, so the
						// label steps by 1 every 0.2 s.
						if (scoresCount * _timer1 > _scoresIncDelay) {
							inc = (int)(_timer1 * scoresCount / _scoresIncDelay);
							waitTimer = _waitTimer1;
						} else {
							waitTimer = _waitTimer2;
						}
						var score = (int)param.ShowingScoreFrom;
						var scoreDiff = (int)(param.ShowingScore - param.ShowingScoreFrom);
						var diffSign = System.Math.Sign(scoreDiff);
						while (true) {
							if (!firstDelay) {
								yield return waitTimer;
							} else {
								firstDelay = false;
								yield return _waitHalfSecond;
							}
							var absDiff = Mathf.Abs(score - (long)param.ShowingScore);
							// The exact target is written once the gap is smaller than one step,
							// so an uneven increment never overshoots. Equal from and to values
							// finish on the first pass.
							if (absDiff < inc) {
								_currentPanel.UpdateContestScores((int)param.ShowingScore);
								_currentPanel.ShowLastScoreTweener();
								break;
							} else {
								_currentPanel.UpdateContestScores(score);
								score += inc * diffSign;
							}
						}
						// Restarting the clock here makes the three-second delay count from the
						// end of the count-up.
						_lastStateChanged = DateTime.UtcNow;
						break;
					case HUDBeatingStateType.ShowContestScoresUpPosition:
						_panelType = PanelType.ContestPanel;
						var paramUp = _currentState.Params as HUDBeatingContestScoreParams;
						// The current panel closes and the other one opens with the new rank, so
						// the two panels alternate on each move.
						_currentPanel.PlaceUpClose();
						SwichPanels();
						_currentPanel.PlaceUpOpen(paramUp);
						break;
					case HUDBeatingStateType.ShowContestScoresDownPosition:
						_panelType = PanelType.ContestPanel;
						var paramDown = _currentState.Params as HUDBeatingContestScoreParams;
						_currentPanel.PlaceDownClose();
						SwichPanels();
						_currentPanel.PlaceDownOpen(paramDown);
						break;
				}
			}
		}

	}

}
