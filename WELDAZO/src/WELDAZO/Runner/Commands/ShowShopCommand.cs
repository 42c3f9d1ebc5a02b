/*
 * A Strange command that switches the root UI to the shop view, passing false to SwitchTo.
 */
using strange.extensions.command.impl;
using WELDAZO.Runner.Signals;
using WELDAZO.Runner.Views;

namespace WELDAZO.Runner.Commands
{
	public class ShowShopCommand : Command
	{
		[Inject]
		public IRootUIViewManager ViewManager { get; set; }

		public override void Execute()
		{
			ViewManager.SwitchTo<ShopView>(false);
		}
	}
}
