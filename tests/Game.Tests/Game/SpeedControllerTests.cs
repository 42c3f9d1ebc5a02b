/*
 * Tests SpeedController built from the shipped speed table and Reset. The lowest RunningSpeed in
 * that table is taken as the speed a run starts with. Update(seconds) moves the current speed
 * toward CurrentSpeedSettings over time and reports changes through SpeedChangedSignal. A stumble
 * lowers the speed, and later updates bring it back.
 */
using System.Linq;
using WELDAZO.Runner.Controllers;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Model.Config;
using WELDAZO.Runner.Signals;
using Xunit;

namespace Game.Tests.Game
{
    [Collection("Unity player")]
    public class SpeedControllerTests
    {
        private readonly SpeedChangedSignal _speedChanged = new SpeedChangedSignal();
        private readonly SpeedController _speed;
        private readonly float _startSpeed;

        public SpeedControllerTests()
        {
            _speed = new SpeedController { SpeedChangedSignal = _speedChanged };
            _speed.Configure(GameWorld.LoadConfig().GetTable<SpeedSettingsConfigTable>());
            _speed.Reset();
            // Both tests compare against this minimum, so they assume Reset leaves the slowest
            // setting current.
            _startSpeed = _speed.SpeedSettings.Min(s => s.RunningSpeed);
        }

        [Fact]
        public void The_speed_moves_to_the_segments_speed_settings()
        {
            int changes = 0;
            _speedChanged.AddListener(() => changes++);
            // The settings use ID 99, which is not in the table, with a speed 1.5 times the start
            // speed.
            var faster = new SpeedSettings { ID = 99, RunningSpeed = _startSpeed * 1.5f, LaneSwitchTime = 0.2f };

            _speed.CurrentSpeedSettings = faster;
            // Half a second only moves part of the way: the speed must be at least 0.01 above the
            // start and 0.01 below the target. The next 5 seconds reach the target to three
            // decimals. Two signals are expected over the two updates.
            _speed.Update(0.5f);
            Assert.InRange(_speed.CurrentRunningSpeed, _startSpeed + 0.01f, faster.RunningSpeed - 0.01f);
            _speed.Update(5f);

            Assert.Equal(faster.RunningSpeed, _speed.CurrentRunningSpeed, 3);
            Assert.Equal(2, changes);
        }

        [Fact]
        public void A_stumble_slows_the_run_until_it_recovers()
        {
            // The stumble must drop the speed below the start speed, and 5 seconds of updates
            // bring it back to the start speed to three decimals.
            _speed.DoStumble();
            Assert.True(_speed.CurrentRunningSpeed < _startSpeed);
            _speed.Update(5f);

            Assert.Equal(_startSpeed, _speed.CurrentRunningSpeed, 3);
        }
    }
}
