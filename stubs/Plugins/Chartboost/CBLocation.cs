// Stands in for the Chartboost SDK's CBLocation: a named place in the game where an ad is shown; only
// the location the game uses.
namespace ChartboostSDK
{
    public sealed class CBLocation
    {
        private readonly string _name;

        private CBLocation(string name)
        {
            _name = name;
        }

        public static readonly CBLocation HomeScreen = new CBLocation("Home Screen");

        public override string ToString()
        {
            return _name;
        }
    }
}
