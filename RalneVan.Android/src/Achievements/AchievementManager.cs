using RalneVan.Achievements;

namespace RalneVan.Android.Achievements
{
    /// <summary>
    /// The achievement manager SdkAndroid hands out; the game asks nothing of it.
    /// </summary>
    internal class AchievementManager : IAchievementManager
    {
    }
}
