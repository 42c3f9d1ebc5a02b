using System.Globalization;

namespace RalneVan.Default
{
    /// <summary>
    /// The country of this machine's regional settings (e.g. LANG=en_GB.UTF-8 gives GB); empty when
    /// the machine has none (the invariant region).
    /// </summary>
    internal class DeviceInfo : IDeviceInfo
    {
        public string Country
        {
            get
            {
                var region = RegionInfo.CurrentRegion;
                return region.Name == CultureInfo.InvariantCulture.Name || region.TwoLetterISORegionName == "IV" ? "" : region.TwoLetterISORegionName;
            }
        }
    }
}
