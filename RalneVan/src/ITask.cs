/*
 * Contract for an asynchronous operation with completion and success flags, an error message,
 * delayed retry and finish callbacks; the generic form adds a typed result.
 */
using System;
using JetBrains.Annotations;

namespace RalneVan
{
	public interface ITask
	{
		bool Finished { get; }
		bool Success { get; }
		string ErrorMessage { get; }
		
		void Retry(float delay = 30);
		
		ITask NotifyWhenFinished([NotNull] Action<ITask> callback);
	}
	
	public interface ITask<TResult> : ITask
	{
		TResult Result { get; }
		
		ITask<TResult> NotifyWhenFinished([NotNull] Action<ITask<TResult>> callback);
	}
}
