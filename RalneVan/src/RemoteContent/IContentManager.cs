/*
 * Gets remote content entries by async request, directly, or by identifier, each optionally scoped
 * to an account id.
 */
using System;
using System.Collections.Generic;

namespace RalneVan.RemoteContent {
    public interface IContentManager {
        ITask <IEnumerable<IContent>> RequestContentList(Guid? accountId = null);
	    
        IEnumerable<IContent> GetContentList(Guid? accountId = null);

        IContent GetContentById(string identifier, Guid? accountId = null);
    }
}
