/*
 * Caches user avatar textures on the device and keeps them updated from per-user download sources.
 * Each uid gets one texture source, created on first use with the backend, and each uid plus
 * placeholder size gets one holder whose Texture is what callers receive; connecting a holder to
 * its source lets a finished download reach that texture. The register methods pass URLs and
 * timestamps to the source and start a load only when the source accepts the URL and is outdated.
 * The local user has separate holders keyed by size alone, so they can be handed out before the
 * uid is known and attached when a URL is registered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using UnityEngine;
using Assert = RalneVan.Assert;

namespace RalneVan.Impl.Users
{
	/// <summary>
	/// Manages all avatars that we have on device.
	/// </summary>
	internal class UsersAvatarsManager : IUsersAvatarsManager
	{
		#region Constants

		private const TextureFormat DefaultFormat = TextureFormat.ARGB32;

		/// <summary>
		/// Largest width or height, in pixels, that CheckPlaceholder accepts; a bigger placeholder
		/// is replaced by DefaultPlaceholder.
		/// </summary>
		private const int MaxSize = 256;

		/// <summary>
		/// Placeholder formats that CheckPlaceholder accepts; the same list is printed in its
		/// warning.
		/// </summary>
		private static readonly TextureFormat[] SupportedFormats =
		{
			DefaultFormat,
			TextureFormat.RGBA32,
			TextureFormat.RGB24,
			TextureFormat.RGB565,
			TextureFormat.Alpha8,
		};

		#endregion

		#region Data

		[NotNull]
		private readonly IUsersAvatarsManagerBackend _backend;

		/// <summary>
		/// Holders keyed by uid and placeholder size, so one uid asked for with 64x64 and 128x128
		/// placeholders gets two separate holders.
		/// </summary>
		private readonly Dictionary<HolderKey, ITextureHolder> _avatars = new Dictionary<HolderKey, ITextureHolder>();

		/// <summary>
		/// One source per uid, shared by every holder of that uid, local-user holders included.
		/// </summary>
		private readonly Dictionary<string, ITextureSource> _sources = new Dictionary<string, ITextureSource>();

		
		private static readonly Texture2D DefaultPlaceholder;

		private static readonly Texture2D LoadingIndicator;
		
		/// <summary>
		/// Indicators cached by size id, so each placeholder size is scaled only once.
		/// </summary>
		private readonly Dictionary<uint, Texture2D> _loadingIndicators = new Dictionary<uint, Texture2D>();

		/// <summary>
		/// Uid from the last RegisterLocalUserAvatarUrl call; GetLocalUserAvatar falls back to it
		/// when given no uid.
		/// </summary>
		private string _localUserUid;
		
		/// <summary>
		/// Keyed by size id only, not by uid, so these holders follow whichever uid is registered
		/// as local.
		/// </summary>
		private readonly Dictionary<uint, ITextureHolder> _localUserTextureHolders = new Dictionary<uint, ITextureHolder>();

		#endregion

		public UsersAvatarsManager([NotNull] IUsersAvatarsManagerBackend backend)
		{
			_backend = backend;
		}

		public void RegisterUserAvatarUrl([NotNull] string uid, string url, DateTime timestamp)
		{
			Log.D("RegisterUserAvatarUrl for '" + uid + "' with url '" + url + "' and timestamp " + DateHelper.StringFromDate(timestamp));

			var source = RegisterTextureSource(uid);

			// don't download the same texture again
			if (source.UpdateUrl(url, timestamp) && source.IsOutdated)
			{
				source.StartLoading();
			}
		}

		public void RegisterLocalUserAvatarUrl([NotNull] string uid, string url, DateTime timestamp)
		{
			Log.D("RegisterLocalUserAvatarUrl for '" + uid + "' with url '" + url + "' and timestamp " + DateHelper.StringFromDate(timestamp));
			
			var source = RegisterTextureSource(uid);
			
			// Attaches every local-user holder made so far to this uid's source, including holders
			// created earlier for another uid or for none.
			foreach (var holder in _localUserTextureHolders.Values)
			{
				source.Connect(holder);
			}

			// don't download the same texture again
			if (source.UpdateUrl(url, timestamp) && source.IsOutdated)
			{
				source.StartLoading();
			}

			// Once stored, GetLocalUserAvatar calls with a null uid connect to this uid's source.
			_localUserUid = uid;
		}

		public bool IsUserAvatarUrlRegistred([NotNull] string uid)
		{
			var source = FindTextureSource(uid);
			// A source created by GetUserAvatar before any URL arrived still counts as not
			// registered while IsUrlInited is false.
			return source != null && source.IsUrlInited;
		}

		[NotNull]
		public Texture2D GetUserAvatar([NotNull] string uid, Texture2D placeholder)
		{
			Log.D("GetUserAvatar for '{0}' with placeholder '{1}'", uid, placeholder);

			// Repeated calls for the same uid and size reuse the cached holder and source instead
			// of creating new ones.
			var holder = RegisterTextureHolder(uid, placeholder);
			var source = RegisterTextureSource(uid);
			source.Connect(holder);

			// Checked on every request, not only when the holder is new.
			if (source.IsOutdated)
			{
				source.StartLoading();
			}

			return holder.Texture;
		}

		[NotNull]
		public Texture2D GetLocalUserAvatar([CanBeNull] string uid, Texture2D placeholder)
		{
			Log.D("GetLocalUserAvatar for '{0}' with placeholder '{1}'", uid, placeholder);

			// One local-user holder per placeholder size; RegisterLocalUserAvatarUrl connects all of
			// them to the source of whichever uid signs in.
			placeholder = CheckPlaceholder(placeholder) ? placeholder : DefaultPlaceholder;
			var sizeId = TextureSizeId(placeholder);

			ITextureHolder holder;
			if (!_localUserTextureHolders.TryGetValue(sizeId, out holder))
			{
				// The holder is labelled with the given uid or a fixed name but stays keyed by
				// size, so a later call with another uid reuses it.
				_localUserTextureHolders.Add(sizeId, holder = new TextureHolder(uid ?? "local user", placeholder, GetLoadingIndicator(placeholder)));
			}

			// With neither a uid nor a registered local uid, the holder is returned without being
			// connected to any source.
			uid = uid ?? _localUserUid;
			if (uid != null)
			{
				var source = RegisterTextureSource(uid);
				source.Connect(holder);

				if (source.IsOutdated)
				{
					source.StartLoading();
				}
			}

			return holder.Texture;
		}

		[CanBeNull]
		private ITextureSource FindTextureSource([NotNull] string uid)
		{
			Assert.Is(uid != null, "uid is null");
			
			ITextureSource source;
			_sources.TryGetValue(uid, out source);

			return source;
		}

		[NotNull]
		private ITextureSource RegisterTextureSource([NotNull] string uid)
		{
			Assert.Is(uid != null, "uid is null");
		
			ITextureSource source;
			if (!_sources.TryGetValue(uid, out source))
			{
				_sources.Add(uid, source = new TextureSource(uid, _backend));
			}

			return source;
		}

		[NotNull]
		private ITextureHolder RegisterTextureHolder([NotNull] string uid, Texture2D placeholder)
		{
			Assert.Is(uid != null, "uid is null");


			// A null or rejected placeholder is swapped for DefaultPlaceholder before the key is
			// built, so the key uses the default's size.
			placeholder = CheckPlaceholder(placeholder) ? placeholder : DefaultPlaceholder;

			var key = new HolderKey(uid, TextureSizeId(placeholder));

			ITextureHolder holder;
			if (!_avatars.TryGetValue(key, out holder))
			{
				_avatars.Add(key, holder = new TextureHolder(uid, placeholder, GetLoadingIndicator(placeholder)));
			}

			return holder;
		}

		private Texture2D GetLoadingIndicator(Texture2D placeholder)
		{
			var sizeId = TextureSizeId(placeholder);
			
			Texture2D result;
			if(!_loadingIndicators.TryGetValue(sizeId, out result))
			{
				// Example: a 64x64 placeholder with an indicator of another size gets a new 64x64
				// texture in the indicator's format, filled by bilinear scaling; a placeholder of
				// the same size shares the indicator itself.
				if(LoadingIndicator.width != placeholder.width || LoadingIndicator.height != placeholder.height)
				{
					result = new Texture2D(placeholder.width, placeholder.height, LoadingIndicator.format, false);
					TextureScale.Bilinear(LoadingIndicator, result);
				}
				else
				{
					result = LoadingIndicator;
				}
				
				_loadingIndicators.Add(sizeId, result);
			}
			
			return result;
		}

		/// <summary>
		/// Packs width into the low 16 bits and height into the high 16 bits; for 64x48 this gives
		/// 64 + (48 &lt;&lt; 16) = 3145792. Different sizes below 65536 in each dimension always
		/// give different ids.
		/// </summary>
		private uint TextureSizeId(Texture2D tex)
		{
			// support MaxSize x MaxSize textures only
			return (uint)((tex.width & 0xffff) + ((tex.height & 0xffff) << 16));
		}

		private bool CheckPlaceholder(Texture2D placeholder)
		{
			if (placeholder == null)
			{
				return false;
			}
			else
			{
				// Each failed check appends its message, so a null error after all checks means
				// the placeholder passed.
				string error = null;

				if (Array.IndexOf(SupportedFormats, placeholder.format) == -1)
				{
					error += String.Format("Format {1} of texture '{0}' is unsupported. ", placeholder.name, placeholder.format);
				}
				if (placeholder.width > MaxSize || placeholder.height > MaxSize)
				{
					error += String.Format("Size {1}x{2} of texture '{0}' is too big. ", placeholder, placeholder.width, placeholder.height);
				}

				try
				{
					// Reading one pixel checks that the texture is readable; a UnityException
					// message is kept as one more error.
					placeholder.GetPixel(0, 0);
				}
				catch (UnityException ex)
				{
					error += ex.Message;
				}

				if (error != null)
				{
					// One warning lists every problem found, and the caller then uses
					// DefaultPlaceholder instead.
					Log.W(error + "\nAvatar placeholder texture maximum size is " + MaxSize + "x" + MaxSize + " and supported formats is " + string.Join(",", SupportedFormats
						.Select((x) => { return x.ToString(); })
						.ToArray()) + " and it must be readable.");

					return false;
				}

				return true;
			}
		}

		/// <summary>
		/// Dictionary key for _avatars that compares uid and size id by value and combines their
		/// hashes with XOR.
		/// </summary>
		private struct HolderKey
		{
			private string _uid;
			private uint _size;

			public HolderKey(string uid, uint size)
			{
				_uid = uid;
				_size = size;
			}

			public override bool Equals(object obj)
			{
				return obj is HolderKey && this == (HolderKey)obj;
			}

			public override int GetHashCode()
			{
				return _uid.GetHashCode() ^ _size.GetHashCode();
			}

			public static bool operator ==(HolderKey x, HolderKey y)
			{
				return x._uid == y._uid && x._size == y._size;
			}

			public static bool operator !=(HolderKey x, HolderKey y)
			{
				return !(x == y);
			}
		}
	}
}
