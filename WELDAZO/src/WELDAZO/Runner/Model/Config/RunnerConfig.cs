/*
 * Loads a fixed set of CSV configuration tables through an injected resource loader and keeps them
 * in one list that later lookups, validation and processing all share. Resources must be set, by
 * constructor or injection, before anything is loaded. LoadAll reads every table from a path built
 * from NormalConfigsRoot, and LoadPrefabMappingConfig adds a region-specific table on demand. A
 * file the loader does not find is skipped silently, so that table is simply absent and GetTable
 * returns null for its type. ValidateAll and ProcessAll then walk the list in load order.
 */
using WELDAZO.Generic.Config;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using WELDAZO.Generic;
using WELDAZO.Generic.Extensions;

namespace WELDAZO.Runner.Model.Config
{
	/// <summary>
	/// Holds parsed tables keyed only by their runtime type, so each lookup scans the loaded list
	/// rather than a dictionary.
	/// </summary>
	public class RunnerConfig:IConfig,IRunnerConfig {
		public const string BundleName = "config";
		/// <summary>
		/// Prefixed to every generated path below, so "Generated/Shop.Shop.csv" is requested as
		/// "Config/Generated/Shop.Shop.csv".
		/// </summary>
		public const string NormalConfigsRoot = "Config/";
		public const string TestingConfigsRoot = "Config.Testing/";
		private const string SpeedConfigTablePath = "Generated/SpeedSettings.csv";
		private const string ShopLotsPath = "Generated/Shop.Shop.csv";
		private const string ShopCharacterPath = "Generated/Shop.Characters.csv";
		private const string ShopPacksPath = "Generated/Shop.PackItems.csv";
		private const string ScootersConfigTablePath = "Generated/Scooters.Scooters.csv";
		private const string DailyChallengeConfigTablePath = "Generated/DailyChallenge.csv";
		private const string DayEventConfigTablePath = "Generated/DayEvents.TimeConfig.csv";
		private const string DayEventPushConfigTablePath = "Generated/DayEvents.PushConfig.csv";
		private const string ScooterSettingsConfigTablePath = "Generated/Scooters.Settings.csv";
		private const string PowerUpsConfigTablePath = "Generated/PowerUpsSettings.Powerups.csv";
		private const string PowerUpsImprovesConfigTablePath = "Generated/PowerUpsSettings.Improvements.csv";
		private const string PowerUpsHudConfigTablePath = "Generated/PowerUpsSettings.Hud.csv";
		private const string CharactersConfigTablePath = "Generated/CharactersSettings.Characters.csv";
		private const string UniformsConfigTablePath = "Generated/CharactersSettings.Uniforms.csv";
		private const string UniformPartsConfigTablePath = "Generated/CharactersSettings.UniformParts.csv";
		private const string CharactersCategoriesConfigTablePath = "Generated/CharactersSettings.Categories.csv";
		private const string QuestsConfigTablePath = "Generated/ProgressPath.Quests.csv";
		private const string RankConfigTablePath = "Generated/ProgressPath.Ranks.csv";
		private const string DropRateConfigTablePath = "Generated/DropRate.drop_rate.csv";
		private const string MysteryBoxShowparamsConfigTablePath = "Generated/DropRate.show_params.csv";
		private const string DifficultyOptionsTablePath = "Generated/GameplaySettings.Difficulty.csv";
		private const string VariablesTablePath = "Generated/GameplaySettings.Variables.csv";
		/// <summary>
		/// The {0} placeholder takes the region name, so region "Main" resolves to
		/// "Config/Generated/PrefabMapping.Main.csv".
		/// </summary>
		private const string PrefabMappingPath = "Generated/PrefabMapping.{0}.csv";
		private const string PrefabMappingSettingPath = "Generated/PrefabMapping.Setting.csv";
		private const string SpecialOffersPath = "Generated/SpecialOffers.Offers.csv";
		private const string GuestAvatarsPath = "Generated/GuestAvatars.csv";
		private const string BagPacksPath = "Generated/SpecialOffers.Bags.csv";
		private const string BonusesConfigTable = "Generated/Bonuses.bonuses.csv";
		private const string BonusGroupsConfigTable = "Generated/Bonuses.groups.csv";
		private const string ContestTablePath = "Generated/Events.Events.csv";
		private const string ContestLeaguesTablePath = "Generated/Events.Leagues.csv";
		private const string ContestLeaguePrizesTablePath = "Generated/Events.Leagues_Rewards.csv";
		private const string ContestPremierLeaguePrizesTable = "Generated/Events.Final_Rewards.csv";
		private const string ContestCheckPointsTablePath = "Generated/Events.CheckPoints.csv";
		private const string ContestBallsWeightTablePath = "Generated/Events.BallsWeight.csv";
		private const string ContestBallsDistributionTablePath = "Generated/Events.BallsDistribution.csv";
		private const string ContestCountriesTablePath = "Generated/Events.Countries.csv";
		private const string ContestLeaguesMedalsTablePath = "Generated/Events.Medals.csv";
		private const string CollectionsTablePath = "Generated/Collections.Collections.csv";
		private const string CollectionItemsTablePath = "Generated/Collections.Items.csv";
		private const string CommonAchievsTablePath = "Generated/Achievements.Common.csv";
		private const string CollectAchievsTablePath = "Generated/Achievements.Collect.csv";
		private const string BRATETORResourcesPath = "Generated/BRATETORResources.csv";
		private const string InAppStoreTaxesPath = "Generated/InAppStoreTaxes.csv";
		private const string FakeFootballPlayersPath = "Generated/FakeFootballPlayers.csv";
		private const string LocalNotificationsTablePath = "Generated/LocalNotifications.csv";
		private const string AdTablePath = "Generated/AdSettings.csv";
		private const string TimeRewardTablePath = "Generated/TimeRewards.csv";
		private const string FriendGiftingTablePath = "Generated/FriendGifting.Common.csv";
		private const string EarnCoinsLinksTablePath = "Generated/EarnCoinsLinks.csv";
		private const string FriendGiftsTablePath = "Generated/FriendGifting.GiftList.csv";
		private const string LocalizationFileName = "Localization";

		/// <summary>
		/// Set only at the end of LoadAll and never cleared here, so LoadPrefabMappingConfig alone
		/// does not make IsInited true.
		/// </summary>
		private bool _loaded = false;
		/// <summary>
		/// Tables in the order they were loaded; nothing here removes entries, so calling LoadAll
		/// twice appends a second instance of each table and lookups keep returning the first one.
		/// </summary>
		private readonly List<WELDAZO.Generic.Config.IConfigTable> _configs = new List<WELDAZO.Generic.Config.IConfigTable>();

		/// <summary>
		/// With this constructor, Resources must arrive by injection; until then any load
		/// dereferences a null loader and throws NullReferenceException.
		/// </summary>
		public RunnerConfig() { }

		public RunnerConfig(IConfigResources res) { Resources = res; }

		/// <summary>
		/// Writable from outside but readable only inside the class, so the loader can be supplied
		/// without callers reading it back.
		/// </summary>
		[Inject]
		public IConfigResources Resources {private get;set;}

		public bool IsInited { get { return _loaded; } }

		/// <summary>
		/// Null when the ad settings file was not found during LoadAll.
		/// </summary>
		public AdTable AdTable { get { return GetTable<AdTable>(); } }

		/// <summary>
		/// The order of these calls fixes the order in which ValidateAll reports errors and
		/// ProcessAll processes tables. Per-region prefab mapping is not read here; only its
		/// Setting table is.
		/// </summary>
		public void LoadAll () {
			this.LoadConfig<SpeedSettingsConfigTable>(NormalConfigsRoot + SpeedConfigTablePath);
			this.LoadConfig<ShopLotsTable>(NormalConfigsRoot + ShopLotsPath);
			this.LoadConfig<ShopCharacterTable>(NormalConfigsRoot + ShopCharacterPath);
			this.LoadConfig<ShopPacksTable>(NormalConfigsRoot + ShopPacksPath);
			this.LoadConfig<GiftsRateConfigTable>(NormalConfigsRoot + DropRateConfigTablePath);
			this.LoadConfig<MysteryBoxShowParamsTable>(NormalConfigsRoot + MysteryBoxShowparamsConfigTablePath);
			this.LoadConfig<DailyChallengeConfigTable>(NormalConfigsRoot + DailyChallengeConfigTablePath);
			this.LoadConfig<DayEventConfigTable>(NormalConfigsRoot + DayEventConfigTablePath);
			this.LoadConfig<DayEventPushConfigTable>(NormalConfigsRoot + DayEventPushConfigTablePath);
			this.LoadConfig<ScootersConfigTable>(NormalConfigsRoot + ScootersConfigTablePath);
			this.LoadConfig<ScooterSettingsConfigTable>(NormalConfigsRoot + ScooterSettingsConfigTablePath);
			this.LoadConfig<PowerUpsConfigTable>(NormalConfigsRoot + PowerUpsConfigTablePath);
			this.LoadConfig<PowerUpsImprovesConfigTable>(NormalConfigsRoot + PowerUpsImprovesConfigTablePath);
			this.LoadConfig<PowerUpsHudConfigTable>(NormalConfigsRoot + PowerUpsHudConfigTablePath);
			this.LoadConfig<CharactersConfigTable>(NormalConfigsRoot + CharactersConfigTablePath);
			this.LoadConfig<UniformsConfigTable>(NormalConfigsRoot + UniformsConfigTablePath);
			this.LoadConfig<UniformPartsConfigTable>(NormalConfigsRoot + UniformPartsConfigTablePath);
			this.LoadConfig<CategoriesConfigTable>(NormalConfigsRoot + CharactersCategoriesConfigTablePath);
			this.LoadConfig<QuestsConfigTable>(NormalConfigsRoot + QuestsConfigTablePath);
			this.LoadConfig<RankConfigTable>(NormalConfigsRoot + RankConfigTablePath);
			this.LoadConfig<DifficultyConfigTable>(NormalConfigsRoot + DifficultyOptionsTablePath);
			this.LoadConfig<VariablesConfigTable>(NormalConfigsRoot + VariablesTablePath);
			this.LoadConfig<PrefabMappingSettingTable>(NormalConfigsRoot + PrefabMappingSettingPath);
			this.LoadConfig<BonusesConfigTable>(NormalConfigsRoot + BonusesConfigTable);
			this.LoadConfig<BonusGroupsConfigTable>(NormalConfigsRoot + BonusGroupsConfigTable);
			this.LoadConfig<ContestsTable>(NormalConfigsRoot + ContestTablePath);
			this.LoadConfig<ContestLeaguesTable>(NormalConfigsRoot + ContestLeaguesTablePath);
			this.LoadConfig<ContestLeaguesPrizesTable>(NormalConfigsRoot + ContestLeaguePrizesTablePath);
			this.LoadConfig<ContestPremierLeaguePrizesTable>(NormalConfigsRoot + ContestPremierLeaguePrizesTable);
			this.LoadConfig<ContestBallWeightTable>(NormalConfigsRoot + ContestBallsWeightTablePath);
			this.LoadConfig<ContentBallsDistributionTable>(NormalConfigsRoot + ContestBallsDistributionTablePath);
			this.LoadConfig<ContestCountriesTable>(NormalConfigsRoot + ContestCountriesTablePath);
			this.LoadConfig<ContestLeaguesMedalsTable>(NormalConfigsRoot + ContestLeaguesMedalsTablePath);
			this.LoadConfig<ContestCheckPointsTable>(NormalConfigsRoot + ContestCheckPointsTablePath);
			this.LoadConfig<CollectionsTable>(NormalConfigsRoot + CollectionsTablePath);
			this.LoadConfig<CollectionItemsTable>(NormalConfigsRoot + CollectionItemsTablePath);
			this.LoadConfig<CommonAwardsTable>(NormalConfigsRoot + CommonAchievsTablePath);
			this.LoadConfig<CollectAwardsTable>(NormalConfigsRoot + CollectAchievsTablePath);
			this.LoadConfig<BRATETORResourcesTable>(NormalConfigsRoot + BRATETORResourcesPath);
			this.LoadConfig<InAppPurchaseStoreTaxes>(NormalConfigsRoot + InAppStoreTaxesPath);
			this.LoadConfig<FakeFootballPlayersConfigTable>(NormalConfigsRoot + FakeFootballPlayersPath);
			this.LoadConfig<LocalNotificationsConfigTable>(NormalConfigsRoot + LocalNotificationsTablePath);
			this.LoadConfig<AdTable>(NormalConfigsRoot + AdTablePath);
			this.LoadConfig<TimeRewardsConfigTable>(NormalConfigsRoot + TimeRewardTablePath);
			this.LoadConfig<FriendGiftsConfigTable>(NormalConfigsRoot + FriendGiftsTablePath);
			this.LoadConfig<FriendGiftingConfigTable>(NormalConfigsRoot + FriendGiftingTablePath);
			this.LoadConfig<EarnCoinsLinksConfigTable>(NormalConfigsRoot + EarnCoinsLinksTablePath);
			this.LoadConfig<SpecialOffersTable>(NormalConfigsRoot + SpecialOffersPath);
			this.LoadConfig<GuestAvatarsConfigTable>(NormalConfigsRoot + GuestAvatarsPath);
			this.LoadConfig<BagPacksTable>(NormalConfigsRoot + BagPacksPath);

			// Reached even when some files were missing, since LoadConfig skips them without
			// failing, so IsInited means the pass ran rather than that every table exists.
			_loaded = true;
		}

		private void ReloadLocalization(string path) {
			// The as cast yields null both when nothing is found and when the asset is not a
			// TextAsset; either way Localization is left unchanged.
			var localizationFile = Resources.Load(path) as UnityEngine.TextAsset;
			if (localizationFile != null) {
				Localization.Load(localizationFile);
			}
		}

		/// <summary>
		/// Load prefabs configuration file for specified region
		/// </summary>
		public void LoadPrefabMappingConfig(string regionName) {
			// Each call appends another PrefabMappingTable, so after loading a second region
			// GetTable<PrefabMappingTable>() still returns the first region's table.
			this.LoadConfig<PrefabMappingTable>(NormalConfigsRoot + string.Format(PrefabMappingPath, regionName));
		}

		/// <summary>
		/// Validates every table instead of stopping at the first failure, and returns false if any
		/// table failed. Cell-level errors go to errorHandler through ValidationFailed, already
		/// formatted with table, row and column, and a failing table also gets one summary line.
		/// </summary>
		public bool ValidateAll(Action<string> errorHandler) {
			Action<WELDAZO.Generic.Config.IConfigTable, int, int, string> tableErrorHandler = (table, row, column, msg) =>
				errorHandler.Dispatch(WELDAZO.Generic.ConfigValidationMessage.Format(table, row, column, msg));

			bool res = true;
			foreach (WELDAZO.Generic.Config.IConfigTable c in this._configs) {
				// Subscribed only for the duration of this table's Validate and removed right
				// after, so a table validated again later does not report through a stale handler
				// or report twice.
				c.ValidationFailed += tableErrorHandler;
				if (!c.Validate()) {
					res = false;
					errorHandler("Invalid table: " + c.ToString());
				}
				c.ValidationFailed -= tableErrorHandler;
			}
			return res;
		}

		/// <summary>
		/// Runs Process on each loaded table in load order; tables added later by
		/// LoadPrefabMappingConfig are included only if they were loaded before this call.
		/// </summary>
		public void ProcessAll () {
			foreach (WELDAZO.Generic.Config.IConfigTable c in this._configs) {
				c.Process();
			}
		}

		public T GetTable<T>() where T : class, WELDAZO.Generic.Config.IConfigTable {
			// OfType matches subclasses and implemented interfaces too, so the first compatible
			// table in load order wins; with no match the result is null.
			var res = this._configs.OfType<T>().FirstOrDefault();
			if (res != null) {
				return res;
			}
			return null;
		}

		public T GetTable<T>(string name) where T : class, WELDAZO.Generic.Config.INamedConfigTable {
			return this._configs.OfType<T>().FirstOrDefault();
		}

		/// <summary>
		/// A null reader from LoadText means the file was not found, and the table is then neither
		/// created nor added. Otherwise the parsed rows are passed to the new table together with
		/// the file name.
		/// </summary>
		public void LoadConfig<T> (string filename) where T : class, WELDAZO.Generic.Config.IConfigTable, new() {
			var fileReader = Resources.LoadText(filename);
			if (fileReader != null) {
				var table = new T();
				table.LoadData(CsvUtils.LoadTable(fileReader), new[] {filename});
				this._configs.Add(table);
			}
		}

		/// <summary>
		/// Builds a table from an arbitrary reader without adding it to _configs, so GetTable,
		/// ValidateAll and ProcessAll never see it, and no file name is passed to LoadData.
		/// </summary>
		public T LoadTable<T>(StreamReader reader) where T : class, WELDAZO.Generic.Config.IConfigTable, new() {
			var table = new T();
			table.LoadData(CsvUtils.LoadTable(reader));
			return table;
		}
	}
}
