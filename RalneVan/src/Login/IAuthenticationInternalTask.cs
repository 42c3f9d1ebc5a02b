namespace RalneVan.Login
{
    /// <summary>
    /// Start returns the task itself, so callers can start it and return it in one expression.
    /// </summary>
    internal interface IAuthenticationInternalTask : ITask, IAuthenticationTask
    {
        /// <summary>
        /// Starts the task.
        /// </summary>
        /// <returns>The same task with applied changes.</returns>
        IAuthenticationTask Start();
    }
}
