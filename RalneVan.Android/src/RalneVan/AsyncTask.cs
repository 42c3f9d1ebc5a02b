using System;

namespace RalneVan
{
    /// <summary>
    /// Receives platform task callbacks and completes itself with success or a failure message.
    /// </summary>
    internal class AsyncTask : BasicTask, IAsyncTaskListener
    {
        public AsyncTask()
            : base()
        {
        }

        /// <summary>
        /// The work started by Start, given this task to hand to the Java listener proxy.
        /// </summary>
        public new Action<AsyncTask> Action { set { base.Action = () => value(this); } }

        public void OnTaskSucceeded()
        {
            base.FinishSuccessfully();
        }

        public void OnTaskFailed(string errorMessage)
        {
            // The error message from the platform is passed through unchanged.
            base.Finish(false, errorMessage); 
        }
    }

    /// <summary>
    /// Receives platform task callbacks with a result and completes itself with it, or with the
    /// failure message.
    /// </summary>
    internal class AsyncTask<TResult> : BasicTask<TResult>, IAsyncTaskListener<TResult>
        where TResult : class
    {
        /// <summary>
        /// The work started by Start, given this task to hand to the Java listener proxy.
        /// </summary>
        public new Action<AsyncTask<TResult>> Action { set { base.Action = () => value(this); } }

        public void OnTaskSucceeded(TResult result)
        {
            FinishSuccessfully(result);
        }

        public void OnTaskFailed(string errorMessage)
        {
            Finish(false, errorMessage);
        }
    }
}
