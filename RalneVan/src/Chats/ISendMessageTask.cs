namespace RalneVan.Chats
{
	/// <summary>
	///     Задача отправки сообщения в чат
	/// </summary>
	public interface ISendMessageTask : ITask
	{
	}
}
