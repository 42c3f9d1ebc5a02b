using System.Globalization;

namespace RalneVan.Default
{
    /// <summary>
    /// The country of this machine's regional settings.
    /// </summary>
    internal class DeviceInfo : IDeviceInfo
    {
        public string Country
        {
            get { return RegionInfo.CurrentRegion.TwoLetterISORegionName; }
        }
    }
}
