/*
 * A view holding a settable and readable reference to its context.
 */
using strange.extensions.mediation.api;

namespace strange.extensions.context.api
{
    public interface IContextView : IView
    {
        IContext context
        {
            set;
            get;
        }
    }
}
