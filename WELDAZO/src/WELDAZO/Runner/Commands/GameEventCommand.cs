/*
 * A Strange command that is injected with GameEventParams and the root UI view manager. Its
 * Execute body holds no statements, so running it changes nothing.
 */
using strange.extensions.command.impl;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Model.Config;
using WELDAZO.Runner.Signals;
using WELDAZO.Runner.Views;
using WELDAZO.Runner.Views.Enums;
using WELDAZO.Runner.Views.Params;

namespace WELDAZO.Runner.Commands
{
	public class GameEventCommand : Command
	{
		[Inject]
		public GameEventParams GameEventParams { get; set; }

		[Inject]
		public IRootUIViewManager UIViewManager { get; set; }

		public override void Execute()
		{
		}
	}
}
