/*
 * Drives the friend-gifting panel. It fills the friend list from an IFriendGiftingState and shows
 * one top button: send-to-all, Facebook invite or Facebook login, chosen from that state and the
 * Facebook SDK's login and init status. Assigning State moves the event subscriptions to the new
 * state and redraws. OnEnable and OnDisable add and remove the subscriptions, and when no button
 * is shown, the list's top-button space collapses.
 */
using System;
using System.Collections.ObjectModel;
using Facebook.Unity;
using WELDAZO.Generic;
using WELDAZO.Generic.Extensions;
using WELDAZO.Runner.Model;
using WELDAZO.Unity.Extensions;
using UnityEngine;

namespace WELDAZO.Runner.Views
{
	public class FriendGiftingView : MonoBehaviour
	{
		private enum TopButtonState
		{
			None,
			Login,
			Invite,
			Send
		}

		[SerializeField]
		private FriendGiftingList _griendGiftingList;

		[SerializeField]
		private GameObject _sendGiftsButton;

		[SerializeField]
		private GameObject _appInviteButton;

		[SerializeField]
		private GameObject _loginButton;

		private IFriendGiftingState _state;

		public static event Action SendGiftsRequested;

		public IFriendGiftingState State
		{
			set
			{
				if (_state != value)
				{
					IFriendGiftingState state = _state;
					_state = value;
					UpdateState(state, value);
				}
			}
		}

		public void UpdateView()
		{
			UpdateTopButton(_state);
			OnFriendListChanged(_state, null);
		}

		private void UpdateState(IFriendGiftingState from, IFriendGiftingState to)
		{
			if (from != null)
			{
				from.CanMassSendGiftsChanged -= OnCanMassSendGiftsChanged;
				from.FriendListChanged -= OnFriendListChanged;
				from.StateChanged -= OnStateChanged;
			}
			UpdateTopButton(to);
			OnFriendListChanged(to, null);
			if (to != null)
			{
				to.CanMassSendGiftsChanged += OnCanMassSendGiftsChanged;
				to.FriendListChanged += OnFriendListChanged;
				to.StateChanged += OnStateChanged;
			}
		}

		private void OnCanMassSendGiftsChanged(IFriendGiftingState source)
		{
			UpdateTopButton(source);
		}

		/// <summary>
		/// The previous-list argument is ignored; a null source fills the list empty.
		/// </summary>
		private void OnFriendListChanged(IFriendGiftingState source, ReadOnlyCollection<FriendGiftInfo> from)
		{
			_griendGiftingList.Fill((source == null) ? null : source.FriendList);
		}

		private void OnStateChanged(IFriendGiftingState state, FriendGiftingCommonState commonState)
		{
			UpdateTopButton(state);
		}

		private void UpdateTopButton(IFriendGiftingState source)
		{
			TopButtonState topButtonState = DetermineTopButtonState(source);
			_loginButton.SetActive(topButtonState == TopButtonState.Login);
			_appInviteButton.SetActive(topButtonState == TopButtonState.Invite);
			_sendGiftsButton.SetActive(topButtonState == TopButtonState.Send);
			_griendGiftingList.IsTopButtonEnabled = (topButtonState != TopButtonState.None);
		}

		/// <summary>
		/// Mass send comes first, even when not logged in; then invite if logged in, then login if
		/// the SDK is initialized. A null state or an uninitialized SDK gives None.
		/// </summary>
		private TopButtonState DetermineTopButtonState(IFriendGiftingState source)
		{
			if (source != null)
			{
				if (source.CanMassSendGifts)
				{
					return TopButtonState.Send;
				}
				if (FB.IsLoggedIn)
				{
					return TopButtonState.Invite;
				}
				if (FB.IsInitialized)
				{
					return TopButtonState.Login;
				}
			}
			return TopButtonState.None;
		}

		public void OnSendGifts()
		{
			FriendGiftingView.SendGiftsRequested.Dispatch();
		}

		private void OnEnable()
		{
			// Resubscribes and redraws on enable; passing the current state as the old state
			// removes any earlier subscription first.
			UpdateState(_state, _state);
		}

		private void OnDisable()
		{
			if (_state != null)
			{
				_state.CanMassSendGiftsChanged -= OnCanMassSendGiftsChanged;
				_state.FriendListChanged -= OnFriendListChanged;
				_state.StateChanged -= OnStateChanged;
			}
		}
	}
}
