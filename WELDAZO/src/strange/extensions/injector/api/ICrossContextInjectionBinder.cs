using strange.extensions.injector.api;
using strange.framework.api;

namespace strange.extensions.injector.api
{
    /// Binder that injects from one BinderInjectionBinder into another
    public interface ICrossContextInjectionBinder : IInjectionBinder, IInstanceProvider
    {
        /// <summary>
        /// The binder that other contexts inject from.
        /// </summary>
        IInjectionBinder CrossContextBinder
        {
            get;
            set;
        }
    }
}
