using RalneVan.Default.Server;
using RalneVan.Push;

namespace RalneVan.Default.Push
{
    /// <summary>
    /// Push notifications need a device (the game subscribes to none): each request is refused.
    /// </summary>
    internal class PushManagerDefault : IPushManager
    {
        private const string NotHere = "Push notifications are not on this platform";

        public ITask Init(string senderId, string smallIcon, string largeIcon, string title, string sound, IPushNotificationListener listener)
        {
            return LocalServer.Answer(() => { throw new Refusal(NotHere); });
        }

        public ITask Subscribe(params string[] channels)
        {
            return LocalServer.Answer(() => { throw new Refusal(NotHere); });
        }
    }
}
