using UnityEngine;

namespace RalneVan.Default
{
    /// <summary>
    /// Pages open in the browser, through Application.OpenURL.
    /// </summary>
    public class SdkUtilsDefault : ISdkUtils
    {
        public void OpenFacebookPage(string pageId)
        {
            Application.OpenURL("https://www.facebook.com/" + pageId);
        }
    }
}
