/*
 * When the command framework executes it, this command ends the current run. It marks the game as
 * stopped and waiting for a save, flags a crash on the progress manager, then shows the save-me
 * popup.
 */
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Views;

namespace WELDAZO.Runner.Commands
{
    public class StopRunCommand : strange.extensions.command.impl.Command
    {
        [Inject]
        public IRootUIViewManager UIViewManager { get; set; }

        [Inject]
        public IGameState GameState { get; set; }

        [Inject]
        public IProgressManager ProgressManager { get; set; }

        public override void Execute()
        {
            this.GameState.IsRunning = false;
            this.GameState.IsWaitingForSave = true;
            this.ProgressManager.HasCrashes = true;
            this.UIViewManager.ShowPopup<SaveMePopupView>();
        }
    }
}
