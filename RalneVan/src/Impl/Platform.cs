/*
 * Finds the loaded assembly whose GuidAttribute matches the one listed for a Unity platform and
 * caches the result per platform. It then picks a concrete type from that assembly that implements
 * or derives from a requested type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using RalneVan.Impl.Common;
using UnityEngine;

namespace RalneVan.Impl
{
	/// <summary>
	/// Helper class responsible for resolving assembly and types for specific platforms
	/// </summary>
	internal static class Platform
	{
		/// <summary>
		/// Platforms with no entry here fall back to the WindowsEditor value.
		/// </summary>
		private static readonly Dictionary<RuntimePlatform, string> AssemblyGuids = new Dictionary<RuntimePlatform, string>
		{
			{ RuntimePlatform.Android, "c7b565d4-7110-4925-9c14-4e98fe1d66e5" },
			{ RuntimePlatform.IPhonePlayer, "59298e11-ac68-4234-9180-ec2bee9b3857" },
			{ RuntimePlatform.WebGLPlayer, "7cd1ae13-b271-4323-abbe-cef9f9613e3e" },
			{ RuntimePlatform.WindowsEditor, "05a9ed06-7210-498e-a7ba-97c40d3f6f6c" },
		};

		/// <summary>
		/// The cache also stores null, so a failed lookup is not retried for that platform.
		/// </summary>
		private static Dictionary<RuntimePlatform, Assembly> _assemblies = new Dictionary<RuntimePlatform, Assembly>();

		public static Assembly ResolveAssemblyForPlatform(RuntimePlatform platform)
		{
			Assembly asm;
			if (_assemblies.TryGetValue(platform, out asm))
			{
				return asm;
			}

			string guid;

			if (!AssemblyGuids.TryGetValue(platform, out guid))
			{
				Debug.Log("No assembly defined for platform '" + platform + "'");
				guid = AssemblyGuids[RuntimePlatform.WindowsEditor];
			}

			// Scans every assembly loaded in the current domain and compares only the first
			// GuidAttribute value of each one.
			asm = Thread.GetDomain().GetAssemblies().FirstOrDefault(x =>
			{
				var list = x.GetCustomAttributes(typeof(GuidAttribute), true);
				return list != null && list.Length > 0 && ((GuidAttribute) list[0]).Value == guid;
			});

			if (asm == null)
			{
				Debug.Log("Failed to resolve assembly for platform " + platform);
			}

			_assemblies[platform] = asm;
			return asm;
		}

		public static Type ResolveClassForPlatform<T>(RuntimePlatform platform)
		{
			var asm = ResolveAssemblyForPlatform(platform);

			var iface = typeof (T);

			// Returns the first non-abstract type assignable to T, or null when the assembly was
			// not resolved or holds no such type.
			var type = asm != null ? asm.GetTypes().FirstOrDefault(x => !x.IsAbstract && iface.IsAssignableFrom(x)) : null;

			return type;
		}
	}
}
