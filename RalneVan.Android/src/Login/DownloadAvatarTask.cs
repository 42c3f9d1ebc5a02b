/*
 * Completes the BasicTask when a listener callback arrives: with the downloaded texture on
 * success, or as failed with the error message.
 */
using RalneVan.Impl.Users;
using UnityEngine;


namespace RalneVan.Android.Login {
    
    internal class DownloadAvatarTask : BasicTask<Texture2D>, IDownloadAvatarListener, IDownloadAvatarTask {

        public void OnDownloadSucceeded(Texture2D tex) {
            FinishSuccessfully(tex);
        }
        
        public void OnDownloadFailed(string errorMessage) {
            Finish(false, errorMessage);
        }
    }

}
