using Game.Tests.Level;
using UnityEngine;
using UnityEngine.Host;
using WELDAZO.Runner.Mediators;
using WELDAZO.Runner.Params;
using Xunit;

namespace Game.Tests.Run
{
    /// <summary>
    /// The referee's cards: a stumble shows a yellow card for the game's TimeCard (3 s); a second
    /// stumble while it lasts is a red card, which ends the run.
    /// </summary>
    public class StumbleTests
    {
        private readonly CollisionMediator _mediator;
        private PlayerCollisionParams _hit;

        public StumbleTests()
        {
            Player.Reset();
            _mediator = CollisionTests.NewPlayer(Vector3.zero);
            _mediator.View.Init(3f);
            _mediator.PlayerCollisionSignal.AddListener(p => _hit = p);
        }

        /// <summary>
        /// A long obstacle alongside in the next lane on one side, reaching the player's side.
        /// </summary>
        private PlayerCollisionParams.TriggerType Graze(float side)
        {
            CollisionTests.Meet(_mediator, new Vector3(0.17f * side, 0.45f, 0f), new Vector3(0.16f, 0.9f, 1.8f));
            return _hit.Type;
        }

        [Fact]
        public void ASecondStumbleWhileTheYellowCardLastsEndsTheRun()
        {
            Assert.Equal(PlayerCollisionParams.TriggerType.Stumble, Graze(-1f));
            Player.RunFor(3.5f);
            Assert.Equal(PlayerCollisionParams.TriggerType.Stumble, Graze(1f));
            Player.RunFor(1f);

            Assert.Equal(PlayerCollisionParams.TriggerType.FullCollision, Graze(-1f));
        }
    }
}
