/*
 * Static helper that forwards a Facebook page request to SdkInstance.Utils.
 */
namespace RalneVan
{
    using RalneVan.Android;

    public static class SdkUtils
    {
        public static void OpenFacebookPage(string pageId)
        {
            SdkInstance.Utils.OpenFacebookPage(pageId);
        }
    }
}
