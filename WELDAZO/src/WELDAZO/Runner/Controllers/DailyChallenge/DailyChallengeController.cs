namespace WELDAZO.Runner.Controllers.DailyChallenge
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using WELDAZO.Runner.Level;
	using WELDAZO.Runner.Model;
	using WELDAZO.Runner.Model.BagGift;
	using WELDAZO.Runner.Model.DailyChallenge;
	using WELDAZO.Runner.Signals;
	using WELDAZO.Runner.Stats;

	/// <summary>
	/// One word a day: its letters lie on the track in order and the next one to pick up is shown.
	/// Spelling the whole word completes the day, adds it to the streak and gives the streak's
	/// reward. A new day brings the next word; the streak goes on only if the day before was
	/// completed, else it starts again from zero.
	/// </summary>
	public class DailyChallengeController : IDailyChallengeController
	{
		private Func<DateTime> _now = () => DateTime.Now;

		#region Injections

		[Inject]
		public IDailyChallengeModel Model { private get; set; }

		[Inject]
		public IInventory Inventory { private get; set; }

		[Inject]
		public IGameState GameState { private get; set; }

		[Inject]
		public IGiftGenerator GiftGenerator { private get; set; }

		[Inject]
		public StatsSender StatsSender { private get; set; }

		[Inject]
		public DailyChallengeStateChangedSignal StateChangedSignal { private get; set; }

		[Inject]
		public DailyChallengeObjectsUpdatedSignal ObjectsUpdatedSignal { private get; set; }

		#endregion Injections

		#region Methods

		public void Init(Func<DateTime> now)
		{
			_now = now;
			ObjectsUpdatedSignal.AddListener(OnObjectsUpdated);
			TryToRotateDailies();
		}

		public void TryToRotateDailies()
		{
			var today = _now().Date;
			var lastDay = Model.LastCheckTime.Date;
			if (lastDay == today)
			{
				return;
			}

			// The streak survives only a completed yesterday.
			if (!(Model.CurrentChallengeCompleted && lastDay == today.AddDays(-1)) && Model.ConsecutiveDaysCount != 0)
			{
				Model.SetConsecutiveDaysCount(0);
			}

			Model.CurrentWordID = NextWordID();
			Model.DailyProgress = 0;
			Model.LastCheckTime = today;
			Model.SaveData();
		}

		public IDailyChallengeInfo GetDailyChallengeInfo()
		{
			var now = _now();
			var completed = Model.CurrentChallengeCompleted;
			return new DailyChallengeInfo
			{
				ConsecutiveDaysCount = Model.ConsecutiveDaysCount,
				IsCompleted = completed,
				Progress = Model.DailyProgress,
				RewardID = Model.GetReward(Model.ConsecutiveDaysCount + 1).ID,
				IssuedRewardID = completed && Model.ConsecutiveDaysCount > 0 ? Model.GetReward(Model.ConsecutiveDaysCount).ID : 0,
				Rewards = Model.Rewards,
				SecondsToNextChallenge = (long)(now.Date.AddDays(1) - now).TotalSeconds,
				Word = Model.CurrentWord
			};
		}

		/// <summary>
		/// Only the next letter of the word counts; the last one completes the day.
		/// </summary>
		public void ProcessPickup(char letter)
		{
			if (Model.CurrentChallengeCompleted || char.ToUpperInvariant(letter) != Model.NextLetter)
			{
				return;
			}

			Model.DailyProgress++;
			if (Model.CurrentChallengeCompleted)
			{
				Model.SetConsecutiveDaysCount(Model.ConsecutiveDaysCount + 1);
				GiveReward(Model.GetReward(Model.ConsecutiveDaysCount));
				StatsSender.OnDailyChallengeCompleted(Model.ConsecutiveDaysCount);
			}
			Model.SaveData();

			StateChangedSignal.Dispatch(GetDailyChallengeInfo());
		}

		private void GiveReward(DailyChallengeRewardInfo reward)
		{
			switch (reward.Type)
			{
				case DailyChallengeRewardType.Coins:
					Inventory.Coins += reward.CoinsQuantity;
					break;
				case DailyChallengeRewardType.SuperMysteryBox:
					GameState.AddBagGift(GiftGenerator.NextGift(reward.GetRandomBoxID()));
					break;
			}
		}

		/// <summary>
		/// The word after the current one in ID order, back to the first after the last.
		/// </summary>
		private int NextWordID()
		{
			var ids = Model.Words.Keys.OrderBy(id => id).ToList();
			if (ids.Count == 0)
			{
				return -1;
			}
			var later = ids.Where(id => id > Model.CurrentWordID).ToList();
			return later.Count > 0 ? later[0] : ids[0];
		}

		/// <summary>
		/// The letter pickups on the track always show the next letter to collect; none once the
		/// word is done.
		/// </summary>
		private void OnObjectsUpdated(IEnumerable<DailyChallengeCompositeObject> objects)
		{
			var letter = Model.NextLetter;
			foreach (var dailyObject in objects)
			{
				if (dailyObject.Letter != letter)
				{
					dailyObject.Letter = letter;
				}
			}
		}

		#endregion Methods
	}
}
