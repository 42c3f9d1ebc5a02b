using System.Linq;
using UnityEngine;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Model.BagGift;
using WELDAZO.Runner.Model.Config;
using WELDAZO.Runner.Stats;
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
            Random.InitState(7);
        }

        private BagGift[] Open(int bags)
        {
            return Enumerable.Range(0, bags).Select(i => _generator.NextGift(Bag)).ToArray();
        }

        private static float Share(BagGift[] gifts, BagGiftType type)
        {
            return gifts.Count(g => g.Gift == type) / (float)gifts.Length;
        }

        [Fact]
        public void Gifts_come_out_of_a_bag_in_the_shares_of_its_drop_rates()
        {
            var gifts = Open(4000);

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
            _inventory.SetCollectionItems("Ball", 3, false);

            var gifts = Open(1000);

            Assert.DoesNotContain(gifts, g => g.Gift == BagGiftType.Collection);
            Assert.InRange(Share(gifts, BagGiftType.Money), 0.70f / 0.95f - 0.04f, 0.70f / 0.95f + 0.04f);
        }
    }
}
