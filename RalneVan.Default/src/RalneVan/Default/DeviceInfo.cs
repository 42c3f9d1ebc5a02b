using System.Globalization;

namespace RalneVan.Default
{
    /// <summary>
    /// The country of the regional settings the game runs under (the machine's, e.g. LANG=en_GB.UTF-8
    /// gives GB, unless the running thread's culture is set otherwise); empty when they name no
    /// region (the invariant culture, as with LANG=C, or a language alone).
    /// </summary>
    internal class DeviceInfo : IDeviceInfo
    {
        public string Country
        {
            get
            {
                var culture = CultureInfo.CurrentCulture;
                return culture.Name == CultureInfo.InvariantCulture.Name || culture.IsNeutralCulture ? "" : new RegionInfo(culture.Name).TwoLetterISORegionName;
            }
        }
    }
}
