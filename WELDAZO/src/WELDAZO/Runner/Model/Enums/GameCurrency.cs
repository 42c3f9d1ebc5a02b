/*
 * Two game currencies; Gold is the zero default value here.
 */
namespace WELDAZO.Runner.Model.Enums
{
    public enum GameCurrency
    {
        Gold,
        Toot
    }
}
