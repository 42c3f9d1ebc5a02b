/*
 * Error kinds a command binder reports: override, null binding, constructor.
 */
namespace strange.extensions.command.api
{
    public enum CommandExceptionType
    {
        EXECUTE_OVERRIDE,
        NULL_BINDING,
        BAD_CONSTRUCTOR
    }
}
