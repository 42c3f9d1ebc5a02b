using RalneVan.Achievements;

namespace RalneVan.Default.Achievements
{
    /// <summary>
    /// The achievement manager SdkDefault hands out; the game asks nothing of it.
    /// </summary>
    internal class AchievementManagerDefault : IAchievementManager
    {
    }
}
