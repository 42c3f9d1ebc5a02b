/*
 * Starts a Facebook login with email permission unless the SDK login is already authenticated.
 */
namespace RalneVan.Facebook {
    public static class LoginExtensions {
        public static void LoginFacebook(this Login.ILoginManager loginManager) {
            if(SdkMain.Login.IsAuthenticated) {
                return;
            }
            SdkFacebook.Facebook.Login(FacebookPermissions.Email);
        }
    }
}
