/*
 * Closes out a run in three calls on injected services: quests that count within a single run are
 * reset, run awards are checked, and only then are one-run awards reset.
 */
using strange.extensions.command.impl;
using WELDAZO.Runner.Controllers;
using WELDAZO.Runner.Model;

namespace WELDAZO.Runner.Commands
{
    public class EndRunCommand : Command
    {
        [Inject]
        public IProgressManager ProgressManager { get; set; }
        
        [Inject]
        public AwardsController AwardsController { get; set; }
        
        [Inject]
        public IGameState GameState { get; set; }
        
        public override void Execute()
        {
            ProgressManager.ResetOnOneRunQuests();
            AwardsController.CheckRunAwards();
            AwardsController.ResetOneRunAwards();
        }
    }
}
