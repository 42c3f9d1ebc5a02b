/*
 * On a finished download, hands the saved file path and this task to WwwAsyncLoader, which loads
 * the file as an AssetBundle.
 */
using JetBrains.Annotations;
using RalneVan.Impl;
using UnityEngine;

namespace RalneVan.Android.RemoteContent
{
  internal class DownloadBundleTask : DownloadContentTask<AssetBundle>
  {
    public DownloadBundleTask ()
    {
    }

    public override void OnDownloadSucceeded ([NotNull] string path)
    {
      Impl.WwwAsyncLoader.LoadFile (path, this);
    }
  }
}
