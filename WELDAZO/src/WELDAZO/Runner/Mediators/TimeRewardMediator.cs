/*
 * Shows the time-reward popup and mirrors the game state's current reward into the view, both on
 * registration and on each change. Submitting closes the popup only after a successful claim, and
 * cancelling always closes it.
 */
using WELDAZO.Runner.Controllers;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Signals;
using WELDAZO.Runner.Stats;
using WELDAZO.Runner.Views;

namespace WELDAZO.Runner.Mediators
{
	public class TimeRewardMediator : FocusableUiViewMediator<TimeRewardView>
	{
		[Inject] public TimeRewardController TimeRewardController { private get; set; }
		[Inject] public IGameState GameState { private get; set; }
		[Inject] public IRootUIViewManager UIManager { private get; set; }
		[Inject] public StatsSender Stats { private get; set; }

		protected override void OnViewCanceled()
		{
			UIManager.KillPopupsOf<TimeRewardView>();
		}

		protected override void OnViewSubmited()
		{
			// A failed claim leaves the popup open.
			if (TimeRewardController.TryToClaimReward())
				OnViewCanceled();
		}

		public override void OnRegister()
		{
			base.OnRegister();
			// Sets the view before subscribing, so it shows the reward even if no change event
			// fires.
			OnTimeRewardChanged(GameState, null);
			GameState.TimeRewardChanged += OnTimeRewardChanged;
			// Opening the popup is reported as a RewardTime button press in the main menu.
			Stats.OnUserPressedButton("RewardTime", "MainMenu");
		}

		public override void OnRemove()
		{
			GameState.TimeRewardChanged -= OnTimeRewardChanged;
			base.OnRemove();
		}

		private void OnTimeRewardChanged(IGameState source, TimeReward from)
		{
			View.CurrReward = source.CurrTimeReward;
		}
	}
}
