/*
 * Applies a pause or resume request. The injected bool is written to game state first. Pausing
 * then stops the run sound and switches to the pause popup. Resuming always clears the stored
 * previous input.
 */
using strange.extensions.command.impl;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Sound;
using WELDAZO.Runner.Views;

namespace WELDAZO.Runner.Commands
{
	public class PauseGameCommand : Command
	{
		[Inject]
		public bool PauseGame { get; set; }

		[Inject]
		public IGameState GameState { get; set; }

		[Inject]
		public IRootUIViewManager RootUIViewManager { get; set; }

		[Inject]
		public IRunnerSounds RunnerSounds { get; set; }

        [Inject]
        public InputController InputController { get; set; }

		public override void Execute()
		{
			GameState.IsPaused = PauseGame;

			if(PauseGame)
			{
				RunnerSounds.StopRun();
				RootUIViewManager.SwitchTo<PausePopupView>(false);
			}
			else
			{
				// The run sound restarts only during an active run after the tutorial, and not
				// while a superball is in use.
				if(GameState.IsRunning && GameState.TutorialFinished && !GameState.IsSuperballUsing)
				{
					RunnerSounds.StartRun(0f, null);
				}

                InputController.ResetPrevInput();
			}
		}
	}
}
