/*
 * Avatar download task for a Texture2D, with Start returning an ITask<Texture2D>.
 */
using UnityEngine;

namespace RalneVan.Impl.Users {
	interface IDownloadAvatarTask : ITask<Texture2D> {
		ITask<Texture2D> Start();
	}
}
