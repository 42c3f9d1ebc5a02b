/*
 * Builds the contest result screen from up to three plates. Each plate is created from its prefab
 * under its mount point on first need and reused on later calls. SetData always updates the result
 * plate. For logged-in players it also fills the rating reward plate, adds the congratulation
 * plate when the reward has a real prize, and repositions the table. Logged-out players get the
 * rating reward plate in its unlogged state. Plate events are raised again as this view's
 * LoginBtnClicked, ShareBtnClicked and ClaimBtnClicked. OnRewardClaimed uses the rating reward
 * plate, so SetData must run first.
 */
using System;
using WELDAZO.Generic.Extensions;
using WELDAZO.Runner.Model.Contests;
using WELDAZO.Unity;
using UnityEngine;
using UnityEngine.Extensions;

namespace WELDAZO.Runner.Views
{
	public class ContestResultView : MonoBehaviour
	{
		[SerializeField] private UITable _mainTable;

		[SerializeField] private Transform _congratulationPlateMountpoint;
		[SerializeField] private GameObject _congratulationPlatePrefab;

		[SerializeField] private Transform _ratingRewardPlateMountpoint;
		[SerializeField] private GameObject _ratingRewardPlatePrefab;

		[SerializeField] private Transform _resultPlateMountpoint;
		[SerializeField] private GameObject _resultPlatePrefab;


		public event Action LoginBtnClicked;

		public event Action ShareBtnClicked;

		public event Action ClaimBtnClicked;

		private ContestRatingRewardPlate _ratePlate;
		private ContestResultPlate _resultPlate;
		private ContestCongratulationPlate _congratPlate;

		public void SetData(bool isLoggedIn, ContestRatingRewardInfo rewardInfo, long? ratePlace, int collectedClovers, DateTime takeRewardBeforeDate, bool rewardClaimed)
		{
			// Each plate and its handlers are created once, so calling SetData again does not
			// subscribe twice.
			if (_resultPlate == null)
			{
				_resultPlate = GameObjectUtils.InstantiatePrefabAndGetComponent<ContestResultPlate>(_resultPlatePrefab, _resultPlateMountpoint);
				_resultPlate.ShareBtnClicked += () => { ShareBtnClicked.Dispatch(); };
				_resultPlate.LoginBtnClicked += () => { LoginBtnClicked.Dispatch(); };
			}

			// On the logged-in path, ShowForLoggedIn sets the result plate again with the same
			// values.
			_resultPlate.Set(isLoggedIn, collectedClovers, ratePlace);

			if (isLoggedIn)
			{
				ShowForLoggedIn(rewardInfo, ratePlace, takeRewardBeforeDate, rewardClaimed, collectedClovers);
			}
			else
			{
				// The logged-out path only updates the rating plate; the table is repositioned
				// here only through OnEnable.
				InitRatePlate(false, rewardInfo, takeRewardBeforeDate, rewardClaimed);
			}
		}

		private void InitRatePlate(bool logged, ContestRatingRewardInfo rewardInfo, DateTime takeRewardBeforeDate, bool rewardClaimed)
		{
			if (_ratePlate == null)
			{
				_ratePlate = GameObjectUtils.InstantiatePrefabAndGetComponent<ContestRatingRewardPlate>(_ratingRewardPlatePrefab, _ratingRewardPlateMountpoint);
				_ratePlate.ClaimButtonClicked += () => { ClaimBtnClicked.Dispatch(); };
			}

			// A null rewardInfo passes a null lot, which a logged-in plate shows as the
			// participation label.
			_ratePlate.Set(logged, rewardInfo == null ? null : rewardInfo.Lot, takeRewardBeforeDate, rewardClaimed);
		}

		private void ShowForLoggedIn(ContestRatingRewardInfo rewardInfo, long? rank, DateTime takeRewardBeforeDate, bool rewardClaimed, int collectedClovers)
		{
			_resultPlate.Set(true, collectedClovers, rank);
			InitRatePlate(true, rewardInfo, takeRewardBeforeDate, rewardClaimed);

			// The congratulation plate appears only for a real prize. An existing plate is left as
			// it is when a later call has no real prize.
			if (rewardInfo != null && rewardInfo.RealPrize != null)
			{
				if (_congratPlate == null)
				{
					_congratPlate = GameObjectUtils.InstantiatePrefabAndGetComponent<ContestCongratulationPlate>(_congratulationPlatePrefab, _congratulationPlateMountpoint);
				}

				_congratPlate.Set(rewardInfo);
			}

			// Lays the table out again after the plates have changed content.
			_mainTable.Reposition();
		}

		public void OnRewardClaimed()
		{
			// Marks the reward as claimed, which also stops the plate's countdown.
			_ratePlate.SetClaim(true);
		}

		private void OnEnable()
		{
			_mainTable.Reposition();
		}
	}
}
