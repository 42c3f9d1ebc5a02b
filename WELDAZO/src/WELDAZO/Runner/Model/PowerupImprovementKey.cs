/*
 * Identifies one improvement by power-up type, target and grade. Type and target are fixed after
 * construction, but any caller can reassign Grade.
 */
using WELDAZO.Runner.Level;

namespace WELDAZO.Runner.Model
{
    public class PowerupImprovementKey
    {
        public PowerupImprovementKey(PowerupType powerup, ImprovementTarget target, int grade)
        {
            Powerup = powerup;
            Target = target;
            Grade = grade;
        }

        public PowerupType Powerup { get; private set; }

        public ImprovementTarget Target { get; private set; }

        public int Grade { get; set; }
    }
}
