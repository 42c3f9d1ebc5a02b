/*
 * Bridges a Java avatar-download listener to a C# IDownloadAvatarListener. Java calls arrive in
 * Invoke by method name. On success, Java passes a file, and its path is then loaded as a texture
 * through a file URL. On failure, the error text goes straight to the listener.
 */
using UnityEngine;
using RalneVan.Impl;


namespace RalneVan.Android.Login {

    internal class AvatarListenerProxy : AndroidJavaProxy {
        private IDownloadAvatarListener _listener;
        
        public AvatarListenerProxy(IDownloadAvatarListener listener) : base("net.ralnevan.androidsdk.login.AvatarListener") {
            _listener = listener;
        }
        
        public override AndroidJavaObject Invoke (string methodName, AndroidJavaObject[] javaArgs) {
            if(methodName == "onDownloadSucceeded") {
                string path = javaArgs[0].Call<string>("getAbsolutePath");
                // The path string is read now, while javaArgs is in hand. Loading the texture is
                // posted to the MessageQueue to run later.
                MessageQueue.Instance.PostAction(() => LoadAvatarFromCache(path));     
            } else if(methodName == "onDownloadFailed") {
                _listener.OnDownloadFailed(javaArgs[0].Call<string>("toString"));
            } else {
                Log.E("Unknown method called:" + methodName);
            }
            
            return null;
        }
    
        private void LoadAvatarFromCache(string path) {
            Log.D("Creating www: " + path);
            WwwAsyncLoader.Load("file://" + path, (www) => {
                if(www.error != null)
                    _listener.OnDownloadFailed(www.error);
                else
                    _listener.OnDownloadSucceeded(www.texture);
            });
        }
    }

}
