/*
 * Dispatches an event key, with or without an attached data object.
 */
namespace strange.extensions.dispatcher.api
{
    public interface IDispatcher
    {
        void Dispatch (object eventType);
        void Dispatch (object eventType, object data);
    }
}
