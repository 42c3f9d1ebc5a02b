/*
 * Exposes remote content items held by a Java manager. ContentManagerAndroid keeps a cached list
 * of ContentAndroid wrappers, loaded at construction and merged again whenever a Java list refresh
 * succeeds. ListDownloadListenerProxy calls OnContentListUpdated before the request task
 * completes, so the cache is current when results arrive. Each wrapper starts its bundle download
 * through its own Java object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using UnityEngine;
using RalneVan.Impl;

namespace RalneVan.Android.RemoteContent
{
  using RalneVan.RemoteContent;

  internal class ContentAndroid : IContent
  {
    private AndroidJavaObject _content;

    public ContentAndroid (AndroidJavaObject obj)
    {
      AndroidJavaObject = obj;
    }

    public AndroidJavaObject AndroidJavaObject
    {
      get { return _content; }
      // Setting the Java object re-reads title and type, so an existing wrapper takes on refreshed
      // data while keeping its identity.
      set
      {
        _content = value;
        Identifier = _content.Call<string> ("getTitle");
        Type = _content.Call<AndroidJavaObject> ("getType").FromAndroidEnum<ContentType> ();
      }
    }

    public string Identifier { get; private set; }
    /// <summary>
    /// Read from Java on every access rather than cached.
    /// </summary>
    public string Url { get { return _content.Call<string> ("getUrl"); } }
    private ContentType Type { set; get; }

    public IProgressTask<AssetBundle> DownloadAsBundle ()
    {
      var task = new DownloadBundleTask ();
      // The download starts on the UI thread when the task runs, and the proxy forwards progress,
      // success and failure to the task.
      task.Action = () => SdkAndroid.RunOnUiThread (() => _content.Call ("download", new DownloadFinishedListenerProxy (task)));
      task.Start ();
      return task;
    }
  }

  internal class ContentManagerAndroid : IContentManager
  {
    private readonly AndroidJavaObject _manager;
    private List<ContentAndroid> _contentList;

    public ContentManagerAndroid (AndroidJavaObject manager)
    {
      _manager = manager;
      _contentList = GetContentListInternal ().ToList ();
    }

    public ITask<IEnumerable<IContent>> RequestContentList (Guid? accountId = null)
    {
      var task = new RequestContentListTask ();
      task.Action = () => SdkAndroid.RunOnUiThread (() => _manager.Call ("refreshContentList", accountId.ConvertUid (), new ListDownloadListenerProxy (task, this)));
      task.Start ();
      return task;
    }

    public IEnumerable<IContent> GetContentList (Guid? accountId = null)
    {
      // Both lookups use only the cache; accountId is not used.
      return _contentList.Cast<IContent> ();
    }

    public IContent GetContentById (string id, Guid? accountId = null)
    {
      return _contentList.FirstOrDefault (c => c.Identifier == id);
    }

    public void OnContentListUpdated ()
    {
      IEnumerable<ContentAndroid> androidContentList = GetContentListInternal ();

      List<ContentAndroid> contentList = new List<ContentAndroid> ();

      foreach (var aContent in androidContentList)
      {
        // Existing wrappers are kept and updated by identifier, so references held by callers stay
        // valid. For example, cache [A, B] and Java list [B, C] give [B (same object, new Java
        // data), C], and A is dropped.
        var content = _contentList.FirstOrDefault (c => c.Identifier == aContent.Identifier);
        if (content != null)
        {
          content.AndroidJavaObject = aContent.AndroidJavaObject;
        }
        else
        {
          content = aContent;
        }
        contentList.Add (content);
      }

      _contentList = contentList;
    }

    public static ContentAndroid ContentFromJavaObject(AndroidJavaObject obj)
    {
        return new ContentAndroid(obj);
    }

    private IEnumerable<ContentAndroid> GetContentListInternal()
    {
        AndroidJavaObject javaObject = _manager.Call<AndroidJavaObject>("getContentList", new object[0] { });
        ContentAndroid[] array = javaObject.ConvertArray<ContentAndroid>(ContentFromJavaObject);
        return array;
    }
  }
}
