/*
 * Helpers over ITask: a failure check, callbacks that fire only on success or only on failure, and
 * wrappers that put a task inside an AutoRetryTask.
 */
using System;

namespace RalneVan
{
	public static class TaskExtensions
	{
		public static bool IsFailed(this ITask task)
		{
			// A task still running is not reported as failed, even if it will fail later.
			return task.Finished && !task.Success;
		}
		
		public static TTask NotifyWhenSuccess<TTask>(this TTask task, Action<TTask> callback)
			where TTask : ITask
		{
			task.NotifyWhenFinished(t => {
				if (t.Success)
				{
					// The callback receives the original task typed as TTask, not the ITask the
					// finish callback gets, so callers keep their static type; the task is
					// returned to allow chaining.
					callback(task);
				}
			});
			
			return task;
		}
		
		public static TTask NotifyWhenFail<TTask>(this TTask task, Action<TTask> callback)
			where TTask : ITask
		{
			task.NotifyWhenFinished(t => {
				if (!t.Success)
				{
					callback(task);
				}
			});
			
			return task;
		}

		public static ITask RetryIfFailed(this ITask task)
		{
			// Uses -1 times and a delay of 30, the same delay as ITask.Retry's default.
			return new AutoRetryTask(task, -1, 30);
		}

		public static ITask RetryIfFailed(this ITask task, int times, float delay)
		{
			return new AutoRetryTask(task, times, delay);
		}

		public static ITask<T> RetryIfFailed<T>(this ITask<T> task) where T : class
		{
			return new AutoRetryTask<T>(task, -1, 30);
		}

		public static ITask<T> RetryIfFailed<T>(this ITask<T> task, int times, float delay) where T : class
		{
			return new AutoRetryTask<T>(task, times, delay);
		}
	}
}
