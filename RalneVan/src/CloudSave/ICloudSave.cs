/*
 * Declares a cloud save that can upload, download with progress and read or write a local cached
 * copy, plus a manager that lists, creates and deletes saves.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace RalneVan.CloudSave
{
	public interface ICloudSave
	{
		Guid		Uid		{ get; }
		string		Identifier { get; }
		DateTime	Updated { get; }

		string		RemoteHash	{ get; }

		ITask					Upload();
		IProgressTask<Stream>	DownloadAndRead();

		Stream ReadFromCache();
		Stream OpenForWrite();
	}

	public interface ICloudSaveManager
	{
		ITask<IEnumerable<ICloudSave>>	RefreshCloudSaveList(Guid? accountId = null);
		ICloudSave GetOrCreateNew(string identifier, Guid? accountId = null);
		ITask Delete(ICloudSave save);
	}
}
