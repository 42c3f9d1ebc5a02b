using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using WELDAZO.Runner.Controllers;

namespace WELDAZO.Runner.Model
{
	/// <summary>
	/// Gifts between friends: the friends one can send a gift to or collect one from, and the
	/// events the menus follow. Each change event carries the state it comes from.
	/// </summary>
	public interface IFriendGiftingState
	{
		event Action<IFriendGiftingState> CanGetGiftChanged;
		event Action<IFriendGiftingState> CanSendGiftsToAnyChanged;
		event Action<IFriendGiftingState> CanMassSendGiftsChanged;

		/// <summary>
		/// The list before the change comes second.
		/// </summary>
		event Action<IFriendGiftingState, ReadOnlyCollection<FriendGiftInfo>> FriendListChanged;

		/// <summary>
		/// The common state before the change comes second.
		/// </summary>
		event Action<IFriendGiftingState, FriendGiftingCommonState> StateChanged;

		event Action<SendGiftResult> SendingGiftFinished;

		/// <summary>
		/// A collected gift, with the action to run once it has been opened (may be null).
		/// </summary>
		event Action<IFriendGiftingState, FriendGift, Action> GiftClaimed;

		bool CanGetGift { get; }
		bool CanSendGiftsToAny { get; }
		bool CanMassSendGifts { get; }
		bool HasUncollectedGifts { get; }
		ReadOnlyCollection<FriendGiftInfo> FriendList { get; }

		/// <summary>
		/// The friends that play without an account and will answer a gift, with the local time of
		/// their answer.
		/// </summary>
		IEnumerable<Tuple<string, DateTime>> AnsweredFakeFriendGiftingTimes { get; }

		CloudSaveController.GiftingSave GetSave();
		void ApplySave(CloudSaveController.GiftingSave save);
		CloudSaveController.GiftingSave MergeSave(CloudSaveController.GiftingSave save);
	}
}
