using RalneVan.Login;

namespace RalneVan.Default.Login
{
    /// <summary>
    /// A sign-in request to the local server.
    /// </summary>
    internal class AuthenticationTask : BasicTask, IAuthenticationTask
    {
    }
}
