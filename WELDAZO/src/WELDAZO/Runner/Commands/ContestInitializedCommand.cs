/*
 * Loads contest data into the injected inventory when the command runs, keyed by the ID of the
 * contest controller's nearest contest.
 */
using strange.extensions.command.api;
using strange.extensions.command.impl;
using WELDAZO.Runner.Model;
using UnityEngine;
using WELDAZO.Runner.Controllers;
using WELDAZO.Utils;

namespace WELDAZO.Runner.Commands
{
    class ContestInitializedCommand : Command 
    {
        [Inject]
        public ContestController Controller { get; set; }

        [Inject]
        public IInventory Inventory { get; set; }

		[Inject]
		public ILevelController LevelController { private get; set; }

        public override void Execute()
        {
			// With no nearest contest, the ID falls back to an empty string, so LoadContestData is
			// still called rather than skipped.
			string id = Controller.NearestContest != null ? Controller.NearestContest.ID : string.Empty;
			Inventory.LoadContestData (id);
        }
    }
}
