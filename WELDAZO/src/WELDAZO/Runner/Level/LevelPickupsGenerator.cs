using System.Collections.Generic;
using System.Linq;
using WELDAZO.Runner.Controllers;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Model.BagGift;
using WELDAZO.Runner.Model.Bonuses;

namespace WELDAZO.Runner.Level
{
    /// <summary>
    /// Fills a segment with its own coins and pickups: the template's coin groups, and for each
    /// pickup spawn point a bonus drawn from the spawn point's bonus group. A bonus's value names
    /// what it gives: the power-up type, the bag id, or the prefab of a daily-challenge letter,
    /// collection item or contest ball.
    /// </summary>
    public class LevelPickupsGenerator : ILevelPickupsGenerator
    {
        [Inject]
        public IBonusController BonusController { private get; set; }

        [Inject]
        public IPowerUpsSettings PowerUpsSettings { private get; set; }

        [Inject]
        public IGiftGenerator GiftGenerator { private get; set; }

        /// <summary>
        /// Replaces what the segment had, so regenerating never doubles coins or pickups. Contest
        /// balls lie only between the previous and the next expected checkpoint, as many before
        /// each checkpoint as the balls distribution gives for the player level; the other draws
        /// of a ball leave the spawn point empty.
        /// </summary>
        public void GeneratePickups(Segment segment, SpeedSettings speedSettings, BallsParams ballsParams)
        {
            var template = segment.Template;
            segment.Coins = template.Coins.Select(x =>
            {
                var data = (CoinsObjectInstanceData) x.Data;
                return new CoinsGroup
                {
                    Name = x.Desc.Name,
                    Position = x.Position,
                    Level = data.Level,
                    Tangent = data.Tangent,
                    Sizes = data.Sizes,
                    JumpDistance = data.JumpDistance >= 0 ? data.JumpDistance : (int?) null
                };
            }).ToList();

            segment.Pickups = new List<BasePickup>();
            for (var i = 0; i < template.Pickups.Length; i++)
            {
                var data = (PickupObjectInstanceData) template.Pickups[i].Data;
                var pickup = GeneratePickup(BonusController.ResolveBonusGroup(data.BonusGroup), i);
                if (pickup is ContestItem && !TryInstallBall(segment.Offset.Distance + template.Pickups[i].Position.Distance, ballsParams))
                {
                    pickup = new Nothing(i);
                }
                segment.Pickups.Add(pickup);
            }
        }

        private static bool TryInstallBall(int cell, BallsParams ballsParams)
        {
            int allowed;
            int installed;
            var table = ballsParams.ContentBallsDistributionTable;
            if (ballsParams.NextCp <= 0 || cell <= ballsParams.PrevCp || cell >= ballsParams.NextCp || table == null
                || !table.BallsPerCheckpoint.TryGetValue(ballsParams.PlayerLevel, out allowed))
            {
                return false;
            }
            ballsParams.InstalledBalls.TryGetValue(ballsParams.NextCp, out installed);
            if (installed >= allowed)
            {
                return false;
            }
            ballsParams.InstalledBalls[ballsParams.NextCp] = installed + 1;
            return true;
        }

        public BasePickup GeneratePickup(Bonus bonus, int spawnPointIndex)
        {
            if (bonus == null)
            {
                return new Nothing(spawnPointIndex);
            }

            switch (bonus.BonusType)
            {
                case BonusType.PowerUp:
                    return new BasePickup(PowerUpsSettings.GetPrefabName(bonus.BonusValue), spawnPointIndex);
                case BonusType.Bag:
                    return new Bag(GiftGenerator.GetPrefabName(bonus.BonusValue), spawnPointIndex, bonus.BonusValue);
                case BonusType.DailyChallenge:
                    return new DailyChallengePart(bonus.BonusValue, spawnPointIndex);
                case BonusType.CollectionItem:
                    return new BasePickup(bonus.BonusValue, spawnPointIndex);
                case BonusType.ContestItem:
                    return new ContestItem(bonus.BonusValue, spawnPointIndex);
                default:
                    return new Nothing(spawnPointIndex);
            }
        }
    }
}
