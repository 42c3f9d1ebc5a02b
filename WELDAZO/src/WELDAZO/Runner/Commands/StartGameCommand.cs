/*
 * Brings the inventory's selections into a consistent state before play. It unlocks the default
 * character and uniform, fills an empty selection or an empty scooter list with defaults, and
 * resets the choices that are no longer among the available characters and uniforms. The final
 * step makes the selected uniform one that the selected character lists, so every earlier
 * correction must already be in place.
 */
using strange.extensions.command.impl;
using WELDAZO.Generic;
using System.Linq;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Signals;

namespace WELDAZO.Runner.Commands
{
    public class StartGameCommand : Command
    {
        [Inject]
        public IInventory Inventory { get; set; }
        [Inject]
        public ICharacters Characters { get; set; }
        [Inject]
        public IScooters Scooters { get; set; }

        public override void Execute()
        {
            // Unlocking the defaults first lets the IsUniformUnlocked check below accept the
            // default uniform.
            Inventory.UnlockCharacter(Characters.DefaultCharacterName);
            Inventory.UnlockUniform(Characters.DefaultUniformName);

            if (string.IsNullOrEmpty(Inventory.SelectedUniform) // first start
                || !Inventory.IsUniformUnlocked(Inventory.SelectedUniform)) // first race char
                Inventory.SelectedUniform = Characters.DefaultUniformName;

            if (string.IsNullOrEmpty(Inventory.SelectedCharacter)) // first start
                Inventory.SelectedCharacter = Characters.DefaultCharacterName;

            if (!Inventory.ScootersOwned.Any())
                Inventory.ScootersOwned.Add(Scooters.DefaultScooterName); //signed up, launched not once
            if (string.IsNullOrEmpty(Inventory.SelectedScooter))
                Inventory.SelectedScooter = Scooters.DefaultScooterName;

            // If either selection is stale, both are reset to the defaults together.
            if (Characters.AvailableCharacters.All(character => character.Name != Inventory.SelectedCharacter)
                || Characters.AvailableUniforms.All(uniform => uniform.Id != Inventory.SelectedUniform))
            {
                Inventory.SelectedCharacter = Characters.DefaultCharacterName;
                Inventory.SelectedUniform = Characters.DefaultUniformName;
            }

            Character selecredChar = Characters.AvailableCharacters.Find(character => character.Name == Inventory.SelectedCharacter);
            // For example, a selected uniform that this character does not list is replaced by the
            // character's first uniform.
            if (selecredChar.Uniforms.All(id => id != Inventory.SelectedUniform))
                Inventory.SelectedUniform = (string)selecredChar.Uniforms.First();
        }
    }
}
