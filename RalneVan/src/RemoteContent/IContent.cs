using UnityEngine;
using JetBrains.Annotations;

namespace RalneVan.RemoteContent
{
    public interface IContent
    {
        /// <summary>
        /// Identifier is the key that GetContentById looks up.
        /// </summary>
        string Identifier { get; }
        string Url { get; }
	    
	    /// <summary>
		/// Starts a task for downloading and automatic conversion of AssetBundle. 
		/// </summary>
        IProgressTask<AssetBundle> DownloadAsBundle();
    }
}
