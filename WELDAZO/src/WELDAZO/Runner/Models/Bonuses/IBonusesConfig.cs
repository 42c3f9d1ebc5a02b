/*
 * Declares the same two lookups: a bonus by integer id and a group by string id.
 */
namespace WELDAZO.Runner.Models.Bonuses
{
    public interface IBonusesConfig
    {
        Bonus GetBonus(int id);
        BonusGroup GetBonusGroup(string id);
    }
}
