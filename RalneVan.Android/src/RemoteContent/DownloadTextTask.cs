/*
 * Finishes a download task with a StreamReader over the downloaded file, or fails with the
 * exception text if the file is missing.
 */
using System.IO;

namespace RalneVan.Android.RemoteContent
{
  internal class DownloadTextTask : DownloadContentTask<StreamReader>
  {
    public override void OnDownloadSucceeded(string path)
    {
      StreamReader reader;
      try
      {
        reader = new StreamReader(new FileStream(path, FileMode.Open));
      }
      catch (FileNotFoundException e)
      {
        Finish(false, "Can't load file: " + e);
        return;
      }

      FinishSuccessfully(reader);
    }
  }
}
