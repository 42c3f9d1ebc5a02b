/*
 * Describes one daily-challenge reward: the streak day it belongs to as ID, its type, and either a
 * coin amount or a set of box ids to choose from.
 */
using System.Collections.Generic;
using WELDAZO.Generic.Extensions;

namespace WELDAZO.Runner.Models.DailyChallenge
{
    public class DailyChallengeRewardInfo
    {
        public DailyChallengeRewardInfo(int id, DailyChallengeRewardType type, int coinsQuantity, IEnumerable<string> boxIDs)
        {
            ID = id;
            BoxIDs = boxIDs;
            CoinsQuantity = coinsQuantity;
            Type = type;
        }

        public IEnumerable<string> BoxIDs { get; set; }

        public int ID { get; set; }

        public int CoinsQuantity { get; set; }

        public DailyChallengeRewardType Type { get; set; }

        /// <summary>
        /// DailyChallengeModel sets BoxIDs only for SuperMysteryBox rewards and leaves it null for
        /// the others.
        /// </summary>
        public string GetRandomBoxID()
        {
            return BoxIDs.RandomElement();
        }
    }
}
