using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Assets.Scripts.Models.FriendGifting;
using RalneVan;
using RalneVan.Gifts;
using RalneVan.Leaderboards;
using WELDAZO.Generic;
using WELDAZO.Generic.Extensions;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Model.Config;
using WELDAZO.Runner.Model.Contests;
using WELDAZO.Runner.Models;
using WELDAZO.Runner.Views;
using UnityEngine;

namespace WELDAZO.Runner.Controllers
{
	/// <summary>
	/// Gifts between the player and the friends of the friends leaderboard, and the football
	/// players standing in for friends ("FAKE_" ids). A gift is drawn by weight from
	/// FriendGifting.GiftList (a time reward kind) and sent through the SDK; a friend who got one
	/// can be sent the same gift again only after GiftCooldownHours. A stand-in answers a gift
	/// with one of its own some time later. Gifts received wait until the player collects them.
	/// </summary>
	public class FriendGiftingController : IFriendGiftingState
	{
		private const float FakeAnswerMinMinutes = 30f;
		private const float FakeAnswerMaxMinutes = 240f;
		private const float RefreshPeriod = 1f;

		private FriendGiftingStatusSaving _statuses;
		private FakeGiftingProgressSaving _fakeAnswers;
		private ReceivedFriendGiftsSaving _received;
		private readonly Dictionary<string, IGift> _receivedSdkGifts = new Dictionary<string, IGift>();
		private Dictionary<string, int> _gifts = new Dictionary<string, int>();
		private float _cooldownHours;
		private ReadOnlyCollection<FriendGiftInfo> _friendList = new ReadOnlyCollection<FriendGiftInfo>(new List<FriendGiftInfo>());
		private FriendGiftingCommonState _state = FriendGiftingCommonState.Ready;
		private bool _canGetGift;
		private bool _canSendGiftsToAny;

		#region Injections

		[Inject]
		public ILeaderboardController LeaderboardController { private get; set; }

		[Inject]
		public ContestMedalsRegistry ContestMedalsRegistry { private get; set; }

		[Inject]
		public IRunnerConfig Config { private get; set; }

		#endregion

		#region Events

		public event Action<IFriendGiftingState> CanGetGiftChanged;
		public event Action<IFriendGiftingState> CanSendGiftsToAnyChanged;
		public event Action<IFriendGiftingState> CanMassSendGiftsChanged;
		public event Action<IFriendGiftingState, ReadOnlyCollection<FriendGiftInfo>> FriendListChanged;
		public event Action<IFriendGiftingState, FriendGiftingCommonState> StateChanged;
		public event Action<SendGiftResult> SendingGiftFinished;
		public event Action<IFriendGiftingState, FriendGift, Action> GiftClaimed;

		#endregion

		#region Properties

		public bool CanGetGift
		{
			get { return _canGetGift; }
		}

		public bool CanSendGiftsToAny
		{
			get { return _canSendGiftsToAny; }
		}

		public bool CanMassSendGifts
		{
			get { return _canSendGiftsToAny && _state == FriendGiftingCommonState.Ready; }
		}

		public bool HasUncollectedGifts
		{
			get { return _received != null && _received.Count > 0; }
		}

		public ReadOnlyCollection<FriendGiftInfo> FriendList
		{
			get { return _friendList; }
		}

		public IEnumerable<Tuple<string, DateTime>> AnsweredFakeFriendGiftingTimes
		{
			get
			{
				if (_fakeAnswers == null)
				{
					return Enumerable.Empty<Tuple<string, DateTime>>();
				}
				return _fakeAnswers.Keys.ToList()
					.Select(id => Tuple.New(FriendName(id), _fakeAnswers[id]));
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// The savings keep themselves through the game's coroutine host, so they are made once
		/// injection is done; the rest waits for the config.
		/// </summary>
		[PostConstruct]
		public void PostConstruct()
		{
			_statuses = new FriendGiftingStatusSaving();
			_fakeAnswers = new FakeGiftingProgressSaving();
			_received = new ReceivedFriendGiftsSaving();
			RunnerContext.MonoInstance.StartCoroutine(Run());
		}

		public CloudSaveController.GiftingSave GetSave()
		{
			return new CloudSaveController.GiftingSave { GiftingStatuses = _statuses.GetSave() };
		}

		public void ApplySave(CloudSaveController.GiftingSave save)
		{
			if (save != null)
			{
				_statuses.ApplySave(save.GiftingStatuses);
				Refresh();
			}
		}

		public CloudSaveController.GiftingSave MergeSave(CloudSaveController.GiftingSave save)
		{
			return new CloudSaveController.GiftingSave { GiftingStatuses = _statuses.MergeSave(save == null ? null : save.GiftingStatuses) };
		}

		private IEnumerator Run()
		{
			while (!Config.IsInited)
			{
				yield return null;
			}
			var giftsTable = Config.GetTable<FriendGiftsConfigTable>();
			var settings = Config.GetTable<FriendGiftingConfigTable>();
			while (giftsTable == null || settings == null)
			{
				yield return null;
				giftsTable = Config.GetTable<FriendGiftsConfigTable>();
				settings = Config.GetTable<FriendGiftingConfigTable>();
			}
			_gifts = new Dictionary<string, int>(giftsTable.Gifts);
			_cooldownHours = settings.GiftCooldownHours;

			FriendGiftingPlaceView.SendGiftRequested += SendGift;
			FriendGiftingPlaceView.GetGiftRequested += ClaimGift;
			FriendGiftingView.SendGiftsRequested += SendGiftsToAll;
			LeaderboardController.FriendsRatesReceived += UpdateFriendList;
			UpdateFriendList();

			var period = new WaitForSeconds(RefreshPeriod);
			while (true)
			{
				DeliverFakeAnswers();
				Refresh();
				yield return period;
			}
		}

		/// <summary>
		/// The friends of the leaderboard but the player, then the stand-ins.
		/// </summary>
		private void UpdateFriendList()
		{
			var playerId = SdkMain.Accounts.MainAccount == null ? null : SdkMain.Accounts.MainAccount.User.Id;
			var friends = (LeaderboardController.FriendsRates ?? new IScore[0]).Where(s => s.Player.Id != playerId).ToList();
			var fakes = (LeaderboardController.FakeRates ?? new IScore[0]).ToList();

			_statuses.Init(fakes.Select(s => s.Player.Id), _gifts.Keys);
			var from = _friendList;
			_friendList = new ReadOnlyCollection<FriendGiftInfo>(friends.Select(s => ToInfo(s, false)).Concat(fakes.Select(s => ToInfo(s, true))).ToList());
			FriendListChanged.Dispatch(this, from);

			RequestSdkState(friends.Select(s => s.Player.Id).ToList());
			Refresh();
		}

		private FriendGiftInfo ToInfo(IScore score, bool fake)
		{
			var avatar = LeaderboardController.GetAvatar(score.Player.Id, score.Player.GetAvatarURL());
			var medals = ContestMedalsRegistry.ConvertToSprites(score.Player.GetMedals());
			return new FriendGiftInfo(score, avatar, medals, ReceivedGift, IsAbleToGifting, GiftingCooldown) { IsFake = fake };
		}

		/// <summary>
		/// Asks the SDK which friends may be sent each gift, and for the gifts sent to the player.
		/// </summary>
		private void RequestSdkState(List<string> friendIds)
		{
			if (!SdkMain.Accounts.IsAuthenticated)
			{
				return;
			}
			if (friendIds.Count > 0)
			{
				foreach (var giftId in _gifts.Keys.ToList())
				{
					var id = giftId;
					SdkMain.Gifts.RequestRecipientsStatus(id, friendIds).NotifyWhenSuccess(task =>
					{
						foreach (var status in task.Result)
						{
							_statuses.UpdateGiftingStatus(status, id, DateTime.UtcNow);
						}
						Refresh();
					});
				}
			}
			SdkMain.Gifts.RequestGifts().NotifyWhenSuccess(task =>
			{
				foreach (var gift in task.Result.Where(g => g.Sender != null))
				{
					_receivedSdkGifts[gift.Sender.Id] = gift;
					_received[gift.Sender.Id] = gift.BundleId;
				}
				Refresh();
			});
		}

		private string ReceivedGift(string friendId)
		{
			string gift;
			return _received.TryGetValue(friendId, out gift) ? gift : null;
		}

		private bool IsAbleToGifting(string friendId)
		{
			return _statuses.GetGiftingAvailable(friendId, DateTime.UtcNow);
		}

		private float GiftingCooldown(string friendId)
		{
			return _statuses.GetGiftingCooldown(friendId, DateTime.UtcNow);
		}

		private void SendGiftsToAll()
		{
			var friends = _friendList.Where(f => IsAbleToGifting(f.PlayerUid) && !f.SendingInProgress).ToList();
			if (friends.Count == 0)
			{
				return;
			}
			SetState(FriendGiftingCommonState.MassSending);
			var left = friends.Count;
			foreach (var friend in friends)
			{
				Send(friend, () =>
				{
					if (--left == 0)
					{
						SetState(FriendGiftingCommonState.Ready);
					}
				});
			}
		}

		private void SendGift(string friendId)
		{
			var friend = _friendList.FirstOrDefault(f => f.PlayerUid == friendId);
			if (friend != null && IsAbleToGifting(friendId) && !friend.SendingInProgress)
			{
				Send(friend, null);
			}
		}

		/// <summary>
		/// A stand-in takes the gift at once and answers later; a friend's gift goes through the
		/// SDK, which needs the network and a signed-in account.
		/// </summary>
		private void Send(FriendGiftInfo friend, Action done)
		{
			var giftId = DrawGift();
			if (friend.IsFake)
			{
				OnGiftSent(friend.PlayerUid, giftId);
				_fakeAnswers[friend.PlayerUid] = DateTime.Now.AddMinutes(RandomUtils.Range(FakeAnswerMinMinutes, FakeAnswerMaxMinutes));
				Finish(SendGiftResult.Success, done);
				return;
			}
			if (!SdkMain.Reachability.IsBratetorReachable())
			{
				Finish(SendGiftResult.NoInternet, done);
				return;
			}
			if (!SdkMain.Accounts.IsAuthenticated)
			{
				Finish(SendGiftResult.NoLogin, done);
				return;
			}
			friend.SendingInProgress = true;
			SdkMain.Gifts.SendGift(giftId, friend.PlayerUid).NotifyWhenFinished(task =>
			{
				friend.SendingInProgress = false;
				if (task.Success)
				{
					OnGiftSent(friend.PlayerUid, giftId);
				}
				Finish(task.Success ? SendGiftResult.Success : SendGiftResult.Error, done);
			});
		}

		private void OnGiftSent(string friendId, string giftId)
		{
			_statuses.UpdateGiftingStatus(friendId, giftId, false, DateTime.UtcNow.AddHours(_cooldownHours));
		}

		private void Finish(SendGiftResult result, Action done)
		{
			SendingGiftFinished.Dispatch(result);
			done.Dispatch();
			Refresh();
		}

		/// <summary>
		/// Collects the friend's gift: the SDK is told it was taken, and its reward handed on.
		/// </summary>
		private void ClaimGift(string friendId)
		{
			string giftId;
			if (!_received.TryGetValue(friendId, out giftId))
			{
				return;
			}
			_received.Remove(friendId);
			IGift sdkGift;
			if (_receivedSdkGifts.TryGetValue(friendId, out sdkGift))
			{
				_receivedSdkGifts.Remove(friendId);
				SdkMain.Gifts.ConsumeGift(sdkGift.Id);
			}
			GiftClaimed.Dispatch(this, new FriendGift((TimeRewardType)Enum.Parse(typeof(TimeRewardType), giftId), 1), null);
			Refresh();
		}

		/// <summary>
		/// A stand-in whose answer time has come has sent its gift.
		/// </summary>
		private void DeliverFakeAnswers()
		{
			var now = DateTime.Now;
			foreach (var friendId in _fakeAnswers.Keys.Where(id => _fakeAnswers[id] <= now).ToList())
			{
				_fakeAnswers.Remove(friendId);
				_received[friendId] = DrawGift();
			}
		}

		private string DrawGift()
		{
			return RandomUtils.GetRandomWeightedValue(_gifts.Select(g => Tuple.New(g.Key, g.Value)));
		}

		private string FriendName(string friendId)
		{
			var friend = _friendList.FirstOrDefault(f => f.PlayerUid == friendId);
			return friend != null ? friend.PlayerName : friendId;
		}

		private void SetState(FriendGiftingCommonState state)
		{
			var from = _state;
			_state = state;
			StateChanged.Dispatch(this, from);
			CanMassSendGiftsChanged.Dispatch(this);
		}

		/// <summary>
		/// Cooldowns run out and gifts come and go, so the flags are worked out again and their
		/// events raised when they change.
		/// </summary>
		private void Refresh()
		{
			var canGetGift = _received.Count > 0;
			var canSend = _friendList.Any(f => IsAbleToGifting(f.PlayerUid));
			if (canGetGift != _canGetGift)
			{
				_canGetGift = canGetGift;
				CanGetGiftChanged.Dispatch(this);
			}
			if (canSend != _canSendGiftsToAny)
			{
				_canSendGiftsToAny = canSend;
				CanSendGiftsToAnyChanged.Dispatch(this);
				CanMassSendGiftsChanged.Dispatch(this);
			}
		}

		#endregion
	}
}
