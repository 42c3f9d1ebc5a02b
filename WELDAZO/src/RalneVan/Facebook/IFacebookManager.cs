using System.Collections.Generic;

namespace RalneVan.Facebook
{
    /// <summary>
    /// The game's Facebook access through the SDK (SdkFacebook.Facebook): init, log-in with
    /// permissions, the permissions granted, log-out, and posting a link.
    /// </summary>
    public interface IFacebookManager
    {
        ITask Init(string appId);

        ITask Login(params string[] permissions);

        ITask<Dictionary<string, object>> GetAvailablePermissions();

        void Logout();

        ITask PostLink(string url, string linkName, string linkCaption, string pictureUrl);
    }
}
