/*
 * Continues a run after a crash by spending whistles. Try records the cost. If the inventory holds
 * enough, the whistles are reported, taken off and saved, and then the track is cleared and the
 * run resumes. Otherwise a special-offers popup offers whistles for the shortfall. OnGamePaused
 * resumes the run when a pause ends and removes itself as a pause listener.
 */
namespace WELDAZO.Runner.Controllers
{
	using WELDAZO.Runner.Model;
	using WELDAZO.Runner.Params;
	using WELDAZO.Runner.Signals;
	using WELDAZO.Runner.Sound;
	using WELDAZO.Runner.Stats;
	using WELDAZO.Runner.Views;

	public class ContinuationController : IContinuationController
	{
		private int _retryCost;

		[Inject]
		public IGameState GameState { private get; set; }
		[Inject]
		public IInventory Inventory { private get; set; }
		[Inject]
		public IRootUIViewManager ViewManager { private get; set; }
		[Inject("Shop")]
		public IShopController Shop { private get; set; }
		[Inject]
		public IRunnerSounds RunnerSounds { private get; set; }
		[Inject]
		public InputController InputController { private get; set; }
		[Inject]
		public ClearTrackSignal ClearTrackSignal { private get; set; }
		[Inject]
		public CameraTunnelSignal CameraTunnelSignal { private get; set; }
		[Inject]
		public ContinueGameSignal ContinueGameSignal { private get; set; }
		[Inject]
		public ProgressSignal ProgressSignal { private get; set; }
		[Inject]
		public PauseGameSignal PauseGameSignal { private get; set; }
		[Inject]
		public StatsSender StatsSender { private get; set; }
		[Inject]
		public SaveDataSignal SaveDataSignal { private get; set; }

		public void Try(int retryCost)
		{
			// Kept in a field so TryAgain can read the cost.
			_retryCost = retryCost;
			TryAgain();
		}

		private void TryAgain()
		{
			if (Inventory.Whistles >= _retryCost)
			{
				ProgressSignal.DispatchWithParams(new ProgressParams(GameAction.Use, "Whistles", _retryCost));
				Inventory.Whistles -= _retryCost;
				SaveDataSignal.Dispatch();
				ContinueRun();
			}
			else
			{
				// Shortfall passed to the popup: a cost of 3 with 1 whistle in the inventory gives
				// 2.
				var whistlesRequired = _retryCost - Inventory.Whistles;
				StatsSender.PurchaseStartedFrom = PurchaseScreen.OnStreetAfterCrash;
				var specialOffers = ViewManager.ShowPopup<SpecialOffersView>();
				specialOffers.SetData(SpecialOfferType.Whistles, Shop.GetSpecialOffers(SpecialOfferType.Whistles),
					whistlesRequired);
			}
			// Runs on both branches, whether the run resumed or the popup opened.
			InputController.ResetPrevInput();
		}

		private void ContinueRun()
		{
			// Hands the player's current z position to the track-clear signal before the game is
			// set running again.
			ClearTrackSignal.Dispatch(GameState.PlayerPosition.z);
			CameraTunnelSignal.Dispatch(new CameraCollisionParams(false));
			GameState.IsRunning = true;
			ContinueGameSignal.Dispatch();
			RunnerSounds.StartRun(0);
		}

		private void OnGamePaused(bool pause)
		{
			// Pause events are ignored, and only an unpause goes on.
			if (pause)
			{
				return;
			}
			// Removed on the first unpause so it acts only once; the run resumes only when
			// GameState.CanRun allows it.
			PauseGameSignal.RemoveListener(OnGamePaused);
			if (GameState.CanRun)
			{
				ContinueRun();
			}
		}
	}
}
