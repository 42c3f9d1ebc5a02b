/*
 * Context errors: missing context view or missing mediation binder.
 */
namespace strange.extensions.context.api
{
    public enum ContextExceptionType
    {
        NO_CONTEXT_VIEW,
        NO_MEDIATION_BINDER
    }
}
