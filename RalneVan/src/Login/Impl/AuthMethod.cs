using System;

namespace RalneVan.Login.Impl
{
    /// <summary>
    /// Authentication method flags.
    /// </summary>
    [Flags]
    internal enum AuthMethod
    {
        /// <summary>
        /// Not authenticated.
        /// </summary>
        None = 0,

        /// <summary>
        /// Authentication by Facebook.
        /// </summary>
        Facebook = 1,

        /// <summary>
        /// Authentication by Google Play Games.
        /// </summary>
        GooglePlayGames = 2,

        /// <summary>
        /// Authentication by Game Center.
        /// </summary>
        GameCenter = 4,
    }
}
