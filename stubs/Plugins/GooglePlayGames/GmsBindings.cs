// Stands in for the Com.Google.Android.Gms Java bindings shipped with Google Play Games for Unity that
// the in-tree bindings (Common/Api/AndroidResultCallbacks.cs, Games/Stats/Stats.cs) name: the types
// only, as nothing in the game calls a member of them.
namespace Com.Google.Android.Gms.Common.Api
{
    public class Status
    {
    }

    public class GoogleApiClient
    {
    }

    public class PendingResult<R>
    {
    }
}

namespace Com.Google.Android.Gms.Games.Stats
{
    public class PlayerStats
    {
    }

    public class Stats_LoadPlayerStatsResultObject
    {
    }
}
