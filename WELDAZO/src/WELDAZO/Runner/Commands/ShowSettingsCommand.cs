/*
 * A Strange command that opens the settings view as a modal through the root UI view manager.
 */
using strange.extensions.command.impl;
using WELDAZO.Runner.Signals;
using WELDAZO.Runner.Views;

namespace WELDAZO.Runner.Commands
{
	class ShowSettingsCommand : Command
	{
		[Inject]
		public IRootUIViewManager ViewManager { get; set; }


		public override void Execute()
		{
			ViewManager.ShowModal<SettingsView>();
		}
	}
}
