/*
 * Opens bags through GiftGenerator thousands of times with Unity's Random seeded to 7 and checks
 * that each gift type's share falls in a range around its drop rate. The generator gets
 * Characters, Collections and an Inventory built from the shipped config, plus a GameState from
 * GameWorld. The jackpot test swaps that GameState for a fake that returns a double-jackpot bonus.
 */
using System.Linq;
using UnityEngine;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Model.BagGift;
using WELDAZO.Runner.Model.Config;
using WELDAZO.Runner.Stats;
using Game.Tests.Level;
using WELDAZO.Runner;
using Xunit;

namespace Game.Tests.Game
{
    /// <summary>
    /// The bronze bag of the shipped drop rates (B_Bag): money 70, a shield 15, a whistle 10, the
    /// collection's ball 5.
    /// </summary>
    [Collection("Unity player")]
    public class GiftGeneratorTests
    {
        private const string Bag = "B_Bag";
        /// <summary>
        /// Field initializers run before the constructor body, so the config is loaded and
        /// PlayerPrefs cleared before the inventory loads its data.
        /// </summary>
        private readonly RunnerConfig _config = GameWorld.LoadConfig();
        private readonly Inventory _inventory;
        private readonly GiftGenerator _generator;

        public GiftGeneratorTests()
        {
            var characters = GameModels.NewCharacters(_config);
            var collections = GameModels.NewCollections(_config);
            _inventory = new Inventory { Characters = characters, Collections = collections, StatsSender = new StatsSender() };
            _inventory.LoadData();
            _generator = new GiftGenerator
            {
                Inventory = _inventory,
                GameState = GameWorld.NewGameState(),
                Characters = characters,
                Collections = collections
            };
            _generator.Configure(_config.GetTable<GiftsRateConfigTable>(), _config.GetTable<MysteryBoxShowParamsTable>());
            // A fixed seed makes the draws repeat exactly, so each range check gives the same
            // result on every run.
            Random.InitState(7);
        }

        private BagGift[] Open(int bags, string bag = Bag)
        {
            return Enumerable.Range(0, bags).Select(i => _generator.NextGift(bag)).ToArray();
        }

        private static float Share(BagGift[] gifts, BagGiftType type)
        {
            // The share is a fraction of all gifts; for example, 2800 money gifts out of 4000 give
            // 0.7.
            return gifts.Count(g => g.Gift == type) / (float)gifts.Length;
        }

        [Fact]
        public void Gifts_come_out_of_a_bag_in_the_shares_of_its_drop_rates()
        {
            var gifts = Open(4000);

            // The ranges are ±0.03 around 70%, ±0.02 around 15% and 10%, and ±0.015 around 5%.
            Assert.InRange(Share(gifts, BagGiftType.Money), 0.67f, 0.73f);
            Assert.InRange(Share(gifts, BagGiftType.Shield), 0.13f, 0.17f);
            Assert.InRange(Share(gifts, BagGiftType.Toot), 0.08f, 0.12f);
            Assert.InRange(Share(gifts, BagGiftType.Collection), 0.035f, 0.065f);
            Assert.All(gifts.Where(g => g.Gift == BagGiftType.Money), g => Assert.InRange((int)g.Count, 50, 150));
            Assert.All(gifts.Where(g => g.Gift == BagGiftType.Collection), g => Assert.Equal("Ball", g.Name));
        }

        [Fact]
        public void A_collection_item_held_up_to_its_limit_drops_out_of_the_bag()
        {
            // Holding 3 Balls, the collection's limit, removes the Collection gift, so money's
            // share becomes 70/95 ≈ 0.737, checked within ±0.04.
            _inventory.SetCollectionItems("Ball", 3, false);

            var gifts = Open(1000);

            Assert.DoesNotContain(gifts, g => g.Gift == BagGiftType.Collection);
            Assert.InRange(Share(gifts, BagGiftType.Money), 0.70f / 0.95f - 0.04f, 0.70f / 0.95f + 0.04f);
        }

        /// <summary>
        /// The jackpot day's rate multiplies what the super box gives (500 to 1000 coins, 3 to 5
        /// whistles, a shirt); the bronze bag gives as on any day.
        /// </summary>
        [Fact]
        public void On_a_double_jackpot_day_the_super_box_gives_twice_its_amounts()
        {
            System.Action stop;
            // The bonus has multiplier 2 and 3600 seconds on the context's host.
            var jackpot = new DayEventBonus(DayEventBonusType.DoubleJackpot, 2, 3600, RunnerContext.MonoInstance, out stop);
            // The fake GameState returns the jackpot bonus and an empty BagGifts list.
            _generator.GameState = Fake<IGameState>.With(("CurrDayEventBonus", jackpot), ("BagGifts", new BagGift[0]));

            var gifts = Open(1000, "B_SuperBox");

            // The super box's 500–1000 coins double to 1000–2000, its 3–5 whistles become 6–10,
            // and the collection count becomes 2.
            Assert.All(gifts.Where(g => g.Gift == BagGiftType.Money), g => Assert.InRange((int)g.Count, 1000, 2000));
            Assert.All(gifts.Where(g => g.Gift == BagGiftType.Toot), g => Assert.InRange((int)g.Count, 6, 10));
            Assert.All(gifts.Where(g => g.Gift == BagGiftType.Collection), g => Assert.Equal(2, (int)g.Count));
            Assert.Contains(gifts, g => g.Name == "Tshirt11");
            // The default B_Bag still gives 50–150 coins under the same jackpot.
            Assert.All(Open(1000).Where(g => g.Gift == BagGiftType.Money), g => Assert.InRange((int)g.Count, 50, 150));
        }
    }
}
