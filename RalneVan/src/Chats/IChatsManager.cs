namespace RalneVan.Chats
{
	/// <summary>
	///     Менеджер чатов
	/// </summary>
	public interface IChatsManager
	{
	}
}
