/*
 * Exposes device data from a Java object. Country is read from Java on every access, with no
 * caching.
 */
using UnityEngine;
using RalneVan;

namespace RalneVan.Android
{			
    public class DeviceInfo : IDeviceInfo
    {
        readonly AndroidJavaObject _deviceInfo;

        public DeviceInfo(AndroidJavaObject deviceInfo)
        {
            _deviceInfo = deviceInfo;
        }

        public string Country
        {
            get
            {
                return _deviceInfo.Call<string>("getCountry");
            }
        }
    }
}
