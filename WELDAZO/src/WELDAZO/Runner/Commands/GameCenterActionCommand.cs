/*
 * Handles a purchase request for one uniform of one character. Unless both are already unlocked,
 * it checks whether the inventory holds enough coins or whistles to cover the uniform's price. If
 * so, it deducts that amount and unlocks the uniform, and buying a character's first uniform also
 * unlocks the character. After a purchase the pair becomes the current selection, data is saved
 * and the UI update signal fires. When funds are short, nothing changes.
 */
using System.Linq;
using strange.extensions.command.impl;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Signals;
using WELDAZO.Runner.Stats;
using WELDAZO.Runner.Views;

namespace WELDAZO.Runner.Commands
{
    internal class GameCenterActionCommand : Command
    {
        [Inject]
        public Character Character { private get; set; }
        
        [Inject]
        public Uniform Uniform { private get; set; }

        [Inject]
        public IInventory Inventory { private get; set; }

        [Inject]
        public GameCenterUpdateSignal UpdateSignal { private get; set; }

        [Inject]
        public StatsSender StatsSender { private get; set; }

        [Inject]
        public ProgressSignal ProgressSignal { private get; set; }

        [Inject]
        public IRootUIViewManager ViewManager { private get; set; }

        [Inject]
        public ShowNewCharacterSignal ShowNewCharacterSignal { private get; set; }

        [Inject]
        public SaveDataSignal SaveDataSignal { private get; set; }
        
        public override void Execute()
        {
            // Returns early only when both are owned, so an owned character with a locked uniform
            // still goes on to the purchase.
            if (Inventory.IsCharacterUnlocked(Character.Name) && Inventory.IsUniformUnlocked(Uniform.Id))
            {
                return;
            }

            // Index 0 of the character's uniform list is its base uniform, and buying it also
            // unlocks the character. If the uniform is missing from the list, IndexOf gives -1, so
            // it counts as not base.
            var baseUniform = Character.Uniforms.ToList().IndexOf(Uniform.Id) == 0;
   
            // Unlock conditions other than Coins and Whistles fall through the switch with no
            // effect.
            switch (Uniform.UnlockCondition)
            {
                case UnlockCondition.Coins:
                    if (Inventory.Coins >= Uniform.UnlockCount)
                    {
                        Inventory.Coins -= Uniform.UnlockCount;
                        Buy(baseUniform);
                    }
                    break;
                case UnlockCondition.Whistles:
                    if (Inventory.Whistles >= Uniform.UnlockCount)
                    {
                        Inventory.Whistles -= Uniform.UnlockCount;
                        Buy(baseUniform);
                    }
                    break;
            }
            
        }

        private void Buy(bool baseUniform)
        {
            // Unlock Uniform
            Inventory.UnlockUniform(Uniform.Id);
            StatsSender.OnUniformPurchased(Uniform.Id.ToString());
          
            if (baseUniform)
            {
                // Unlock Character
                Inventory.UnlockCharacter(Character.Name);
                ShowNewCharacterSignal.Dispatch(Character.Name, Uniform.Id);
                ProgressSignal.DispatchWithParams(new ProgressParams(GameAction.GetCharacter, Character.Name, 1));
                StatsSender.OnCharacterPurchased(Character.Name);
            }
            
            // Set new values
            Inventory.SelectedCharacter = Character.Name;
            Inventory.SelectedUniform = Uniform.Id;
         
            // Save
            SaveDataSignal.Dispatch();
            
            // Update UI
            UpdateSignal.Dispatch();
        }



    }
}
