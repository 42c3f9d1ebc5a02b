/*
 * Checks Inventory wired to Characters and Collections from the shipped config, after
 * GameWorld.LoadConfig resets the player and clears PlayerPrefs. It covers how spending whistles
 * is reported and clamped, and how unlocking a uniform gives its character and changes the contest
 * start multiplier.
 */
using System.Collections.Generic;
using System.Linq;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Model.Config;
using WELDAZO.Runner.Stats;
using Xunit;

namespace Game.Tests.Game
{
    [Collection("Unity player")]
    public class InventoryTests
    {
        private readonly RunnerConfig _config = GameWorld.LoadConfig();
        private readonly Characters _characters;
        private readonly Inventory _inventory;

        public InventoryTests()
        {
            _characters = GameModels.NewCharacters(_config);
            _inventory = new Inventory
            {
                Characters = _characters,
                Collections = GameModels.NewCollections(_config),
                StatsSender = new StatsSender()
            };
            _inventory.LoadData();
        }

        [Fact]
        public void Whistles_spent_are_reported_as_spent_and_never_go_below_zero()
        {
            var spent = new List<string>();
            // Records each SpendItem event as "action item count" so the order and amounts can be
            // compared.
            _inventory.SpendItem += (action, item, count) => spent.Add(action + " " + item + " " + count);
            _inventory.Whistles = 5;

            // Traced: 5 − 3 = 2 reports 3. Subtracting 10 stops at 0 and reports only the 2
            // actually spent. Adding 4 reports nothing and leaves 4.
            _inventory.Whistles -= 3;
            _inventory.Whistles -= 10;
            _inventory.Whistles += 4;

            Assert.Equal(new[] { "Spend Toots 3", "Spend Toots 2" }, spent);
            Assert.Equal(4, _inventory.Whistles);
        }

        [Fact]
        public void A_uniform_unlocked_gives_the_character_it_is_the_base_of_and_raises_the_contest_multiplier()
        {
            var owned = new List<string>();
            _inventory.CharacterOwned += owned.Add;
            _inventory.UnlockCharacter("Alex");
            // With one character owned, the multiplier is 1; it reaches 2 after the second
            // character.
            Assert.Equal(1u, _inventory.ContestStartMultiplier);

            string character;
            // Sam_Facebook is a uniform of Sam, so unlocking it reports "Sam" through the out
            // argument. The test then unlocks Sam itself.
            var unlocked = _inventory.TryToUnlockUniform(_characters.AvailableUniforms.First(u => u.Id == "Sam_Facebook"), out character);
            _inventory.UnlockCharacter("Sam");

            Assert.True(unlocked);
            Assert.Equal("Sam", character);
            Assert.True(_inventory.IsUniformUnlocked("Sam_Facebook"));
            Assert.Equal(new[] { "Alex", "Sam" }, owned);
            Assert.Equal(2u, _inventory.ContestStartMultiplier);
        }
    }
}
