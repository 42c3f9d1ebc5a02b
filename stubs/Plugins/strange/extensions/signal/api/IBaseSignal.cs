// Part of the StrangeIoC stand-in: the signal interface handed to BaseSignal listeners.
namespace strange.extensions.signal.api
{
    public interface IBaseSignal
    {
    }
}
