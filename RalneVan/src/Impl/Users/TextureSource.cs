/*
 * Tracks one user's avatar: its URL and remote timestamp, the TextureHolders displaying it, and at
 * most one download in flight. UpdateUrl records a newer URL. StartLoading asks the backend for a
 * download task and shows loading indicators. Completion arrives through a TaskProxy, which
 * restores the holders, writes the image into each one and records the local timestamp. IsOutdated
 * compares the local and remote timestamps. Connect and Disconnect move holders between sources,
 * copying already loaded content to a newcomer when one is large enough.
 */
using System;
using System.Linq;
using JetBrains.Annotations;
using UnityEngine;

namespace RalneVan.Impl.Users {
  sealed class TextureSource : ITextureSource {
    #region Fields

    /// <summary>
    /// The array is replaced, never mutated in place, by Concat or Where followed by ToArray.
    /// </summary>
    private TextureHolder[] _holders = new TextureHolder[0];

    private readonly int _sourceId;

    [NotNull]
    private readonly string _userId;

    [CanBeNull]
    private string _url;

    /// <summary>
    /// Non-null while a download is pending; a replaced proxy is detached so its late completion
    /// cannot reach this source.
    /// </summary>
    private TaskProxy _taskProxy;

    private DateTime _remoteTimestamp;

    /// <summary>
    /// Null means no content has been recorded or it was invalidated.
    /// </summary>
    private DateTime? _localTimestamp;

    [NotNull]
    private readonly IUsersAvatarsManagerBackend _backend;

    private static int _nextId;
    
    private string _logPrefix;

    private bool _urlInited;
    
    #endregion Fields

    #region Properties

    private string LogPrefix => _logPrefix ?? (_logPrefix = "Avatar source #" + _sourceId + " [" + _userId + "]: ");

    /// <seealso cref="ITextureSource.UserId" />
    [NotNull]
    public string UserId => _userId;

    /// <seealso cref="ITextureSource.IsOutdated" />
    public bool IsOutdated {
      get {
        // Outdated only when something is displayed and the local timestamp is missing or older
        // than the remote one.
        bool outdated = _holders.Length > 0 &&
           (!_localTimestamp.HasValue || _localTimestamp.Value < _remoteTimestamp);
        if (outdated) {
          Log.V("{0}Is outdated\n    holders {1}, local({2}) vs remote({3})", LogPrefix, _holders.Length,
                _localTimestamp.HasValue ? _localTimestamp.Value.ToString("u") : "none",
                _remoteTimestamp.ToString("u"));
        }
        return outdated;
      }
    }

    /// <seealso cref="ITextureSource.IsUrlInited" />
    public bool IsUrlInited => _urlInited;

    #endregion Properties

    #region Methods

    public TextureSource([NotNull] string userId,
                         [NotNull] IUsersAvatarsManagerBackend backend)
    {
      _sourceId = ++_nextId;
      _userId   = userId;
      _backend  = backend;
      Log.V("{0}New source created", LogPrefix);
    }

    /// <seealso cref="ITextureSource.UpdateUrl" />
    public bool UpdateUrl([CanBeNull] string url,
                          DateTime timestamp)
    {
      _urlInited = true;
      // The first URL is accepted whenever _url is null, and later ones only with a strictly newer
      // timestamp. A null url therefore leaves the next call always accepted, while _urlInited is
      // set regardless.
      if (_url == null || timestamp > _remoteTimestamp) {
        Log.V("{0}Update url={1} timestamp={2}", LogPrefix, url, timestamp.ToString("u"));
        _url             = url;
        _remoteTimestamp = timestamp;
        return true;
      }
      else {
        return false;
      }
    }

    /// <seealso cref="ITextureSource.Connect" />
    public void Connect([NotNull] ITextureHolder textureHolder) {
      TextureHolder holder = textureHolder as TextureHolder;
      Assert.Is(null != holder);
      // Connecting a holder that already belongs to this source does nothing.
      if (holder.Source != this) {
        if (null != holder.Source) {
          holder.Source.Disconnect(holder);
        }
        var loaded = _holders.Where(x => !x.IsPlaceholder);
        if (loaded.Any()) {
          // Copies from the first loaded holder at least as large as the newcomer. If none is,
          // clearing the local timestamp makes IsOutdated report true, since holders is non-empty
          // after the Concat.
          var h = loaded.FirstOrDefault(x => x.IsNotSmallerThan(holder));
          if (h != null) {
            Log.V("{0}Copy content from {1} to {2}", LogPrefix, h.Id, holder.Id);
            // LoadedTexture returns the stash if an indicator is currently showing.
            holder.WriteTexture(h.LoadedTexture);
          }else{
            SetLocalTimestamp(null);
          }
        }
        _holders = _holders.Concat(new[] { holder })
                           .ToArray();
        holder.Source = this;
      }
    }

    /// <seealso cref="ITextureSource.Disconnect" />
    public void Disconnect([NotNull] ITextureHolder textureHolder) {
      TextureHolder holder = textureHolder as TextureHolder;
      Assert.Is(null != holder);
      Assert.Is(holder.Source == this, "holder.Source="+holder.Source);
      // While a download is pending, the holder may be showing the indicator, so it is restored
      // before leaving.
      if (_taskProxy != null) {
        holder.RestoreTexture();
      }
      _holders = _holders.Where(x => x != holder)
                         .ToArray();
      holder.Source = null;
      // When the last holder leaves, the proxy is detached, so the download still finishes but its
      // result is not applied here.
      if (_holders.Length == 0) {
        SetLocalTimestamp(null);
        if (_taskProxy != null) {
          _taskProxy.Detach();
          _taskProxy = null;
        }
      }
    }

    public void StartLoading() {
      // No new task is started when the pending one already targets the same url and timestamp.
      if (_taskProxy == null || !_taskProxy.IsSame(_url, _remoteTimestamp)) {
        IDownloadAvatarTask task =
          _backend.DownloadingTask
                  (GetAvatarUrlType(_url), _userId, _url, _remoteTimestamp);
        if (null != task) {
          // On replacement the indicators are already showing, so OnStartLoading runs only for a
          // fresh load.
          if (null != _taskProxy) {
            Log.V("{0}Replace loading task", LogPrefix);
            _taskProxy.Detach();
          }
          else {
            Log.V("{0}Start new loading task", LogPrefix);
            OnStartLoading();
          }
          // The proxy captures the timestamp at start, so completion records the version that was
          // requested even if _remoteTimestamp has changed since.
          _taskProxy = new TaskProxy(this, _remoteTimestamp, _url);
          ((ITask<Texture2D>)task).NotifyWhenFinished(_taskProxy.OnTaskFinish);
          // The callback is registered before Start so a quick finish is not missed.
          task.Start();
        }
        else {
          Log.W("{0}Can't create loading task", LogPrefix);
          // With no task and nothing pending, the source is marked up to date so IsOutdated stops
          // reporting true.
          if (_taskProxy == null) {
            OnFinishLoading();
            SetLocalTimestamp(_remoteTimestamp);
          }
        }
      }
      else {
        Log.V("{0}Loading already started", LogPrefix);
      }
    }

    /// <summary>
    /// Holders are restored before the result is written. The result is applied only when it is
    /// newer than the local content; an older or equal one is dropped.
    /// </summary>
    private void OnTaskFinish(ITask<Texture2D> task, DateTime timestamp) {
      Log.V("{0}Loading is {1}", LogPrefix, task.Success ? " SUCCESSFULL" : " FAILED");
      _taskProxy = null;
      OnFinishLoading();
      if (task.Success) {
        if (!_localTimestamp.HasValue || timestamp > _localTimestamp.Value) {
          foreach (var h in _holders) {
            h.WriteTexture(task.Result);
          }
          SetLocalTimestamp(timestamp);
        }
      }
    }

    private void OnStartLoading() {
      foreach (var h in _holders) {
        h.WriteLoadingIndicator();
      }
    }

    private void OnFinishLoading() {
      foreach (var h in _holders) {
        h.RestoreTexture();
      }
    }

    /// <summary>
    /// The scheme is matched case-insensitively: http or https gives Web, and gamecenter gives
    /// Gamecenter. Any other scheme, or no colon, gives Unknown, and a null URL gives Cache.
    /// </summary>
    private static UserAvatarSourceType GetAvatarUrlType(string url) {
      if (null != url) {
        int colon;
        if (-1 != (colon = url.IndexOf(':'))) {
          string scheme = url.Substring(0, colon);
          switch (scheme.ToLowerInvariant()) {
            case "http":
            case "https": {
              return UserAvatarSourceType.Web;
            }
            case "gamecenter": {
              return UserAvatarSourceType.Gamecenter;
            }
            default: {
              Log.W("Unknown scheme '{0}' in avatar url '{1}'", scheme, url);
              break;
            }
          }
        }
        else {
          Log.W("No scheme in avatar url '{0}'", url);
        }
        return UserAvatarSourceType.Unknown;
      }
      return UserAvatarSourceType.Cache;
    }

    private void SetLocalTimestamp(DateTime? timestamp) {
      Log.V("{0}Set local timestamp to {1}", LogPrefix, timestamp.HasValue ? timestamp.Value.ToString("u") : "none");
      _localTimestamp = timestamp;
    }

    #endregion Methods

    #region Nested classes and enums

    /// <summary>
    /// Sits between the task callback and the source; Detach cuts the link so a stale completion
    /// only cleans up its result.
    /// </summary>
    private class TaskProxy {
      private TextureSource _textureSource;

      private readonly DateTime _timestamp;
      private readonly string _url;

      public TaskProxy(TextureSource source, DateTime time, string url) {
        _textureSource = source;
        _timestamp     = time;
        _url           = url;
      }

      public void OnTaskFinish(ITask<Texture2D> task) {
        if (_textureSource != null) {
          _textureSource.OnTaskFinish(task, _timestamp);
        }
        // Runs whether or not the proxy was detached, so a result arriving after Detach is still
        // destroyed.
        if (task.Result != null) {
          // it will be scaled internally, no need to store it in memory anymore
          UnityEngine.Object.Destroy(task.Result);
        }
      }

      public bool IsSame(string url, DateTime timestamp) {
        return timestamp == _timestamp && url == _url;
      }

      public void Detach() {
        _textureSource = null;
      }
    }
    #endregion Nested classes and enums
  }
}
