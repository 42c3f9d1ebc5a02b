/*
 * Base for tasks that subclasses begin in StartTask and end by calling Finish. Completion state is
 * written under Locker and an AutoResetEvent is signalled, while the error log and the finished
 * callbacks are posted to the MessageQueue and run there. Callbacks added after completion has
 * fired run at once. Retry counts down a delay frame by frame, then either fires completion again
 * for a successful task or resets its state and restarts it.
 */
using System;
using System.Threading;

namespace RalneVan.Impl
{
    public abstract class TaskBase : ITask
    {
        private readonly AutoResetEvent _event = new AutoResetEvent(false);
        private Action<ITask> _eventFinished;
        private bool _eventFinishedFired = false;

        public bool Finished { get; private set; }

        public bool Success { get; private set; }

        public string ErrorMessage { get; private set; }

        public string LogErrorMessage { get; set; }

        protected readonly object Locker = new object();

        private bool _started;

        protected abstract void StartTask();

        protected TaskBase()
        {
        }

        public ITask Start()
        {
            // Finish and Retry clear this flag, so Start can run a finished task again.
            if (!_started)
            {
                _started = true;
                StartTask();
            }
            return this;
        }

        public virtual void Retry(float waitSeconds = 30)
        {
            // Give a little pause before retry
            if (waitSeconds > 0)
            {
                // Subtracts unscaled frame time on each step; for example, 30 seconds at 60 fps
                // takes about 1800 frames before the value reaches zero or below.
                MessageQueue.Instance.ScheduleNextFrame(() => Retry(waitSeconds - UnityEngine.Time.unscaledDeltaTime));
                return;
            }

            lock (Locker)
            {
                // A task that already succeeded is not restarted; its subscribers are called
                // again.
                if (Success)
                {
                    // Just fire event, don't recreate async operation
                    MessageQueue.Instance.PostAction(FireEventFinished);
                    _event.Set();
                    return;
                }
                Finished = false;
                Success = false;
                ErrorMessage = null;
                _eventFinishedFired = false;
                // The event is reset before StartTask so that waiters block until the next Finish.
                _event.Reset();
                _started = false;
                Log.D("Restart failed task: " + this);
                StartTask();
            }
        }

        public ITask NotifyWhenFinished(Action<ITask> callback)
        {
            Assert.Is(callback != null);
            lock (Locker)
            {
                _eventFinished += callback;
                // A late subscriber is called at once on the caller's thread, and it also stays
                // registered for any later firing.
                if (_eventFinishedFired)
                {
                    callback(this);
                }
            }
            return this;
        }

        public ITask Finish(bool success, string errorMessage)
        {
            lock (Locker)
            {
                _started = false;
                Finished = true;
                Success = success;
                ErrorMessage = errorMessage;
                // Success and ErrorMessage are read when the queued action runs, not when Finish
                // is called.
                MessageQueue.Instance.PostAction(() =>
                {
                    if (!Success && LogErrorMessage != null)
                    {
                        Log.E(LogErrorMessage + ": " + ErrorMessage);
                    }
                    FireEventFinished();
                });
                _event.Set();
            }
            return this;
        }

        public ITask FinishSuccessfully()
        {
            return Finish(true, null);
        }

        protected virtual void FireEventFinished()
        {
            var action = _eventFinished;
            if (action != null)
            {
                action(this);
            }
            // This flag is set only after the callbacks have run, so a subscriber added in between
            // is called only by this firing.
            _eventFinishedFired = true;
        }
    }
}
