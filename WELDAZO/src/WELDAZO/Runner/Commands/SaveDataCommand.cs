/*
 * Persists the daily challenge, progress and inventory state, flushes PlayerPrefs, and then hands
 * off to the cloud save controller.
 */
using WELDAZO.Runner.Controllers;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Model.DailyChallenge;
using UnityEngine;

namespace WELDAZO.Runner.Commands
{
    public class SaveDataCommand : strange.extensions.command.impl.Command
    {
        [Inject]
        public IDailyChallengeModel DailyChallengeModel { get; set; }

        [Inject]
        public IProgressManager ProgressManager { get; set; }
        
        [Inject]
        public CloudSaveController SaveController { get; set; }
        
        [Inject]
        public IInventory Inventory { get; set; }
        
        public override void Execute()
        {
            DailyChallengeModel.SaveData();
            ProgressManager.SaveData();
            Inventory.SaveData();
            // PlayerPrefs.Save writes pending preference changes to disk; it runs after the three
            // model saves and before the cloud save.
            PlayerPrefs.Save();

            SaveController.SaveData();
        }
    }
}
