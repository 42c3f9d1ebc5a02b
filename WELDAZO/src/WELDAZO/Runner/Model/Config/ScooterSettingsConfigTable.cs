namespace WELDAZO.Runner.Model.Config {
    /// <summary>
    /// Scooter settings by name (Scooters.Settings): Duration and Cooldown.
    /// </summary>
    public class ScooterSettingsConfigTable : KeyValueConfigTable {
        public int Duration { get { return IntValue("Duration"); } }

        public int Cooldown { get { return IntValue("Cooldown"); } }

        public override bool Validate() {
            return base.Validate() & ValidateSetting("Duration", ValidateInt) & ValidateSetting("Cooldown", ValidateInt);
        }
    }
}
