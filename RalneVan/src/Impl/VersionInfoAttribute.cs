/*
 * Supplies version details read from an attribute on an assembly and cached in a static field
 * after the first lookup. Instance finds the first VersionInfoAttribute on the assembly of the
 * given type, or makes an empty instance if there is none. After that it returns the same object
 * on every call, whatever type is passed.
 */
using System;
using System.Reflection;

namespace RalneVan.Impl
{
	/// <summary>
	/// Works same way as VersionInfo but with static singleton countractor for Obfus builds
	/// </summary>
	public class VersionInfoAttribute : Attribute, IVersionInfo
	{
		private const string NA = "N/A";

		private static VersionInfoAttribute _instance;

		public VersionInfoAttribute()
		{
		}

		public VersionInfoAttribute(string version, string revision, string branch, string build)
		{
			// Surrounding whitespace is trimmed and a blank value becomes "N/A"; for example "  "
			// gives "N/A" and " main " gives "main".
			Version = string.IsNullOrEmpty(version.Trim()) ? NA : version.Trim();
			Revision = string.IsNullOrEmpty(revision.Trim()) ? NA : revision.Trim();
			Branch = string.IsNullOrEmpty(branch.Trim()) ? NA : branch.Trim();
			Build = string.IsNullOrEmpty(build.Trim()) ? NA : build.Trim();
		}

		[System.ComponentModel.DefaultValue(NA)]
		public string Version { get; private set; }

		[System.ComponentModel.DefaultValue(NA)]
		public string Revision { get; private set; }

		[System.ComponentModel.DefaultValue(NA)]
		public string Branch { get; private set; }

		[System.ComponentModel.DefaultValue(NA)]
		public string Build { get; private set; }

		public static IVersionInfo Instance(Type anchorType)
		{
			return _instance ?? (_instance = FindVersionInfo(anchorType));
		}

		public override string ToString()
		{
			return VersionUtils.ToString(this);
		}

		/// <summary>
		/// Inherited attributes are included, and only the first one found is used.
		/// </summary>
		private static VersionInfoAttribute FindVersionInfo(Type sdkType)
		{
			var attributes = Assembly.GetAssembly(sdkType).GetCustomAttributes(typeof(VersionInfoAttribute), true);

			if (attributes.Length > 0)
			{
				return attributes[0] as VersionInfoAttribute;
			}
			else
			{
				return new VersionInfoAttribute();
			}
		}
	}
}
