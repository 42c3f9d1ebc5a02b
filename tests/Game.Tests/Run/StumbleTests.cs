using System.Reflection;
using Game.Tests.Level;
using UnityEngine;
using UnityEngine.Host;
using WELDAZO.Runner.Mediators;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Params;
using WELDAZO.Runner.Signals;
using WELDAZO.Runner.Views;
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
            var player = new GameObject("Player");
            var capsule = player.AddComponent<CapsuleCollider>();
            capsule.radius = 0.1f;
            capsule.height = 0.7f;
            capsule.center = new Vector3(0f, 0.35f, 0f);
            _mediator = player.AddComponent<CollisionMediator>();
            _mediator.View = player.AddComponent<CollisionView>();
            _mediator.View.Init(3f);
            _mediator.GameState = Fake<IGameState>.With(("IsRunning", true));
            _mediator.PlayerCollisionSignal = new PlayerCollisionSignal();
            _mediator.ProgressSignal = new ProgressSignal();
            _mediator.StumbleStatusChanged = new StumbleStatusChangedSignal();
            _mediator.PlayerCollisionSignal.AddListener(p => _hit = p);
        }

        /// <summary>
        /// A long obstacle alongside in the next lane on one side, reaching the player's side.
        /// </summary>
        private PlayerCollisionParams.TriggerType Graze(float side)
        {
            var obstacle = new GameObject("Car");
            obstacle.transform.position = new Vector3(0.17f * side, 0.45f, 0f);
            var box = obstacle.AddComponent<BoxCollider>();
            box.size = new Vector3(0.16f, 0.9f, 1.8f);
            typeof(CollisionMediator).GetMethod("OnTriggerEnterHandler", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(_mediator, new object[] { box });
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
