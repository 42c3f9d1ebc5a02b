namespace strange.extensions.dispatcher.eventdispatcher.api
{
    /// Used by the EventDispatcher to match MethodInfos and Methods
    public enum EventCallbackType
    {
        /// <summary>
        /// NO_ARGUMENTS is 0. NOT_FOUND is the last member, not the default.
        /// </summary>
        NO_ARGUMENTS,
        ONE_ARGUMENT,
        NOT_FOUND
    }
}
