namespace RalneVan.Login.Impl
{
    /// <summary>
    /// Authentication status code.
    /// </summary>
    internal enum AuthenticationStatusCode
    {
        /// <summary>
        /// Ok.
        /// </summary>
        Ok = 0,

        /// <summary>
        /// Error.
        /// </summary>
        Error = 1,

        /// <summary>
        /// Accounts conflict.
        /// </summary>
        AccountsConflict = 10,

        /// <summary>
        /// Account relinked.
        /// </summary>
        AccountRelinked = 110,
    }
}
