/*
 * Wraps a task and, each time it finishes without success, asks it to retry after a delay, either
 * a fixed number of times or endlessly when the count is Infinity (-1). Finished listeners are
 * called only once retrying stops. The non-generic class calls them at once, while the generic one
 * posts the call to MessageQueue. Listeners added after that point are called immediately.
 */
using System;

namespace RalneVan
{
	internal class AutoRetryTask : ITask
	{
		public const int Infinity = -1;

		private readonly ITask _task;

		private Action<ITask> _eventFinished;
		private bool _eventFinishedFired;
		private bool _retryStopped;

		private int _retryCount;
		private float _delay;

		public AutoRetryTask(ITask task, int retryCount = Infinity, float delay = 30.0f)
		{
			_task = task;

			_retryCount = retryCount;
			_delay = delay;

			// The wrapper's retry logic runs from this subscription each time the inner task
			// finishes.
			_task.NotifyWhenFinished(OnInternalTaskFinished);
		}

		public bool Finished
		{
			// True once the inner task succeeds or retrying stops; with Infinity (-1) a task that
			// keeps failing never reports Finished.
			get { return _task.Success || _retryStopped; }
		}

		public bool Success
		{
			get { return _task.Success; }
		}

		public string ErrorMessage
		{
			get { return _task.ErrorMessage; }
		}

		/// <summary>
		/// Starts nothing; it only sets the delay passed to the inner task's next Retry.
		/// </summary>
		public void Retry(float delay)
		{
			_delay = delay;
		}

		public ITask NotifyWhenFinished(Action<ITask> callback)
		{
			_eventFinished += callback;

			// A listener added after the event fired is called at once; earlier ones wait in the
			// delegate chain.
			if (_eventFinishedFired)
			{
				callback(this);
			}

			return this;
		}

		private void OnInternalTaskFinished(ITask task)
		{
			// check if we must retry
			var needRetry = !task.Success &&
				/* not need retry once success */
				((_retryCount == Infinity) /* or endless retry */
				|| (_retryCount > 0) /* or still need retry finite times*/);

			if (needRetry)
			{
				// Example: with retryCount 2, the first and second failures each retry (2 to 1,
				// then 1 to 0) and the third failure stops; Infinity stays -1 and is never
				// decremented.
				if (_retryCount > 0)
					_retryCount--;

				task.Retry(_delay);
				return;
			}

			// Reached on success or when retries run out, so Finished becomes true either way.
			_retryStopped = true;
			FireEventFinished();
		}

		private void FireEventFinished()
		{
			var tmp = _eventFinished;

			if (tmp != null)
				tmp(this);

			// Set only after the listeners run, so NotifyWhenFinished calls made during that run
			// get no immediate call.
			_eventFinishedFired = true;
		}
	}

	internal class AutoRetryTask<T> : ITask<T> where T : class
	{
		public const int Infinity = -1;

		private readonly ITask<T> _task;

		private Action<ITask<T>> _eventFinishedT;
		private bool _eventFinishedFired;
		private bool _retryStopped;

		private int _retryCount;
		private float _delay;

		public AutoRetryTask(ITask<T> task, int retryCount = Infinity, float delay = 30.0f)
		{
			_task = task;

			_retryCount = retryCount;
			_delay = delay;

			_task.NotifyWhenFinished(OnInternalTaskFinished);
		}

		public bool Finished
		{
			get { return _task.Success || _retryStopped; }
		}

		public bool Success
		{
			get { return _task.Success; }
		}

		public string ErrorMessage
		{
			get { return _task.ErrorMessage; }
		}

		public T Result
		{
			get { return _task.Result; }
		}

		public void Retry(float delay)
		{
			_delay = delay;
		}

		public ITask NotifyWhenFinished(Action<ITask> callback)
		{
			Assert.Is(callback != null);

			// Wraps an untyped listener as a typed one so both overloads share one delegate chain.
			Action<ITask<T>> cb = t => callback(t);
			return NotifyWhenFinished(cb);
		}

		public ITask<T> NotifyWhenFinished(Action<ITask<T>> callback)
		{
			Assert.Is(callback != null);

			_eventFinishedT += callback;

			if (_eventFinishedFired)
			{
				callback(this);
			}

			return this;
		}

		private void OnInternalTaskFinished(ITask<T> task)
		{
			var needRetry = !task.Success &&
				/* not need retry once success */
				((_retryCount > 0) /* or still need retry finite times*/
				|| (_retryCount == Infinity)); /* or endless retry */

			if (needRetry)
			{
				if (_retryCount > 0)
					_retryCount--;

				task.Retry(_delay);
				return;
			}

			_retryStopped = true;
			// Listeners run later through MessageQueue, not inside the inner task's callback as in
			// the non-generic class.
			MessageQueue.Instance.PostAction(FireEventFinished);
		}

		protected virtual void FireEventFinished()
		{
			var tmp = _eventFinishedT;

			if (tmp != null)
				tmp(this);

			_eventFinishedFired = true;
		}
	}
}
