/*
 * Context lifecycle events; START is the only one defined.
 */
namespace strange.extensions.context.api
{
    public enum ContextEvent
    {
        START
    }
}
