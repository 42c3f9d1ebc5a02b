/*
 * When registered, fills the rate-game popup with the selected character in the selected uniform
 * and enables its buttons. Cancelling closes every popup of this view type through the UI manager.
 */
namespace WELDAZO.Runner.Mediators
{
    using Model;
    using UnityEngine;
    using Views;

    public class RateGameMediator : FocusableUiViewMediator<RateGameView> {

        [Inject] public ICharacters Characters { get; set; }
        [Inject] public IInventory Inventory { get; set; }
        [Inject] public IRootUIViewManager UIManager { private get; set; }

        public override void OnRegister() {
            base.OnRegister();
            var character = Characters.GetCharacter(Inventory.SelectedCharacter, Inventory.SelectedUniform, true);
            View.SetCharacter(character);
            View.IsButtonsEnabled = true;
        }

        public override void OnRemove()
        {
        }

        protected override void OnViewCanceled() {
            UIManager.KillPopupsOf<RateGameView>();
        }

    }

}
