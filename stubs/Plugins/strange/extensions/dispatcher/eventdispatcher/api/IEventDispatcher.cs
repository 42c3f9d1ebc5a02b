// Part of the StrangeIoC stand-in: the api interface named by the in-tree IEvent.
namespace strange.extensions.dispatcher.eventdispatcher.api
{
    public interface IEventDispatcher
    {
    }
}
