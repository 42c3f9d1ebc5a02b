/*
 * Holds a non-null avatar texture together with its non-null string id.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace RalneVan.Impl.Users {
	interface ITextureHolder {
		[NotNull]
		Texture2D Texture { get; }

		[NotNull]
		string Id { get; }
	}
}
