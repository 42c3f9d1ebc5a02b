/*
 * Tests TimeRewardController with real Inventory, GameState and cloud saves, and with fakes for
 * ads, UI, the progress manager and friend gifting. Start is called by the constructor and again
 * in the restart test. It loads the inventory, deletes the cloud save, inits the saves, wires the
 * controller into GameState, then runs frames until a coin reward is current. The tests then
 * advance the engine's clock with Player.RunFor and check when the reward can be claimed. They
 * also check how the wait behaves across a pause, and how it carries over a save and a new Start.
 */
using RalneVan;
using UnityEngine;
using UnityEngine.Host;
using WELDAZO.Runner;
using WELDAZO.Runner.Controllers;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Model.BagGift;
using WELDAZO.Runner.Model.Config;
using WELDAZO.Runner.Signals;
using WELDAZO.Runner.Stats;
using WELDAZO.Runner.Views;
using Xunit;
using Assert = Xunit.Assert;
using Game.Tests.Level;
using Game.Tests.Sdk;

namespace Game.Tests.Game
{
    /// <summary>
    /// The shipped time rewards hold one reward: 100 coins after 5 minutes. The time reward
    /// controller starts once GameState hands it its reward setter and the saves are read.
    /// </summary>
    [Collection("Unity player")]
    public class TimeRewardControllerTests
    {
        /// <summary>
        /// The wait in seconds: 5 * 60 = 300.
        /// </summary>
        private const float Wait = 5 * 60;
        private readonly RunnerConfig _config = GameWorld.LoadConfig();
        /// <summary>
        /// The tests dispatch this signal to simulate the app being paused and resumed.
        /// </summary>
        private readonly AppPauseOrFocusChangedSignal _appPause = new AppPauseOrFocusChangedSignal();
        private GameState _gameState;
        private Inventory _inventory;
        private SaveDataSignal _save;
        private TimeRewardController _controller;

        public TimeRewardControllerTests()
        {
            // The platform and the message queue are set up before the first Start.
            SdkHost.LoadPlatform();
            MessageQueue.CreateMessageQueue();
            Start();
        }

        /// <summary>
        /// A start of the game, with what the last one kept in PlayerPrefs. The saves are read as
        /// on the start after a progress reset, which drops the cloud copy.
        /// </summary>
        private void Start()
        {
            _gameState = GameWorld.NewGameState();
            _gameState.TutorialFinished = true;
            _inventory = new Inventory { StatsSender = new StatsSender() };
            _inventory.LoadData();
            var saves = new CloudSaveController();
            // The cloud copy is deleted before InitSaves, so the saves start from PlayerPrefs
            // alone.
            CloudSaveController.DeleteSave();
            saves.InitSaves();
            _save = new SaveDataSignal();
            _controller = new TimeRewardController
            {
                AdController = Fake<IAdController>.With(),
                GameState = _gameState,
                Config = _config,
                SaveSignal = _save,
                Inventory = _inventory,
                GiftGenerator = new GiftGenerator(),
                BagOpeningController = new BagGiftOpeningController(),
                UIManager = Fake<IRootUIViewManager>.With(),
                CloudSaveController = saves,
                Stats = new StatsSender { GameState = _gameState, Inventory = _inventory, ProgressManager = Fake<IProgressManager>.With() },
                GameOverSignal = new GameOverSignal(),
                FriendGifting = Fake<IFriendGiftingState>.With(),
                EarnCoins = new EarnCoinsController()
            };
            // The pause signal is set before the controller is handed to GameState.
            _gameState.PauseFocusesignal = _appPause;
            _gameState.TimeRewardController = _controller;
            // Frames run for up to 5 seconds until the current reward's type is Coin. The assert
            // fails if that does not happen.
            Assert.True(Player.RunUntil(() => _gameState.CurrTimeReward.type == TimeRewardType.Coin, 5));
        }

        [Fact]
        public void A_time_reward_is_given_once_its_wait_has_run()
        {
            // After 290 seconds the claim gives nothing. After 11 more (301 in all) it adds the
            // 100 coins and the current reward type becomes None.
            Player.RunFor(Wait - 10);
            _controller.TryToClaimReward();
            Assert.Equal(0, _inventory.Coins);

            Player.RunFor(11);
            _controller.TryToClaimReward();

            Assert.Equal(100, _inventory.Coins);
            Assert.Equal(TimeRewardType.None, _gameState.CurrTimeReward.type);
        }

        [Fact]
        public void The_wait_stands_still_while_the_game_is_paused()
        {
            // 60 seconds pass before the pause, and the 300 seconds spent paused must not count.
            // The seconds left must stay within one second of 240 (from 239 to 241).
            Player.RunFor(60);
            _appPause.Dispatch(true);
            Player.RunFor(Wait);
            _appPause.Dispatch(false);

            Assert.InRange(_gameState.CurrTimeReward.SecondsToElapse, Wait - 61, Wait - 59);
        }

        [Fact]
        public void A_new_start_goes_on_with_the_wait_left()
        {
            Player.RunFor(120);
            // The save signal writes the state after 120 seconds. Destroy only takes effect at the
            // end of a frame, so Player.Step runs one frame before Start builds everything again.
            _save.Dispatch();
            UnityEngine.Object.Destroy(RunnerContext.MonoInstance.gameObject);
            Player.Step();

            Start();

            // About 180 seconds must remain (from 179 to 182): the time before the save carries
            // over into the new start.
            Assert.InRange(_gameState.CurrTimeReward.SecondsToElapse, Wait - 121, Wait - 118);
        }
    }
}
