/*
 * Finishes a download by queueing, through MessageQueue, a WwwAsyncLoader load of the file's full
 * path into this task.
 */
using System.IO;
using RalneVan.Impl;
using UnityEngine;

namespace RalneVan.Android.RemoteContent
{
  internal class DownloadTextureTask : DownloadContentTask<Texture2D>
  {
    public override void OnDownloadSucceeded(string path)
    {
      MessageQueue.Instance.PostAction(() =>
        {
          WwwAsyncLoader.LoadFile(Path.GetFullPath(path), this);
        });
    }
  }
}
