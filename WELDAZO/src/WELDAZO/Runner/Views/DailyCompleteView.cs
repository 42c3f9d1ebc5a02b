/*
 * Shows the reward for a finished daily challenge: SetValues turns on either the mystery-box
 * display or the coins display, and fills in the coin count.
 */
using WELDAZO.Runner.Model;
using DailyChallenge = WELDAZO.Runner.Model.DailyChallenge;
using UnityEngine;

namespace WELDAZO.Runner.Views
{
	public class DailyCompleteView : MonoBehaviour 
	{
		#region Inspector variables
		
		[SerializeField] private GameObject _mysteryBoxRoot;
		[SerializeField] private GameObject _coinsRoot;
		[SerializeField] private UILabel _coinsCountLabel;

		#endregion

		#region Public members

		/// <summary>
		/// For a SuperMysteryBox reward, coinsCount is ignored, and the hidden label keeps whatever
		/// text an earlier call set.
		/// </summary>
		public void SetValues(DailyChallenge.DailyChallengeRewardType rewardType, int coinsCount)
		{
			// Any other reward type hides both roots.
			_mysteryBoxRoot.SetActive(rewardType == DailyChallenge.DailyChallengeRewardType.SuperMysteryBox);
			_coinsRoot.SetActive(rewardType == DailyChallenge.DailyChallengeRewardType.Coins);
			// The count label is set only for coin rewards.
			if(rewardType == DailyChallenge.DailyChallengeRewardType.Coins)
				_coinsCountLabel.SetText(coinsCount);
		}
		#endregion
	}
}
