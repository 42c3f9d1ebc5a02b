/*
 * Sets up the game on a StrangeIoC MVCSContext. The constructor first stores the context and its
 * view in statics, so plain objects can resolve bindings and start coroutines. The framework's
 * Start then runs mapBindings, which registers signals, commands, models, controllers, the first
 * scene's objects and the mediators in that order. After mapping, Launch starts the SDK, keeps the
 * context object across scene loads and shows the loader view. CreateLevelObjects is called later,
 * once per level, to build that level's view hierarchy from Resources.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalneVan;
using strange.extensions.context.api;
using strange.extensions.context.impl;
using strange.extensions.signal.impl;
using WELDAZO.Generic.Config;
using WELDAZO.Runner.Commands;
using WELDAZO.Runner.Controllers;
using WELDAZO.Runner.Controllers.DailyChallenge;
using WELDAZO.Runner.Controllers.Social;
using WELDAZO.Runner.Level;
using WELDAZO.Runner.Mediators;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Model.BagGift;
using WELDAZO.Runner.Model.Config;
using WELDAZO.Runner.Model.Contests;
using WELDAZO.Runner.Model.DailyChallenge;
using WELDAZO.Runner.Model.Level;
using WELDAZO.Runner.Signals;
using WELDAZO.Runner.Sound;
using WELDAZO.Runner.Stats;
using WELDAZO.Runner.Views;
using WELDAZO.UI;
using WELDAZO.Unity.ObjectPool;
using UnityEngine;

namespace WELDAZO.Runner
{
    /// <summary>
    /// The game's context: every binding of the game, the objects of the first scene, and the launch
    /// that sets the game going (the loader then runs the boot: config, saves, the main scene, the main
    /// menu).
    /// </summary>
    public class RunnerContext : MVCSContext
    {
        /// <summary>
        /// The context built last; GetInstance resolves through it, so a second RunnerContext would
        /// replace the first one here.
        /// </summary>
        private static RunnerContext _instance;

        /// <summary>
        /// The MonoBehaviour that runs the coroutines of objects that are not MonoBehaviours (the
        /// ContextView, kept across scene loads).
        /// </summary>
        public static MonoBehaviour MonoInstance { get; set; }

        /// <summary>
        /// Ids of the remote content that may hold the config bundle, tried in order.
        /// </summary>
        public static IEnumerable<string> ConfigContentId
        {
            // A new one-element array is built on each read, so the list holds a single id to try.
            get { return new[] { "config" }; }
        }

        /// <summary>
        /// What the running context binds to T (default when no context runs yet).
        /// </summary>
        public static T GetInstance<T>()
        {
            // Before any context is constructed this gives default(T), which is null for reference
            // types, instead of failing.
            return _instance == null ? default(T) : _instance.injectionBinder.GetInstance<T>();
        }

        /// <summary>
        /// Made with manual mapping: the statics are set first, then the ContextView calls Start().
        /// </summary>
        public RunnerContext(MonoBehaviour view) : base(view, ContextStartupFlags.MANUAL_MAPPING)
        {
            // With MANUAL_MAPPING the base constructor does not map anything, so both statics are
            // already set before any binding or Launch code runs.
            _instance = this;
            MonoInstance = view;
        }

        /// <summary>
        /// Runs once inside Start. Every step only adds bindings, except MapSceneObjects, which
        /// also creates GameObjects under the context view.
        /// </summary>
        protected override void mapBindings()
        {
            MapSignals();
            MapCommands();
            MapModels();
            MapControllers();
            MapSceneObjects();
            MapMediators();
        }

        /// <summary>
        /// The SDK is started, Context kept across the loading of the main scene, and the loader shown:
        /// its mediator runs the boot from there.
        /// </summary>
        public override void Launch()
        {
            // The cast requires the context view to be a RunnerContextView; any other view type
            // throws InvalidCastException here.
            SdkMain.Init(((RunnerContextView)contextView).ApiToken);
            // Everything MapSceneObjects created is parented under this object, so it all survives
            // the main scene load together with the context.
            UnityEngine.Object.DontDestroyOnLoad(contextView.gameObject);
            // This resolves the RootUIViewManager bound by value in MapSceneObjects, so Launch
            // only works after mapping has run.
            injectionBinder.GetInstance<IRootUIViewManager>().SwitchTo<LoaderView>();
        }

        /// <summary>
        /// Every signal the game injects, one instance each.
        /// </summary>
        private void MapSignals()
        {
            // The scan keeps only concrete, non-open-generic BaseSignal types in the same
            // namespace as StartSignal. A signal class in any other namespace is not bound here
            // and has to be bound by hand.
            var signals = typeof(RunnerContext).Assembly.GetTypes()
                .Where(t => t.Namespace == typeof(StartSignal).Namespace && !t.IsAbstract && !t.IsGenericTypeDefinition &&
                    typeof(BaseSignal).IsAssignableFrom(t));
            foreach (var signal in signals)
            {
                // As singletons, every injection point and every command binding share one
                // instance of a signal, so a Dispatch reaches all of its listeners.
                injectionBinder.Bind(signal).ToSingleton();
            }
        }

        /// <summary>
        /// Dispatching a signal on the left runs its command on the right; the command gets the
        /// signal's arguments and its injections.
        /// </summary>
        private void MapCommands()
        {
            commandBinder.Bind<ConfigureSignal>().To<ConfigureCommand>();
            commandBinder.Bind<StartSignal>().To<StartCommand>();
            commandBinder.Bind<InitRunSignal>().To<InitRunCommand>();
            commandBinder.Bind<GameStartSignal>().To<StartGameCommand>();
            commandBinder.Bind<StartGameSignal>().To<StartParkourCommand>();
            commandBinder.Bind<StartRunSignal>().To<StartRunCommand>();
            commandBinder.Bind<StopRunSignal>().To<StopRunCommand>();
            commandBinder.Bind<EndRunSignal>().To<EndRunCommand>();
            commandBinder.Bind<PauseGameSignal>().To<PauseGameCommand>();
            commandBinder.Bind<ShowMainMenuSignal>().To<ShowMainMenuCommand>();
            commandBinder.Bind<CreateCharacterSignal>().To<CreateCharacterCommand>();
            commandBinder.Bind<CreateScooterSignal>().To<CreateScooterCommand>();
            commandBinder.Bind<CameraCollisionSignal>().To<CameraCollisionCommand>();
            commandBinder.Bind<QuickBuySignal>().To<QuickBuyCommand>();
            commandBinder.Bind<GameCenterGetUniformSignal>().To<GameCenterActionCommand>();
            commandBinder.Bind<ShowAccountWindowSignal>().To<ShowNewAccountCommand>();
            commandBinder.Bind<ShowGameCenterSignal>().To<ShowGameCenterCommand>();
            commandBinder.Bind<ShowAwardsSignal>().To<ShowAwardsCommand>();
            commandBinder.Bind<ShowSettingsSignal>().To<ShowSettingsCommand>();
            commandBinder.Bind<ShowShopSignal>().To<ShowShopCommand>();
            commandBinder.Bind<SaveDataSignal>().To<SaveDataCommand>();
            commandBinder.Bind<QuitGameSignal>().To<QuitGameCommand>();
            commandBinder.Bind<ContestInitializedSignal>().To<ContestInitializedCommand>();
            commandBinder.Bind<ShopLotPurchaseCancelled>().To<ShopLotPurchaseCancelledCommand>();
            commandBinder.Bind<ShopLotPurchaseFailed>().To<ShopLotPurchaseFailedCommand>();
            commandBinder.Bind<ResetProgressSignal>().To<ResetProgressCommand>();
            // Both commands run for the one signal, in binding order: NewLevelLoadedCommand first,
            // then CollectGarbageCommand.
            commandBinder.Bind<NewSceneLoadedSignal>().To<NewLevelLoadedCommand>().To<CollectGarbageCommand>();
            commandBinder.Bind<GiftRecievedSignal>().To<GiftRecievedCommand>();
            commandBinder.Bind<FacebookLinkedToBratetorSignal>().To<GiveFacebookGiftCommand>();
        }

        /// <summary>
        /// Each ToSingleton binding makes one instance on first request and then hands the same
        /// instance to every consumer. Classes bound to themselves must be injected by their class
        /// type, not through an interface.
        /// </summary>
        private void MapModels()
        {
            injectionBinder.Bind<IGameState>().To<GameState>().ToSingleton();
            injectionBinder.Bind<IInventory>().To<Inventory>().ToSingleton();
            injectionBinder.Bind<ICharacters>().To<Characters>().ToSingleton();
            // The one Scooters instance starts with an empty list, so DefaultScooterName,
            // GetScooter and GetDefaultScooter throw InvalidOperationException until Configure has
            // filled it.
            injectionBinder.Bind<IScooters>().To<Scooters>().ToSingleton();
            injectionBinder.Bind<IProgressManager>().To<ProgressManager>().ToSingleton();
            injectionBinder.Bind<IPowerUpsSettings>().To<PowerUpsSettings>().ToSingleton();
            injectionBinder.Bind<IPowerUpsManager>().To<PowerUpsManager>().ToSingleton();
            injectionBinder.Bind<ILevelModel>().To<LevelModel>().ToSingleton();
            injectionBinder.Bind<IDailyChallengeModel>().To<DailyChallengeModel>().ToSingleton();
            // Because this is a singleton, the visible cell count written by one consumer is the
            // value every other consumer reads.
            injectionBinder.Bind<ISettings>().To<Settings>().ToSingleton();
            injectionBinder.Bind<IRunnerConfig>().To<RunnerConfig>().ToSingleton();
            injectionBinder.Bind<IConfigResources>().To<BRATETORConfigResources>().ToSingleton();
            injectionBinder.Bind<Model.Collections>().ToSingleton();
            injectionBinder.Bind<IGiftGenerator>().To<GiftGenerator>().ToSingleton();
            injectionBinder.Bind<IRunnerFacebookHelper>().To<RunnerFacebookHelper>().ToSingleton();
            injectionBinder.Bind<IFriendGiftingState>().To<FriendGiftingController>().ToSingleton();
            injectionBinder.Bind<ContestMedalsRegistry>().ToSingleton();
            // SplashScreen is null and FadeTime is 0 on this shared instance until Setup has run.
            injectionBinder.Bind<SplashScreenController>().ToSingleton();
            injectionBinder.Bind<IRunnerSounds>().To<RunnerSounds>().ToSingleton();
            injectionBinder.Bind<ILanguageSelector>().To<LanguageSelector>().ToSingleton();
            injectionBinder.Bind<InputController>().ToSingleton();
        }

        private void MapControllers()
        {
            // One ShopController sits behind both IShopController and IConfigurable under the name
            // "Shop". An injection has to ask for that name to get it, and both interfaces then
            // yield the same object.
            injectionBinder.Bind<IShopController>().Bind<IConfigurable>().To<ShopController>().ToSingleton().ToName("Shop");
            injectionBinder.Bind<ISpeedController>().To<SpeedController>().ToSingleton();
            injectionBinder.Bind<ILevelController>().To<LevelController>().ToSingleton();
            injectionBinder.Bind<IGameplayController>().To<GameplayController>().ToSingleton();
            injectionBinder.Bind<ILeaderboardController>().To<LeaderboardController>().ToSingleton();
            injectionBinder.Bind<IDailyChallengeController>().To<DailyChallengeController>().ToSingleton();
            injectionBinder.Bind<IBagGiftOpeningController>().To<BagGiftOpeningController>().ToSingleton();
            injectionBinder.Bind<IAdController>().To<AdController>().ToSingleton();
            injectionBinder.Bind<IBonusController>().To<BonusController>().ToSingleton();
            injectionBinder.Bind<IContinuationController>().To<ContinuationController>().ToSingleton();
            injectionBinder.Bind<IDayEventController>().To<DayEventController>().ToSingleton();
            injectionBinder.Bind<IBeatingRecordController>().To<BeatingRecordController>().ToSingleton();
            injectionBinder.Bind<IGameOverController>().To<GameOverController>().ToSingleton();
            injectionBinder.Bind<ILocalNotificationController>().To<LocalNotificationController>().ToSingleton();
            injectionBinder.Bind<ContestController>().ToSingleton();
            injectionBinder.Bind<FacebookLoginController>().ToSingleton();
            injectionBinder.Bind<EarnCoinsController>().ToSingleton();
            injectionBinder.Bind<ConsumePurchaseController>().ToSingleton();
            injectionBinder.Bind<CloudSaveController>().ToSingleton();
            injectionBinder.Bind<AwardsController>().ToSingleton();
            injectionBinder.Bind<BratetorAccountController>().ToSingleton();
            injectionBinder.Bind<GameServicesController>().ToSingleton();
            injectionBinder.Bind<TimeRewardController>().ToSingleton();
            injectionBinder.Bind<IAPController>().ToSingleton();
            injectionBinder.Bind<GameOverLeagueController>().ToSingleton();
            injectionBinder.Bind<ShowNewCharacterController>().ToSingleton();
            injectionBinder.Bind<PosterController>().ToSingleton();
            injectionBinder.Bind<PlayerCollisionController>().ToSingleton();
            injectionBinder.Bind<PlayerPositionChangedController>().ToSingleton();
            injectionBinder.Bind<StatsSender>().ToSingleton();
        }

        /// <summary>
        /// The objects the first scene holds under Context (so they stay when the main scene loads): the UI
        /// root with its camera, view manager and the views' prefabs (as its description in Resources
        /// sets them up), the sound dispatcher and the level generator with its database; the pool,
        /// pickups generator and props changer they work with.
        /// </summary>
        private void MapSceneObjects()
        {
            // All objects created below are parented here, so DontDestroyOnLoad in Launch covers
            // them.
            var context = contextView.transform;

            var uiRootDescription = Resources.Load<GameObject>("Start/UI Root");
            // The instance is parented to the context at creation, so it never sits at the scene
            // root.
            var uiRoot = (GameObject)UnityEngine.Object.Instantiate(uiRootDescription, context);
            // Copying the description's name removes the "(Clone)" suffix that Instantiate adds.
            uiRoot.name = uiRootDescription.name;
            // The binding is by value: every IRootUIViewManager injection gets this exact
            // component on the new UI root, not a fresh instance.
            injectionBinder.Bind<IRootUIViewManager>().ToValue(uiRoot.GetComponent<RootUIViewManager>());

            var sound = new GameObject("SoundDispatcher");
            // With worldPositionStays false the new object keeps its default local transform under
            // the context.
            sound.transform.SetParent(context, false);
            injectionBinder.Bind<ISoundDispatcher>().ToValue(sound.AddComponent<SoundDispatcher>());

            // The LevelDatabase asset is loaded once and bound by value. The generator below gets
            // the same asset, so ILevelDatabase consumers and the generator read the same data.
            var levelDatabase = Resources.Load<LevelDatabase>("Level/LevelDatabase");
            injectionBinder.Bind<ILevelDatabase>().ToValue(levelDatabase);
            var generator = new GameObject("LevelGenerator");
            generator.transform.SetParent(context, false);
            var levelGenerator = generator.AddComponent<LevelGenerator>();
            // The database is assigned directly because the generator is created here with
            // AddComponent rather than resolved through a binding.
            levelGenerator.LevelDatabase = levelDatabase;
            // Bound by value, so ILevelGenerator injections reach this component under the
            // context.
            injectionBinder.Bind<ILevelGenerator>().ToValue(levelGenerator);

            // Unlike the value bindings above, these two are made by type on first request and
            // shared after that.
            injectionBinder.Bind<ILevelPickupsGenerator>().To<LevelPickupsGenerator>().ToSingleton();
            injectionBinder.Bind<IMockPropsChanger>().To<MockPropsChanger>().ToSingleton();
            // The pool binding is the existing PoolManagerSingleton instance, so injected code and
            // direct users of the singleton work on the same pools.
            injectionBinder.Bind<IPoolManager>().ToValue(PoolManagerSingleton.Instance);
        }

        /// <summary>
        /// The objects a loaded level holds. The main scene's are under "Views" (the loader then moves
        /// it under Context): the level with the level's prefabs, the player, the camera, the frame
        /// updates and the tutorial, as its description in Resources sets them up.
        /// </summary>
        public void CreateLevelObjects(string level)
        {
            // The level name is used as a Resources folder: for example, level "Main" loads the
            // prefab at "Main/Views".
            var description = Resources.Load<GameObject>(level + "/Views");
            if (description == null)
            {
                // A level with no Views prefab creates nothing and raises no error; since the
                // method returns void, callers cannot tell this case apart from success.
                return;
            }

            // No parent is given, so the hierarchy starts at the root of the active scene.
            var views = (GameObject)UnityEngine.Object.Instantiate(description);
            // As with the UI root, this drops the "(Clone)" suffix.
            views.name = description.name;
            // Searching with includeInactive true also finds a LevelView on an inactive child. A
            // Views prefab without any LevelView throws NullReferenceException here. Prefabs
            // receives every GameObject under Resources "Level/Prefabs".
            views.GetComponentInChildren<LevelView>(true).Prefabs = Resources.LoadAll<GameObject>("Level/Prefabs");
            // Activation comes after Prefabs is set. If the description is saved inactive, its
            // components therefore wake with the prefab list already in place.
            views.SetActive(true);
        }

        /// <summary>
        /// Each instance of a view type on the left gets its own new mediator of the paired type
        /// once the view registers with the context.
        /// </summary>
        private void MapMediators()
        {
            mediationBinder.Bind<LoaderView>().To<LoaderMediator>();
            mediationBinder.Bind<MainMenuView>().To<MainMenuMediator>();
            mediationBinder.Bind<HudView>().To<HudMediator>();
            mediationBinder.Bind<LevelView>().To<LevelMediator>();
            mediationBinder.Bind<PlayerView>().To<PlayerMediator>();
            mediationBinder.Bind<ScooterView>().To<ScooterMediator>();
            mediationBinder.Bind<GameCameraView>().To<GameCameraMediator>();
            mediationBinder.Bind<GameUpdateView>().To<GameUpdateMediator>();
            mediationBinder.Bind<CollisionView>().To<CollisionMediator>();
            mediationBinder.Bind<StartSegmentView>().To<StartSegmentMediator>();
            mediationBinder.Bind<TutorialView>().To<TutorialMediator>();
            mediationBinder.Bind<AccountView>().To<AccountMediator>();
            mediationBinder.Bind<AwardsView>().To<AwardsMediator>();
            mediationBinder.Bind<BagOpeningView>().To<BagOpeningMediator>();
            mediationBinder.Bind<BuyCurrencyView>().To<BuyCurrencyMediator>();
            mediationBinder.Bind<ContestLoginContainerView>().To<ContestLoginMediator>();
            mediationBinder.Bind<ContestPosterView>().To<ContestPosterMediator>();
            mediationBinder.Bind<DailyChallengesView>().To<DailyChallengesMediator>();
            mediationBinder.Bind<DayEventInfoView>().To<DayEventInfoViewMediator>();
            mediationBinder.Bind<FacebookPosterView>().To<FacebookPosterMediator>();
            mediationBinder.Bind<GameCenterView>().To<GameCenterMediator>();
            mediationBinder.Bind<GameOverLeagueView>().To<GameOverLeagueMediator>();
            mediationBinder.Bind<GameOverView>().To<GameOverMediator>();
            mediationBinder.Bind<GameOverRatingView>().To<GameOverRatingMediator>();
            mediationBinder.Bind<LeaguesChangeView>().To<LeaguesChangeViewMediator>();
            mediationBinder.Bind<LevelUpView>().To<LevelUpMediator>();
            mediationBinder.Bind<MessageQueueView>().To<MessageQueueMediator>();
            mediationBinder.Bind<MissionView>().To<MissionMediator>();
            mediationBinder.Bind<MoneyPanelHudView>().To<MoneyPanelHudMediator>();
            mediationBinder.Bind<MoneyPanelView>().To<MoneyPanelMediator>();
            mediationBinder.Bind<MysteryBoxBannerView>().To<MysteryBoxBannerMediator>();
            mediationBinder.Bind<NewCharacterView>().To<NewCharacterMediator>();
            mediationBinder.Bind<NewRecordView>().To<NewRecordMediator>();
            mediationBinder.Bind<PausePopupView>().To<PausePopupMediator>();
            mediationBinder.Bind<QuitGamePopupView>().To<QuitGamePopupMediator>();
            mediationBinder.Bind<RateGameView>().To<RateGameMediator>();
            mediationBinder.Bind<RatingView>().To<RatingMediator>();
            mediationBinder.Bind<RestoreView>().To<RestoreMediator>();
            mediationBinder.Bind<RulesAndPrizesContainerView>().To<RulesAndPrizesMediator>();
            mediationBinder.Bind<SaveMePopupView>().To<SaveMePopupMediator>();
            mediationBinder.Bind<SettingsView>().To<SettingsMediator>();
            mediationBinder.Bind<ShopView>().To<ShopMediator>();
            mediationBinder.Bind<SpecialOffersView>().To<SpecialOffersMediator>();
            mediationBinder.Bind<TimeRewardView>().To<TimeRewardMediator>();
        }
    }
}
