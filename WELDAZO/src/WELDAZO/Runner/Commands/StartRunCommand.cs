/*
 * Begins a run: it marks the game as running, zeroes the coins for this run, clears quests and
 * awards that count within one run, and shows upcoming quests only once the tutorial is finished.
 */
using WELDAZO.Runner.Controllers;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Model.DailyChallenge;

namespace WELDAZO.Runner.Commands
{
    public class StartRunCommand : strange.extensions.command.impl.Command
    {
        [Inject]
        public IGameState GameState { private get; set; }
        
        [Inject]
        public IProgressManager ProgressManager { private get; set; }
        
        [Inject]
        public AwardsController AwardsController{ get; set; }

        public override void Execute()
        {
            GameState.IsRunning = true;
            GameState.RunCoins = 0;

            // Resetting here gives each run a fresh count for one-run quests and awards.
            ProgressManager.ResetOnOneRunQuests();
            AwardsController.ResetOneRunAwards();
            
            if (GameState.TutorialFinished) {
                ProgressManager.ShowNextQuests(3);
            }
        }
    }
}
