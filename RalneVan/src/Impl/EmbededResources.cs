using System;
using System.IO;
using System.Reflection;
using System.Linq;

namespace RalneVan.Impl
{
	/// <summary>
	/// Various utilities for working with embeded resources
	/// </summary>
	internal static class EmbededResources
	{
		/// <summary>
		/// Load binary resource from given assembly. Resource's name can be 
		/// specified partially, in this case it returns first entry matching name suffix.
		/// </summary>
		/// <typeparam name="T">Type belonging to assembly where resource is embedded</typeparam>
		/// <param name="resourceName">Resource name (can be partial)</param>
		/// <returns>Binary resource</returns>
		public static byte[] LoadResource<T>(string resourceName)
		{
			return LoadResource(typeof(T).Assembly, resourceName);
		}

		/// <summary>
		/// Load binary resource from given assembly. Resource's name can be 
		/// specified partially, in this case it returns first entry matching name suffix.
		/// </summary>
		/// <param name="assembly">Assembly with resource</param>
		/// <param name="resourceName">Resource name (can be partial)</param>
		/// <returns>Binary resource</returns>
		public static byte[] LoadResource(Assembly assembly, string resourceName)
		{
			Stream stream = OpenResourceStream(assembly, resourceName);
			try
			{
				// The stream is disposed on both success and failure, and errors are logged before
				// being rethrown.
				using (stream)
				{
					return ReadToEnd(stream);
				}
			}
			catch(Exception e)
			{
				Log.E("Can't load resource '" + resourceName + "': ", e);
				throw;
			}
		}

		/// <summary>
		/// Open resource stream. Resource's name can be 
		/// specified partially, in this case it returns first entry matching name suffix.
		/// </summary>
		/// <param name="assembly">Assembly with resource</param>
		/// <param name="resourceName">Resource name (can be partial)</param>
		/// <returns>Resource binary stream</returns>
		public static Stream OpenResourceStream(Assembly assembly, string resourceName)
		{
			Log.D("Open stream for '" + resourceName + "' in " + assembly);

			try
			{
				// The leading dot means "Foo.json" matches "Assets.Foo.json" but not "MyFoo.json";
				// the comparison ignores case and the first match in manifest order wins.
				string name = assembly.GetManifestResourceNames()
					.FirstOrDefault(x => x.EndsWith("." + resourceName, StringComparison.InvariantCultureIgnoreCase));
				if(name == null)
				{
					throw new FileNotFoundException("Resource '" + resourceName + "' not found");
				}

				Stream stream = assembly.GetManifestResourceStream(name);
				if(stream == null)
				{
					throw new FileNotFoundException("Can't find resource '" + name + "'");
				}

				return stream;
			}
			catch(Exception e)
			{
				Log.E("Can't open resource '" + resourceName + "': ", e);
				throw;
			}
		}

		/// <summary>
		/// Dump stream to byte 
		/// </summary>
		/// <param name="stream">Input stream</param>
		/// <returns>Binary content of the stream</returns>
		private static byte[] ReadToEnd(Stream stream)
		{
			long originalPosition = 0;

			if(stream.CanSeek)
			{
				originalPosition = stream.Position;
				stream.Position = 0;
			}

			try
			{
				int	read;
				byte[] buffer = new byte[4096];
				int totalBytesRead = 0;

				// The buffer starts at 4096 bytes and doubles only when it is exactly full and a
				// further byte exists, e.g. 5000 bytes gives 4096, then 8192, then a trimmed copy
				// of 5000.
				while ((read = stream.Read(buffer, totalBytesRead, buffer.Length - totalBytesRead)) > 0)
				{
					totalBytesRead += read;

					if (totalBytesRead == buffer.Length)
					{
						// This probe byte tells a full buffer at end of stream apart from one that
						// needs to grow, so an exact 4096-byte resource is never reallocated.
						int nextByte = stream.ReadByte();

						if (nextByte != -1)
						{
							byte[] tmp = new byte[buffer.Length * 2];
							Buffer.BlockCopy(buffer, 0, tmp, 0, buffer.Length);
							Buffer.SetByte(tmp, totalBytesRead, (byte) nextByte);
							buffer = tmp;
							totalBytesRead++;
						}
					}
				}

				byte[] buf = buffer;

				// The result is trimmed to the bytes actually read; an empty stream gives a
				// zero-length array.
				if (buffer.Length != totalBytesRead)
				{
					buf = new byte[totalBytesRead];
					Buffer.BlockCopy(buffer, 0, buf, 0, totalBytesRead);
				}
				return buf;
			}
			finally
			{
				if (stream.CanSeek)
				{
					// The caller's position is restored even when reading throws; a non-seekable
					// stream is read from where it stands.
					stream.Position = originalPosition;
				}
			}
		}
	}
}
