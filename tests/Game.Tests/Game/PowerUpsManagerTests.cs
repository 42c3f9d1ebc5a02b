/*
 * Builds a PowerUpsManager with settings from the shipped power-up tables, a ProgressManager, an
 * Inventory, a muted sound dispatcher and one signal per dependency, then calls Init and
 * dispatches the run start. The tests collect Boots through CollectPowerupSignal and advance time
 * by dispatching UpdatePlayerSignal in 0.1-second steps. They read GameState.IsBootsUsing and the
 * list _over, to which each PowerupIsOverSignal dispatch adds its power-up type.
 */
using System.Collections.Generic;
using WELDAZO.Runner.Level;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Model.Config;
using WELDAZO.Runner.Params;
using WELDAZO.Runner.Signals;
using WELDAZO.Runner.Sound;
using WELDAZO.Runner.Stats;
using WELDAZO.Runner.Views.Params;
using Xunit;

namespace Game.Tests.Game
{
    /// <summary>
    /// Boots last 10 seconds at their first grade in the shipped power-up improvements; the player's
    /// frames count their timers down.
    /// </summary>
    [Collection("Unity player")]
    public class PowerUpsManagerTests
    {
        private readonly GameState _gameState;
        /// <summary>
        /// The test dispatches the collect and update signals itself, standing in for pickups and
        /// frames.
        /// </summary>
        private readonly CollectPowerupSignal _collect = new CollectPowerupSignal();
        private readonly UpdatePlayerSignal _update = new UpdatePlayerSignal();
        private readonly List<PowerupType> _over = new List<PowerupType>();

        public PowerUpsManagerTests()
        {
            var config = GameWorld.LoadConfig();
            _gameState = GameWorld.NewGameState();
            var settings = new PowerUpsSettings();
            settings.Configure(config.GetTable<PowerUpsConfigTable>(), config.GetTable<PowerUpsImprovesConfigTable>(),
                config.GetTable<PowerUpsHudConfigTable>());
            var stats = new StatsSender();
            var progressSignal = new ProgressSignal();
            // ProgressManager shares the same settings, GameState and stats sender as the manager.
            var progress = new ProgressManager { PowerUpsSettings = settings, GameState = _gameState, ProgressSignal = progressSignal, StatsSender = stats };
            progress.Configure(config.GetTable<RankConfigTable>(), config.GetTable<QuestsConfigTable>());
            progress.LoadData();
            var inventory = new Inventory { StatsSender = stats };
            inventory.LoadData();
            var powerupIsOver = new PowerupIsOverSignal();
            powerupIsOver.AddListener(_over.Add);
            var startRun = new StartRunSignal();
            var manager = new PowerUpsManager
            {
                PowerUpsSettings = settings,
                ProgressManager = progress,
                Inventory = inventory,
                RunnerSounds = new RunnerSounds { SoundDispatcher = new MutedSoundDispatcher() },
                GameState = _gameState,
                StatsSender = stats,
                StartRunSignal = startRun,
                CollectPowerupSignal = _collect,
                UpdatePlayerSignal = _update,
                ActivatePowerupSignal = new ActivatePowerupSignal(),
                StopRunSignal = new StopRunSignal(),
                EndRunSignal = new EndRunSignal(),
                ContinueGameSignal = new ContinueGameSignal(),
                TryActivateShieldSignal = new TryActivateShieldSignal(),
                ProtectedCrashSignal = new ProtectedCrashSignal(),
                PowerupPickedUpSignal = new PowerupPickedUpSignal(),
                PowerupIsOverSignal = powerupIsOver,
                SwitchGlovesSignal = new SwitchGlovesSignal(),
                SwitchBoots = new SwitchBootsSignal(),
                SwithShieldSignal = new SwitchShieldSignal(),
                CrashShieldSignal = new CrashShieldSignal(),
                SwitchToFlying = new SwitchToFlyingSignal(),
                SwitchScooterSignal = new SwitchScooterSignal(),
                ProgressSignal = progressSignal,
                SaveDataSignal = new SaveDataSignal()
            };
            // The run start is dispatched only after Init, so the tests collect power-ups into a
            // running game.
            manager.Init();
            startRun.Dispatch();
        }

        private void RunFor(float seconds)
        {
            // Rounds seconds × 10 to a whole step count: 9.8 gives 98 steps, 0.3 gives 3, and 2.3
            // gives 23. Adding 0.5 keeps a float just under the whole number, such as 97.99998,
            // from being cut to 97.
            for (var i = 0; i < (int)(seconds * 10 + 0.5f); i++)
            {
                _update.Dispatch(new UpdatePlayerParams { DeltaTime = 0.1f });
            }
        }

        [Fact]
        public void A_collected_power_up_lasts_its_duration_and_then_ends()
        {
            _collect.Dispatch(PlayerCollisionParams.PickupType.Boots);
            // At 9.8 seconds the boots' 10 seconds are not yet over; 0.3 more reaches 10.1, so
            // they end and are reported once.
            RunFor(9.8f);
            Assert.True(_gameState.IsBootsUsing);

            RunFor(0.3f);

            Assert.False(_gameState.IsBootsUsing);
            Assert.Equal(new[] { PowerupType.Boots }, _over);
        }

        [Fact]
        public void The_timers_stand_still_while_the_game_is_paused()
        {
            _collect.Dispatch(PlayerCollisionParams.PickupType.Boots);
            _gameState.IsPaused = true;
            // The 30 paused seconds do not count, so 9.8 seconds after unpausing is still under
            // 10.
            RunFor(30);
            _gameState.IsPaused = false;
            RunFor(9.8f);

            Assert.True(_gameState.IsBootsUsing);
            Assert.Empty(_over);
        }

        [Fact]
        public void Collecting_a_power_up_again_starts_its_time_over()
        {
            _collect.Dispatch(PlayerCollisionParams.PickupType.Boots);
            RunFor(8);
            // Collecting again at 8 seconds restarts the timer at 10. After 8 more seconds (16 in
            // all) the boots are still on, and 2.3 more passes 10 since the restart.
            _collect.Dispatch(PlayerCollisionParams.PickupType.Boots);
            RunFor(8);
            Assert.True(_gameState.IsBootsUsing);

            RunFor(2.3f);

            Assert.False(_gameState.IsBootsUsing);
        }
    }
}
