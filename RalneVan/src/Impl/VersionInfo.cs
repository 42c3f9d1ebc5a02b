/*
 * Immutable set of version, revision, branch and build strings, each set once in the constructor,
 * with text formatting done by VersionUtils.
 */
namespace RalneVan.Impl
{
	internal class VersionInfo : IVersionInfo
	{
		public VersionInfo(string version, string revision, string branch, string build)
		{
			Version = version;
			Revision = revision;
			Branch = branch;
			Build = build;
		}

		public string Version { get; private set; }

		public string Revision { get; private set; }

		public string Branch { get; private set; }

		public string Build { get; private set; }

		public override string ToString()
		{
			return VersionUtils.ToString(this);
		}
	}
}
