/*
 * Declares lookups of a bonus by integer id and of a bonus group by string id.
 */
using WELDAZO.Generic.Config;

namespace WELDAZO.Runner.Models.Bonuses
{
    public interface IBonusConfig
    {
        Bonus GetBonus(int id);
        BonusGroup GetBonusGroup(string id);
    }
}
