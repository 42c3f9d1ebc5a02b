// Part of the StrangeIoC stand-in: the api interface the in-tree ICrossContextInjectionBinder extends.
namespace strange.extensions.injector.api
{
    public interface IInjectionBinder
    {
    }
}
