/*
 * Formats version info as text and compares a wrapper's version fields against the native ones,
 * returning one message with a line per mismatched field, or null when all four match.
 */
using System;

namespace RalneVan.Impl
{
	static class VersionUtils
	{
		public static string ToString(IVersionInfo ver)
		{
			return string.Format("{0} {1}.b{2}", ver.Revision, ver.Branch, ver.Build);
		}

		public static string Check(IVersionInfo wrapperVersion, IVersionInfo nativeVersion)
		{
			String error = null;

			CheckVersionString("revision", wrapperVersion.Revision, nativeVersion.Revision, ref error);
			CheckVersionString("branch", wrapperVersion.Branch, nativeVersion.Branch, ref error);
			CheckVersionString("build", wrapperVersion.Build, nativeVersion.Build, ref error);
			CheckVersionString("version", wrapperVersion.Version, nativeVersion.Version, ref error);

			return error;
		}

		private static bool CheckVersionString(string title, string our, string their, ref string error)
		{
			if (our != their)
			{
				// A null error means no earlier mismatch, so only later messages get a preceding
				// newline.
				if (error != null)
					error += Environment.NewLine;
				else
					error = "";

				error += string.Format("Version mismatch: wrapper {0} is {1} but native {0} is {2}", title, our, their);

				return false;
			}

			return true;
		}
	}
}
