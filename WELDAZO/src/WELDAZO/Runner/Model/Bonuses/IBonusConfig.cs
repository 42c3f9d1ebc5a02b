/*
 * Looks up a bonus by integer id and a group by string id.
 */
namespace WELDAZO.Runner.Model.Bonuses
{
    public interface IBonusConfig
    {
        Bonus GetBonus(int id);
        BonusGroup GetBonusGroup(string id);
    }
}
