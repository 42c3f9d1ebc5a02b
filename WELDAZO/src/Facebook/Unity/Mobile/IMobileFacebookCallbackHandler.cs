/*
 * Mobile callback handler adding app invite, deferred app link and token refresh completions, each
 * taking a message string.
 */
#pragma warning disable 1591

namespace Facebook.Unity.Mobile {
  internal interface IMobileFacebookCallbackHandler : Facebook.Unity.IFacebookCallbackHandler {
    void OnAppInviteComplete(string message);
    void OnFetchDeferredAppLinkComplete(string message);
    void OnRefreshCurrentAccessTokenComplete(string message);
  }
}
