// Stands in for the Facebook SDK for Unity's IFacebookCallbackHandler: only the base that the in-tree
// Facebook.Unity.Mobile.IMobileFacebookCallbackHandler extends; nothing in the game implements or calls it.
namespace Facebook.Unity
{
    public interface IFacebookCallbackHandler
    {
    }
}
