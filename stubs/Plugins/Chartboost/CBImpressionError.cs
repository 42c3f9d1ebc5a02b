// Stands in for the Chartboost SDK's CBImpressionError: only the error the Chartboost stand-in reports
// (showing an interstitial that was not cached).
namespace ChartboostSDK
{
    public enum CBImpressionError
    {
        NoAdFound
    }
}
