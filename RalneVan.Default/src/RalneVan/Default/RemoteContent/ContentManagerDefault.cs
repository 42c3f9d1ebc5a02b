using System;
using System.Collections.Generic;
using System.Linq;
using RalneVan.Default.Server;
using RalneVan.RemoteContent;

namespace RalneVan.Default.RemoteContent
{
    /// <summary>
    /// The remote content of the local server: it holds none, so the list is empty and the game
    /// falls back to what it ships in its Resources.
    /// </summary>
    internal class ContentManagerDefault : IContentManager
    {
        public ITask<IEnumerable<IContent>> RequestContentList(Guid? accountId = null)
        {
            return LocalServer.Answer(() => GetContentList(accountId));
        }

        public IEnumerable<IContent> GetContentList(Guid? accountId = null)
        {
            return Enumerable.Empty<IContent>();
        }

        public IContent GetContentById(string identifier, Guid? accountId = null)
        {
            return GetContentList(accountId).FirstOrDefault(c => c.Identifier == identifier);
        }
    }
}
