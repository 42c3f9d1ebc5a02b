/*
 * Owns one fixed-size Texture2D whose pixels switch between a placeholder, a loading-indicator
 * overlay and loaded content. The constructor copies the placeholder in. WriteLoadingIndicator
 * stashes loaded content and blends the indicator on top. WriteTexture scales a new image into the
 * stash if one exists, otherwise into the texture. RestoreTexture copies the placeholder or stash
 * back and destroys the stash.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace RalneVan.Impl.Users {
  sealed class TextureHolder : ITextureHolder {
    #region Fields

    [NotNull]
    private readonly Texture2D _texture;

    private readonly Texture2D _loadingIndicator;

    /// <summary>
    /// _placeholder stays non-null while the texture still shows placeholder content and is cleared
    /// by the first non-null WriteTexture. _stash holds a copy of the loaded content while the
    /// indicator is blended over it.
    /// </summary>
    private Texture2D _placeholder,
                      _stash;

    private string _id;

    /// <summary>
    /// A counter shared by all holders, used only to number ids.
    /// </summary>
    private static int _nextId;

    private string _logPrefix;
    
    #endregion Fields

    #region Properties
    private string LogPrefix => _logPrefix ?? (_logPrefix = "Avatar holder " + _id + ": ");
    
    public Texture2D Texture => _texture;

    /// <seealso cref="ITextureHolder.Id" />
    public string Id => _id;

    /// <summary>
    /// Returns <see cref="Texture">Texture</see> if it has final content
    /// (no loading indicator and no default placeholder),
    /// and <c>null</c> otherwise.
    /// </summary>
    public Texture2D LoadedTexture => IsPlaceholder ? null : _stash ?? _texture;

    /// <summary>
    /// True if <see cref="Texture">Texture</see> contains placeholder.
    /// </summary>
    public bool IsPlaceholder => _placeholder != null;

    /// <summary>
    /// Owning avatar source.
    /// </summary>
    public TextureSource Source { get; set; }

    /// <seealso cref="ITextureHolder.Width" />
    public int Width => _texture.width;

    /// <seealso cref="ITextureHolder.Height" />
    public int Height => _texture.height;
    #endregion Properties

    #region Methods

    public TextureHolder([NotNull] string uid,
                         [NotNull] Texture2D placeholder,
                         [NotNull] Texture2D loadingIndicator)
    {
      // Produces an id such as "#3 [uid 64x64]", sized from the placeholder.
      _id               = "#" + ++_nextId + " [" + uid + " " +
                          placeholder.width + "x" + placeholder.height + "]";
      _placeholder      = placeholder;
      _loadingIndicator = loadingIndicator;
      // The visible texture is a new texture with the placeholder's size and format and no
      // mipmaps; the placeholder itself is only read.
      Blit(placeholder,
           _texture = new Texture2D(placeholder.width, placeholder.height,
                                    placeholder.format, false));
      Log.V("{0}New holder created with texture {1}", LogPrefix, _texture.GetHashCode());
    }

    /// <seealso cref="ITextureHolder.IsNotSmallerThan" />
    public bool IsNotSmallerThan(TextureHolder h) {
      // True only when both dimensions are at least as large, meaning h's content can be copied
      // here without upscaling.
      bool r = Width >= h.Width && Height >= h.Height;
      return r;
    }

    private bool _disposed;

    public void WriteTexture(Texture2D texture) {
      Assert.Is(!_disposed);
      if (texture != null) {
        Log.V("{0}Blit loaded data to texture {1}", LogPrefix, _texture.GetHashCode());
        Assert.Is(texture != _texture);
        // While the indicator is showing, the new image goes into the stash so the visible texture
        // keeps the indicator until RestoreTexture copies the stash back. The scaling may finish
        // asynchronously.
        TextureScale.Bilinear(texture, _stash ?? _texture);
        _placeholder = null;
      }
    }

    public void WriteLoadingIndicator() {
      Assert.Is(!_disposed);
      Log.V("{0}Blit loading indicator", LogPrefix);
      // A stash is made only when the texture holds loaded content and none is stashed yet.
      // Placeholder content needs no stash because RestoreTexture reloads it from _placeholder.
      if (_stash == null && _placeholder == null) {
        Log.V("{0}Stashing texture {2} for '{1}'", LogPrefix, Source != null ? Source.UserId : "unknown", _texture.GetHashCode());
        Blit(_texture,
              _stash = new Texture2D(_texture.width, _texture.height,
                                    _texture.format, false));
      }
      // The indicator is blended over whatever the texture currently shows.
      Blend(_loadingIndicator, _texture);
    }

    public void RestoreTexture() {
      Assert.Is(!_disposed);
      // stash or default texture
      Assert.Is(_placeholder == null || _stash == null);
      Texture2D src = _placeholder ?? _stash;
      if (src != null) {
        Log.V("{0}Restore avatar texture {2} from {1}", LogPrefix, src == _placeholder ? "placeholder" : "stash", _texture.GetHashCode());
        // Sizes match by construction: the stash is created at the texture's size, and the texture
        // at the placeholder's.
        _texture.SetPixels32(src.GetPixels32());
        _texture.Apply();
      }
      if (_stash != null) {
        UnityEngine.Object.Destroy(_stash);
        _stash = null;
      }
    }

    private static void Blit(Texture2D src, Texture2D dst) {
      Assert.Is(src.width == dst.width, src.width + "!=" + dst.width);
      Assert.Is(src.height == dst.height, src.height + "!=" + dst.height);
      dst.SetPixels32(src.GetPixels32());
      dst.Apply();
    }

    private static void Blend(Texture2D src, Texture2D dst) {
      // Both arrays are indexed by the indicator's pixel count, so the indicator is expected to
      // match the texture's size.
      Color32[] sp = src.GetPixels32();
      Color32[] dp = dst.GetPixels32();
      for (int i = 0, n = sp.Length; i < n; ++i){
          // Weights by the indicator's alpha: 255 gives the indicator pixel, 0 leaves the texture
          // pixel, and 128 gives roughly the midpoint.
          dp[i] = Color32.Lerp(dp[i], sp[i], sp[i].a / 255f);
      }
      dst.SetPixels32(dp);
      dst.Apply();
    }
    #endregion Methods
  }
}
