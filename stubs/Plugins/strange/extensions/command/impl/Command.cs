// Part of the StrangeIoC stand-in: the command base; a command that does not override Execute does nothing.
namespace strange.extensions.command.impl
{
    public class Command
    {
        public virtual void Execute()
        {
        }
    }
}
