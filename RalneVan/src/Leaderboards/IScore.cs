/*
 * One leaderboard entry, as returned by ILeaderboard requests: player, float value, long rank and
 * date.
 */
using System;
using RalneVan.Users;

namespace RalneVan.Leaderboards
{
	public interface IScore {
        IUser Player {
            get;
        }

        float Value {
            get;
        }

        long Rank {
            get;
        }

        DateTime Date {
            get;
        }
    }
}
