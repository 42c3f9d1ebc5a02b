/*
 * Keeps one process-wide map from each AuthMethod to its registered internal authentication task,
 * and creates that map the first time Instance is read.
 */
using System.Collections.Generic;

namespace RalneVan.Login.Impl
{
    internal class AuthTaskRegistry
    {
        static AuthTaskRegistry _instance;

        readonly Dictionary<AuthMethod, IAuthenticationInternalTask>_authTasks
            = new Dictionary<AuthMethod, IAuthenticationInternalTask>();

        public static AuthTaskRegistry Instance
        {
            get
            {
                return _instance ?? (_instance = new AuthTaskRegistry());
            }
        }

        public IAuthenticationInternalTask Get (AuthMethod authMethod)
        {
            IAuthenticationInternalTask authTask;
            // TryGetValue leaves authTask null on a miss, so Get returns null for an unregistered
            // method.
            _authTasks.TryGetValue(authMethod, out authTask);
            return authTask;
        }

        public void Add (AuthMethod authMethod, IAuthenticationInternalTask authTask)
        {
            // The indexer replaces any task already registered for this method instead of
            // throwing.
            _authTasks[authMethod] = authTask;
        }

        public void Remove (AuthMethod authMethod)
        {
            _authTasks.Remove(authMethod);
        }
    }
}
