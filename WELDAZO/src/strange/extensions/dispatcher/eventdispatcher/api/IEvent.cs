namespace strange.extensions.dispatcher.eventdispatcher.api
{
    /// The value passed in an event dispatch
    public interface IEvent
    {
        /// <summary>
        /// All three members are settable, so a handler can change the event it receives.
        /// </summary>
        object type
        {
            get;
            set;
        }
        IEventDispatcher target
        {
            get;
            set;
        }
        object data
        {
            get;
            set;
        }
    }
}
