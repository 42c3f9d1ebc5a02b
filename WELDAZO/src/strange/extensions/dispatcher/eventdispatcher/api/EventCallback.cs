namespace strange.extensions.dispatcher.eventdispatcher.api
{
    /// Named handler that returns an IEvent parameter. Used to allow you to name
    /// different listeners and deregister them piecemeal
    public delegate void EventCallback(IEvent payload);
}
