/*
 * Reads each ad setting from the key-value table by its key, turning the two flags into bools, and
 * Validate checks every key the getters read with the parser matching its type, on top of the base
 * validation.
 */
namespace WELDAZO.Runner.Model.Config {
    /// <summary>
    /// Ad settings by name (AdSettings). Flags are 1 or 0; timeouts and periods are seconds,
    /// except LimitTimeout, which is minutes.
    /// </summary>
    public class AdTable : KeyValueConfigTable {
        /// <summary>
        /// Any nonzero value enables; validation only requires an integer.
        /// </summary>
        public bool ECAdEnabled { get { return IntValue("ECAdEnabled") != 0; } }

        public bool MainMenuAdEnabled { get { return IntValue("MainMenuAdEnabled") != 0; } }

        /// <summary>
        /// Rewarded views allowed before the wait of LimitTimeout minutes.
        /// </summary>
        public int ViewLimit { get { return IntValue("ViewLimit"); } }

        public float LimitTimeout { get { return FloatValue("LimitTimeout"); } }

        public float LimitCheckPeriod { get { return FloatValue("LimitCheckPeriod"); } }

        public string Chartboost_AppId { get { return Value("Chartboost_AppId"); } }

        public float Chartboost_CashTimeout { get { return FloatValue("Chartboost_CashTimeout"); } }

        public string Fuse_AppId { get { return Value("Fuse_AppId"); } }

        public string Fuse_StatConfigurationKey { get { return Value("Fuse_StatConfigurationKey"); } }

        public string Fuse_ZoneId { get { return Value("Fuse_ZoneId"); } }

        public float Fuse_CashTimeout { get { return FloatValue("Fuse_CashTimeout"); } }

        public override bool Validate() {
            var res = base.Validate();
            // Using &= keeps the loop going after a failure, so every bad setting gets checked and
            // reported rather than only the first.
            foreach (var name in new[] { "ECAdEnabled", "MainMenuAdEnabled", "ViewLimit" }) {
                res &= ValidateSetting(name, ValidateInt);
            }
            foreach (var name in new[] { "LimitTimeout", "LimitCheckPeriod", "Chartboost_CashTimeout", "Fuse_CashTimeout" }) {
                res &= ValidateSetting(name, ValidateFloat);
            }
            foreach (var name in new[] { "Chartboost_AppId", "Fuse_AppId", "Fuse_StatConfigurationKey", "Fuse_ZoneId" }) {
                res &= ValidateSetting(name, ValidateString);
            }
            return res;
        }
    }
}
