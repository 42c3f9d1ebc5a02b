// Part of the StrangeIoC stand-in: the api interface of contexts, held by the in-tree IContextView.
namespace strange.extensions.context.api
{
    public interface IContext
    {
    }
}
