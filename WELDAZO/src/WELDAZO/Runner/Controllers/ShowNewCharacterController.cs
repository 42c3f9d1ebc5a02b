/*
 * Queues new-character announcements and shows them one at a time as a modal NewCharacterView.
 * Init subscribes to the signals, and Activate lets queued entries start showing. Nothing is shown
 * while the controller is inactive, while popups are disabled or while a view is open. Showing a
 * view dispatches DisablePopups(true), which this controller also hears; hiding it dispatches
 * DisablePopups(false), whose handler shows the next queued entry, so the queue drains in order.
 */
using System.Collections.Generic;
using WELDAZO.Runner.Signals;
using WELDAZO.Runner.Views;

namespace WELDAZO.Runner.Controllers
{
	public class ShowNewCharacterController
	{
		public ShowNewCharacterController()
		{
		}

		[Inject]
		public ShowNewCharacterSignal ShowNewCharacterSignal { private get; set; }

		[Inject]
		public SetupNewCharacterSignal SetupNewCharacterSignal { private get; set; }

		[Inject]
		public NewCharacterHiddenSignal NewCharacterHiddenSignal { private get; set; }

		[Inject]
		public IRootUIViewManager ViewManager { private get; set; }

		[Inject]
		public DisablePopupsSignal DisablePopups { private get; set; }

		[Inject]
		public MainMenuShownSignal MainMenuShownSignal { private get; set; }

		[Inject]
		public StashGameCenterSignal StashGameCenterSignal { private get; set; }

		[Inject]
		public ClearNewCharactersQueue ClearNewCharactersQueue { private get; set; }

		/// <summary>
		/// True from ShowView until the view raises HideView.
		/// </summary>
		public bool IsViewActive { get { return this._currView != null; } }

		private NewCharacterView _currView;

		private bool _active;

		private bool _popupsDisabled;

		private readonly Queue<Args> _queue = new Queue<Args>();

		public void Init()
		{
			this.ShowNewCharacterSignal.AddListener(this.OnShowNewCharacterSignal);
			this.ClearNewCharactersQueue.AddListener(this.OnClearNewCharactersQueue);
			this.DisablePopups.AddListener(this.OnDisablePopups);
		}

		public void Activate()
		{
			this._active = true;
			this.ShowNext();
		}

		private void OnClearNewCharactersQueue()
		{
			this._queue.Clear();
		}

		private void OnShowNewCharacterSignal(string character, string uniform)
		{
			this._queue.Enqueue(new Args { Character = character, Uniform = uniform });
			if (this._active && !this._popupsDisabled && !this.IsViewActive)
			{
				this.ShowNext();
			}
		}

		/// <summary>
		/// The hide handler unsubscribes itself from HideView before clearing _currView, so later
		/// HideView events on that view no longer reach it.
		/// </summary>
		private void ShowView(Args args)
		{
			this.DisablePopups.Dispatch(true);
			this.StashGameCenterSignal.Dispatch(true);
			this.SetupNewCharacterSignal.Dispatch(args.Character, args.Uniform);
			this._currView = this.ViewManager.ShowModal<NewCharacterView>();
			System.Action onHide = null;
			onHide = () =>
			{
				this._currView.HideView -= onHide;
				this._currView = null;
				this.ViewManager.HideModal<NewCharacterView>();
				this.StashGameCenterSignal.Dispatch(false);
				this.NewCharacterHiddenSignal.Dispatch();
				this.DisablePopups.Dispatch(false);
			};
			this._currView.HideView += onHide;
		}

		private void ShowNext()
		{
			if (this._queue.Count > 0)
			{
				Args next = this._queue.Dequeue();
				this.ShowView(next);
			}
		}

		private void OnDisablePopups(bool disable)
		{
			this._popupsDisabled = disable;
			if (this._active && !this._popupsDisabled)
			{
				this.ShowNext();
			}
		}

		public class Args
		{
			public string Character;
			public string Uniform;
		}
	}
}
