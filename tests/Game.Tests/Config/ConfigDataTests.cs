/*
 * Loads the shipped config tables the way the game does (every table, then the first region's
 * prefab mapping, then processing) and checks three things: they all validate, every listed table
 * is present, and the ids one table names exist in the tables that hold them. The tests share the
 * "Unity player" collection and call Player.Reset before and after each test. The malformed-table
 * test points Player.ResourcesPath at a temporary folder holding one bad CSV, and Dispose deletes
 * that folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.Host;
using WELDAZO.Generic.Config;
using WELDAZO.Runner;
using WELDAZO.Runner.Model.Config;
using Xunit;

namespace Game.Tests.Config
{
    /// <summary>
    /// The shipped tables, loaded from the game's Resources as ConfigureCommand loads them.
    /// </summary>
    [Collection("Unity player")]
    public class ConfigDataTests : IDisposable
    {
        /// <summary>
        /// Every table LoadAll and the region's prefab mapping load (two of them are internal, so
        /// the types are found by name).
        /// </summary>
        private static readonly string[] LoadedTables = (
            "SpeedSettingsConfigTable ShopLotsTable ShopCharacterTable ShopPacksTable GiftsRateConfigTable"
            + " MysteryBoxShowParamsTable DailyChallengeConfigTable DayEventConfigTable DayEventPushConfigTable"
            + " ScootersConfigTable ScooterSettingsConfigTable PowerUpsConfigTable PowerUpsImprovesConfigTable"
            + " PowerUpsHudConfigTable CharactersConfigTable UniformsConfigTable UniformPartsConfigTable"
            + " CategoriesConfigTable QuestsConfigTable RankConfigTable DifficultyConfigTable VariablesConfigTable"
            + " PrefabMappingSettingTable BonusesConfigTable BonusGroupsConfigTable ContestsTable ContestLeaguesTable"
            + " ContestLeaguesPrizesTable ContestPremierLeaguePrizesTable ContestBallWeightTable"
            + " ContentBallsDistributionTable ContestCountriesTable ContestLeaguesMedalsTable ContestCheckPointsTable"
            + " CollectionsTable CollectionItemsTable CommonAwardsTable CollectAwardsTable BRATETORResourcesTable"
            + " InAppPurchaseStoreTaxes FakeFootballPlayersConfigTable LocalNotificationsConfigTable AdTable"
            + " TimeRewardsConfigTable FriendGiftsConfigTable FriendGiftingConfigTable EarnCoinsLinksConfigTable"
            + " SpecialOffersTable GuestAvatarsConfigTable BagPacksTable PrefabMappingTable").Split(' ');

        /// <summary>
        /// Set only by the malformed-table test. It stays null otherwise, so Dispose has nothing to
        /// delete.
        /// </summary>
        private string _tempResources;

        public ConfigDataTests()
        {
            Player.Reset();
        }

        public void Dispose()
        {
            Player.Reset();
            // The folder holds Config/Generated subfolders, so the delete is recursive.
            if (_tempResources != null)
            {
                Directory.Delete(_tempResources, true);
            }
        }

        /// <summary>
        /// Processing runs last, after every table has been loaded, including the first region's
        /// prefab mapping (PrefabMappingTable in the list above).
        /// </summary>
        private static RunnerConfig LoadAsTheGameDoes()
        {
            var config = new RunnerConfig(new LocalConfigResources());
            config.LoadAll();
            config.LoadPrefabMappingConfig(Consts.Regions[0]);
            config.ProcessAll();
            return config;
        }

        private static IConfigTable Table(RunnerConfig config, string typeName)
        {
            // The true argument makes GetType throw on an unknown name, so a misspelled entry in
            // LoadedTables fails the test instead of yielding null.
            var type = typeof(RunnerConfig).Assembly.GetType("WELDAZO.Runner.Model.Config." + typeName, true);
            // Closes the parameterless generic GetTable<T> over the type found by name, because
            // internal types cannot be written as type arguments here.
            var getTable = typeof(RunnerConfig).GetMethod("GetTable", Type.EmptyTypes).MakeGenericMethod(type);
            return (IConfigTable)getTable.Invoke(config, null);
        }

        [Fact]
        public void EveryShippedTableLoadsAndValidates()
        {
            var config = LoadAsTheGameDoes();
            var errors = new List<string>();

            // ValidateAll reports each problem through the callback, and the joined list becomes
            // the failure message. Asserting Empty as well catches errors reported while
            // ValidateAll still returned true.
            Assert.True(config.ValidateAll(errors.Add), string.Join("\n", errors));
            Assert.Empty(errors);
            // A table that LoadAll or the prefab mapping did not load shows up here as null.
            Assert.DoesNotContain(LoadedTables, t => Table(config, t) == null);
            // The AdTable property must be the same instance that GetTable returns.
            Assert.Same(config.GetTable<AdTable>(), config.AdTable);
        }

        [Fact]
        public void ShippedTablesNameOnlyIdsTheOtherTablesHold()
        {
            var config = LoadAsTheGameDoes();
            // Keys the lots by column 0. ToDictionary throws on a repeated key, so duplicate lot
            // ids also fail the test.
            var lots = config.GetTable<ShopLotsTable>().Rows.ToDictionary(r => r[0], r => r);
            // Column 4 is what a lot gives, and column 3 (checked below) is its kind, such as Bag
            // or Pack.
            var lotObjects = lots.Values.Select(r => r[4]).ToList();
            var packs = config.GetTable<ShopPacksTable>().Rows.ToList();
            var bags = config.GetTable<GiftsRateConfigTable>().Rows.Select(r => r[2]).ToList();
            var uniforms = config.GetTable<UniformsConfigTable>().Rows.Select(r => r[0]).ToList();
            var quests = config.GetTable<QuestsConfigTable>().Quests.Keys;
            var bonuses = config.GetTable<BonusesConfigTable>().Rows.Select(r => r[0]).ToList();
            // Collects contest prize lot ids from column 3 of the league prizes (an internal
            // table, found by name) and column 4 of the premier league prizes.
            var contestLots = Table(config, "ContestLeaguesPrizesTable").Rows.Select(r => r[3])
                .Concat(config.GetTable<ContestPremierLeaguePrizesTable>().Rows.Select(r => r[4]));

            Assert.Contains("DoubleCoins", lotObjects);
            Assert.Contains("FacebookLogin", lotObjects);
            Assert.Contains("B_Bag", bags);
            Assert.All(lots.Values.Where(r => r[3] == "Bag"), r => Assert.Contains(r[4], bags));
            // A Pack lot names a pack by column 1 of the packs table. Each pack's kind is in
            // column 2 and its content in column 3.
            Assert.All(lots.Values.Where(r => r[3] == "Pack"), r => Assert.Contains(packs, p => p[1] == r[4]));
            Assert.All(packs.Where(p => p[2] == "Character"), p => Assert.Contains(p[3], uniforms));
            Assert.All(packs.Where(p => p[2] == "Bag"), p => Assert.Contains(p[3], bags));
            // Both the current and the old lot of every special offer must be shop lots.
            Assert.All(config.GetTable<SpecialOffersTable>().ReadSpecialOffers(), o =>
            {
                Assert.Contains(o.LotId.ToString(), lots.Keys);
                Assert.Contains(o.OldLotId.ToString(), lots.Keys);
            });
            Assert.All(contestLots, lot => Assert.Contains(lot, lots.Keys));
            Assert.All(config.GetTable<CharactersConfigTable>().Rows, r => Assert.Contains(r[7], uniforms));
            Assert.All(config.GetTable<RankConfigTable>().Ranks.SelectMany(r => r.questIds), id => Assert.Contains(id, quests));
            // The bonus groups header lists bonus ids after its first column.
            Assert.All(config.GetTable<BonusGroupsConfigTable>().Header.Skip(1), id => Assert.Contains(id, bonuses));
            Assert.Contains(config.GetTable<VariablesConfigTable>().Rows.Single(r => r[0] == "SuperkickBonusValue")[1],
                config.GetTable<BonusGroupsConfigTable>().Rows.Select(r => r[0]));
            // This is the reverse check: no earn-coins link may use an id that is also a shop lot.
            Assert.All(config.GetTable<EarnCoinsLinksConfigTable>().Recources, l => Assert.DoesNotContain(l.shopLotId.ToString(), lots.Keys));
        }

        [Fact]
        public void AMalformedTableIsRejectedWithTheCellAndTheTableNamed()
        {
            // A GUID in the name gives a fresh folder under the temp path each run.
            _tempResources = Path.Combine(Path.GetTempPath(), "weldazo-config-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(_tempResources, "Config", "Generated"));
            // The resource file carries a ".csv.txt" name, while the expected messages name it
            // without ".txt". Row 2 puts "fast" in column B, where SpeedID expects a number.
            File.WriteAllText(Path.Combine(_tempResources, "Config", "Generated", "GameplaySettings.Difficulty.csv.txt"),
                "Difficulty,SpeedID,Points\nEasy,fast,0\n");
            // LocalConfigResources now reads from the temporary folder, so DifficultyConfigTable
            // sees only this file.
            Player.ResourcesPath = _tempResources;
            var config = new RunnerConfig(new LocalConfigResources());
            var errors = new List<string>();

            // Loading accepts the bad cell; the problem only surfaces in ValidateAll.
            config.LoadAll();

            Assert.False(config.ValidateAll(errors.Add));
            Assert.Equal(new[]
            {
                "Config/Generated/GameplaySettings.Difficulty.csv, line 2, column B: bad value 'fast'",
                "Invalid table: DifficultyConfigTable (Config/Generated/GameplaySettings.Difficulty.csv)"
            }, errors);
        }
    }
}
