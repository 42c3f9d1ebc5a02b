/*
 * A command holding an injected root UI view manager. Execute contains no statements.
 */
using strange.extensions.command.impl;
using WELDAZO.Runner.Views;

namespace WELDAZO.Runner.Commands
{
	class ShopLotPurchaseFailedCommand : Command
	{
		[Inject]
		public IRootUIViewManager ViewManager { private get; set; }


		public override void Execute()
		{
		}
	}
}
