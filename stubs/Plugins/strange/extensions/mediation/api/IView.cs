// Part of the StrangeIoC stand-in: the api interface of views, extended by the in-tree IContextView.
namespace strange.extensions.mediation.api
{
    public interface IView
    {
    }
}
