/*
 * Same two lookups: a bonus by integer id, a group by string id.
 */
namespace WELDAZO.Runner.Model.Bonuses
{
  public interface IBonusesConfig
  {
    Bonus GetBonus(int id);

    BonusGroup GetBonusGroup(string id);
  }
}
