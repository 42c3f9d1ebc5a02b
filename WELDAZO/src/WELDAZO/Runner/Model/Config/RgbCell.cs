using System.Globalization;
using System.Linq;

namespace WELDAZO.Runner.Model.Config {
    /// <summary>
    /// Colours written as "r,g,b" with channels from 0 to 255, as the power-up and uniform tables
    /// hold them.
    /// </summary>
    internal static class RgbCell {
        public static bool Validate(string value) {
            float channel;
            var parts = value.Split(',');
            return parts.Length == 3 && parts.All(p => float.TryParse(p, NumberStyles.Float, CultureInfo.InvariantCulture, out channel));
        }
    }
}
