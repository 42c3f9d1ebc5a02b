/*
 * Keeps a single Note flag that is true while the injected friend-gifting state allows sending
 * gifts to someone or getting one. NoteChanged is raised only when the flag actually flips.
 * NoteHasBeenSeen clears the flag until the state's next change event recomputes it.
 */
using System;
using WELDAZO.Generic;
using WELDAZO.Generic.Extensions;
using WELDAZO.Runner.Model;

namespace WELDAZO.Runner.Views
{
	public class FriendGiftingCanSendGiftsNotifier
	{
		private IFriendGiftingState _friendGifting;

		private bool _note;

		public event Action<FriendGiftingCanSendGiftsNotifier> NoteChanged;

		[Inject]
		public IFriendGiftingState FriendGifting
		{
			set
			{
				// Moves both event subscriptions from the old state to the new one and recomputes
				// Note at once, so a null state gives false.
				if (_friendGifting != value)
				{
					if (_friendGifting != null)
					{
						_friendGifting.CanSendGiftsToAnyChanged -= OnFriendGiftingCanSendOrGetGiftsChanged;
						_friendGifting.CanGetGiftChanged -= OnFriendGiftingCanSendOrGetGiftsChanged;
					}
					_friendGifting = value;
					OnFriendGiftingCanSendOrGetGiftsChanged(value);
					if (value != null)
					{
						value.CanSendGiftsToAnyChanged += OnFriendGiftingCanSendOrGetGiftsChanged;
						value.CanGetGiftChanged += OnFriendGiftingCanSendOrGetGiftsChanged;
					}
				}
			}
		}

		private void OnFriendGiftingCanSendOrGetGiftsChanged(IFriendGiftingState source)
		{
			Note = (source != null && (source.CanSendGiftsToAny || source.CanGetGift));
		}

		public bool Note
		{
			get
			{
				return _note;
			}
			private set
			{
				if (_note != value)
				{
					_note = value;
					this.NoteChanged.Dispatch(this);
				}
			}
		}

		public void NoteHasBeenSeen()
		{
			Note = false;
		}
	}
}
