/*
 * Values the HUD is refreshed with: score, currencies, speed and animation coefficients,
 * multipliers and item counts.
 */
namespace WELDAZO.Runner.Views.Params
{
    public class HudUpdateParams
    {
        public int Score;
        public int Coins;
        public int Toots;
        public float SpeedLevel;
        public float AnimSpeedCoeff;
        public float RunningSpeedCoeff;
        public int ScoreMultiplier;
        public int CoinsMultiplier;
        public int ScooterCount;
        public int MedalCount;
        public int ElletraLogoCount;
        public int ShieldCount;
    }
}
