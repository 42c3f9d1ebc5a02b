namespace RalneVan
{
	/// <summary>
	/// A task whose result arrives after a download that reports its progress on the way.
	/// </summary>
	public interface IProgressTask<TResult> : ITask<TResult>
	{
	}
}
