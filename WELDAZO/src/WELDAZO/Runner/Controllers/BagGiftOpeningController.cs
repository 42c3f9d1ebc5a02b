/*
 * Opens the bag gifts queued in GameState, one session at a time. StartOpening shows
 * BagOpeningView as a popup or full screen, gives it two callbacks and keeps the finish action.
 * The view passes bags to OnGiftsReceived, which applies each to the inventory, removes it from
 * the queue and saves after the batch. A collection gift that unlocks a uniform returns a
 * coroutine that waits until the new-character screen is hidden. When the view reports it has
 * finished, the callbacks are detached, the finish action runs and IsOnProcces is cleared.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using WELDAZO.Generic.Extensions;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Model.BagGift;
using WELDAZO.Runner.Signals;
using WELDAZO.Runner.Stats;
using WELDAZO.Runner.Views;

namespace WELDAZO.Runner.Controllers
{
	public class BagGiftOpeningController : IBagGiftOpeningController
	{
		private BagOpeningView _currBagView;

		private Action _finishAction;

		private bool _isOnProcces;

		[Inject]
		public IGameState GameState
		{
			private get;
			set;
		}

		[Inject]
		public IRootUIViewManager UIManager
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
		public SaveDataSignal SaveDataSignal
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
		public Collections Collections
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
		public ShowNewCharacterSignal ShowNewCharacterSignal
		{
			private get;
			set;
		}

		[Inject]
		public NewCharacterHiddenSignal NewCharacterHiddenSignal
		{
			private get;
			set;
		}

		/// <summary>
		/// Each change of the flag also drops the stored view and finish action, so a finished
		/// session keeps no references.
		/// </summary>
		public bool IsOnProcces
		{
			get
			{
				return this._isOnProcces;
			}
			private set
			{
				if (this._isOnProcces == value)
				{
					return;
				}
				this._isOnProcces = value;
				this._currBagView = null;
				this._finishAction = null;
			}
		}

		public void StartOpening(Action actionOnFinish, bool popup)
		{
			// A call made while a session is open, or with no bags queued, does nothing.
			if (this.IsOnProcces || !this.GameState.BagGifts.Any<BagGift>())
			{
				return;
			}
			this.IsOnProcces = true;
			this._finishAction = actionOnFinish;
			this._currBagView = (popup ? UIManager.ShowPopup<BagOpeningView>() : UIManager.SwitchTo<BagOpeningView>(true));
			this._currBagView.GiftsReceived = OnGiftsReceived;
			this._currBagView.GiftsFinished = OnGiftFinished;
		}

		private IEnumerable<IEnumerator> OnGiftsReceived(IEnumerable<BagGift> bags)
		{
			List<IEnumerator> list = new List<IEnumerator>();
			foreach (BagGift item in bags)
			{
				IEnumerator c = ApplyGift(item);
				if (c != null)
				{
					list.Add(c);
				}
			}
			SaveDataSignal.Dispatch();
			return list;
		}

		/// <summary>
		/// Some gift types feed the same counter, for example Scooter and Shield both add Shields.
		/// Unlocker adds nothing, but every bag is still removed from the queue. Stats are sent
		/// only for a positive count.
		/// </summary>
		private IEnumerator ApplyGift(BagGift bag)
		{
			IEnumerator result = null;
			switch (bag.Gift)
			{
			case BagGiftType.Money:
				Inventory.Coins += (int)bag.Count;
				break;
			case BagGiftType.Headstart:
				Inventory.Superballs += (int)bag.Count;
				break;
			case BagGiftType.Scooter:
				Inventory.Shields += (int)bag.Count;
				break;
			case BagGiftType.Scorebonus:
				Inventory.ScoreBoosts += (int)bag.Count;
				break;
			case BagGiftType.Toot:
				Inventory.Whistles += (int)bag.Count;
				break;
			case BagGiftType.Collection:
			{
				Inventory.SetCollectionItems(bag.Name, (int)bag.Count, true);
				string uniformId;
				string characterName;
				if (Collections.GetItemCollection(bag.Name).ForCharacterUnlock && Inventory.TryToUnlockUniformByCollection(bag.Name, out uniformId, out characterName))
				{
					result = ShowNewCharacter(characterName, uniformId);
				}
				break;
			}
			case BagGiftType.Shield:
				Inventory.Shields += (int)bag.Count;
				break;
			case BagGiftType.SuperKick:
				Inventory.Superballs += (int)bag.Count;
				break;
			case BagGiftType.ScoreMultiplierX5:
				Inventory.ScoreBoosts += (int)bag.Count;
				break;
			case BagGiftType.Unlocker:
				break;
			}
			GameState.RemoveBagGift(bag);
			if ((int)bag.Count > 0)
			{
				StatsSender.OnBagOpened(bag);
			}
			return result;
		}

		private void OnGiftFinished(bool showOther)
		{
			// The callbacks are detached before IsOnProcces is cleared, because clearing it also
			// nulls _currBagView.
			this._currBagView.GiftsReceived = null;
			this._currBagView.GiftsFinished = null;
			this._finishAction.Dispatch();
			this.IsOnProcces = false;
		}

		private IEnumerator ShowNewCharacter(string characterName, string uniformId)
		{
			// The bag view is taken off topmost so the new-character screen shows above it. The
			// coroutine then yields each frame until NewCharacterHiddenSignal fires once.
			this._currBagView.ToggleTopmost(false);
			this.ShowNewCharacterSignal.Dispatch(characterName, uniformId);
			bool done = false;
			this.NewCharacterHiddenSignal.AddOnce(delegate
			{
				done = true;
			});
			while (!done)
			{
				yield return null;
			}
		}
	}
}
