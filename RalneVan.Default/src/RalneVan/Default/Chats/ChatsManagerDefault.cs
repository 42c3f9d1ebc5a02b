using RalneVan.Chats;

namespace RalneVan.Default.Chats
{
    /// <summary>
    /// The chats manager SdkDefault hands out; the game asks nothing of it.
    /// </summary>
    internal class ChatsManagerDefault : IChatsManager
    {
    }
}
