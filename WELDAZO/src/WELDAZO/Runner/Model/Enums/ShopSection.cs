/*
 * Shop sections; None is the zero default, then boost and bank tabs.
 */
namespace WELDAZO.Runner.Model.Enums
{
    public enum ShopSection
    {
        None,
        Boost1,
        Boost2,
        Boost3,
        Bank1,
        Bank2,
        Offer,
        Character
    }
}
