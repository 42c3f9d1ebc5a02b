/*
 * Resizes the pixels of a source texture to the size of a destination texture, by bilinear or
 * point sampling, and writes them into the destination. ThreadedScale reads the source pixels once
 * and splits the destination rows into bands. Each band gets its own worker thread, and every
 * worker fills its part of one shared output array. The worker that finishes last posts SetPixels
 * and Apply through MessageQueue, so the destination is updated some time after the call returns.
 * On WebGL the same work runs synchronously, and when the sizes already match the pixels are
 * copied straight across.
 */
using System;
using System.Threading;
using UnityEngine;

namespace RalneVan.Impl {
  using Color = UnityEngine.Color;

  class TextureScale {
    /// <summary>
    /// Parameters for one band of destination rows [start, end), where w is the source width and w2
    /// the destination width. Every band shares the texColors and newColors arrays, but each writes
    /// only its own rows, so newColors needs no lock.
    /// </summary>
    public class ThreadData {
      public readonly int start;
      public readonly int end;
      public readonly bool alphaBlend;
      public readonly Color[] texColors;
      public readonly Color[] newColors;
      public readonly int w;
      public readonly int w2;
      public readonly float ratioX;
      public readonly float ratioY;
      public Action callback;

      public ThreadData(int s, int e, bool a, Color[] texColors,
                        Color[] newColors, float ratioX, float ratioY,
                        int w, int w2) {
        start      = s;
        end        = e;
        alphaBlend = a;
        this.texColors = texColors;
        this.newColors = newColors;
        this.ratioX    = ratioX;
        this.ratioY    = ratioY;
        this.w         = w;
        this.w2        = w2;
      }
    }

    /// <summary>
    /// When worker threads are used, dst is not yet updated on return; the pixels arrive later
    /// through MessageQueue.
    /// </summary>
    public static void Bilinear(Texture2D src, Texture2D dst) {
      ThreadedScale(src, dst, true);
    }

    private static void ThreadedScale(Texture2D src, Texture2D dst,
                                      bool useBilinear)
    {
      Color[] texColors = src.GetPixels();

      if (src.height != dst.height || src.width != dst.width) {
        int   newWidth   = dst.width;
        int   newHeight  = dst.height;
        Color[] newColors  = new Color[newWidth * newHeight];
        float   ratioX;
        float   ratioY;
        if (useBilinear){
          // Dividing by width-1 keeps xmul+1 inside the row. For example, with a source width of 5
          // and a new width of 9, ratioX = 4/9. The last x = 8 gives 3.56, so xmul = 3 and the
          // right neighbour is column 4, the last source column.
          ratioX = 1.0f / ((float)newWidth / (src.width - 1));
          ratioY = 1.0f / ((float)newHeight / (src.height - 1));
        }else{
          // Point sampling maps each destination pixel straight back: a 4-wide source scaled to 8
          // gives ratioX 0.5.
          ratioX = ((float)src.width) / newWidth;
          ratioY = ((float)src.height) / newHeight;
        }
        int   w          = src.width;
        int   w2         = newWidth;
        // The result is composited over white only when the source format has alpha and the
        // destination format does not.
        bool  hasAlpha   = IsTransparent(src) && !IsTransparent(dst);

        int   threads;
        if (Application.platform == RuntimePlatform.WebGLPlayer) {
          // Zero threads selects the synchronous single-band path below.
          threads = 0;
        }
        else {
          // Capping by newHeight guarantees each band gets at least one row.
          threads = Mathf.Min(SystemInfo.processorCount, newHeight);
        }
        // For example, newHeight 10 with 4 threads gives blockHeight 2 and bands 0-2, 2-4, 4-6 and
        // 6-10. The last band absorbs the remainder.
        int   blockHeight = 0 < threads ? newHeight / threads : 0;
        // The mutex serialises the workers' callbacks around the shared finishCount captured by
        // the closure.
        Mutex mutex       = new Mutex();
        int   finishCount = 0;
        if (0 < threads) {
          for (int i = 0; i < threads; ++i) {
            ThreadData threadData
              = new ThreadData(blockHeight * i,
                               i + 1 < threads ? blockHeight * (i + 1) : newHeight,
                               hasAlpha, texColors,
                               newColors, ratioX, ratioY, w, w2);
            threadData.callback = delegate{
              mutex.WaitOne();
              ++finishCount;
              Assert.Is(finishCount <= threads);
              // Only the last worker to finish triggers the write. The write is posted through
              // MessageQueue rather than made on the worker thread.
              if (finishCount == threads) {
                MessageQueue.Instance.PostAction(delegate {
                    dst.SetPixels(newColors);
                    dst.Apply();
                  });
              }
              mutex.ReleaseMutex();
            };
            ParameterizedThreadStart ts
              = useBilinear
                  ? new ParameterizedThreadStart(BilinearScale)
                  : new ParameterizedThreadStart(PointScale);
            Thread thread = new Thread(ts);
            thread.Start(threadData);
          }
        }
        else {
          // A single band covering all rows, with no callback; dst is written directly afterwards.
          ThreadData threadData
            = new ThreadData(0, newHeight, hasAlpha, texColors, newColors,
                             ratioX, ratioY, w, w2);
          if (useBilinear){
            BilinearScale(threadData);
          }else{
            PointScale(threadData);
          }
          dst.SetPixels(newColors);
          dst.Apply();
        }
      }
      else {
        // With equal sizes the source pixels are copied as-is, with no resampling and no white
        // compositing.
        dst.SetPixels(texColors);
        dst.Apply();
      }
    }

    /// <summary>
    /// Each destination row y reads source rows floor(y*ratioY) and the one below it, and each
    /// column reads source columns xmul and xmul+1. The fractional parts weight the interpolation.
    /// </summary>
    public static void BilinearScale(System.Object obj) {
      ThreadData     threadData = (ThreadData)obj;
      for (var y = threadData.start; y < threadData.end; y++) {
        var textMul = (int)Mathf.Floor(y * threadData.ratioY);
        var yDiv4_1 = textMul * threadData.w;
        var yDiv5   = (textMul + 1) * threadData.w;
        var newMul  = y * threadData.w2;
        for (var x = 0; x < threadData.w2; x++) {
          int xmul = (int)Mathf.Floor(x * threadData.ratioX);
          float d     = (x * threadData.ratioX) - xmul;
          // Interpolates horizontally on both source rows by d, then vertically by the fractional
          // part of y*ratioY.
          Color c = ColorLerpUnclamped(ColorLerpUnclamped(threadData.texColors[yDiv4_1 + xmul],
                                               threadData.texColors[yDiv4_1 + xmul+1], d),
                            ColorLerpUnclamped(threadData.texColors[yDiv5 + xmul], threadData.texColors[yDiv5 + xmul+1], d),
                            y*threadData.ratioY - textMul);
          // Compositing over white by the pixel's own alpha: alpha 0 gives white, alpha 1 keeps c.
          if (threadData.alphaBlend)
            threadData.newColors[newMul + x] = Color.Lerp(Color.white, c, c.a);
          else
            threadData.newColors[newMul + x] = c;
        }
      }
      // The callback is set only for threaded bands; the synchronous path leaves it null.
      if (threadData.callback != null)
        threadData.callback();
    }

    /// <summary>
    /// Nearest-sample scaling that picks one source pixel per destination pixel by truncating the
    /// scaled coordinates.
    /// </summary>
    public static void PointScale(System.Object obj) {
      ThreadData     threadData = (ThreadData)obj;
      for (int y = threadData.start; y < threadData.end; ++y ) {
        int thisY  = (int)(threadData.ratioY * y) * threadData.w;
        int yw     = y * threadData.w2;
        for (int x = 0; x < threadData.w2; ++x) {
          // The column offset is computed in float and added before truncation. For example,
          // ratioX 0.5 at x = 3 reads column 1 of the source row.
          Color pixel = threadData.texColors[(int)(thisY + threadData.ratioX * x)];
          if (threadData.alphaBlend)
            threadData.newColors[yw + x] = Color.Lerp(Color.white, pixel, pixel.a);
          else
            threadData.newColors[yw + x] = pixel;
        }
      }
      if (threadData.callback != null)
        threadData.callback();
    }

    /// <summary>
    /// Unlike Color.Lerp, value is not clamped to [0,1].
    /// </summary>
    static Color ColorLerpUnclamped(Color c1, Color c2, float value) {
      return new Color(c1.r + (c2.r - c1.r)*value,
                        c1.g + (c2.g - c1.g)*value,
                        c1.b + (c2.b - c1.b)*value,
                        c1.a + (c2.a - c1.a)*value);
    }

    /// <summary>
    /// Returns true only for the listed formats; every other format counts as having no alpha.
    /// </summary>
    private static bool IsTransparent(Texture2D tex) {
      switch (tex.format) {
        case TextureFormat.ASTC_RGBA_4x4:
        case TextureFormat.ASTC_RGBA_5x5:
        case TextureFormat.ASTC_RGBA_6x6:
        case TextureFormat.ASTC_RGBA_8x8:
        case TextureFormat.ASTC_RGBA_10x10:
        case TextureFormat.ASTC_RGBA_12x12:
        case TextureFormat.ARGB4444:
        case TextureFormat.RGBA32:
        case TextureFormat.ARGB32:
        case TextureFormat.DXT5:
        case TextureFormat.RGBA4444:
        case TextureFormat.BGRA32:
        case TextureFormat.PVRTC_RGBA2:
        case TextureFormat.PVRTC_RGBA4:
        case TextureFormat.ATC_RGBA8:
        case TextureFormat.ETC2_RGBA1:
        case TextureFormat.ETC2_RGBA8:
        {
          return true;
        }
        default: {
          return false;
        }
      }
    }
  }
}
