/*
 * Disposable backend that builds avatar download tasks from a source type, uuid, URL and
 * timestamp.
 */
using System;
using UnityEngine;

namespace RalneVan.Impl.Users {
	interface IUsersAvatarsManagerBackend : IDisposable {
		IDownloadAvatarTask DownloadingTask(
			UserAvatarSourceType sourceType,
			string uuid,
			string url,
			DateTime timestamp);
	}
}
