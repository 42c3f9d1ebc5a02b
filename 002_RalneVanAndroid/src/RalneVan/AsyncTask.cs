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
}
