/*
 * Pairs an improvement's key of type, target and grade with its value, which is held as an
 * ObscuredFloat rather than a plain float.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using WELDAZO.Runner.Level;

namespace WELDAZO.Runner.Model
{
    public class PowerupImprovement
    {
        public PowerupImprovement(PowerupType powerup, ImprovementTarget target, int grade, float value)
        {
            Key = new PowerupImprovementKey(powerup, target, grade);
            Value = value;
        }

        public PowerupImprovementKey Key { get; private set; }

        public ObscuredFloat Value { get; private set; }
    }
}
