/*
 * Receives a dispatch by type parameter or by key, returning bool.
 */
namespace strange.extensions.dispatcher.api
{
    public interface ITriggerable
    {
        bool Trigger<T> (object data);
        bool Trigger (object key, object data);
    }
}
