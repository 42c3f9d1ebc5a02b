/*
 * Runs a level-up screen that first shows the previous rank, quests and power-up duration, then
 * swaps each to its new value while its card flips. SetValues stores both the old and the new
 * values and fills the labels with the old ones. When the rank flip's forward half ends, the rank
 * label switches to the new rank, the flip plays back, quest 1's flip is chained after it, and the
 * power-up bar starts filling. Each quest handler swaps its label the same way and chains the next
 * quest, so quests flip in order 1, 2, 3. OnCollect raises Collect and closes the view.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using WELDAZO.Generic.Extensions;
using WELDAZO.Runner.Level;
using WELDAZO.Runner.UI.NGUI;
using UnityEngine;

namespace WELDAZO.Runner.Views
{
	public class LevelUpView : BaseUIView
	{
		/// <summary>
		/// Raised by OnCollect just before the view closes.
		/// </summary>
		public event Action Collect;
		
		[SerializeField] private UILabel _rankLabel;
		[SerializeField] private UILabel _rankMultLabel;
		[SerializeField] private TweenRotation _rankRotationTweener;
		[SerializeField] private TweenRotation[] _questsRotationTweeners;
		[SerializeField] private UILabel[] _questsLabels;
		[SerializeField] private UISprite[] _questsDoneMarks;

		[SerializeField] private UILabel _powerUpLabel;
		[SerializeField] private UIProgressBar _powerUpProgressBar;
		/// <summary>
		/// Length of the bar fill in seconds of real time, so the game's time scale does not affect
		/// it.
		/// </summary>
		[SerializeField] private float _progressBarAnimDuration;

		[SerializeField] private UISprite _bootsSprite;
		[SerializeField] private UISprite _cupSprite;
		[SerializeField] private UISprite _glovesSprite;

		private int _prevRank;
		private int _prevRankMult;
		private int _currRank;
		private int _currRankMult;
		private List<int> _prevRankQuests;
		private List<int> _currRankQuests;
		private float _prevPowerUpVal;
		private float _currPowerUpVal;
		private float _maxPowerUpVal;

		private bool _rankForwardPlayFinished;
		/// <summary>
		/// One flag per quest, matching the three OnQuestNPlayForwardFinished handlers, so each
		/// quest swaps its label at most once.
		/// </summary>
		private readonly bool[] _questsForwardPlayFinished = new bool[3];

		/// <summary>
		/// Call this before the rank flip finishes, because the flip handlers read the stored
		/// current values. It throws ArgumentOutOfRangeException for any power-up other than Boots,
		/// Cup or Gloves.
		/// </summary>
		public void SetValues(int prevRank, int prevMult, int currRank, int currRankMult, List<int> prevQuests, List<int> currQuests, 
			PowerupType powerUp, float maxPowerUpVal, float prevPowerUpVal, float currPowerUpVal)
		{
			_prevRank = prevRank;
			_prevRankMult = prevMult;
			_prevRankQuests = prevQuests;
			_currRank = currRank;
			_currRankMult = currRankMult;
			_currRankQuests = currQuests;

			_prevPowerUpVal = prevPowerUpVal;
			_currPowerUpVal = currPowerUpVal;
			_maxPowerUpVal = maxPowerUpVal;
			
			SetRankValues(_prevRank, _prevRankMult);
			SetQuestsValues(_prevRankQuests);
			SetPowerUpValues(powerUp);
		}

		public void OnRankPlayForwardFinished()
		{
			// The flag makes any later call do nothing, so the swap and the coroutine start only
			// once.
			if (_rankForwardPlayFinished) return;
			_rankForwardPlayFinished = true;

			SetRankValues(_currRank, _currRankMult);

			// Playing the flip back reveals the new rank; ChainNextTweener then starts quest 1
			// when the reverse ends.
			_rankRotationTweener.PlayReverse();

			ChainNextTweener(_rankRotationTweener, _questsRotationTweeners[0]);

			// The bar fills while the quest cards are still flipping.
			StartCoroutine(ProgressBarCoroutine());
		}

		public void OnQuest1PlayForwardFinished()
		{
			ProcessQuestForwardTweener(0, 1);
		}

		public void OnQuest2PlayForwardFinished()
		{
			ProcessQuestForwardTweener(1, 2);
		}

		public void OnQuest3PlayForwardFinished()
		{
			// -1 marks the last quest, so nothing is chained after it.
			ProcessQuestForwardTweener(2, -1);
		}

		public void OnCollect()
		{
			Collect.Dispatch();
			Close(null);
		}

		public void OnShare()
		{
		}

		/// <summary>
		/// currRankQuests must have an entry at currInd. The label gets the key "MISSION" plus the
		/// quest id, and the done mark is hidden because the new quest is not yet done.
		/// </summary>
		private void ProcessQuestForwardTweener(int currInd, int nextInd)
		{
			if (_questsForwardPlayFinished[currInd]) return;

			_questsLabels[currInd].SetText(Localization.Get("MISSION" + _currRankQuests[currInd]));
			_questsDoneMarks[currInd].enabled = false;
			_questsForwardPlayFinished[currInd] = true;

			_questsRotationTweeners[currInd].PlayReverse();

			if (nextInd >= 0)
			{
				ChainNextTweener(_questsRotationTweeners[currInd], _questsRotationTweeners[nextInd]);
			}
		}

		/// <summary>
		/// The callback is added just as currTweener starts its reverse, so the next card begins
		/// flipping only after this card has turned back.
		/// </summary>
		private void ChainNextTweener(TweenRotation currTweener, TweenRotation nextTweener)
		{
			currTweener.AddOnFinished(delegate
				                          {
					                          currTweener.enabled = false;
					                          nextTweener.PlayForward();
				                          });
		}

		/// <summary>
		/// Lerps the bar from prev/max to curr/max over the duration in real time. Example: prev 5,
		/// curr 10, max 20 gives 0.25 to 0.5, so 0.375 halfway. The label shows the new duration
		/// only after the loop ends.
		/// </summary>
		private IEnumerator ProgressBarCoroutine()
		{
			float startTime = Time.realtimeSinceStartup;
			float progressBarTimer = 0;
			float fromValue = _prevPowerUpVal / _maxPowerUpVal;
			float toValue = _currPowerUpVal / _maxPowerUpVal;
			// With a zero duration the loop is skipped, and only the label is updated.
			while (progressBarTimer + Mathf.Epsilon < _progressBarAnimDuration)
			{
				_powerUpProgressBar.value =  Mathf.Lerp(fromValue, toValue, 
					progressBarTimer / _progressBarAnimDuration);
				progressBarTimer = Time.realtimeSinceStartup - startTime;
				yield return null;
			}

			SetPowerUpLabelValues(_currPowerUpVal);
		}

		#region set power up values
		/// <summary>
		/// Shows the previous duration and bar fill, and turns on one sprite for the given power-up
		/// type.
		/// </summary>
		private void SetPowerUpValues(PowerupType powerUp)
		{
			SetPowerUpLabelValues(_prevPowerUpVal);
			_powerUpProgressBar.value = _prevPowerUpVal / _maxPowerUpVal;

			_bootsSprite.enabled = false;
			_glovesSprite.enabled = false;
			_cupSprite.enabled = false;
			switch (powerUp)
			{
				case PowerupType.Boots:
					_bootsSprite.enabled = true;
					break;
				case PowerupType.Cup:
					_cupSprite.enabled = true;
					break;
				case PowerupType.Gloves:
					_glovesSprite.enabled = true;
					break;
				default:
					throw new ArgumentOutOfRangeException("powerUp", "LevelUpView: bad power up type!");
			}
		}

		/// <summary>
		/// The value is cut to whole seconds, so 7.9 is shown as 7.
		/// </summary>
		private void SetPowerUpLabelValues(float duration)
		{
			_powerUpLabel.SetText(Localization.Get("DURATION") + " - " + (int) duration + Localization.Get("SECONDS"));
		}
		#endregion

		#region set rank values
		private void SetRankValues(int rank, int rankMult)
		{
			// The text is the localized key "RANK" plus the number, so rank 3 reads key "RANK3".
			_rankLabel.SetText(Localization.Get("RANK" + rank));
			_rankMultLabel.SetText("x" + rankMult);
		}
		#endregion

		#region set quests values
		/// <summary>
		/// Only as many labels are set as there are ids, so the list must not have more ids than
		/// there are labels.
		/// </summary>
		private void SetQuestsValues(List<int> questsIds)
		{
			for (int i = 0; i < questsIds.Count; i++)
			{
				_questsLabels[i].SetText(Localization.Get("MISSION" + questsIds[i]));
			}
		}
		#endregion
	}
}
