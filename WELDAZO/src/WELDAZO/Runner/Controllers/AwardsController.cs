/*
 * Tracks achievement-style awards from two config tables: common awards, which unlock levels as a
 * counter passes thresholds, and collect awards, which unlock a level for each full set of
 * collection items held. Configure must run before Init. Init maps each common award's condition
 * to its id, syncs stored progress, and subscribes to inventory, daily-challenge, quest and
 * progress events, plus a per-frame boots-time coroutine. Those events call ProgressAward, which
 * writes progress to Inventory and lets TryUnlockAward raise the unlocked level and dispatch
 * completion signals. TryReceiveReward later turns an unclaimed level into a Toot bag gift opened
 * through IBagGiftOpeningController.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using WELDAZO.Generic.Config;
using WELDAZO.Generic.Extensions;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Model.BagGift;
using WELDAZO.Runner.Model.Config;
using WELDAZO.Runner.Model.DailyChallenge;
using WELDAZO.Runner.Params;
using WELDAZO.Runner.Signals;
using WELDAZO.Runner.Stats;
using WELDAZO.Runner.Views;
using UnityEngine;
using GameAction = WELDAZO.Runner.Model.GameAction;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace WELDAZO.Runner.Controllers
{
	
	public class AwardsController
	{
		/// <summary>
		/// Enum names are cached as strings because progress signals report pickups by name.
		/// </summary>
		private static readonly string PickupTypeShield = PlayerCollisionParams.PickupType.Shield.ToString();

		private static readonly string PickupTypeBoots = PlayerCollisionParams.PickupType.Boots.ToString();

		private static readonly string PickupTypeGloves = PlayerCollisionParams.PickupType.Gloves.ToString();

		private static readonly string PickupTypeCup = PlayerCollisionParams.PickupType.Cup.ToString();

		private static readonly string ItemTypesToots = ItemTypes.Toots.ToString();
		
		/// <summary>
		/// Holds only common awards, one id per condition; collect awards are found by scanning
		/// their CollectionId instead.
		/// </summary>
		private readonly Dictionary<AwardCondition, string> _awardTypeToId = new Dictionary<AwardCondition, string>();

		/// <summary>
		/// Counts quests finished during the current run for OneRunMissions; ResetOneRunAwards sets
		/// it back to zero.
		/// </summary>
		private int _completedQuestsInRun = 0;

		private Dictionary<string, CollectAward> _collectAwards;

		private Dictionary<string, CommonAward> _commonAwards;

		private BagOpeningView _currBagView;

		[Inject]
		public Collections Collections
		{
			private get;
			set;
		}

		[Inject]
		public IDailyChallengeModel DailyChallengeModel
		{
			private get;
			set;
		}

		[Inject]
		public IGameState GameState
		{
			private get;
			set;
		}

		[Inject]
		public IInventory Inventory
		{
			private get;
			set;
		}
		
		[Inject]
		public IProgressManager ProgressManager { private get; set; }

		[Inject]
		public ProgressSignal ProgressSignal
		{
			private get;
			set;
		}

		[Inject]
		public StatsSender StatsSender
		{
			private get;
			set;
		}

		[Inject]
		public ICharacters Characters
		{
			private get;
			set;
		}

		[Inject]
		public SaveDataSignal SaveDataSignal
		{
			private get;
			set;
		}
		
		[Inject]
		public Social.GameServicesController GameServicesController { private get; set; }

		[Inject]
		public IBagGiftOpeningController BagGiftOpeningController { private get; set; }

		[Inject]
		public IGiftGenerator GiftGenerator { private get; set; }

		[Inject]
		public AwardCompleatedSignal AwardCompleatedSignal { private get; set; }

		[Inject]
		public AwardCollectionCompletedSignal AwardCollectionCompletedSignal { private get; set; }
		
		[Inject]
		public IRootUIViewManager UIManager { private get; set; }

		public event Action<Award> RewardReceived;

		/// <summary>
		/// True while any configured award has a level in RecievedLevel that UnlockedRewardLevel
		/// has not yet caught up with, that is, a reward waiting to be claimed.
		/// </summary>
		public bool HasUnlockedAwards
		{
			get;
			private set;
		}

		/// <summary>
		/// Reports coins only when RunCoins exactly equals the threshold of the next level: with
		/// ConditionCount [100, 500] at level 0, this reports at 100 coins, and a run that reaches
		/// 101 without this call at 100 reports nothing.
		/// </summary>
		public void CheckRunAwards()
		{
			string id = null;
			if (!_awardTypeToId.TryGetValue(AwardCondition.FixedRunCoins, out id))
			{
				return;
			}
			AwardProgressData award = this.Inventory.GetAwardProgress(id);
			CommonAward common = this._commonAwards[id];
			if (!award.IsFullCompleted && (int)common.ConditionCount[award.UnlockedRewardLevel] == this.GameState.RunCoins) 
			{
				this.ProgressAward(id, (float)this.GameState.RunCoins, false, false);
			}
		}

		public IEnumerable<CollectAward> GetCollectAwards()
		{
			return this._collectAwards.Values;
		}

		public IEnumerable<CommonAward> GetCommonAwards()
		{
			return this._commonAwards.Values;
		}
		
		/// <summary>
		/// Common awards are checked before collect awards; an id found in neither returns null.
		/// </summary>
		public Award GetAward(string id)
		{
			CommonAward first;
			if (this._commonAwards.TryGetValue(id, out first))
			{
				return first;
			}
			CollectAward collect;
			this._collectAwards.TryGetValue(id, out collect);
			return collect;
		}

		/// <summary>
		/// progress is a 1-based level, so level 3 returns keys[2]; a level past the end of the
		/// array gives an empty string.
		/// </summary>
		public string GetAchievementKey(string id, int progress)
		{
			Award award = GetAward(id);
			if (award == null)
			{
				return string.Empty;
			}
			var keys = award.AchievmentKeysAndroid;
			if(keys.Length < progress)
				return string.Empty;
			
			return keys[progress - 1];
		}

		public void Init()
		{
			foreach (CommonAward award in this._commonAwards.Values)
			{
				CheckLocalizationKey(award.Id, award.HeaderKey);
				for (int i = 0; i < award.ConditionCount.Length; i++)
				{
					CheckLocalizationKey(award.Id, award.GetPluralDescriptionKey(i));
				}
				CheckForExpandingRow(award.ConditionCount, award.Id);
				CheckForExpandingRow(award.GetRewards(), award.Id);
				// Add throws if two common awards share a Condition, or if Init runs a second
				// time.
				this._awardTypeToId.Add(award.Condition, award.Id);
				// A zero amount added to current progress leaves the counter unchanged, but it
				// still runs TryUnlockAward, so levels already earned in saved progress get
				// unlocked at startup.
				this.ProgressAward(award.Id, 0f, false, true);
			}
			foreach (CollectAward award2 in this._collectAwards.Values)
			{
				CheckLocalizationKey(award2.Id, award2.HeaderKey);
				CheckForExpandingRow(award2.GetRewards(), award2.Id);
				this.ProgressAward(award2.Id, 0f, false, true);
			}
			this.RenewAwards();
			this.Inventory.CharacterOwned += this.OnCharacterOwned;
			// Spent items go through the same handler as progress signals, so spending Toots
			// counts toward UseWhistles.
			this.Inventory.SpendItem += delegate(GameAction action, string name, int count)
			{
				this.OnProgressSignal(action, name, count);
			};
			this.Inventory.CollectionItemReceived += this.OnCollectionItemReceived;
			this.DailyChallengeModel.ConsecutiveDaysChanged += delegate(int cnt)
			{
				string id = null;
				if (!this._awardTypeToId.TryGetValue(AwardCondition.DailyInARow, out id))
				{
					return;
				}
				this.ProgressAward(id, (float)cnt, true, false);
			};
			this.ProgressManager.QuestCompleted += OnQuestCompleted;
			this.ProgressSignal.AddListener(OnProgressSignal);
			RunnerContext.MonoInstance.StartCoroutine(CheckTimeAwards());
			CheckAwardsUnlocked();
		}

		public void Configure(params IConfigTable[] configTables)
		{
			// First throws InvalidOperationException if no table of the given type is passed.
			this._commonAwards = configTables.OfType<CommonAwardsTable>().First().GetAwards();
			this._collectAwards = configTables.OfType<CollectAwardsTable>().First().GetAwards();
		}

		private void OnCharacterOwned(string characterName)
		{
			if (this.Characters.IsUnlockedByCollection(characterName))
			{
				string id;
				if (!this._awardTypeToId.TryGetValue(AwardCondition.CharactersOwned, out id))
				{
					return;
				}
				this.ProgressAward(id, 1f, true, true);
			}
		}

		/// <summary>
		/// The first collect award whose CollectionId matches, ignoring case, is tried; if none
		/// matches, the empty id is in neither dictionary and TryUnlockAward unlocks nothing.
		/// </summary>
		private void OnCollectionItemReceived(string item, int count)
		{
			Collection col = this.Collections.GetItemCollection(item);
			string id = string.Empty;
			foreach (CollectAward award in this._collectAwards.Values)
			{
				if (!string.Equals(award.CollectionId, col.Id, StringComparison.OrdinalIgnoreCase))
				{
					continue;
				}
				id = award.Id;
				break;
			}
			this.TryUnlockAward(id);
		}

		/// <summary>
		/// The indexer throws KeyNotFoundException for an id in neither dictionary. Nothing is
		/// recorded once RecievedLevel has reached MaxRewardLevel.
		/// </summary>
		private void ProgressAward(string awardId, float cnt, bool resetMax, bool addToCurrent)
		{
			Award award;
			if (!this._commonAwards.TryGetValue(awardId, out CommonAward value))
			{
				award = this._collectAwards[awardId];
			}
			else
			{
				award = value;
			}
			AwardProgressData progress = this.Inventory.GetAwardProgress(awardId);
			if (award.MaxRewardLevel == progress.RecievedLevel)
			{
				return;
			}
			this.Inventory.SetAwardProgress(awardId, cnt, resetMax, addToCurrent);
			this.TryUnlockAward(awardId);
		}

		public void ResetOneRunAwards()
		{
			this._completedQuestsInRun = 0;
		}

		/// <summary>
		/// A claim is allowed only while RecievedLevel is above UnlockedRewardLevel. The reward
		/// paid is GetReward for the level being claimed, and the claimed level becomes
		/// UnlockedRewardLevel + 1.
		/// </summary>
		public void TryReceiveReward(string awardId)
		{
			Award award;
			if (this._commonAwards.ContainsKey(awardId))
			{
				award = this._commonAwards[awardId];
			}
			else
			{
				award = this._collectAwards[awardId];
			}
			AwardProgressData progress = this.Inventory.GetAwardProgress(awardId);
			bool canGiveReward = false;
			if (award is CommonAward)
			{
				CommonAward common = award as CommonAward;
				if (progress.RecievedLevel > progress.UnlockedRewardLevel)
				{
					canGiveReward = true;
					if (common.ResetProgressAfterClaim)
					{
						// Zeroing the counter makes the next level start from nothing rather than
						// from the amount that earned this one.
						this.Inventory.SetAwardProgress(awardId, 0f, true, false);
					}
				}
			}
			else
			{
				CollectAward collect = award as CollectAward;
				if (progress.RecievedLevel > progress.UnlockedRewardLevel)
				{
					canGiveReward = true;
				}
				// One full set of items is removed only if levels remain after this claim: with
				// MaxRewardLevel 3 the claims at levels 0 and 1 remove items, while the claim at
				// level 2 leaves them, since 3 > 3 fails.
				if (canGiveReward && collect.MaxRewardLevel > progress.UnlockedRewardLevel + 1)
				{
					foreach (Collection.ItemInfo info3 in this.Collections.GetCollection(collect.CollectionId).GetItemsInfo())
					{
						this.Inventory.SetCollectionItems(info3.Id, -info3.NeededCount, true);
					}
				}
			}
			if (canGiveReward)
			{
				BagGift bag = new BagGift();
				bag.Gift = BagGiftType.Toot;
				bag.Name = "Toot";
				bag.Count = award.GetReward(progress.UnlockedRewardLevel);
				bag.Prefab = bag.BagName = "NoBox";
				KeyValuePair<Color, Color> colors = this.GiftGenerator.GetShowParams(bag.Gift.ToString());
				bag.NameColor = colors.Key;
				bag.CountColor = colors.Value;
				this.GameState.AddBagGift(bag);
				int newLevel = progress.UnlockedRewardLevel + 1;
				this.Inventory.ClaimAwardReward(award.Id, newLevel);
				// Progress is saved before the bag view opens; stats, the unlocked flag,
				// RewardReceived and hiding the popup happen only in the callback after opening
				// finishes.
				this.SaveDataSignal.Dispatch();
				this.BagGiftOpeningController.StartOpening(delegate
				{
					this.StatsSender.OnAwardRewardReceived(award.Id, newLevel);
					this.CheckAwardsUnlocked();
					RewardReceived.Dispatch(award);
					this.UIManager.HidePopup<BagOpeningView>();
				}, true);
			}
		}

		private void CheckAwardsUnlocked()
		{
			this.HasUnlockedAwards = false;
			foreach (KeyValuePair<string, AwardProgressData> value in this.Inventory.GetAllAwardProgress())
			{
				if (!this._commonAwards.ContainsKey(value.Key) && !this._collectAwards.ContainsKey(value.Key) || ! (value.Value.UnlockedRewardLevel < value.Value.RecievedLevel))
					continue;
				this.HasUnlockedAwards = true;
				break;
			}
		}

		private static void CheckForExpandingRow(IEnumerable<int> row, string achievId)
		{
			int max = 0;
			foreach (int progress in row)
			{
				if (max < progress)
				{
					max = progress;
				}
			}
		}

		private static void CheckLocalizationKey(string achievId, string key)
		{
			if (!Localization.Exists(key))
			{
			}
		}

		/// <summary>
		/// Runs for the life of the coroutine, one pass per frame. Boots time is added only while
		/// running and not paused, and is reported in minutes once boots stop, so 90 seconds adds
		/// 1.5.
		/// </summary>
		private IEnumerator CheckTimeAwards()
		{
			float bootsTimer = 0f;
			bool checkBoots = false;
			while (true)
			{
				string id;
				if (this._awardTypeToId.TryGetValue(AwardCondition.BootsTime, out id))
				{
					if (this.GameState.IsBootsUsing)
					{
						checkBoots = true;
						if (this.GameState.IsRunning && !this.GameState.IsPaused)
						{
							bootsTimer += Time.deltaTime;
						}
					}
					else if (checkBoots)
					{
						this.ProgressAward(id, bootsTimer / 60f, false, true);
						checkBoots = false;
						bootsTimer = 0f;
					}
				}
				else
				{
					// With no BootsTime award configured, the timer and flag stay cleared.
					bootsTimer = 0f;
					checkBoots = false;
				}
				yield return null;
			}
		}

		/// <summary>
		/// OneRunMissions is considered only when no Missions award exists. It passes the run's
		/// quest count with resetMax set, so the second quest in a run reports 2.
		/// </summary>
		private void OnQuestCompleted(int questId)
		{
			string id = null;
			if (this._awardTypeToId.TryGetValue(AwardCondition.Missions, out id))
			{
				ProgressAward(id, 1, false, true);
			}
			else if (this._awardTypeToId.TryGetValue(AwardCondition.OneRunMissions, out id))
			{
				if (this.GameState.IsRunning)
				{
					this.ProgressAward(id, (float)(this._completedQuestsInRun += 1), true, false);
				}
			}
		}

		private void OnProgressSignal(params ProgressParams[] vals)
		{
			for (int i = 0; i < vals.Length; i++)
			{
				ProgressParams val = vals[i];
				this.OnProgressSignal(val.Action, val.Name, val.Count);
			}
		}

		private void OnProgressSignal(GameAction action, string pick, int count)
		{
			switch (action)
			{
			case GameAction.Collect:
				string id;
				// Pickup names are compared case-sensitively; only Spend compares Toots ignoring
				// case.
				if (PickupTypeShield != null && PickupTypeShield == pick)
				{
					if (this._awardTypeToId.TryGetValue(AwardCondition.Shields, out id))
					{
						this.ProgressAward(id, count, false, true);
					}
				}
				else if ((PickupTypeBoots != null && PickupTypeBoots == pick) || (PickupTypeGloves != null && PickupTypeGloves == pick) || (
					                                                                  PickupTypeCup != null && PickupTypeCup == pick))
				{
					if (this._awardTypeToId.TryGetValue(AwardCondition.Powerups, out id))
					{
						this.ProgressAward(id, count, false, true);
					}
				}
				break;
			case GameAction.Spend:
				if (string.Equals(pick, ItemTypesToots, StringComparison.OrdinalIgnoreCase) && this._awardTypeToId.TryGetValue(AwardCondition.UseWhistles, out id))
				{
					this.ProgressAward(id, count, false, true);
				}
				break;
			}
		}

		/// <summary>
		/// Recomputes two conditions from live state at startup: the current consecutive-day count,
		/// and the number of owned characters unlocked by collection. Awards that reset after claim
		/// are skipped.
		/// </summary>
		private void RenewAwards()
		{
			foreach (CommonAward award in this._commonAwards.Values)
			{
				if (award.ResetProgressAfterClaim)
				{
					continue;
				}
				int completed = 0;
				bool resetMax = false;
				bool needUpdate = false;
				switch (award.Condition)
				{
				case AwardCondition.DailyInARow:
					completed = this.DailyChallengeModel.ConsecutiveDaysCount;
					needUpdate = true;
					break;
				case AwardCondition.CharactersOwned:
					foreach (string characterName in this.Inventory.OwnedCharacters)
					{
						if (this.Characters.IsUnlockedByCollection(characterName))
						{
							completed++;
						}
					}
					resetMax = true;
					needUpdate = true;
					break;
				}
				if (needUpdate)
				{
					this.ProgressAward(award.Id, completed, resetMax, false);
				}
			}
		}

		/// <summary>
		/// Sets nextLvl to the level to unlock; -1 means none. The later clamp and comparison keep
		/// the level at or below MaxRewardLevel and above the current one.
		/// </summary>
		private void TryUnlockAward(string awardId)
		{
			AwardProgressData progress = this.Inventory.GetAwardProgress(awardId);
			int nextLvl = -1;
			Award award = null;
			if (this._commonAwards.ContainsKey(awardId))
			{
				CommonAward common = this._commonAwards[awardId];
				award = common;
				int currProgressLevel = progress.RecievedLevel;
				// The body always returns or breaks, so it runs at most once and a common award
				// gains at most one level per call.
				while ((currProgressLevel < common.ConditionCount.Length))
				{
					// A reset-after-claim award waits for its pending reward to be claimed before
					// unlocking more.
					if (progress.RecievedLevel > progress.UnlockedRewardLevel && common.ResetProgressAfterClaim)
					{
						return;
					}
					// For example, with ConditionCount [10, 50], RecievedLevel 0 and
					// MaxProgressCounter 12, the threshold 10 is met and nextLvl becomes 1.
					int needed = (int)common.ConditionCount[currProgressLevel];
					if (needed > progress.MaxProgressCounter)
					{
						return;
					}
					nextLvl = progress.RecievedLevel + 1;
					string def = string.Format(Localization.Get(common.GetPluralDescriptionKey(progress.UnlockedRewardLevel)), (long)common.ConditionCount[progress.RecievedLevel]);
					// The platform achievement is unlocked in the signal's callback, using the
					// 1-based level key.
					AwardCompleatedSignal.Dispatch(def, (progress.RecievedLevel + 1), delegate
					{
						GameServicesController.UnlockAchievement(GetAchievementKey(awardId, nextLvl));
					});
					break;
				}
			}
			else if (this._collectAwards.ContainsKey(awardId))
			{
				CollectAward collect = this._collectAwards[awardId];
				award = collect;
				int min = int.MaxValue;
				string[] iconNames = new string[4];
				int currIndex = 0;
				foreach (Collection.ItemInfo info in this.Collections.GetCollection(collect.CollectionId).GetItemsInfo())
				{
					// Integer division gives the number of full sets of this item held; the
					// smallest over all items is the number of complete collections.
					int canGive = this.Inventory.GetCollectionItemsCount(info.Id) / info.NeededCount;
					if (canGive < min)
					{
						min = canGive;
					}
					CollectionItem item = this.Collections.GetItem(info.Id);
					iconNames[currIndex++] = item.SpriteName;
				}
				// Unclaimed levels still hold their items, since items are only removed on claim,
				// so those sets are subtracted. For example, RecievedLevel 2 with one unclaimed
				// level and 3 sets held gives 2 + (3 - 1) = 4 before the clamp.
				int mustBe = progress.RecievedLevel - progress.UnlockedRewardLevel;
				if (min > mustBe)
				{
					nextLvl = progress.RecievedLevel + (min - mustBe);
					// The completion popup appears only in the shop or after the run has passed
					// one meter, but the level below is unlocked either way.
					if (this.GameState.InShop || this.GameState.RunMeters > 1f)
					{
						AwardCollectionCompletedSignal.Dispatch(iconNames, nextLvl, delegate
						{
							GameServicesController.UnlockAchievement(GetAchievementKey(awardId, nextLvl));
						});
					}
						
				}
			}
			if (nextLvl == -1)
			{
				return;
			}
			nextLvl = Mathf.Min(nextLvl, award.MaxRewardLevel);
			if (nextLvl <= progress.RecievedLevel)
			{
				return;
			}
			this.Inventory.UnlockAwardLevel(awardId, nextLvl);
			if (nextLvl >= award.MaxRewardLevel)
			{
				this.Inventory.SetAwardCompleted(awardId);
			}
			this.StatsSender.OnAwardUnlocked(awardId, nextLvl);
			this.CheckAwardsUnlocked();
		}
	}
}
