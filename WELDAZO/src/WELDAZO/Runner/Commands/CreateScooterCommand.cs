/*
 * Picks the scooter to spawn and dispatches SpawnScooterSignal with it. The inventory's selected
 * scooter is used when its name is non-empty; a null or empty selection falls back to the default
 * scooter.
 */
using strange.extensions.command.impl;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Signals;

namespace WELDAZO.Runner.Commands
{
	public class CreateScooterCommand : Command
	{
		[Inject]
		public IScooters Scooters { get; set; }

		[Inject]
		public IInventory Inventory { get; set; }

		[Inject]
		public SpawnScooterSignal SpawnScooter { get; set; }

		public override void Execute()
		{
			var scooter = string.IsNullOrEmpty(Inventory.SelectedScooter) ? Scooters.GetDefaultScooter() : Scooters.GetScooter(Inventory.SelectedScooter, false);
			SpawnScooter.Dispatch(scooter);
		}
	}
}
