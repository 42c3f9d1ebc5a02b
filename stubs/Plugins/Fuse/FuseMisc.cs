// Stands in for the Fuse (FusePowered) SDK's FuseMisc types the game's callbacks take: FuseError (only
// the no-error value the FuseSDK stand-in reports) and RewardedInfo (the game reads nothing from it).
namespace FuseMisc
{
    public enum FuseError
    {
        NONE
    }

    public struct RewardedInfo
    {
    }
}
