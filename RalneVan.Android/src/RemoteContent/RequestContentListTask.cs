/*
 * A task that serves as the content-list listener, finishing with the received content array as
 * its result or with the failure message.
 */
using System.Collections.Generic;
using JetBrains.Annotations;

namespace RalneVan.Android.RemoteContent
{
  using RalneVan.RemoteContent;
  using Impl;

  internal class RequestContentListTask : BasicTask<IEnumerable<IContent>>, IContentListDownloadListener
  {
    public RequestContentListTask ()
    {
    }

    public void OnDownloadSucceeded ([NotNull] IContent[] contents)
    {
      FinishSuccessfully (contents);
    }

    public void OnDownloadFailed ([NotNull] string message)
    {
      Finish (false, message);
    }
  }
}
