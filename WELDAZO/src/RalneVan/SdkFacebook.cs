/*
 * Holds the single shared Facebook manager for the SDK.
 */
using RalneVan.Facebook;
using RalneVan.Facebook.Impl;

namespace RalneVan {
    public class SdkFacebook {
        private static IFacebookManager _facebookManager;

        public static IFacebookManager Facebook {
            get {
                // The first read creates the manager, and later reads return that same instance.
                return _facebookManager ?? (_facebookManager = new FacebookManager());
            }
        }
    }
}
