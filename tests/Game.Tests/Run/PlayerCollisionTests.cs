/*
 * Tests PlayerCollisionController on its own, away from a running game. Each test builds a
 * controller wired to fresh signals and dispatches collision parameters on the shared collision
 * signal. It then checks either the ordered list of signals the listeners heard or the game
 * state's run coins. Controller is called first in each test, so the controller is built and
 * initialized before any dispatch.
 */
using System.Collections.Generic;
using Game.Tests.Level;
using UnityEngine;
using UnityEngine.Host;
using WELDAZO.Runner.Commands;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Params;
using WELDAZO.Runner.Signals;
using WELDAZO.Runner.Stats;
using Xunit;

namespace Game.Tests.Run
{
    /// <summary>
    /// What the player's collisions do to a run, as PlayerCollisionController settles them.
    /// </summary>
    public class PlayerCollisionTests
    {
        private readonly PlayerCollisionSignal _collision = new PlayerCollisionSignal();
        /// <summary>
        /// Listeners append one entry per signal heard, in dispatch order, so a test can compare
        /// the whole sequence. xUnit builds a new instance for each test, so the list starts empty
        /// every time.
        /// </summary>
        private readonly List<string> _heard = new List<string>();

        public PlayerCollisionTests()
        {
            // Runs before every test, because xUnit constructs the class anew for each fact.
            Player.Reset();
        }

        private PlayerCollisionController Controller(IGameState gameState)
        {
            // Only five signals get recording listeners. The others are fresh signals that nothing
            // hears, so their dispatches leave no entry in _heard.
            var crash = new PlayerCrashSignal();
            crash.AddListener(type => _heard.Add("crash " + type));
            var stopRun = new StopRunSignal();
            stopRun.AddListener(() => _heard.Add("stop run"));
            var aside = new BouncePlayerAsideSignal();
            aside.AddListener(() => _heard.Add("bounce aside"));
            var protectedCrash = new ProtectedCrashSignal();
            protectedCrash.AddListener(() => _heard.Add("protected"));
            var clearTrack = new ClearTrackSignal();
            // The entry carries the z value, so a test can check where the clearing starts.
            clearTrack.AddListener(z => _heard.Add("clear track from " + z));
            var controller = new PlayerCollisionController
            {
                CollisionSignal = _collision,
                SwitchToFlyingSignal = new SwitchToFlyingSignal(),
                GameState = gameState,
                FullCollisionWithGoSignal = new FullCollisionWithGOSignal(),
                PlayerCrashSignal = crash,
                StopRunSignal = stopRun,
                BounceBackSignal = new BouncePlayerBackSignal(),
                BounceAsideSignal = aside,
                ProtectedCrashSignal = protectedCrash,
                ClearTrackSignal = clearTrack,
                ContinueGameSignal = new ContinueGameSignal(),
                PlayerPickupSignal = new PlayerPickupSignal(),
                ProgressSignal = new ProgressSignal(),
                StatsSender = new StatsSender()
            };
            controller.Init();
            return controller;
        }

        [Fact]
        public void AFallOffTheLevelEndsTheRunAsACrash()
        {
            Controller(Fake<IGameState>.With(("IsRunning", true)));

            // GameUpdateMediator reports a player below the level as a full collision with nothing.
            _collision.Dispatch(new PlayerCollisionParams(null, PlayerCollisionParams.TriggerType.FullCollision));

            // The comparison is ordered: the crash comes first, then the stop, then the bounce
            // aside.
            Assert.Equal(new[] { "crash Default", "stop run", "bounce aside" }, _heard);
        }

        [Fact]
        public void AnActiveShieldTakesTheCrashAndTheRunGoesOn()
        {
            Controller(Fake<IGameState>.With(("IsRunning", true), ("IsShieldActive", true), ("PlayerPosition", new Vector3(0f, 0f, 10f))));

            _collision.Dispatch(new PlayerCollisionParams(new GameObject("Wall"), PlayerCollisionParams.TriggerType.FullCollision,
                PlayerCollisionParams.PickupType.None, PlayerCollisionParams.StumbleType.Front));

            // With the player at z 10, clearing starts at 8.5, 1.5 behind the player. No crash or
            // stop run is heard, so the run goes on.
            Assert.Equal(new[] { "protected", "clear track from 8.5" }, _heard);
        }

        [Fact]
        public void ACoinIsWorthTheCoinsMultiplier()
        {
            // A real game state is used here because the test reads back the RunCoins that the
            // controller changes.
            var gameState = Game.GameWorld.NewGameState();
            gameState.CoinsMultiplier = 2;
            Controller(gameState);

            _collision.Dispatch(new PlayerCollisionParams(new GameObject("Coin"), PlayerCollisionParams.TriggerType.Pickup,
                PlayerCollisionParams.PickupType.Coin));
            _collision.Dispatch(new PlayerCollisionParams(new GameObject("Coin"), PlayerCollisionParams.TriggerType.Pickup,
                PlayerCollisionParams.PickupType.Coin));

            // Two coin pickups at a multiplier of 2 give 2 × 2 = 4 run coins.
            Assert.Equal(4, gameState.RunCoins);
        }
    }
}
