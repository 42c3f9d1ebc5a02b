/*
 * Configures the game at startup from the config tables. It loads every table, loads the prefab
 * mapping for the first region, processes everything, and then gives each subsystem the tables it
 * needs through its Configure method. All subsystems come from Strange IoC injection. GetTable
 * reads only from the tables already loaded and processed, so the three loading steps must come
 * first.
 */
using WELDAZO.Generic.Config;
using WELDAZO.Generic.Logic;
using WELDAZO.Runner.Controllers;
using WELDAZO.Runner.Model.DailyChallenge;
using WELDAZO.Runner.Signals;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Model.Config;
using WELDAZO.Runner.Stats;
using WELDAZO.UI;

namespace WELDAZO.Runner.Commands
{
    /// <summary>
    /// The injected properties have private getters, so only Execute can read them. The injector
    /// can still set them from outside.
    /// </summary>
    public class ConfigureCommand : strange.extensions.command.impl.Command
    {
        [Inject]
        public AwardsController AwardsController { private get; set; }

        [Inject]
        public IBonusController BonusController { private get; set; }

        [Inject]
        public ICharacters Characters { private get; set; }

        [Inject]
        public Model.Collections Collections { private get; set; }

        [Inject]
        public IRunnerConfig Config { private get; set; }

        [Inject]
        public IDailyChallengeModel DailyChallengeModel { private get; set; }

        [Inject]
        public IRunnerFacebookHelper FBHelper { private get; set; }

        [Inject]
        public IGameplayController GameplayController { private get; set; }

        [Inject]
        public Model.BagGift.IGiftGenerator GiftGenerator { private get; set; }

        [Inject]
        public IPowerUpsSettings PowerUpsSettings { private get; set; }

        [Inject]
        public IProgressManager ProgressManager { private get; set; }

        [Inject]
        public PosterController PosterController { private get; set; }

        [Inject]
        public IScooters Scooters { private get; set; }

        /// <summary>
        /// Injected by the binding name "Shop", not by type alone. A binding with that name must
        /// exist.
        /// </summary>
        [Inject("Shop")]
        public IConfigurable ShopConfig { private get; set; }

        [Inject]
        public ISpeedController SpeedController { private get; set; }

        [Inject]
        public ILevelController LevelController { private get; set; }

        [Inject]
        public ContestController ContestController { private get; set; }

        [Inject]
        public ILeaderboardController LeaderboardController { private get; set; }

        [Inject]
        public StatsSender StatsSender { private get; set; }

        [Inject]
        public IContinuationController ContinuationController { private get; set; }
        
        [Inject]
        public WELDAZO.Runner.Level.IMockPropsChanger MockChanger { private get; set; }

        [Inject]
        public ILanguageSelector LanguageSelector { private get; set; }

        [Inject]
        public WELDAZO.Runner.Model.Contests.ContestMedalsRegistry ContestMedalsRegistry { private get; set; }

        [Inject]
        public WELDAZO.Runner.Model.SplashScreenController Splash { private get; set; }

        public override void Execute()
        {
            // Loads all tables first, so that the prefab mapping and ProcessAll have data to work
            // on.
            Config.LoadAll();

            
            // Uses only the first entry of Consts.Regions. The mapping tables given to MockChanger
            // below therefore come from that region.
            Config.LoadPrefabMappingConfig(Consts.Regions[0]);
            // Must run after both loads and before any GetTable call, so that every subsystem gets
            // processed tables.
            Config.ProcessAll();

            // GameplayController and PosterController both read VariablesConfigTable.
            GameplayController.Configure(
                 Config.GetTable<DifficultyConfigTable>(),
                 Config.GetTable<VariablesConfigTable>());

            // Power-up settings get three tables: base values, improvements and HUD data.
            PowerUpsSettings.Configure(
                 Config.GetTable<PowerUpsConfigTable>(),
                 Config.GetTable<PowerUpsImprovesConfigTable>(),
                 Config.GetTable<PowerUpsHudConfigTable>());

            SpeedController.Configure(
                 Config.GetTable<SpeedSettingsConfigTable>()
                );

            // Scooters get the settings table together with the scooter list.
            Scooters.Configure(
                 Config.GetTable<ScooterSettingsConfigTable>(),
                 Config.GetTable<ScootersConfigTable>()
            );

            // Characters get four tables: characters, uniforms, uniform parts and categories.
            Characters.Configure(
                Config.GetTable<CharactersConfigTable>(),
                Config.GetTable<UniformsConfigTable>(),
                Config.GetTable<UniformPartsConfigTable>(),
                Config.GetTable<CategoriesConfigTable>());

            DailyChallengeModel.Configure(
                Config.GetTable<DailyChallengeConfigTable>());

            ProgressManager.Configure(
                Config.GetTable<RankConfigTable>(),
                Config.GetTable<QuestsConfigTable>());

            // LevelController gets contest checkpoint, ball weight and ball distribution tables.
            LevelController.Configure(
                Config.GetTable<ContestCheckPointsTable>(),
                Config.GetTable<ContestBallWeightTable>(),
                Config.GetTable<ContentBallsDistributionTable>());

            Collections.Configure(
                    Config.GetTable<CollectionsTable>(),
                    Config.GetTable<CollectionItemsTable>()
                );

            GiftGenerator.Configure(
                    Config.GetTable<GiftsRateConfigTable>(),
                    Config.GetTable<MysteryBoxShowParamsTable>()
                 );

            AwardsController.Configure(
                    Config.GetTable<CommonAwardsTable>(),
                    Config.GetTable<CollectAwardsTable>()
                );

            // SpeedController gets the same SpeedSettingsConfigTable a second time here.
            SpeedController.Configure(
                 Config.GetTable<SpeedSettingsConfigTable>()
                );

            BonusController.Configure(
                 Config.GetTable<BonusesConfigTable>(),
                 Config.GetTable<BonusGroupsConfigTable>()
                );


            // StatsSender gets the in-app purchase store tax table.
            StatsSender.Configure(Config.GetTable<InAppPurchaseStoreTaxes>());
            // These prefab mapping tables include the region mapping loaded above.
            MockChanger.Configure(
                 Config.GetTable<PrefabMappingTable>(),
                 Config.GetTable<PrefabMappingSettingTable>()
                );

            PosterController.Configure(
                 Config.GetTable<VariablesConfigTable>()
                );

            FBHelper.Configure(
                 Config.GetTable<BRATETORResourcesTable>()
                );

            // The "Shop" configurable gets six tables: lots, characters, packs, earn-coins links,
            // bag packs and special offers.
            ShopConfig.Configure(
                 Config.GetTable<ShopLotsTable>(),
                 Config.GetTable<ShopCharacterTable>(),
                 Config.GetTable<ShopPacksTable>(),
                 Config.GetTable<EarnCoinsLinksConfigTable>(),
                 Config.GetTable<BagPacksTable>(),
                 Config.GetTable<SpecialOffersTable>()
                );

            // ContestController gets the league, league prize, premier league prize and country
            // tables.
            ContestController.Configure(
                Config.GetTable<ContestLeaguesTable>(),
                Config.GetTable<ContestLeaguesPrizesTable>(),
                Config.GetTable<ContestPremierLeaguePrizesTable>(),
                Config.GetTable<ContestCountriesTable>()
                );

            LeaderboardController.Configure(
                Config.GetTable<FakeFootballPlayersConfigTable>()
                );

            // Called last, with the league medals table.
            ContestMedalsRegistry.Configure(
                Config.GetTable<ContestLeaguesMedalsTable>()
                );
        }
    }
}
