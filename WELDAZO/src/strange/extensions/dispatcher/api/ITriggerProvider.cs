namespace strange.extensions.dispatcher.api
{
    /// <summary>
    /// Used by context & dispatcher to trigger new instance bindings
    /// </summary>
    public interface ITriggerProvider
    {
        void AddTriggerable (ITriggerable target);
        void RemoveTriggerable (ITriggerable target);
        /// <summary>
        /// A count of registered triggerables, not a collection.
        /// </summary>
        int Triggerables { get; }
    }
}
