using System.Reflection;
using UnityEngine;
using UnityEngine.Host;
using WELDAZO.Runner.Mediators;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Params;
using WELDAZO.Runner.Signals;
using WELDAZO.Runner.Views;
using Xunit;

namespace Game.Tests.Level
{
    public class CollisionTests
    {
        /// <summary>
        /// The player's trigger capsule as the main scene's player has it (0.2 wide, 0.7 tall, in a
        /// lane 0.2 wide), standing at the position, with its collision mediator in a run.
        /// </summary>
        internal static CollisionMediator NewPlayer(Vector3 position)
        {
            var player = new GameObject("Player");
            player.transform.position = position;
            var capsule = player.AddComponent<CapsuleCollider>();
            capsule.radius = 0.1f;
            capsule.height = 0.7f;
            capsule.center = new Vector3(0f, 0.35f, 0f);
            var mediator = player.AddComponent<CollisionMediator>();
            mediator.View = player.AddComponent<CollisionView>();
            mediator.GameState = Fake<IGameState>.With(("IsRunning", true));
            mediator.PlayerCollisionSignal = new PlayerCollisionSignal();
            mediator.ProgressSignal = new ProgressSignal();
            mediator.StumbleStatusChanged = new StumbleStatusChangedSignal();
            return mediator;
        }

        /// <summary>
        /// An obstacle box at the position, of the size, entering the player's trigger.
        /// </summary>
        internal static void Meet(CollisionMediator player, Vector3 position, Vector3 size)
        {
            var obstacle = new GameObject("Obstacle");
            obstacle.transform.position = position;
            var box = obstacle.AddComponent<BoxCollider>();
            box.size = size;
            typeof(CollisionMediator).GetMethod("OnTriggerEnterHandler", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(player, new object[] { box });
        }

        /// <summary>
        /// The player stands at the origin raised by playerY; the obstacle is a box at (x, y, z) of
        /// size (w, h, l), the sizes of the level's obstacle prefabs.
        /// </summary>
        [Theory]
        // A wall ahead in the player's lane, met by the front of the capsule: a hit, the run ends.
        [InlineData(0f, 0.45f, 0.23f, 0.16f, 0.9f, 0.3f, 0f, PlayerCollisionParams.TriggerType.FullCollision, PlayerCollisionParams.StumbleType.Front)]
        // A long obstacle alongside in the left lane reaching the player's side: a graze, a stumble.
        [InlineData(-0.17f, 0.45f, 0f, 0.16f, 0.9f, 1.8f, 0f, PlayerCollisionParams.TriggerType.Stumble, PlayerCollisionParams.StumbleType.LeftWithBounce)]
        // A low barrier under the player's feet in mid-jump: jumped over, nothing happens.
        [InlineData(0f, 0.06f, 0f, 0.16f, 0.12f, 0.3f, 0.1f, null, null)]
        public void ACollisionIsJudgedByWhereTheObstacleMeetsThePlayer(float x, float y, float z, float w, float h, float l,
            float playerY, PlayerCollisionParams.TriggerType? trigger, PlayerCollisionParams.StumbleType? stumble)
        {
            Player.Reset();
            var player = NewPlayer(new Vector3(0f, playerY, 0f));
            PlayerCollisionParams hit = null;
            player.PlayerCollisionSignal.AddListener(p => hit = p);

            Meet(player, new Vector3(x, y, z), new Vector3(w, h, l));

            Assert.Equal(trigger, hit?.Type);
            Assert.Equal(stumble, hit?.Stumble);
        }
    }
}
