/*
 * Keys for command binder resources; COMMAND_POOL is the only one.
 */
namespace strange.extensions.command.api
{
    public enum CommandKeys
    {
        COMMAND_POOL
    }
}
