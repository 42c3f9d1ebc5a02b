// Part of the StrangeIoC stand-in: the api interface the in-tree ICrossContextInjectionBinder extends.
namespace strange.framework.api
{
    public interface IInstanceProvider
    {
    }
}
