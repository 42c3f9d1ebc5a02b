/*
 * Pairs a Bonus with its integer weight; BonusConfig builds these for each group.
 */
namespace WELDAZO.Runner.Model.Bonuses
{
    public class WeightedBonus
    {
        public WeightedBonus(Bonus bonus, int weight)
        {
            Bonus = bonus;
            Weight = weight;
        }

        public Bonus Bonus { get; private set; }

        public int Weight { get; private set; }
    }
}
