using strange.extensions.command.impl;
using WELDAZO.Runner.Views;

namespace WELDAZO.Runner.Commands
{
	/// <summary>
	/// Opens the awards screen in place of the current one.
	/// </summary>
	public class ShowAwardsCommand : Command
	{
		[Inject]
		public IRootUIViewManager ViewManager { get; set; }

		public override void Execute()
		{
			ViewManager.SwitchTo<AwardsView>(false);
		}
	}
}
