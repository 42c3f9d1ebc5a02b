namespace WELDAZO.Runner.Model.Config {
    /// <summary>
    /// Gameplay variables by name (GameplaySettings.Variables); their readers find the rows by
    /// name and read column B.
    /// </summary>
    public class VariablesConfigTable : KeyValueConfigTable {
        /// <summary>
        /// The variables read without a check must be there; SettingChangeTau may be left out.
        /// </summary>
        public override bool Validate() {
            var res = base.Validate();
            foreach (var name in new[] { "BasePointsPerCell", "RateGameFirstPauseCount" }) {
                res &= ValidateSetting(name, ValidateInt);
            }
            foreach (var name in new[] { "TimeCard", "RateGameShowRate", "EventPosterShowRate", "FacebookPosterShowRate" }) {
                res &= ValidateSetting(name, ValidateFloat);
            }
            res &= ValidateSetting("SuperkickBonusValue", ValidateString);
            if (FindRow("SettingChangeTau") >= 0) {
                res &= ValidateSetting("SettingChangeTau", ValidateFloat);
            }
            return res;
        }
    }
}
