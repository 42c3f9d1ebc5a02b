using System.Linq;
using RalneVan.Login;

namespace RalneVan.Impl.Login
{
    /// <summary>
    /// Login listeners container.
    /// </summary>
    internal class LoginListeners
    {
        #region Constructors: Public

        /// <summary>
        /// Initializes a new instance of the <see cref="LoginListeners"/> class.
        /// Login listeners container constructor.
        /// </summary>
        public LoginListeners()
        {
        }
        #endregion

        #region Methods: Public

        /// <summary>
        /// Adds login listener.
        /// </summary>
        /// <param name="listener">Login listener.</param>
        public void Add(ILoginListener listener)
        {
            // Re-adding an existing listener moves it to the end instead of duplicating it, so
            // notification order follows the latest Add.
            _listeners = _listeners
                .Where(x => x != listener)
                .Concat(new[] { listener })
                .ToArray();
        }

        /// <summary>
        /// Removes login listener.
        /// </summary>
        /// <param name="listener">Login listener.</param>
        public void Remove(ILoginListener listener)
        {
            // Removing a listener that was never added leaves the array unchanged.
            _listeners = _listeners
                .Where(x => x != listener)
                .ToArray();
        }

        /// <summary>
        /// Invokes whenever user authentication was successfully completed.
        /// </summary>
        /// <param name="userProfile">User profile.</param>
        public void OnUserAuthenticated(IUserProfile userProfile)
        {
            // Add and Remove replace the array rather than changing it, so a listener that adds or
            // removes listeners during this loop does not disturb it; the change applies from the
            // next notification.
            foreach (var listener in _listeners)
            {
                // An exception from one listener stops the loop, and later listeners are not
                // notified.
                listener.OnUserAuthenticated(userProfile);
            }
        }

        /// <summary>
        /// Invokes whenever user signed out.
        /// </summary>
        public void OnUserSignedOut()
        {
            foreach (var listener in _listeners)
            {
                listener.OnUserSignedOut();
            }
        }

        #endregion

        #region Fields: Private

        private ILoginListener[] _listeners = new ILoginListener[0];

        #endregion
    }
}
