using UnityEngine;

namespace RalneVan.Android
{
    /// <summary>
    /// The Java SDK's static utilities (net.ralnevan.androidsdk.common.SdkUtils), called with the
    /// app's context as ReachabilityManagerAndroid calls them. Platform resolves it as this
    /// assembly's ISdkUtils.
    /// </summary>
    public class SdkUtilsAndroid : ISdkUtils
    {
        public void OpenFacebookPage(string pageId)
        {
            var appContext = new AndroidJavaClass("net.ralnevan.androidsdk.common.CurrentContextStorage").CallStatic<AndroidJavaObject>("getAppContext");
            new AndroidJavaClass("net.ralnevan.androidsdk.common.SdkUtils").CallStatic("openFacebookPage", appContext, pageId);
        }
    }
}
