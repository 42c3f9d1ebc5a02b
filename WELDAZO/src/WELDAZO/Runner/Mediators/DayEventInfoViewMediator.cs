/*
 * Shows the current day-event bonus and closes the popup when there is none or when the bonus
 * changes.
 */
using WELDAZO.Runner.Model;
using WELDAZO.Runner.UI.NGUI;
using WELDAZO.Runner.Views;

namespace WELDAZO.Runner.Mediators
{
	public class DayEventInfoViewMediator : FocusableUiViewMediator<DayEventInfoView>
	{
		[Inject]
		public IRootUIViewManager UIManager { private get; set; }

		[Inject]
		public IGameState GameState { private get; set; }

		public override void OnRegister()
		{
			base.OnRegister();
			var  type = GameState.CurrDayEventBonus;
			if(type.type == DayEventBonusType.None)
			{
				// With no active bonus the popup is closed at once, yet the change handler below
				// is still attached.
				OnViewCanceled();
			}
			else
			{
				View.CurrBonus = type;
			}

			GameState.DayEventBonusChanged += OnDayEventChanged;
		}
		public override void OnRemove()
		{
			GameState.DayEventBonusChanged -= OnDayEventChanged;
			base.OnRemove();
		}
		protected override void OnViewCanceled ()
		{
			// Cancel does not call the empty base hook; it removes every popup of this view type.
			UIManager.KillPopupsOf<DayEventInfoView>();
		}

		void OnDayEventChanged (IGameState source, DayEventBonus from)
		{
			OnViewCanceled();
		}

	}
}
