// Stands in for Google Play Games for Unity's PlayGamesClientConfiguration: only the default
// configuration the game passes to PlayGamesPlatform.InitializeInstance.
namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public static readonly PlayGamesClientConfiguration DefaultConfiguration = new PlayGamesClientConfiguration();
    }
}
