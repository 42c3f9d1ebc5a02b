/*
 * Receives the result of an avatar download: a texture or an error message.
 */
using UnityEngine;


namespace RalneVan.Android.Login {

    public interface IDownloadAvatarListener {

        void OnDownloadSucceeded(Texture2D tex);
    
        void OnDownloadFailed(string errorMessage);
    }

}
