using System.Collections.Generic;
using System.Reflection;
using Game.Tests.Meta;
using Game.Tests.Social;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Params;
using WELDAZO.Runner.Signals;
using Xunit;

namespace Game.Tests.Run
{
    public class PickupTests
    {
        /// <summary>
        /// The shipped level places shields (drawn at a power-up spawn) and scooters (a setting
        /// change onto the scooter's road): a run picks both up, and the scooter carries the
        /// runner to its road's end, where the run goes on on foot.
        /// </summary>
        [Fact]
        public void A_run_picks_up_shields_and_rides_a_scooter_to_its_road_s_end()
        {
            using (var game = new GameSession())
            {
                game.BootPastTutorial();
                game.Get<IInventory>().Shields = 50;
                game.OnQuietMainMenu();
                var state = game.Get<IGameState>();
                // The day's event, which the week plan takes from the machine's clock, weighs the
                // bags drawn at power-up spawns (three times on Saturdays, when this run drew no
                // shield): the run is played as on a day without one, whatever the day.
                typeof(GameState).GetMethod("SetNewDayEventBonus", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(state, new object[] { DayEventBonusType.None, 1f, 86400f });
                var picked = new HashSet<PlayerCollisionParams.PickupType>();
                var scooterRidesEnded = 0;
                game.Get<PlayerPickupSignal>().AddListener((type, go) => picked.Add(type));
                game.Get<SwitchScooterSignal>().AddListener(on => scooterRidesEnded += on ? 0 : 1);

                game.StartRun();
                game.RunOnUntil(() => picked.Contains(PlayerCollisionParams.PickupType.Shield) && scooterRidesEnded > 0, 300);

                Assert.Contains(PlayerCollisionParams.PickupType.Shield, picked);
                Assert.Contains(PlayerCollisionParams.PickupType.Scooter, picked);
                Assert.True(scooterRidesEnded > 0);
                Assert.True(state.IsRunning);
            }
        }
    }
}
