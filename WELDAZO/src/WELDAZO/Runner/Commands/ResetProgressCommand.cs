/*
 * A Strange command injected with the inventory. Execute has no statements, so running it resets
 * nothing.
 */
using strange.extensions.command.impl;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Views;
using WELDAZO.Runner.Controllers;
using WELDAZO.Runner.Signals;

namespace WELDAZO.Runner.Commands
{
	public class ResetProgressCommand : Command
	{
		[Inject]
		public IInventory Inventory { get; set; }

		public override void Execute()
		{
		}
	}
}
