/*
 * Base task for content downloads that also acts as the download listener. Progress is stored and
 * reported to the progress handler, and failure finishes the task with the error. Subclasses
 * decide how the downloaded file path becomes a result.
 */
using System;
using JetBrains.Annotations;
using RalneVan.Impl;

namespace RalneVan.Android.RemoteContent
{
  internal abstract class DownloadContentTask<T> : BasicTask<T>, IProgressTask<T>, IDownloadFinishedListener where T : class
  {
    private Action<IProgressTask<T>> _progressChangedEvent;

    protected DownloadContentTask ()
    {
    }

    public abstract void OnDownloadSucceeded (string path);

    private float Progress { set; get; }

    public void OnDownloadProgress (float progress)
    {
      Progress = progress;
      FireProgressChanged ();
    }

    public void OnDownloadFailed (string errorMessage)
    {
      Finish (false, errorMessage);
    }

    private void FireProgressChanged ()
    {
      var handler = _progressChangedEvent;
      if (handler != null)
      {
        handler (this);
      }
    }
  }
}
