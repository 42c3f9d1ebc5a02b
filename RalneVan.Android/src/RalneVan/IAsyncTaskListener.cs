namespace RalneVan
{
    /// <summary>
    /// Receives the outcome of a Java SDK task that finishes without a result.
    /// </summary>
    internal interface IAsyncTaskListener
    {
        void OnTaskSucceeded();

        void OnTaskFailed(string errorMessage);
    }

    /// <summary>
    /// Receives the outcome of a Java SDK task, with its result converted to C#.
    /// </summary>
    internal interface IAsyncTaskListener<TResult>
    {
        void OnTaskSucceeded(TResult result);

        void OnTaskFailed(string errorMessage);
    }
}
