namespace RalneVan.Login
{
    /// <summary>
    /// Authentication task returned by the login manager; it finishes when the user is signed in or
    /// the sign-in has failed.
    /// </summary>
    public interface IAuthenticationTask : ITask
    {
    }
}
