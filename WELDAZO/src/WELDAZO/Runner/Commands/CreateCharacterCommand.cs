/*
 * Chooses which character to spawn from the inventory's current selection and hands it off by
 * dispatching the spawn signal.
 */
using strange.extensions.command.api;
using strange.extensions.command.impl;
using WELDAZO.Runner.Model;
using UnityEngine;
using WELDAZO.Runner.Controllers;
using WELDAZO.Runner.Signals;
using WELDAZO.Utils;

namespace WELDAZO.Runner.Commands
{
    public class CreateCharacterCommand : Command
    {
        [Inject]
        public ICharacters Characters {get; set;}

        [Inject]
        public IInventory Inventory { get; set; }

        [Inject]
        public SpawnCharacterSignal SpawnCharacter{ get; set;}

        public override void Execute()
        {
            // A null or empty selected character falls back to the default character; otherwise
            // the selected character and uniform are looked up together.
            SpawnCharacter.Dispatch(string.IsNullOrEmpty(Inventory.SelectedCharacter) ? Characters.GetDefaultCharacter() : Characters.GetCharacter(Inventory.SelectedCharacter,Inventory.SelectedUniform,false));
        }
    }
}
