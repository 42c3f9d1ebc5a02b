namespace WELDAZO.Runner.Model
{
    /// <summary>
    /// One row of the SpeedSettings config table, chosen by ID for a difficulty.
    /// </summary>
    public class SpeedSettings
    {
        public int ID;
        public float RunningSpeed;
        public float LaneSwitchTime;
    }
}
