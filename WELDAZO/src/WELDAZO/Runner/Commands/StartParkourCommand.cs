/*
 * Switches the root UI to the HUD and resets it with the inventory's power-ups, passing true while
 * the tutorial is not yet finished.
 */
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Model.DailyChallenge;
using WELDAZO.Runner.Views;

namespace WELDAZO.Runner.Commands
{
    public class StartParkourCommand : strange.extensions.command.impl.Command
    {        
        [Inject]
        public IRootUIViewManager UIManager { private get; set; }

        [Inject]
        public IInventory Inventory { private get; set; }

        [Inject]
        public IGameState GameState { private get; set; }

        public override void Execute()
        {
            var hud = UIManager.SwitchTo<HudView>(false);
            hud.Reset(Inventory.GetPowerups(!GameState.TutorialFinished));
        }
    }
}
