using System;

namespace WELDAZO.Generic
{
    public static class Once
    {
        /// <summary>
        /// Wraps handler for a one-shot subscription: on its first call the wrapper passes itself
        /// to unsubscribe (which removes it from the event) and then runs handler.
        /// </summary>
        public static Action<T> Action<T>(Action<Action<T>> unsubscribe, Action<T> handler)
        {
            Action<T> wrapper = null;
            wrapper = arg =>
            {
                unsubscribe(wrapper);
                handler(arg);
            };
            return wrapper;
        }
    }
}
