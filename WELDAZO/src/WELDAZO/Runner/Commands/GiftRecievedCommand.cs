/*
 * Applies one bag gift to the inventory, then removes it from the game state and saves. Most gift
 * types add their count to a consumable counter. A collection gift adds items to the named
 * collection. If that collection is marked for character unlocks and is now complete, the uniform
 * whose unlock condition names that collection is unlocked. If that uniform is also some
 * character's base uniform, the character is unlocked and announced.
 */
using System.Linq;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Model.BagGift;
using WELDAZO.Runner.Signals;
using WELDAZO.Runner.Stats;
using WELDAZO.Runner.Views;
using UnityEngine;

namespace WELDAZO.Runner.Commands 
{
	public class GiftRecievedCommand : strange.extensions.command.impl.Command
	{
		[Inject]
        public BagGift BagGift { private get; set; }
		
		[Inject]
        public IGameState GameState { private get; set; }

        [Inject]
        public IInventory Inventory { private get; set; }

		[Inject] 
		public IRootUIViewManager ViewManager { private get; set; }

        [Inject]
        public ICharacters Characters { private get; set; }

        [Inject]
        public StatsSender StatsSender { private get; set; }
		
        [Inject]
        public Collections Collections { private get; set; }

        [Inject]
        public ShowNewCharacterSignal ShowNewCharacterSignal { private get; set; }

        [Inject]
        public SaveDataSignal SaveDataSignal { private get; set; }
		
		public override void Execute ()
		{
		    var newCharacterUnlocked = false;
			    
			switch (BagGift.Gift)
			{
				case BagGiftType.Money:		
                    Inventory.Coins += (int) BagGift.Count;
					break;
				// Several types share a counter: Headstart and SuperKick add to Superballs,
				// Scooter and Shield add to Shields, and Scorebonus and ScoreMultiplierX5 add to
				// ScoreBoosts.
				case BagGiftType.Headstart:
                    Inventory.Superballs += (int)BagGift.Count;
                    break;
				case BagGiftType.Scooter:	
                    Inventory.Shields += (int)BagGift.Count;			
					break;
				case BagGiftType.Scorebonus:
                    Inventory.ScoreBoosts += (int)BagGift.Count;	
					break;
				case BagGiftType.Toot:
                    Inventory.Whistles += (int)BagGift.Count;
					break;
				case BagGiftType.Collection:
					Inventory.SetCollectionItems(BagGift.Name, (int)BagGift.Count, true);
				    if (Collections.GetItemCollection(BagGift.Name).ForCharacterUnlock)
				    {
				        newCharacterUnlocked = TryToUnlockUniform(BagGift.Name);
				    }
					break;
                
                case BagGiftType.Shield:
                    Inventory.Shields += (int)BagGift.Count;
                    break;
                
                case BagGiftType.SuperKick:
                    Inventory.Superballs += (int)BagGift.Count;
                    break;
                
                case BagGiftType.ScoreMultiplierX5:
                    Inventory.ScoreBoosts += (int)BagGift.Count;
                    break;
        
                // Unlocker gifts change no inventory value but are still removed and saved below.
                case BagGiftType.Unlocker:
                     break;
            }

			// Removal and save run for every gift, including Unlocker and any type the switch does
			// not match.
			GameState.RemoveBagGift(BagGift);
            SaveDataSignal.Dispatch();
		}

	    /// <summary>
	    /// Returns true only when the whole chain succeeds: the collection is complete, a
	    /// collection-unlocked uniform is found for it, and a character has that uniform as its
	    /// base. The uniform stays unlocked even when no such character exists.
	    /// </summary>
	    private bool TryToUnlockUniform(string item)
	    {
	        var c = Collections.GetItemCollection(item);
	        if (!Collections.Collected(c.Id))
	        {
	            return false;
	        }
	        
            var uniform = FindUniformByUnlockCollectionId(c.Id);
            if (uniform == null)
            {
                return false;
            }
            Inventory.UnlockUniform(uniform.Id);
            StatsSender.OnUniformUnlocked(uniform.Id);
            
            var character = FindCharWithBaseUniform(uniform);
            if (character != null)
            {
                Inventory.UnlockCharacter(character.Name);
                StatsSender.OnCharacterUnlocked(character.Name);
                ShowNewCharacterSignal.Dispatch(character.Name, uniform.Id);
                return true;
            }
            return false;
	    }

        /// <summary>
        /// Linear search that returns the first available character whose first uniform matches, or
        /// null.
        /// </summary>
        private Character FindCharWithBaseUniform(Uniform uniform)
        {
            foreach (var character in Characters.AvailableCharacters)
            {
                if (character.Uniforms[0] == uniform.Id)
                {
                    return character;
                }
            }
            return null;
        }

        /// <summary>
        /// Only uniforms with the Collection unlock condition are considered, so any other uniform
        /// whose UnlockName equals the id is skipped. The first match wins.
        /// </summary>
        private Uniform FindUniformByUnlockCollectionId(string collectionId)
        {
            foreach (var uniform in Characters.AvailableUniforms)
            {
                if (uniform.UnlockCondition != UnlockCondition.Collection)
                {
                    continue;
                }
                if (uniform.UnlockName == collectionId)
                {
                    return uniform;
                }
            }
            return null;
        }
	}
}
