namespace strange.extensions.dispatcher.eventdispatcher.api
{
    /// Callback with no return type
    public delegate void EmptyCallback ();
}
