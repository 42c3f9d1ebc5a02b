/*
 * Pairs a bonus with its integer weight inside a bonus group; the bonus is null when its id was
 * not found.
 */
namespace WELDAZO.Runner.Models.Bonuses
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
